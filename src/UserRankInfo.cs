public class UserRankInfo
{
	public string UID = string.Empty;
	public string NickName = string.Empty;
	public int Level;
	public int LevelSub;
	public int Point;
	public int Rank;
	public int RankPer;
	public int ResIndex;
	public byte ArenaGrade;
	public string GuildName = string.Empty;
	public string GuildMark = string.Empty;
	public int GuildLandIndex;
	public bool bIsGuild;
	public int SCModeBufferIndex;
	public string SCModePlayTime = string.Empty;
}
