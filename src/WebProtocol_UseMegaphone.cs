/*
 * Sends packet 85 with no other arguments and calls Succeed only when the reply carries error code
 * zero.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class WebProtocol_UseMegaphone : WebProtocol 
{
	public WebProtocol_UseMegaphone()
	{
	}
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( false == base.Request(InOnSucceed, InOnFailed) )
			return false;

		List<Parameter> param = new List<Parameter>();
		param.Add(new WebProtocol.Parameter("packet_type", "85"));
		StartCoroutine(base.httpPost(param, new OnResultDelegate(AckUseMegaphone)));
		return true;
	}
	
#region CallBack: Ack
	private void AckUseMegaphone(bool bError, string result)
	{
		// A non-zero code returns here without calling Succeed.
		base.Ack(bError, result);
		
		if (ErrorCode != 0)
		{
			return;
		}

		Succeed(result);
	}
#endregion

}
