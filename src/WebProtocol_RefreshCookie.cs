/*
 * Completes without contacting the server: Request calls Succeed with "pass" as soon as the base
 * request is accepted.
 */
using UnityEngine;
using SimpleJSON;

public class WebProtocol_RefreshCookie : WebProtocol
{
	public WebProtocol_RefreshCookie()
		: base()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	public override bool Request(WebProtocol.OnAckDelegate InOnSucceed = null, WebProtocol.OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
        Succeed("pass");
        return true;
	}

	/// <summary>
	/// Calls Succeed only when Ack leaves ErrorCode at 0.
	/// </summary>
	void Ack_ReqState(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		Succeed(result);
	}
}
