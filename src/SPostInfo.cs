/// <summary>
/// Plain data holder for one post and its writer; string fields start empty rather than null.
/// </summary>
public class SPostInfo
{
	public int PostID;
	public string UserSeq = string.Empty;
	public string UserName = string.Empty;
	public int UserLevel;
	public int UserGrade;
	public int HeroIndex;
	public string PostMessage = string.Empty;
	public int LikeCount;
	public bool IsBest;
}
