/*
 * Posts a request with packet type 135 and, on reply, runs the shared Ack and then calls Succeed
 * with whatever code came back, reading no fields from the response.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ArenaGetPoint : WebProtocol
{
	public WebProtocol_ArenaGetPoint()
	{
	}
	
	protected override void Reset()
	{
		base.Reset();
	}
		
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		List<Parameter> ParamDataList = new List<Parameter>();
		
		ParamDataList.Add(new Parameter("packet_type", "135"));

		StartCoroutine(httpPost(ParamDataList, AckGetPoint));

		return true;
	}

	private void AckGetPoint(bool bError, string result)
	{
		Ack(bError, result);
		
		Succeed(result);
	}
}
