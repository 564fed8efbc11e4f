using UnityEngine;
using System;

/// <summary>
/// Passive on the owner: each normal attack rolls to curse the victim for Param_1 seconds.
/// </summary>
public class Skill_OptionPerfectCurse : Skill//저주확률 증가
{

	private CryptoFloat	encryptedForSeconds = new CryptoFloat("Skill_OptionPerfectReflector_ForSeconds");
	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

    private CryptoFloat encrypted_fActiveRate = new CryptoFloat("Skill_OptionPerfectCurse_ActiveRate");
    private float fActiveRate
    {
        get { return encrypted_fActiveRate.value; }
        set { encrypted_fActiveRate.value = value; }
    }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
        // The item curse status is scaled by 1000 (0.05 becomes 50), and SetCastSkill uses it as
        // the roll value.
        fActiveRate = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.Curse) * 1000.0f;
		fForSeconds = rs.Param_1;
	}

	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override void Action(){}

	//현재 스킬 사용하는 유닛 대해
	public override void PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)//공격전 호출
	{
		if( sk == null ) //다른 스킬로 인한 데미지에는 적용 안되게 하자.
		{
			if( Owner.SetCastSkill(fActiveRate, Victim) ) // 확률 적용으로 스킬이 효과를 발동 시켰을 때만
				Victim.SetCursedState(fForSeconds);
		}
	}
}
