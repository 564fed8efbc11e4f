/*
 * General message box with a grid of hero slots. MessageBox sets the texts, shows confirm and
 * cancel per box type, fills the first slots with the given heroes and hides the rest. Confirm
 * plays the stored sounds and an optional light effect, then closes with true; cancel closes with
 * false.
 */
using UnityEngine;

public class PopupMessageBox_WithHero : Singleton_PrefabUI<PopupMessageBox_WithHero>
{
	public HeroInfo selectedHeroInfo;

	private UILabel LbTitle;
	private UILabel LbDesc;
	private GameObject BtCancel;
	private GameObject BtConfirm;
	private UILabel LbConfirm;
	private UILabel LbCancel;
	private Transform HeroGrid;
	private int EffectID;
	private string ConfirmSound;
	private string ResultSound;

	public override void Init()
	{
		LbTitle = transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		BtCancel = transform.FindChild("Anchor_Center/Panel/Button_Cancel").gameObject;
		BtConfirm = transform.FindChild("Anchor_Center/Panel/Button_Confirm").gameObject;
		LbCancel = BtCancel.transform.FindChild("LbCancel").GetComponent<UILabel>();
		LbConfirm = BtConfirm.transform.FindChild("LbConfirm").GetComponent<UILabel>();
		HeroGrid = transform.FindChild("Anchor_Center/Panel/HeroGrid");
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		// The back key cancels when a cancel button is shown and confirms otherwise, so
		// confirm-only boxes still close by back key.
		if (BtCancel.activeSelf)
			OnClick_Cancel();
		else
			OnClick_Confirm();
	}

	public void MessageBox(MessageBoxType InType, string strDesc, ResultDelegate result, HeroInfo[] Heroes, int iTargetIndex, bool bShowLevelUp, string strTitle = null, string strConfirm = null, string strCancel = null, TextAlignment ta = TextAlignment.Center, int InEffectID = 0, string InConfirmSound = "Sound_Ui_lobby_button_click", string InResultSound = null)
	{
		OpenWindow(result);
		EffectID = InEffectID;
		ConfirmSound = InConfirmSound;
		ResultSound = InResultSound;
		LbDesc.text = strDesc;
		// Null title and button texts fall back to localized defaults.
		LbTitle.text = strTitle ?? Localization.Get("NoticeWinTitle");
		LbConfirm.text = strConfirm ?? Localization.Get("Confirm");
		LbCancel.text = strCancel ?? Localization.Get("Cancel");
		// MBT_Confirm hides cancel, MBT_Cancel hides confirm, and MBT_Both shows both.
		BtCancel.SetActive(InType != MessageBoxType.MBT_Confirm);
		BtConfirm.SetActive(InType != MessageBoxType.MBT_Cancel);
		for (int i = 0; i < HeroGrid.childCount; ++i)
			HeroGrid.GetChild(i).gameObject.SetActive(Heroes != null && i < Heroes.Length);
		for (int i = 0; Heroes != null && i < Heroes.Length; ++i)
			HeroGrid.FindChild(string.Format("Hero{0:D2}", i + 1)).GetComponent<FormationButton>().SetHeroInfo(Heroes[i]);
	}

	public void OnClick_Confirm()
	{
		Singleton<SoundManager>.instance.Active(null, ConfirmSound);
		if (!string.IsNullOrEmpty(ResultSound))
			Singleton<SoundManager>.instance.Active(null, ResultSound);
		// Any nonzero effect ID plays the same light effect.
		if (EffectID != 0)
			Singleton<UIEffectManager>.instance.PlayLight();
		CloseWindow(true);
	}

	public void OnClick_Cancel()
	{
		CloseWindow(false);
	}
}
