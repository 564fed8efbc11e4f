/*
 * Sends the request that accepts a pending mentee application (packet 148). On success it moves
 * that entry from the applicant list to the mentee list in AccountInfo. Ack maps 717 and 719 to
 * handled refusals, which Completed turns into popups, and reports other non-zero codes through
 * Failed. MenteeUID must be set before Request, because it is sent as mentee_seq and is also used
 * afterwards to find the local entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
WEB 패킷 설명서
제자 등록 승인하기	148
입력 칼럼	칼럼명	데이터형	설명
		packet_type	nvarchar2(15)	「148」
		mentee_seq	nvarchar2(38)	승인하려는 제자SEQ
*/

public class WebProtocol_MenteeAccept : WebProtocol
{
	private enum FailedReason
	{
		None,
		NoRegisterMentee,		// 717
		MaxMenteeList,			// 719	
	}

	private FailedReason Reason;
	private string strMenteeUID;

	public WebProtocol_MenteeAccept() {}

	public string MenteeUID
	{
		set{strMenteeUID = value;}
		get{return strMenteeUID;}
	}

	protected override void Reset()
	{
		base.Reset();
	}


	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed)) 
			return false;
		
		var listFields = new List<Parameter>(4);

		listFields.Add(new Parameter("mentee_seq", MenteeUID));
		listFields.Add(new Parameter("packet_type", "148"));
		StartCoroutine(httpPost(listFields, AckMenteeAccept));
		
		return true;
	}

	protected override int Ack(bool bError, string result)
	{
		Reason = FailedReason.None;
		if (bError) 
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		// A 719 maps to MaxMenteeList and is returned as ErrorCode_HandledException, so Completed
		// shows the ErrorMaxMenteeList text.
		switch(ErrorCode)
		{
		case ErrorCode_NoError: Reason = FailedReason.None; break;
		case 717: Reason = FailedReason.NoRegisterMentee; break;
		case 719: Reason = FailedReason.MaxMenteeList; break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		if (ErrorCode != ErrorCode_NoError)
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}

	protected override void Completed(bool bError, string result) {
		base.Completed(bError, result);
		switch(Reason)
		{
		case FailedReason.NoRegisterMentee:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNoRegisterMentee"), null,null,null,null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.MaxMenteeList:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorMaxMenteeList"), null,null,null,null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}
	void AckMenteeAccept(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != ErrorCode_NoError) 
		{
			Succeed( result );
			return;
		}
		
		// The MenteeInfo object found among the applicants is retyped, has its heart-give time
		// cleared, and is added as a mentee. Only then is the applicant entry removed by UID, so
		// the existing data is carried over instead of rebuilt.
		MenteeInfo newMentee = Singleton<AccountInfo>.instance.FindMentee(MenteeInfo.MenteeType.Applicant, MenteeUID);
		newMentee.Type = MenteeInfo.MenteeType.Mentee;
		newMentee.LastHeartGiveTime = string.Empty;
		Singleton<AccountInfo>.instance.AddMentee(newMentee);
		Singleton<AccountInfo>.instance.RemoveMentee(MenteeInfo.MenteeType.Applicant, MenteeUID);

		Succeed( result );
	}
}
