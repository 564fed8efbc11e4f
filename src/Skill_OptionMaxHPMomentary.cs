/*
 * Gives the owner a chance, when TakeDamage runs, to raise its maximum HP by a percentage for
 * fForSeconds. fMaxHPValue holds the base value while the boost is active and 0 otherwise. Tick
 * and PostDied both restore the base value and reset fMaxHPValue to 0, which lets the next trigger
 * happen.
 */
using UnityEngine;

public class Skill_OptionMaxHPMomentary : Skill 
{
	#region setting by encryption
	CryptoFloat encryptedForSeconds = new CryptoFloat( "Skill_OptionMaxHPMomentary_ForSeconds" );
	float fForSeconds
	{
		get{ return encryptedForSeconds.value; }
		set{ encryptedForSeconds.value = value; }
	}
	CryptoFloat encryptedMaxHPRate = new CryptoFloat( "Skill_OptionMaxHPMomentary_MaxHPRate" );
	float fMaxHPRate
	{
		get{ return encryptedMaxHPRate.value; }
		set{ encryptedMaxHPRate.value = value; }
	}
	CryptoFloat encryptedActiveRate = new CryptoFloat( "Skill_OptionMaxHPMomentary_ActiveRate" );
	float fActiveRate
	{
		get{ return encryptedActiveRate.value; }
		set{ encryptedActiveRate.value = value; }
	}
	CryptoBigDoubleWithString encryptedMaxHP = new CryptoBigDoubleWithString( "Skill_OptionMaxHPMomentary_MaxHP" );
	double fMaxHPValue
	{
		get{ return encryptedMaxHP.value; }
		set{ encryptedMaxHP.value = value; }
	}
	#endregion
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fForSeconds = rs.Param_1;
		// Param_2 is a percentage: 20 becomes 0.2.
		fMaxHPRate = rs.Param_2 / 100.0f;
		fActiveRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.MaxHP) * 1000.0f;
		fMaxHPValue = 0;
	}
	
	public override void Action()
	{
		
	}

	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate )
	{
		// The fMaxHPValue <= 0 test blocks retriggering while a boost is active. The base is read
		// from Victim.fMaxHP and the raised value is written to Owner. With a base of 1000 and a
		// rate of 0.2, the owner's maximum becomes 1200.
		if( fMaxHPValue <= 0 && Owner.SetCastSkill(fActiveRate, null) )
		{
			fMaxHPValue = Victim.fMaxHP;
			Owner.fMaxHP = fMaxHPValue + fMaxHPValue*fMaxHPRate;
			// Targets[0] is the owner entry from StartSkill, the only target this skill adds, and
			// its StartTime is used as the boost's start.
			Targets[0].StartTime = Time.time;
		}

		return true;
	}

	protected override void Tick()
	{
		if( fMaxHPValue > 0 && Targets[0].StartTime + fForSeconds < Time.time )
		{
			Owner.fMaxHP = fMaxHPValue;
			// Current HP is clamped so it never stays above the restored maximum.
			if( Owner.fHP > Owner.fMaxHP ) Owner.fHP = Owner.fMaxHP;
			fMaxHPValue = 0;
		}
	}

	public override void PostDied( Unit Attacker, Unit Victim )
	{
		if( Victim == Owner )
		{
			if( fMaxHPValue > 0 )
			{
				Owner.fMaxHP = fMaxHPValue;
			}
			// fMaxHPValue is cleared even when no boost was active, so the skill starts again from
			// the inactive state.
			fMaxHPValue = 0;
		}
	}
}
