/*
 * Caps the damage the owner takes from melee attackers at the original damage minus a fraction,
 * read from the MeleeDecrease equipment status.
 */
using UnityEngine;

public class Skill_OptionMeleeDamageDecrease : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_fDamageDecRate = new CryptoFloat("Skill_MeleeDamageDecRate");
	float fDamageDecRate
	{
		get{ return encrypted_fDamageDecRate.value; }
		set{ encrypted_fDamageDecRate.value = value; }
	}
	#endregion
	/// <summary>
	/// Fixed priority of 1; Skill_OptionIgnoreTargetDamageDec in this set uses -1.
	/// </summary>
	public override int Priority
	{
		get
		{
			return 1;
		}
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fDamageDecRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.MeleeDecrease );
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
		if( Attacker.bIsMeleeType && fOriDamage > 0 )
		{
			// The cap is computed from fOriDamage, not the current fDamage, and only lowers the
			// damage. With 100 original and a rate of 0.3 the cap is 70: a current 90 becomes 70,
			// while a current 60 stays 60.
			float fTempDamage = fOriDamage - fOriDamage*fDamageDecRate;

			if( fTempDamage < fDamage )
			{
				fDamage = fTempDamage;
			}
		}

		return true;
	}
}
