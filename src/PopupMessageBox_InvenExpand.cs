/*
 * Runs the popup that buys more hero, equipment or badge inventory slots. MessageBox opens the
 * window hidden, writes the inventory type onto the WebProtocol_InventoryExpand object from
 * GetProtocol and sends an Enter request. AckInventoryExpandEnter then shows the window, fills in
 * the price and the current and expanded slot counts, and records how many expansions were already
 * bought. OnClickBuy checks that limit and the player's gems before sending a Buy request, and
 * AckInventoryExpandBuy closes the window and announces the result. The later methods read the
 * type back from the same protocol object, and Buy can only be pressed once the Enter reply has
 * made the window visible.
 */
using UnityEngine;

public class PopupMessageBox_InvenExpand : Singleton_PrefabUI<PopupMessageBox_InvenExpand>
{
    private UILabel LbPreInvenBoxCount;
    private UILabel LbNewInvenBoxCount;
    private UILabel LbNeedCount;
    private UILabel LbBuyDesc;
    /// <summary>
    /// Number of expansions already bought for the open inventory type, copied from the account in
    /// AckInventoryExpandEnter; it stays 0 until the first successful Enter reply.
    /// </summary>
    private int curInvenCount;



    /// <summary>
    /// MessageBox maps any value other than HeroInven or EquipmentInven to the badge protocol type.
    /// </summary>
    public enum EInvenBoxType
    {
        HeroInven = 0,
        EquipmentInven,
        BadgeInven,
    }

    /// <summary>
    /// Labels are found by fixed hierarchy paths, so renaming a child object makes FindChild return
    /// null and the GetComponent call fail; the object then starts hidden.
    /// </summary>
    public override void Init()
    {
        Transform trans = this.transform;



        LbNeedCount = trans.FindChild("Anchor_Center/Panel/SP_JwelIcon/LB_NeedCount").GetComponent<UILabel>();

        LbPreInvenBoxCount = trans.FindChild("Anchor_Center/Panel/LB_PreInvenBoxValue").GetComponent<UILabel>();
        LbNewInvenBoxCount = trans.FindChild("Anchor_Center/Panel/LB_NewInvenBoxValue").GetComponent<UILabel>();

        LbBuyDesc = trans.FindChild("Anchor_Center/Panel/LB_BuyDesc").GetComponent<UILabel>();
        gameObject.SetActive(false);
    }

