/*
 * Gives the owner's normal, non-critical attacks a chance to freeze a victim for a time. PreAttack
 * registers the victim with an unplayed effect. EnterUnit applies the Frozen state and plays that
 * effect, or drops the victim if freezing fails. Tick plays a second effect and removes the victim
 * when its time is up.
 */
using UnityEngine;

public class Skill_OptionParalysis : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Paralysis_Time");
	float fForSeconds
	{
		get{ return encrypted_fForSeconds.value; }
		set{ encrypted_fForSeconds.value = value; }
	}
	CryptoFloat encrypted_iActiveRate = new CryptoFloat("Skill_Paralysis_ActiveRate");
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
		// The Paralysis status is multiplied by 1000 and truncated to an int for SetCastSkill.
		iActiveRate = (int)( InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.Paralysis ) * 1000);
		
		Singleton<EffectPool>.instance.ForcePrecache( 1174, 2 );
        Singleton<EffectPool>.instance.ForcePrecache(1175, 1);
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
		if( Attacker == Owner && IsCritical == false && sk == null &&
			Owner.SetCastSkill( iActiveRate, Victim) )
		{
			// The effect is only fetched and stored with the target here; EnterUnit plays it once
			// the freeze succeeds.
			Effect ef = Singleton<EffectPool>.instance.GetEffect(1174, Victim.gameObject, false);
			AddTarget( Victim, ef );
		}
	}
	
	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );

		if( ut != Owner )
		{
			float fContinuousTime = 0;
			if( ut.SetDistemperature( AIController.State.Frozen, Time.time, fForSeconds, out fContinuousTime ) == true )
			{
				Skill.TargetElement te = FindTarget( ut );
				if( te != null )
				{
					if( te.SkillEffect != null )
					{
						te.SkillEffect.PlayEffect( ut.transform.localPosition );
					}
					// StartTime is moved back by the unused part of the duration, so Tick's expiry
					// falls fContinuousTime after the start.
					te.StartTime -= ( fForSeconds - fContinuousTime );
				}
			}
			else
			{
				// Units that could not be frozen are removed at once, so Tick never plays the end
				// effect for them.
				RemoveTarget( ut );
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
                        // The end effect is played at the unit before RemoveTarget, so it shows
                        // even when the removal succeeds.
                        Effect ef = Singleton<EffectPool>.instance.GetEffect(1175, Targets[i].Target.gameObject, false);
                        ef.PlayEffect( Targets[i].Target.transform.localPosition );
                        
                        // A successful removal keeps i on the same slot for a recheck; a failed
                        // one falls through to ++i.
                        if( RemoveTarget( Targets[i].Target ) )
                            continue;
                              
                    }
                }
			++i;
		}
	}
}
