/*
 * Claims a growth-plan reward. Request posts the index held in TakeValue, and on a zero error code
 * the reply's crystal value replaces the account gem count.
 */
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
//성장의 계획 이벤트
//---------------------------------------------------------------------//
public class WebProtocol_EventGrowPlan : WebProtocol
{
	public int TakeValue;

	public WebProtocol_EventGrowPlan()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		// TakeValue is zeroed after every exchange, so callers must set it again before each
		// Request.
		this.TakeValue = 0;
	}

	public override bool Request(WebProtocol.OnAckDelegate InOnSucceed = null, WebProtocol.OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
		list.Add(new WebProtocol.Parameter("packet_type", 5006.ToString()));
		list.Add(new WebProtocol.Parameter("recv", this.TakeValue.ToString()));
		base.StartCoroutine(base.httpPost(list, new WebProtocol.OnResultDelegate(this.AckGrowPlan)));
		return true;
	}

	private void AckGrowPlan(bool bError, string result)
	{
		base.Ack(bError, result);
		if (this.ErrorCode != 0)
		{
			this.Succeed(result);
			return;
		}
		
		// Gem takes the crystal field's text exactly as the server sent it.
		Singleton<AccountInfo>.instance.Account.Gem = this.JsonData_Ack["crystal"].Value;
		this.Succeed(result);
	}
}
