/*
 * Gives the owner a chance on plain attacks to put the victim into the Freezing state for a fixed
 * time. PostAttack rolls the chance through the owner, and a success adds the victim as a target.
 * EnterUnit then applies Freezing to that target. Tick drops each non-owner target once its time
 * is up. The owner, added in StartSkill, is never removed by Tick.
 */
using UnityEngine;

public class Skill_Smallstun : Skill
{
    protected CryptoFloat encrypted_iStunRate = new CryptoFloat("Skill_Smallstun_Rate");
    protected int iStunRate
    {
        get { return (int)encrypted_iStunRate.value; }
        set { encrypted_iStunRate.value = value; }
    }
    
    protected CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Smallstun_For");
    protected float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }
    
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        InitParam(rs);
	}
	
    /// <summary>
    /// The method is virtual, so a subclass can read the parameters another way. Param_1 is cast to
    /// int before it is multiplied by ten, so 3.7 becomes 30. The value is stored as a float and
    /// read back as an int through iStunRate.
    /// </summary>
    protected virtual void InitParam(ResSkill rs)
    {
        // Load Params.
        iStunRate = (int)rs.Param_1 * 10;
        fForSeconds = rs.Param_2;
    }

    public override void Action()
    {
    }
    
    protected override void StartSkill()
    {
        AddTarget(Owner);
    }
	
	public override void EnterUnit(Unit ut)
	{
        base.EnterUnit(ut);

        if (ut != Owner)
        {
            float fSetRemainTime = 0f;
            // If the Freezing state cannot be applied, the unit is dropped from the targets at
            // once.
            if (ut.SetDistemperature(AIController.State.Freezing, Time.time, fForSeconds, out fSetRemainTime))
            {
                Skill.TargetElement target = FindTarget(ut);
                if (target != null)
                {
                    // This moves StartTime back by the part of the duration that was not granted,
                    // so that Tick's expiry matches fSetRemainTime. For example, 3 s requested
                    // with 1 s remaining moves StartTime back 2 s, and the target expires 1 s from
                    // now.
                    target.StartTime -= fForSeconds - fSetRemainTime;
                }
            }
            else
                RemoveTarget(ut);
        }
	}
	
	public override void LeaveUnit(Unit ut)
	{
        base.LeaveUnit(ut);
	}

    public override void PostAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        if (sk == null)
        {
            // Only hits with no skill attached (sk is null) roll the chance. They roll it with the
            // rate that InitParam scaled by ten.
            if (Owner.SetCastSkill(iStunRate, Victim))
            {
                AddTarget(Victim);
            }
        }
    }

    protected override void Tick()
    {
        // The index advances only when nothing was removed, because a successful RemoveTarget
        // shifts the next element into slot i.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].Target != Owner)
            {
                if (Targets[i].StartTime + fForSeconds < Time.time)
                {
                    if (RemoveTarget(Targets[i].Target))
                        continue;
                }
            }
            ++i;
        }
    }
}
