/*
 * Loads another guild's details into the caller-supplied gInfo with packet type 244, then chains a
 * WebProtocol_GuildMemberInfo request for its members. The second delegate given to Request is not
 * used as a failure callback: base.Request receives null for failure, and the delegate is kept in
 * tmpSucceed. tmpSucceed is called once the member request ends, whether it succeeds or fails. The
 * first delegate fires as soon as gInfo is filled, before the member data arrives.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
// 다른 길드 정보 보기 (GuildMyInfo 와 같은 흐름)
// 길드 정보를 gInfo 에 채우면 첫째 델리게이트, 이어 멤버 정보(GuildMemberInfo)까지 받으면 둘째 델리게이트를 부른다.
//---------------------------------------------------------------------//
public class WebProtocol_GuildGetInfo : WebProtocol
{
	public GuildInfo gInfo;

	OnAckDelegate tmpSucceed;
	List<string> UserSeqList = new List<string>();

	public WebProtocol_GuildGetInfo() : base()
	{
		fWaitingIndicatorDelayTime = 0.0f;
	}

	protected override void Reset()
	{
		// UserSeqList is cleared before base.Reset, so member UIDs from an earlier call are not
		// carried into the next member request.
		UserSeqList.Clear();

		base.Reset();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, null))
			return false;

		tmpSucceed = InOnFailed;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("guild_seq", gInfo.UID));
		parameters.Add(new Parameter("packet_type", "244"));

		StartCoroutine(httpPost(parameters, Ack_GuildGetInfo));
		return true;
	}

	void Ack_GuildGetInfo(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != ErrorNone)
			return;

		JSONNode guildData = JsonData_Ack["guild_info"];
		// An empty guild_info array counts as invalid data. ErrorCode is set and Failed is called
		// here, because Ack left the code at ErrorNone.
		if (guildData.Count == 0)
		{
			ErrorCode = ErrorCode_InvalidData;
			Failed(result);
			return;
		}

		JSONNode data = guildData[0];
		gInfo.userList.Clear();
		gInfo.UID = data["guild_seq"].Value;
		gInfo.Name = data["guildname"].Value;
		gInfo.MarkIcon = data["guildmark"].Value;
		gInfo.HeartCount = data["guildheart"].AsInt;
		gInfo.Notice = data["guildmessage"].Value;
		gInfo.trophy1 = data["trophy1"].AsInt;
		gInfo.trophy2 = data["trophy2"].AsInt;
		gInfo.trophy3 = data["trophy3"].AsInt;
		gInfo.trophy4 = data["trophy4"].AsInt;
		gInfo.trophy5 = data["trophy5"].AsInt;
		gInfo.trophy6 = data["trophy6"].AsInt;
		gInfo.Grade = data["guildgrade"].AsInt;
		gInfo.Ranking = data["guildranking"].AsInt;
		gInfo.GuildMaxUserCount = data["max_member"].AsInt;
		gInfo.AutoJoinFlag = data["is_auto"].AsInt == 1;
		gInfo.LandNumber = (byte)data["no_territory"].AsInt;
		gInfo.BoardNotice = data["board_message"].Value;

		JSONNode members = JsonData_Ack["enter_guild"];
		for (int i = 0; i < members.Count; ++i)
			UserSeqList.Add(members[i]["user_seq"].Value);

		Succeed(result);

		WebProtocol_GuildMemberInfo getProtocol = (WebProtocol_GuildMemberInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildMemberInfo));
		getProtocol.RefGInfo = gInfo;
		getProtocol.MemberSeqs = UserSeqList;
		// One handler serves both success and failure. If the member request cannot start, it is
		// called directly with ErrorCode_HandledException, so tmpSucceed still receives a result.
		if (!getProtocol.Request(AckGuildMember, AckGuildMember))
			AckGuildMember(ErrorCode_HandledException);
	}

	void AckGuildMember(int iErrorCode)
	{
		UserSeqList.Clear();

		if (tmpSucceed != null)
			tmpSucceed(iErrorCode);
	}
}
