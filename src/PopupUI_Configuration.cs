/*
 * Settings popup that toggles background music and sound effects, each stored as a 0/1 PlayerPrefs
 * int, and shows their On/Off state. It also opens the language, coupon and account-withdrawal
 * flows. OpenWindow and both toggles call UpdateLabels, so the labels follow the stored flags.
 * Withdrawal goes through a two-button confirm box, then a server request, and only a zero error
 * code reloads scene 0. Closing saves PlayerPrefs before hiding the window.
 */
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
		// The default of 1 means a key that was never written reads as On.
		LbBGM.text = Localization.Get(PlayerPrefs.GetInt("OptionBGM", 1) == 1 ? "On" : "Off");
		LbEffect.text = Localization.Get(PlayerPrefs.GetInt("OptionEffect", 1) == 1 ? "On" : "Off");
	}

	public void OnClickBGM()
	{
		// Subtracting from 1 flips 1 to 0 and 0 to 1; an unset key reads as 1 and is stored as 0.
		PlayerPrefs.SetInt("OptionBGM", 1 - PlayerPrefs.GetInt("OptionBGM", 1));
		// Music is stopped only when it is switched off; switching it back on does not restart
		// anything here.
		if (PlayerPrefs.GetInt("OptionBGM", 1) == 0)
			Singleton<MusicManager>.instance.StopAllMusic();
		UpdateLabels();
	}

	public void OnClickEffect()
	{
		PlayerPrefs.SetInt("OptionEffect", 1 - PlayerPrefs.GetInt("OptionEffect", 1));
		UpdateLabels();
	}

	public void OnClickLanguage()
	{
		PopupUI_LanguageSet.instance.OpenWindow(null);
	}

	public void OnClickCoupon()
	{
		Singleton_PrefabUI<PopupMessageBox_Coupon>.instance.OpenWindow();
	}

	public void OnClickReview()
	{
		Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_ReviewGift));
	}

	// 탈퇴: 확인 후 요청, 성공하면 타이틀로 (다음 로그인에서 복구를 묻는다)
	public void OnClickWithdrawal()
	{
		// The box calls OnConfirmWithdrawal with the user's choice, and only a true choice sends
		// the request.
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AccountWithdrawal"), OnConfirmWithdrawal);
	}

	private void OnConfirmWithdrawal(bool bResult)
	{
		if (bResult)
			Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_AccountWithdrawal), AckWithdrawal);
	}

	private void AckWithdrawal(int iErrorCode)
	{
		if (iErrorCode == 0)
			Application.LoadLevel(0);
	}

	public void OnClose()
	{
		// Toggles only change PlayerPrefs in memory, so this writes them to disk once, when the
		// popup closes.
		PlayerPrefs.Save();
		CloseWindow(true);
	}
}
