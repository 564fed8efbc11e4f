/*
 * Keeps a tower in place while it fights. It takes a target only when one is already inside attack
 * range, and it drops the target as soon as the target dies or leaves range; these overrides issue
 * no movement.
 */
using UnityEngine;

//// 타워 AI : 움직이지 않고 사거리 안의 적만 공격한다
public class AIController_Tower : AIController
{
	protected override void UpdateFindTarget(Unit ut)
	{
		Unit enemy = ut.FindNearestEnemy();
		if (enemy != null && ut.IsInAttackRange(enemy))
		{
			ut.SetTargetUnit(enemy);
			ChangeState(State.ChaseAndAttackTarget);
		}
	}

	protected override void UpdateChaseAndAttack(Unit ut)
	{
		Unit target = ut.TargetUnit;
		if (target == null || target.bIsDied || !ut.IsInAttackRange(target))
		{
			ut.SetTargetUnit(null);
			ChangeState(State.FindTarget);
			return;
		}
		ut.UpdateAttack();
	}
}
