/*
 * Shows a popup with two pages: a recharge shop that lists items sold for cash, and a VIP page
 * that steps through the reward text of each VIP level. OpenShop and OpenWindowVIPInfo each show
 * one panel and hide the other, and OnClick_VIPInfo switches between them through CurrentPageView.
 * The shop page either reuses a shop list already received or requests it, and AckShopList then
 * opens the window and builds one row per matching entry in the resource shop table. Both pages
 * refresh the VIP gauge through SetMyVIPLevel, which also sets iMaxVIPLevel, and the level-paging
 * methods need that value; paging wraps from level 1 to the maximum and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_Recharge : Singleton_PrefabUI<PopupUI_Recharge>
{
    /// <summary>
    /// Tells which panel is showing, so OnClick_VIPInfo knows which one to switch to.
    /// </summary>
    private enum EPageView
    {
        EPV_Recharge = 1,
        EPV_VIP = 2
    }

    private EPageView CurrentPageView;
    private UIScrollView PnVIPDrag = null;
    private UIScrollView PnRecharge = null;
    private GameObject PnVipInfo = null;
    private UITable rechargeTable = null;
    private UILabel LbVipInfoText = null;
    private UILabel LBVIPLevel = null;
    private UILabel LBVIPLevelComment1 = null;
    private UILabel LBVIPLevelComment2 = null;
    private UILabel LBVIPLevelComment3 = null;
    private UILabel LBVIPRewardView = null;
    private UISlider PgVIPValue = null;
    private UISprite SpVIPValue = null;
    private UILabel LbVIPGauage = null;
    private UILabel LBNextLevel = null;
    private UILabel LBPreLevel = null;
    private UILabel LBChangePage = null;
    /// <summary>
    /// VIP level shown on the info page; the paging handlers keep it between 1 and iMaxVIPLevel.
    /// </summary>
    int CurretVIPInfoPageLevel;

    int myVIPLevel;
    int iMinVIPLevel;
    /// <summary>
    /// Stays 0 after Init until SetMyVIPLevel runs, and while it is 0 SetVIPInfoPage rejects every
    /// level.
    /// </summary>
    int iMaxVIPLevel;

    /// <summary>
    /// Finds the panels, labels and gauge by fixed paths, starts on the recharge page at VIP page 1
    /// and leaves the popup inactive.
    /// </summary>
    public override void Init()
    {
        base.Init();

        PnVipInfo = transform.FindChild("ShopAnchor_Center/Parent/PN_VIPInfo").gameObject;

        PnRecharge = transform.FindChild("ShopAnchor_Center/Parent/PN_Recharge").GetComponent<UIScrollView>();
        PnVIPDrag = PnVipInfo.transform.FindChild("PN_VIPInfoDrag").GetComponent<UIScrollView>();

        rechargeTable = PnRecharge.transform.FindChild("RechargeTable").GetComponent<UITable>();

        LbVipInfoText = PnVIPDrag.transform.FindChild("LbVipText").GetComponent<UILabel>();

        LBVIPRewardView = PnVipInfo.transform.FindChild("SP_VIPLevelInfoTitle/LB_VIPRewardView").GetComponent<UILabel>();
        LBNextLevel = PnVipInfo.transform.FindChild("Button_NextLevel/label").GetComponent<UILabel>();
        LBPreLevel = PnVipInfo.transform.FindChild("Button_PreLevel/label").GetComponent<UILabel>();

        Transform trfBase = transform.FindChild("ShopAnchor_Center/Parent/PN_BaseBG");
        LBVIPLevel = trfBase.FindChild("PG_StatusValue/LB_VIPLevel").GetComponent<UILabel>();

        LBVIPLevelComment1 = trfBase.FindChild("SP_Jewel/LB_Comment1").GetComponent<UILabel>();
        LBVIPLevelComment2 = trfBase.FindChild("SP_Jewel/LB_Comment2").GetComponent<UILabel>();
        LBVIPLevelComment3 = trfBase.FindChild("SP_Jewel/LB_Comment3").GetComponent<UILabel>();
        PgVIPValue = trfBase.FindChild("PG_StatusValue").GetComponent<UISlider>();
        LbVIPGauage = PgVIPValue.transform.FindChild("LB_GauageValue").GetComponent<UILabel>();
        SpVIPValue = PgVIPValue.transform.FindChild("Foreground").GetComponent<UISprite>();

        LBChangePage = trfBase.transform.FindChild("Button_RechargeInfo/Label").GetComponent<UILabel>();

        CurrentPageView = EPageView.EPV_Recharge;

        iMinVIPLevel = 0;
        iMaxVIPLevel = 0;
        CurretVIPInfoPageLevel = 1;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// The back key acts the same as the close button.
    /// </summary>
    public override void PressBackKey()
    {
        OnClick_Close();
    }

    /// <summary>
    /// Reads the account VIP level and the maximum level, picks the starting info page (level 0
    /// shows page 1), and fills the gauge: level 3 of 15 shows "3/15" with a slider value of 0.2.
    /// </summary>
    public void SetMyVIPLevel()
    {
        myVIPLevel = Singleton<AccountInfo>.instance.Account.VIPLevel;
        iMaxVIPLevel = ResouceManager.instance.GetVIPMaxLevel();

        if (myVIPLevel <= 0)
            CurretVIPInfoPageLevel = 1;
        else
            CurretVIPInfoPageLevel = myVIPLevel;


        LBVIPLevel.text = myVIPLevel.ToString();

        // The shared builder is emptied before each use, because other code may have left text in
        // it.
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("{0}/{1}", myVIPLevel.ToString(), iMaxVIPLevel.ToString());
        PgVIPValue.value = (float)myVIPLevel / (float)iMaxVIPLevel;
        LbVIPGauage.text = Utility.Game.stringBuilder.ToString();

        LbVIPGauage.gameObject.SetActive(true);

        Utility.Game.stringBuilder.Length = 0;
        // Below the maximum, shows the experience still needed for the next level, for example a
        // next-level vipExpMax of 500 with 320 held gives 180; at the maximum the three labels are
        // blank.
        if (myVIPLevel < iMaxVIPLevel)
        {
            ResVipExp retInfo = ResouceManager.instance.GetVIPExp(myVIPLevel + 1);
            int CurrentExp = retInfo.vipExpMax - Singleton<AccountInfo>.instance.Account.VIPExp;
            LBVIPLevelComment1.text = string.Format(Localization.Get("VIPComment1"), CurrentExp.ToString());
            LBVIPLevelComment2.text = string.Format(Localization.Get("VIPLevel"), (myVIPLevel + 1));
            LBVIPLevelComment3.text = string.Format(Localization.Get("VIPComment2"));
        }
        else
        {
            LBVIPLevelComment1.text = string.Empty;
            LBVIPLevelComment2.text = string.Empty;
            LBVIPLevelComment3.text = string.Empty;
        }
    }

    /// <summary>
    /// Ignores levels outside 1..iMaxVIPLevel, then sets the page title and the labels of the
    /// previous and next buttons so they match the wrap-around of the paging handlers.
    /// </summary>
    public void SetVIPInfoPage(int iVIPLevel)
    {
        if (iVIPLevel > iMaxVIPLevel || iVIPLevel < 1)
            return;

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("VIP {0} {1}", iVIPLevel.ToString(), Localization.Get("InfoView"));
        LBVIPRewardView.text = Utility.Game.stringBuilder.ToString();

        int preIdx = 0;
        int nextIdx = 0;

        // With a maximum of 10: level 1 gives 10 and 2, level 10 gives 9 and 1, and level 5 gives
        // 4 and 6.
        if (iVIPLevel <= 1)
        {
            preIdx = Mathf.Max(1, iMaxVIPLevel);
            nextIdx = Mathf.Min(iMaxVIPLevel, iVIPLevel + 1);
        }
        else if (iVIPLevel == iMaxVIPLevel)
        {
            preIdx = Mathf.Max(0, iVIPLevel - 1);
            nextIdx = Mathf.Min(iMaxVIPLevel, 1);
        }
        else
        {
            preIdx = Mathf.Max(0, iVIPLevel - 1);
            nextIdx = Mathf.Min(iMaxVIPLevel, iVIPLevel + 1);
        }

        LBPreLevel.text = string.Format(Localization.Get("VIPLevel"), preIdx);
        LBNextLevel.text = string.Format(Localization.Get("VIPLevel"), nextIdx);
    }

    /// <summary>
    /// Opens the VIP page, hides the shop panel and points the page-switch button back to the shop.
    /// </summary>
    public void OpenWindowVIPInfo()
    {
        OpenWindow(null);

        if(PnRecharge.gameObject.activeSelf)
            PnRecharge.gameObject.SetActive(false);

        if(!PnVipInfo.activeSelf)
            PnVipInfo.SetActive(true);

        CurrentPageView = EPageView.EPV_VIP;

        // Must run first, because it sets iMaxVIPLevel and CurretVIPInfoPageLevel, which the next
        // two calls use.
        SetMyVIPLevel();

        SetVIPInfoPage(CurretVIPInfoPageLevel);
        Reset_VIPInfoList(CurretVIPInfoPageLevel);

        LBChangePage.text = Localization.Get("RechargeShop");
    }

    /// <summary>
    /// Shows the shop panel; with bOpenFromShop it calls AckShopList with 0 directly and sends no
    /// request.
    /// </summary>
    public void OpenShop(bool bOpenFromShop = false)
    {
        if (!PnRecharge.gameObject.activeSelf)
            PnRecharge.gameObject.SetActive(true);

        if(PnVipInfo.activeSelf)
            PnVipInfo.SetActive(false);

        CurrentPageView = EPageView.EPV_Recharge;

        if (bOpenFromShop)
            AckShopList(0);
        else
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_ShopListGet), AckShopList, AckShopList);

        SetMyVIPLevel();
    }

    /// <summary>
    /// Opens the window and builds the rows only on success; on any other code nothing is opened.
    /// </summary>
    void AckShopList(int iErrorCode)
    {
        if (iErrorCode == (int)ProtocolError.Success)
        {
            OpenWindow(null);
            Callback_IxriniaShopList(true);
        }
    }

    /// <summary>
    /// Sets the page-switch label for the VIP page and rebuilds the shop rows.
    /// </summary>
    void Callback_IxriniaShopList(bool bResult)
    {
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("{0} {1}", Localization.Get("VIP "), Localization.Get("InfoView"));
        LBChangePage.text = Utility.Game.stringBuilder.ToString();
        

        Utility.Game.stringBuilder.Length = 0;
        Reset_RechargeItem();
    }

    /// <summary>
    /// Collects the entries that are on sale, can be bought, are in category 4 and cost cash, in
    /// the order the dictionary enumerates them.
    /// </summary>
    void Reset_RechargeItem()
    {
        List<ResShop> arrCanBuyResShopInfo = new List<ResShop>();

        Dictionary<int, ResShop> dictResShopInfo = ResouceManager.instance.GetResShopDic();
        foreach (KeyValuePair<int, ResShop> pair in dictResShopInfo)
        {
            if (pair.Value.bIsSell == true && pair.Value.bCanBuy == true && pair.Value.Category == 4 && pair.Value.CashType == ResShop.ECashType.Cash)
                arrCanBuyResShopInfo.Add(pair.Value);
        }

        int ItemCount = arrCanBuyResShopInfo.Count;
        // Adds prefab copies to the table until it has a child for each item; children are never
        // removed here, and the loop below hides the extra ones.
        if (rechargeTable.transform.childCount < ItemCount)
        {
            while (rechargeTable.transform.childCount < ItemCount)
            {
                GameObject container = Instantiate(Resources.Load("Prefabs/UI/ShopItemRecharge"), Vector3.zero, Quaternion.identity) as GameObject;
                // Adding the current child count gives each copy its own name.
                container.name += rechargeTable.transform.childCount.ToString();
                container.transform.parent = rechargeTable.transform;
                container.transform.localPosition = Vector3.zero;
                container.transform.localRotation = Quaternion.identity;
                container.transform.localScale = Vector3.one;
                container.GetComponent<ShopItemRecharge>().Init();
            }
        }

        for (int i = 0; i < rechargeTable.transform.childCount; i++)
        {
            ShopItemRecharge shopItem = rechargeTable.transform.GetChild(i).gameObject.GetComponent<ShopItemRecharge>();
            if (arrCanBuyResShopInfo.Count > i)
            {
                shopItem.gameObject.SetActive(true);
                shopItem.SetShopItemInfo(arrCanBuyResShopInfo[i]);
            }
            else
                shopItem.gameObject.SetActive(false);
        }

        // Lays out the table again and scrolls back to the top after rows are shown or hidden.
        PnRecharge.ResetPosition();
        rechargeTable.Reposition();
        PnRecharge.DisableSpring();
        PnRecharge.SetDragAmount(0, 0, false);
    }

    /// <summary>
    /// Sets a level of 0 or less to 1, joins the non-empty reward lines one per line, and resizes
    /// the label collider so dragging covers the new text.
    /// </summary>
    void Reset_VIPInfoList(int iVIPLevel)
    {
        if (iVIPLevel <= 0)
            CurretVIPInfoPageLevel = 1;
        else
            CurretVIPInfoPageLevel = iVIPLevel;

        Utility.Game.stringBuilder.Length = 0;
        List<string> arrVIPInfo = ResouceManager.instance.GetVIPReward(CurretVIPInfoPageLevel);
        for (int i = 0; i < arrVIPInfo.Count; i++)
        {
            if (String.IsNullOrEmpty(arrVIPInfo[i]))
                continue;

            Utility.Game.stringBuilder.AppendFormat("{0}\n", arrVIPInfo[i]);
        }
        LbVipInfoText.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;

        NGUITools.UpdateWidgetCollider(LbVipInfoText.gameObject);

        PnVIPDrag.ResetPosition();
        PnVIPDrag.DisableSpring();
        PnVIPDrag.SetDragAmount(0, 0, false);
    }

    public void OnClick_Close()
    {
        CloseWindow(true);
    }

    /// <summary>
    /// Switches to the other page; for the shop, IsAckShopInfo decides whether the shop list
    /// received earlier is reused or requested again.
    /// </summary>
    public void OnClick_VIPInfo()
    {
        switch (CurrentPageView)
        {
            case EPageView.EPV_Recharge:
                {
                    CurrentPageView = EPageView.EPV_VIP;
                }
                break;
            case EPageView.EPV_VIP:
                {
                    CurrentPageView = EPageView.EPV_Recharge;
                }
                break;
        }

        if (CurrentPageView == EPageView.EPV_Recharge)
        {
            WebProtocol_ShopListGet ptr = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet));
            OpenShop(ptr.IsAckShopInfo);
        }
        else
            OpenWindowVIPInfo();
    }

    /// <summary>
    /// On success rebuilds the shop rows without opening the window.
    /// </summary>
    public void AckShopListOnVIPClick(int iErrorCode)
    {
        if (iErrorCode == (int)ProtocolError.Success)
        {
            Callback_IxriniaShopList(true);
        }
    }

    /// <summary>
    /// Steps down one level and wraps from level 1 to the maximum.
    /// </summary>
    public void OnClick_PreLevel()
    {
        if (CurretVIPInfoPageLevel > 1)
            CurretVIPInfoPageLevel--;
        else
            CurretVIPInfoPageLevel = iMaxVIPLevel;

        SetVIPInfoPage(CurretVIPInfoPageLevel);
        Reset_VIPInfoList(CurretVIPInfoPageLevel);
    }

    /// <summary>
    /// Steps up one level and wraps from the maximum to 1; the &gt;= test also sends any level
    /// above the maximum to 1.
    /// </summary>
    public void OnClick_NextLevel()
    {
        if (CurretVIPInfoPageLevel >= iMaxVIPLevel)
            CurretVIPInfoPageLevel = 1;
        else
            CurretVIPInfoPageLevel++;

        SetVIPInfoPage(CurretVIPInfoPageLevel);
        Reset_VIPInfoList(CurretVIPInfoPageLevel);
    }
}
