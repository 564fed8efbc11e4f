using UnityEngine;
using Network;
using SimpleJSON;
public class WebProtocol_NoticeGetInfo : WebProtocol
{
	public WebProtocol_NoticeGetInfo()
	{
	}
}
