/*
 * Claims every mailbox message of one type in a single request and adds the returned amounts to
 * the account. Request posts takeType as all_type. Ack_MessageTakeAll runs Ack, which sets Reason
 * for the heart-limit codes, and on success adds each reward_info amount to AccountInfo. Completed
 * then shows a message box for the recorded Reason, if any.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 우편함 보물 모두 받기.
/// </summary>
public class WebProtocol_MessageTakeAll : WebProtocol
{
	/// <summary>
	/// 보물 종류
	/// </summary>
	public string takeType;

	/// <summary>
	/// Ack records this for server codes 1092 and 899, and Completed turns it into a message box.
	/// </summary>
	private enum FailedReason
	{   // 실패원인
		None = 0,
		TodayHeartMax = 1,	// 오늘 하트 선물 한계 획득량을 초과했음
		HeartFull = 2,		// 하트를 모두 획득하면 서버에 저장된 하트 수량을 초과하게 됨
	}
	private FailedReason Reason;
	
	public WebProtocol_MessageTakeAll()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}
	
	protected override int Ack(bool bError, string result)
	{
		// Reason is cleared at the start of every Ack, so Completed reflects only this reply.
		Reason = FailedReason.None;
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		// Codes 1092 and 899 set a Reason and are returned unchanged without calling Failed, so
		// Ack_MessageTakeAll still sees a non-OK code. Any other non-OK code goes to Failed.
		switch(ErrorCode)
		{
		case ErrorCode_Ok:
			{
				Reason = FailedReason.None;
			}break;
		case 1092:
			{
				Reason = FailedReason.TodayHeartMax;
			}break;
		case 899:
			{
				Reason = FailedReason.HeartFull;
			}break;
		default:
			{
				Failed(ErrorCode.ToString());
				return ErrorCode;
			}
		}

		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch (Reason)
		{
		case FailedReason.TodayHeartMax:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorTodayHeartCount"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			} break;
		case FailedReason.HeartFull:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFullHeartCount"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			} break;
		}
	}

	public override bool Request(OnAckDelegate InOnSucceed=null, OnAckDelegate InOnFailed=null)
	{
		// 부모 호출.
		if( !base.Request(InOnSucceed, InOnFailed) )
			return false;
		
		List<Parameter> listParameter = new List<Parameter>();
		// all_type carries takeType exactly as the caller set it.
		listParameter.Add(new Parameter("packet_type", "76"));
		listParameter.Add(new Parameter("all_type", takeType));
		
		StartCoroutine(httpPost(listParameter, Ack_MessageTakeAll));
		
		return true;
	}

	// 보물 모두 받기 완료. 성공/실패 여부가 판단된 다음에 수행됨.
	void Ack_MessageTakeAll(bool bError, string result)
	{
		Ack(bError, result);

		// Non-OK replies, including the heart-limit ones, skip the account update.
		if (ErrorCode != ErrorCode_Ok)
		{
			Succeed(result);
			return;
		}

		// 서버 패킷
		JSONNode nodeReward = JsonData_Ack["reward_info"];

		// Gem, Heart, Key and Gold are stored as strings, so each one is parsed, increased by its
		// reward_info amount and written back. Example: Gem "100" with crystal_amount 30 becomes
		// "130". int.Parse throws if a stored value is not a plain integer.
		Singleton<AccountInfo>.instance.Account.Gem = (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) + nodeReward["crystal_amount"].AsInt).ToString();
		Singleton<AccountInfo>.instance.Account.Heart = (int.Parse(Singleton<AccountInfo>.instance.Account.Heart) + nodeReward["heart_amount"].AsInt).ToString();
		Singleton<AccountInfo>.instance.Account.Key = (int.Parse(Singleton<AccountInfo>.instance.Account.Key) + nodeReward["key_amount"].AsInt).ToString();
		Singleton<AccountInfo>.instance.Account.Gold = (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) + nodeReward["gold_amount"].AsInt).ToString();
		// The relic counts are ints and are added directly.
		Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num = Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num + nodeReward["anc_amount"].AsInt;
		Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num + nodeReward["magic_amount"].AsInt;
		
		Succeed(result);
	}
}
