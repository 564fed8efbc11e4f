/*
 * Makes a minion follow its Owner when it has no fight. An enemy is engaged only within sight
 * range extended by 2, or at any distance if there is no Owner; otherwise the minion walks to its
 * Owner and idles once within both radii plus 2.
 */
using UnityEngine;

//// 소환수 AI : 적이 없으면 주인을 따라다닌다
public class AIController_Minion : AIController
{
	protected override void UpdateFindTarget(Unit ut)
	{
		Unit enemy = ut.FindNearestEnemy();
		if (enemy != null && (ut.Owner == null || ut.IsInSiteRange(enemy, 2f)))
		{
			ut.SetTargetUnit(enemy);
			ChangeState(State.ChaseAndAttackTarget);
			return;
		}
		if (ut.Owner != null && !ut.Owner.bIsDied)
		{
			ut.SetDestination(ut.Owner.GetFeetPosition());
			if (ut.MoveToDestination(ut.GetMoveSpeed(), ut.GetRadius() + ut.Owner.GetRadius() + 2f))
			{
				ut.PlayAnimation("Idle", 1f, 0.3f, true);
			}
		}
	}
}
