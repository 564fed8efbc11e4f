/*
 * Lets the owner's normal, non-critical attacks blind a victim for a time, and zeroes
 * normal-attack damage dealt by units other than the owner. PostAttack applies the blind through
 * SetDistemperature and registers the victim. Tick expires it, and LeaveUnit clears the bIsBlind
 * flag.
 */
using UnityEngine;

public class Skill_OptionBlind : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Blind_Time");
	float fForSeconds
	{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}
	CryptoFloat encrypted_iActiveRate = new CryptoFloat("Skill_Blind_ActiveRate");
	int iActiveRate
	{
		get { return (int)encrypted_iActiveRate.value; }
		set { encrypted_iActiveRate.value = value; }
	}
	#endregion
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fForSeconds = rs.Param_1;
		// The Blind status is multiplied by 1000 and then truncated to an int, so 0.0505 becomes
		// 50.
		iActiveRate = (int)( InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.Blind ) * 1000 );
		
		Singleton<EffectPool>.instance.ForcePrecache( 1173, 2 );
	}
	
	public override void Action()
	{
		
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	public override void PreAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if( sk == null && Attacker != Owner )
		{
			fDamage = 0;
		}
	}

	public override void PostAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		// Victims that are already blind are skipped, so an active blind is not applied twice.
		if( Attacker == Owner && sk == null && IsCritical == false && Victim.bIsBlind == false && Owner.SetCastSkill( iActiveRate, Victim) )
		{
			float fContinuousTime = 0;
			Victim.SetDistemperature( Victim.AICtrl.state, Time.time, fForSeconds, out fContinuousTime );
			if( fContinuousTime > 0 )
			{
				Effect ef = Singleton<EffectPool>.instance.GetEffect( 1173, Victim.gameObject, true );
				ef.PlayEffect( Victim.transform.localPosition );
				AddTarget( Victim, ef );
				
				Skill.TargetElement te = FindTarget( Victim );
				if( te != null )
				{
					// StartTime is moved back by the unused part of the full duration, so Tick's
					// test StartTime + fForSeconds fires fContinuousTime after the original start.
					// For example, 5 seconds asked and 3 granted shifts it back by 2.
					te.StartTime -= ( fForSeconds - fContinuousTime );
					Victim.bIsBlind = true;
				}
			}
		}
	}
	
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		// bIsBlind is cleared for every unit that leaves, including the owner.
		ut.bIsBlind = false;
	}	
	
	protected override void Tick()
	{
		int i = 0;
		while( i < Targets.Count )
		{
			if( Targets[i].Target == Owner )
			{
					++i;
					continue;
			}
			else
			{								
				if( Targets[i].StartTime + fForSeconds < Time.time )
				{
					if( RemoveTarget( Targets[i].Target ) )
						continue;
				}
			}
			++i;
		}
	}
}
