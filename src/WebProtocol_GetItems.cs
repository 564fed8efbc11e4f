/*
 * Declares a WebProtocol subclass with nothing beyond an empty constructor.
 */
using UnityEngine;

public class WebProtocol_GetItems : WebProtocol
{
    public WebProtocol_GetItems()
    {
    }
}
