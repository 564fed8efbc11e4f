/*
 * Reward popup for dominion mode that shows one localized description and closes with a true
 * result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_ModeDominionReward : Singleton_PrefabUI<PopupUI_ModeDominionReward>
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
		LbDesc.text = Localization.Get("DominionRewardDesc");
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
