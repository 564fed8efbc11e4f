public class GuildUserInfo
{
	public enum EGrade
	{
		Normal,
		Elder,
		Master
	}

	public FriendInfo fInfo = new FriendInfo();
	public EGrade GuildGrade = EGrade.Normal;
	public int GiveHeartCount;
	public int GtdPoint;
	public int GuildRaidJoinCount;
	public string LastConnectTime = string.Empty;
}
