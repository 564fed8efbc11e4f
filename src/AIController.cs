/*
 * Runs a unit's behaviour each frame as a state machine over State. Update first applies any
 * queued nextState, then forces Died once the owning Unit reports death, then UpdateState runs the
 * handler for the current state, which usually ends by calling ChangeState. ChangeState will not
 * leave Died while the unit is dead. While a status effect (Freezing, Frozen, Sleeping, Seal,
 * Fascinated) is running, ChangeState only records the requested state, and UpdateState restores
 * that state once EndTime_Distemperature has passed. Subclasses override UpdateFindTarget,
 * UpdateChaseAndAttack or UpdateState to change how targets are chosen and pursued.
 */
using UnityEngine;

//// 유닛의 상태 기계 : 목표 찾기 -> 추적 -> 공격, 이동, 상태이상, 죽음
public class AIController : MonoBehaviour
{
	/// <summary>
	/// Freezing, Frozen, Sleeping, Seal and Fascinated form the status-effect group tested by
	/// IsDistemperature; the other values are ordinary behaviour states.
	/// </summary>
	public enum State
	{
		None,
		Ready,
		Wait,
		FindTarget,
		ChaseAndAttackTarget,
		MoveTo,
		MoveToBattleArea,
		MoveNextArea,
		UsingSkill,
		UsingMoveSkill,
		Freezing,
		Frozen,
		Sleeping,
		Seal,
		Fascinated,
		Died,
		BattleExit
	}

	public State state = State.Wait;		// a spawned unit stands idle until its mode moves it
	/// <summary>
	/// A state queued here is applied by ChangeState at the start of the next Update; None means
	/// nothing is queued, and every completed ChangeState resets it.
	/// </summary>
	public State nextState = State.None;
	/// <summary>
	/// When false, Update does nothing and IsCanControl reports false, so the machine stays frozen
	/// in its current state.
	/// </summary>
	public bool bActiveState = true;
	public float fOldRadius = 0.5f;
	protected Unit Owner;
	/// <summary>
	/// Time.time value at which the current status effect ends; ChangeState and UpdateState both
	/// compare it with Time.time.
	/// </summary>
	protected float EndTime_Distemperature;
	/// <summary>
	/// State to resume when a status effect ends; while an effect blocks ChangeState, the latest
	/// requested state overwrites it.
	/// </summary>
	protected State StateBeforeDistemperature = State.FindTarget;

	protected virtual void Awake()
	{
		Owner = GetComponent<Unit>();
	}

	protected Unit GetOwner()
	{
		// Fetches the Unit again when the cached reference is null, so callers still get the
		// component when Awake has not cached it.
		if (Owner == null)
		{
			Owner = GetComponent<Unit>();
		}
		return Owner;
	}

	/// <summary>
	/// bForce skips both guards below; Update uses it to enter Died.
	/// </summary>
	public virtual void ChangeState(State InState, bool bForce = false)
	{
		// A dead unit stays in Died unless the change is forced, so later transitions from
		// movement or skills cannot restart its behaviour.
		if (!bForce && state == State.Died && GetOwner() != null && GetOwner().bIsDied)
		{
			return;
		}
		// During an active effect the request is deferred rather than dropped: the last request
		// wins and is entered when the effect ends. Died is never deferred.
		if (!bForce && IsDistemperature(state) && Time.time < EndTime_Distemperature && InState != State.Died)
		{
			StateBeforeDistemperature = InState;
			return;
		}
		state = InState;
		nextState = State.None;
		// OnEnterState runs even when InState equals the current state, so re-entering Wait
		// replays the idle animation.
		OnEnterState(InState);
	}

	protected virtual void OnEnterState(State InState)
	{
		Unit ut = GetOwner();
		if (ut == null)
		{
			return;
		}
		switch (InState)
		{
		case State.Wait:
		case State.Ready:
			ut.MoveStop();
			ut.PlayAnimation("Idle", 1f, 0.3f, true);
			break;
		// Entering FindTarget drops the current target unless the unit has locked it, so a locked
		// target survives a new search.
		case State.FindTarget:
			if (!ut.IsLockTarget())
			{
				ut.SetTargetUnit(null);
			}
			break;
		}
	}

	static bool IsDistemperature(State s)
	{
		return s == State.Freezing || s == State.Frozen || s == State.Sleeping || s == State.Seal || s == State.Fascinated;
	}

	/// <summary>
	/// fEndTime is a Time.time value. Unlike ChangeState, this writes state directly, so
	/// OnEnterState does not run and the Died guard is not checked.
	/// </summary>
	public void SetDistemperature(State InState, float fEndTime)
	{
		if (InState == State.None)
		{
			return;
		}
		// Only the first effect in a chain records the state to return to, so an effect stacked on
		// another keeps the original. A unit caught mid-skill returns to FindTarget instead, so it
		// does not come back into a skill state.
		if (!IsDistemperature(state))
		{
			StateBeforeDistemperature = (state == State.UsingSkill || state == State.UsingMoveSkill) ? State.FindTarget : state;
		}
		EndTime_Distemperature = fEndTime;
		state = InState;
		// Fascinated and Seal units keep their movement; a Fascinated unit still chases through
		// UpdateChaseAndAttack in UpdateState.
		if (InState != State.Fascinated && InState != State.Seal)
		{
			GetOwner().MoveStop();
		}
	}

