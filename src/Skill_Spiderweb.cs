/*
 * Webs the owner's enemy target. IsUsable records the target and checks its team and range. Active
 * plays a focus effect and a projectile, then starts a delay, after which the web effect plays and
 * the enemy becomes a target. EnterUnit applies the None state for fForSeconds. Tick deals damage
 * every fTickSeconds and removes the target when its time passes or it dies. LeaveUnit plays a
 * finish effect and turns the web off. Active relies on IsUsable having set TargetEnemy.
 */
using UnityEngine;
using System.Collections;

public class Skill_Spiderweb : Skill
{
    /// <summary>
    /// Set by IsUsable and read later by Active, DelayAttack and ActiveEffectSpiderWeb, so another
    /// IsUsable call in between changes which unit gets webbed.
    /// </summary>
    Unit TargetEnemy;
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Spiderweb_For");
	private float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }

    CryptoFloat encrypted_fAttackLevel = new CryptoFloat("Skill_Spiderweb_AtkLevel");
	private float fAttackLevel
    {
        get { return encrypted_fAttackLevel.value; }
        set { encrypted_fAttackLevel.value = value; }
    }

    CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Spiderweb_Tick");
    private float fTickSeconds
    {
        get { return encrypted_fTickSeconds.value; }
        set { encrypted_fTickSeconds.value = value; }
    }

    /// <summary>
    /// Seconds between Active and the target being added.
    /// </summary>
    private const float DelaySeconds = 0.3f;

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);

        // Load Params.
		fForSeconds = rs.Param_1;
		fTickSeconds = rs.Param_2;
		// Param_3 is a damage multiplier in percent, so 150 becomes 1.5.
		fAttackLevel = rs.Param_3 / 100f;

        Singleton<EffectPool>.instance.ForcePrecache(1125, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1167, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1168, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1169, 1);

        if (Res_Skill.BulletResID > 0)
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
	}
	
    public override bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        // The reason is set before each check, so a false return carries the failing check's
        // reason: a missing or same-team target gives NoTarget, and being out of range gives
        // FarTarget.
        Reason_CannotUse = Skill.Reason.NoTarget;
        TargetEnemy = Owner.TargetUnit;

        if (TargetEnemy == null)
            return false;
        if (TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex())
            return false;

        Reason_CannotUse = Skill.Reason.FarTarget;
        return Owner.IsInAttackRange(TargetEnemy);
    }

	public override void Active()
	{
        // With no target recorded, nothing is played or added.
        if (null == TargetEnemy)
            return;
        
        Effect FocusEffect = Singleton<EffectPool>.instance.GetEffect(1125, null);
        FocusEffect.PlayEffect(Owner.transform.localPosition);
		
        if (Res_Skill.BulletResID > 0)
        {
            Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            if (null != projectile)
            {
                projectile.SetTargetAndPlay(TargetEnemy, Owner, Owner.transform.localPosition, GC, this, 0);
            }
        }
        StartCoroutine(DelayAttack());
	}
	
	IEnumerator DelayAttack()
	{
        yield return new WaitForSeconds(DelaySeconds);
        // The web effect plays only when a bullet is configured; AddTarget runs after the delay
        // either way.
        if (Res_Skill.BulletResID > 0)
            ActiveEffectSpiderWeb();
        
        AddTarget(TargetEnemy);
	}
	
	FX_AnimateMesh EffectAnim;
	Effect RootEffect;
	public void ActiveEffectSpiderWeb()
	{
        // RootEffect and EffectAnim are single shared fields, so a later web replaces them, and
        // LeaveUnit turns off whichever web was stored last.
        RootEffect = null;
		// EffectBase 및 effect리소스 load.
        
		RootEffect = Singleton<EffectPool>.instance.GetEffect(1168);
		if(null!=RootEffect)
		{
			RootEffect.PlayEffect(TargetEnemy.transform.localPosition);
			
			EffectAnim = RootEffect.GetComponentInChildren<FX_AnimateMesh>();
			if(null!=EffectAnim)
			{
                // The mesh animation is given the same length as the target's duration.
                EffectAnim.SetForTime(fForSeconds);
			}
		}
	}
	
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
    {
        // Multiplies the damage by fAttackLevel and returns true; for example, 100 at 1.5 gives
        // 150.
        fDamage = fDamage * fAttackLevel;
        return true;
    }

	public override void EnterUnit(Unit ut)
	{
        base.EnterUnit(ut);

        float fSetRemainTime = 0f;
        // Shifts StartTime the same way as Skill_Smallstun, so the target expires when the granted
        // remain time ends. A refused state drops the unit.
        if (ut.SetDistemperature(AIController.State.None, Time.time, fForSeconds, out fSetRemainTime))
        {
            Skill.TargetElement target = FindTarget(ut);
            if (target != null)
            {
                target.StartTime -= fForSeconds - fSetRemainTime;
            }
        }
        else
            RemoveTarget(ut);
	}
	
	/// <summary>
	/// Plays the finish effect at the leaving unit and turns the stored web off before the base
	/// handling runs.
	/// </summary>
	public override void LeaveUnit(Unit ut)
	{
        // AddEffect
        Effect FinishedEffect = Singleton<EffectPool>.instance.GetEffect(1169, null);
        if (null != FinishedEffect)
        {
            FinishedEffect.PlayEffect(ut.transform.localPosition);
        }

        //Remove Effect
        if (null != RootEffect)
        {
            RootEffect.TurnOffEffect();
        }

        base.LeaveUnit(ut);
	}
	
    public override void PostDied(Unit Attacker, Unit Victim)
    {
        base.PostDied(Attacker, Victim);
    }
	
    protected override void Tick()
    {
        // Damage follows each target's own TickTime. Adding fTickSeconds instead of setting it to
        // the current time keeps the rhythm, and missed ticks are made up one per call.
        for (int i = 0; i < Targets.Count; ++i)
        {
            if (Targets[i].TickTime + fTickSeconds <= Time.time)
            {
                if (null != Targets[i].Target)
                {
                    float fDefSumLevel = 0f;
                    // Damage is the base value from GetBasicD times fAttackLevel; the defense sum
                    // it outputs is passed on to TakeDamage.
                    float fDamage = Utility.Game.GetBasicD(Owner, Targets[i].Target, out fDefSumLevel) * fAttackLevel;
                    bool IsCritical = false;
                    Targets[i].Target.TakeDamage(Owner, ref fDamage, ref IsCritical, this, fDefSumLevel, false);
                }

                Targets[i].TickTime += fTickSeconds;
            }
        }

        // Removes a target on expiry or death; the index advances only when the target stays.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time || Targets[i].Target.bIsDied)
            {
                // Ends the shared web animation before the target is removed.
                if (EffectAnim!=null) EffectAnim.EndAnim(1.5f);
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            ++i;
        }
    }
}
