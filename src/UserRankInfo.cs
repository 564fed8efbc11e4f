// 값 형식: 순위 검색은 default(UserRankInfo) 로 비우고, 목록의 복사본을 고쳐 되돌려 넣는다 (RankList[i] = kInfo)
public struct UserRankInfo
{
	public UserRankInfo()
	{
	}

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
