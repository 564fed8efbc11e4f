/*
 * Removes one friend. Request posts FriendUID as friend_seq with packet type 240. When ErrorCode
 * is zero, the handler drops that UID from AccountInfo and copies the server's friend_delete_count
 * onto the account.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 친구 삭제: 하루에 지울 수 있는 수가 정해져 있다.
//---------------------------------------------------------------------//
public class WebProtocol_FriendRemove : WebProtocol
{
	public string FriendUID = string.Empty;

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("friend_seq", FriendUID));
		parameters.Add(new Parameter("packet_type", "240"));

		StartCoroutine(httpPost(parameters, Ack_FriendRemove));
		return true;
	}

	void Ack_FriendRemove(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		// The handler reads the FriendUID field again rather than the reply, so the field must
		// still hold the value that was sent.
		Singleton<AccountInfo>.instance.RemoveFriend(FriendUID);
		Singleton<AccountInfo>.instance.Account.FriendDeleteCount = JsonData_Ack["friend_delete_count"].AsInt;

		Succeed(result);
	}
}
