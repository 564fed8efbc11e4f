/// <summary>
/// Adds nothing to WebProtocol beyond an empty constructor.
/// </summary>
public class WebProtocol_SaveOption : WebProtocol
{
	public WebProtocol_SaveOption()
	{
	}
}
