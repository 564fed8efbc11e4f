/*
 * Searches guilds by name and territory number with packet type 36, turns each search_guild entry
 * into an SFindGuildInfo, and sorts the results by rank. findGuilds is emptied by Reset and again
 * before each reply is parsed, so it holds only the latest search. On a nonzero ErrorCode the
 * callback returns without calling Succeed and leaves the list unchanged.
 */
using System;
using System.Collections.Generic;

///
/// 길드 검색
public class WebProtocol_GuildFind : WebProtocol
{
	/// <summary>
	/// A value type holding one search hit. Entries are copied into and out of findGuilds.
	/// </summary>
	public struct     SFindGuildInfo
	{
        public string   UID;
        public string   Name;
        public string   IconName;
        public long     GtdPoint;
        public int      UserCount;
        public int      MaxUserCount;
        public bool     IsAutoJoinFlag;
        public int      Rank;
	}

    string              GuildName;

    /// <summary>
    /// The territory number is held as the string that is sent as no_territory. The GuildLandIndex
    /// setter writes it from an int.
    /// </summary>
    string              strGuildLandIndex;
    List<SFindGuildInfo> FindGuilds = new List<SFindGuildInfo>();

    // 길드 이름 설정
    public string guildName
    {
        get { return GuildName; }
        set { GuildName = value; }
    }

    /// <summary>
    /// The getter reads 0 when nothing has been stored. Otherwise it parses the stored text, which
    /// the setter always writes from an int.
    /// </summary>
    public int GuildLandIndex
    {
        get
        {
            if (!string.IsNullOrEmpty(strGuildLandIndex))
                return Int32.Parse(strGuildLandIndex);
            return 0;
        }
        set
        {
            // The shared Utility.Game.stringBuilder is emptied before and after use, so leftover
            // text neither enters this value nor remains for other callers. For example, 3 is
            // stored as "3".
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("{0}", value);
            strGuildLandIndex = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
    }

    public List<SFindGuildInfo> findGuilds
    {
        get { return FindGuilds; }
    }

    protected override void Reset()
    {
        base.Reset();

        findGuilds.Clear();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (base.Request(InOnSucceed, InOnFailed) == false)
            return false;

        List<Parameter> param = new List<Parameter>();
        param.Add(new Parameter("guild_name", guildName));
        param.Add(new Parameter("packet_type", "36"));               /// 프로토콜별로 바뀜.
        // no_territory is sent as whatever GuildLandIndex last stored.
        param.Add(new Parameter("no_territory", strGuildLandIndex));               /// 영토 번호

        StartCoroutine(httpPost(param, Ack_FindGuild));
        return true;
    }

    void Ack_FindGuild(bool bError, string result)
    {
        Ack(bError, result);
        if (ErrorCode != 0)
            return;

        // The list is cleared again here so that results from an earlier reply on this object are
        // not mixed in.
        findGuilds.Clear();
        var aNode = JsonData_Ack["search_guild"];
        for (int i = 0; i < aNode.Count; ++i)
        {
            var fNode = aNode[i];

            SFindGuildInfo pGuildInfo;
            pGuildInfo = new SFindGuildInfo();

            // The guild ID key differs by build: guild_seq in world builds and uid elsewhere.
            if (Launch.LaunchConfig.IsWorldVersion() == true)
                pGuildInfo.UID = fNode["guild_seq"].Value;
            else
                pGuildInfo.UID = fNode["uid"].Value;

            pGuildInfo.Name = fNode["guildname"].Value;
            pGuildInfo.IconName = fNode["guildmark"].Value;
            pGuildInfo.GtdPoint = (long)fNode["gtdpoint"].AsDouble;
            pGuildInfo.UserCount = fNode["count"].AsInt;
            pGuildInfo.MaxUserCount = fNode["max_member"].AsInt;
            // Auto-join is true only when is_auto is exactly 1.
            pGuildInfo.IsAutoJoinFlag = (fNode["is_auto"].AsInt == 1) ? true : false;
            pGuildInfo.Rank = fNode["rank"].AsInt;

            findGuilds.Add(pGuildInfo);
        }

        // Sorting happens after every entry is added, so the order in the reply does not matter.
        findGuilds.Sort(GuildRankSortDelegate);

        Succeed(result);
    }

    /// <summary>
    /// Positive ranks sort ascending, rank 0 goes last, and equal ranks are ordered by name. For
    /// example, ranks 3, 0, 1 become 1, 3, 0: lhs 3 against rhs 0 returns -1, keeping 3 before 0,
    /// and lhs 0 against rhs 1 returns 1, putting 0 after 1.
    /// </summary>
    private int GuildRankSortDelegate(SFindGuildInfo lhs, SFindGuildInfo rhs)
    {
        if (lhs.Rank > rhs.Rank)
        {
            if (rhs.Rank == 0)
                return -1;
            
            return 1;
        }
        else if (lhs.Rank < rhs.Rank)
        {
            if (lhs.Rank == 0)
                return 1;

            return -1;
        }

        // Reached only when the ranks are equal. string.Compare orders names in the current
        // culture.
        return string.Compare(lhs.Name, rhs.Name);
    }
}
