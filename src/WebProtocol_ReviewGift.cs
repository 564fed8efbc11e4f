/*
 * Claims a review gift with packet type 108. Ack records TakedGift for code 788, and Completed
 * then shows the HasReviewGift message.
 */
using System.Collections.Generic;

public class WebProtocol_ReviewGift : WebProtocol
{
	public enum FailedReason
	{
		None,
		TakedGift
	}

	private FailedReason Reason;

	public WebProtocol_ReviewGift()
	{
	}

	protected override void Reset()
	{
		base.Reset();
		Reason = FailedReason.None;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<Parameter> list = new List<Parameter>();
		list.Add(new Parameter("packet_type", 108.ToString()));
		StartCoroutine(httpPost(list, Ack_ReviewGift));
		return true;
	}

	private void Ack_ReviewGift(bool bError, string result)
	{
		Ack(bError, result);
		Succeed(result);
	}

	/// <summary>
	/// Code 788 sets TakedGift and is returned without calling Failed, so Ack_ReviewGift still
	/// reaches Succeed. Other nonzero codes call Failed.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode;
		}
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
			case 0:
				break;
			case 788:
				Reason = FailedReason.TakedGift;
				break;
			default:
				Failed(ErrorCode.ToString());
				return ErrorCode;
		}
		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		if (Reason == FailedReason.TakedGift)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HasReviewGift"));
		}
	}
}
