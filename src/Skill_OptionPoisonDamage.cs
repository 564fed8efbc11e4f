/*
 * Poisons victims of the owner's plain, non-critical hits. PostAttack rolls the equipment-based
 * chance, and a victim not yet poisoned gets an effect and a per-tick damage equal to a fraction
 * of the triggering hit. Tick deals that damage every fTickTime seconds and drops victims that die
 * or outlast fForSeconds. fCurDamageList runs in parallel with Targets but holds no entry for the
 * owner, which StartSkill adds first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Skill_OptionPoisonDamage : Skill //중독 데미지 증가
{
	private bool bIsCriticalDamage;
	private List<float>	fCurDamageList = new List<float>();

	private CryptoFloat	encryptedfForSeconds = new CryptoFloat("Skill_PoisonDamage_ForSeconds");
	private float fForSeconds
	{
		get { return encryptedfForSeconds.value; }
		set { encryptedfForSeconds.value = value; }
	}

	private CryptoFloat	encryptedfTickDamageRate = new CryptoFloat("Skill_PoisonDamage_TickDamageRate");
	private float fTickDamageRate
	{
		get { return encryptedfTickDamageRate.value; }
		set { encryptedfTickDamageRate.value = value; }
	}

	private CryptoFloat encryptedfActiveRate = new CryptoFloat("Skill_PoisonDamage_ActiveRate");
	private float fActiveRate
	{
		get { return encryptedfActiveRate.value; }
		set { encryptedfActiveRate.value = value; }
	}

	private CryptoFloat encryptedTickTime = new CryptoFloat("Skill_PoisonDamage_TickTime");
	private float fTickTime
	{
		get { return encryptedTickTime.value; }
		set { encryptedTickTime.value = value; }
	}


	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		fForSeconds = rs.Param_1;
		fTickDamageRate = rs.Param_2/100.0f;
		fActiveRate = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.PoisonDamage)*1000.0f;
		fTickTime = rs.Param_3;

		Singleton<EffectPool>.instance.ForcePrecache( (int)EIndexEffect.CaseOptionPoisonDamage, 2 );
	}

	public override void Action(){}

	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	//현재 스킬 사용하는 유닛 대해
	public override void PostAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if( Attacker == Owner )
		{
			// Skill damage, critical hits and hits that did no damage never poison.
			if( false == IsCritical && sk == null && 0 < fDamage )
			{
				if(Owner.SetCastSkill(fActiveRate, Victim) ) // 확률 적용으로 스킬이 효과를 발동 시켰을 때만
				{
					if( null == FindTarget( Victim ) )
					{
						Effect eft = Singleton<EffectPool>.instance.GetEffect( (int)EIndexEffect.CaseOptionPoisonDamage, Victim.gameObject );
						eft.PlayEffect( Victim.transform.localPosition );

						// The damage entry is appended only when AddTarget succeeds, keeping the
						// list in step with Targets; with Param_2 of 20, a 150-damage hit ticks
						// for 30.
						if( AddTarget( Victim, eft ) )
							fCurDamageList.Add( fDamage*fTickDamageRate );
					}
				}
			}
		}
	}

	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );
	}

	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );
	}

	protected override void Tick()
	{	
		for( int i=0; i<Targets.Count; i++ ) // 틱뎀쥐기
		{
			if( Targets[i].Target == Owner ) // 스킬 거는 자는 틱뎀 계산안함
				continue;

			if( Targets[i].TickTime+fTickTime <= Time.time ) // 틱뎀
			{
				// Target i pairs with list entry i-1 because the owner's entry ahead of the
				// victims has no damage value.
				float fDamage = fCurDamageList[i-1];
				Targets[i].Target.TakeDamage( Owner, ref fDamage, ref bIsCriticalDamage, null, 0, true , true);
				// Advancing TickTime by one interval instead of setting it to now keeps the ticks
				// on a fixed schedule.
				Targets[i].TickTime += fTickTime;
			}
		}

		for( int i=0; i<Targets.Count; i++ )
		{
			if( Targets[i].Target == Owner ) // 스킬 거는 자는 틱뎀 계산안함
				continue;

			if( Targets[i].Target.bIsDied ||
				Targets[i].StartTime+fForSeconds < Time.time ) // 지속시간 끗
			{
				if( RemoveTarget( Targets[i].Target ) )
				{
					// Removing the matching damage entry and stepping i back keeps both lists
					// aligned and revisits the entry that slid into slot i.
					fCurDamageList.RemoveAt(i-1);
					--i;
					continue;
				}
			}
		}
	}

}
