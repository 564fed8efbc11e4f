/*
 * Fetches ranking pages from the server and turns them into RankList entries or into delegate
 * calls, one per row. Request reads the configured rank type, scope, range or page, land index and
 * search name, builds the post parameters and picks one Ack_ handler by rank type. Each handler
 * first runs the shared Ack override, which parses the reply, clears the search name and records a
 * Reason for certain error codes. Completed then shows the message for that Reason. Properties and
 * any needed delegate must be set before Request, because the handlers read them when the reply
 * arrives.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class WebProtocol_RankingSearch : WebProtocol
{
	public delegate void SetGuildRankelegate(string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag, string InName, string InIconName, int InRank, long InPoint);

	public delegate void SetGuildRankMedalDelegate(string InUID, string InName, string InIconName, int InRank, int trophy1, int trophy2, int trophy3, int trophy4, int trophy5, int trophy6);

	public delegate void SetGUildLandDelegate(int InLandIndex, int InRank, int InDefPoint);

	public delegate void SetGUildVSInDelegate(string InUID1, string InGuildName1, string InGuildMark1, int InPoint1, int InRank1, int InRankPer1, string InUID2, string InGuildName2, string InGuildMark2, int InPoint2, int InRank2, int InRankPer2);

	/// <summary>
	/// Sent as its ordinal in rank_type, so member order is part of the request format; inserting
	/// or reordering members changes what the server receives.
	/// </summary>
	public enum ERankSearchType
	{
		HeroBattle,
		TowerDefence,
		GuildTowerGuildRank,
		GuildTowerMedalRank,
		GuildTowerMemberRank,
		ArenaRank,
		GuildArenaLeagueRank,
		ArenaPreRank,
		ArenaTotalRank,
		GuildTowerPersonalPreRank,
		GuildTowerPersonalTotalRank,
		GuildVSRank,
		SCModeRank,
		TowerDefPreRank,
		TowerDefTotalRank
	}

	/// <summary>
	/// Sent by ordinal as b_is_friend: AllUser is 0 and OnlyFriendUser is 1. OnlyFriendUser also
	/// makes Ack_ArenaRank take grades from local account data.
	/// </summary>
	public enum ESearchScope
	{
		AllUser,
		OnlyFriendUser
	}

	/// <summary>
	/// Set by Ack from specific server error codes and read by Completed to choose a message box;
	/// None shows nothing.
	/// </summary>
	private enum FailedReason
	{
		None,
		HeroBattleCalcTime,
		TowerCalcTime,
		GuildRankCalcTime
	}

	private const int DEFINE_RANK_MAX_RANGE = 1000;

	private FailedReason Reason;

	/// <summary>
	/// Guild-type replies are not stored in RankList; each row is handed to one of these delegates,
	/// which the caller assigns before Request.
	/// </summary>
	public SetGuildRankMedalDelegate GuildMedalDele;

	public SetGuildRankelegate GuildRankDele;

	public SetGUildLandDelegate GuildLandDele;

	public SetGUildVSInDelegate GuildVSInfoDele;

	private ERankSearchType RankType;

	public int CampType;

	private int RangeMin;

	private int RangeMax;

	private int PageNum;

	private ESearchScope SearchScope;

	/// <summary>
	/// Kept as text because it is posted unchanged as no_territory; LandIndex converts it to and
	/// from int.
	/// </summary>
	private string strLandIndex;

	/// <summary>
	/// Lasts for one request only: Ack empties it on every reply, so it must be set again before
	/// each search.
	/// </summary>
	private string strSearchName;

	public UserRankInfo myRankInfo;

	public List<UserRankInfo> RankList = new List<UserRankInfo>();

	public ERankSearchType rankType
	{
		get
		{
			return RankType;
		}
		set
		{
			RankType = value;
		}
	}

	public int rangeMin
	{
		get
		{
			return RangeMin;
		}
		set
		{
			RangeMin = value;
		}
	}

	public int rangeMax
	{
		get
		{
			return RangeMax;
		}
		set
		{
			RangeMax = value;
		}
	}

	public int pageNum
	{
		get
		{
			return PageNum;
		}
		set
		{
			PageNum = value;
		}
	}

	public ESearchScope searchScope
	{
		get
		{
			return SearchScope;
		}
		set
		{
			SearchScope = value;
		}
	}

	/// <summary>
	/// Returns 0 when the stored text is unset or not a number. The handlers also overwrite it from
	/// a single-row reply.
	/// </summary>
	public int LandIndex
	{
		get
		{
			int result = 0;
			if (int.TryParse(strLandIndex, out result))
			{
				return result;
			}
			return 0;
		}
		set
		{
			strLandIndex = value.ToString();
		}
	}

	public string SearchName
	{
		get
		{
			return strSearchName;
		}
		set
		{
			strSearchName = value;
		}
	}

	/// <summary>
	/// Set only from prev_domination_map_index; when a reply lacks that key the previous value
	/// stays.
	/// </summary>
	public int MapIndex { get; private set; }

	/// <summary>
	/// Row count of the last parsed rank_list, set by every handler except Ack_SearchRank.
	/// </summary>
	public int RecvCount { get; private set; }

	public WebProtocol_RankingSearch()
	{
		// Zeroes the inherited waiting-indicator delay time for this protocol.
		fWaitingIndicatorDelayTime = 0f;
	}

	protected override void Reset()
	{
		// Clearing Reason stops an earlier mapped code from showing its message again after a
		// later reply whose code Ack does not map.
		Reason = FailedReason.None;
		RecvCount = 0;
		base.Reset();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// The sum reduces to RangeMax, so any upper bound above 1000 is rejected before sending.
		// For example, RangeMin 900 and RangeMax 1001 give 1001, and Request returns false.
		if (1000 < RangeMin + (RangeMax - RangeMin))
		{
			return false;
		}
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<Parameter> list = new List<Parameter>();
		list.Add(new Parameter("rank_type", ((int)RankType).ToString()));
		list.Add(new Parameter("b_is_friend", ((int)SearchScope).ToString()));
		list.Add(new Parameter("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID));
		list.Add(new Parameter("packet_type", 54.ToString()));
		// The first switch chooses how the slice is addressed: page-based types send page_num, and
		// the others send min and max.
		switch (RankType)
		{
			case ERankSearchType.TowerDefPreRank:
			case ERankSearchType.TowerDefTotalRank:
			case ERankSearchType.ArenaPreRank:
			case ERankSearchType.ArenaTotalRank:
			case ERankSearchType.GuildTowerPersonalPreRank:
			case ERankSearchType.GuildTowerPersonalTotalRank:
			case ERankSearchType.GuildVSRank:
				// A name search always asks for page 0 instead of the stored page.
				if (!string.IsNullOrEmpty(strSearchName))
				{
					list.Add(new Parameter("page_num", 0.ToString()));
				}
				else
				{
					list.Add(new Parameter("page_num", PageNum.ToString()));
				}
				break;
			case ERankSearchType.GuildTowerGuildRank:
			case ERankSearchType.GuildTowerMedalRank:
			case ERankSearchType.GuildArenaLeagueRank:
				RankList.Clear();
				if (!string.IsNullOrEmpty(strSearchName))
				{
					// A name search sends 0 for both bounds instead of the stored range.
					list.Add(new Parameter("min", 0.ToString()));
					list.Add(new Parameter("max", 0.ToString()));
				}
				else
				{
					list.Add(new Parameter("min", RangeMin.ToString()));
					list.Add(new Parameter("max", RangeMax.ToString()));
				}
				break;
			// Covers HeroBattle, TowerDefence, GuildTowerMemberRank, ArenaRank and SCModeRank.
			// These always send the stored range, and none of them posts a search_string.
			default:
				RankList.Clear();
				list.Add(new Parameter("min", RangeMin.ToString()));
				list.Add(new Parameter("max", RangeMax.ToString()));
				break;
		}
		// The second switch adds type-specific parameters and picks the handler that parses the
		// reply; several types share Ack_ArenaRank.
		switch (RankType)
		{
			case ERankSearchType.GuildTowerGuildRank:
				list.Add(new Parameter("no_territory", strLandIndex));
				list.Add(new Parameter("search_string", strSearchName));
				StartCoroutine(httpPost(list, Ack_GuildRank));
				break;
			case ERankSearchType.GuildTowerMedalRank:
				list.Add(new Parameter("search_string", strSearchName));
				StartCoroutine(httpPost(list, Ack_GuildTowerMedalRank));
				break;
			case ERankSearchType.ArenaRank:
				StartCoroutine(httpPost(list, Ack_ArenaRank));
				break;
			case ERankSearchType.TowerDefPreRank:
			case ERankSearchType.TowerDefTotalRank:
			case ERankSearchType.ArenaPreRank:
			case ERankSearchType.ArenaTotalRank:
				list.Add(new Parameter("search_string", strSearchName));
				StartCoroutine(httpPost(list, Ack_ArenaRank));
				break;
			case ERankSearchType.GuildTowerPersonalPreRank:
				list.Add(new Parameter("no_territory", strLandIndex));
				list.Add(new Parameter("search_string", strSearchName));
				StartCoroutine(httpPost(list, Ack_ArenaRank));
				break;
			case ERankSearchType.GuildTowerPersonalTotalRank:
				list.Add(new Parameter("search_string", strSearchName));
				StartCoroutine(httpPost(list, Ack_ArenaRank));
				break;
			case ERankSearchType.GuildArenaLeagueRank:
				list.Add(new Parameter("search_string", strSearchName));
				StartCoroutine(httpPost(list, Ack_ArenaLeagueRank));
				break;
			case ERankSearchType.GuildVSRank:
				list.Add(new Parameter("search_string", strSearchName));
				StartCoroutine(httpPost(list, Ack_GuildVSRank));
				break;
			case ERankSearchType.SCModeRank:
				// Only SCModeRank sends camp_type, taken from the public CampType field.
				list.Add(new Parameter("camp_type", CampType.ToString()));
				StartCoroutine(httpPost(list, Ack_SCModeRank));
				break;
			// HeroBattle, TowerDefence and GuildTowerMemberRank are parsed by Ack_SearchRank.
			default:
				StartCoroutine(httpPost(list, Ack_SearchRank));
				break;
		}
		return true;
	}

	/// <summary>
	/// Appends one UserRankInfo per rank_list row; the list was cleared in Request, not here. On
	/// any nonzero ErrorCode no rows are read, but Succeed is still called.
	/// </summary>
	private void Ack_SearchRank(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}
		JSONNode jSONNode = JsonData_Ack["rank_list"];
		for (int i = 0; i < jSONNode.Count; i++)
		{
			JSONNode jSONNode2 = jSONNode[i];
			UserRankInfo userRankInfo = new UserRankInfo();
			userRankInfo.UID = jSONNode2["user_seq"].Value;
			// point is read as a float and truncated toward zero, so 1234.9 becomes 1234.
			userRankInfo.Point = (int)jSONNode2["point"].AsFloat;
			userRankInfo.Rank = jSONNode2["rank"].AsInt;
			userRankInfo.NickName = jSONNode2["nickname"].Value;
			userRankInfo.Level = jSONNode2["level"].AsInt;
			userRankInfo.ResIndex = jSONNode2["hero_index"].AsInt;
			RankList.Add(userRankInfo);
		}
		Succeed(result);
	}

	/// <summary>
	/// Comparison for List.Sort that puts higher Point first and orders equal points by nickname.
	/// Entries with the same UID compare as equal.
	/// </summary>
	private int FriendRankSortDelegate(UserRankInfo u1, UserRankInfo u2)
	{
		if (u1.UID == u2.UID)
		{
			return 0;
		}
		if (u1.Point > u2.Point)
		{
			return -1;
		}
		if (u1.Point < u2.Point)
		{
			return 1;
		}
		return string.Compare(u1.NickName, u2.NickName);
	}

	/// <summary>
	/// Passes each row's six trophy counts to GuildMedalDele. Without a delegate the reply is not
	/// parsed and Succeed is called directly.
	/// </summary>
	private void Ack_GuildTowerMedalRank(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0 || GuildMedalDele == null)
		{
			Succeed(result);
			return;
		}
		JSONNode jSONNode = JsonData_Ack["rank_list"];
		RecvCount = jSONNode.Count;
		for (int i = 0; i < jSONNode.Count; i++)
		{
			JSONNode jSONNode2 = jSONNode[i];
			GuildMedalDele(jSONNode2["guild_seq"].Value, jSONNode2["guildname"].Value, jSONNode2["guildmark"].Value, jSONNode2["rank"].AsInt, jSONNode2["trophy1"].AsInt, jSONNode2["trophy2"].AsInt, jSONNode2["trophy3"].AsInt, jSONNode2["trophy4"].AsInt, jSONNode2["trophy5"].AsInt, jSONNode2["trophy6"].AsInt);
		}
		Succeed(result);
	}

	private void Ack_GuildRank(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0 || GuildRankDele == null)
		{
			Succeed(result);
			return;
		}
		JSONNode jSONNode = JsonData_Ack["rank_list"];
		RecvCount = jSONNode.Count;
		// A reply with exactly one row updates LandIndex from that row's no_territory when the key
		// is present.
		if (RecvCount == 1)
		{
			JSONNode jSONNode2 = jSONNode[0];
			if (jSONNode2["no_territory"] != null)
			{
				LandIndex = jSONNode2["no_territory"].AsInt;
			}
		}
		for (int i = 0; i < jSONNode.Count; i++)
		{
			JSONNode jSONNode3 = jSONNode[i];
			// is_auto equal to 1 becomes true; point is read as a double and truncated to long.
			GuildRankDele(jSONNode3["uid"].Value, jSONNode3["member_count"].AsInt, jSONNode3["max_member"].AsInt, jSONNode3["is_auto"].AsInt == 1, jSONNode3["guildname"].Value, jSONNode3["guildmark"].Value, jSONNode3["rank"].AsInt, (long)jSONNode3["point"].AsDouble);
		}
		if (JsonData_Ack["prev_domination_map_index"] != null)
		{
			MapIndex = JsonData_Ack["prev_domination_map_index"].AsInt;
		}
		Succeed(result);
	}

	/// <summary>
	/// Rebuilds RankList for the arena, tower-defence and personal guild-tower types. The list is
	/// cleared here because Request does not clear it for the page-based types.
	/// </summary>
	private void Ack_ArenaRank(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}
		JSONNode jSONNode = JsonData_Ack["rank_list"];
		RankList.Clear();
		RecvCount = jSONNode.Count;
		if (RecvCount == 1)
		{
			JSONNode jSONNode2 = jSONNode[0];
			if (jSONNode2["no_territory"] != null)
			{
				LandIndex = jSONNode2["no_territory"].AsInt;
			}
		}
		for (int i = 0; i < jSONNode.Count; i++)
		{
			JSONNode jSONNode3 = jSONNode[i];
			UserRankInfo userRankInfo = new UserRankInfo();
			userRankInfo.UID = jSONNode3["user_seq"].Value;
			userRankInfo.Point = (int)jSONNode3["point"].AsFloat;
			userRankInfo.Rank = jSONNode3["rank"].AsInt;
			userRankInfo.NickName = jSONNode3["nickname"].Value;
			userRankInfo.Level = jSONNode3["level"].AsInt;
			// For friend rankings the grade comes from local data: the player's own grade, or the
			// matching friend's. A UID with no friend entry keeps the default grade.
			if (SearchScope == ESearchScope.OnlyFriendUser)
			{
				if (userRankInfo.UID == Singleton<AccountInfo>.instance.Account.UID)
				{
					userRankInfo.ArenaGrade = Singleton<AccountInfo>.instance.Account.ArenaRankGrade;
				}
				else
				{
					FriendInfo friendInfo = Singleton<AccountInfo>.instance.FindFriend(userRankInfo.UID);
					if (friendInfo != null)
					{
						userRankInfo.ArenaGrade = friendInfo.ArenaRank;
					}
				}
			}
			else
			{
				// For all-user rankings the server's grade is narrowed to a byte.
				userRankInfo.ArenaGrade = (byte)jSONNode3["grade"].AsInt;
			}
			userRankInfo.ResIndex = jSONNode3["hero_index"].AsInt;
			// Guild name and mark are optional in a row; a missing key leaves the field unset.
			if (jSONNode3["guildname"] != null)
			{
				userRankInfo.GuildName = jSONNode3["guildname"].Value;
			}
			if (jSONNode3["guildmark"] != null)
			{
				userRankInfo.GuildMark = jSONNode3["guildmark"].Value;
			}
			RankList.Add(userRankInfo);
		}
		if (JsonData_Ack["prev_domination_map_index"] != null)
		{
			MapIndex = JsonData_Ack["prev_domination_map_index"].AsInt;
		}
		Succeed(result);
	}

	private void Ack_SCModeRank(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}
		JSONNode jSONNode = JsonData_Ack["rank_list"];
		if (RankType == ERankSearchType.SCModeRank)
		{
			// An empty page keeps the current RankList and steps PageNum back by one, never below
			// 1: page 3 becomes 2, and page 1 stays 1.
			if (jSONNode.Count == 0)
			{
				PageNum = Mathf.Max(1, PageNum - 1);
			}
			else
			{
				RankList.Clear();
			}
		}
		else
		{
			RankList.Clear();
		}
		RecvCount = jSONNode.Count;
		for (int i = 0; i < jSONNode.Count; i++)
		{
			JSONNode jSONNode2 = jSONNode[i];
			UserRankInfo userRankInfo = new UserRankInfo();
			userRankInfo.UID = jSONNode2["user_seq"].Value;
			userRankInfo.NickName = jSONNode2["nickname"].Value;
			userRankInfo.Level = jSONNode2["level"].AsInt;
			userRankInfo.Rank = jSONNode2["ranking"].AsInt;
			userRankInfo.LevelSub = jSONNode2["camp_level"].AsInt;
			userRankInfo.SCModeBufferIndex = jSONNode2["buff_index"].AsInt;
			userRankInfo.SCModePlayTime = jSONNode2["play_time"].Value;
			userRankInfo.ResIndex = jSONNode2["hero_index"].AsInt;
			RankList.Add(userRankInfo);
		}
		// myRankInfo is reset on every reply so values from an earlier page never remain.
		myRankInfo = default(UserRankInfo);
		JSONNode jSONNode3 = JsonData_Ack["my_rank"];
		// When my_rank has no fields, UID and play time become empty strings and Rank becomes 0,
		// which callers can test for.
		if (jSONNode3.Count > 0)
		{
			myRankInfo.UID = jSONNode3["user_seq"].Value;
			myRankInfo.NickName = jSONNode3["nickname"].Value;
			myRankInfo.Level = jSONNode3["level"].AsInt;
			myRankInfo.Rank = jSONNode3["ranking"].AsInt;
			myRankInfo.LevelSub = jSONNode3["camp_level"].AsInt;
			myRankInfo.SCModeBufferIndex = jSONNode3["buff_index"].AsInt;
			myRankInfo.SCModePlayTime = jSONNode3["play_time"].Value;
			// The hero resource index comes from the local account, not from the reply.
			myRankInfo.ResIndex = Singleton<AccountInfo>.instance.Account.SharedHeroResIndex;
		}
		else
		{
			myRankInfo.UID = string.Empty;
			myRankInfo.SCModePlayTime = string.Empty;
			myRankInfo.Rank = 0;
		}
		Succeed(result);
	}

	/// <summary>
	/// Feeds league rows to GuildRankDele, using chams_rank and chams_point in place of rank and
	/// point.
	/// </summary>
	private void Ack_ArenaLeagueRank(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}
		JSONNode jSONNode = JsonData_Ack["rank_list"];
		RecvCount = jSONNode.Count;
		for (int i = 0; i < jSONNode.Count; i++)
		{
			JSONNode jSONNode2 = jSONNode[i];
			GuildRankDele(jSONNode2["uid"].Value, jSONNode2["member_count"].AsInt, jSONNode2["max_member"].AsInt, jSONNode2["is_auto"].AsInt == 1, jSONNode2["guildname"].Value, jSONNode2["guildmark"].Value, jSONNode2["chams_rank"].AsInt, (long)jSONNode2["chams_point"].AsDouble);
		}
		Succeed(result);
	}

	/// <summary>
	/// Each rank_list row describes two guilds, which go to a single GuildVSInfoDele call as the _1
	/// and _2 fields.
	/// </summary>
	private void Ack_GuildVSRank(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}
		JSONNode jSONNode = JsonData_Ack["rank_list"];
		RecvCount = jSONNode.Count;
		for (int i = 0; i < jSONNode.Count; i++)
		{
			JSONNode jSONNode2 = jSONNode[i];
			GuildVSInfoDele(jSONNode2["guild_seq_1"].Value, jSONNode2["guild_name_1"].Value, jSONNode2["guild_mark_1"].Value, jSONNode2["guild_point_1"].AsInt, jSONNode2["guild_rank_1"].AsInt, jSONNode2["guild_per_1"].AsInt, jSONNode2["guild_seq_2"].Value, jSONNode2["guild_name_2"].Value, jSONNode2["guild_mark_2"].Value, jSONNode2["guild_point_2"].AsInt, jSONNode2["guild_rank_2"].AsInt, jSONNode2["guild_per_2"].AsInt);
		}
		Succeed(result);
	}

	/// <summary>
	/// Shared by every handler: it clears the search name, parses the reply into JsonData_Ack and
	/// maps three server codes to a Reason. Mapped codes become ErrorCode_HandledException, so
	/// handlers skip parsing and Completed shows the message. Other nonzero codes call Failed and
	/// return unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		strSearchName = string.Empty;
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode;
		}
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
			case 0:
				Reason = FailedReason.None;
				break;
			case 893:
				Reason = FailedReason.GuildRankCalcTime;
				break;
			case 1091:
				Reason = FailedReason.TowerCalcTime;
				break;
			case 1087:
				Reason = FailedReason.HeroBattleCalcTime;
				break;
			default:
				Failed(ErrorCode.ToString());
				return ErrorCode;
		}
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		return ErrorCode;
	}

	/// <summary>
	/// Runs the base completion first, then shows the message chosen by Reason.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		switch (Reason)
		{
			case FailedReason.GuildRankCalcTime:
				Utility.Game.MessageBoxDominionModeAccountTime(null);
				break;
			case FailedReason.HeroBattleCalcTime:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeHeroMode"));
				break;
			case FailedReason.TowerCalcTime:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeTowerDefence"));
				break;
		}
	}
}
