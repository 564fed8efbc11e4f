/*
 * Links the locally stored guest key to the account's current identifier and auth type, and turns
 * the server's reply into a failure reason. Ack runs first inside the response callback and sets
 * Reason. Completed later reads Reason to choose a popup: codes 2006 and 2007 give a confirm box,
 * and 2008 offers a logout that goes through LogoutCallback.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class WebProtocol_AccountRegister : WebProtocol
{
	#region Const
	private enum FailedReason
	{
		None = 0,

		LinkTypeError,
		LinkAccountError,
		ExistLinkAccount,
	};
	#endregion

	#region Variables
	FailedReason	Reason;
	#endregion

	public WebProtocol_AccountRegister()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed (bError, result);

		// Reason holds whatever the most recent Ack set, and None shows no popup. Example: code
		// 2007 gives LinkAccountError, and that enum name is formatted into the AccountLinkFail
		// text.
		switch(Reason)
		{
		case FailedReason.LinkTypeError:
		case FailedReason.LinkAccountError:
			string str = string.Format(Localization.Get("AccountLinkFail"), Reason.ToString());

			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, str, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.ExistLinkAccount:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, Localization.Get("AccountLinkExist"), LogoutCallback, null, Localization.Get("Logout"), null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		}
	}

	void LogoutCallback(bool bResult)
	{
		// Only a true result acts. It ends any Facebook session, deletes the stored guest key,
		// resets AccountInfo to Guest with an empty identifier, then reloads scene 0.
		if( bResult )
		{
			// set Guest
			if (FB.IsLoggedIn == true)
				FB.Logout();

			EncryptedPlayerPrefs.DeleteKey("LocalGuestUserKey");			
				
			AccountInfo.AuthType = AccountInfo.EAuthType.Guest;
			AccountInfo.UniqueIdentifier = string.Empty;

			GC.Collect();
			Application.LoadLevel(0);
		}
	}

	protected override int Ack(bool bError, string result)
	{
		// Cleared first so a reason from an earlier reply never carries into this one.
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
		case 2006:
			Reason = FailedReason.LinkTypeError;
			break;
		case 2007:
			Reason = FailedReason.LinkAccountError;
			break;
		case 2008:
			Reason = FailedReason.ExistLinkAccount;
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		// Codes 2006 to 2008 are replaced by ErrorCode_HandledException, so the caller sees a
		// nonzero code that has its own popup.
		if( ErrorCode != 0 )
		{
			// 익셉션 처리 했음을 리턴.
			ErrorCode = ErrorCode_HandledException;
		}
		
		return ErrorCode;
	}
		

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{		
		if( base.Request( InOnSucceed, InOnFailed ) == false )
			return false;

		var sendValues = new List<Parameter> ();
		string str = string.Empty;
		// With no stored guest key, old_auth_seq is sent as an empty string.
		if( EncryptedPlayerPrefs.HasKey("LocalGuestUserKey") == true )
			str = EncryptedPlayerPrefs.GetString("LocalGuestUserKey");
		
		sendValues.Add (new Parameter ("old_auth_seq", str));
		sendValues.Add (new Parameter ("old_auth_type", "0" ));
		sendValues.Add (new Parameter ("new_auth_seq", AccountInfo.UniqueIdentifier));
		sendValues.Add (new Parameter ("new_auth_type", ((int)AccountInfo.AuthType).ToString() ));
		sendValues.Add (new Parameter ("packet_type", "2001"));

		StartCoroutine (httpPost (sendValues, AckFacebookRegister));

		return true;
	}
	
	void AckFacebookRegister(bool bError, string result)
	{
		Ack(bError, result);
		
		// Both branches end in Succeed, so the success callback runs whatever ErrorCode Ack left.
		if( ErrorCode != 0 )
		{
			Succeed(result);
			return;
		}

		Succeed(result);		
	}
}
