/*
 * An empty popup type that only exists as a Singleton_PrefabUI instance.
 */
using UnityEngine;

public class PopupUI_GiftFriendList : Singleton_PrefabUI<PopupUI_GiftFriendList> 
{
}
