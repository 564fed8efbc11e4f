/*
 * Requests recommended guilds for one land index and auto-join setting, then reports them to
 * GuildInfoDele in sorted order. Reply rows are collected into SRecGuildInfo values, sorted by
 * GuildRankSortDelegate and passed on one at a time. The account's refresh time is stamped only
 * when a delegate is set and the reply carries no error.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_RecommendedGuildList : WebProtocol
{
	public struct SRecGuildInfo
	{
		public string UID;

		public string Name;

		public string IconName;

		public long GtdPoint;

		public int UserCount;

		public int MaxUserCount;

		public bool IsAutoJoinFlag;

		public int Rank;
	}

	public delegate void SetGuildDelegate(string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag, string InName, string InIconName, int InRank, long InPoint);

	private const int MAX_DEFINE_GUILD_COUNT = 15;

	public SetGuildDelegate GuildInfoDele;

	public bool isAutoJoinFlag;

	private string strGuildLandIndex;

	/// <summary>
	/// Stored as text because it is posted as no_territory. The setter formats through the shared
	/// Utility.Game.stringBuilder and empties it before and after use. An unset value reads as 0.
	/// </summary>
	public int GuildLandIndex
	{
		get
		{
			if (!string.IsNullOrEmpty(strGuildLandIndex))
			{
				return int.Parse(strGuildLandIndex);
			}
			return 0;
		}
		set
		{
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("{0}", value);
			strGuildLandIndex = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}
	}

	protected override void Reset()
	{
		base.Reset();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<Parameter> list = new List<Parameter>();
		list.Add(new Parameter("packet_type", 155.ToString()));
		// is_auto is sent as 1 or 0.
		if (isAutoJoinFlag)
		{
			list.Add(new Parameter("is_auto", 1.ToString()));
		}
		else
		{
			list.Add(new Parameter("is_auto", 0.ToString()));
		}
		list.Add(new Parameter("no_territory", strGuildLandIndex));
		StartCoroutine(httpPost(list, Ack_GuildList));
		return true;
	}

	private void Ack_GuildList(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0 || GuildInfoDele == null)
		{
			Succeed(result);
			return;
		}
		Singleton<AccountInfo>.instance.RefreshRecGuildListTime = DateTime.Now;
		List<SRecGuildInfo> list = new List<SRecGuildInfo>();
		JSONNode jSONNode = JsonData_Ack["search_guild_list"];
		for (int i = 0; i < jSONNode.Count; i++)
		{
			JSONNode jSONNode2 = jSONNode[i];
			SRecGuildInfo item = default(SRecGuildInfo);
			// The guild id key differs by build: guild_seq in the world version and uid otherwise.
			if (Launch.LaunchConfig.IsWorldVersion())
			{
				item.UID = jSONNode2["guild_seq"].Value;
			}
			else
			{
				item.UID = jSONNode2["uid"].Value;
			}
			item.IconName = jSONNode2["guildmark"].Value;
			item.IsAutoJoinFlag = jSONNode2["is_auto"].AsInt == 1;
			item.MaxUserCount = jSONNode2["max_member"].AsInt;
			item.GtdPoint = (long)jSONNode2["point"].AsDouble;
			item.Name = jSONNode2["guildname"].Value;
			item.UserCount = jSONNode2["member_count"].AsInt;
			item.Rank = jSONNode2["rank"].AsInt;
			list.Add(item);
		}
		list.Sort(GuildRankSortDelegate);
		for (int j = 0; j < list.Count; j++)
		{
			GuildInfoDele(list[j].UID, list[j].UserCount, list[j].MaxUserCount, list[j].IsAutoJoinFlag, list[j].Name, list[j].IconName, list[j].Rank, list[j].GtdPoint);
		}
		Succeed(result);
	}

	/// <summary>
	/// Sorts by Rank ascending but puts Rank 0 last, then by name. For example, ranks 3, 0 and 1
	/// sort as 1, 3, 0.
	/// </summary>
	private int GuildRankSortDelegate(SRecGuildInfo lhs, SRecGuildInfo rhs)
	{
		if (lhs.Rank > rhs.Rank)
		{
			if (rhs.Rank == 0)
			{
				return -1;
			}
			return 1;
		}
		if (lhs.Rank < rhs.Rank)
		{
			if (lhs.Rank == 0)
			{
				return 1;
			}
			return -1;
		}
		return string.Compare(lhs.Name, rhs.Name);
	}
}
