/*
 * Declares a WebProtocol subclass that adds only an empty constructor.
 */
using SimpleJSON;
using UnityEngine;

public class WebProtocol_GetAccountInfo : WebProtocol
{
    public WebProtocol_GetAccountInfo()
    {
    }
}
