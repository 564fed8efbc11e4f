/*
 * Drives the treasure shop through one shared WebProtocol_TreasureShop object. Opening, buying and
 * refreshing each set a request type and send it. Every reply, success or error, comes back to
 * AckShopList, which redraws the slots from the protocol's item list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureStoreUIManager : MainUIParent
{
	public void OpenUI()
	{
		WebProtocol_TreasureShop protocol = (WebProtocol_TreasureShop)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TreasureShop));
		protocol.reqType = WebProtocol_TreasureShop.ReqType.ShopListInfo;
		// The same handler serves both callbacks, and it ignores non-zero error codes, so a failed
		// request leaves the slots as they were.
		protocol.Request(AckShopList, AckShopList);
	}

	void AckShopList(int iErrorCode)
	{
		if (iErrorCode != 0)
			return;
		WebProtocol_TreasureShop protocol = (WebProtocol_TreasureShop)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TreasureShop));
		for (int i = 0; i < protocol.listItems.Count; ++i)
		{
			ResTreasureStore store = protocol.listItems[i];
			// Slot names are 1-based with two digits: item 0 fills Slot01 and item 9 fills Slot10.
			Transform slot = transform.FindChild(string.Format("Anchor_Center/Slot{0:D2}", i + 1));
			ItemRes res = ResouceManager.instance.GetResItem(store.ItemIndex);
			slot.FindChild("LB_Name").GetComponent<UILabel>().text = res != null ? res.ItemName : string.Empty;
			// A positive discount price replaces the normal price, e.g. price 100 with discount 80
			// shows 80, and with discount 0 shows 100.
			slot.FindChild("LB_Price").GetComponent<UILabel>().text = (store.DiscountPrice > 0 ? store.DiscountPrice : store.Price).ToString();
			slot.FindChild("SP_SoldOut").gameObject.SetActive(!store.bIsSell);
			// Stores the list index on the slot so OnClickBuy can map the pressed button back to
			// its item.
			slot.GetComponent<UIButtonTabIndex>().TabIndex = i;
		}
	}

	public void OnClickBuy()
	{
		WebProtocol_TreasureShop protocol = (WebProtocol_TreasureShop)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TreasureShop));
		// UIButton.current is the button being clicked; its TabIndex was set by the most recent
		// AckShopList.
		ResTreasureStore store = protocol.listItems[UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex];
		// Sold-out items send no purchase request.
		if (!store.bIsSell)
			return;
		protocol.reqType = WebProtocol_TreasureShop.ReqType.ShopPurchase;
		protocol.SlotIndex = store.SlotIndex;
		protocol.ProductIndex = store.Index;
		protocol.Request(AckShopList, AckShopList);
	}

	public void OnClickRefresh()
	{
		WebProtocol_TreasureShop protocol = (WebProtocol_TreasureShop)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TreasureShop));
		protocol.reqType = WebProtocol_TreasureShop.ReqType.ShopRefresh;
		protocol.Request(AckShopList, AckShopList);
	}
}
