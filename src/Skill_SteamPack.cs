/*
 * When activated, the owner pays a share of its current HP, and each living allied creature gets
 * an attack speed rate for fForSeconds. Active plays the effects and adds the targets, and
 * GetAttackSpeed reports the rate. Tick removes a target when its time passes or it dies.
 */
using UnityEngine;

public class Skill_SteamPack : Skill
{
    CryptoFloat encryptedForSeconds = new CryptoFloat("Skill_SteamPack_ForSeconds");
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    CryptoFloat encryptedIncAtkSpeedRate = new CryptoFloat("Skill_SteamPack_IncAtkSpeedRate");
    private float fIncAtkSpeedRate
    {
        get { return encryptedIncAtkSpeedRate.value; }
        set { encryptedIncAtkSpeedRate.value = value; }
    }

    CryptoFloat encryptedCostHPRate = new CryptoFloat("Skill_SteamPack_LeftHPRate");
    private float fCostHPRate
    {
        get { return encryptedCostHPRate.value; }
        set { encryptedCostHPRate.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        
        // Param_1 is the HP cost percent and Param_3 the speed bonus percent, each divided by 100.
        fCostHPRate = rs.Param_1 / 100f;
		fForSeconds = rs.Param_2;
		fIncAtkSpeedRate = rs.Param_3 / 100f;
	}
	
    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        int n = 900;
        // Once the base checks pass, the AI decision rests on IsInRandom with 900 out of 1000.
        bool isActive = Utility.Math.IsInRandom(n, 1000);

        return isActive;
    }
	
    public override float GetAttackSpeed(Unit ut)
    {
        return fIncAtkSpeedRate;
    }
	
    public override void Active()
    {
        base.Active();

        // Effect
        Effect FocusEffect = Singleton<EffectPool>.instance.GetEffect(1210, Owner.gameObject, true);
        // After this effect, the cost is taken from current HP, not max HP: 800 HP at 0.2 leaves
        // 640, so the cost alone never brings HP to 0.
        FocusEffect.PlayEffect(Owner.transform.localPosition);

        // Decrease self-hp
        Owner.fHP = Owner.fHP - Owner.fHP * fCostHPRate;

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit ut = GC.GetUnit(i);
            // Only creatures on the owner's team count; the owner is included when it meets the
            // same tests.
            if (ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied && ut.bCreature)
            {
                Effect TargetEffect = Singleton<EffectPool>.instance.GetEffect(1209, ut.gameObject, true);
                TargetEffect.PlayEffect(ut.transform.localPosition);

                AddTarget(ut);
            }
        }
    }

	protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            // Expiry or death removes a target; the index stays in place after a removal.
            if ((Targets[i].StartTime + fForSeconds < Time.time || Targets[i].Target.bIsDied))
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            ++i;
        }
    }
}
