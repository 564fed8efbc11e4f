public class GuildUserInfo
{
	// 서버의 membergrade: 0 길드장, 1 부길드장, 2 길드원 (낮을수록 높은 계급)
	public enum EGrade
	{
		Master,
		Elder,
		Normal
	}

	public FriendInfo fInfo = new FriendInfo();
	public EGrade GuildGrade = EGrade.Normal;
	public int GiveHeartCount;
	public int GtdPoint;
	public int GuildRaidJoinCount;
	public string LastConnectTime = string.Empty;
}
