/// <summary>
/// Shows a popup menu for one transcended equipment item and reports which action the player
/// picked. Init runs once: it caches the child widgets, writes the locked-option messages and hides
/// the popup. OpenWindow resets the chosen command to None. It then fills the item's name, enchant
/// level, grade sprites, two main stats and up to three extra option rows from
/// PopupUI_ItemMenu.ItemData, and wires the equip button to equip or unequip. Each click handler
/// either shows a confirm message box and leaves the popup open, or stores a CommandType and closes
/// with confirm true, so the caller reads ResultCmdType after the close.
/// </summary>
public class PopupUI_TranscendItemMenu : Singleton_PrefabUI<PopupUI_TranscendItemMenu>
{
	public enum CommandType
	{
		Equipment_Equip,
		Equipment_Unequip,
		Equipment_Enchant,
		Equipment_Divide,
		Equipment_Smelt,
		Equipment_Sell,
		None
	}

	/// <summary>
	/// Holds the action picked during the current opening; OpenWindow resets it to None, so closing
	/// through OnClose reports None.
	/// </summary>
	private PopupUI_TranscendItemMenu.CommandType eCmdType;

	private global::UIStatusLabel ItemPopupStatus;

	private global::UILabel LbPopupItemName;

	private global::UILabel LbPopupItemEnchantLevel;

	private global::UISprite SpPopupItemImage;

	private global::UISprite SpSellGradeBG;

	private global::UISprite SP_EqItemGrade;

	private global::UISprite SP_EventMark;

	private global::UIButton BtEquipButton;

	private global::UILabel LbEquipButton;

	/// <summary>
	/// These three arrays are filled and read with the same index, one entry per extra option row,
	/// so they must keep the same length.
	/// </summary>
	private global::UILabel[] LbNoOpenAddOption = new global::UILabel[3];

	private global::UILabel[] LbAddOptionName = new global::UILabel[3];

	private global::UILabel[] LbAddOptionValue = new global::UILabel[3];

	public PopupUI_TranscendItemMenu.CommandType ResultCmdType
	{
		get
		{
			return this.eCmdType;
		}
	}

	public override void Init()
	{
		// Every path below must match the prefab hierarchy; if a child is missing, FindChild
		// returns null and the chained GetComponent call throws.
		global::UnityEngine.Transform transform = base.transform.FindChild("Anchor_Center/Panel/ItemPopupRoot");
		this.LbPopupItemName = transform.FindChild("LB_ItemName").GetComponent<global::UILabel>();
		this.ItemPopupStatus = transform.FindChild("EquipmentGroup/ItemPopupStatus").GetComponent<global::UIStatusLabel>();
		this.SpPopupItemImage = transform.FindChild("SP_ItemImage").GetComponent<global::UISprite>();
		this.LbPopupItemEnchantLevel = this.SpPopupItemImage.transform.FindChild("LB_ItemEnchantLevel").GetComponent<global::UILabel>();
		this.SP_EqItemGrade = transform.FindChild("SP_EqItemGrade").GetComponent<global::UISprite>();
		this.SpSellGradeBG = transform.FindChild("SP_GradeBG").GetComponent<global::UISprite>();
		this.SP_EventMark = transform.FindChild("SP_EventMark").GetComponent<global::UISprite>();
		this.BtEquipButton = transform.FindChild("BT_ItemEquip").GetComponent<global::UIButton>();
		this.LbEquipButton = this.BtEquipButton.transform.FindChild("LB_ItemEquip").GetComponent<global::UILabel>();
		for (int i = 0; i < this.LbAddOptionName.Length; i++)
		{
			// The string builder is shared through Utility.Game, so it is cleared before each use
			// and again after the loops.
			global::Utility.Game.stringBuilder.Length = 0;
			// The D2 format gives two-digit group names: i = 0, 1, 2 yields AddStatusGroup01,
			// AddStatusGroup02 and AddStatusGroup03.
			global::Utility.Game.stringBuilder.AppendFormat("AddStatusGroup{0:D2}", i + 1);
			global::UnityEngine.Transform transform2 = this.ItemPopupStatus.transform.FindChild(global::Utility.Game.stringBuilder.ToString());
			this.LbAddOptionName[i] = transform2.FindChild("LB_StatusKey").GetComponent<global::UILabel>();
			this.LbAddOptionValue[i] = transform2.FindChild("LB_StatusValue").GetComponent<global::UILabel>();
			this.LbNoOpenAddOption[i] = transform2.FindChild("LB_NotOpenMessage").GetComponent<global::UILabel>();
			// Locked messages start hidden; RefreshEquipmentInfo shows them only for rows that
			// have no option.
			this.LbNoOpenAddOption[i].cachedGameObject.SetActive(false);
		}
		global::Utility.Game.stringBuilder.Length = 0;
		// Row j's locked message takes array[j] as the argument of the localized
		// EquipmentOpenOptionCondtion format, so rows 0, 1 and 2 get 0, 3 and 6.
		int[] array = new int[]
		{
			0,
			3,
			6
		};
		for (int j = 0; j < this.LbNoOpenAddOption.Length; j++)
		{
			global::Utility.Game.stringBuilder.Length = 0;
			global::Utility.Game.stringBuilder.AppendFormat(global::Localization.Get("EquipmentOpenOptionCondtion"), array[j]);
			this.LbNoOpenAddOption[j].text = global::Utility.Game.stringBuilder.ToString();
		}
		global::Utility.Game.stringBuilder.Length = 0;
		// The popup stays hidden until OpenWindow is called.
		base.gameObject.SetActive(false);
	}

