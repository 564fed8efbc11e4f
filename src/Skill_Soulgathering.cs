/*
 * Stacks an attack bonus on the owner each time a target leaves. StartSkill adds living allies,
 * Revive re-adds the revived unit, and Tick removes dead ones. Each LeaveUnit records the time and
 * adds fAtkRate to fAtkSumRate. Tick subtracts the rate again once a recorded time is more than
 * fForSeconds old, and GetAttackLevel reports the sum only for the owner.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill_Soulgathering : Skill
{
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Soulgathering_For");
    private float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }

    CryptoFloat encrypted_fAtkRate = new CryptoFloat("Skill_Soulgathering_Atk");
    private float fAtkRate
    {
        get { return encrypted_fAtkRate.value; }
        set { encrypted_fAtkRate.value = value; }
    }

    private float fAtkSumRate;
    /// <summary>
    /// Holds one start time per stack added in LeaveUnit; Tick takes its share back out of
    /// fAtkSumRate when it expires.
    /// </summary>
    private List<float> SumStartTime = new List<float>();
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        
		fForSeconds = rs.Param_1;
		fAtkRate = rs.Param_2 / 100f;
	}
	
	protected override void StartSkill()
    {
        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut = GC.GetUnit(i);

            if (ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied)
            {
                AddTarget(ut);
            }
        }
    }
	
	public override void Action()
	{
	}
	
    public override void Revive(Unit ut)
    {
        AddTarget(ut);
    }
	
	public override float GetAttackLevel(Unit ut)
    {
        if (Owner == ut)
        {
            return fAtkSumRate;
        }

        return 0f;
    }
	
    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        SumStartTime.Add(Time.time);
        // For example, Param_2 of 10 gives 0.1 per leave, and three leaves within fForSeconds give
        // 0.3.
        fAtkSumRate += fAtkRate;
    }
	
    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].Target.bIsDied)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            i++;
        }

        // An expired entry is removed together with its share of the summed rate.
        for (int i = 0; i < SumStartTime.Count; ++i)
        {
            if (SumStartTime[i] + fForSeconds < Time.time)
            {
                fAtkSumRate -= fAtkRate;
                SumStartTime.RemoveAt(i);
            }
        }
    }
}
