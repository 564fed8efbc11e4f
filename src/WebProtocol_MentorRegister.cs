/*
 * Applies to a mentor by nickname (packet 147). MentorName is write-only and must be set before
 * Request. The reply changes no local state. Ack maps 718, 719, 720 and 1444 to handled refusals
 * that Completed shows as popups, other non-zero codes go to Failed, and the ack handler calls
 * Succeed on both of its paths.
 */
using UnityEngine;
using System.Collections.Generic;

//147 스승 이름으로 스승 등록 신청하기
/*WEB 패킷 설명서
스승 이름으로 스승 등록 신청하기	147
입력 칼럼	칼럼명	데이터형	설명
		packet_type	nvarchar2(15)	「147」
		mentor_nickname	varchar2(15 byte)	스승닉
*/
public class WebProtocol_MentorRegister : WebProtocol
{
	private enum FailedReason
	{
		None,
		NoFoundMentor,				//718
		MaxWaitMenteeList,			//719
		AlreadyMentor,				//720
		NoRegisterMentorMySelf,	//1444	//나를 찾으려 했다.
	}

	private FailedReason Reason;
	private string strMentorName;

	public WebProtocol_MentorRegister() {}

	// name의 Property
	public string MentorName {set{strMentorName = value;}}

	protected override void Reset()
	{
		base.Reset();
	}


	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed)) 
			return false;
		
		var listFields = new List<Parameter>(4);

		listFields.Add(new Parameter("packet_type", "147"));
		listFields.Add(new Parameter("mentor_nickname", strMentorName));
		StartCoroutine(httpPost(listFields, AckMentorRegister));
		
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
		// For example, a reply code of 720 sets AlreadyMentor and is returned as
		// ErrorCode_HandledException, so Completed shows the ErrorAlreadyMentor text.
		switch(ErrorCode)
		{
		case ErrorCode_NoError: Reason = FailedReason.None; break;
		case 718: Reason = FailedReason.NoFoundMentor; break;
		case 719: Reason = FailedReason.MaxWaitMenteeList; break;
		case 720: Reason = FailedReason.AlreadyMentor; break;
		case 1444: Reason = FailedReason.NoRegisterMentorMySelf; break;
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
		case FailedReason.NoFoundMentor:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNoFoundMentor"), null,null,null,null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.MaxWaitMenteeList:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorMaxWaitMenteeList"), null,null,null,null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.AlreadyMentor:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorAlreadyMentor"), null,null,null,null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.NoRegisterMentorMySelf:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNoRegisterMentorMyself"), null,null,null,null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}

	/// <summary>
	/// Both branches end in Succeed with the raw reply; the error check only gives non-zero codes a
	/// separate exit.
	/// </summary>
	void AckMentorRegister(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != ErrorCode_NoError) 
		{
			Succeed( result );
			return;
		}

		Succeed( result );
	}
}
