/*
 * Declares a WebProtocol subclass whose only member is an empty constructor.
 */
using UnityEngine;
using SimpleJSON;

public class WebProtocol_LoadKakaoFriends : WebProtocol
{

	public WebProtocol_LoadKakaoFriends()
    {
    }

} // WebProtocol_LoadKakaoFriends
