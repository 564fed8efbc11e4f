/*
 * Chooses the guild's territory with packet 157, sending the index set through GuildLandIndex. Ack
 * maps codes 708, 709 and 710 to a Reason that Completed shows as a popup, and sends any other
 * error to Failed. On success the guild's LandNumber and selection time are updated locally.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonData = SimpleJSON.JSONNode;
using SimpleJSON;


// 길드 점령지 선택하기
/*
REQUEST :

	packet_type : 157
	no_territory : string			// 점령지 번호
	
	
RESPONSE : JSON

	result : 
		0 : ok

		708 : 점령지 선택 날짜가 아님							// DominionModeMessageBox_NoDateJoin
		709 : 점령지 선택이 이미 완료됨							//	DominionModeMessageBox_AleayJoin
		710 : 점령지 선택을 할 수 있는 직급이 아님				//	DominionModeMessageBox_NoGradeJoin
*/
public class WebProtocol_GuildRaidLandJoin : WebProtocol
{
	public WebProtocol_GuildRaidLandJoin () : base ()
	{
	}

	public enum FailedReason
	{
		None,
		NoDateJoin,					// 708 : 점령지 선택 날짜가 아님
		AleadyJoin,					// 709 : 점령지 선택이 이미 완료됨
		NoGradeJoin,				// 710 : 점령지 선택을 할 수 있는 직급이 아님
		

		Error,
	}

	FailedReason Reason;

	/// <summary>
	/// Kept as text and not cleared by Reset, so a chosen index stays until set again.
	/// </summary>
	string	strGuildLandIndex;		// 선택한 길드 지역번호, 스트링인 이유는 패킷에 넣을 때 쉽게 형변환 하려고
	
	public int GuildLandIndex
	{
		// Unset reads as Utility.Game.DOMINION_MODE_LAND_NONE; otherwise the text is parsed back,
		// e.g. "3" gives 3.
		get { if ( !string.IsNullOrEmpty( strGuildLandIndex ) ) { return int.Parse( strGuildLandIndex ); } return Utility.Game.DOMINION_MODE_LAND_NONE; }
		// Formats through the shared Utility.Game.stringBuilder, emptied before and after so other
		// users of it start clean; setting 3 stores "3".
		set { Utility.Game.stringBuilder.Length = 0;
			  Utility.Game.stringBuilder.AppendFormat("{0}", value );
			  strGuildLandIndex = Utility.Game.stringBuilder.ToString();
			  Utility.Game.stringBuilder.Length = 0; }
	}
	
	protected override void Reset ()
	{
		base.Reset();

		Reason = FailedReason.None;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		// None, Error and success show no popup here.
		switch( Reason )
		{
		case FailedReason.NoDateJoin:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				string.Format( Localization.Get("DominionModeMessageBox_NoDateJoin") ),
				null, null, null, null, TextAlignment.Center,  "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.AleadyJoin:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				string.Format( Localization.Get("DominionModeMessageBox_AleayJoin") ),
				null, null, null, null, TextAlignment.Center,  "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.NoGradeJoin:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				string.Format( Localization.Get("DominionModeMessageBox_NoGradeJoin") ),
				null, null, null, null, TextAlignment.Center,  "Sound_Ui_lobby_button_click" );
			break;
		}
	}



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
		case 708:
			Reason = FailedReason.NoDateJoin;
			break;
		case 709:
			Reason = FailedReason.AleadyJoin;
			break;
		case 710:
			Reason = FailedReason.NoGradeJoin;
			break;
		default:
			Reason = FailedReason.Error;
			break;
		}
		// Only unknown codes fail; 708 to 710 fall through and become ErrorCode_HandledException.
		if ( Reason == FailedReason.Error ) {
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}

		if (ErrorCode != 0) { ErrorCode = ErrorCode_HandledException; }
		return ErrorCode;
	}

	public override bool Request ( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// Without a chosen index the request is refused before the base request runs, so no
		// callbacks fire.
		if( string.IsNullOrEmpty( strGuildLandIndex ) )
		{
			return false;
		}

		if( !base.Request( InOnSucceed, InOnFailed ) )
		{
			return false;
		}

		#region 보내는 인자
		List< Parameter > args = new List< Parameter > ();
		args.Add( new Parameter( "packet_type", "157" ) );
		args.Add( new Parameter( "no_territory", strGuildLandIndex ) );
		#endregion
		
		StartCoroutine( httpPost( args, AckGuilRaidLandJoin ) );

		return true;
	}

	void AckGuilRaidLandJoin ( bool bError, string result )
	{
		Ack( bError, result );

		// 상위클래스에서 실패 핸들링하므로, 실패엔 리턴.
		if ( ErrorCode != ErrorNone ) {
			// Any error code still ends in Succeed; the popup comes from Completed.
			Succeed( result );
			return;
		}



		// The byte cast keeps only the low 8 bits, so an index above 255 wraps, e.g. 300 becomes
		// 44.
		Singleton<AccountInfo>.instance.Guild.LandNumber = (byte)GuildLandIndex;				// 대표 점령지 번호
		// Selection time is taken from the account's server time, not the device clock.
		Singleton<AccountInfo>.instance.Guild.SelectedLandJoinDate = Singleton<AccountInfo>.instance.serverTime;	// 점령 선택 한 시간
		
		Succeed( result );
	}
}
