/*
 * Declares a WebProtocol subclass whose only member is an empty constructor.
 */
using SimpleJSON;

public class WebProtocol_LoadStoryModeExp : WebProtocol
{

    public WebProtocol_LoadStoryModeExp()
    {
    }
}
