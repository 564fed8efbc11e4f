/*
 * Daily check-in popup that shows the day count and picks either the reward or the plain
 * description text. It plays a light effect only when this opening is a new check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_Daily : Singleton_PrefabUI<PopupUI_Daily>
{
	private UILabel LbDay;
	private UILabel LbDesc;

	public override void Init()
	{
		LbDay = transform.FindChild("Anchor_Center/Panel/LB_Day").GetComponent<UILabel>();
		LbDesc = transform.FindChild("Anchor_Center/Panel/LB_Desc").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenWindow(int DayCount, bool bNewCheck)
	{
		base.OpenWindow(null);
		// DayCount fills the localized "DailyCheckDay" template.
		LbDay.text = string.Format(Localization.Get("DailyCheckDay"), DayCount);
		LbDesc.text = Localization.Get(bNewCheck ? "DailyCheckReward" : "DailyCheckDesc");
		if (bNewCheck)
			Singleton<UIEffectManager>.instance.PlayLight();
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
