/*
 * Rejects a pending mentee application (packet 149) and, when the server agrees, removes the
 * applicant with MenteeUID from the local AccountInfo list. Ack turns code 717 into a handled
 * refusal that Completed shows as a popup. Any other non-zero code goes through Failed and leaves
 * the local list unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

/*제자 등록 거절하기	149
입력 칼럼	칼럼명	데이터형	설명
		packet_type	nvarchar2(15)	「149」
		mentee_seq	nvarchar2(38)	거절하려는 제자 SEQ
*/

public class WebProtocol_MenteeDeny : WebProtocol
{
	private enum FailedReason
	{
		None,
		NoRegisterMentee,		// 717
	}
	private FailedReason Reason;
	private string strMenteeUID;

	public WebProtocol_MenteeDeny() {}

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
		
		listFields.Add(new Parameter("packet_type", "149"));
		listFields.Add(new Parameter("mentee_seq", MenteeUID));
		StartCoroutine(httpPost(listFields, AckMenteeRefuse));
		
		return true;
	}

	/// <summary>
	/// Reason is cleared on every call so that an earlier 717 cannot produce a popup for a later,
	/// different outcome.
	/// </summary>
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
		switch(ErrorCode)
		{
		case ErrorCode_NoError: Reason = FailedReason.None; break;
		case 717: Reason = FailedReason.NoRegisterMentee; break;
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
		}
	}

	/// <summary>
	/// Only the Applicant entry is removed and nothing is added elsewhere, unlike the accept
	/// request.
	/// </summary>
	void AckMenteeRefuse(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != ErrorCode_NoError) 
		{
			Succeed( result );
			return;
		}
		
		Singleton<AccountInfo>.instance.RemoveMentee(MenteeInfo.MenteeType.Applicant, MenteeUID);
		
		Succeed( result );
	}
}
