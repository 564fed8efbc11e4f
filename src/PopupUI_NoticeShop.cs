/*
 * Popup that points to a shop tab. Its text is chosen by the tab, and it closes with true for "go
 * to shop" and false for close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_NoticeShop : Singleton_PrefabUI<PopupUI_NoticeShop>
{
	private NoticeShopTab Tab;
	private UILabel LbDesc;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/LB_Desc").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenPopup(NoticeShopTab InTab, ResultDelegate result = null)
	{
		OpenWindow(result);
		Tab = InTab;
		// The tab's enum name builds the key, so the text differs per tab.
		LbDesc.text = Localization.Get("NoticeShop" + Tab.ToString());
	}

	public void OnClickGoShop()
	{
		CloseWindow(true);
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