	public void OpenWindow(global::PopupUI_TranscendItemMenu.ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		// The reset happens after base.OpenWindow, so a choice from an earlier opening is never
		// reported again.
		this.eCmdType = global::PopupUI_TranscendItemMenu.CommandType.None;
		// Locked messages are hidden again on each opening because RefreshEquipmentInfo only
		// switches them on and never off.
		for (int i = 0; i < this.LbNoOpenAddOption.Length; i++)
		{
			this.LbNoOpenAddOption[i].cachedGameObject.SetActive(false);
		}
		this.RefreshEquipmentInfo();
		this.UpdateEquipState();
	}

	public override void CloseWindow(bool bConfirm = true)
	{
		base.CloseWindow(bConfirm);
	}

	private void UpdateEquipState()
	{
		this.BtEquipButton.gameObject.SetActive(true);
		// Listeners are cleared before one is added, so only the handler that matches the current
		// equip state runs on a click.
		if (global::PopupUI_ItemMenu.ItemData.userItem.IsEquip())
		{
			this.BtEquipButton.onClick.Clear();
			this.BtEquipButton.onClick.Add(new global::EventDelegate(this, "OnClickUnEquip"));
			this.LbEquipButton.text = global::Localization.Get("UnEquip");
		}
		else
		{
			this.BtEquipButton.onClick.Clear();
			this.BtEquipButton.onClick.Add(new global::EventDelegate(this, "OnClickEquip"));
			this.LbEquipButton.text = global::Localization.Get("Equip");
		}
	}

	private void RefreshEquipmentInfo()
	{
		// The stats are refreshed first because stats[0] and stats[1] are read just below;
		// ItemData must hold at least two stats.
		global::PopupUI_ItemMenu.ItemData.RefreshStatData();
		this.RefreshItemInfo();
		this.LbPopupItemEnchantLevel.gameObject.SetActive(true);
		this.SP_EventMark.cachedGameObject.SetActive(false);
		string[] key = new string[]
		{
			global::PopupUI_ItemMenu.ItemData.stats[0].KeyName,
			global::PopupUI_ItemMenu.ItemData.stats[1].KeyName
		};
		string[] value = new string[]
		{
			global::PopupUI_ItemMenu.ItemData.stats[0].StatusValue,
			global::PopupUI_ItemMenu.ItemData.stats[1].StatusValue
		};
		float[] values = new float[]
		{
			global::PopupUI_ItemMenu.ItemData.stats[0].OptionGauge,
			global::PopupUI_ItemMenu.ItemData.stats[1].OptionGauge
		};
		this.ItemPopupStatus.ChangeKey(key);
		this.ItemPopupStatus.SetValue(value);
		this.ItemPopupStatus.SetOptionGauage(values);
		// An explicit cast yields null only when userItem is null; in that case the extra option
		// rows keep whatever they showed before.
		global::EquipmentInfo equipmentInfo = (global::EquipmentInfo)global::PopupUI_ItemMenu.ItemData.userItem;
		if (equipmentInfo != null)
		{
			int num = 0;
			// The rows show the last three option slots. For example, with MAX_OPTION_COUNT 5 and
			// four options, indexes 2 and 3 fill rows 0 and 1, and row 2 is locked.
			int num2 = global::EquipmentInfo.MAX_OPTION_COUNT - this.LbAddOptionValue.Length;
			global::Utility.Game.EItemStatus status = global::Utility.Game.EItemStatus.None;
			while (num2 < equipmentInfo.OptionList.Count)
			{
				status = equipmentInfo.OptionList[num2].Option_TypeForDisplay;
				this.LbAddOptionName[num].cachedGameObject.SetActive(true);
				this.LbAddOptionValue[num].cachedGameObject.SetActive(true);
				this.LbAddOptionName[num].text = global::Utility.Game.GetOptionName(status);
				this.LbAddOptionValue[num].text = equipmentInfo.GetValueText(num2);
				num2++;
				num++;
			}
			// Each row left without an option hides its name and value and shows its locked
			// message.
			for (; num < this.LbAddOptionName.Length; num++)
			{
				this.LbAddOptionName[num].cachedGameObject.SetActive(false);
				this.LbAddOptionValue[num].cachedGameObject.SetActive(false);
				this.LbNoOpenAddOption[num].cachedGameObject.SetActive(true);
			}
		}
	}

