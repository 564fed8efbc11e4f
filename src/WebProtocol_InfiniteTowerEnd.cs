/*
 * Reports the end of an 무한의 탑 run. Request posts the stage, end type, battle statistics and deck
 * index with packet type 81, and it records the local end time. The overridden Ack sorts the
 * result code into success, a handled error (766 or 901) or an outright failure.
 * AckInfiniteTowerEnter then checks timing against the server and updates the floor, the reward,
 * the level and the experience, and queues quests. Completed shows a popup for a handled error;
 * confirming it reloads scene 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class WebProtocol_InfiniteTowerEnd : WebProtocol {
	/// <summary>
	/// Set by Ack from the server code and read by Completed to choose the error popup.
	/// </summary>
	private enum FailedReason
	{
		None								= 0,
		HackUser							= 1,
		HasReward							= 2,
	}
	
	private FailedReason Reason;
		
	public int IncGold;
	public int IncCrystal;
	
	private DateTime EndLocalTime;
	
	private string		CurrentStage;
	/// <summary>
	/// currentStage and clearArea are sent as "map_index" and "end_type" and must be set before
	/// Request.
	/// </summary>
	public string currentStage
	{
		get { return CurrentStage; }
		set { CurrentStage = value; }
	}
	
	private string		ClearArea;
	public string clearArea
	{
		get { return ClearArea; }
		set { ClearArea = value; }
	}
		
	public WebProtocol_InfiniteTowerEnd()
	{
		
	}
	
	/// <summary>
	/// Also resets the shared GameRewardItem, so reward state from an earlier run is gone before
	/// this reply fills it.
	/// </summary>
	protected override void Reset() {
		base.Reset();

		GameRewardItem.instance.Reset();
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null) {
		// 패킷 송신 전 처리
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		// 보낼 인자 처리
		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("map_index", CurrentStage));
		parameters.Add(new Parameter("end_type", ClearArea));
		parameters.Add(new Parameter("packet_type", "81"));
		// Float statistics are truncated by the int cast, so a MaxDmgPoint of 1234.9 is sent as
		// "1234".
		parameters.Add(new Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
		parameters.Add(new Parameter("action_count", GameController.TotAttackCount.ToString()));
        parameters.Add(new Parameter("heal_count", GameController.TotHealCount.ToString()));
        parameters.Add(new Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));
	
		// The deck currently selected on the account is reported as the party used.
		int curDeckIndex		= Singleton<AccountInfo>.instance.currentDeckIndex;
		parameters.Add(new Parameter("party_index", curDeckIndex.ToString()));
		
		// Elapsed time calculation. [ms]
		// It doesn't contain send signal transfer delay.
		EndLocalTime = DateTime.Now;
		
		// EndLocalTime is set just before posting so the handler can compare it with the server's
		// "time".
		StartCoroutine(httpPost(parameters, AckInfiniteTowerEnter));
		return true;
	}
	
	/**
	* 무한의 탑 끝
	*/
	private void AckInfiniteTowerEnter(bool bError, string result)
	{
		// Calls the override below, so Reason is already set when ErrorCode is checked.
		Ack(bError, result);
        
		// 에러처리
		if(ErrorCode != 0) { Succeed(result); return; }
		
		// 서버 동기화
		string comTime = JsonData_Ack["time"].Value;
		// Passes the server time string and the local end time to the speed check before the
		// account clock is updated.
		HackChecker.HackChecker_End_Speed(comTime, EndLocalTime);
		Singleton<AccountInfo>.instance.SetServerTime(comTime);
		
		// 시간 세트.
		Singleton<AccountInfo>.instance.SetServerTime((string)JsonData_Ack["time"]);
		
		// 정보 갱신
		Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor = JsonData_Ack["infinite_tower_stage"].AsInt;
		
		// 보상 정보 세팅
		SimpleJSON.JSONNode cashmoneyList			= JsonData_Ack["insert_items"];
		// Only the first entry of "insert_items" is handed to GameRewardItem.
		if(cashmoneyList != null && cashmoneyList.Count > 0)
		{
			GameRewardItem.instance.RecvRewardItem(cashmoneyList[0]);
		}
		
		// 유저 정보 (Token, 레벨, 경험치)
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		// Level and Exp are copied into PrevLevel and PrevExp before the server values overwrite
		// them.
		Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
        Singleton<AccountInfo>.instance.Account.Exp = JsonData_Ack["accountexp"].Value;
		Singleton<AccountInfo>.instance.Account.Level = JsonData_Ack["accountlevel"].Value;
			
		// per 5 account level synckey value check
		Singleton<AccountInfo>.instance.CheckAccountLevelUP_SyncKey(JsonData_Ack);
		
		//	퀘스트 처리
		SimpleJSON.JSONNode _questlist				= JsonData_Ack["user_quest"];
		// General quests are null-checked; each entry contributes only an index and a
		// qualification.
		if(_questlist != null)
		{
            for(int i=0; i<_questlist.Count ; i++)
    		{
    			SimpleJSON.JSONNode _quest = _questlist[i];
    			
    			
    			PopupMessageBox_QuestComplete.QuestInfo tempQuest = new PopupMessageBox_QuestComplete.QuestInfo();
    			tempQuest.QuestIdx = _quest["quest_index"].AsInt;
    			tempQuest.Qualification 	= _quest["qualification"].AsInt;
    			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(tempQuest);
    		}
		}
		
		SimpleJSON.JSONNode _storyquestlist				= JsonData_Ack["user_story_quest"];
		for(int i=0; i<_storyquestlist.Count ; i++)
		{
			SimpleJSON.JSONNode _quest = _storyquestlist[i];
			
			PopupMessageBox_QuestComplete.QuestInfo tempQuest = new PopupMessageBox_QuestComplete.QuestInfo();
			tempQuest.QuestIdx = _quest["quest_index"].AsInt;
			tempQuest.QuestAction = _quest["quest_action"].AsInt;
			tempQuest.Qualification = _quest["qualification"].AsInt;
			tempQuest.QuestLevel = _quest["level"].AsInt;
			tempQuest.type = ResQuest.EQuestType.StoryQuest;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(tempQuest);
		}
		
		Succeed(result);
	}
	
	/// <summary>
	/// Example: code 901 sets Reason to HasReward and returns ErrorCode_HandledException; code 0
	/// returns 0; any unlisted code calls Failed and returns the raw code.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		Reason = FailedReason.None;
		if(bError) {	
			ErrorCode = ErrorCode_CannotConnect;
			// 전송 실패는 persistent connection이 자연히 끊어지는 현상으로 간주한다.
			// 게임 서버로의 재접속이 필요
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		switch (ErrorCode) 
		{
		case 0: Reason = FailedReason.None;						break;
		case 766:	Reason = FailedReason.HackUser;				break;
		case 901:	Reason = FailedReason.HasReward;			break;
		// Unlisted codes skip the HandledException remap and leave Reason at None, so Completed
		// shows no popup.
		default: Failed(ErrorCode.ToString());	return ErrorCode;
		}
		
		if(ErrorCode != 0)
			ErrorCode = ErrorCode_HandledException;
		return ErrorCode;
	}
	
	/// <summary>
	/// base.Completed runs first, then the Reason recorded by Ack selects the popup; both reasons
	/// use HackCallback.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		
		// 에러 팝업 처리
		switch(Reason)
		{
		case FailedReason.HackUser:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"), HackCallback, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.HasReward:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHasGetReward"), HackCallback, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}
	
	/// <summary>
	/// Ignores bResult and always loads scene index 0.
	/// </summary>
	private void HackCallback(bool bResult)
	{
		Application.LoadLevel(0);
	}
}
