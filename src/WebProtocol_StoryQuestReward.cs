/*
 * Claims a story quest's reward from the server and shows a message when the server refuses it.
 * QuestIndex and QuestAction are held only as AES-encrypted strings and are decrypted back into
 * integers when read. Request reads them that way to build packet type 193. The HTTP callback
 * passes the reply to Ack, which maps codes 1344 and 1345 to Reason values and to
 * ErrorCode_HandledException. Completed then turns those Reason values into localized confirm
 * boxes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;


public class WebProtocol_StoryQuestReward : WebProtocol
{
	public enum ReqType : int
	{
		None = 0,
	}
    
	public enum FailedReason
	{
		None = 0,
		HackCheck,
		Failed_QuestComplete,
		Failed_QuestReward,
	}
	
    public FailedReason		Reason;					// 실패 원인
	public ReqType			reqType;
	
	string encrypted_QuestIdnex;
	string encrypted_QuestAction;
	
    public WebProtocol_StoryQuestReward() : base()
    {
		// Storing encrypted zeros here gives the getters a string to decrypt even if no value is
		// ever set.
		QuestIndex		= 0;
		QuestAction		= 0;
    }
	
	public int QuestIndex
	{
		// Each read decrypts and parses again, and int.Parse throws if the decrypted text is not
		// an integer.
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_QuestIdnex)); }
		set { encrypted_QuestIdnex = Utility.AES.AESEncrypt128(value.ToString()); }
	}
	
	public int QuestAction
	{
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_QuestAction)); }
		set		 { encrypted_QuestAction = Utility.AES.AESEncrypt128(value.ToString()); }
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
		list.Add(new WebProtocol.Parameter("packet_type", "193"));
		
		// Both values are sent as plain decimal text; only the stored copies are encrypted.
		list.Add(new WebProtocol.Parameter("quest_index",	QuestIndex.ToString()));
		list.Add(new WebProtocol.Parameter("quest_action", 	QuestAction.ToString()));
		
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
		
		Succeed( result );
	}
	
	
	protected override int Ack( bool bError, string result )
	{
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
		// Codes 1344 and 1345 are known failures: they set Reason and skip Failed, and the check
		// below turns them into ErrorCode_HandledException.
		case 1344 :
				Reason = FailedReason.Failed_QuestComplete;
			break;
		case 1345 :
				Reason = FailedReason.Failed_QuestReward;
			break;
				
        // Any other non-zero code calls Failed and is returned unchanged.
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
		
		// Only the two known failure reasons show a confirm box, with text looked up by key
		// through Localization.
		switch( Reason )
		{
		case FailedReason.None:
			break;
		case FailedReason.Failed_QuestComplete :
			message = Localization.Get("StoryQuestError01");
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, message, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.Failed_QuestReward :
			message = Localization.Get("StoryQuestError02");
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, message, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		default :
			break;
		}
		
		Utility.Game.stringBuilder.Length = 0;
    }
}
