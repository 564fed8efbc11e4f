/// <summary>
/// Holds two guilds side by side, with fields ending in 1 for the first guild and fields ending in
/// 2 for the second.
/// </summary>
public class GuildVSInfo
{
	public string GuildUID1 = string.Empty;
	public string GuildName1 = string.Empty;
	public string GuildMark1 = string.Empty;
	public int GuildPoint1;
	public int GuildRank1;
	public int GuildRankPer1;
	public string GuildUID2 = string.Empty;
	public string GuildName2 = string.Empty;
	public string GuildMark2 = string.Empty;
	public int GuildPoint2;
	public int GuildRank2;
	public int GuildRankPer2;
}
