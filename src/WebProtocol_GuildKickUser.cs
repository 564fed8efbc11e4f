/*
 * Asks the server to expel targetUserUID from the player's own guild, taken from the account's
 * Guild_ID, with packet type 247. The guild's member list is not edited here, so when ErrorCode is
 * zero the handler only calls Succeed.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 길드원 추방 (길드장, 장로)
//---------------------------------------------------------------------//
public class WebProtocol_GuildKickUser : WebProtocol
{
	public string targetUserUID = string.Empty;

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID));
		parameters.Add(new Parameter("target_user_seq", targetUserUID));
		parameters.Add(new Parameter("packet_type", "247"));

		StartCoroutine(httpPost(parameters, Ack_GuildKickUser));
		return true;
	}

	void Ack_GuildKickUser(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		Succeed(result);
	}
}
