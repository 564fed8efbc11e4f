/*
 * Adds nothing to WebProtocol beyond an empty public constructor.
 */
using UnityEngine;
using SimpleJSON;
public class WebProtocol_NoticeGetInfo : WebProtocol
{
	public WebProtocol_NoticeGetInfo()
	{
	}
}
