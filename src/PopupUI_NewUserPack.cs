/*
 * New-user pack popup: Buy closes with true and the back key closes with false, so the caller
 * decides whether to buy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_NewUserPack : Singleton_PrefabUI<PopupUI_NewUserPack>
{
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

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		LbDesc.text = Localization.Get("NewUserPackDesc");
	}

	public void OnClickBuy()
	{
		CloseWindow(true);
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
