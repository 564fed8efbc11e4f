/*
 * Detail popup for one inventory item, filled mostly for badges. OpenWindow stores the item in
 * SelectedItem. For equipment it only hides the event mark; for any other item, RefreshBadgeInfo
 * shows the badge group, calls RefreshItemInfo for the name, icon and grade sprites, and lists the
 * badge options once the badge has been smelted. ItemData hands the item out only while the
 * account still holds it, and ClearItem detaches it. Label text is built with the shared
 * Utility.Game.stringBuilder, whose Length is reset to 0 around each use.
 */
using UnityEngine;

/// <summary>
/// UIAboutUI 장비아이템정보 화면 세로
/// </summary>
public class PopupUI_ItemInfo : Singleton_PrefabUI<PopupUI_ItemInfo>
{
    #region PopupItemInfo

    private UILabel LbPopupItemName;
    private UILabel LbPopupItemEnchantLevel;
    private UISprite SpPopupItemImage;
    private UISprite SpSellGradeBG;
    private UISprite SP_EqItemGrade;

    private UIButton BtEquipButton;
    private UILabel LbEquipButton;

    //Popup ItemInfo Badge 상세보기
    private GameObject GmPopupBadgeGroup;
    private GameObject GmPopupStatValueGroup;
    /// <summary>
    /// One name label and one value label for each possible badge option, sized by
    /// BadgeInfo.MAX_OPTION_COUNT.
    /// </summary>
    private UILabel[] LbOptionName = new UILabel[BadgeInfo.MAX_OPTION_COUNT];
    private UILabel[] LbOptionValue = new UILabel[BadgeInfo.MAX_OPTION_COUNT];
    private UILabel LbSmeltBadgeTip;
    
    private UIItemData SelectedItem = null;

    // 이벤트 문장 표시용
    private UISprite SP_EventMark;
    /// <summary>
    /// Reset to false each time a non-equipment item is opened.
    /// </summary>
    private bool bChkBadgeSmelt;

    #endregion	// PopupItemInfo

    public UIItemData ItemData
    {
        // 인벤토리에서 아이템이 빠지거나 이펙트를 갱신하지 못할경우
        // 빠진 아이템 대신 인벤토리에 들어있던 정보와 비교하여 잘못된 이펙트가 나오는 문제 발생해
        // 이 부분에 체크를 추가함
        get 
        {
            // Looks up the item's UID in equipments for equipment and in badgeList for everything
            // else. An item the account no longer holds, or one with no userItem, yields null.
            if (SelectedItem != null)
            {
                if(SelectedItem.IsEquipmentItem())
                {
                    if (SelectedItem.userItem != null && Singleton<AccountInfo>.instance.equipments.ContainsKey(SelectedItem.userItem.GetUID()))
                        return SelectedItem;    
                }
                else
                {
                    if (SelectedItem.userItem != null && Singleton<AccountInfo>.instance.badgeList.ContainsKey(SelectedItem.userItem.GetUID()))
                        return SelectedItem;
                }
            }

            return null;
        }
    }

    // 위의 기능때문에 뜨지 못하는 아이템창이 발생했음
    // 인벤에 있는 아이템이 아닐경우 null처리가 되고 그럴경우 팝업이 나오지 못했음
    // 팝업만을 위해 일부러 그리 한것이 아니라 없는 아이템의 정보를 표시하려고 시도할 경우 null처리는 당연함.
    // 하지만 팝업이 날라가지 않도록 인스턴스를 지워줌
    public UIItemData ClearItem()
    {
        // Returns the stored item and clears SelectedItem, so later ItemData reads return null.
        UIItemData ret = SelectedItem;
        SelectedItem = null;
        return ret;
    }

    public override void Init()
    {
        Transform popupRoot = transform.FindChild("Anchor_Center/Panel/ItemPopupRoot");

        GmPopupBadgeGroup = popupRoot.FindChild("BadgeGroup").gameObject;
        GmPopupStatValueGroup = GmPopupBadgeGroup.transform.FindChild("StatValueGroup").gameObject;

        LbPopupItemName = popupRoot.FindChild("LB_ItemName").GetComponent<UILabel>();
        SpPopupItemImage = popupRoot.FindChild("SP_ItemImage").GetComponent<UISprite>();
        LbPopupItemEnchantLevel = SpPopupItemImage.transform.FindChild("LB_ItemEnchantLevel").GetComponent<UILabel>();
        SP_EqItemGrade = popupRoot.FindChild("SP_EqItemGrade").GetComponent<UISprite>();

        SP_EventMark = popupRoot.FindChild("SP_EventMark").GetComponent<UISprite>();

        SpSellGradeBG = popupRoot.FindChild("SP_GradeBG").GetComponent<UISprite>();

        BtEquipButton = popupRoot.FindChild("BT_ItemEquip").GetComponent<UIButton>();
        LbEquipButton = BtEquipButton.transform.FindChild("LB_ItemEquip").GetComponent<UILabel>();

        LbSmeltBadgeTip = GmPopupBadgeGroup.transform.FindChild("LB_SmeltTip").GetComponent<UILabel>();

        // Row labels are named with a two-digit, 1-based index, so i = 0 finds
        // StatValueGroup/LB_StatusValue01 and LB_StatusKey01.
        for (int i = 0; i < BadgeInfo.MAX_OPTION_COUNT; ++i)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("StatValueGroup/LB_StatusValue{0:D2}", i + 1);
            LbOptionValue[i] = GmPopupBadgeGroup.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("StatValueGroup/LB_StatusKey{0:D2}", i + 1);
            LbOptionName[i] = GmPopupBadgeGroup.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>();
        }

