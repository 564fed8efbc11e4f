/*
 * Empty WebProtocol subclass whose behavior lies entirely in the base class.
 */
using UnityEngine;

public class WebProtocol_GetHeroes : WebProtocol
{
    public WebProtocol_GetHeroes()
    {
    }
}
