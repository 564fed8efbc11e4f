using UnityEngine;

//// 확률(1000분율)로 대상 방어력 일부 무시 (Param_1 : 확률 %, Param_2 : 무시율 %)
public class Skill_IgnoreTargetDef : Skill
{
	protected float fProbability;
	protected float fIgnoreDefRate;

	protected override void InitParam(ResSkill rs)
	{
		fProbability = rs.Param_1 * 10f;
		fIgnoreDefRate = rs.Param_2 / 100f;
	}

	public override void Action()
	{
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null);
	}

	//// 무시한 방어력 만큼 데미지를 되돌린다
	public override void PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
		if (Attacker == Owner && Owner.SetCastSkill(fProbability, Victim))
		{
			fDamage += Victim.GetDefLevel() * fIgnoreDefRate;
		}
	}
}
