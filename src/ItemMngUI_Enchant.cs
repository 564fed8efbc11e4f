using System.Collections.Generic;
using UnityEngine;

public class ItemMngUI_Enchant : MainUIParent
{
	public enum EMngUIState
	{
		Enchant,
		Divide,
		Evolution,
		Transcend,
	}

	public EMngUIState eMngUIState = EMngUIState.Enchant;

	private UIItemData SelectedItem;
	private UILabel LbTitle;
	private UILabel LbItem;

	public void OpenUI()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		LbTitle = transform.FindChild("Anchor_Center/LB_Title").GetComponent<UILabel>();
		LbItem = transform.FindChild("Anchor_Center/LB_SelectedItem").GetComponent<UILabel>();
		LbTitle.text = Localization.Get("ItemMng" + eMngUIState.ToString());
		SelectedItem = null;
		LbItem.text = string.Empty;
	}

	public void OnSelectEnchantItem(UIItemData Item)
	{
		SelectItem(Item);
	}

	public void OnSelectDivideItem(UIItemData Item)
	{
		SelectItem(Item);
	}

	private void SelectItem(UIItemData Item)
	{
		SelectedItem = Item;
		LbItem.text = Item.GetComponentInChildren<UILabel>().text;
	}

	public void PressBackKey()
	{
		OnCloseUI();
	}
}
