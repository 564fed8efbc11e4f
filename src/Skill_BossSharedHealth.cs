/*
 * Passive boss skill that targets its owner and acts in TakeDamage: part of each hit on the owner
 * is spread evenly over living units of the same team and character type.
 */
using System.Collections.Generic;
using UnityEngine;

//// 보스들이 체력을 나눠 가짐 (Param_1 : 나눠 가지는 체력 비율 %)
public class Skill_BossSharedHealth : Skill
{
	public float fHPRate = 1f;

	protected override void InitParam(ResSkill rs)
	{
		fHPRate = rs.Param_1 > 0 ? rs.Param_1 / 100f : 1f;
	}

	public override void Action()
	{
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null);
	}

	//// 같은 스킬을 가진 다른 보스에게 데미지를 나눈다
	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate)
	{
		if (Victim != Owner || fDamage <= 0)
		{
			return true;
		}
		// Param_1 = 60 gives fHPRate 0.6: a 1000 hit leaves 600 on the owner and, with two
		// sharers, takes 200 from each, never below 1 HP.
		float fShared = fDamage * (1f - fHPRate);
		List<Unit> sharers = new List<Unit>();
		for (int i = 0; i < GC.GetUnitNum(); ++i)
		{
			Unit ut = GC.GetUnit(i);
			if (ut != Owner && !ut.bIsDied && ut.GetTeamIndex() == Owner.GetTeamIndex() && ut.Res_Creature.CharType == Owner.Res_Creature.CharType)
			{
				sharers.Add(ut);
			}
		}
		foreach (Unit ut in sharers)
		{
			ut.fHP = System.Math.Max(1.0, ut.fHP - fShared / sharers.Count);
		}
		fDamage -= fShared;
		return true;
	}
}
