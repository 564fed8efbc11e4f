/*
 * Reports to the server that a story-quest chat has finished and shows the quests that the reply
 * lists. Request posts packet type 194 with the chat type as an integer. The HTTP callback
 * AckStoryQuestReward then runs Ack, which parses the reply into JsonData_Ack and sets ErrorCode
 * and Reason. When the code is ErrorCode_None, each entry in the reply's user_story_quest array
 * becomes a StoryQuest QuestInfo added to the quest-complete popup, and the popup is opened once
 * after the loop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using SimpleJSON;

public class WebProtocol_StoryQuestChatComplete : WebProtocol
{
	public enum EChatType
	{
		/// <summary>
		/// 소대원 채팅
		/// </summary>
		Normal			= 0,	
		/// <summary>
		/// 근무중인 채팅
		/// </summary>
		Guild			= 1,	
		/// <summary>
		/// 귓속말 채팅
		/// </summary>
		whisper			= 2,	
	};
	
	public enum FailedReason
	{
		None = 0,
		HackCheck,
	}

	public EChatType	ChatType;				// 타입
	public FailedReason Reason;					// 실패 원인

    public WebProtocol_StoryQuestChatComplete() : base()
    {
		// ChatType defaults to Normal, so a request sent without setting it posts type "0".
		ChatType = EChatType.Normal;
    }

    protected override void	Reset()
    {
		base.Reset();
    }
    
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
		list.Add(new WebProtocol.Parameter("packet_type", "194"));
		// The enum goes out as its numeric value, so Guild is sent as "1" and whisper as "2".
		list.Add(new WebProtocol.Parameter("type", ( (int)ChatType ).ToString() ));
		
		StartCoroutine( httpPost( list, this.AckStoryQuestReward ) );
		return true;
	}

	void AckStoryQuestReward( bool bError, string result )
	{
		Ack( bError, result );
		if( ErrorCode != ErrorCode_None )
		{
			Succeed( result );
			return;
		}
		
		JSONNode myData = JsonData_Ack["user_story_quest"];

		// An empty or missing array skips this loop, but the popup is still opened below.
		for (int i = 0; i < myData.Count; i++)
		{
			JSONNode node = myData[i];
			PopupMessageBox_QuestComplete.QuestInfo quest = new PopupMessageBox_QuestComplete.QuestInfo();
			quest.QuestIdx		= node["quest_index"].AsInt;
			quest.QuestAction	= node["quest_action"].AsInt;
			quest.Qualification = node["qualification"].AsInt;
			quest.QuestLevel	= node["level"].AsInt;
			quest.type			= ResQuest.EQuestType.StoryQuest;
			
			
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest( quest );
		}
		
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
		Succeed( result );
	}
	
	
	protected override int Ack( bool bError, string result )
	{
		// Reason is cleared first so that a value from an earlier reply cannot carry over into
		// this one.
		Reason = FailedReason.None;
		if( bError )
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed( result );
			return ErrorCode_CannotConnect;
		}
		else
			ErrorCode = 	   GetResultToJsonData( result, out JsonData_Ack );
		
		
		Utility.Game.stringBuilder.Length = 0;
		switch( ErrorCode )
		{
		case ErrorCode_None:
				Reason = FailedReason.None;
			break;
				
        // Any non-zero code calls Failed and returns at once, so only ErrorCode_None gets past
        // this switch.
        default:
            Failed( ErrorCode.ToString() );
            return ErrorCode;
		}
		
		if( ErrorCode != ErrorCode_None )
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}
	
    protected override void Completed( bool bError, string result )
    {
        base.Completed( bError, result );
		
		string message = string.Empty;
		Utility.Game.stringBuilder.Length = 0;
		
		switch( Reason )
		{
		case FailedReason.None:
			break;
		default :
			break;
		}
		
		Utility.Game.stringBuilder.Length = 0;
    }
	
}
