/*
 * An empty WebProtocol subclass; all behavior comes from the base.
 */
using UnityEngine;

public class WebProtocol_GetDeck : WebProtocol
{
    public WebProtocol_GetDeck()
    {
    }
}
