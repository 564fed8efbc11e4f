/*
 * Team skill that, when activated, marks every living teammate within the owner's sight range as a
 * target for fForSeconds, while TakeDamage zeroes any damage that carries a skill. Action resets
 * StartTime on each Skill_Perfectbalance held by qualifying teammates, and Active plays effects
 * and collects targets. IsUsableAI picks an activation chance from the number of living teammates.
 * Tick plays a pulse effect every two seconds and expires targets.
 */
using UnityEngine;
using System;

public class Skill_Perfectbalance : Skill//완벽한 균형
{

	CryptoFloat	encrypted_fForSeconds = new CryptoFloat("Skill_Perfectbalance_For");
	float fForSeconds
	{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		fForSeconds = rs.Param_1;		

		Singleton<EffectPool>.instance.ForcePrecache( (int)EIndexEffect.CaseSkillPerfectbalance, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( (int)EIndexEffect.CaseSkillPerfectbalanceTarget, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( (int)EIndexEffect.CaseSkillPerfectbalanceTick, 4 );
	}

	public override void Action()
	{
		base.Action();

		// The reset runs only when the owner's IsFriend is 0, and only for living creature units
		// on the same team whose IsFriend is also 0.
		if( Owner.IsFriend == 0 )
		{
            for (int i = 0; i < GC.GetUnitNum(); ++i)
            {
                Unit tempUnit = GC.GetUnit(i);

                if (tempUnit.GetTeamIndex() == Owner.GetTeamIndex()
                    && false == tempUnit.bIsDied
                    && true == tempUnit.bCreature
                    && 0 == tempUnit.IsFriend)
                {
                    for (int j = 0; j < tempUnit.ActiveSkills.Count; ++j)
                    {
                        // GetType().Equals matches the exact type, so subclasses of
                        // Skill_Perfectbalance keep their StartTime; each match, including the
                        // owner's own if it qualifies, restarts at the current time.
                        if (tempUnit.ActiveSkills[j].GetType().Equals(typeof(Skill_Perfectbalance)))
                        {
                            tempUnit.ActiveSkills[j].StartTime = Time.time;
                        }
                    }

                    for (int j = 0; j < tempUnit.AutoSkills.Count; ++j)
                    {
                        if (tempUnit.AutoSkills[j].GetType().Equals(typeof(Skill_Perfectbalance)))
                        {
                            tempUnit.AutoSkills[j].StartTime = Time.time;
                        }
                    }
                }
            }
		}
	}
	public override void Active()
	{
		base.Active();

		//Effect
		Effect eft1 = Singleton<EffectPool>.instance.GetEffect( (int)EIndexEffect.CaseSkillPerfectbalance, Owner.gameObject );
		eft1.PlayEffect( Owner.transform.localPosition );

		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit tempUnit = GC.GetUnit(i);
			if( tempUnit.GetTeamIndex() == Owner.GetTeamIndex() && !tempUnit.bIsDied && Owner.IsInSiteRange( tempUnit ) )
			{
				Effect eft = Singleton<EffectPool>.instance.GetEffect( (int)EIndexEffect.CaseSkillPerfectbalanceTarget, tempUnit.gameObject );
				eft.PlayEffect( tempUnit.transform.localPosition );

				AddTarget( tempUnit, null );
			}
		}
	}

	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate )
	{
		if( sk != null ) // 스킬로 인한 공격은 받지 않도록 한다.
			fDamage = 0;
		
		return true;
	}
	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() )
			return false;

		int iCheckBuffCount = 0;
		int iRateIndex = 0;
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit tempUnit = GC.GetUnit(i);
			if( tempUnit.GetTeamIndex() == Owner.GetTeamIndex() && !tempUnit.bIsDied )
				++iCheckBuffCount;
		}

		// Living teammates, the owner counted if alive: more than 3 gives 800, 2 or 3 gives 600, 1
		// gives 200 and 0 leaves 0, each out of 1000.
		if( 3 < iCheckBuffCount )
			iRateIndex = 800;
		else if( 1 < iCheckBuffCount )
			iRateIndex = 600;
		else if( 0 < iCheckBuffCount )
			iRateIndex = 200;
		
		bool bIsActive = Utility.Math.IsInRandom( iRateIndex, 1000 );
		
		return bIsActive;
	}
	protected override void Tick()
	{
		//Tick Effect
		for( int i=0; i<Targets.Count; i++ )
		{
			// Adding 2 to TickTime instead of setting it to now keeps the pulses two seconds
			// apart; dead targets get no pulse but stay listed until they expire.
			if( Targets[i].TickTime+2f <= Time.time && !Targets[i].Target.bIsDied )
			{
				Effect eft = Singleton<EffectPool>.instance.GetEffect( (int)EIndexEffect.CaseSkillPerfectbalanceTick, Targets[i].Target.gameObject );
				eft.PlayEffect( Targets[i].Target.transform.localPosition );
				
				Targets[i].TickTime += 2f;
			}
		}


		for( int i=0; i<Targets.Count; i++ )
		{
			// No entry is skipped, so the owner's entry, if any, also expires after fForSeconds;
			// stepping i back revisits the entry that shifted into slot i.
			if( Targets[i].StartTime+fForSeconds < Time.time ) // 상태 시간 끗 
			{
				if( RemoveTarget( Targets[i].Target ) )
				{
					--i;
					continue;
				}
			}
		}
	}
}
