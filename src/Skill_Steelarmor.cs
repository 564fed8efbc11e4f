/*
 * Adds the owner as a target at start and reports a fixed defense level rate of Param_1 percent
 * over 100, so 15 becomes 0.15.
 */
using UnityEngine;

public class Skill_Steelarmor : Skill
{
    CryptoFloat encrypted_fDefLevelRate = new CryptoFloat("Skill_Steelarmor_Def");
    private float fDefLevelRate
    {
        get { return encrypted_fDefLevelRate.value; }
        set { encrypted_fDefLevelRate.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        
		fDefLevelRate = rs.Param_1 / 100f;
	}
	
	public override void Action()
	{
	}

	protected override void StartSkill()
    {
        AddTarget(Owner);
    }
	
    public override float GetDefLevel(Unit ut)
    {
        // Returns the rate for any unit passed in, with no owner check.
        return fDefLevelRate;
    }
}
