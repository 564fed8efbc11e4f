using UnityEngine;

//// 와드 AI : 공격도 이동도 하지 않고 자리를 지킨다 (스킬만 동작)
public class AIController_Ward : AIController
{
	protected override void UpdateState(Unit ut)
	{
		if (state == State.FindTarget || state == State.ChaseAndAttackTarget || state == State.MoveTo || state == State.MoveToBattleArea)
		{
			ChangeState(State.Wait);
		}
	}
}
