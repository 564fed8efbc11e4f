/*
 * Posts a guild chat message as packet 105 and, on success, replaces the account's Gold with the
 * server's "gold" value before calling Succeed.
 */
using UnityEngine;
using System.Collections.Generic;


// 길드 채팅 메시지 보내기
/*
REQUEST :

	packet_type : 105
	message : string				// message

RESPONSE : JSON
	
	gold : 소모한 길드코인
*/
public class WebProtocol_GuildMessageSend : WebProtocol
{
	/// <summary>
	/// Sent as-is in the "message" parameter; set it before Request.
	/// </summary>
	public string Message;

	public WebProtocol_GuildMessageSend() : base()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )
		{
			return false;
		}

		#region 보내는 인자
		List< Parameter > args = new List< Parameter > ();
		args.Add( new Parameter( "packet_type", "105" ) );
		args.Add( new Parameter( "message", Message ) );
		#endregion

		StartCoroutine( httpPost( args, AckSendMessage ) );

		return true;
	}

	void AckSendMessage ( bool bError, string result )
	{
		Ack( bError, result );

		// 상위클래스에서 실패 핸들링하므로, 실패엔 리턴.
		if ( ErrorCode != ErrorNone ) {
			return;
		}


		// Stored as the raw string from the answer, replacing the local value rather than
		// subtracting from it.
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;

		Succeed( result );
	}
}
