/*
 * Gives the owner's normal attacks a chance to put a stacking bleed mark on the victim, and hits
 * on a marked unit then deal extra damage per stack until the mark runs out. Init reads the
 * trigger rate from equipment and the duration and per-stack step from the resource. PreAttack
 * adds or stacks marks, EnterUnit starts a new mark at one stack, TakeDamage applies the bonus,
 * and Tick drops expired marks or those on dead units.
 */
using UnityEngine;

public class Skill_OptionBleeding : Skill 
{
	#region setting by encryption
	CryptoFloat encryptedActiveRate = new CryptoFloat("Skill_OptionBleeding_ActiveRate");
	float fActiveRate
	{
		get{ return encryptedActiveRate.value; }
		set{ encryptedActiveRate.value = value; }
	}
	CryptoFloat encryptedForSeconds = new CryptoFloat("Skill_OptionBleeding_ForSeconds");
	float fForSeconds
	{
		get{ return encryptedForSeconds.value;}
		set{ encryptedForSeconds.value = value;}
	}
	CryptoFloat encryptedStepValue = new CryptoFloat("Skill_OptionBleeding_StepValue");
	float fStepValue
	{
		get{ return encryptedStepValue.value;}
		set{ encryptedStepValue.value = value;}
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		// The equipment status is multiplied by 1000, so 0.05 becomes 50, the figure PreAttack
		// passes to SetCastSkill.
		fActiveRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.Bleeding ) * 1000;
		fForSeconds = rs.Param_1;
		fStepValue = rs.Param_2;

		Singleton<EffectPool>.instance.ForcePrecache( 1185, 1 );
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
		if( Attacker == Owner && sk == null && Owner.SetCastSkill( fActiveRate, Victim) )
		{
			Skill.TargetElement te = FindTarget( Victim );
			
			if( te != null )
			{
				// Restacking leaves StartTime alone, so the mark still expires fForSeconds after
				// the first hit.
				te.iOverlapCount++;
			}
			else
			{
				Effect ef = Singleton<EffectPool>.instance.GetEffect( 1185, Victim.gameObject, true );
				ef.PlayEffect( Victim.transform.position );
				AddTarget( Victim, ef );
			}
		}
	}
	
	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate )
	{
		if( Victim != Owner )
		{
			Skill.TargetElement te = FindTarget( Victim );
			
			if( te != null )
			{
				// The bonus is fStepValue percent per stack: a step of 10 with 3 stacks adds 30%,
				// turning 200 into 260.
				fDamage += fDamage * ( fStepValue * te.iOverlapCount / 100 );
			}
		}
		
		return true;
	}

	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );
		
		if( ut != Owner )
		{
			Skill.TargetElement te = FindTarget( ut );
			
			if( te != null )
			{
				te.iOverlapCount = 1;
			}
		}
	}
	
	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );
	}

	protected override void Tick()
	{
		int i = 0;
		// After a successful RemoveTarget, i is not advanced, so the same slot is checked again.
		// The owner entry and failed removals advance i, so the loop always ends.
		while( i < Targets.Count )
		{
			if( Targets[i].Target == Owner )
			{
				++i;
				continue;
			}
			else
			{			
				if( Targets[i].StartTime + fForSeconds < Time.time || Targets[i].Target.bIsDied )
				{
					if( RemoveTarget( Targets[i].Target ) )
					continue;
				}
			}
			++i;
		}
	}
	
	/// <summary>
	/// The buff icon is shown on marked victims but never on the owner.
	/// </summary>
	public override bool IsShowBuffIcon( Unit ut )
	{
		if( ut != Owner )
		{
			return true;
		}
		
		return false;
	}
}
