using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_CostumeBook : Singleton_PrefabUI<PopupUI_CostumeBook>
{
	private UILabel LbCount;

	public override void Init()
	{
		LbCount = transform.FindChild("Anchor_Center/Panel/LB_Count").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenPopupWindow(ResultDelegate result = null)
	{
		OpenWindow(result);
		LbCount.text = Localization.Get("CostumeBookDesc");
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
