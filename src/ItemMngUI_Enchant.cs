/*
 * One screen for four equipment actions, chosen by eMngUIState. Enchant upgrades the target from
 * the item menu with up to five materials. Divide breaks down any number of unequipped items.
 * Evolution and Transcend apply to the target alone. OpenUI binds the labels once, takes the
 * target from PopupUI_ItemMenu.ItemData and rebuilds the list, which a drag panel draws four cells
 * to a row, marking items found in Materials. OnClick_Confirm sends the request for the current
 * state. bRequesting blocks further sends until the matching Ack handler runs, which then
 * refreshes the target from account data and rebuilds the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 장비 강화 / 분해 / 진화 / 초월 UI (아이템 메뉴에서 고른 장비가 대상)
/// </summary>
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

	/// <summary>
	/// This cap applies to Enchant only. Divide accepts as many items as are listed.
	/// </summary>
	const int MAX_MATERIAL_COUNT = 5;

	bool bInitUI = false;
	/// <summary>
	/// Set from Request's return value, so a request that was not sent does not lock the screen.
	/// </summary>
	bool bRequesting = false;

	UIItemData TargetItem = null;
	UILabel LbTitle;
	UILabel LbTargetName;
	UILabel LbTargetEnchant;
	UILabel LbMaterialCount;
	UILabel LbResult;
	UIDraggablePanelEx ItemDragPanel;

	List<UIItemData> Cells = new List<UIItemData>();
	List<Itemable> ListItems = new List<Itemable>();
	List<Itemable> Materials = new List<Itemable>();

	void InitUI()
	{
		Transform root = transform.FindChild("Item_AnchorCenter");
		LbTitle = root.FindChild("LB_Title").GetComponent<UILabel>();
		LbTargetName = root.FindChild("ItemTarget/LB_DestItemName").GetComponent<UILabel>();
		LbTargetEnchant = root.FindChild("ItemTarget/LB_Enchant").GetComponent<UILabel>();
		LbMaterialCount = root.FindChild("LB_MaterialCount").GetComponent<UILabel>();
		LbResult = root.FindChild("LB_Result").GetComponent<UILabel>();
		ItemDragPanel = root.FindChild("RootItemList/PN_EnchantDragItemList").GetComponent<UIDraggablePanelEx>();
		bInitUI = true;
	}

	public void OpenUI()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		// Labels are looked up only on the first open.
		if (!bInitUI)
			InitUI();

		LbTitle.text = Localization.Get("ItemMng" + eMngUIState.ToString());
		LbResult.text = string.Empty;
		// The target is read again on every open, so each visit shows the item currently picked in
		// the menu.
		TargetItem = PopupUI_ItemMenu.ItemData;
		bRequesting = false;
		RefreshUI();
	}

	public override void OnCloseUI()
	{
		Materials.Clear();
		base.OnCloseUI();
	}

	// 강화 재료 / 분해 대상: 장착하지 않은 장비 (강화는 대상 장비 제외)
	void RefreshUI()
	{
		// The selection is dropped on every rebuild, including after each completed request.
		Materials.Clear();
		ListItems.Clear();
		// Only Enchant and Divide fill the list. For Evolution and Transcend it stays empty.
		if (eMngUIState == EMngUIState.Enchant || eMngUIState == EMngUIState.Divide)
		{
			foreach (KeyValuePair<string, EquipmentInfo> pair in Singleton<AccountInfo>.instance.equipments)
			{
				// Enchant hides the target itself. An item is listed only when no hero has it
				// equipped.
				if (eMngUIState == EMngUIState.Enchant && TargetItem != null && pair.Key == TargetItem.userItem.GetUID())
					continue;
				if (Singleton<AccountInfo>.instance.GetHeroInfoByEquipment(pair.Key) == null)
					ListItems.Add(pair.Value);
			}
		}
		// Rows are the count divided by four, rounded up, e.g. 9 items make 3 rows.
		ItemDragPanel.Init(Mathf.CeilToInt(ListItems.Count / 4.0f), NotifyUpdateItem, NotifyCreateItem);
		RefreshTarget();
	}

	void RefreshTarget()
	{
		// Divide has no single target, so the name and enchant labels are blank.
		if (TargetItem != null && eMngUIState != EMngUIState.Divide)
		{
			LbTargetName.text = TargetItem.itemRes.ItemName;
			LbTargetEnchant.text = string.Format("+{0}", TargetItem.Enchant);
		}
		else
		{
			LbTargetName.text = string.Empty;
			LbTargetEnchant.text = string.Empty;
		}
		// Enchant counts against the cap, e.g. "2/5". Other states count against the list size,
		// e.g. 3 of 12 items picked to divide shows "3/12".
		LbMaterialCount.text = string.Format("{0}/{1}", Materials.Count, eMngUIState == EMngUIState.Enchant ? MAX_MATERIAL_COUNT : ListItems.Count);
	}

	void NotifyCreateItem(UIListItem item)
	{
		Transform row = item.Target.transform;
		for (int i = 0; i < row.childCount; i++)
		{
			UIItemData cell = row.GetChild(i).GetComponent<UIItemData>();
			cell.init(gameObject, GetType());
			Cells.Add(cell);
		}
	}

	void NotifyUpdateItem(UIListItem item, int index)
	{
		Transform row = item.Target.transform;
		for (int i = 0; i < row.childCount; i++)
		{
			UIItemData cell = row.GetChild(i).GetComponent<UIItemData>();
			// The flat index is row times cells per row plus the cell's position, e.g. row 2, cell
			// 1, with four cells gives item 9. With 10 items, cells 2 and 3 of row 2 are hidden.
			int realIndex = index * row.childCount + i;
			cell.gameObject.SetActive(realIndex < ListItems.Count);
			if (realIndex >= ListItems.Count)
				continue;
			cell.SetData(ListItems[realIndex]);
			if (cell.SelectedImage != null)
				cell.SelectedImage.SetActive(Materials.Contains(cell.userItem));
		}
	}

	public void OnSelectEnchantItem(UIItemData Item)
	{
		// A sixth distinct item is refused, but an item already chosen can still be unselected.
		if (!Materials.Contains(Item.userItem) && Materials.Count >= MAX_MATERIAL_COUNT)
			return;
		SelectItem(Item);
	}

	public void OnSelectDivideItem(UIItemData Item)
	{
		SelectItem(Item);
	}

	void SelectItem(UIItemData Item)
	{
		// Acts as a toggle: when Remove finds nothing, the item was not chosen and is added.
		if (!Materials.Remove(Item.userItem))
			Materials.Add(Item.userItem);
		if (Item.SelectedImage != null)
			Item.SelectedImage.SetActive(Materials.Contains(Item.userItem));
		RefreshTarget();
	}

	// 실행 버튼: 상태에 따라 강화 / 분해 / 진화 / 초월 요청
	public void OnClick_Confirm()
	{
		// TargetItem is required even for Divide, which does not use it.
		if (bRequesting || TargetItem == null)
			return;

		switch (eMngUIState)
		{
		case EMngUIState.Enchant:
			// Enchant needs at least one material and shows a notice otherwise.
			if (Materials.Count == 0)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("EnchantNotice"));
				return;
			}
			WebProtocol_ItemEnchant enchant = (WebProtocol_ItemEnchant)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemEnchant));
			enchant.itemUID = TargetItem.userItem.GetUID();
			// Cleared first so only this selection is sent.
			enchant.MaterialItems.Clear();
			for (int i = 0; i < Materials.Count; i++)
				enchant.MaterialItems.Enqueue(Materials[i].GetUID());
			bRequesting = enchant.Request(AckEnchant, AckEnchant);
			break;
		case EMngUIState.Divide:
			WebProtocol_ItemDivide divide = (WebProtocol_ItemDivide)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemDivide));
			divide.DivideItems.Clear();
			for (int i = 0; i < Materials.Count; i++)
				divide.DivideItems.Add(Materials[i].GetUID());
			bRequesting = divide.Request(AckDivide, AckDivide);
			break;
		case EMngUIState.Evolution:
			WebProtocol_ItemEvolution evolution = (WebProtocol_ItemEvolution)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemEvolution));
			evolution.itemUID = TargetItem.userItem.GetUID();
			evolution.FixEvolution = "0";
			bRequesting = evolution.Request(AckEvolution, AckEvolution);
			break;
		case EMngUIState.Transcend:
			WebProtocol_ItemTranscend transcend = (WebProtocol_ItemTranscend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemTranscend));
			transcend.targetItemSeq = TargetItem.userItem.GetUID();
			bRequesting = transcend.Request(AckTranscend, AckTranscend);
			break;
		}
	}

	void AckEnchant(int iErrorCode)
	{
		// Each Ack handler clears bRequesting before checking the error, so a failed request frees
		// the button again.
		bRequesting = false;
		if (iErrorCode != 0)
			return;

		WebProtocol_ItemEnchant protocol = (WebProtocol_ItemEnchant)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemEnchant));
		Singleton<SoundManager>.instance.Active(null, protocol.isSuccess ? "Sound_Ui_lobby_enchant_success" : "Sound_Ui_lobby_enchant_fail");
		// The enchanted item is looked up again by UID so the target shows its new enchant.
		ShowResult(Singleton<AccountInfo>.instance.GetEquipment(protocol.itemUID), protocol.isSuccess ? "EnchantSuccess" : "EnchantFail");
	}

	void AckDivide(int iErrorCode)
	{
		bRequesting = false;
		if (iErrorCode != 0)
			return;

		// The list is rebuilt first, so the divided items are gone before any result popup.
		RefreshUI();
		WebProtocol_ItemDivide protocol = (WebProtocol_ItemDivide)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemDivide));
		if (protocol.acquireHammer > 0)
			Singleton_PrefabUI<PopupUI_ItemDivideResult>.instance.OpenWindow(ItemRes.EItemType.Hammer, protocol.acquireHammer, ShowDivideRunes);
		else
			ShowDivideRunes(true);
	}

	// 초월 장비에서 얻은 룬은 망치 다음에 보여준다
	void ShowDivideRunes(bool bResult)
	{
		WebProtocol_ItemDivide protocol = (WebProtocol_ItemDivide)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemDivide));
		// With no runes gained, no popup opens.
		if (protocol.acquireRunes > 0)
			Singleton_PrefabUI<PopupUI_ItemDivideResult>.instance.OpenWindow(ItemRes.EItemType.Runes, protocol.acquireRunes);
	}

	void AckEvolution(int iErrorCode)
	{
		bRequesting = false;
		if (iErrorCode != 0)
			return;

		WebProtocol_ItemEvolution protocol = (WebProtocol_ItemEvolution)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemEvolution));
		ShowResult(protocol.evolutionGet, "ItemMngEvolution");
	}

	void AckTranscend(int iErrorCode)
	{
		bRequesting = false;
		if (iErrorCode != 0)
			return;

		WebProtocol_ItemTranscend protocol = (WebProtocol_ItemTranscend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemTranscend));
		ShowResult(Singleton<AccountInfo>.instance.GetEquipment(protocol.targetItemSeq), "ItemMngTranscend");
	}

	// 결과 장비를 대상(아이템 메뉴의 장비)으로 갱신하고 목록을 다시 만든다
	void ShowResult(EquipmentInfo Result, string ResultKey)
	{
		// When the item is not found, the target stays as it was, but the list and result label
		// are still updated.
		if (Result != null)
			TargetItem.SetData(Result);
		RefreshUI();
		LbResult.text = Localization.Get(ResultKey);
	}

	public void PressBackKey()
	{
		OnCloseUI();
	}
}
