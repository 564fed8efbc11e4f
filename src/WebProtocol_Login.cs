using SimpleJSON;
using Nettention.Proud;
using Utility;
using ClientCommon;

public class WebProtocol_Login : WebProtocol
{
	public WebProtocol_Login()
    {
    }
}
