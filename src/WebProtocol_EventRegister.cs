/*
 * Registers the player's nickname for an event using the code in EventNick. Ack maps the server's
 * known refusal codes to a FailedReason and a handled error code. AckEventRegister then clears
 * EventNick and reports through Succeed, and Completed shows the localized message for that
 * reason.
 */
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
//이벤트 등록
//---------------------------------------------------------------------//
public class WebProtocol_EventRegister : WebProtocol
{
	public enum FailedReason
	{
		None = 0,
		RegisteredID = 0x1,
		FailedEventID = 0x2,
		EndEvent = 0x3,
	}

	public FailedReason Reason;
	/// <summary>
	/// Set this before each Request; it is cleared whenever a reply is handled.
	/// </summary>
	public string EventNick;

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch( Reason )
		{
		case FailedReason.RegisteredID:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrprEventRegisteredID"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.FailedEventID:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorEventFailed"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.EndEvent:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorEventEnd"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}

	protected override int Ack(bool bError, string result)
	{
		// Reason is reset before parsing so that a transport error leaves no popup from a previous
		// reply.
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
			// Two server codes share one outcome, and both show the already-registered message.
			case 0x2EC:
			case 0x2ED: Reason = FailedReason.RegisteredID;				break;
			case 0x2E9:	Reason = FailedReason.FailedEventID;			break;
			case 0x2E2:	Reason = FailedReason.EndEvent;					break;
			default:	Failed(this.ErrorCode.ToString());				return this.ErrorCode;
		}

		if (this.ErrorCode != 0x0)
		{
			// For example, 0x2E2 sets EndEvent and then becomes ErrorCode_HandledException, so
			// Completed shows ErrorEventEnd.
			this.ErrorCode = WebProtocol.ErrorCode_HandledException;
		}

		return this.ErrorCode;
	}

	public override bool Request(WebProtocol.OnAckDelegate InOnSucceed = null, WebProtocol.OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		
		List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
		list.Add(new WebProtocol.Parameter("packet_type", 129.ToString()));
		list.Add(new WebProtocol.Parameter("nickname", Singleton<AccountInfo>.instance.Account.NickName));
		list.Add(new WebProtocol.Parameter("event_id", EventNick));
		base.StartCoroutine(base.httpPost(list, new WebProtocol.OnResultDelegate(this.AckEventRegister)));
		return true;
	}

	private void AckEventRegister( bool bError, string result )
	{
		// There is no early return: success and handled failures both reach Succeed, so callers
		// tell them apart by ErrorCode or Reason.
		Ack(bError, result);

		EventNick = string.Empty;

		this.Succeed(result);
	}
}
