/// <summary>
/// Adds nothing to WebProtocol beyond an empty constructor.
/// </summary>
public class WebProtocol_RefreshKakaoFriends : WebProtocol
{
	public WebProtocol_RefreshKakaoFriends()
		: base()
	{
	}
}