	private void RefreshItemInfo()
	{
		global::UIItemData itemData = global::PopupUI_ItemMenu.ItemData;
		this.LbPopupItemName.text = itemData.itemRes.ItemName;
		global::Utility.Game.stringBuilder.Length = 0;
		// The enchant level is shown with a plus sign, so an enchant of 3 displays as "+3".
		global::Utility.Game.stringBuilder.AppendFormat("+{0}", itemData.Enchant);
		this.LbPopupItemEnchantLevel.text = global::Utility.Game.stringBuilder.ToString();
		global::Utility.Game.stringBuilder.Length = 0;
		this.SpPopupItemImage.spriteName = itemData.itemRes.ItemIconName;
		// The grade icon and the background both depend on the grade and on whether the item is
		// transcended.
		this.SP_EqItemGrade.spriteName = global::Utility.Game.GetSpNameByGradeInLobby(itemData.Grade, itemData.userItem.IsTranscend());
		this.SpSellGradeBG.spriteName = global::Utility.Game.GetSpNameGradeBG(itemData.Grade, itemData.userItem.IsTranscend());
	}

	public void OnClose()
	{
		// Closing without confirming leaves eCmdType unchanged, which is None unless a handler set
		// it earlier.
		this.CloseWindow(false);
	}

	public void OnClickEquip()
	{
		this.eCmdType = global::PopupUI_TranscendItemMenu.CommandType.Equipment_Equip;
		this.CloseWindow(true);
	}

	public void OnClickUnEquip()
	{
		this.eCmdType = global::PopupUI_TranscendItemMenu.CommandType.Equipment_Unequip;
		this.CloseWindow(true);
	}

	public void OnClickEquipmentEnchant()
	{
		// Only an enchant above 6 is blocked with the MaxEnchant message; at exactly 6 the Enchant
		// command is still returned.
		if (global::PopupUI_ItemMenu.ItemData.userItem.GetEnchant() > 6f)
		{
			global::Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(global::MessageBoxType.MBT_Confirm, global::Localization.Get("MaxEnchant"), null, null, null, null, global::UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else
		{
			this.eCmdType = global::PopupUI_TranscendItemMenu.CommandType.Equipment_Enchant;
			this.CloseWindow(true);
		}
	}

	public void OnClickEquipmentDivide()
	{
		// Divide is refused while any hero holds this item, looked up by its UID; the popup stays
		// open behind the message box.
		if (global::Singleton<global::AccountInfo>.instance.GetHeroInfoByEquipment(global::PopupUI_ItemMenu.ItemData.userItem.GetUID()) != null)
		{
			global::Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(global::MessageBoxType.MBT_Confirm, global::Localization.Get("ItemNotDivide"), null, null, null, null, global::UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else
		{
			this.eCmdType = global::PopupUI_TranscendItemMenu.CommandType.Equipment_Divide;
			this.CloseWindow(true);
		}
	}

	public void OnClickEquipmentSmelt()
	{
		// Smelt has no precondition here and always closes with the Smelt command.
		this.eCmdType = global::PopupUI_TranscendItemMenu.CommandType.Equipment_Smelt;
		this.CloseWindow(true);
	}

	public void OnClickEquipmentSell()
	{
		// An equipped item cannot be sold: the EquipItemNotSell message appears and no command is
		// stored.
		if (global::PopupUI_ItemMenu.ItemData.userItem.IsEquip())
		{
			global::Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(global::MessageBoxType.MBT_Confirm, global::Localization.Get("EquipItemNotSell"), null, null, null, null, global::UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else
		{
			this.eCmdType = global::PopupUI_TranscendItemMenu.CommandType.Equipment_Sell;
			this.CloseWindow(true);
		}
	}
}
