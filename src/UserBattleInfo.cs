public struct UserBattleInfo
{
	public enum EState
	{
		None,
		Ready,
		Win,
		Lose,
		Unknown
	}

	public string UID;
	public string NickName;
	public string URL;
	public int Level;
	public int Point;
	public int Rank;
	public int RankPer;
	public byte ArenaGrade;
	public byte allyTeamScore;
	public byte enemyTeamScore;
	public EState State;
}
