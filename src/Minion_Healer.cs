/*
 * A minion that heals teammates, with its AI swapped for AIController_Minion_Healer.
 * FindHealTarget picks the lowest-HP creature teammate in sight range. Attack passes enemy targets
 * to the base and heals friendly ones by an amount derived from defense, with a critical roll.
 */
using UnityEngine;
using System.Collections;

public class Minion_Healer : Minion
{
	protected override void InitAIController()
	{
		this.AICtrl = this.gameObject.AddComponent(typeof(AIController_Minion_Healer)) as AIController;
	}

	protected override IEnumerator HHH()
	{
		yield return null;
	}

	public override void Attack()
	{
		if (this.TargetUnit == null)
		{
			return;
		}

		//// 치유 대상이 아군이 아니면 공격
		if (this.TargetUnit.GetTeamIndex() != this.TeamIndex)
		{
			base.Attack();
		}
		else
		{
			// Only heals by team 0 are counted in the global total.
			if (GetTeamIndex() == 0)
			{
				GameController.TotHealCount++;
			}

			//// 치유받는 대상
			if (this.TargetUnit.HealEffTime < Time.time)
			{
				Effect _ge = Singleton<EffectPool>.instance.GetEffect(1015, this.TargetUnit.gameObject);
				_ge.PlayEffect(this.TargetUnit.transform.localPosition);

				this.TargetUnit.HealEffTime = Time.time + 1.3f;
			}


			//// 치료 방식 : HP를 회복해주는 방식
			float _fAmount = GetDefLevel() * 1.2f;
			_fAmount = _fAmount * UnityEngine.Random.Range(0.9f, 1.1f);


			if (Utility.Math.IsInRandom(GetCriticalRate(), 1000) == true)
			{
				_fAmount *= GetCriticalDamageRate();

				this.TargetUnit.HealHP(this, _fAmount, true, null);
			}
			else
			{
				this.TargetUnit.HealHP(this, _fAmount, false, null);
			}

		}
	}

	/// <summary>
	/// LowerHP is the starting ceiling on HP rate. Once a candidate is found, the ceiling becomes
	/// that unit's rate, so each later pick must be no higher, and ties go to the later unit. Units
	/// with bCreature false, including minions, eggs and illusions, are never picked. Returns null
	/// if none qualify.
	/// </summary>
	public override Unit FindHealTarget(float LowerHP)
	{
		//// 사거리 내 일반 몬스터,보스 몬스터중 HP가 가장 적은 자를 Unit에 셋팅
		Unit InTarget = null;
		for (int Idx = 0; Idx < GC.GetUnitNum(); ++Idx)
		{
			Unit _other = GC.GetUnit(Idx);

			if (_other.GetTeamIndex() != GetTeamIndex() || _other.bIsDied == true || _other.bIsFascinated == true)
			{
				continue;
			}

			if (InTarget != null)
			{
				LowerHP = InTarget.GetHPRate();
			}

			if (_other.fHP / _other.GetMaxHP() > LowerHP || _other.bCreature == false)
			{
				continue;
			}

			if (this.IsInSiteRange(_other, 1f) == false)
			{
				continue;
			}

			InTarget = _other;
		}
		return InTarget;
	}

	/// <summary>
	/// False whenever IsAttacking is false. With a target, range is required, and the angle too
	/// unless the healer targets itself.
	/// </summary>
	public override bool IsCanAttack()
	{
		if (IsAttacking() == true)
		{
			if (Target != null)
			{
				bool _aRes = IsInAttackRange(TargetUnit);
				if (TargetUnit == this)
				{
					return _aRes;
				}

				return _aRes && IsInAttackAngle(TargetUnit);
			}

			return true;
		}

		return false;
	}

	public override Unit GetTargetUnit()
	{
		return TargetUnit;
	}
}
