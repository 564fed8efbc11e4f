/*
 * Adds only an empty constructor; all behaviour comes from WebProtocol.
 */
using UnityEngine;
using SimpleJSON;

public class WebProtocol_AntiqueBuyInit : WebProtocol
{
	public WebProtocol_AntiqueBuyInit() 
	{
	}
}
