using UnityEngine;

//// 전투 중 부활 (Param_1 : 부활 체력 %, Param_2 : 부활 후 무적 시간)
public class Skill_BattleRevive : Skill
{
	public override void Active()
	{
		base.Active();
		if (Owner == null || !Owner.bIsDied)
		{
			return;
		}
		float fRate = Res_Skill.Param_1 > 0 ? Res_Skill.Param_1 / 100f : 1f;
		if (Owner.Revive(Owner.GetMaxHP() * fRate, null, true))
		{
			Owner.ReviveEffect();
			if (Res_Skill.Param_2 > 0)
			{
				Owner.SetInvincible(Res_Skill.Param_2, true);
			}
		}
	}
}
