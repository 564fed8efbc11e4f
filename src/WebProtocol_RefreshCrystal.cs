/*
 * Asks the server for the current crystal count with packet type 199 and stores the reply's
 * crystal value, as a string, in the account's Gem.
 */
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_RefreshCrystal : WebProtocol
{
	public WebProtocol_RefreshCrystal()
		: base()
	{
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<Parameter> list = new List<Parameter>();
		list.Add(new Parameter("packet_type", 199.ToString()));
		StartCoroutine(httpPost(list, AckRefreshCrystal));
		return true;
	}

	private void AckRefreshCrystal(bool bError, string result)
	{
		// On a nonzero Ack result, neither Gem nor Succeed is touched.
		if (Ack(bError, result) == 0)
		{
			Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
			Succeed(result);
		}
	}
}
