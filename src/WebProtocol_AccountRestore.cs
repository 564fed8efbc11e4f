/*
 * Sends packet type 97 with no other parameters and reads the reply with the base Ack. The success
 * callback runs only when Ack leaves ErrorCode at 0.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class WebProtocol_AccountRestore : WebProtocol 
{
	public WebProtocol_AccountRestore() 
	{
	}
	
	protected override void Reset()
	{
		base.Reset();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed (bError, result);
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{	
		if( base.Request (InOnSucceed, InOnFailed) == false )
			return false;
			
		var sendValues = new List <Parameter> ();

		sendValues.Add (new Parameter ("packet_type", "97"));	
		StartCoroutine (httpPost (sendValues, Ack_ReqLogin));
		
		return true;
	}
		
	void Ack_ReqLogin(bool bError, string result)
	{		
		Ack(bError, result);
		
		// Any nonzero code ends here without calling Succeed.
		if( ErrorCode != 0 )
			return;
		
		Succeed( result );
	}



}
