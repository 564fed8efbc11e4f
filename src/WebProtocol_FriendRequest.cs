/*
 * Sends a friend request to FriendUID with packet type 241. The reply changes no local state, so
 * when ErrorCode is zero the handler only calls Succeed.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 친구 요청 보내기: 상대의 대기 목록에 들어간다.
//---------------------------------------------------------------------//
public class WebProtocol_FriendRequest : WebProtocol
{
	/// <summary>
	/// Sent unchanged as friend_seq; if never set, it goes out as the empty string.
	/// </summary>
	public string FriendUID = string.Empty;

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("friend_seq", FriendUID));
		parameters.Add(new Parameter("packet_type", "241"));

		StartCoroutine(httpPost(parameters, Ack_FriendRequest));
		return true;
	}

	void Ack_FriendRequest(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		Succeed(result);
	}
}
