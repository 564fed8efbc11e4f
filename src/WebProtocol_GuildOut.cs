/*
 * Leaves the current guild with packet 33, sending the account's Guild_ID. On success the
 * account's guild fields and the shared guild info are reset to a no-guild state before Succeed.
 * Codes 756 and 1313 are kept as a Reason that Completed turns into a popup; other error codes go
 * to Failed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

using JsonData = SimpleJSON.JSONNode;

// 길드 탈퇴
/*
REQUEST :

	packet_type : 33
	guild_seq : string 				// 유저 길드 시퀀스

RESPONSE : JSON

	result : 
		0 : ok
		
		756 : 탈퇴 불가 시간대 입니다.
		1313 : 길드 대전 중 탈퇴 불가 시간 입니다.
*/
public class WebProtocol_GuildOut : WebProtocol
{
	/// <summary>
	/// Set by Ack for the two handled codes and read by Completed; Reset puts it back to None.
	/// </summary>
	FailedReason Reason;

	public WebProtocol_GuildOut () : base ()
	{
	}

	protected override void Reset ()
	{
		base.Reset();
		
		Reason = FailedReason.None;
	}

	public override bool Request ( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )
		{
			return false;
		}

		#region 보내는 인자
		List< Parameter > args = new List< Parameter > ();
		args.Add( new Parameter( "guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID ) );
		args.Add( new Parameter( "packet_type", "33" ) );
		#endregion
		
		StartCoroutine( httpPost( args, Ack_GuildOut ) );

		return true;
	}

	void Ack_GuildOut ( bool bError, string result )
	{
		Ack( bError, result );

		// 상위클래스에서 실패 핸들링하므로, 실패엔 리턴.
		if ( ErrorCode != ErrorNone ) {
			// On any error the caller's success callback still runs; any popup comes from
			// Completed.
			Succeed( result );
			return;
		}

		// 서버 상에선 내 아이디가 탈퇴되서 ID를 0으로 초기화 해준다.
		Singleton<AccountInfo>.instance.Account.Guild_ID = "0";
		Singleton<AccountInfo>.instance.Account.Guild_MyGrade= GuildUserInfo.EGrade.Normal;
		Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore = string.Empty;

		// 그리고 사용중인 길드정보도 초기화 해준다.
		GuildInfo myGuildInfo = Singleton<AccountInfo>.instance.Guild;

		myGuildInfo.userList.Clear();

		myGuildInfo.UID = string.Empty;
		myGuildInfo.Name = string.Empty;
		myGuildInfo.MarkIcon = string.Empty;
		myGuildInfo.HeartCount = 0;
		myGuildInfo.Notice = string.Empty;
		myGuildInfo.gtdPoint = 0;

		myGuildInfo.trophy1 = 0;
		myGuildInfo.trophy2 = 0;
		myGuildInfo.trophy3 = 0;
		myGuildInfo.trophy4 = 0;
		myGuildInfo.trophy5 = 0;
		myGuildInfo.trophy6 = 0;

		myGuildInfo.Grade = 0;
		myGuildInfo.Ranking = 0;

		// Territory fields are reset too, to the no-land value and the default date.
		myGuildInfo.LandNumber = Utility.Game.DOMINION_MODE_LAND_NONE;
		myGuildInfo.LastLandNumber = Utility.Game.DOMINION_MODE_LAND_NONE;
		myGuildInfo.SelectedLandJoinDate = Utility.Game.DEFAULT_DATE_TIME;

		// 길드 전투 가입자 체크
		Singleton<AccountInfo>.instance.Account.bGuildVSJoin = false;

		// Moved back ten minutes rather than cleared, so any elapsed-time check against this stamp
		// sees ten extra minutes.
		Singleton<AccountInfo>.instance.RefreshGuildInfoTime = Singleton<AccountInfo>.instance.RefreshGuildInfoTime.AddMinutes( -10 );	// 시간 초기화

		Succeed( result );
	}


	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		// Only the two handled codes show a message; None and other codes show nothing here.
		switch( Reason )
		{
		case FailedReason.CantOutTime:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(	MessageBoxType.MBT_Confirm,	Localization.Get( "ErrorRaidTimeNotOut" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.CantGuildVSTimeOut:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(	MessageBoxType.MBT_Confirm,	Localization.Get( "ErrorGuildVSTimeNotOut" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		default:
			break;
		}
	}


	enum FailedReason
	{
		None,
		CantOutTime,				// 탈퇴 불가 시간대 입니다.
		CantGuildVSTimeOut,			// 길드 대전 중 탈퇴 불가 시간 입니다.
	}

	/// <summary>
	/// Overrides the base parse to sort codes: a transport error becomes ErrorCode_CannotConnect,
	/// 756 and 1313 set Reason, and any other code goes to Failed with its raw value kept.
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
		case 756:
			Reason = FailedReason.CantOutTime;
			break;
		case 1313:
			Reason = FailedReason.CantGuildVSTimeOut;
			break;
		default:
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}

		// A handled code is replaced by ErrorCode_HandledException, so callers don't see 756 or
		// 1313; e.g. 1313 leaves Reason at CantGuildVSTimeOut and returns the handled-exception
		// code.
		if (ErrorCode != 0) { ErrorCode = ErrorCode_HandledException; }
		return ErrorCode;
	}
}
