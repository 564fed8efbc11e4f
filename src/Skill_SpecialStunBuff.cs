/*
 * Keeps every living unit, of any team, as a target. Its effect comes from two hooks: when a unit
 * on the owner's team attacks a victim in the Freezing state, the damage rises by fDamageRate, and
 * when a unit of another team changes into Freezing, the owner heals a share of its own max HP.
 * Tick drops dead targets and adds living units that are missing. It clears all targets once the
 * owner is dead.
 */
using UnityEngine;

public class Skill_SpecialStunBuff : Skill
{
    CryptoFloat encrypted_fDamageRate = new CryptoFloat("Skill_SpecialStunBuff_AAL");
    private float fDamageRate
    {
        get { return encrypted_fDamageRate.value; }
        set { encrypted_fDamageRate.value = value; }
    }

    CryptoFloat encrypted_fHealAmount = new CryptoFloat("Skill_SpecialStunBuff_HA");
    private float fHealAmount
    {
        get { return encrypted_fHealAmount.value; }
        set { encrypted_fHealAmount.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        
        wx = 1f;
        TickTime_AutoAI = 1f;
		// Both parameters are percentages, so 50 becomes 0.5.
		fDamageRate = rs.Param_1 / 100f;
		fHealAmount = rs.Param_2 / 100f;
	}

	public override void Action()
	{
	}
	
	protected override void StartSkill()
    {
        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit ut = GC.GetUnit(i);

            if (ut.bIsDied == false)
            {
                AddTarget(ut);
            }
        }
    }
	
    public override void PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // The team is compared with the attacker's, so attacks by any ally count, not just the
        // owner's.
        if (Owner.GetTeamIndex() != Attacker.GetTeamIndex())
            return;

        if (Victim.AICtrl.state == AIController.State.Freezing)
        {
            // For example, 200 damage at a rate of 0.5 becomes 300.
            fDamage = fDamage + fDamage * fDamageRate;
        }
    }

    public override void PostChangeAIState(Unit ut, AIController.State changedState)
    {
        // Only units on other teams trigger the heal, once per change into Freezing.
        if (Owner.GetTeamIndex() == ut.GetTeamIndex())
            return;

        if (changedState == AIController.State.Freezing)
        {
            // For example, max HP 1000 at 0.1 heals the owner by 100.
            Owner.HealHP(Owner, Owner.GetMaxHP() * fHealAmount, false);
        }
    }

    /// <summary>
    /// A linear scan, so the refill loop in Tick costs units times targets on each call.
    /// </summary>
    private bool IsExistTarget(Unit ut)
    {
        for (int i = 0; i < Targets.Count; ++i)
        {
            if (Targets[i].Target == ut)
            {
                return true;
            }
        }

        return false;
    }

    protected override void Tick()
    {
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

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit ut = GC.GetUnit(i);

            // Units that are alive but not yet targets, such as those that came back after
            // StartSkill, are added here.
            if (IsExistTarget(ut) == false && ut.bIsDied == false)
            {
                AddTarget(ut);
            }
        }
    }
}
