/*
 * Account level-up popup: opening plays a light effect, shows the current level and, if level data
 * exists, that level's key and heart maximums; closing reports true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_AccountLevelUP : Singleton_PrefabUI<PopupUI_AccountLevelUP>
{
	private UILabel LbLevel;
	private UILabel LbDesc;

	public override void Init()
	{
		LbLevel = transform.FindChild("Anchor_Center/Panel/LB_Level").GetComponent<UILabel>();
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
		Singleton<UIEffectManager>.instance.PlayLight();
		string strLevel = Singleton<AccountInfo>.instance.Account.Level;
		LbLevel.text = string.Format("Lv.{0}", strLevel);
		// The level string is parsed as an integer, e.g. "12" looks up level 12's data; missing
		// data leaves the description empty.
		ResAccountInfo res = ResouceManager.instance.GetAccountLevelInfo(int.Parse(strLevel));
		LbDesc.text = res != null ? string.Format(Localization.Get("AccountLevelUpDesc"), res.KeyMax, res.HeartMax) : string.Empty;
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
