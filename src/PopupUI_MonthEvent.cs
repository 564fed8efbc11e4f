/*
 * Monthly event popup whose text is chosen by the month of the given date. bIsOpened tracks
 * whether it is open, and "don't show" writes a PlayerPrefs key before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_MonthEvent : Singleton_PrefabUI<PopupUI_MonthEvent>
{
	public bool bIsOpened;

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

	public void OpenEventWindow(DateTime Now, ResultDelegate result = null)
	{
		OpenWindow(result);
		bIsOpened = true;
		// The month is padded to two digits, so March looks up "MonthEvent03".
		LbDesc.text = Localization.Get(string.Format("MonthEvent{0:D2}", Now.Month));
	}

	public void OnClickDontShow()
	{
		PlayerPrefs.SetInt("Notice11", 1);
		OnClose();
	}

	public void OnClose()
	{
		bIsOpened = false;
		CloseWindow(true);
	}
}
