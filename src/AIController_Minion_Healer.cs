/*
 * Makes a minion heal first. It asks FindHealTarget for an ally using HealHPRate before falling
 * back to the minion enemy search, and it drops a same-team target once that target's HP rate
 * reaches 1, returning to FindTarget.
 */
using UnityEngine;

//// 치유 소환수 AI : 체력이 낮은 아군을 먼저 치유한다
public class AIController_Minion_Healer : AIController_Minion
{
	const float HealHPRate = 0.8f;

	protected override void UpdateFindTarget(Unit ut)
	{
		Unit heal = ut.FindHealTarget(HealHPRate);
		if (heal != null)
		{
			ut.SetTargetUnit(heal);
			ChangeState(State.ChaseAndAttackTarget);
			return;
		}
		base.UpdateFindTarget(ut);
	}

	protected override void UpdateChaseAndAttack(Unit ut)
	{
		Unit target = ut.TargetUnit;
		if (target != null && target.GetTeamIndex() == ut.GetTeamIndex() && target.GetHPRate() >= 1f)
		{
			ut.SetTargetUnit(null);
			ChangeState(State.FindTarget);
			return;
		}
		base.UpdateChaseAndAttack(ut);
	}
}
