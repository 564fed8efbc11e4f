/*
 * Asks the server for its current time with packet type 160. When Ack reports ErrorCode_None, the
 * callback passes the reply's time field to AccountInfo.SetServerTime before calling Succeed.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 서버의 시간을 동기화 한다.
/// </summary>
public class WebProtocol_SyncServerTime : WebProtocol
{
    public WebProtocol_SyncServerTime() : base()
    {
    }
    
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
		list.Add(new WebProtocol.Parameter("packet_type", "160"));
		
		StartCoroutine( httpPost( list, this.Ack_SyncServerTime ) );
		return true;
	}

	void Ack_SyncServerTime( bool bError, string result )
	{
		Ack( bError, result );
		if( ErrorCode != ErrorCode_None )
		{
			Succeed( result );
			return;
		}
		
		// The field is passed as the raw string, so any parsing happens inside SetServerTime.
		Singleton<AccountInfo>.instance.SetServerTime( JsonData_Ack["time"].Value );
		Succeed( result );
	}
}
