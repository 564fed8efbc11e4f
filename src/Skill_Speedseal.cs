/*
 * Adds the owner as a target at start and reports a fixed attack speed rate of Param_1 percent
 * over 100, so 20 becomes 0.2.
 */
using UnityEngine;

public class Skill_Speedseal : Skill
{
    CryptoFloat encryptedAtkSpeedRate = new CryptoFloat("Skill_Speedseal_Rate");
    private float fAtkSpeedRate
    {
        get { return encryptedAtkSpeedRate.value; }
        set { encryptedAtkSpeedRate.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        
		fAtkSpeedRate = rs.Param_1 / 100f;
	}
	
	public override void Action()
	{
	}

	protected override void StartSkill()
    {
        AddTarget(Owner);
    }
	
    public override float GetAttackSpeed(Unit ut)
    {
        // Returns the rate for whatever unit is passed in, with no owner or team check.
        return fAtkSpeedRate;
    }
}
