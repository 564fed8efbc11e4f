/*
 * Opens the guild present box with packet 83 and applies what the answer grants. Ack maps five
 * known refusal codes to a Reason, shown as a popup by Completed, and sends any other error to
 * Failed. On success it stores the next opening time and guild heart count, applies the reward by
 * type (global buff, gold, key or crystal), refreshes the on-screen buff display, queues quest
 * rewards into the quest popup and finally calls Succeed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonData = SimpleJSON.JSONNode;
using SimpleJSON;

// 길드 선물상자 열기
/*
REQUEST :
	
	packet_type : 83
	
RESPONSE : JSON

	result : 
		0 : ok
		
		1114 : 길드 멤버아님
		889 : 길드하트 부족
		1115 : 길드등급 부족
		1116 : 쿨타임
		893 : 다음 선물상자 오픈 시간이 아님
		
	guild_heart : 길드 하트
	guild_present_valid_time : 다음 길드 상자 오픈 시간
	user_quest : 퀘스트 보상
		quest_index : 퀘스트 원본 코드.
		qualification : 개수
	user_story_quest : 스토리 퀘스트 보상
		quest_index, quest_action, qualification, level
		
	present_info :
		type : 보상 종류
		
		글로벌 버프
			buff_info :
				slot : string			// 글로벌버프 슬롯넘버
				buff_index : string		// 버프 인덱스
				consumetype : int		// 소비 타입	1:하트소비, 2:Gold소비, 3:게임시간소비
				count : int				// 사용시마다 소모되는 개수
				expire : UTCtime		// 버프 종료일시
			
		gold : 소유한 골드
		game_key : 소유한 열쇠
		crystal : 소유한 보석
	
*/
public class WebProtocol_GuildPresentOpen : WebProtocol
{
	public WebProtocol_GuildPresentOpen () : base ()
	{
	}

	/// <summary>
	/// Error marks a code with no popup of its own; Ack passes it to Failed.
	/// </summary>
	public enum FailedReason
	{
		None,
		NoTimeGuildPresent,			// 시간지남, 길드보상 X
		NotGuildMember,				// 길드 멤버아님
		HaveNotGuildHeart,			// 길드하트 부족
		LowGuildGrade,				// 길드등급 부족( 기능별 후원 등급 요구사항 미만 )
		CoolTime,					// 쿨타임 (재시도 대기시간)

		Error,
	}

