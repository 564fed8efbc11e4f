/*
 * Shows the player's unequipped equipment or badges as a grid of four-cell rows beside a
 * scrollable hero list, and drives equipping, unequipping, selling and hand-offs to other item
 * screens. OpenUI runs InitMng, which sorts the heroes, picks the box type and rebuilds
 * SortItemInfoList. The count of that list sizes ItemDragPanel, which then calls NotifyCreateItem
 * and NotifyUpdateItem to fill the cells. Tapping an item opens a menu popup whose callback either
 * highlights hero slots for equipping or sends an unequip request. Server replies patch
 * SortItemInfoList in place, using the hero and slot indexes recorded earlier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Outside the tutorial, SortItemInfoList starts with a placeholder entry of grade 10. It is drawn
/// as an empty cell and opens the shop when tapped, so item counts subtract one for it and
/// insertion searches start at index 1.
/// </summary>
public class ItemMngUI : MainUIParent
{
	/// <summary>
	/// OpenItemWindow marks that an item menu opened from this screen was not closed by a result
	/// that resets it; InitMng uses it to reopen that menu when the screen is shown again.
	/// </summary>
	public enum State
	{
		None = 0,
		OpenItemWindow,
	};

	/// <summary>
	/// One row of the item panel: the row's grid plus the UIItemData cells taken from the row's
	/// children, in child order.
	/// </summary>
	struct SItemSet
	{
		public UIGrid grid;
		public UIItemData[] Items;
	};

	State state = State.None;
	/// <summary>
	/// Set at the end of InitUI; OpenUI checks it so that a call arriving before Start still finds
	/// the scene objects.
	/// </summary>
	bool bInitUI = false;

	/// <summary>
	/// Holder cell on a child object created in InitUI, used to show an item that has no grid cell,
	/// such as one worn in a hero slot or one whose menu InitMng restores.
	/// </summary>
	UIItemData PopupItem = null;
	GameObject PnGradation = null;

	UILabel LbItemCount = null;
	UILabel LbSmeltMaterialCount = null;
	UILabel LbRunesMaterialCount = null;

	UILabel LbItemStorageTitle = null;
	UILabel LbBadgeCount = null;

	UIButton BtAllBadge = null;
	UIButton BtBadgeSmeltOn = null;
	UIButton BtBadgeSmeltOff = null;

	GameObject GmEquipmentGroup = null;
	GameObject GmBadgeGroup = null;
	GameObject GmEquipmentInvenExpandEffect = null;
	GameObject GmBadgeInvenExpandEffect = null;

	UIGrid ItemGrid = null;
	UIDraggablePanelEx ItemDragPanel = null;
	/// <summary>
	/// Indexed by each row's nCreateIndex, which NotifyCreateItem assigns in creation order.
	/// </summary>
	List<SItemSet> ItemList = new List<SItemSet>();

	GameObject OldSelectImage = null;

	/// <summary>
	/// Hero row and slot for the next unequip, or the slot that receives an equip. OnSelectSlotItem
	/// or InitMng's popup restore set them, and the Ack handlers read them after the server
	/// replies.
	/// </summary>
	int UnEquipHeroSelectIdx = 0;
	int UnEquipSlotSelectIdx = 0;

	enum EBadgeFilterType
	{
		ShowAll = 0,
		ShowSmeltOn,
		ShowSmeltOff,
	};

	/// <summary>
	/// Static, so the chosen badge filter survives closing and reopening this screen.
	/// </summary>
	static EBadgeFilterType eBadgeFilterType = EBadgeFilterType.ShowAll;

	MainLobbyController MainCtrl = null;
	#region - for HeroList -
	HeroInfo SelectedHeroInfo = null;

	GameObject RootHeroList = null;
	UIDraggablePanelEx PnDragHeroList = null;

	/// <summary>
	/// Rows created by the hero panel, indexed by nCreateIndex; it grows only in NotifyCreateHero
	/// and is not cleared on close.
	/// </summary>
	List<UIItemHeroList> HeroList = new List<UIItemHeroList>();
	/// <summary>
	/// While true, every hero row that is drawn or redrawn highlights slot ActiveSlotIndex so the
	/// player can pick where to equip.
	/// </summary>
	bool bActiveSlot = false;
	int ActiveSlotIndex = 0;

	UIStickerManager StickerMng = null;
	/// <summary>
	/// Static last box type; it is None before the first opening, and InitMng then uses the
	/// equipment box.
	/// </summary>
	static UIItemHeroList.EUIType eHeroUIType;
	#endregion

	List<HeroInfo> SortHeroInfoList = new List<HeroInfo>();
	List<Itemable> SortItemInfoList = new List<Itemable>();

	/// <summary>
	/// Orders items so that transcended items come first, then smelted ones. After that, higher
	/// grade, then higher enchant, then lower equip slot lead, and last the item name as compared
	/// by string.Compare. Equal UIDs compare as 0.
	/// </summary>
	class CompareItem : IComparer<Itemable>
	{
		public int Compare(Itemable e1, Itemable e2)
		{
			if (e1.GetUID() == e2.GetUID())
			{
				return 0;
			}

			if (e1.IsTranscend() && !e2.IsTranscend())
			{
				return -1;
			}
			else if (!e1.IsTranscend() && e2.IsTranscend())
			{
				return 1;
			}

			if (e1.IsSmelt() && !e2.IsSmelt())
			{
				return -1;
			}
			else if (!e1.IsSmelt() && e2.IsSmelt())
			{
				return 1;
			}

			if (e1.GetGrade() > e2.GetGrade())
			{
				return -1;
			}
			else if (e1.GetGrade() < e2.GetGrade())
			{
				return 1;
			}

			if (e1.GetEnchant() > e2.GetEnchant())
			{
				return -1;
			}
			else if (e1.GetEnchant() < e2.GetEnchant())
			{
				return 1;
			}

			if (e1.GetEquipSlot() > e2.GetEquipSlot())
			{
				return 1;
			}
			else if (e1.GetEquipSlot() < e2.GetEquipSlot())
			{
				return -1;
			}

			// Reached only when every earlier key ties; two distinct items with the same name then
			// compare as 0.
			ItemRes res1 = ResouceManager.instance.GetResItem(e1.GetResID());
			ItemRes res2 = ResouceManager.instance.GetResItem(e2.GetResID());

			return string.Compare(res1.ItemName, res2.ItemName);
		}
	}

	/// <summary>
	/// Puts the selected hero first and the shared hero second, then heroes in decks ahead of the
	/// rest. Deck heroes are ordered by deck number and then by position within the deck. Any
	/// others follow by grade, transcend, level and enchant, all descending, and finally by name.
	/// </summary>
	int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		if (h1.UID == h2.UID)
		{
			return 0;
		}

		if (SelectedHeroInfo != null)
		{
			if (0 == string.Compare(SelectedHeroInfo.UID, h1.UID))
			{
				return -1;
			}
			else if (0 == string.Compare(SelectedHeroInfo.UID, h2.UID))
			{
				return 1;
			}
		}

		if (h1.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
		{
			return -1;
		}
		else if (h2.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
		{
			return 1;
		}

		// 조각인지 체크
		if (false == h1.IsOnlyEnchant && true == h2.IsOnlyEnchant)
		{
			return -1;
		}
		else if (true == h1.IsOnlyEnchant && false == h2.IsOnlyEnchant)
		{
			return 1;
		}

		// A negative result from IsExistHeroInDeck is treated as not being in any deck. Example:
		// deck1 0 and deck2 -1 returns -1, so h1 sorts first.
		int deck1, deck2;

		// 덱에 있는지 체크
		deck1 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1.UID);
		deck2 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2.UID);

		if (deck1 >= 0 || deck2 >= 0)
		{
			if (deck2 < 0)
			{
				return -1;
			}
			if (deck1 < 0)
			{
				return 1;
			}

			// 덱번호로 비교
			if (deck1 > deck2)
			{
				return 1;
			}
			else if (deck1 < deck2)
			{
				return -1;
			}

			// 덱 안에서 비교
			deck1 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(deck1, h1.UID);
			deck2 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(deck2, h2.UID);

			// The two-argument lookup gives each hero's position inside the shared deck; this
			// branch returns 1 only when h1 sits later and -1 in every other case.
			if (deck1 > deck2)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}

		// Reached only when neither hero is in a deck.
		if (h1.Grade > h2.Grade)
		{
			return -1;
		}
		else if (h1.Grade < h2.Grade)
		{
			return 1;
		}

		if (h1.Transcend > h2.Transcend)
		{
			return -1;
		}
		else if (h1.Transcend < h2.Transcend)
		{
			return 1;
		}

		if (h1.Level > h2.Level)
		{
			return -1;
		}
		else if (h1.Level < h2.Level)
		{
			return 1;
		}

		if (h1.Enchant > h2.Enchant)
		{
			return -1;
		}
		else if (h1.Enchant < h2.Enchant)
		{
			return 1;
		}

		ResCreature hero1 = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature hero2 = ResouceManager.instance.GetRes(h2.ResID);

		return string.Compare(hero1.GetHeroName(h1.Transcend), hero2.GetHeroName(h2.Transcend));
	}

	#region event handler

	void Start () 
	{
		InitUI();
	}

	void InitUI()
	{
		// Every widget is looked up by hierarchy path and name, so renaming a child in the prefab
		// breaks the matching lookup here.
		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
		StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();

		Transform RootList = this.gameObject.transform.FindChild("Item_AnchorCenter/RootItemList");

		GmEquipmentGroup = RootList.FindChild("EquipmentGroup").gameObject;
		GmBadgeGroup = RootList.FindChild("BadgeGroup").gameObject;
		GmEquipmentInvenExpandEffect = GmEquipmentGroup.transform.FindChild("EffectObject").gameObject;
		GmBadgeInvenExpandEffect = GmBadgeGroup.transform.FindChild("EffectLoc").gameObject;
		LbItemStorageTitle = RootList.FindChild("LB_ItemEqTitle").GetComponent< UILabel >();

		LbItemCount = GmEquipmentGroup.transform.FindChild("LB_Itemcount").GetComponent< UILabel >();

		// When the badge content is not open, the buttons that switch between the equipment and
		// badge boxes are hidden.
		if (false == Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_Badge))
		{
			RootList.FindChild("BT_EquipmentBox").gameObject.SetActive(false);
			RootList.FindChild("BT_BadgeBox").gameObject.SetActive(false);
		}

		// When inventory expansion is not open, the plus icons and effects are hidden and the
		// tween and sprite fields below stay null. The alarm methods use those fields, so they
		// must only run when this content is open.
		if (false == Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_ExpandInventory))
		{
			GmEquipmentGroup.transform.FindChild("SpEquipmentCountPlus").gameObject.SetActive(false);
			GmEquipmentGroup.transform.FindChild("SpRunesMaterialIcon").gameObject.SetActive(false);
			GmEquipmentGroup.transform.FindChild("LB_RunesMaterialcount").gameObject.SetActive(false);

			GmBadgeGroup.transform.FindChild("SpBadgeCountPlus").gameObject.SetActive(false);
			GmEquipmentInvenExpandEffect.SetActive(false);
			GmBadgeInvenExpandEffect.SetActive(false);
		}
		else
		{
			twEquipmentInvenExpandAlarm = GmEquipmentGroup.transform.FindChild("SpEquipmentCountPlus").GetComponent<TweenColor>();
			SpEquipmentInvenExpand = GmEquipmentGroup.transform.FindChild("SpEquipmentCountPlus").GetComponent<UISprite>();
			twBadgeInvenExpandAlarm = GmBadgeGroup.transform.FindChild("SpBadgeCountPlus").GetComponent<TweenColor>();
			SpBadgeInvenExpand = GmBadgeGroup.transform.FindChild("SpBadgeCountPlus").GetComponent<UISprite>();
		}

		LbSmeltMaterialCount = GmEquipmentGroup.transform.FindChild("LB_SmeltMaterialcount").GetComponent<UILabel>();
		LbRunesMaterialCount = GmEquipmentGroup.transform.FindChild("LB_RunesMaterialcount").GetComponent<UILabel>();

		LbBadgeCount = GmBadgeGroup.transform.FindChild("LB_Badgecount").GetComponent< UILabel >();
		BtAllBadge = GmBadgeGroup.transform.FindChild("BT_AllBadge").GetComponent<UIButton>();
		BtBadgeSmeltOn = GmBadgeGroup.transform.FindChild("BT_BadgeSmeltOn").GetComponent<UIButton>();
		BtBadgeSmeltOff = GmBadgeGroup.transform.FindChild("BT_BadgeSmeltOff").GetComponent< UIButton >();

		PnGradation = this.gameObject.transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;
		PnGradation.SetActive(false);

		ItemDragPanel = GameObject.Find("PN_DragItemList").GetComponent<UIDraggablePanelEx>();
		ItemGrid = ItemDragPanel.transform.FindChild("ItemListGrid").GetComponent<UIGrid>();
		GotoShopButton = ItemDragPanel.transform.FindChild("ItemMngDirectShop").gameObject;

		RootHeroList = this.gameObject.transform.FindChild("Item_AnchorCenter/RootHeroList").gameObject;
		PnDragHeroList = RootHeroList.transform.FindChild("PN_HeroList").GetComponent<UIDraggablePanelEx>();

		// Parented to this screen so the holder cell is deactivated and destroyed along with it.
		GameObject PopupItemInfoObject = new GameObject();
		PopupItemInfoObject.name = "PopupItemInfoObject";
		PopupItemInfoObject.transform.parent = this.transform;
		PopupItem = PopupItemInfoObject.AddComponent<UIItemData>();

		bInitUI = true;
	}

	/// <summary>
	/// Entry point each time the screen is shown: InitUI runs here only if it has not run yet, then
	/// InitMng rebuilds the lists.
	/// </summary>
	public void OpenUI()
	{
		if (false == bInitUI)
		{
			InitUI();
		}
		
		InitMng();
	}

	/// <summary>
	/// Ends equip-selection mode and clears the new flag of every listed item. It also empties both
	/// sorted lists and returns all stickers to StickerMng before hiding the object. Hiding also
	/// stops the CheckFreeShopCool coroutine, since Unity stops coroutines on deactivated objects.
	/// </summary>
	public override void OnCloseUI()
	{
		if (null != OldSelectImage)
		{
			OldSelectImage.SetActive(false);
		}

		bActiveSlot = false;

		for (int i = 0; i < HeroList.Count; i++)
		{
			HeroList[i].ActiveAllSlot(false);
		}

		for (int i = 0; i < SortItemInfoList.Count; i++)
		{
			SortItemInfoList[i].ClearNew();
		}

		SortItemInfoList.Clear();
		SortHeroInfoList.Clear();

		StickerMng.ClearStickerList();
		StickerMng.ClearTranscendList();

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the screen for a fresh opening: hero order, the item menu if one was left open, the
	/// item list for the remembered box type, and the tutorial limits.
	/// </summary>
	public void InitMng()
	{
		if (false == ItemGrid.gameObject.activeSelf)
		{
			ItemGrid.gameObject.SetActive(true);
		}

		// The selected hero is kept only when coming back from the deck screen, so it stays pinned
		// at the top of the hero list; any other return clears it.
		if (ScreenChanger.OldUIState != ScreenChanger.ECurrentUIState.DeckMgr)
		{
			SelectedHeroInfo = null;
		}

		InitHeroList();

		// 아이템창이 열린 뒤 아이템메뉴가 열려있으면 다시 오픈해주고 해당 아이템이 장착된 슬롯의 인덱스를 기억한다.
		if ((state == State.OpenItemWindow)
			&& (PopupUI_ItemMenu.ItemData != null))
		{
			// PopupUI_ItemMenu.ItemData still holds the item whose menu was open; it is copied
			// into PopupItem so the reopened menu has a live cell.
			PopupItem.SetData(PopupUI_ItemMenu.ItemData.userItem);
			PopupUI_ItemMenu.SelectedItem = PopupItem;

			if (PopupItem.userItem.IsTranscend())
			{
				Singleton_PrefabUI<PopupUI_TranscendItemMenu>.instance.OpenWindow(PopupUITranscendItem_Callback);
			}
			else
			{
				Singleton_PrefabUI<PopupUI_ItemMenu>.instance.OpenWindow(PopupUI_ItemMenu.ItemData, PopupUIItemMenu_CallBack);
			}

			// Finds which hero row and slot hold that item so an unequip chosen from the reopened
			// menu targets it. The inner break leaves the slot loop, and bCheck ends the hero loop
			// on its next pass. If no slot holds the item, the indexes keep their previous values.
			bool bCheck = false;
			
			for (int i = 0; i < HeroList.Count; i++)
			{
				if (bCheck)
				{
					break;
				}

				for (int j = 0; j < HeroList[i].itemSlot.Length; j++)
				{
					if (HeroList[i].itemSlot[j].EquipItem != null)
					{
						if (HeroList[i].itemSlot[j].EquipItem.GetUID() == PopupUI_ItemMenu.ItemData.userItem.GetUID())
						{
							UnEquipHeroSelectIdx = HeroList[i].itemSlot[j].HeroListIndex;
							UnEquipSlotSelectIdx = HeroList[i].itemSlot[j].SlotListIndex;
							
							bCheck = true;
							
							break;
						}
					}
				}
			}
		}
		else
		{
			// Any other case drops a stale OpenItemWindow state.
			state = State.None;
		}
		
		// The tutorial always starts on the equipment box, whatever box was shown last.
		if (eHeroUIType == UIItemHeroList.EUIType.None || PopupUI_Tutorial.IsTutorial() )
		{
			ChangeItemType(UIItemHeroList.EUIType.EquipmentBox);
		}
		else
		{
			ChangeItemType(eHeroUIType);
		}

		PnGradation.SetActive(false);

		// In the tutorial the hero list cannot be dragged and the shop button is hidden; otherwise
		// a coroutine keeps the free-pick label on the shop button current.
		if (PopupUI_Tutorial.IsTutorial())
		{
			PnDragHeroList.enabled = false;
			GotoShopButton.SetActive(false);
		}
		else
		{
			PnDragHeroList.enabled = true;
			GotoShopButton.SetActive(true);
			StartCoroutine(CheckFreeShopCool());
		}
	}

	void UpdateItemCount()
	{
		// Outside the tutorial the placeholder at index 0 is not counted: 13 entries show as 12
		// against TotalItemInvenCount.
		int count = 0;

		if (PopupUI_Tutorial.IsTutorial())
		{
			count = SortItemInfoList.Count;
		}
		else
		{
			count = SortItemInfoList.Count - 1;
		}

		if (Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_ExpandInventory))
		{
			UpdateEquipmentInvenExpandAlarm();
		}

		// The shared builder is emptied before and after use because other code reuses the same
		// instance.
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemStorageCount"), count, Singleton<AccountInfo>.instance.Account.TotalItemInvenCount);
		LbItemCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}

	void UpdateEquipmentInvenExpandAlarm()
	{
		// Restarts the tween on each call so the pulse begins from its first color. Free space is
		// the total minus the real item count: 100 slots and 97 entries (96 items plus the
		// placeholder) leave 4. The alarm plays when that is at most INVEN_EXPAND_ALARM_COUNT and
		// expansions have not reached MaxExpandInvenCount.
		twEquipmentInvenExpandAlarm.ResetToBeginning();
		// 가방 수량 추가 아이콘 표시
		if ((Singleton<AccountInfo>.instance.Account.TotalItemInvenCount - (SortItemInfoList.Count - 1) <= Utility.Game.INVEN_EXPAND_ALARM_COUNT) && (Singleton<AccountInfo>.instance.Account.MaxExpandInvenCount != Singleton<AccountInfo>.instance.Account.AddItemInvenCount))
		{
			twEquipmentInvenExpandAlarm.enabled = true;
			twEquipmentInvenExpandAlarm.PlayForward();
			GmEquipmentInvenExpandEffect.SetActive(true);
		}
		else
		{
			// 수량 추가 아이콘 초기화
			SpEquipmentInvenExpand.color = twEquipmentInvenExpandAlarm.from;
			// With the color already reset to the tween's start value, disabling the tween leaves
			// the icon at its resting tint.
			twEquipmentInvenExpandAlarm.enabled = false;
			GmEquipmentInvenExpandEffect.SetActive(false);
		}
	}

	/// <summary>
	/// Writes the Hammer count, and the Runes count only when inventory expansion is open, each
	/// after the same color tag for the label.
	/// </summary>
	void UpdateMaterialCount()
	{
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat("[1EFF00]{0}", Singleton<AccountInfo>.instance.Account.Hammer);
		LbSmeltMaterialCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		if (Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_ExpandInventory))
		{
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("[1EFF00]{0}", Singleton<AccountInfo>.instance.Account.Runes);
			LbRunesMaterialCount.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}
	}

	void UpdateBadgeInvenExpandAlarm()
	{
		// Same rule as the equipment alarm, measured against TotalBadgeInvenCount and
		// AddBadgeInvenCount.
		twBadgeInvenExpandAlarm.ResetToBeginning();
		if ((Singleton<AccountInfo>.instance.Account.TotalBadgeInvenCount - (SortItemInfoList.Count - 1) <= Utility.Game.INVEN_EXPAND_ALARM_COUNT) && (Singleton<AccountInfo>.instance.Account.MaxExpandInvenCount != Singleton<AccountInfo>.instance.Account.AddBadgeInvenCount))
		{
			twBadgeInvenExpandAlarm.enabled = true;
			twBadgeInvenExpandAlarm.PlayForward();
			GmBadgeInvenExpandEffect.SetActive(true);
		}
		else
		{
			// 수량 추가 아이콘 초기화
			SpBadgeInvenExpand.color = twBadgeInvenExpandAlarm.from;
			twBadgeInvenExpandAlarm.enabled = false;
			GmBadgeInvenExpandEffect.SetActive(false);
		}
	}

	void UpdateBadgeCount()
	{
		// Same counting as UpdateItemCount, shown against TotalBadgeInvenCount.
		int count = 0;

		if (PopupUI_Tutorial.IsTutorial())
		{
			count = SortItemInfoList.Count;
		}
		else
		{
			count = SortItemInfoList.Count - 1;
		}

		if (Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_ExpandInventory))
		{
			UpdateBadgeInvenExpandAlarm();
		}
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("BadgeStorageCount"), count, Singleton<AccountInfo>.instance.Account.TotalBadgeInvenCount);
		LbBadgeCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}

	/// <summary>
	/// The type goes into the static field first, so rebuilt rows and later openings use it. Only
	/// EquipmentBox and BadgeBox rebuild the list; any other value is just pushed to the hero rows.
	/// RefreshAll then redraws the hero rows so they show the matching kind of slot.
	/// </summary>
	void ChangeItemType(UIItemHeroList.EUIType InUIType)
	{
		eHeroUIType = InUIType;

		switch (InUIType)
		{
		case UIItemHeroList.EUIType.EquipmentBox:
			GmBadgeGroup.SetActive(false);
			GmEquipmentGroup.SetActive(true);
			LbItemStorageTitle.text = Localization.Get("EquipmentBox");
			InitEquipmentItemList();
			break;
		case UIItemHeroList.EUIType.BadgeBox:
			GmBadgeGroup.SetActive(true);
			GmEquipmentGroup.SetActive(false);
			LbItemStorageTitle.text = Localization.Get("BadgeBox");
			InitBadgeItemList();
			break;
		}

		for (int i = 0; i < HeroList.Count; i++)
		{
			HeroList[i].ChangeUIType(eHeroUIType);
		}

		PnDragHeroList.RefreshAll();
	}

	void InitHeroList()
	{
		// Heroes flagged IsOnlyEnchant are left out. The rest are sorted, and their count sizes
		// the hero panel, which then calls NotifyCreateHero and NotifyUpdateHero.
		SortHeroInfoList.Clear();

		foreach (KeyValuePair<string, HeroInfo> user in Singleton<AccountInfo>.instance.heroes)
		{
			if (user.Value.IsOnlyEnchant == false)
			{
				SortHeroInfoList.Add(user.Value);
			}
		}

		SortHeroInfoList.Sort(HeroSortDelegate);

		PnDragHeroList.Init(SortHeroInfoList.Count, NotifyUpdateHero, NotifyCreateHero);
	}

	/// <summary>
	/// index is the position in SortHeroInfoList while nCreateIndex picks the row object, so one
	/// row object can show different heroes as the list scrolls.
	/// </summary>
	void NotifyUpdateHero(UIListItem item, int index)
	{
		HeroList[item.nCreateIndex].SetHeroInfo(eHeroUIType, SortHeroInfoList[index], false);

		if (bActiveSlot)
		{
			HeroList[item.nCreateIndex].ActiveSlot(ActiveSlotIndex, true);
		}
	}

	void NotifyCreateHero(UIListItem item)
	{
		// Creation order becomes the row's index into HeroList; the row is given this index and
		// this screen's object.
		item.nCreateIndex = HeroList.Count;

		UIItemHeroList CurrentHeroList = item.Target.GetComponent<UIItemHeroList>();
		CurrentHeroList.Init(item.nCreateIndex, this.gameObject);

		HeroList.Add(CurrentHeroList);
	}

	/// <summary>
	/// Lists only equipment that no hero wears, and refreshes isEquip on every entry: 0 when free,
	/// 1 when worn.
	/// </summary>
	void InitEquipmentItemList()
	{
		SortItemInfoList.Clear();

		foreach (KeyValuePair<string, EquipmentInfo> user in Singleton<AccountInfo>.instance.equipments)
		{
			if (Singleton<AccountInfo>.instance.GetHeroInfoByEquipment(user.Value.UID) == null)
			{
				user.Value.isEquip = 0;
				SortItemInfoList.Add(user.Value);
			}
			else
			{
				user.Value.isEquip = 1;
			}
		}

		// Stickers are released because every cell is about to be redrawn for the new list.
		StickerMng.ClearStickerList();
		StickerMng.ClearTranscendList();

		if (false == PopupUI_Tutorial.IsTutorial())
		{
			// Sorting runs before the placeholder is inserted, so it always sits at index 0
			// whatever the comparer says; grade 10 is the value NotifyUpdateItem draws as an empty
			// cell.
			EquipmentInfo empty = new EquipmentInfo();
			empty.Grade = 10;
			SortItemInfoList.Sort(new CompareItem().Compare);
			SortItemInfoList.Insert(0, empty);
		}
		else
		{
			SortItemInfoList.Sort(new CompareItem().Compare);
		}

		// Rows are entries divided by 4, rounded up: 13 entries give 4 rows, and the last row
		// shows one cell. The 4 must match the number of cells in the row prefab.
		ItemDragPanel.Init(Mathf.CeilToInt(SortItemInfoList.Count / 4.0f), NotifyUpdateItem, NotifyCreateItem);
		UpdateItemCount();
		UpdateMaterialCount();
	}

	/// <summary>
	/// Reapplies the saved filter through its click handler, which also sets the toggle sprites and
	/// rebuilds the list.
	/// </summary>
	void InitBadgeItemList()
	{
		switch (eBadgeFilterType)
		{
		case EBadgeFilterType.ShowAll:
			OnClickBadgeShowAll();
			break;
		case EBadgeFilterType.ShowSmeltOff:
			OnClickBadgeShowSmeltOff();
			break;
		case EBadgeFilterType.ShowSmeltOn:
			OnClickBadgeShowSmeltOn();
			break;
		default:
			OnClickBadgeShowAll();
			break;
		}
	}

	/// <summary>
	/// Worn badges are never listed, and free badges are kept or skipped by the filter. isEquip is
	/// still updated on every badge, including those the filter skips.
	/// </summary>
	void RefreshBadgeList()
	{
		SortItemInfoList.Clear();
		
		foreach (KeyValuePair<string, BadgeInfo> user in Singleton<AccountInfo>.instance.badgeList)
		{
			if (Singleton<AccountInfo>.instance.GetHeroInfoByBadge(user.Value.UID) == null)
			{
				user.Value.isEquip = 0;
				if (eBadgeFilterType == EBadgeFilterType.ShowSmeltOn)
				{
					if (false == user.Value.IsSmelt())
					{
						continue;
					}
				}
				else if (eBadgeFilterType == EBadgeFilterType.ShowSmeltOff)
				{
					if (true == user.Value.IsSmelt())
					{
						continue;
					}
				}

				SortItemInfoList.Add(user.Value);
			}
			else
			{
				user.Value.isEquip = 1;
			}
		}

		StickerMng.ClearStickerList();
		StickerMng.ClearTranscendList();

		if (false == PopupUI_Tutorial.IsTutorial())
		{
			BadgeInfo empty = new BadgeInfo();
			empty.Grade = 10;
			SortItemInfoList.Sort(new CompareItem().Compare);
			SortItemInfoList.Insert(0, empty);
		}
		else
		{
			SortItemInfoList.Sort(new CompareItem().Compare);
		}

		ItemDragPanel.Init(Mathf.CeilToInt(SortItemInfoList.Count / 4.0f), NotifyUpdateItem, NotifyCreateItem);

		UpdateBadgeCount();
	}

	/// <summary>
	/// Keeps rows, counts and stickers in step after one item leaves. Transcend stickers are
	/// released because the cells they sat on may now show other items.
	/// </summary>
	void RemoveItemInSortedList(Itemable eInfo)
	{
		SortItemInfoList.Remove(eInfo);
		StickerMng.ClearTranscendList();

		ItemDragPanel.Refresh(Mathf.CeilToInt(SortItemInfoList.Count / 4.0f));

		if (eHeroUIType == UIItemHeroList.EUIType.EquipmentBox)
		{
			UpdateItemCount();
		}
		else
		{
			UpdateBadgeCount();
		}
	}

	void InsertItemInSortedList(Itemable eInfo)
	{
		CompareItem Comp = new CompareItem();

		// The search starts at index 1 so the placeholder stays first. A miss returns the bitwise
		// complement of the insertion point: -4 becomes 3.
		int key = SortItemInfoList.BinarySearch(1, SortItemInfoList.Count - 1, eInfo, Comp);

		if (key < 0)
			key = ~key;

		SortItemInfoList.Insert(key, eInfo);
		StickerMng.ClearTranscendList();

		ItemDragPanel.Refresh(Mathf.CeilToInt(SortItemInfoList.Count / 4.0f));

		if (eHeroUIType == UIItemHeroList.EUIType.EquipmentBox)
		{
			UpdateItemCount();
		}
		else
		{
			UpdateBadgeCount();
		}
	}

	/// <summary>
	/// Offset at which a new sticker is placed on a cell.
	/// </summary>
	Vector3 vNewStickerPos = new Vector3(18, 32, 0);

	/// <summary>
	/// Fills one row: cell i of row index shows SortItemInfoList[index * iCount + i]. With 4 cells,
	/// row 2 cell 1 shows entry 9. Cells past the end of the list are hidden.
	/// </summary>
	void NotifyUpdateItem(UIListItem item, int index)
	{
		for (int i = 0, iCount = ItemList[item.nCreateIndex].Items.Length; i < iCount; ++i)
		{
			UIItemData uiItem = ItemList[item.nCreateIndex].Items[i];

			// Stickers are children of a cell while shown. Moving them back to StickerMng before
			// the redraw keeps a reused cell from carrying another item's sticker.
			Transform TranscendSticker = uiItem.transform.FindChild("TranscendSticker");
			if (TranscendSticker != null)
			{
				TranscendSticker.transform.parent = StickerMng.transform;
				TranscendSticker.gameObject.SetActive(false);
			}

			// 아이템 수보다 인덱스가 크면 비활성화
			if (index * iCount + i >= SortItemInfoList.Count)
			{
				if (uiItem.gameObject.activeSelf)
				{
					uiItem.gameObject.SetActive(false);
				}

				continue;
			}
			else
			{
				if (false == uiItem.gameObject.activeSelf)
				{
					uiItem.gameObject.SetActive(true);
				}

				int realIndex = index * iCount + i;

				// Grade 10 or more marks the placeholder, which is drawn empty.
				if (SortItemInfoList[realIndex].GetGrade() < 10)
				{
					uiItem.SetData(SortItemInfoList[realIndex]);
				}
				else
				{
					uiItem.SetEmpty();
				}
			}

			if (uiItem.GmSharedDisplay != null)
			{
				if (uiItem.GmSharedDisplay.activeSelf)
				{
					uiItem.GmSharedDisplay.SetActive(false);
				}
			}

			// bHasSticker records whether this cell already carries a new sticker, so a sticker is
			// added or removed only when the item's new flag disagrees with it.
			if (false == uiItem.bHasSticker)
			{
				if (SortItemInfoList[index * iCount + i].IsNew())
				{
					uiItem.bHasSticker = true;
					StickerMng.SetSticker(uiItem.transform, vNewStickerPos);
				}
			}
			else
			{
				if (false == SortItemInfoList[index * iCount + i].IsNew())
				{
					uiItem.bHasSticker = false;

					Transform NewSticker = uiItem.transform.FindChild("SpNewSticker");
					if (null != NewSticker)
					{
						NewSticker.transform.parent = StickerMng.transform;
						NewSticker.gameObject.SetActive(false);
					}
				}
			}

			if (uiItem.userItem != null)
			{
				// Only transcended items of grade 6 or above get a transcend sticker.
				if (uiItem.userItem.GetGrade() >= 6 && uiItem.userItem.IsTranscend())
				{
					StickerMng.SetTranscend(uiItem.transform, Vector3.zero, new Vector3(0.85f, 0.8f, 1.0f)/*스케일*/, 1/*Depth*/);
				}
			}
		}
	}

	void NotifyCreateItem(UIListItem item)
	{
		// Creation order becomes the row's index into ItemList. Each child cell is initialised
		// with this screen's object and type before being stored in the row.
		item.nCreateIndex = ItemList.Count;

		// 아이템 리스트 생성
		SItemSet Set;
		Set.grid = item.Target.GetComponent< UIGrid >();

		Transform Parents = item.Target.transform;
		Set.Items = new UIItemData[Parents.childCount];

		// 인벤토리 아이템 생성
		for (int i = 0; i < Parents.childCount; i++)
		{
			UIItemData item2 = Parents.GetChild(i).GetComponent<UIItemData>();
			item2.init(this.gameObject, this.GetType());

			Set.Items[i] = item2;
		}

		// 아이템 리스트 전체 (4개)
		ItemList.Add(Set);
	}

	/// <summary>
	/// Only affects ordering on the next InitHeroList, where this hero sorts first.
	/// </summary>
	public void SetSelectedHeroInfo(HeroInfo hInfo)
	{
		SelectedHeroInfo = hInfo;
	}

	/// <summary>
	/// Set while an equip request or a tutorial update is in flight; OnSelectSlotItem ignores taps
	/// until the reply clears it.
	/// </summary>
	bool bBlockButton = false;
	/// <summary>
	/// Buttons are unblocked first, whatever the result. On failure nothing else changes. On
	/// success the equipped item leaves the list, and any item the slot held before goes back into
	/// it.
	/// </summary>
	void AckEquipItem(int iErrorCode)
	{
		bBlockButton = false;

		if (0 == iErrorCode)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_item_equip");
			// 아이템 제거
			RemoveItemInSortedList(PopupUI_ItemMenu.ItemData.userItem);

			// UI 갱신
			if (eHeroUIType == UIItemHeroList.EUIType.EquipmentBox)
			{
				// 기존에 장착된 아이템은 소지품으로 이동
				if (HeroList[UnEquipHeroSelectIdx].itemSlot[UnEquipSlotSelectIdx].EquipItem != null)
				{
					// The old item is read from the slot before UpdateEquipmentData redraws the
					// row, so this must run first.
					InsertItemInSortedList(HeroList[UnEquipHeroSelectIdx].itemSlot[UnEquipSlotSelectIdx].EquipItem);
				}

				HeroList[UnEquipHeroSelectIdx].UpdateEquipmentData(true);
			}
			else
			{
				// 기존에 장착된 아이템은 소지품으로 이동
				if (HeroList[UnEquipHeroSelectIdx].badgeSlot[UnEquipSlotSelectIdx].EquipItem != null)
				{
					InsertItemInSortedList(HeroList[UnEquipHeroSelectIdx].badgeSlot[UnEquipSlotSelectIdx].EquipItem);
				}

				HeroList[UnEquipHeroSelectIdx].UpdateBadgeData(true);
			}

			// In the tutorial, buttons stay blocked until the tutorial step has been saved.
			if (PopupUI_Tutorial.IsTutorial())
			{
				bBlockButton = true;
				Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), AckTutorial, AckTutorial);
			}
		}
	}

	/// <summary>
	/// The tutorial step advances only on success, but buttons are unblocked either way.
	/// </summary>
	void AckTutorial(int iErrorCode)
	{
		if (0 == iErrorCode)
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}

		bBlockButton = false;
	}

	/// <summary>
	/// Reads the item from the slot before UnEquipSlot clears it, so the order of these steps
	/// matters. A badge that the current filter hides is left out of the list but still leaves the
	/// slot. On failure nothing changes.
	/// </summary>
	void AckUnEquipItem(int iErrorCode)
	{
		if (0 == iErrorCode)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_item_equip");
			if (eHeroUIType == UIItemHeroList.EUIType.EquipmentBox)
			{
				// 아이템 추가
				InsertItemInSortedList(HeroList[UnEquipHeroSelectIdx].itemSlot[UnEquipSlotSelectIdx].EquipItem);
			}
			else
			{
				//탈착 배지의 타입
				if (eBadgeFilterType == EBadgeFilterType.ShowSmeltOn)
				{
					if (HeroList[UnEquipHeroSelectIdx].badgeSlot[UnEquipSlotSelectIdx].EquipItem.IsSmelt())
					{
						InsertItemInSortedList(HeroList[UnEquipHeroSelectIdx].badgeSlot[UnEquipSlotSelectIdx].EquipItem);
					}
				}
				else if (eBadgeFilterType == EBadgeFilterType.ShowSmeltOff)
				{
					if (false == HeroList[UnEquipHeroSelectIdx].badgeSlot[UnEquipSlotSelectIdx].EquipItem.IsSmelt())
					{
						InsertItemInSortedList(HeroList[UnEquipHeroSelectIdx].badgeSlot[UnEquipSlotSelectIdx].EquipItem);
					}
				}
				else
				{
					// 아이템 추가
					InsertItemInSortedList(HeroList[UnEquipHeroSelectIdx].badgeSlot[UnEquipSlotSelectIdx].EquipItem);
				}
			}

			HeroList[UnEquipHeroSelectIdx].UnEquipSlot(UnEquipSlotSelectIdx);
		}
	}

	/// <summary>
	/// Starts equip-selection mode. The slot type comes from the item menu's EquipSlot, every
	/// created hero row highlights that slot, and bActiveSlot makes rows drawn later do the same.
	/// The request itself is sent when a highlighted slot is tapped in OnSelectSlotItem.
	/// </summary>
	public void OnEquipItem()
	{
		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_button_click");

		ActiveSlotIndex = (int)PopupUI_ItemMenu.ItemData.EquipSlot;
		bActiveSlot = true;

		for (int i = 0; i < HeroList.Count; i++)
		{
			HeroList[i].ActiveSlot(ActiveSlotIndex, true);
		}

		PnGradation.SetActive(false);

		if (PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
	}

	public void OnUnEquipItem()
	{
		// Negative indexes mean no slot has been recorded, so nothing is sent.
		if (UnEquipHeroSelectIdx < 0 || UnEquipSlotSelectIdx < 0)
		{
			return;
		}
		
		WebProtocol_ItemUnEquip ProtocolPtr = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemUnEquip)) as WebProtocol_ItemUnEquip;
		if (ProtocolPtr != null)
		{
			if (PopupUI_ItemMenu.ItemData.IsEquipmentItem())
			{
				// Count - 1 leaves out the placeholder; with 50 slots and 51 entries the box is
				// full, so a message is shown and nothing is sent.
				if ((SortItemInfoList.Count - 1) >= Singleton<AccountInfo>.instance.Account.TotalItemInvenCount)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FullEquipmentInventory2"), null
						, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

					return;
				}

				ProtocolPtr.reqType = WebProtocol_ItemUnEquip.EReqType.Equipment;
				ProtocolPtr.itemUID = HeroList[UnEquipHeroSelectIdx].itemSlot[UnEquipSlotSelectIdx].EquipItem.GetUID();
			}
			else
			{
				if ((SortItemInfoList.Count - 1) >= Singleton<AccountInfo>.instance.Account.TotalBadgeInvenCount)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorBadgeFull2"), null
						, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

					return;
				}

				ProtocolPtr.reqType = WebProtocol_ItemUnEquip.EReqType.Badge;
				ProtocolPtr.itemUID = HeroList[UnEquipHeroSelectIdx].badgeSlot[UnEquipSlotSelectIdx].EquipItem.GetUID();
			}

			ProtocolPtr.heroUID = HeroList[UnEquipHeroSelectIdx].heroInfo.UID;
			ProtocolPtr.slotIndex = UnEquipSlotSelectIdx;
			ProtocolPtr.Request(AckUnEquipItem, AckUnEquipItem);
		}
	}

	/// <summary>
	/// A highlighted slot receives the item from the item menu; any other slot opens the menu for
	/// the item it already holds. Either way, equip-selection mode ends afterwards.
	/// </summary>
	public void OnSelectSlotItem(UIItemEquipSlot Slot)
	{
		// 튜토리얼에서 막기
		if (bBlockButton)
		{
			return;
		}

		UnEquipHeroSelectIdx = Slot.HeroListIndex;
		UnEquipSlotSelectIdx = Slot.SlotListIndex;
		
		if (Slot.bActiveSlot && UnEquipHeroSelectIdx >= 0 && UnEquipSlotSelectIdx >= 0)
		{
			// Buttons stay blocked until AckEquipItem runs.
			bBlockButton = true;
			WebProtocol_ItemEquip ProtocolPtr = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemEquip)) as WebProtocol_ItemEquip;
			if (ProtocolPtr != null)
			{
				UIItemData CurrentItem = PopupUI_ItemMenu.ItemData;
				
				if (CurrentItem != null)
				{
					if (CurrentItem.IsBadgeItem())
					{
						ProtocolPtr.reqType = WebProtocol_ItemEquip.EReqType.Badge;
					}
					else
					{
						ProtocolPtr.reqType = WebProtocol_ItemEquip.EReqType.Equipment;
					}
					
					ProtocolPtr.itemUID = CurrentItem.userItem.GetUID();
					ProtocolPtr.heroUID = HeroList[UnEquipHeroSelectIdx].heroInfo.UID;
					ProtocolPtr.slotIndex = Slot.SlotListIndex;
					ProtocolPtr.Request(AckEquipItem, AckEquipItem);
				}
			}
		}
		else
		{
			// The slot's item is copied into PopupItem because it has no grid cell of its own.
			PopupItem.SetData(Slot.EquipItem);
			PopupUI_ItemMenu.SelectedItem = PopupItem;
			
			if (Slot.EquipItem.IsTranscend())
			{
				Singleton_PrefabUI<PopupUI_TranscendItemMenu>.instance.OpenWindow(PopupUITranscendItem_Callback);
			}
			else
			{
				Singleton_PrefabUI<PopupUI_ItemMenu>.instance.OpenWindow(PopupItem, PopupUIItemMenu_CallBack);
			}
			
			PnGradation.SetActive(true);
			state = State.OpenItemWindow;
		}
		
		bActiveSlot = false;
		
		for (int i = 0; i < HeroList.Count; i++)
		{
			HeroList[i].ActiveAllSlot(false);
		}
	}

	public void OnSelectItem(UIItemData UiItem)
    {
		// 첫 칸(목록 맨 앞의 빈 항목)은 상점 간판 자리
		if (UiItem.userItem == null)
		{
			MoveShopUI();
			return;
		}

		bActiveSlot = false;

		for (int i = 0; i < HeroList.Count; i++)
		{
			HeroList[i].ActiveAllSlot(false);
		}

		// Tapping clears the item's new flag at once and takes the sticker off this cell.
		if (UiItem.userItem.IsNew())
		{
			UiItem.userItem.ClearNew();

			Transform NewSticker = UiItem.transform.FindChild("SpNewSticker");
			if (null != NewSticker)
			{
				NewSticker.gameObject.SetActive(false);
				NewSticker.transform.parent = StickerMng.transform;
			}
		}
		
		PopupUI_ItemMenu.SelectedItem = UiItem;

		if (UiItem.userItem.IsTranscend())
		{
			Singleton_PrefabUI<PopupUI_TranscendItemMenu>.instance.OpenWindow(PopupUITranscendItem_Callback);
		}
		else
		{
			Singleton_PrefabUI<PopupUI_ItemMenu>.instance.OpenWindow(UiItem, PopupUIItemMenu_CallBack);
		}

		PnGradation.SetActive(true);
		// Remembered so InitMng can reopen this menu if the screen is left and entered again
		// before the menu is closed.
		state = State.OpenItemWindow;

		if (PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
    }

	/// <summary>
	/// Only hides the dimming panel; list changes after a sale come through
	/// PopupUIItemSell_Callback.
	/// </summary>
	public void OnCloseItemSell()
	{
		PnGradation.SetActive(false);
	}

	public void OnClickEquipmentBox()
	{
		// Does nothing when the equipment box is already shown, so repeated taps do not rebuild
		// the list.
		if (eHeroUIType != UIItemHeroList.EUIType.EquipmentBox)
		{
			ChangeItemType(UIItemHeroList.EUIType.EquipmentBox);
		}
	}

	public void OnClickBadgeBox()
	{
		// Does nothing when the badge box is already shown.
		if (eHeroUIType != UIItemHeroList.EUIType.BadgeBox)
		{
			ChangeItemType(UIItemHeroList.EUIType.BadgeBox);
		}
	}

	/// <summary>
	/// Marks this toggle with the check sprite and the other two with checkpanel, then rebuilds the
	/// badge list under the new filter.
	/// </summary>
	public void OnClickBadgeShowAll()
	{
		eBadgeFilterType = EBadgeFilterType.ShowAll;

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append("check");
		BtAllBadge.normalSprite = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append("checkpanel");
		BtBadgeSmeltOn.normalSprite = Utility.Game.stringBuilder.ToString();
		BtBadgeSmeltOff.normalSprite = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;

		RefreshBadgeList();
	}

	/// <summary>
	/// Same as OnClickBadgeShowAll, keeping only smelted badges.
	/// </summary>
	public void OnClickBadgeShowSmeltOn()
	{
		eBadgeFilterType = EBadgeFilterType.ShowSmeltOn;

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append("check");
		BtBadgeSmeltOn.normalSprite = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append("checkpanel");
		BtAllBadge.normalSprite = Utility.Game.stringBuilder.ToString();
		BtBadgeSmeltOff.normalSprite = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;

		RefreshBadgeList();
	}

	/// <summary>
	/// Same as OnClickBadgeShowAll, keeping only badges that are not smelted.
	/// </summary>
	public void OnClickBadgeShowSmeltOff()
	{
		eBadgeFilterType = EBadgeFilterType.ShowSmeltOff;
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append("check");
		BtBadgeSmeltOff.normalSprite = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append("checkpanel");
		BtBadgeSmeltOn.normalSprite = Utility.Game.stringBuilder.ToString();
		BtAllBadge.normalSprite = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		RefreshBadgeList();
	}

	/// <summary>
	/// Results that move to another screen (enchant, divide, smelt, transcend, evolution, combine)
	/// leave state at OpenItemWindow, so InitMng reopens the menu on return; equip and unequip
	/// reset it.
	/// </summary>
	void PopupUIItemMenu_CallBack(bool bResult)
	{
		PnGradation.SetActive(false);

		if( bResult )
		{
            // During either tutorial, state is reset for every result.
            if (PopupUI_Tutorial.IsTutorial() || PopupUI_Tutorial2.bStartingNow)
            {
                state = State.None;
            }

			switch( Singleton_PrefabUI<PopupUI_ItemMenu>.instance.ResultCmdType )
			{
			case PopupUI_ItemMenu.CommandType.Equipment_Equip:
			case PopupUI_ItemMenu.CommandType.Badge_Equip:
				OnEquipItem();
				state = State.None;
				break;
			case PopupUI_ItemMenu.CommandType.Equipment_Unequip:
			case PopupUI_ItemMenu.CommandType.Badge_Unequip:
				OnUnEquipItem();
				state = State.None;
				break;
			case PopupUI_ItemMenu.CommandType.Equipment_Enchant:
				MainCtrl.OnClickItemEnchantMng();
				break;
			case PopupUI_ItemMenu.CommandType.Equipment_Divide:
				MainCtrl.OnClickItemDivideMng();
				break;
			case PopupUI_ItemMenu.CommandType.Equipment_Smelt:
				MainCtrl.OnClickItemSmeltMng();
				break;
			case PopupUI_ItemMenu.CommandType.Equipment_Transced:
				MainCtrl.OnClickItemTranscendMng();
				break;
			case PopupUI_ItemMenu.CommandType.Equipment_Sell:
			case PopupUI_ItemMenu.CommandType.Badge_Sell:
				{
					UIItemData sellItem = PopupUI_ItemMenu.ItemData;

					if (sellItem != null)
					{
						Singleton_PrefabUI<PopupUI_ItemSell>.instance.OpenWindow(sellItem, PopupUIItemSell_Callback);
						// The dimming panel is shown again because the sell window sits on top of
						// this screen.
						PnGradation.SetActive(true);
					}
				}
				break;
			case PopupUI_ItemMenu.CommandType.Equipment_Evolution:
				MainCtrl.OnClickItemEvolutionMng();
				break;
			case PopupUI_ItemMenu.CommandType.Badge_Combine:
				{
					UIItemData combineItem = PopupUI_ItemMenu.ItemData;

					if (combineItem != null)
					{
						MainCtrl.OnClick_BadgeCombineUI(combineItem);
					}
				}
				break;
			}
		}
		else
		{
			// Badge_Smelt arrives with a false result, and the list is patched rather than
			// rebuilt: the badge is removed if the filter now hides it, otherwise the rows are
			// redrawn.
			state = State.None;

			switch (Singleton_PrefabUI<PopupUI_ItemMenu>.instance.ResultCmdType)
			{
			case PopupUI_ItemMenu.CommandType.Badge_Smelt:
				{
					UIItemData tempItem = PopupUI_ItemMenu.ItemData;

					if (null != tempItem)
					{
						if (eBadgeFilterType == EBadgeFilterType.ShowSmeltOff
							&& tempItem.userItem.IsSmelt())
						{
							RemoveItemInSortedList(tempItem.userItem);
						}
						else
						{
							ItemDragPanel.Refresh(Mathf.CeilToInt(SortItemInfoList.Count / 4.0f));
						}
					}
				}
				break;
			}
		}
	}

	void PopupUIItemSell_Callback(bool bResult)
	{
		// ClearItem hands back the item the menu held. After a sale the item leaves the list;
		// after a cancelled sale it is removed only if it is a smelted badge shown under the
		// unsmelted filter.
		UIItemData tempItem = Singleton_PrefabUI<PopupUI_ItemMenu>.instance.ClearItem();

		if (bResult)
		{
			// 아이템 제거
			if (null != tempItem)
			{
				RemoveItemInSortedList(tempItem.userItem);
			}
		}
		else
		{
			if (eHeroUIType == UIItemHeroList.EUIType.BadgeBox)
			{
				if (eBadgeFilterType == EBadgeFilterType.ShowSmeltOff
					&& tempItem.userItem.IsSmelt())
				{
					RemoveItemInSortedList(tempItem.userItem);
				}
			}
		}

		PnGradation.SetActive(false);
	}

	/// <summary>
	/// Same dispatch as the item menu, for transcended items. The item to sell is read from
	/// PopupUI_ItemMenu.ItemData, and only a false result resets state.
	/// </summary>
	void PopupUITranscendItem_Callback(bool bResult)
	{
		PnGradation.SetActive(false);

		if (bResult)
		{
			switch (Singleton_PrefabUI<PopupUI_TranscendItemMenu>.instance.ResultCmdType)
			{
			case PopupUI_TranscendItemMenu.CommandType.Equipment_Equip:
				OnEquipItem();
				break;
			case PopupUI_TranscendItemMenu.CommandType.Equipment_Unequip:
				OnUnEquipItem();
				break;
			case PopupUI_TranscendItemMenu.CommandType.Equipment_Enchant:
				MainCtrl.OnClickItemEnchantMng();
				break;
			case PopupUI_TranscendItemMenu.CommandType.Equipment_Divide:
				MainCtrl.OnClickItemDivideMng();
				break;
			case PopupUI_TranscendItemMenu.CommandType.Equipment_Smelt:
				MainCtrl.OnClickItemSmeltMng();
				break;
			case PopupUI_TranscendItemMenu.CommandType.Equipment_Sell:
				{
					UIItemData sellItem = PopupUI_ItemMenu.ItemData;

					if (sellItem != null)
					{
						Singleton_PrefabUI<PopupUI_ItemSell>.instance.OpenWindow(sellItem, PopupUIItemSell_Callback);
						PnGradation.SetActive(true);
					}
				}
				break;
			}
		}
		else
		{
			state = State.None;
		}
	}

	public void MoveShopUI()
	{
		// Does nothing when the shop is already on top of the screen stack; otherwise opens the
		// shop on its first tab through the lobby controller's OnClickShopUI.
		if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop)
		{
			return;
		}
		
		ShopUI shopUIobj = this.transform.parent.FindChild("ShopUI").GetComponent<ShopUI>();
		shopUIobj.SetInitTabNum(0);

		GameObject CtrlObj = GameObject.Find("MainLobbyController");
		CtrlObj.SendMessage("OnClickShopUI");

	}
	#endregion

	#region Expand Inventory

	UISprite SpEquipmentInvenExpand = null;
	UISprite SpBadgeInvenExpand = null;

	TweenColor twEquipmentInvenExpandAlarm = null;
	TweenColor twBadgeInvenExpandAlarm = null;

	/// <summary>
	/// Ignored in the tutorial; otherwise asks to expand the equipment inventory, and the answer
	/// arrives in MessageBoxInvenExpand.
	/// </summary>
	void OnClickEquipmentInvenPlus()
	{
		if (PopupUI_Tutorial.IsTutorial())
		{
			return;
		}
		Singleton_PrefabUI<PopupMessageBox_InvenExpand>.instance.MessageBox(PopupMessageBox_InvenExpand.EInvenBoxType.EquipmentInven, MessageBoxInvenExpand);
	}

	/// <summary>
	/// Badge counterpart of OnClickEquipmentInvenPlus.
	/// </summary>
	void OnClickBadgeInvenPlus()
	{
		if (PopupUI_Tutorial.IsTutorial())
		{
			return;
		}

		Singleton_PrefabUI<PopupMessageBox_InvenExpand>.instance.MessageBox(PopupMessageBox_InvenExpand.EInvenBoxType.BadgeInven, MessageBoxInvenExpand);
	}

	/// <summary>
	/// After a successful expansion, the count label and alarm are refreshed for whichever box is
	/// shown.
	/// </summary>
	void MessageBoxInvenExpand(bool bResult)
	{
		if (bResult)
		{
			if (eHeroUIType == UIItemHeroList.EUIType.EquipmentBox)
			{
				UpdateItemCount();
				UpdateEquipmentInvenExpandAlarm();
			}
			else
			{
				UpdateBadgeCount();
				UpdateBadgeInvenExpandAlarm();
			}
		}
	}
	#endregion

    /// <summary>
    /// Found in InitUI under the item panel, and hidden during the tutorial.
    /// </summary>
    GameObject GotoShopButton = null;

    /// <summary>
    /// Collects, once, the shop entries that item shops link to through FreeTimeIndex. It then
    /// checks every 5 seconds and shows LbFreePick while any of them can be used free. It runs
    /// until the object is deactivated or destroyed.
    /// </summary>
    IEnumerator CheckFreeShopCool()
    {
        List<ResShop> ListShop = new List<ResShop>();
        foreach (KeyValuePair<int, ResShop> shop in ResouceManager.instance.GetResShopDic())
        {
            if (shop.Value.BuyType == ResShop.EBuyType.Item)
            {
                // Only entries with a positive FreeTimeIndex add a linked entry to the list.
                if (shop.Value.FreeTimeIndex > 0)
                {
                    ResShop FreeRes = ResouceManager.instance.GetResShop(shop.Value.FreeTimeIndex);
                    ListShop.Add(FreeRes);
                }
            }
        }

        GameObject LbFreePick = GotoShopButton.transform.FindChild("LbFreePick").gameObject;
        
        while (true)
        {
            bool bActive = false;
            for (int i = 0; i < ListShop.Count; i++)
            {
                if (Singleton <AccountInfo>.instance.CheckCanUseFreeShop(ListShop[i]) == true)
                {
                    bActive = true;
                    break;
                }
            }

            // activeSelf is checked first so SetActive is called only when the label's state
            // changes.
            if (bActive == true)
            {
                if (LbFreePick.activeSelf == false)
                {
                    LbFreePick.SetActive(true);
                }
            }
            else
            {
                if (LbFreePick.activeSelf == true)
                {
                    LbFreePick.SetActive(false);
                }
            }

            yield return new WaitForSeconds(5);
        }
    }
}
