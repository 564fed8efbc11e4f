/// <summary>
/// Opponent entry for battle lists. CompareTo compares the other entry's Point against this one's,
/// so sorting puts the highest Point first.
/// </summary>
public struct UserBattleInfo : System.IComparable<UserBattleInfo>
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

	//// 상대 목록은 점수가 높은 순서
	public int CompareTo(UserBattleInfo other)
	{
		return other.Point.CompareTo(Point);
	}
}
