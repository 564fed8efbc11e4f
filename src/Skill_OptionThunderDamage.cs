/*
 * Adds a chance-based bonus to the damage of the owner's basic non-critical hits and shows an
 * effect on the victim. PreAttack registers the victim as a target. When the owner is the
 * attacker, TakeDamage rolls the chance, scales the damage and removes the victim again.
 */
using UnityEngine;
using System;

public class Skill_OptionThunderDamage : Skill//뇌전격 데미지 추가
{
	CryptoFloat encrypted_fDamageRate = new CryptoFloat("Skill_OptionThunderDamage_DamageRate");
	float fDamageRate
	{
		get { return encrypted_fDamageRate.value; }
		set { encrypted_fDamageRate.value = value; }
	}
	
	CryptoFloat encrypted_fActiveRate = new CryptoFloat("Skill_OptionThunderDamage_ActiveRate");
	float fActiveRate
	{
		get { return encrypted_fActiveRate.value; }
		set { encrypted_fActiveRate.value = value; }
	}
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		fDamageRate = rs.Param_1/100f;
		
		fActiveRate = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.ThunderDamage)*1000.0f;
		Singleton<EffectPool>.instance.ForcePrecache( (int)EIndexEffect.CaseOptionThunderDamage, 1 );
	}
	public override void Action(){}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	//현재 스킬 사용하는 유닛 대해
	public override void PreAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		AddTarget( Victim, null );
	}

	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate )
	{
		if( Attacker == Owner ) // 현재 스킬을 쓰는 유닛이면
		{
			if( false == IsCritical && sk == null )
			{
				if( Owner.SetCastSkill(fActiveRate, Victim) ) // 확률 적용으로 스킬이 효과를 발동 시켰을 때만
				{
					
					// A rate of 1 or more multiplies, and a smaller rate adds that fraction:
					// Param_1 of 150 turns 100 into 150, and Param_1 of 30 turns 100 into 130.
					if( fDamageRate >= 1 )
						fDamage = fDamage*fDamageRate;
					else
						fDamage = fDamage + (fDamage*fDamageRate);
					
					
					Effect eft = Singleton<EffectPool>.instance.GetEffect( (int)EIndexEffect.CaseOptionThunderDamage, Victim.gameObject );
					eft.PlayEffect( Victim.transform.localPosition );
				}
			}

			// Removal happens whether or not the roll succeeded, undoing the AddTarget from
			// PreAttack.
			RemoveTarget(Victim);
		}
		return true;
	}

}
