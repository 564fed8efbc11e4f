/*
 * Attacks enemies as a normal unit, but heals when its current target is on its own team.
 * FindHealTarget supplies such a target: the living, spawned ally with the lowest HP rate at or
 * below a threshold.
 */
using UnityEngine;

//// 치유형 영웅 : 체력이 낮은 아군이 있으면 공격 대신 치유한다
public class Unit_Healer : Unit
{
	const float HealAtkRate = 1.2f;

	protected override void InitAIController()
	{
		AICtrl = gameObject.AddComponent<AIController_Minion_Healer>();
	}

	public override void Attack()
	{
		if (TargetUnit == null || TargetUnit.bIsDied)
		{
			return;
		}
		if (TargetUnit.GetTeamIndex() != GetTeamIndex())
		{
			base.Attack();
			return;
		}
		if (GetTeamIndex() == 0)
		{
			GameController.TotHealCount++;
		}
		// Example: attack level 100 gives 100 × 1.2 × 0.9 to 1.1, about 108 to 132, before any
		// critical.
		float fAmount = GetAttackLevel() * HealAtkRate * Random.Range(0.9f, 1.1f);
		// The integer roll is 0 to 999, so a critical rate of 150 heals critically 15% of the
		// time.
		bool bCritical = Random.Range(0, 1000) < GetCriticalRate();
		if (bCritical)
		{
			fAmount *= GetCriticalDamageRate();
		}
		TargetUnit.HealHP(this, fAmount, bCritical, null);
	}

	public override Unit FindHealTarget(float LowerHP)
	{
		Unit best = null;
		for (int i = 0; i < GC.GetUnitNum(); ++i)
		{
			Unit ut = GC.GetUnit(i);
			if (ut.GetTeamIndex() != GetTeamIndex() || ut.bIsDied || !ut.bIsSpawned || ut.GetHPRate() > LowerHP)
			{
				continue;
			}
			if (best == null || ut.GetHPRate() < best.GetHPRate())
			{
				best = ut;
			}
		}
		return best;
	}
}
