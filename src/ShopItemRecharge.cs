/*
 * Gives ShopItem a no-argument Init that passes null to its Init overload.
 */
using UnityEngine;

public class ShopItemRecharge : ShopItem
{
	public void Init()
	{
		Init(null);
	}
}