    public void MessageBox( EInvenBoxType InType, ResultDelegate result )
    {
        // OpenWindow registers the result delegate, but the window is hidden again at once and
        // only shown by AckInventoryExpandEnter after an error-free reply.
        OpenWindow(result);
        gameObject.SetActive(false);

        WebProtocol_InventoryExpand prot = (WebProtocol_InventoryExpand)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InventoryExpand));
        if (InType == EInvenBoxType.HeroInven)
        {
            prot.InvenType = WebProtocol_InventoryExpand.EInvenType.Hero;
        }
        else if( InType == EInvenBoxType.EquipmentInven )
        {
            prot.InvenType = WebProtocol_InventoryExpand.EInvenType.Equipment;
        }
        else
        {
            prot.InvenType = WebProtocol_InventoryExpand.EInvenType.Badge;
        }

        // The same handler is given for both callbacks, so success and failure both reach
        // AckInventoryExpandEnter, which tells them apart by the error code.
        prot.Request(WebProtocol_InventoryExpand.ReqType.Enter, AckInventoryExpandEnter, AckInventoryExpandEnter);
    }

    public void OnClickBuy()
    {
        WebProtocol_InventoryExpand prot = (WebProtocol_InventoryExpand)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InventoryExpand));

        // Only exact equality blocks the purchase: with a maximum of 5 and curInvenCount 5, the
        // no-boxes-left notice is shown and no request is sent.
        if( Singleton<AccountInfo>.instance.Account.MaxExpandInvenCount == curInvenCount )
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyInvenExpandNoExistBox"), null,null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
            return;
        }

        // Gem is held as a string and parsed here, so a non-numeric value throws; with Gem "40"
        // and a price of 50 the not-enough-gems notice is shown.
        if( int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < (int)prot.RequestedCrystalCount )
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyInvenExpandNoEnoughJwel"), null,null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
            return;
        }

        prot.Request(WebProtocol_InventoryExpand.ReqType.Buy, AckInventoryExpandBuy, AckInventoryExpandBuy);
    }

    public void OnClose()
    {
        CloseWindow(false);
    }

    private void AckInventoryExpandEnter( int iErrorCode )
    {
        if (iErrorCode == 0)
        {
            // 이곳에서 여는 이유는 ..  가장 처음에 포프롯을 날리던 펑션 내에서 윈도우창이 이미 열려있으면 윈도우를 닫아버림.
            gameObject.SetActive(true);

            WebProtocol_InventoryExpand prot = (WebProtocol_InventoryExpand)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InventoryExpand));

            // The builder is shared through Utility.Game, so every use clears its length first
            // instead of relying on earlier contents.
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("{0}",prot.RequestedCrystalCount);
            LbNeedCount.text = Utility.Game.stringBuilder.ToString();

            if (prot.InvenType == WebProtocol_InventoryExpand.EInvenType.Hero)
            {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat("({0})", Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount);
                LbPreInvenBoxCount.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
                // The new count is the current total plus INVEN_ONCE_EXPAND_COUNT; a total of 100
                // with a step of 10 would show (100) and (110).
                Utility.Game.stringBuilder.AppendFormat("({0})", Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount + Utility.Game.INVEN_ONCE_EXPAND_COUNT);
                LbNewInvenBoxCount.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
                // InvenExpandDesc receives the expansions already bought as {0}, the maximum as
                // {1} and the localized inventory name as {2}; the other branches pass the same
                // arguments for their own counts.
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("InvenExpandDesc"), (int)Singleton<AccountInfo>.instance.Account.AddHeroInvenCount, Singleton<AccountInfo>.instance.Account.MaxExpandInvenCount, Localization.Get("Hero"));
                LbBuyDesc.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
                curInvenCount = (int)Singleton<AccountInfo>.instance.Account.AddHeroInvenCount;
            }
            else if (prot.InvenType == WebProtocol_InventoryExpand.EInvenType.Equipment)
            {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat("({0})", Singleton<AccountInfo>.instance.Account.TotalItemInvenCount);
                LbPreInvenBoxCount.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat("({0})", Singleton<AccountInfo>.instance.Account.TotalItemInvenCount + Utility.Game.INVEN_ONCE_EXPAND_COUNT);
                LbNewInvenBoxCount.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("InvenExpandDesc"), (int)Singleton<AccountInfo>.instance.Account.AddItemInvenCount, Singleton<AccountInfo>.instance.Account.MaxExpandInvenCount, Localization.Get("Equipment"));
                LbBuyDesc.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
                curInvenCount = (int)Singleton<AccountInfo>.instance.Account.AddItemInvenCount;
            }
            else
            {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat("({0})", Singleton<AccountInfo>.instance.Account.TotalBadgeInvenCount);
                LbPreInvenBoxCount.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat("({0})", Singleton<AccountInfo>.instance.Account.TotalBadgeInvenCount + Utility.Game.INVEN_ONCE_EXPAND_COUNT);
                LbNewInvenBoxCount.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("InvenExpandDesc"), (int)Singleton<AccountInfo>.instance.Account.AddBadgeInvenCount, Singleton<AccountInfo>.instance.Account.MaxExpandInvenCount, Localization.Get("Badge"));
                LbBuyDesc.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
                curInvenCount = (int)Singleton<AccountInfo>.instance.Account.AddBadgeInvenCount;
            }
        }
        else
        {
            // Closes with false the window that MessageBox opened hidden, so it is never shown.
            CloseWindow(false);
        }
    }

    private void AckInventoryExpandBuy( int iErrorCode )
    {
        // A nonzero error code does nothing here, so the popup stays open and Buy can be pressed
        // again.
        if (iErrorCode == 0)
        {
            // The window closes with true before the notice is built, so the notice appears as a
            // separate PopupMessageBox.
            CloseWindow(true);

            WebProtocol_InventoryExpand prot = (WebProtocol_InventoryExpand)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InventoryExpand));

            Utility.Game.stringBuilder.Length = 0;
            if (prot.InvenType == WebProtocol_InventoryExpand.EInvenType.Hero)
            {
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("NotifyInvenExpandCompleted"), (int)Utility.Game.INVEN_ONCE_EXPAND_COUNT, Localization.Get("Hero"));
            }
            else if (prot.InvenType == WebProtocol_InventoryExpand.EInvenType.Equipment)
            {
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("NotifyInvenExpandCompleted"), (int)Utility.Game.INVEN_ONCE_EXPAND_COUNT, Localization.Get("Equipment"));
            }
            else
            {
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("NotifyInvenExpandCompleted"), (int)Utility.Game.INVEN_ONCE_EXPAND_COUNT, Localization.Get("Badge"));
            }

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null,null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
            Utility.Game.stringBuilder.Length = 0;
        }
    }
}
