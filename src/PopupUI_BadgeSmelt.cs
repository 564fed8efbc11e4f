/*
 * Popup that shows a badge about to be smelted, the hammer cost for it and how many hammers the
 * account holds, then reports the player's choice through the window result. Init caches the
 * labels, the item slot, the skip toggle, the lobby controller and the shop, then hides the popup.
 * OpenWindow must follow Init because it writes to those cached references. The smelt button
 * closes with true only when enough hammers are held; the buy button leaves for the shop and
 * closes with false.
 */
using UnityEngine;

// -------------------------------------------------------------------------------
public class PopupUI_BadgeSmelt : Singleton_PrefabUI<PopupUI_BadgeSmelt>
{
    MainLobbyController		MainCtrl = null;
    ShopUI					shop = null;
    
    UILabel                 LbHammerCount = null;
    UILabel                 LbHammerCost = null;
    UIItemData              BadgeItemData = null;
    UIToggle                BtAnimEffectSkip = null;

    //-------------------------------------------------------------------------------
    public override void Init () 
    {        
        BadgeItemData = transform.FindChild("Anchor_Center/PN_SmeltResult/SP_BottomBG/EqItem").GetComponent<UIItemData>();
        // The slot starts empty; OpenWindow fills it from the chosen badge.
        BadgeItemData.init(null);
        LbHammerCount = transform.FindChild("Anchor_Center/PN_SmeltResult/SP_TopBG/LB_HammerCount").GetComponent<UILabel>();
        LbHammerCost = transform.FindChild("Anchor_Center/PN_SmeltResult/BT_SmeltRun/Label").GetComponent<UILabel>();
        BtAnimEffectSkip = transform.FindChild("Anchor_Center/PN_SmeltResult/Button_EffectSkip").GetComponent<UIToggle>();

        MainCtrl = MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
        Transform UICameraTransform = GameObject.Find("UICamera").transform;
        shop = UICameraTransform.FindChild("ShopUI").GetComponent<ShopUI>();

        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// The badge shown here is also the one OnClickSmeltRun prices, since that method reads the
    /// resource id back from BadgeItemData.
    /// </summary>
    public void OpenWindow(UIItemData InBadgeInfo, ResultDelegate InResultDelegate = null)
    {
        base.OpenWindow(InResultDelegate);

        BadgeItemData.SetData(InBadgeInfo.userItem);

        // The shared builder is emptied before each format and after the last one, so the next
        // user of it starts from an empty buffer.
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("BadgeSmeltRun"), ResouceManager.instance.GetBadgeSmeltCost(InBadgeInfo.userItem.GetResID()));
        LbHammerCost.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("SmeltMaterialCount"), Singleton<AccountInfo>.instance.Account.Hammer);
        LbHammerCount.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        // Copies the stored skip setting onto the toggle each time the popup opens.
        BtAnimEffectSkip.value = Utility.Game.IsAnimEffectSkip();
    }
    
    public void OnClose()
    {
        CloseWindow(false);
    }

    public void OnClickSmeltRun()
    {      
        int Count = ResouceManager.instance.GetBadgeSmeltCost(BadgeItemData.userItem.GetResID());

        // Account.Hammer is a string parsed as an int, so a cost equal to the held count passes.
        // For example, a cost of 3 with "3" held closes with true, while a cost of 4 shows the
        // not-enough message and leaves the popup open.
        if(Count > int.Parse(Singleton<AccountInfo>.instance.Account.Hammer))//소지 재료 확인
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSmeltMaterial"), null, InConfirmSound: "Sound_Ui_lobby_button_click");
        }
        else
        {
            CloseWindow(true);
        }
    }

    public void OnClickSmeltMaterialBuy()
    {
        // Nothing happens when the screen on top of the ScreenChanger stack is already the shop.
        if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop)
            return;

        shop.SetInitTabNum(1, 1.0f);
        MainCtrl.OnClickShopUI();
        CloseWindow(false);
        // Both this popup and the item menu close with false, so neither reports a smelt.
        Singleton_PrefabUI<PopupUI_ItemMenu>.instance.CloseWindow(false);
    }

    //-------------------------------------------------------------------------------

    public void OnClickAnimEffectSkip()
    {
        // Stores the opposite of the toggle's current value as the skip setting.
        if(BtAnimEffectSkip.value ) 
        {
            Utility.Game.SetAnimEffetSkip(false);
        }
        else
        {
            Utility.Game.SetAnimEffetSkip(true);
        }
    }

}
