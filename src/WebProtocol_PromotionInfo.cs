using UnityEngine;
using Network;
using SimpleJSON;
public class WebProtocol_PromotionInfo : WebProtocol
{
	public WebProtocol_PromotionInfo()
	{
	}
}
