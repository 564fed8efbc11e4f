/*
 * Records which input feedback is currently showing: a touch or blocked-move marker, a selected
 * enemy or ally, and a drag line. It draws nothing itself.
 */
using UnityEngine;

//// 조작 표시 이펙트 (터치 지점, 선택한 아군/적, 드래그 선) : 지금 보여지는 것만 기억한다
public class EffectInterface
{
	public Vector3 TouchPoint;
	public bool bTouchShown;
	public bool bCantMoveShown;
	public Unit SelectedEnemy;
	public Unit SelectedAlly;
	public Unit SelectedUnit;
	public Unit DragOwner;
	public Unit DragTarget;
	public Vector3 DragPoint;
	public bool bDragShown;

	public void NormalTouch(Vector3 vPos, GameObject Owner)
	{
		// The normal and blocked-move markers exclude each other; each call turns the other one
		// off.
		TouchPoint = vPos;
		bTouchShown = true;
		bCantMoveShown = false;
	}

	public void CantMoveTouch(Vector3 vPos)
	{
		TouchPoint = vPos;
		bCantMoveShown = true;
		bTouchShown = false;
	}

	public void EnemyNormalSelect(Unit ut)
	{
		// Enemy and ally selection are exclusive in the same way.
		SelectedEnemy = ut;
		SelectedAlly = null;
	}

	public void AllyNormalSelect(Unit ut)
	{
		SelectedAlly = ut;
		SelectedEnemy = null;
	}

	public void ChangeUnitNormalSelect(Unit OldUnit, Unit NewUnit)
	{
		SelectedUnit = NewUnit;
	}

	public void DragingTarget(Vector3 vPos, Unit Owner, Unit Target)
	{
		DragPoint = vPos;
		DragOwner = Owner;
		DragTarget = Target;
		bDragShown = true;
	}

	public void StopDrag()
	{
		// Ending a drag keeps DragOwner and DragPoint; only the target and the shown flag are
		// reset.
		bDragShown = false;
		DragTarget = null;
	}

	public void StopEnemySelect()
	{
		SelectedEnemy = null;
	}

	public void StopAllEffect()
	{
		// SelectedUnit is left unchanged.
		bTouchShown = false;
		bCantMoveShown = false;
		SelectedEnemy = null;
		SelectedAlly = null;
		StopDrag();
	}
}
