using UnityEngine;

public class ModeSpaceCreviceUIMng : MainUIParent
{
	public void OpenUI()
	{
		Account account = Singleton<AccountInfo>.instance.Account;
		transform.FindChild("Anchor_Center/Bt_Heaven/LB_Stage").GetComponent<UILabel>().text = string.Format(Localization.Get("LayerCount"), (int)account.SCModeTowerStageHeaven);
		transform.FindChild("Anchor_Center/Bt_Hell/LB_Stage").GetComponent<UILabel>().text = string.Format(Localization.Get("LayerCount"), (int)account.SCModeTowerStageHell);
		transform.FindChild("Anchor_Center/LB_ClearTime").GetComponent<UILabel>().text = account.SCModeTowerClearTime;
	}

	public void OnClickHeavenTower()
	{
		Singleton_PrefabUI<PopupUI_SCModeTower>.instance.OpenPopupWindow(ResSCModeInfo.ESCModeType.ESCMode_HeavenTowerAttack);
	}

	public void OnClickHellTower()
	{
		Singleton_PrefabUI<PopupUI_SCModeTower>.instance.OpenPopupWindow(ResSCModeInfo.ESCModeType.ESCMode_HellTowerAttack);
	}

	public void OnClickHeavenTimeAttack()
	{
		Singleton_PrefabUI<PopupUI_SCModeTower>.instance.OpenPopupWindow(ResSCModeInfo.ESCModeType.ESCMode_HeavenTimeAttack);
	}
}
