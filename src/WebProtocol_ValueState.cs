/*
 * Fetches server-side game settings as packet 120 and copies them into static fields. These
 * include the content version, gold and targeting rates, the enchant delay, damage multipliers,
 * and thresholds stored on HackChecker and Utility.Math. The reply is applied in order and
 * validated partway through. If any multiplier is below 0.1, the request fails, and the remaining
 * thresholds, the floors applied by AdjustValue and the content version are left unset.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class WebProtocol_ValueState : WebProtocol 
{
	public WebProtocol_ValueState()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{		
		if( false == base.Request(InOnSucceed, InOnFailed) )
			return false;

		List<Parameter> param = new List<Parameter>();
		param.Add(new WebProtocol.Parameter("packet_type", "120"));

		StartCoroutine(base.httpPost(param, new OnResultDelegate(Ack_ReqState)));
		return true;
	}

#region CallBack: Ack
	private void Ack_ReqState(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0) 
			return;	

		// 1. ClientVer
		Launch.LaunchConfig.ContentVersion						= JsonData_Ack["client_ver"].AsFloat;

		// 2. DefenceGold
		Utility.Game.DefenceGold								= JsonData_Ack["boss_defence_gold"].AsInt;
		
		// 3. BattleHero Target HeroType RateAndSecond
		Utility.Game.BattleHeroMeleeRate						= JsonData_Ack["battle_hero_melee_rate"].AsInt;
		Utility.Game.BattleHeroRangeRate						= JsonData_Ack["battle_hero_range_rate"].AsInt;
		Utility.Game.BattleHeroMeleeSeconds						= JsonData_Ack["melee_changed_seconds"].AsInt;
		Utility.Game.BattleHeroRangeSeconds						= JsonData_Ack["range_changed_seconds"].AsInt;

		// 4. Arena Hero Target HeroType RateAndSecond
		Utility.Game.ArenaHeroMeleeRate							= JsonData_Ack["arena_melee_rate"].AsInt;
		Utility.Game.ArenaHeroRangeRate							= JsonData_Ack["arena_range_rate"].AsInt;
		Utility.Game.ArenaHeroMeleeSeconds						= JsonData_Ack["arena_melee_changed_seconds"].AsInt;
		Utility.Game.ArenaHeroRangeSeconds						= JsonData_Ack["arena_range_changed_seconds"].AsInt;

		// 5. 강화 딜레이값
		Utility.Game.EnchantDelayTime							= JsonData_Ack["reinforce_daily"].AsFloat;
		
		// 6. 최소 공격력 배율
		Unit.checkMinMulti.value								= float.Parse(JsonData_Ack["mindmg_multiply"].Value);
		
		// 7~9. 최대 공격력 배율 레벨 구간 (10, 20, 33)
		Unit.checkMaxLevel10.value								= float.Parse(JsonData_Ack["lv_10_maxdmg"].Value);
		// These float.Parse calls throw on a non-numeric string, which would leave the handler
		// before either Succeed or Failed.
		Unit.checkMaxLevel20.value								= float.Parse(JsonData_Ack["lv_20_maxdmg"].Value);
		Unit.checkMaxLevel33.value								= float.Parse(JsonData_Ack["lv_33_maxdmg"].Value);

		// 10. 크리티컬 데미지 배율
		Unit.checkCriticalMulti.value							= float.Parse(JsonData_Ack["cri_thing_multiply"].Value);

		// 11. 해킹방지 체크를 위한 배율
		HackChecker.strExtraMulti								= JsonData_Ack["speed_hack_multiply"].Value;
		Utility.Game.AutoRestartLevel							= JsonData_Ack["auto_restart_level"].AsInt;

		// 체크 시 값이 0이면 해킹상태로 간주하여 처리
		float extra = float.Parse(HackChecker.strExtraMulti);
		// Any multiplier under 0.1, for example a mindmg_multiply of "0", is reported as
		// ErrorCode_CannotConnect with Failed("Not Receive"); values assigned above this point
		// stay in place.
		if (Unit.checkMinMulti.value < 0.1f || 
			Unit.checkMaxLevel10.value < 0.1f || 
			Unit.checkMaxLevel20.value < 0.1f || 
			Unit.checkMaxLevel33.value < 0.1f || 
			Unit.checkCriticalMulti.value < 0.1f || extra < 0.1f)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed("Not Receive");
			return;
		}

		// These strings stay raw until AdjustValue raises each one to its floor.
		Utility.Math.HAtk										= JsonData_Ack["hack_unit_atk"].Value;
		Utility.Math.HDef										= JsonData_Ack["hack_unit_def"].Value;
		Utility.Math.HHP										= JsonData_Ack["hack_unit_hp"].Value;
		Utility.Math.HMaxHP									= JsonData_Ack["hack_unit_max_hp"].Value;
		Utility.Math.HAtkS										= JsonData_Ack["hack_unit_atk_speed"].Value;
		Utility.Math.HCriD										= JsonData_Ack["hack_unit_cri_damage"].Value;
		Utility.Math.HCriR										= JsonData_Ack["hack_unit_cri_rate"].Value;
		Utility.Math.HDodR										= JsonData_Ack["hack_unit_dodge"].Value;
		Utility.Math.HLevel										= JsonData_Ack["hack_unit_level"].Value;
		Utility.Math.HEnchant									= JsonData_Ack["hack_unit_Enchant"].Value;
		// AdjustValue runs before the content version is set and before Succeed, so success
		// callbacks see the floored values.
		AdjustValue();

		// 이전 스타트와는 다르게 이 부분에서 설정한다.
		Utility.GameContens.SetContentsVersion(Launch.LaunchConfig.ContentVersion);
	
		Succeed(result);
	}
#endregion

	/// <summary>
	/// Raises each threshold string to at least a fixed floor and replaces an unparsable value with
	/// the floor itself. For example, HAtk "8000" becomes "10000", "25000" stays "25000", and "abc"
	/// becomes "10000". Values that parse are rewritten through float.ToString, so "12.50" becomes
	/// "12.5". The floors, in order, are 10000, 7000, 60000, 60000, 100, 8, 1000, 1000, 40 and 15.
	/// </summary>
	private void AdjustValue()
	{
		// Every block reuses fTempValue; TryParse overwrites it each time, so no value carries
		// over between blocks.
		float fTempValue = 0.0f;
		// Atk
		{
			bool bRet = float.TryParse(Utility.Math.HAtk, out fTempValue);
			if (bRet)
				Utility.Math.HAtk = Mathf.Max(10000.0f,fTempValue).ToString();
			else
				Utility.Math.HAtk = "10000";
		}

		// Def
		{
			bool bRet = float.TryParse(Utility.Math.HDef, out fTempValue);
			if (bRet)
				Utility.Math.HDef = Mathf.Max(7000.0f,fTempValue).ToString();
			else
				Utility.Math.HDef = "7000";
		}

		// HP
		{
			bool bRet = float.TryParse(Utility.Math.HHP, out fTempValue);
			if (bRet)
				Utility.Math.HHP = Mathf.Max(60000.0f,fTempValue).ToString();
			else
				Utility.Math.HHP = "60000";
		}

		// MaxHP
		{
			bool bRet = float.TryParse(Utility.Math.HMaxHP, out fTempValue);
			if (bRet)
				Utility.Math.HMaxHP = Mathf.Max(60000.0f,fTempValue).ToString();
			else
				Utility.Math.HMaxHP = "60000";
		}

		// AtkS
		{
			bool bRet = float.TryParse(Utility.Math.HAtkS, out fTempValue);
			if (bRet)
				Utility.Math.HAtkS = Mathf.Max(100.0f,fTempValue).ToString();
			else
				Utility.Math.HAtkS = "100";
		}

		//CriD
		{
			bool bRet = float.TryParse(Utility.Math.HCriD, out fTempValue);
			// The floor 8 is an int literal converted to float, so Mathf.Max compares it the same
			// way as the other floors.
			if (bRet)
				Utility.Math.HCriD = Mathf.Max(8,fTempValue).ToString();
			else
				Utility.Math.HCriD = "8";
		}

		//CriR
		{
			bool bRet = float.TryParse(Utility.Math.HCriR, out fTempValue);
			if (bRet)
				Utility.Math.HCriR = Mathf.Max(1000.0f,fTempValue).ToString();
			else
				Utility.Math.HCriR = "1000";
		}

		//DodR
		{
			bool bRet = float.TryParse(Utility.Math.HDodR, out fTempValue);
			if (bRet)
				Utility.Math.HDodR = Mathf.Max(1000.0f,fTempValue).ToString();
			else
				Utility.Math.HDodR = "1000";
		}

		//Level
		{
			bool bRet = float.TryParse(Utility.Math.HLevel, out fTempValue);
			if (bRet)
				Utility.Math.HLevel = Mathf.Max(40.0f,fTempValue).ToString();
			else
				Utility.Math.HLevel = "40";
		}

		//Enchant
		{
			bool bRet = float.TryParse(Utility.Math.HEnchant, out fTempValue);
			if (bRet)
				Utility.Math.HEnchant = Mathf.Max(15.0f,fTempValue).ToString();
			else
				Utility.Math.HEnchant = "15";
		}
	}
}
