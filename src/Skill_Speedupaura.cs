/*
 * Adds each living ally on the owner's team at start and reports a move speed rate of Param_1
 * percent over 100, so 25 becomes 0.25.
 */
using UnityEngine;

public class Skill_Speedupaura : Skill
{
    CryptoFloat encrypted_fMoveSpeedRate = new CryptoFloat("Skill_Speedupaura_Speed");
    private float fMoveSpeedRate
    {
        get { return encrypted_fMoveSpeedRate.value; }
        set { encrypted_fMoveSpeedRate.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        
		fMoveSpeedRate = rs.Param_1 / 100f;
	}
	
	protected override void StartSkill()
    {
        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut = GC.GetUnit(i);

            // Only units present when StartSkill runs are added.
            if (ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied)
            {
                AddTarget(ut);
            }
        }
    }
	
	public override void Action()
	{
	}
	
    public override float GetMoveSpeed(Unit ut)
    {
        // The bonus reads as 0 once the owner is dead.
        if (Owner.bIsDied)
            return 0f;

        return fMoveSpeedRate;
    }
}
