/*
 * Applies to join guildUID with packet type 246. It also sends the guild's auto-join flag as 1 or
 * 0 and its member limit, both as set by the caller. When the reply's joined is 1, the player is
 * already a member, so the account takes the guild ID and the Normal grade.
 */
using System;
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 길드 가입 신청: 자동 가입 길드면 바로 가입된다.
//---------------------------------------------------------------------//
public class WebProtocol_GuildJoinSend : WebProtocol
{
	public string guildUID = string.Empty;
	public int GuildMaxCount;
	public bool GuildAutoJoinFlag;

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("guild_seq", guildUID));
		parameters.Add(new Parameter("is_auto", GuildAutoJoinFlag ? "1" : "0"));
		parameters.Add(new Parameter("max_member", GuildMaxCount.ToString()));
		parameters.Add(new Parameter("packet_type", "246"));

		StartCoroutine(httpPost(parameters, Ack_GuildJoinSend));
		return true;
	}

	void Ack_GuildJoinSend(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		if (JsonData_Ack["joined"].AsInt == 1)
		{
			Singleton<AccountInfo>.instance.Account.Guild_ID = guildUID;
			Singleton<AccountInfo>.instance.Account.Guild_MyGrade = GuildUserInfo.EGrade.Normal;
			// DateTime.MinValue is the earliest possible time, so the cached guild info is marked
			// as refreshed longer ago than any real refresh.
			Singleton<AccountInfo>.instance.RefreshGuildInfoTime = DateTime.MinValue;
		}

		Succeed(result);
	}
}
