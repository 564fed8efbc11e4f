/*
 * Adds nothing to WebProtocol beyond an empty public constructor.
 */
using UnityEngine;
using SimpleJSON;
public class WebProtocol_PromotionInfo : WebProtocol
{
	public WebProtocol_PromotionInfo()
	{
	}
}
