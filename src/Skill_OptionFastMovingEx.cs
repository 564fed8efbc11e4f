/*
 * Reuses the Skill_FastMoving behaviour but takes its speed rate from the Move equipment status.
 */
using UnityEngine;

public class Skill_OptionFastMovingEx : Skill_FastMoving 
{
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		// This runs after base.Init, so it overwrites whatever the base set for fMoveSpeedRate.
		fMoveSpeedRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.Move);
	}
	
	/// <summary>
	/// Empty, so no parameters are read from rs through this hook.
	/// </summary>
	protected override void InitParam( ResSkill rs )
	{
		
	}
}
