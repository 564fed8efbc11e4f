/*
 * Requests event-dungeon data in one of two modes, chosen by setting reqType before Request.
 * LobbyInfo fills the global event state and dates in AccountInfo, and EventInfo fills this
 * object's clear and max counts. Both replies pass through the overridden Ack, which turns the two
 * known event error codes into a FailedReason and a handled error code. Completed then shows the
 * period notice when that reason is set. Counters and IDs are kept only as AES-encrypted strings
 * and are decrypted on each read.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
//이벤트 던전
//---------------------------------------------------------------------//
public class WebProtocol_EventDungeon : WebProtocol
{
	public enum ReqType
	{
		LobbyInfo = 0x1,
		EventInfo = 0x2,
	}

	public enum FailedReason
	{
		None = 0,
		HackCheck = 0x1,
		InvalidDiffculity = 0x2,
		InvalidEventInfo = 0x3,
		InvalidEventPeriod = 0x4,
	}

	public ReqType reqType;

	/// <summary>
	/// These backing fields hold AES-encrypted text; the properties below encrypt on set and
	/// decrypt on get, so the plain values never sit in a field.
	/// </summary>
	private string encrypted_LastClearTime;
	private string encrypted_ActiveState;
	private string encrypted_ClearCount;
	private string encrypted_MaxCount;
	private string encrypted_iDifficulty;
	private string encrypted_eventID;

	public string lastClearTime
	{
		get { return Utility.AES.AESDecrypt128(this.encrypted_LastClearTime); }
		set { this.encrypted_LastClearTime = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	public int iActiveState
	{
		// int.Parse throws if the decrypted text is not an integer, so the constructor seeds this
		// value and the counts before any read.
		get { return int.Parse(Utility.AES.AESDecrypt128(this.encrypted_ActiveState)); }
		set { this.encrypted_ActiveState = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	public int iClearCount
	{
		get { return int.Parse(Utility.AES.AESDecrypt128(this.encrypted_ClearCount)); }
		set { this.encrypted_ClearCount = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	public int iMaxCount
	{
		get { return int.Parse(Utility.AES.AESDecrypt128(this.encrypted_MaxCount)); }
		set { this.encrypted_MaxCount = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	public int iDifficulty
	{
		get { return int.Parse(Utility.AES.AESDecrypt128(this.encrypted_iDifficulty)); }
		set { this.encrypted_iDifficulty = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	public string EventID
	{
		get { return Utility.AES.AESDecrypt128(this.encrypted_eventID); }
		set { this.encrypted_eventID = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	DateTime StartServerTime;
	DateTime EndServerTime;
	DateTime EndLocalTime;

	string EndTime;
	FailedReason Reason = FailedReason.None;

	public FailedReason reason{ get { return Reason; } }

	public WebProtocol_EventDungeon()
	{
		// This seeds the encrypted fields so the int getters have text to parse before the first
		// reply arrives.
		this.iActiveState = -1;
		this.iClearCount = 0;
		this.iMaxCount = 0;
	}

	public override bool Request(WebProtocol.OnAckDelegate InOnSucceed = null, WebProtocol.OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
		list.Add(new WebProtocol.Parameter("packet_type", 180.ToString()));
		list.Add(new WebProtocol.Parameter("type", ((int)this.reqType).ToString()));
		// Only the two enum values start a post; any other reqType value sends nothing.
		switch (this.reqType)
		{
			case ReqType.LobbyInfo:
				base.StartCoroutine(base.httpPost(list, new WebProtocol.OnResultDelegate(this.AckLobbyInfo)));
				break;
			case ReqType.EventInfo:
				base.StartCoroutine(base.httpPost(list, new WebProtocol.OnResultDelegate(this.AckEventInfo)));
				break;
		}
		return true;
	}

	protected override int Ack(bool bError, string result)
	{
		// Reason is cleared first so that, after a transport error, Completed shows no popup left
		// over from an earlier reply.
		Reason = FailedReason.None;
		if (bError)
		{
			this.ErrorCode = WebProtocol.ErrorCode_CannotConnect;
			this.Failed(result);
			return WebProtocol.ErrorCode_CannotConnect;
		}

		this.ErrorCode = WebProtocol.GetResultToJsonData(result, out this.JsonData_Ack, true);
		switch (this.ErrorCode)
		{
			case 0x0:	Reason = FailedReason.None;						break;
			case 0x510:	Reason = FailedReason.InvalidEventInfo;			break;
			case 0x511:	Reason = FailedReason.InvalidEventPeriod;		break;
			// Unknown codes go to Failed and keep their raw value, so the ack handlers see a
			// non-zero code and stop.
			default:	Failed(this.ErrorCode.ToString());				return this.ErrorCode;
		}

		if (this.ErrorCode != 0x0)
		{
			// Known event failures become ErrorCode_HandledException. For example, 0x511 sets
			// InvalidEventPeriod; AckLobbyInfo then sees a non-zero code, calls Succeed and skips
			// parsing, and Completed shows the EventDungeonNotice05 box.
			this.ErrorCode = WebProtocol.ErrorCode_HandledException;
		}

		return this.ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch( Reason )
		{
		case FailedReason.InvalidEventInfo:

			break;
		case FailedReason.InvalidEventPeriod:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("EventDungeonNotice05"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}

	private void AckLobbyInfo( bool bError, string result )
	{
		Ack(bError, result);
		if (this.ErrorCode != 0x0)
		{
			this.Succeed(result);
			return;
		}

		this.EventID = this.JsonData_Ack["event_id"].Value;
		string startDate = this.JsonData_Ack["start_date"].Value;
		string endDate = this.JsonData_Ack["end_date"].Value;
		this.iActiveState = this.JsonData_Ack["state"].AsInt;

		// States 0, 1 and 2 map to off, on and pause; any other value, such as 3, gives
		// Event_None.
		switch (this.iActiveState)
		{
		case 0:
			Singleton<AccountInfo>.instance.eventState = AccountInfo.EEventDungeonState.Event_Off;
			break;
		case 1:
			Singleton<AccountInfo>.instance.eventState = AccountInfo.EEventDungeonState.Event_On;
			break;
		case 2:
			Singleton<AccountInfo>.instance.eventState = AccountInfo.EEventDungeonState.Event_Pause;
			break;
		default:
			Singleton<AccountInfo>.instance.eventState = AccountInfo.EEventDungeonState.Event_None;
			break;
		}

		// TryParse writes straight into AccountInfo; an unparsable date leaves DateTime.MinValue
		// there.
		DateTime.TryParse(startDate, out Singleton<AccountInfo>.instance.EventDungeonStartDate);
		DateTime.TryParse(endDate,   out Singleton<AccountInfo>.instance.EventDungeonEndDate);

		// Stamps when the lobby data was last fetched, using the account's server clock.
		Singleton<AccountInfo>.instance.RefreshEventDungeonCheckTime = Singleton<AccountInfo>.instance.serverTime;

		this.Succeed(result);
	}

	private void AckEventInfo( bool bError, string result )
	{
		Ack(bError, result);
		if (this.ErrorCode != 0x0)
		{
			this.Succeed(result);
			return;
		}

		// value is the clear count for the event; both counts go through the encrypting setters.
		this.iClearCount = this.JsonData_Ack["value"].AsInt;
		this.iMaxCount = this.JsonData_Ack["max_count"].AsInt;

		this.Succeed(result);
	}
}
