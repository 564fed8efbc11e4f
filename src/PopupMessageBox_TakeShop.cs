/*
 * Shows what was received: callers fill hInfos and items, then OpenMessageBox lays heroes and then
 * items into numbered SlotNN cells, hides the rest, and clears both lists so the next call starts
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupMessageBox_TakeShop : Singleton_PrefabUI<PopupMessageBox_TakeShop>
{
	public List<HeroInfo> hInfos = new List<HeroInfo>();
	public List<ItemRes> items = new List<ItemRes>();

	private Transform Grid;
	private UILabel LbDesc;

	public override void Init()
	{
		Grid = transform.FindChild("Anchor_Center/Panel/Grid");
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenMessageBox(ResultDelegate result, UITextListChat.EMsgSystem EventLoc, bool bJewel)
	{
		OpenWindow(result);
		int slot = 0;
		foreach (HeroInfo hInfo in hInfos)
		{
			// Slots are numbered from Slot01 in one sequence that runs on from the heroes into the
			// items.
			Transform hTr = Grid.FindChild(string.Format("Slot{0:D2}", ++slot));
			hTr.gameObject.SetActive(true);
			hTr.GetComponent<FormationButton>().SetHeroInfo(hInfo);
			// With a non-None EventLoc, each hero and each item also posts a system chat message
			// carrying its ResID or its item ID.
			if (EventLoc != UITextListChat.EMsgSystem.None)
				Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(EventLoc, hInfo.ResID.ToString());
		}
		foreach (ItemRes item in items)
		{
			Transform tr = Grid.FindChild(string.Format("Slot{0:D2}", ++slot));
			tr.gameObject.SetActive(true);
			tr.FindChild("SP_ItemIcon").GetComponent<UISprite>().spriteName = item.ItemIconName;
			tr.FindChild("LB_ItemName").GetComponent<UILabel>().text = item.ItemName;
			if (EventLoc != UITextListChat.EMsgSystem.None)
				Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(EventLoc, item.sItemID);
		}
		// 2 heroes and 1 item fill Slot01 to Slot03; with 5 children, Slot04 and Slot05 are hidden
		// and the description gets 3.
		for (int unused = slot + 1, count = Grid.childCount; unused <= count; ++unused)
		{
			Transform spare = Grid.FindChild(string.Format("Slot{0:D2}", unused));
			if (spare != null)
				spare.gameObject.SetActive(false);
		}
		LbDesc.text = string.Format(Localization.Get(bJewel ? "TakeShopJewel" : "TakeShop"), slot);
		hInfos.Clear();
		items.Clear();
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
