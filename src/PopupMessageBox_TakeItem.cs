/*
 * Shows obtained rewards one at a time: items in the public list first, then extra entries added
 * by AddETC as name, count and icon triples. Each close removes the entry being shown and shows
 * the next, and the last close reports true.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupMessageBox_TakeItem : Singleton_PrefabUI<PopupMessageBox_TakeItem>
{
	public List<ItemRes> items = new List<ItemRes>();

	private List<string[]> ETCs = new List<string[]>();
	private UISprite SpIcon;
	private UILabel LbName;
	private UILabel LbCount;

	public override void Init()
	{
		SpIcon = transform.FindChild("Anchor_Center/Panel/SP_ItemIcon").GetComponent<UISprite>();
		LbName = transform.FindChild("Anchor_Center/Panel/LB_ItemName").GetComponent<UILabel>();
		LbCount = transform.FindChild("Anchor_Center/Panel/LB_ItemCount").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void AddETC(string Name, string Count, string IconName)
	{
		ETCs.Add(new string[] { Name, Count, IconName });
	}

	public bool ExistData()
	{
		return items.Count > 0 || ETCs.Count > 0;
	}

	public void OpenMessageBox(ResultDelegate result, UITextListChat.EMsgSystem EventLoc = UITextListChat.EMsgSystem.None, bool bJewel = false, bool bPlayEffect = true)
	{
		// With neither list holding data, the popup stays shut and the callback is not called.
		if (!ExistData())
			return;
		OpenWindow(result);
		if (EventLoc != UITextListChat.EMsgSystem.None)
		{
			// Chat messages go out only for items, not for AddETC entries.
			foreach (ItemRes item in items)
				Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(EventLoc, item.sItemID);
		}
		if (bPlayEffect)
			Singleton<UIEffectManager>.instance.PlayLight();
		ShowItem();
	}

	private void ShowItem()
	{
		if (items.Count > 0)
		{
			SpIcon.spriteName = items[0].ItemIconName;
			LbName.text = items[0].ItemName;
			// Amounts below 1 display as x1, e.g. 0 shows "x1" and 3 shows "x3".
			LbCount.text = string.Format("x{0}", Mathf.Max(1, items[0].Amount));
		}
		else
		{
			LbName.text = ETCs[0][0];
			LbCount.text = string.Format("x{0}", ETCs[0][1]);
			SpIcon.spriteName = ETCs[0][2];
		}
	}

	public void OnClose()
	{
		// Removal follows ShowItem's order, so the entry removed is the one on screen.
		if (items.Count > 0)
			items.RemoveAt(0);
		else
			ETCs.RemoveAt(0);
		if (ExistData())
			ShowItem();
		else
			CloseWindow(true);
	}
}