	//// 플레이어가 조종할 수 있는 상태인지
	public bool IsCanControl()
	{
		Unit ut = GetOwner();
		if (ut == null || ut.bIsDied || !bActiveState)
		{
			return false;
		}
		// Only ordinary movement and combat states count; Ready, skills, area moves, status
		// effects and death all refuse control.
		return state == State.FindTarget || state == State.ChaseAndAttackTarget || state == State.MoveTo || state == State.Wait || state == State.MoveToBattleArea;
	}

	public bool IsSelectUnit()
	{
		Unit ut = GetOwner();
		// Unlike IsCanControl, this still accepts units that are using a skill or are frozen,
		// sleeping or sealed; only death, Fascinated and an unspawned unit are excluded.
		return ut != null && !ut.bIsDied && ut.bIsSpawned && state != State.Died && state != State.Fascinated;
	}

	protected virtual void Update()
	{
		Unit ut = GetOwner();
		// Nothing runs without an owner that has a GC, or while bActiveState is off.
		if (ut == null || !bActiveState || ut.GC == null)
		{
			return;
		}
		// The queued state is applied before the death check, so if the unit has died the forced
		// Died overrides it in the same frame.
		if (nextState != State.None)
		{
			ChangeState(nextState);
		}
		// Forced, so an active status effect cannot defer the death.
		if (ut.bIsDied && state != State.Died)
		{
			ChangeState(State.Died, true);
		}
		UpdateState(ut);
	}

	protected virtual void UpdateState(Unit ut)
	{
		switch (state)
		{
		case State.FindTarget:
			UpdateFindTarget(ut);
			break;
		case State.ChaseAndAttackTarget:
			UpdateChaseAndAttack(ut);
			break;
		case State.MoveTo:
			// Arrival within 0.5 of the destination resumes fighting the current target if one is
			// set, and otherwise starts a search.
			if (ut.MoveToDestination(ut.GetMoveSpeed(), 0.5f))
			{
				ChangeState(ut.TargetUnit != null ? State.ChaseAndAttackTarget : State.FindTarget);
			}
			break;
		case State.MoveToBattleArea:
			// An enemy inside sight range interrupts the march; otherwise the unit keeps moving
			// and switches to searching once it is within 1 of the destination.
			if (ut.FindNearestEnemy() is Unit enemy && ut.IsInSiteRange(enemy))
			{
				ut.SetTargetUnit(enemy);
				ChangeState(State.ChaseAndAttackTarget);
			}
			else if (ut.MoveToDestination(ut.GetMoveSpeed(), 1f))
			{
				ChangeState(State.FindTarget);
			}
			break;
		case State.MoveNextArea:
		case State.BattleExit:
			// A positive AreaMoveSpeed overrides normal speed; on arrival the unit waits in Wait.
			if (ut.MoveToDestination(ut.AreaMoveSpeed > 0 ? ut.AreaMoveSpeed : ut.GetMoveSpeed(), 1f))
			{
				ChangeState(State.Wait);
			}
			break;
		case State.UsingSkill:
		case State.UsingMoveSkill:
			// The skill state lasts until the Unit clears CurrentSkill.
			if (ut.CurrentSkill == null)
			{
				ChangeState(State.FindTarget);
			}
			break;
		case State.Freezing:
		case State.Frozen:
		case State.Sleeping:
		case State.Seal:
		case State.Fascinated:
			// state is set to None before ChangeState so that the status-effect guard in
			// ChangeState no longer applies. A remembered state that is itself an effect is
			// replaced by FindTarget, because its end time has already passed.
			if (Time.time >= EndTime_Distemperature)
			{
				ut.EndDistemperature();
				State back = StateBeforeDistemperature;
				state = State.None;
				ChangeState(IsDistemperature(back) ? State.FindTarget : back);
			}
			else if (state == State.Fascinated)
			{
				UpdateChaseAndAttack(ut);
			}
			break;
		}
	}

	protected virtual void UpdateFindTarget(Unit ut)
	{
		// With no enemy the unit stays in FindTarget and searches again next frame.
		Unit enemy = ut.FindNearestEnemy();
		if (enemy != null)
		{
			ut.SetTargetUnit(enemy);
			ChangeState(State.ChaseAndAttackTarget);
		}
		else
		{
			ut.PlayAnimation("Idle", 1f, 0.3f, true);
		}
	}

	//// 사거리 안이면 공격, 아니면 추적
	protected virtual void UpdateChaseAndAttack(Unit ut)
	{
		Unit target = ut.TargetUnit;
		// A dead or inactive target is dropped, lock included, and so is a hidden one that this
		// unit has not detected. Only a unit in ChaseAndAttackTarget switches to FindTarget; a
		// Fascinated caller keeps its state and just loses the target.
		if (target == null || target.bIsDied || !target.gameObject.activeSelf || (target.bIsHidden && !ut.bIsDetected))
		{
			ut.UnLockTarget();
			ut.SetTargetUnit(null);
			if (state == State.ChaseAndAttackTarget)
			{
				ChangeState(State.FindTarget);
			}
			return;
		}
		if (ut.IsInAttackRange(target))
		{
			ut.MoveStop();
			ut.UpdateAttack();
		}
		else
		{
			ut.SetDestination(target.GetFeetPosition());
			// Stops at attack range plus half the target's radius; for example, range 3 and target
			// radius 1 stop at 3.5.
			ut.MoveToDestination(ut.GetMoveSpeed(), ut.GetAttackRange() + target.GetRadius() * 0.5f);
		}
	}
}