        Utility.Game.stringBuilder.Length = 0;

        // Hidden after setup so it appears only through OpenWindow.
        gameObject.SetActive(false);
    }

    public void OpenWindow(UIItemData InItemData, ResultDelegate InResultDelegate = null)
    {
        base.OpenWindow(InResultDelegate);

        SelectedItem = InItemData;

        // InItemData must not be null, because its type is read straight away.
        if( SelectedItem.IsEquipmentItem() )
        {
            SP_EventMark.cachedGameObject.SetActive(false);
        }
        else
        {
            bChkBadgeSmelt = false;

            RefreshBadgeInfo();
        }
    }

    public override void CloseWindow(bool bConfirm=true)
    {
        base.CloseWindow(bConfirm);
    }

    #region Refresh UI
    private void RefreshBadgeInfo()
    {
        // Badges have no enchant level or equip action, so those widgets are hidden after the
        // shared item info is filled.
        GmPopupBadgeGroup.SetActive(true);
        RefreshItemInfo();
        LbPopupItemEnchantLevel.gameObject.SetActive(false);
        BtEquipButton.gameObject.SetActive(false);

        Utility.Game.UpdateSpEventMarkIcon(SelectedItem.userItem.GetResID(), ref SP_EventMark);

        // For an unsmelted badge, the stat rows are hidden and the smelt tip is shown instead.
        if (SelectedItem.userItem.IsSmelt())
        {
            GmPopupStatValueGroup.SetActive(true);
            // This is reached only for non-equipment items, so userItem is taken as a BadgeInfo
            // here.
            var badge = (BadgeInfo)SelectedItem.userItem;
            int i = 0;
            // i carries over into the second loop: with OptionCount 2, rows 0 and 1 are filled and
            // every row from 2 up to MAX_OPTION_COUNT is hidden.
            for (; i < badge.OptionCount; ++i)
            {
                var statu = badge.OptionList[i];
                Utility.Game.EItemStatus type = statu.Option_TypeForDisplay;
                LbOptionName[i].cachedGameObject.SetActive(true);
                LbOptionValue[i].cachedGameObject.SetActive(true);
                LbOptionName[i].text = Utility.Game.GetOptionName(type);
                LbOptionValue[i].text = badge.GetValueText(i);

                ResOptionSkill resOptionSkill = ResouceManager.instance.GetOptionSkill(type);
                // Option names whose skill resource has Rare grade get the rare color; a missing
                // resource counts as normal.
                if (resOptionSkill != null && resOptionSkill.opType == ResOptionSkill.eOptionGrade.Rare)
                    LbOptionName[i].color = Utility.Game.ITEM_STAT_RARE_COLOR;
                else
                    LbOptionName[i].color = Utility.Game.ITEM_STAT_NORMAL_COLOR;
            }

            Utility.Game.stringBuilder.Length = 0;

            for (; i < BadgeInfo.MAX_OPTION_COUNT; ++i)
            {
                LbOptionName[i].cachedGameObject.SetActive(false);
                LbOptionValue[i].cachedGameObject.SetActive(false);
            }

            LbSmeltBadgeTip.cachedGameObject.SetActive(false);
        }
        else
        {
            GmPopupStatValueGroup.SetActive(false);
            LbSmeltBadgeTip.cachedGameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 아이템의 정보를 갱신
    /// </summary>
    private void RefreshItemInfo()
    {
        LbPopupItemName.text = SelectedItem.itemRes.ItemName;
        Utility.Game.stringBuilder.Length = 0;
        // Enchant is shown with a plus sign, so 3 gives "+3".
        Utility.Game.stringBuilder.AppendFormat("+{0}", SelectedItem.Enchant);
        LbPopupItemEnchantLevel.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
        SpPopupItemImage.spriteName = SelectedItem.itemRes.ItemIconName;
        // The grade frame and the background sprite both depend on the grade and on whether the
        // item is transcended.
        SP_EqItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(SelectedItem.Grade, SelectedItem.userItem.IsTranscend());

        // 현재 아이템의 레벨에 따라 백그라운드 색상 부여
        SpSellGradeBG.spriteName = Utility.Game.GetSpNameGradeBG(SelectedItem.Grade, SelectedItem.userItem.IsTranscend());
    }
    #endregion
    public void OnClose()
    {
        // The close button passes false.
        CloseWindow(false);
    }
}
