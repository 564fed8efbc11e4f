/// <summary>
/// Data record for a mentee or applicant; strings default to empty rather than null, and
/// MaxMenteeCount holds five.
/// </summary>
public class MenteeInfo
{
	public enum MenteeType
	{
		Mentee,
		Applicant
	}

	public const int MaxMenteeCount = 5;

	public string UID = string.Empty;
	public string NickName = string.Empty;
	public MenteeType Type = MenteeType.Mentee;
	public int Level;
	public int HeroResIdx;
	public string LastLoginTime = string.Empty;
	public string LastHeartGiveTime = string.Empty;
}
