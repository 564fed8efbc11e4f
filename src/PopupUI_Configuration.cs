using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_Configuration : Singleton_PrefabUI<PopupUI_Configuration>
{
	private UILabel LbBGM;
	private UILabel LbEffect;

	public override void Init()
	{
		LbBGM = transform.FindChild("Anchor_Center/Panel/BT_BGM/Label").GetComponent<UILabel>();
		LbEffect = transform.FindChild("Anchor_Center/Panel/BT_Effect/Label").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		UpdateLabels();
	}

	private void UpdateLabels()
	{
		LbBGM.text = Localization.Get(PlayerPrefs.GetInt("OptionBGM", 1) == 1 ? "On" : "Off");
		LbEffect.text = Localization.Get(PlayerPrefs.GetInt("OptionEffect", 1) == 1 ? "On" : "Off");
	}

	public void OnClickBGM()
	{
		PlayerPrefs.SetInt("OptionBGM", 1 - PlayerPrefs.GetInt("OptionBGM", 1));
		UpdateLabels();
	}

	public void OnClickEffect()
	{
		PlayerPrefs.SetInt("OptionEffect", 1 - PlayerPrefs.GetInt("OptionEffect", 1));
		UpdateLabels();
	}

	public void OnClose()
	{
		PlayerPrefs.Save();
		CloseWindow(true);
	}
}
