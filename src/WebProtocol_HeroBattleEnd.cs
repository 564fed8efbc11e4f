/*
 * Reports the end of a hero battle to the server with its result and combat totals, then applies
 * the response to the account. The response updates server time (after a speed check), arena
 * point, remaining battle count, quest completion popups, and level and experience. Request sends
 * the packet, Ack sorts the result code, and Ack_HeroBattleEnd parses the reply before calling
 * Succeed.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;

public class WebProtocol_HeroBattleEnd : WebProtocol 
{	
	int		NewPoint;
	string	IsWin;
				
	public string		MatchUserSeq;
	
	DateTime	EndLocalTime;        
	public int			newPoint{ get { return NewPoint;} set{NewPoint = value;}}
	public string		isWin{ get { return IsWin;} set{IsWin = value;}}		
	
	public WebProtocol_HeroBattleEnd() :	
	base()
	{
	}
	
	protected override void Reset()
	{
		base.Reset();
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<WebProtocol.Parameter>		parameters = new List<WebProtocol.Parameter>();		

		parameters.Add(new WebProtocol.Parameter("match_user_seq",		MatchUserSeq));			
	   	// isWin is a string and is sent exactly as the caller set it.
	   	parameters.Add(new WebProtocol.Parameter("b_is_win",			IsWin.ToString()));			
		parameters.Add(new WebProtocol.Parameter("max_our_damaged",		((int)GameController .MaxDmgPoint).ToString()));
		parameters.Add(new WebProtocol.Parameter("action_count",		GameController .TotAttackCount.ToString()));
		parameters.Add(new WebProtocol.Parameter("heal_count",		GameController .TotHealCount.ToString()));
		parameters.Add(new WebProtocol.Parameter("max_our_healed",		((int)GameController .MaxHealPoint).ToString()));
		parameters.Add(new WebProtocol.Parameter("packet_type",	"48"));

		// The local end time is taken only on the first attempt, so a retry still measures from
		// the original send for the speed check.
		if (!bIsRetry)
			EndLocalTime = DateTime.Now;
		
		StartCoroutine( httpPost(parameters, Ack_HeroBattleEnd) );		

		return true;
	}	

	void Ack_HeroBattleEnd(bool bError, string result)
	{	
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result); /// Succeed 콜백에서 ErrorCode에 따라 분기를 처리함				
			return ;	
		}
		
		string serverTime = JsonData_Ack["time"].Value;
		// Checks the server time against the recorded local end time before that server time is
		// stored.
		HackChecker.HackChecker_End_Speed(serverTime, EndLocalTime);
		Singleton<AccountInfo>.instance.SetServerTime(serverTime);
		
		Singleton<AccountInfo>.instance.ClearTakeFriend();
		
		NewPoint = JsonData_Ack["arena_point"].AsInt;							
		Singleton<AccountInfo>.instance.Account.HeroMatchPoint = NewPoint.ToString();
		// One challenge is used up for each reported battle.
		Singleton<AccountInfo>.instance.Account.HeroBattleCount -= 1; // 도전권 감소.

		SimpleJSON.JSONNode root = JsonData_Ack["user_quest"];
		// Each regular quest entry queues a completion popup. The story quest entries below also
		// carry action, level and the story quest type.
		for( int i = 0; i < root.Count; ++i )
		{
			SimpleJSON.JSONNode el = root[i];
			
			PopupMessageBox_QuestComplete.QuestInfo reward;
			
			reward = new PopupMessageBox_QuestComplete.QuestInfo();
			reward.QuestIdx			= el["quest_index"].AsInt;
			reward.Qualification	= el["qualification"].AsInt; 
			
			Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.AddQuest( reward );
		}

		SimpleJSON.JSONNode rootQuest1 = JsonData_Ack["user_story_quest"];
		for( int i = 0; i < rootQuest1.Count; ++i )
		{
			SimpleJSON.JSONNode el = rootQuest1[i];
			
			PopupMessageBox_QuestComplete.QuestInfo reward;
			
			reward = new PopupMessageBox_QuestComplete.QuestInfo();
			reward.QuestIdx			= el["quest_index"].AsInt;
			reward.QuestAction		= el["quest_action"].AsInt; 
			reward.Qualification	= el["qualification"].AsInt; 
			reward.QuestLevel 		= el["level"].AsInt; 
			reward.type 			= ResQuest.EQuestType.StoryQuest; 
			
			Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.AddQuest( reward );
		}
		
		// Level and experience are saved as previous values before being overwritten, so a
		// level-up can compare the old and new values.
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level ;
		Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp ;
		Singleton<AccountInfo>.instance.Account.Exp	                        = JsonData_Ack["accountexp"].Value;
		Singleton<AccountInfo>.instance.Account.Level	                    = JsonData_Ack["accountlevel"].Value;
		Singleton<AccountInfo>.instance.CheckAccountLevelUP_SyncKey(JsonData_Ack); //싱크키는 계공에서 공용으로 쓰지 않아 개별적으로 내림


		Succeed(result);
	}

	/// <summary>
	/// Codes 0, 1087, 763 and 1040 return unchanged without calling Failed, and the handler then
	/// passes any nonzero one of them to Succeed for branching. Connection errors and every other
	/// code call Failed.
	/// </summary>
	protected override int Ack(bool bError, string result) 
	{
		if (bError)
		{
			ErrorCode	= ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch(ErrorCode)
		{
		case 0:
			break;			
		case 1087:
			break;
			
		case 763:
			break;
			
		case 1040:
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		return ErrorCode;
	}
}
