/*
 * Declares a WebProtocol subclass whose only member is an empty constructor.
 */
using SimpleJSON;
using Utility;

public class WebProtocol_Login : WebProtocol
{
	public WebProtocol_Login()
    {
    }
}