	/// <summary>
	/// Set by Ack and read by Completed to choose the popup.
	/// </summary>
	FailedReason Reason;

	
	protected override void Reset ()
	{
		base.Reset();

		Reason = FailedReason.None;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch( Reason )
		{
		case FailedReason.NotGuildMember:
			// 길드 멤버아님
			Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				string.Format( Localization.Get("GlobalBuffErrorNotGuild") ),
				null, null, null, null, TextAlignment.Center,  "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.HaveNotGuildHeart:
			// 길드하트 부족
			Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				string.Format( Localization.Get("GlobalBuffErrorHeartCount") ),
				null, null, null, null, TextAlignment.Center,  "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.LowGuildGrade:
			// 길드등급 부족( 기능별 후원 등급 요구사항 미만 )
			Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				string.Format( Localization.Get("ErrorGuildPresentGrade") ),
				null, null, null, null, TextAlignment.Center,  "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.NoTimeGuildPresent:
			// The closed-time case uses a shared helper instead of a localized message box.
			Utility.Game.MessageBoxDominionModeAccountTime( null );
			break;
		case FailedReason.CoolTime:
			// 길드 쿨타임
			Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				string.Format( Localization.Get("ErrorGuildPresentCool") ),
				null, null, null, null, TextAlignment.Center,  "Sound_Ui_lobby_button_click" );
			break;
		}
	}
	
	/// <summary>
	/// Parses the result and sorts error codes; a transport error is reported as
	/// ErrorCode_CannotConnect through Failed.
	/// </summary>
	protected override int Ack ( bool bError, string result )
	{
		if ( bError ) {													// 웹통신이 실패했으면
			ErrorCode = ErrorCode_CannotConnect;
			Failed( result );
			return ErrorCode_CannotConnect;
		}

		
		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch ( ErrorCode ) {
		case ErrorNone:									// 정상
			break;
		case 1114:
			Reason = FailedReason.NotGuildMember;
			break;
		case 889:
			Reason = FailedReason.HaveNotGuildHeart;
			break;
		case 1115:
			Reason = FailedReason.LowGuildGrade;
			break;
		case 1116:
			Reason = FailedReason.CoolTime;
			break;
		case 893:
			Reason = FailedReason.NoTimeGuildPresent;
			break;
		default:
			Reason = FailedReason.Error;
			break;
		}
		// Only unknown codes fail; the five known ones fall through and are turned into
		// ErrorCode_HandledException below.
		if( Reason == FailedReason.Error )
		{
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}

		// E.g. 889 sets HaveNotGuildHeart and returns ErrorCode_HandledException.
		if (ErrorCode != 0) { ErrorCode = ErrorCode_HandledException; }
		return ErrorCode;
	}

	public override bool Request ( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )
		{
			return false;
		}

		#region 보내는 인자
		List< Parameter > args = new List< Parameter > ();
		args.Add( new Parameter( "packet_type", "83" ) );
		#endregion
		
		StartCoroutine( httpPost( args, AckGuildPresentOpen ) );

		return true;
	}

	void AckGuildPresentOpen ( bool bError, string result )
	{
		Ack( bError, result );

		// 상위클래스에서 실패 핸들링하므로, 실패엔 리턴.
		if ( ErrorCode != ErrorNone ) {
			// Any error code still ends in Succeed; the popup comes from Completed.
			Succeed( result );
			return;
		}


		// 다음 길드 상자 오픈 시간.
		if ( !DateTime.TryParse ( JsonData_Ack["guild_present_valid_time"].Value, out Singleton<AccountInfo>.instance.Account.GuildPresentValidTime ) ) {
			// A missing or unparseable time stores DateTime.MinValue.
			Singleton<AccountInfo>.instance.Account.GuildPresentValidTime = DateTime.MinValue;
		}


		// 길드 하트 정보 갱신
		Singleton<AccountInfo>.instance.Guild.HeartCount = JsonData_Ack["guild_heart"].AsInt;

		
		// 오픈해서 받는 보상(버프)
		JsonData data;
		
		// The guild heart count above is overwritten with the server's value; the reward itself is
		// read from present_info.
		data = JsonData_Ack["present_info"];

		int plusValue;
		// A type other than the four handled ones grants nothing locally, but the rest of the
		// answer is still processed.
		switch( (ItemRes.EItemType)data["type"].AsInt )
		{
		case ItemRes.EItemType.GlobalBuff:
			AckGlobalBuff( data );
			break;
		case ItemRes.EItemType.Gold:
			// The answer carries the new total, not the gain: gain = server gold − local gold.
			// E.g. local "100" and server 150 gives 50, and Gold becomes "150".
			plusValue = data["gold"].AsInt - int.Parse( Singleton<AccountInfo>.instance.Account.Gold );
			// The gain is never below 1: if the totals are equal or the server's is lower, local
			// Gold is raised by 1 and the popup says 1, so with both at 100 local Gold becomes
			// "101".
			if( plusValue < 1 ) plusValue = 1;

			Singleton<AccountInfo>.instance.Account.Gold = (int.Parse( Singleton<AccountInfo>.instance.Account.Gold ) + plusValue).ToString();

			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(Localization.Get("Gold"), plusValue.ToString(), "MenuGold");
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.None);

			break;
		case ItemRes.EItemType.Key:
			// Same total-to-gain step as gold, using game_key and the account's Key.
			plusValue = data["game_key"].AsInt - int.Parse( Singleton<AccountInfo>.instance.Account.Key );
			if( plusValue < 1 ) plusValue = 1;

			Singleton<AccountInfo>.instance.Account.Key = (int.Parse( Singleton<AccountInfo>.instance.Account.Key ) + plusValue).ToString();

			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(Localization.Get("Key"), plusValue.ToString(), "MenuKey");
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.None);

			break;
		case ItemRes.EItemType.Crystal:
			// Same again for crystal, stored in the account's Gem field.
			plusValue = data["crystal"].AsInt - int.Parse( Singleton<AccountInfo>.instance.Account.Gem );
			if( plusValue < 1 ) plusValue = 1;

			Singleton<AccountInfo>.instance.Account.Gem = (int.Parse( Singleton<AccountInfo>.instance.Account.Gem ) + plusValue).ToString();
			
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(Localization.Get("Crystal"), plusValue.ToString(), "MenuJewel");
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.None);
			break;
		}

		// The buff display is refreshed only if an object named UIStickerManager exists in the
		// scene; it is stopped then updated so it picks up the new buff data.
		GameObject stickerManager = GameObject.Find ("UIStickerManager");
		if (stickerManager != null) {
			GlobalBuffController gbController = stickerManager.GetComponent<GlobalBuffController>();
			gbController.StopGlobalBuff();
			gbController.UpdateGlobalBuff();
		}

		// 처리 퀘스트 보상
		JsonData questDatas = JsonData_Ack["user_quest"];
		// Each user_quest entry adds a popup row with quest index and qualification only.
		for(int i=0;i<questDatas.Count;i++)
		{
			JsonData questData = questDatas[i];
			
            PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = questData["quest_index"].AsInt;
			info.Qualification = questData["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
		}

		// 처리 스토리 퀘스트 보상
		JsonData questDatas2 = JsonData_Ack["user_story_quest"];
		// Story quest entries also carry action and level and are tagged StoryQuest.
		for(int i=0;i<questDatas2.Count;i++)
		{
			JsonData questData = questDatas2[i];
			
            PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = questData["quest_index"].AsInt;
			info.QuestAction = questData["quest_action"].AsInt;
			info.Qualification = questData["qualification"].AsInt;
			info.QuestLevel = questData["level"].AsInt;
			info.type = (ResQuest.EQuestType)ResQuest.EQuestType.StoryQuest;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
		}
		
		// Opened whether or not any quest was added.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);

		Succeed( result );
	}

	/// <summary>
	/// Writes the granted buff into the account's gBuffArray at the answer's slot and shows a popup
	/// naming the buff.
	/// </summary>
	void AckGlobalBuff( JsonData data )
	{
		JsonData buffDatas = data["buff_info"];
		int slot = buffDatas["slot"].AsInt;

		// A slot at or beyond the array length changes nothing and shows no popup.
		if( Singleton<AccountInfo>.instance.gBuffArray.Length > (int)slot )
		{
			Singleton<AccountInfo>.instance.gBuffArray[slot].BuffIndex = buffDatas["buff_index"].Value;
			Singleton<AccountInfo>.instance.gBuffArray[slot].consumeType = buffDatas["consumetype"].AsInt;
			Singleton<AccountInfo>.instance.gBuffArray[slot].count = buffDatas["count"].AsInt;
			Singleton<AccountInfo>.instance.gBuffArray[slot].expire = buffDatas["expire"].Value;
			Singleton<AccountInfo>.instance.gBuffArray[slot].slot = slot;


			// buff_index is stored as its string but looked up as an int; the popup appears only
			// when that resource exists.
			ResGlobalBuff resGB = ResouceManager.instance.GetResGlobalBuff( buffDatas["buff_index"].AsInt );
			if( resGB != null )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, string.Format( Localization.Get("GlobalBuffTake"), resGB.BuffName ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			}
		}
	}
}
