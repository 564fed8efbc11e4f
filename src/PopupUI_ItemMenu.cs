/*
 * Shows one owned item, either equipment or a badge, in a popup with its name, enchant level,
 * grade sprites and stats, and turns the player's button choice into a CommandType result. Each
 * action handler checks its conditions, shows a message box and returns if a check fails, and
 * otherwise stores its command in eCmdType and closes the window, so the caller reads
 * ResultCmdType and ItemData from its result delegate. Badge smelting is the exception: it opens
 * PopupUI_BadgeSmelt, sends the smelt request itself, and plays a blacksmith hammering sequence
 * before redrawing the badge. SelectedItem is static, so every instance and caller shares the
 * current selection.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class PopupUI_ItemMenu : Singleton_PrefabUI<PopupUI_ItemMenu>
{
	/// <summary>
	/// Result of the popup. OpenWindow resets it to None, and it stays None when the window is
	/// closed without choosing an action.
	/// </summary>
	public enum CommandType
	{
		Equipment_Equip = 0,
		Equipment_Unequip,
		Equipment_Enchant,
		Equipment_Divide,
		Equipment_Smelt,
		Equipment_Sell,
		Equipment_Evolution,
        Equipment_Transced,
		
		Badge_Equip,
		Badge_Unequip,
		Badge_Smelt,
		Badge_Sell,
		Badge_Combine,

		None
	}

	/// <summary>
	/// The getter is private, so outside code reads the selection through ItemData.
	/// </summary>
	public static UIItemData SelectedItem { private get; set; }
	/// <summary>
	/// Returns the selection only while the account still holds it. Equipment is looked up in
	/// equipments and anything else in badgeList, both by UID, so an item that was sold or consumed
	/// yields null.
	/// </summary>
	public static UIItemData ItemData
	{
		get	
		{
			if ( SelectedItem != null )
			{
				if ( SelectedItem.IsEquipmentItem() )
				{
					if ( SelectedItem.userItem != null && AccountInfo.instance.equipments.ContainsKey(SelectedItem.userItem.GetUID()) )
						return SelectedItem;
				}
				else
				{
					if ( SelectedItem.userItem != null && AccountInfo.instance.badgeList.ContainsKey(SelectedItem.userItem.GetUID()) )
						return SelectedItem;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Set by the click handlers just before CloseWindow, so it is already final when the result
	/// delegate runs.
	/// </summary>
	CommandType eCmdType;
	public CommandType ResultCmdType { get { return eCmdType; } }

	/// <summary>
	/// Indexed by option slot. Init fills both arrays, and RefreshBadgeInfo shows only as many rows
	/// as the badge has options.
	/// </summary>
	UILabel[]	LbOptionName = new UILabel[BadgeInfo.MAX_OPTION_COUNT];
	UILabel[] 	LbOptionValue = new UILabel[BadgeInfo.MAX_OPTION_COUNT];

	UIStatusLabel	ItemPopupStatus;
	UILabel LbPopupItemName;
	UILabel LbPopupItemEnchantLevel;
	UISprite SpPopupItemImage;
	UISprite SpSellGradeBG;
	UISprite SP_EqItemGrade;
	
	UIButton	BtEquipButton;
	UILabel		LbEquipButton;

	GameObject GmPopupEquipmentGroup;
	GameObject GmPopupBadgeGroup;
	GameObject GmPopupSmeltGroup;
	GameObject GmPopupStatValueGroup;
	GameObject GmHammerHitEffect;
	UISlider PgSmeltValue;
	UILabel LbSmeltBadgeTip;

	/// <summary>
	/// Set only after a successful badge smelt reply and cleared when a badge is opened; OnClose
	/// uses it to report Badge_Smelt.
	/// </summary>
	bool bChkBadgeSmelt = false;

    /// <summary>
    /// Tutorial lock widgets. GoLock holds the overlays, and each Bl* overlay covers the matching
    /// button while its step is still closed.
    /// </summary>
    private TooltipWithTitle ToolTip = null;
    private UIButton BtEvolution = null;
    private UIButton BtDivide = null;
    private UIButton BtSmelt = null;
    private GameObject GoLock = null;
    private GameObject BlEvolution = null;
    private GameObject BlDivide = null;
    private GameObject BlSmelt = null;

	/// <summary>
	/// Hands back the previous selection and clears it, so ItemData returns null afterwards.
	/// </summary>
	public UIItemData ClearItem()
	{
		UIItemData PrevItem = SelectedItem;
		SelectedItem = null;
		return PrevItem;
	}

	/// <summary>
	/// Caches every widget by its fixed hierarchy path, so a renamed child throws when Init runs.
	/// Option labels get two-digit, one-based names: slot 0 becomes "LB_StatusValue01" and
	/// "LB_StatusKey01". The transcend button is hidden here when that content is closed, and the
	/// popup starts inactive.
	/// </summary>
	public override void Init()
	{
        Transform AnthorCenter = transform.FindChild("Anchor_Center/Panel/ItemPopupRoot");

		GmPopupEquipmentGroup = AnthorCenter.FindChild("EquipmentGroup").gameObject;
		GmPopupBadgeGroup = AnthorCenter.FindChild("BadgeGroup").gameObject;
		GmPopupSmeltGroup = GmPopupBadgeGroup.transform.FindChild("SmeltGroup").gameObject;
		GmPopupStatValueGroup = GmPopupBadgeGroup.transform.FindChild("StatValueGroup").gameObject;
		PgSmeltValue =  GmPopupSmeltGroup.transform.FindChild("PG_SmeltValue").GetComponent<UISlider>();

		LbPopupItemName = AnthorCenter.FindChild("LB_ItemName").GetComponent<UILabel>();

		ItemPopupStatus =  AnthorCenter.FindChild("EquipmentGroup/ItemPopupStatus").GetComponent<UIStatusLabel>();
		SpPopupItemImage = AnthorCenter.FindChild("SP_ItemImage").GetComponent<UISprite>();

		LbPopupItemEnchantLevel = SpPopupItemImage.transform.FindChild("LB_ItemEnchantLevel").GetComponent<UILabel>();

		SP_EqItemGrade = AnthorCenter.FindChild("SP_EqItemGrade").GetComponent<UISprite>();
		SpSellGradeBG = AnthorCenter.FindChild("SP_GradeBG").GetComponent<UISprite>();

		BtEquipButton = AnthorCenter.FindChild("BT_ItemEquip").GetComponent<UIButton>();
		LbEquipButton = BtEquipButton.transform.FindChild("LB_ItemEquip").GetComponent<UILabel>();

		LbSmeltBadgeTip = GmPopupBadgeGroup.transform.FindChild("LB_SmeltTip").GetComponent<UILabel>();

		for ( int iCnt = 0; iCnt < BadgeInfo.MAX_OPTION_COUNT; iCnt++ )
		{
			// The stringBuilder is shared, so it is emptied before each use and again after the
			// loop.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("StatValueGroup/LB_StatusValue{0:D2}", iCnt + 1);
			LbOptionValue[iCnt] = GmPopupBadgeGroup.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>();

			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("StatValueGroup/LB_StatusKey{0:D2}", iCnt + 1);
			LbOptionName[iCnt] = GmPopupBadgeGroup.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>();
		}
		Utility.Game.stringBuilder.Length = 0;

        ToolTip = transform.FindChild("Anchor_Center/Panel_ToolTip").GetComponent<TooltipWithTitle>();
        GoLock = transform.FindChild("Anchor_Center/Panel/ItemPopupRoot/EquipmentGroup/RightBlock").gameObject;
        BtEvolution = GmPopupEquipmentGroup.transform.FindChild("BT_ItemSum").GetComponent<UIButton>();
        BtSmelt = GmPopupEquipmentGroup.transform.FindChild("BT_ItemSmelt").GetComponent<UIButton>();
        BtDivide = GmPopupEquipmentGroup.transform.FindChild("BT_ItemDivide").GetComponent<UIButton>();
        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_Item_Transcendence))
        {
            GmPopupEquipmentGroup.transform.FindChild("BT_ItemTransced").gameObject.SetActive(false);
        }
        BlEvolution = GoLock.transform.FindChild("SpLock01").gameObject;
        BlSmelt = GoLock.transform.FindChild("SpLock02").gameObject;
        BlDivide = GoLock.transform.FindChild("SpLock03").gameObject;
        gameObject.SetActive(false);
	}

    /// <summary>
    /// CheckOpen returning 0 means the tutorial step is open. The smelt step gates both the divide
    /// and the smelt buttons. Overlay clicks are routed to this object so that OnClickBlock
    /// receives them.
    /// </summary>
    private void SetBlock()
    {
        int iOpenResult1 = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.ItemEvolution);
        int iOpenResult2 = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.ItemSmelt);
        bool bOpened1 = iOpenResult1 == 0;
        bool bOpened2 = iOpenResult2 == 0;
        BtEvolution.isEnabled = bOpened1;
        BtDivide.isEnabled = bOpened2;
        BtSmelt.isEnabled = bOpened2;
        UIButtonMessage[] aButtonMessage = GoLock.GetComponentsInChildren<UIButtonMessage>();
        for (int iCnt = 0; iCnt < aButtonMessage.Length; iCnt++) aButtonMessage[iCnt].target = gameObject;
        // Toggles an overlay only when its current state disagrees with the lock state.
        if (BlEvolution.activeSelf == bOpened1) BlEvolution.SetActive(!bOpened1);
        if (BlDivide.activeSelf == bOpened2) BlDivide.SetActive(!bOpened2);
        if (BlSmelt.activeSelf == bOpened2) BlSmelt.SetActive(!bOpened2);
    }

	/// <summary>
	/// InItemData is dereferenced at once and must not be null. The base window opens before the
	/// command is reset and the item is stored.
	/// </summary>
	public void OpenWindow( UIItemData InItemData, ResultDelegate InResultDelegate = null )
	{
		base.OpenWindow(InResultDelegate);

		eCmdType = CommandType.None;
		SelectedItem = InItemData;

        SetBlock();

		if ( SelectedItem.IsEquipmentItem() )
		{
			RefreshEquipmentInfo();
			UpdateEquipState();
		}
		else
		{
			// Each badge opening starts with no smelt recorded.
			bChkBadgeSmelt = false;
			RefreshBadgeInfo();
		}
	}

	public override void CloseWindow(bool bConfirm = true)
	{
		base.CloseWindow(bConfirm);
	}

	/// <summary>
	/// Clears onClick before adding a handler, so repeated openings never stack equip and unequip
	/// handlers. When the item is already equipped and a tutorial is running, the tutorial moves on
	/// one step.
	/// </summary>
	void UpdateEquipState()
	{
		BtEquipButton.gameObject.SetActive(true);

		if (SelectedItem.userItem.IsEquip())
		{
            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }

			BtEquipButton.onClick.Clear();
			BtEquipButton.onClick.Add(new EventDelegate(this, "OnClickUnEquip"));
			LbEquipButton.text = Localization.Get("UnEquip");
		}
		else
		{
			BtEquipButton.onClick.Clear();
			BtEquipButton.onClick.Add(new EventDelegate(this, "OnClickEquip"));
			LbEquipButton.text = Localization.Get("Equip");
		}
	}

	/// <summary>
	/// Reads exactly stats[0] and stats[1] after RefreshStatData, so the item needs at least two
	/// stat entries.
	/// </summary>
	void RefreshEquipmentInfo()
	{
		SelectedItem.RefreshStatData();
		RefreshItemInfo();

		GmPopupEquipmentGroup.SetActive(true);
		GmPopupBadgeGroup.SetActive(false);

		LbPopupItemEnchantLevel.gameObject.SetActive(true);
		
		string[] Stat = new string[2];
		string[] Value = new string[2];
		float[] Percent = new float[2];
		Stat[0] = SelectedItem.stats[0].KeyName;
		Stat[1] = SelectedItem.stats[1].KeyName;
		Value[0] = SelectedItem.stats[0].StatusValue;
		Value[1] = SelectedItem.stats[1].StatusValue;
		Percent[0] = SelectedItem.stats[0].OptionGauge;
		Percent[1] = SelectedItem.stats[1].OptionGauge;
		ItemPopupStatus.ChangeKey(Stat);
		ItemPopupStatus.SetValue(Value);
		ItemPopupStatus.SetOptionGauage(Percent);
	}

	/// <summary>
	/// A smelted badge shows its option rows and the equip button. An unsmelted badge shows only
	/// the smelt tip, and its equip button is hidden.
	/// </summary>
	void RefreshBadgeInfo()
	{
		GmPopupEquipmentGroup.SetActive(false);
		GmPopupBadgeGroup.SetActive(true);
		RefreshItemInfo();

		LbPopupItemEnchantLevel.gameObject.SetActive(false);

		if (SelectedItem.userItem.IsSmelt())
		{
			GmPopupStatValueGroup.SetActive(true);
			GmPopupSmeltGroup.SetActive(false);

			BadgeInfo userBadgeInfo = (BadgeInfo)SelectedItem.userItem;
			int iCnt;
			// Fills one row per option. Rows whose option skill is graded Rare get the rare
			// colour.
			for ( iCnt = 0; iCnt < userBadgeInfo.OptionCount; iCnt++)
			{
				ItemOptionInfo option = userBadgeInfo.OptionList[iCnt];

				Utility.Game.EItemStatus eOptionType = option.Option_TypeForDisplay;

				LbOptionName[iCnt].cachedGameObject.SetActive(true);
				LbOptionValue[iCnt].cachedGameObject.SetActive(true);

				LbOptionName[iCnt].text = Utility.Game.GetOptionName(eOptionType);
				LbOptionValue[iCnt].text = userBadgeInfo.GetValueText(iCnt);

				ResOptionSkill eOptionSkill = ResouceManager.instance.GetOptionSkill(eOptionType);

				if ( eOptionSkill != null && eOptionSkill.opType == ResOptionSkill.eOptionGrade.Rare)
					LbOptionName[iCnt].color = Utility.Game.ITEM_STAT_RARE_COLOR;
				else
					LbOptionName[iCnt].color = Utility.Game.ITEM_STAT_NORMAL_COLOR;
			}

			Utility.Game.stringBuilder.Length = 0;

			// Carries on from where the first loop stopped. With two options, rows 0 and 1 stay
			// visible and every later row is hidden.
			for ( ; iCnt < BadgeInfo.MAX_OPTION_COUNT; iCnt++)
			{
				LbOptionName[iCnt].cachedGameObject.SetActive(false);
				LbOptionValue[iCnt].cachedGameObject.SetActive(false);
			}
			LbSmeltBadgeTip.cachedGameObject.SetActive(false);
			// Smelted badges reuse the equipment equip/unequip binding, so they report
			// Equipment_Equip or Equipment_Unequip.
			UpdateEquipState();
		}
		else
		{
			GmPopupSmeltGroup.SetActive(false);
			GmPopupStatValueGroup.SetActive(false);
			LbSmeltBadgeTip.cachedGameObject.SetActive(true);
			BtEquipButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the parts shared by both item kinds. An enchant of 3 gives the label "+3", and both
	/// grade sprites also depend on whether the item is transcended.
	/// </summary>
	void RefreshItemInfo()
	{
		LbPopupItemName.text = SelectedItem.itemRes.ItemName;

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat("+{0}", SelectedItem.Enchant);
		LbPopupItemEnchantLevel.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;

		SpPopupItemImage.spriteName = SelectedItem.itemRes.ItemIconName;
		SP_EqItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(SelectedItem.Grade, SelectedItem.userItem.IsTranscend());
		SpSellGradeBG.spriteName = Utility.Game.GetSpNameGradeBG(SelectedItem.Grade, SelectedItem.userItem.IsTranscend());
	}

	/// <summary>
	/// Closes with bConfirm false. After a successful smelt it still reports Badge_Smelt so the
	/// caller picks up the changed badge.
	/// </summary>
	public void OnClose()
	{
		if ( SelectedItem.userItem.GetType() == Itemable.EType.Badge && bChkBadgeSmelt )
			eCmdType = CommandType.Badge_Smelt;

		CloseWindow(false);
	}

	public void OnClickEquip()
	{
		eCmdType = CommandType.Equipment_Equip;
		CloseWindow();
	}

	public void OnClickUnEquip()
	{
		eCmdType = CommandType.Equipment_Unequip;
		CloseWindow();
	}

	/// <summary>
	/// Enchant 7 is the highest level accepted; anything above 6 gets the MaxEnchant message
	/// instead.
	/// </summary>
	public void OnClickEquipmentEnchant()
	{
		if ( SelectedItem.userItem.GetEnchant() > 6 )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MaxEnchant"));
			return;
		}

		eCmdType = CommandType.Equipment_Enchant;
		CloseWindow();
	}

	/// <summary>
	/// Refused while any hero is wearing the item.
	/// </summary>
	public void OnClickEquipmentDivide()
	{
		if ( AccountInfo.instance.GetHeroInfoByEquipment(SelectedItem.userItem.GetUID()) != null )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemNotDivide"));
			return;
		}

		eCmdType = CommandType.Equipment_Divide;
		CloseWindow();
	}

	public void OnClickEquipmentSmelt()
	{
		eCmdType = CommandType.Equipment_Smelt;
		CloseWindow();
	}

	/// <summary>
	/// Needs the item unworn, grade at most 5 and enchant at least 7. Grade 5 at +7 passes, while
	/// grade 6 or +6 is refused with its own message.
	/// </summary>
	public void OnClickEquipmentEvolution()
	{
		if ( AccountInfo.instance.GetHeroInfoByEquipment(SelectedItem.userItem.GetUID()) != null )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemNotEvolution"));
			return;
		}

		if ( SelectedItem.userItem.GetGrade() > 5)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemCantCombine6Grade"));
			return;
		}

		if ( SelectedItem.userItem.GetEnchant() < 7)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemNotEvolution2"));
			return;
		}

		eCmdType = CommandType.Equipment_Evolution;
		CloseWindow();
	}

	public void OnClickEquipmentSell()
	{
		if ( SelectedItem.userItem.IsEquip() )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("EquipItemNotSell"));
			return;
		}

		eCmdType = CommandType.Equipment_Sell;
		CloseWindow();
	}

    /// <summary>
    /// The reverse of evolution's grade rule: the item must be unworn, grade 6 or higher and at +7
    /// or above.
    /// </summary>
    public void OnClickEquipmentTransced()
    {
        if (SelectedItem.userItem.IsEquip())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorTranscendItemEquippedItem"));
            return;
        }

        if (SelectedItem.userItem.GetGrade() < 6 || SelectedItem.userItem.GetEnchant() < 7f)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorTranscendItemNoCondition"));
            return;
        }

        eCmdType = CommandType.Equipment_Transced;
        CloseWindow();
    }

	/// <summary>
	/// This popup stays open while PopupUI_BadgeSmelt is shown. The rest of the flow continues in
	/// PopupUIBadgeSmeltCallback.
	/// </summary>
	public void OnClickBadgeSmelt()
	{
		if ( SelectedItem.userItem.IsSmelt() )	{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorAleadySmeltedBadge"));
			return;
		}

		Singleton_PrefabUI<PopupUI_BadgeSmelt>.instance.OpenWindow(SelectedItem, new ResultDelegate(PopupUIBadgeSmeltCallback));
	}

	/// <summary>
	/// Does nothing when the smelt popup was cancelled. Unless animation skipping is on, it shows
	/// the smith model at a fixed camera pose, switches to the progress bar at 0, and hooks the
	/// model's animation notifies before sending the request.
	/// </summary>
	public void PopupUIBadgeSmeltCallback(bool bResult)
	{
		if ( bResult )
		{
			if (!Utility.Game.IsAnimEffectSkip())
			{
				Hero3DViewer.instance.SetModel(Utility.Game.SMITH_MODEL_ID);
				GmPopupStatValueGroup.SetActive(false);
				GmPopupSmeltGroup.SetActive(true);

				PgSmeltValue.sliderValue = 0;

				GameObject ModelInstance = Hero3DViewer.instance.GetModel();
				if ( ModelInstance != null )
				{
					ModelInstance.transform.localPosition = new Vector3(0.07f, 2.2f, -9.37f);
					ModelInstance.transform.localRotation = Quaternion.Euler(7.8f, 19.28f, 1.31f);
					SmeltAnimNotify notify = ModelInstance.transform.GetComponent<SmeltAnimNotify>();
					if ( notify != null )
					{
						notify.deleAnimSmeltEnd = NotifyAnimSmeltEnd;
						notify.deleAnimSmeltProgress = NotifyAnimSmeltProgress;
					}

					// Cached for NotifyAnimSmeltEnd. It is assigned only here, when the model
					// exists and animations are not skipped.
					GmHammerHitEffect = ModelInstance.transform.FindChild("Bip001/Bip001 Prop3/7030_Blacksmith_spark").gameObject;
					GmHammerHitEffect.SetActive(false);
				}
			}

			WebProtocol_ItemSmelt p = (WebProtocol_ItemSmelt)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemSmelt));
			if(p != null)
			{
				p.reqType = WebProtocol_ItemSmelt.EReqType.Badge;
				p.itemUID = SelectedItem.userItem.GetUID();
				p.Request(AckBadgeSmelt, AckBadgeSmelt);
				// Recorded when the request is sent, before the reply arrives.
				eCmdType = CommandType.Badge_Smelt;
			}
		}
	}

	/// <summary>
	/// On success every button is disabled until SmeltEffectFinished turns them back on. The first
	/// progress step then starts, either the first hammer swing or, when skipping, straight to the
	/// finish.
	/// </summary>
	void AckBadgeSmelt(int iErrorCode)
	{
		if ( iErrorCode == 0 )
		{
			SelectedItem.RefreshItemDisplay();
			UIButton.DisableAll = true;
			bChkBadgeSmelt = true;
			NotifyAnimSmeltProgress();
		}
	}

	/// <summary>
	/// Ignored while the smelt popup is still open.
	/// </summary>
	public void OnClickBadgeSell()
	{
		if ( Singleton_PrefabUI<PopupUI_BadgeSmelt>.instance.gameObject.activeSelf )
			return;

		if ( SelectedItem.userItem.IsEquip() )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("EquipItemNotSell"));
			return;
		}

		eCmdType = CommandType.Badge_Sell;
		CloseWindow();
	}

	/// <summary>
	/// Keeps swinging while the bar is below 0.6. Each hit adds 0.34, so from 0 two hits reach
	/// 0.68, and the next progress notify returns the model to Idle and starts the finish.
	/// </summary>
	public void NotifyAnimSmeltProgress()
	{
		if (Utility.Game.IsAnimEffectSkip())
		{
			StartCoroutine(SmeltEffectFinished());
		}
		else
		{
			if (PgSmeltValue.sliderValue < 0.6f)
			{
				Hero3DViewer.instance.GetModel().animation.CrossFade("Attack");
			}
			else
			{
				StartCoroutine(SmeltEffectFinished());
				Hero3DViewer.instance.GetModel().animation.CrossFade("Idle");
			}
		}
		
	}

	/// <summary>
	/// Called by the model's animation notify on each hammer hit. It shows the spark, plays the hit
	/// sound and advances the bar.
	/// </summary>
	public void NotifyAnimSmeltEnd()
	{
		GmHammerHitEffect.SetActive(true);
		SoundManager.instance.Active(null, "Sound_Ui_lobby_normal_hammering");
		PgSmeltValue.value = PgSmeltValue.value + 0.34f;
	}

	/// <summary>
	/// After one second it plays the light and sound, re-enables the buttons and redraws the badge,
	/// which now shows its options.
	/// </summary>
	IEnumerator SmeltEffectFinished()
	{
		yield return new WaitForSeconds(1f);

		UIEffectManager.instance.PlayLight();
		SoundManager.instance.Active(null, "Sound_Ui_lobby_achievement");
		UIButton.DisableAll = false;
		RefreshBadgeInfo();
	}

	/// <summary>
	/// Refused while worn or at grade 6 and above.
	/// </summary>
	public void OnClickBadgeCombine()
	{
		if ( Singleton_PrefabUI<PopupUI_BadgeSmelt>.instance.gameObject.activeSelf )
			return;

		if ( SelectedItem.userItem.IsEquip() )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemNotCombine"));
			return;
		}
		if ( SelectedItem.userItem.GetGrade() >= 6 )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("BadgeCombineNotice04"));
			return;
		}

		eCmdType = CommandType.Badge_Combine;
		CloseWindow();
	}

    /// <summary>
    /// TabIndex 1 is the evolution lock; 2 and 3 share the smelt step, and the tooltip appears at
    /// the smelt button. Only these three values set a position.
    /// </summary>
    public void OnClickBlock(GameObject go)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        int iState = 0;
        Transform tsShowPos = null;
        switch (go.GetComponent<UIButtonTabIndex>().TabIndex)
        {
            case 1:
                iState = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.ItemEvolution);
                tsShowPos = BtEvolution.transform;
                break;
            case 2:
            case 3:
                iState = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.ItemSmelt);
                tsShowPos = BtSmelt.transform;
                break;
        }
        // Turns the CheckOpen value into a stage label with three stages per chapter. A value of 7
        // becomes 5, which gives "2-3".
        iState -= 2;
        sb.Append(Localization.Get("UITopInfoStoryTitle"));
        sb.AppendFormat(" {0}-{1}", iState / 3 + 1, iState % 3 + 1);
        string sText1 = sb.ToString();
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("AfterComplete"), sText1);
        string sText2 = sb.ToString();
        sb.Length = 0;
        // Reparents the tooltip to the locked button and places it 150 units to the left.
        ToolTip.gameObject.transform.parent = tsShowPos;
        ToolTip.gameObject.transform.localPosition = new Vector3(-150f, 0f, 0f);
        ToolTip.gameObject.transform.localRotation = Quaternion.identity;
        ToolTip.gameObject.transform.localScale = Vector3.one;
        ToolTip.ShowTooltip(sText2, Localization.Get("CanUse"), 3f, 4f);
    }
}
