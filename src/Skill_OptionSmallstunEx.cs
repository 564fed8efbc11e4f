/*
 * Variant of the small stun whose duration comes from the skill data and whose stun rate comes
 * from equipment, scaled by 1000 and truncated, so 0.0155 gives 15.
 */
using UnityEngine;

public class Skill_OptionSmallstunEx : Skill_Smallstun//스턴 증가
{

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		fForSeconds = rs.Param_1;

		iStunRate = (int)(InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.Stun) * 1000.0f);
	}

	protected override void InitParam( ResSkill rs )
	{
	}
	
}
