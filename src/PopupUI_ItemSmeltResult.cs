/*
 * Shows the item a smelt produced, with its first two options as label, value text and gauge.
 * OpenWindow stores the calling smelt UI object and fills the view. The retry, confirm and revert
 * buttons forward their clicks back to that object by method name, so OpenWindow must run before
 * any of them.
 */
using UnityEngine;

public class PopupUI_ItemSmeltResult : Singleton_PrefabUI<PopupUI_ItemSmeltResult>
{
	private GameObject PnSmeltResult;

	private UIItemData SmeltResultItemInfo;

	private UIStatusLabel LbSmeltResultItemStatus;

	private GameObject GmItemMngUI_Smelt;

	public override void Init()
	{
		PnSmeltResult = base.transform.FindChild("Anchor_Center/PN_SmeltResult").gameObject;
		SmeltResultItemInfo = PnSmeltResult.transform.FindChild("EqItem").GetComponent<UIItemData>();
		SmeltResultItemInfo.init(base.gameObject);
		LbSmeltResultItemStatus = PnSmeltResult.transform.FindChild("ItemPopupStatus").GetComponent<UIStatusLabel>();
		base.gameObject.SetActive(false);
	}

	public void OpenWindow(GameObject InItemMngUI_Smelt, EquipmentInfo InItemData, ResultDelegate InResultDelegate = null)
	{
		OpenWindow(InResultDelegate);
		Singleton<UIEffectManager>.instance.PlayLight();
		GmItemMngUI_Smelt = InItemMngUI_Smelt;
		UpdateData(InItemData);
	}

	private void UpdateData(EquipmentInfo InItemData)
	{
		SmeltResultItemInfo.SetData(InItemData);
		// Only options 0 and 1 are read, so OptionList must hold at least two entries. The three
		// arrays share one order, so key, value and gauge at the same index describe the same
		// option.
		string[] inKey = new string[2]
		{
			Utility.Game.GetOptionName(InItemData.OptionList[0].Option_TypeForDisplay),
			Utility.Game.GetOptionName(InItemData.OptionList[1].Option_TypeForDisplay)
		};
		string[] inValue = new string[2]
		{
			InItemData.GetValueText(0),
			InItemData.GetValueText(1)
		};
		float[] inFillAmount = new float[2]
		{
			InItemData.GetOptionGauge(0),
			InItemData.GetOptionGauge(1)
		};
		LbSmeltResultItemStatus.ChangeKey(inKey);
		LbSmeltResultItemStatus.SetValue(inValue);
		LbSmeltResultItemStatus.SetOptionGauage(inFillAmount);
	}

	public void OnClickResultSmeltRetry()
	{
		// Unity's SendMessage calls the method with this name on the stored smelt UI object, which
		// stays null until OpenWindow has run.
		GmItemMngUI_Smelt.SendMessage("OnClickResultSmeltRetry");
	}

	public void OnClickResultSmeltConfirm()
	{
		GmItemMngUI_Smelt.SendMessage("OnClickResultSmeltConfirm");
	}

	public void OnClickResultSmeltRevert()
	{
		GmItemMngUI_Smelt.SendMessage("OnClickResultSmeltRevert");
	}
}
