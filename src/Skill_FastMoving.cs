/*
 * Adds Param_1 percent move speed (20 → 0.2) to its owner only. Action does nothing, so the first
 * Update starts the skill by targeting the owner.
 */
using UnityEngine;

//// 이동 속도 증가 (Param_1 : 증가율 %)
public class Skill_FastMoving : Skill
{
	protected float fMoveSpeedRate;

	protected override void InitParam(ResSkill rs)
	{
		fMoveSpeedRate = rs.Param_1 / 100f;
	}

	public override void Action()
	{
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null);
	}

	public override float GetMoveSpeed(Unit ut)
	{
		return (ut == Owner) ? fMoveSpeedRate : 0f;
	}
}
