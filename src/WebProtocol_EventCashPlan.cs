/*
 * Sends the cash-event packet. When the error code is zero, it copies the server's recv_index into
 * the CashEventRecv field of the WebProtocol_EventLoad instance held by WebClientController, so
 * later readers of that object see the updated claim index.
 */
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
//캐쉬 이벤트
//---------------------------------------------------------------------//
public class WebProtocol_EventCashPlan : WebProtocol
{
	public int TakeValue;

	public WebProtocol_EventCashPlan()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		// TakeValue is zeroed after every exchange; the request itself posts only the packet type.
		this.TakeValue = 0;
	}

	public override bool Request(WebProtocol.OnAckDelegate InOnSucceed = null, WebProtocol.OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
		list.Add(new WebProtocol.Parameter("packet_type", 165.ToString()));
		base.StartCoroutine(base.httpPost(list, new WebProtocol.OnResultDelegate(this.AckCashPlan)));
		return true;
	}

	private void AckCashPlan(bool bError, string result)
	{
		base.Ack(bError, result);
		if (this.ErrorCode != 0)
		{
			this.Succeed(result);
			return;
		}
		
		// This uses the shared protocol object rather than a new one, so the change lands where
		// the event data was loaded.
		WebProtocol_EventLoad load = (WebProtocol_EventLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventLoad));
		load.CashEventRecv = this.JsonData_Ack["recv_index"].AsInt;


		this.Succeed(result);
	}
}
