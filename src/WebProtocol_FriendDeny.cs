/*
 * Sends a deny for one pending friend request. Request checks the base precondition and posts
 * FriendUID as friend_seq with packet type 237. Ack_FriendDeny passes the reply to Ack and calls
 * Succeed only when ErrorCode stays 0.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 친구 요청 거절
//---------------------------------------------------------------------//
public class WebProtocol_FriendDeny : WebProtocol
{
	public string FriendUID = string.Empty;

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("friend_seq", FriendUID));
		parameters.Add(new Parameter("packet_type", "237"));

		StartCoroutine(httpPost(parameters, Ack_FriendDeny));
		return true;
	}

	void Ack_FriendDeny(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		Succeed(result);
	}
}
