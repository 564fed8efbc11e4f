/*
 * Sends packet type 96 and reads the reply with an Ack that maps code 727 to HasGuildMaster.
 * Completed then shows the ErrorAccountCantOutMaster confirm box for that reason, and other
 * nonzero codes go to Failed.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class WebProtocol_AccountWithdrawal : WebProtocol
{
	#region Const
	private enum FailedReason
	{
		None = 0,

		HasGuildMaster,
	};
	#endregion
	
	#region Variables
	FailedReason	Reason;
	#endregion

	public WebProtocol_AccountWithdrawal()
	{
	}
	
	protected override void Reset()
	{
		base.Reset();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed (bError, result);
		
		// Only HasGuildMaster has a popup; None shows nothing.
		switch(Reason)
		{
		case FailedReason.HasGuildMaster:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorAccountCantOutMaster"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{	
		if( base.Request (InOnSucceed, InOnFailed) == false )
			return false;
		
		var sendValues = new List <Parameter> ();
		sendValues.Add (new Parameter ("packet_type", "96"));

		StartCoroutine (httpPost (sendValues, Ack_ReqAccountLeave));
		
		return true;
	}

	protected override int Ack(bool bError, string result)
	{
		// Reset on every reply so Completed never acts on a stale reason.
		Reason = FailedReason.None;
		if(bError == true)
		{
			ErrorCode = ErrorCode_CannotConnect;
			
			Failed( result );
			
			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
	
		switch(ErrorCode)
		{
		case 0:
			Reason = FailedReason.None;
			break;
		case 727:
			Reason = FailedReason.HasGuildMaster;
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		// Code 727 becomes ErrorCode_HandledException here, while code 0 passes through unchanged.
		if( ErrorCode != 0 )
		{
			// 익셉션 처리 했음을 리턴.
			ErrorCode = ErrorCode_HandledException;
		}

		return ErrorCode;
	}
	
	void Ack_ReqAccountLeave(bool bError, string result)
	{
		// Succeed is called after Ack whatever ErrorCode holds, including the handled 727 case.
		Ack(bError, result);
		
		Succeed( result );
	}
}
