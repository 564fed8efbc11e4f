/*
 * Reflects part of the damage the owner takes back onto the attacker. Init reads the duration and
 * reflect fraction from the skill data and the trigger chance from equipment, scaled by 1000.
 * TakeDamage rolls that chance only while the owner is not already in the reflected state. While
 * the state holds, every hit is reflected without a new roll.
 */
using UnityEngine;
using System;
using System.Linq;

public class Skill_OptionPerfectReflector : Skill//피해반사격 증가
{

	private CryptoFloat	encryptedForSeconds = new CryptoFloat("Skill_OptionPerfectReflector_ForSeconds");
	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	private CryptoFloat	encryptedReflectRate = new CryptoFloat("Skill_OptionPerfectReflector_ReflectRate");
	private float fReflectRate
	{
		get { return encryptedReflectRate.value; }
		set { encryptedReflectRate.value = value; }
	}

	private CryptoFloat encryptedActiveRate = new CryptoFloat("Skill_OptionPerfectReflector_ActiveRate");
	private float fActiveRate
	{
		get { return encryptedActiveRate.value; }
		set { encryptedActiveRate.value = value; }
	}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		fForSeconds = rs.Param_1;
		fReflectRate = rs.Param_2/100.0f;
		fActiveRate = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.Reflect)*1000.0f;
	}
	
	public override void Action(){}

	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate )
	{
		// Damage carrying a skill with this skill's data index is itself a reflection, so it
		// passes through untouched; this stops two reflecting units from bouncing one hit back and
		// forth.
		if( sk != null  && sk.Res_Skill.Index == this.Res_Skill.Index )
			return true;

		if( Victim == Owner ) // 현재 스킬을 쓰는 유닛이면
		{
			bool bIsReflected = Owner.bIsReflected;
			// On a failed roll the hit is not reflected at all; on success the state starts for
			// fForSeconds and this same hit is reflected.
			if( false == bIsReflected )
			{
				if( Owner.SetCastSkill(fActiveRate, null) ) // 확률 적용으로 스킬이 효과를 발동 시켰을 때만
				{
					Owner.SetReflectedState(fForSeconds);
					bIsReflected = true;
				}
				else
				{
					return true;
				}
			}

			if( bIsReflected ) // 현재 반사 상태일 경우
			{
				// Param_2 of 30 gives a rate of 0.3, so a 200-damage hit sends 60 back, tagged
				// with this skill.
				float fDemageReflect = fDamage*fReflectRate;
				Attacker.TakeDamage( Victim, ref fDemageReflect, ref IsCritical, this, 0, true );
			}
		}
		return true;
	}

}
