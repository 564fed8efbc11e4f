/// <summary>
/// Holds one guild's row in a ranking: rank, name, mark, point total, member counts, auto-join flag
/// and six trophy counts.
/// </summary>
public class GuildRankInfo
{
	public string uID = string.Empty;
	public int Rank;
	public string GuildName = string.Empty;
	public string GuildMark = string.Empty;
	public long TowerPoint;
	public int CurMemberCount;
	public int MaxMemberCount;
	public bool bAutoJoinFlag;
	public int Trophy1;
	public int Trophy2;
	public int Trophy3;
	public int Trophy4;
	public int Trophy5;
	public int Trophy6;
}
