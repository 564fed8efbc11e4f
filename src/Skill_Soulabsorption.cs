/*
 * Each Tick collects living enemy units of exact type Unit that pass the owner's site range check,
 * and keeps them as targets. When one leaves, LeaveUnit builds a list of living allies holding a
 * skill with the same index and picks the one nearest to the leaving unit. Only the instance whose
 * owner is that nearest ally sends a projectile from the leaving unit and, after fDrainTime
 * seconds, heals that ally. StartSkill must run before any leave, because it creates the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_Soulabsorption : Skill
{
    CryptoFloat encrypted_fTakeHpRate = new CryptoFloat("Skill_Soulabsorption_Take");
    float fTakeHpRate
    {
        get { return encrypted_fTakeHpRate.value; }
        set { encrypted_fTakeHpRate.value = value; }
    }
    
    CryptoFloat encrypted_fDebuffTime = new CryptoFloat("Skill_Soulabsorption_Debuff");
    float fDebuffTime
    {
        get { return encrypted_fDebuffTime.value; }
        set { encrypted_fDebuffTime.value = value; }
    }
    /// <summary>
    /// Holds Param_2 truncated to whole seconds, so 2.5 becomes 2. It is passed to the projectile
    /// and is also used as the heal delay.
    /// </summary>
    int fDrainTime;

    private bool bDebuff;        
    /// <summary>
    /// Stays null until StartSkill creates it; it is refilled during each LeaveUnit.
    /// </summary>
    List<Unit> SameSkillAlly;
    Vector3 SoulSpawnPos = new Vector3();

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        
		// Param_1 is a percentage: 25 becomes 0.25, a quarter of the ally's max HP per heal.
		fTakeHpRate = rs.Param_1 / 100f;
		fDrainTime = (int)rs.Param_2;
        if (Res_Skill.BulletResID > 0)
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
	}
	
	public override void Action()
	{
	}
	
	protected override void StartSkill()
    {
        SameSkillAlly = new List<Unit>();
	}
	
    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // A dead owner neither searches for allies nor sends a projectile.
        if (Owner.bIsDied)
            return;

        // Find Nearest Same Skill Alliance
        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit buf = GC.GetUnit(i);
            if (buf.GetTeamIndex() == Owner.GetTeamIndex() && !buf.bIsDied)
            {
                for (int j = 0; j < buf.AutoSkills.Count; ++j)
                {
                    // An ally with several matching auto skills is added once per match.
                    // Duplicates sit at the same distance, so the strict comparison below still
                    // keeps the first one.
                    if (buf.AutoSkills[j].Res_Skill.Index == this.Res_Skill.Index)
                    {
                        SameSkillAlly.Add(buf);
                    }
                }
            }
        }

        // Find Nearest Owner
        float fMinDist = 10000f;
        // Index 0 is the fallback. An empty list returns at the count check. Otherwise, if no
        // living ally lies closer than 10000, the first entry is used.
        int nNearestOwnerIndex = 0;
        Vector3 UtPosition = ut.transform.position;
        for (int i = 0; i < SameSkillAlly.Count; i++)
        {
            if (SameSkillAlly[i] == null)
                continue;

            if (SameSkillAlly[i].bIsDied)
                continue;

            if (fMinDist > Vector3.Distance(UtPosition, SameSkillAlly[i].transform.position))
            {
                fMinDist = Vector3.Distance(UtPosition, SameSkillAlly[i].transform.position);
                nNearestOwnerIndex = i;
            }
        }

        if (SameSkillAlly.Count <= nNearestOwnerIndex)
            return;

        // The method goes on only when the nearest ally is this skill's own owner.
        if (SameSkillAlly[nNearestOwnerIndex] != Owner)
            return;

        // Apply
        SoulSpawnPos = UtPosition;
        // The projectile starts at the leaving unit's position, raised by that unit's height.
        SoulSpawnPos.y += ut.GetHeight();

        Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
        projectile.SetTargetAndPlay(SameSkillAlly[nNearestOwnerIndex], ut, SoulSpawnPos, GC, this, fDrainTime, true);

        // StartCoroutine needs an active GameObject; when the object is inactive, the projectile
        // still flies but no heal follows.
        if (gameObject.activeSelf == true)
            StartCoroutine(DelayHeal(SameSkillAlly[nNearestOwnerIndex]));

        // Recompute Ally list
        SameSkillAlly.Clear();
    }
	
    IEnumerator DelayHeal(Unit Target)
    {
        // Waits the same whole seconds given to the projectile, then heals only if the ally
        // reference is not null.
        yield return new WaitForSeconds(fDrainTime);
        if (Target != null)
        {
            Effect TickEff = Singleton<EffectPool>.instance.GetEffect(1066, Target.gameObject, true);
            TickEff.PlayEffect(Target.transform.localPosition);
            // For example, max HP 2000 at a rate of 0.25 heals 500.
            Target.HealHP(Target, Target.GetMaxHP() * fTakeHpRate, false, this);
        }
    }
	
    protected override void Tick()
    {
        // When the owner is dead, every target is cleared and nothing new is added.
        if (Owner.bIsDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].Target.bIsDied)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            ++i;
        }

        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut = GC.GetUnit(i);

            if (ut.bCreature == false)
                continue;

            if (ut.GetTeamIndex() != Owner.GetTeamIndex())
            {
                if (ut.bIsDied == false)
                {
                    // This is an exact type match, so units whose runtime type is a subclass of
                    // Unit are skipped.
                    if (ut.GetType() == typeof(Unit))
                    {
                        if (Owner.IsInSiteRange(ut, 1f) == true)
                        {
                            // Here true means that no current target matched. A match sets it to
                            // false, so each unit is added only once.
                            bool bExistedAlready = true;
                            for (int j = 0; j < Targets.Count; ++j)
                            {
                                if (Targets[j].Target == ut)
                                {
                                    bExistedAlready = false;
                                    break;
                                }
                            }

                            if (bExistedAlready == true)
                            {
                                AddTarget(ut);
                            }
                        }
                    }
                }
            }
        }
    }
}
