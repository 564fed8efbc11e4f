/*
 * Runs the hero-combine selection popup: MessageBox fills up to three hero slots, selects the
 * first one and takes the combine grade from it, then SetCombineData derives the plus-open price,
 * tip text, button state and point gauge from the account's CombineCount and CombinePoint.
 * Pressing plus-open either hands off to the free-select popup or, after a price check and a
 * confirmation dialog, sends an open-last-hero request. Its acknowledgement fills the hidden third
 * slot and starts a two-stage effect. The bIsEffecting flag is shared by the click handlers and
 * blocks them until that effect chain ends. OnClick_Confirm closes the popup, reports true to the
 * caller's delegate and resets CombineCount to 0.
 */
using UnityEngine;

public class PopupMessageBox_CombineSelect : Singleton_PrefabUI<PopupMessageBox_CombineSelect>
{
    /// <summary>
    /// Used in two ways: as the CombinePoint threshold for free select and the gauge maximum, and
    /// as the RepeatCount that GetCombinePrice falls back to for counts above MaxCombineCount.
    /// </summary>
    public readonly int MaxCombinePoint = 20;
    /// <summary>
    /// Upper bound on the account's CombineCount; at this value or more IsOverCount is true, and
    /// the plus-open button is disabled unless free select is active.
    /// </summary>
    public readonly int MaxCombineCount = 20;

    HeroInfo SelectedHeroInfo;
    GameObject HeroPlusOpen;
    UIButton BtHeroInfo3;
    UIButton BtHeroPlusOpen;
    UILabel LbPlusOpen;
    UILabel LbPlusOpenPrice;
    UILabel LbCombineComment;

    /// <summary>
    /// Grade of the first hero passed to MessageBox. It keys every price lookup; grade 6 is the
    /// only grade that allows free select, and the point gauge needs a grade above 5.
    /// </summary>
    int iCombineGrade = 0;
    
    /// <summary>
    /// Fixed at three slots. Index 2 receives the plus-open or free-select result and stays hidden
    /// until that result is revealed.
    /// </summary>
    HeroItem[] HeroButtons = new HeroItem[3];

    //for Effect
    bool bIsEffecting = false;
    /// <summary>
    /// Effect on the plus-open placeholder. ShowHeroItem3rd keeps it active only while the third
    /// slot is hidden.
    /// </summary>
    GameObject HeroPlusOpenEffect;
    GameObject FreeSelectOpenEffect;

    //for Combine Point
    UISlider SlProgressCombinePoint;
    UISprite SpProgressCombinePoint;
    UILabel LbProgressCombinePoint;
    UISprite SpProgressCombineFrameImage;

    //PriceImage
    GameObject PriceImage;
    UISprite SpCrystal;
    UISprite SpGold;

    // used Plus Open
    bool bPlusOpened = false;
    /// <summary>
    /// Cached result of IsAcitveFreeSelect, refreshed in MessageBox and after each successful open.
    /// SetCombineData, SetCombineButtonInfo and OnClickPlusOpen read this cache rather than
    /// re-evaluating the rule.
    /// </summary>
    bool IsActiveFreeSelect = false;

    ShopUI shopUI;
    /// <summary>
    /// Static, so its value is shared beyond one popup; it is reset to None whenever the popup
    /// opens or is enabled.
    /// </summary>
    public static GoPageState eCurrentState = GoPageState.EGoPage_None;
    MainLobbyController MainCtrl;

    public enum GoPageState
    {        
        EGoPage_None,
        EGoPage_Gold,
        EGoPage_Jem,
    }
    public static class MBC_State { public const GoPageState None = GoPageState.EGoPage_None; }

    public HeroInfo selectedHeroInfo
    {
        get { return SelectedHeroInfo; }
        set { SelectedHeroInfo = value; }
    }

    /// <summary>
    /// Caches child widgets by hierarchy path, so renaming any of these children in the prefab
    /// makes the lookup fail here. The popup ends hidden, with the gauge at zero and the
    /// free-select effect off.
    /// </summary>
    public override void Init()
    {
        MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

        HeroButtons[0] = transform.FindChild("Anchor_Center/Panel/Panel_Center/HeroItemButton1").GetComponent<HeroItem>();
        HeroButtons[1] = transform.FindChild("Anchor_Center/Panel/Panel_Center/HeroItemButton2").GetComponent<HeroItem>();
        HeroButtons[2] = transform.FindChild("Anchor_Center/Panel/Panel_Center/HeroItemButton3").GetComponent<HeroItem>();

        HeroPlusOpen = transform.FindChild("Anchor_Center/Panel/Panel_Center/HeroPlusOpen").gameObject;
        HeroPlusOpenEffect = HeroPlusOpen.transform.FindChild("7033_Gon_UI_FX003").gameObject;

        BtHeroPlusOpen = transform.FindChild("Anchor_Center/Panel/Button_HeroPlusOpen").GetComponent<UIButton>();
        FreeSelectOpenEffect = BtHeroPlusOpen.transform.FindChild("7039_UI_Add_hero_effect").gameObject;
        LbPlusOpen = BtHeroPlusOpen.transform.FindChild("Label").GetComponent<UILabel>();
        BtHeroInfo3 = transform.FindChild("Anchor_Center/Panel/Panel_Center/BtHeroInfo3").GetComponent<UIButton>();
        LbCombineComment = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();

        SlProgressCombinePoint = transform.FindChild("Anchor_Center/Panel/PG_StatusValue").GetComponent<UISlider>();
        SpProgressCombinePoint = SlProgressCombinePoint.transform.FindChild("Foreground").GetComponent<UISprite>();
        LbProgressCombinePoint = SlProgressCombinePoint.transform.FindChild("LB_GauageValue").GetComponent<UILabel>();

        LbPlusOpenPrice = BtHeroPlusOpen.transform.FindChild("LbPrice").GetComponent<UILabel>();

        PriceImage = BtHeroPlusOpen.transform.FindChild("PriceImage").gameObject;
        SpCrystal  = PriceImage.transform.FindChild("SpCrystal").GetComponent<UISprite>();
        SpGold     = PriceImage.transform.FindChild("SpGold").GetComponent<UISprite>();

        SlProgressCombinePoint.value = 0.0f;
        FreeSelectOpenEffect.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Empty override: the back key does nothing while this popup is open.
    /// </summary>
    public override void PressBackKey()
    {
    }

    /// <summary>
    /// arrHeroInfo may hold at most three entries, the size of HeroButtons. The first entry is
    /// selected and sets iCombineGrade; with an empty array both keep their earlier values.
    /// </summary>
    public void MessageBox(HeroInfo[] arrHeroInfo, ResultDelegate result)
    {
        base.OpenWindow(result);
        eCurrentState = GoPageState.EGoPage_None;
        // CombineCount starts at 1 here, so the first plus-open price is looked up with
        // RepeatCount 2 (CombineCount + 1).
        Singleton<AccountInfo>.instance.Account.CombineCount = 1;

        for (int i = 0; i < arrHeroInfo.Length; i++)
        {
            HeroButtons[i].SetHeroInfo(arrHeroInfo[i]);

            if (i == 0)
            {
                HeroButtons[i].SelectItem(true);
                SelectedHeroInfo = arrHeroInfo[i];
                iCombineGrade = (int)arrHeroInfo[0].Grade;
            }
            else
                HeroButtons[i].SelectItem(false);

            HeroButtons[i].target = gameObject;
        }

        bIsEffecting = false;
        bPlusOpened = false;
        // Evaluated after iCombineGrade is set, because free select depends on the grade.
        IsActiveFreeSelect = IsAcitveFreeSelect();

        // The popup starts with the third slot hidden and the plus-open placeholder and its effect
        // showing.
        ShowHeroItem3rd(false);
        SetCombineData();
    }

    public void OnEnable()
    {
        eCurrentState = GoPageState.EGoPage_None;
    }

    /// <summary>
    /// Fills slot 2 without revealing or selecting it; ShowHeroItem3rd(true) does both later.
    /// </summary>
    public void SetHeroItem3rd(HeroInfo OpenHero)
    {
        HeroButtons[2].SetHeroInfo(OpenHero);        
        HeroButtons[2].target = gameObject;        
        HeroButtons[2].SelectItem(false);
    }

    /// <summary>
    /// Swaps the third hero slot with the placeholder and enables the third info button only while
    /// the slot is shown. Showing the slot also selects it through OnClick_HeroItem, which updates
    /// SelectedHeroInfo.
    /// </summary>
    public void ShowHeroItem3rd(bool bOpen)
    {
        HeroButtons[2].gameObject.SetActive(bOpen);
        HeroPlusOpen.gameObject.SetActive(!bOpen);
        BtHeroInfo3.isEnabled = bOpen;

        if (bOpen)
            BtHeroInfo3.SetState(UIButtonColor.State.Normal, true);
        else
            BtHeroInfo3.SetState(UIButtonColor.State.Disabled, true);

        // Leaves the effect untouched when it already matches. In both cases it ends up active
        // exactly while the slot is hidden.
        if (HeroPlusOpenEffect.activeSelf == bOpen)
            HeroPlusOpenEffect.SetActive(!bOpen);

        if (bOpen)
            OnClick_HeroItem(HeroButtons[2].gameObject);
    }

    /// <summary>
    /// Marks the clicked slot selected and every other visible slot unselected, skipping hidden
    /// slots, then reads SelectedHeroInfo from the clicked object's HeroItem. A null argument
    /// changes nothing. While the tutorial runs, the click also advances its step.
    /// </summary>
    public void OnClick_HeroItem(GameObject Clicked)
    {
        if (Clicked == null)
            return;

        for (int i = 0; i < HeroButtons.Length; i++)
        {
            if (!HeroButtons[i].gameObject.activeSelf)
                continue;

            if (HeroButtons[i].gameObject == Clicked)
                HeroButtons[i].SendMessage("SelectItem", true);
            else
                HeroButtons[i].SendMessage("SelectItem", false);
        }

        SelectedHeroInfo = Clicked.GetComponent<HeroItem>().GetHeroInfo();

        if (PopupUI_Tutorial2.bStartingNow)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        }
    }

    // 확인 
    public void OnClick_Confirm()
    {
        // Ignored while the plus-open effect chain runs. Otherwise the popup hides, the caller's
        // delegate receives true, and CombineCount and bPlusOpened are reset for the next opening.
        if (bIsEffecting)
            return;
       
        this.gameObject.SetActive(false);

        if (delegateFunc != null)
            delegateFunc(true);

        Singleton<AccountInfo>.instance.Account.CombineCount = 0;

        bPlusOpened = false;
    }

    #region Info버튼 클릭시 처리
    /// <summary>
    /// Each info button opens a simple monster view for the hero in its slot. All three are ignored
    /// during the effect chain, and the third button is disabled while its slot is hidden.
    /// </summary>
    public void OnClickViewInfoHero1()
    {
        if (bIsEffecting)
            return;

        ResCreature res = ResouceManager.instance.GetRes(HeroButtons[0].GetHeroInfo().ResID);
        if (res != null)
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(res, 1, null);
    }

    public void OnClickViewInfoHero2()
    {
        if (bIsEffecting)
            return;

        ResCreature res = ResouceManager.instance.GetRes(HeroButtons[1].GetHeroInfo().ResID);
        if (res != null)
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(res, 1, null);
    }

    public void OnClickViewInfoHero3()
    {
        if (bIsEffecting)
            return;

        ResCreature res = ResouceManager.instance.GetRes(HeroButtons[2].GetHeroInfo().ResID);
        if (res != null)
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(res, 1, null);
    }
    #endregion
    #region PlushOpen버튼 클릭시
    /// <summary>
    /// With free select active, the free-select popup opens instead of a paid open. Otherwise,
    /// below the count cap, the price for CombineCount + 1 decides the flow. Enough currency shows
    /// a confirmation that leads to RequestPlusOpen. Too few crystals offers the recharge shop
    /// through ErrorLowJewel, and too little gold only shows a notice. A CType_None price matches
    /// no case and does nothing.
    /// </summary>
    public void OnClickPlusOpen()
    {
        if (bIsEffecting)
            return;

        if (IsActiveFreeSelect)
        {
            Singleton_PrefabUI<PopupUI_FreeSelect>.instance.MessageBox(PopupUI_FreeSelect.eFreeSelectType.CombineSelect, 6, null);
            return;
        }

        if (IsOverCount())
            return;

        int price = 0;
        int playcount = (int)Singleton<AccountInfo>.instance.Account.CombineCount + 1;
        ResHeroPlusOpenInfo.EConsumeType etype = GetCombinePrice(out price, iCombineGrade, playcount);
        switch (etype)
        {
            case ResHeroPlusOpenInfo.EConsumeType.CType_Crystal:
                {
                    // Gem is held as a string and parsed here. For example, Gem "150" against a
                    // price of 200 takes the shortage branch.
                    int hasJewel = int.Parse(Singleton<AccountInfo>.instance.Account.Gem);

                    if (hasJewel < price)            //보유 금액이 부족할때
                    {
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NoticeCombineLowGem"), new ResultDelegate(ErrorLowJewel), null, Localization.Get("RechargeShop"));
                    }
                    else
                    {
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("NoticePlusOpen1"), price), new ResultDelegate(CallbackPlusOpenComfirm));
                    }
                }
                break;
            case ResHeroPlusOpenInfo.EConsumeType.CType_Gold:
                {
                    int hasgold = int.Parse(Singleton<AccountInfo>.instance.Account.Gold);

                    if (hasgold < price)            //보유 금액이 부족할떄 
                    {
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughGold"), null, null);
                    }
                    else
                    {
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("HeroCombineSuccessTip3"), price), new ResultDelegate(CallbackPlusOpenComfirm));
                    }
                }
                break;
        }        
    }

    /// <summary>
    /// Does nothing if the shop is already on top of the screen stack. Otherwise it hides this
    /// popup and opens the shop screen on tab 1 through the lobby controller.
    /// </summary>
    public void OnClickOpenShopUI()
    {
        // 이미 샵 상태라면 
        if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop)
        {
            return;
        }

        Singleton_PrefabUI<PopupMessageBox_CombineSelect>.instance.gameObject.SetActive(false);

        Transform UiBase = GameObject.Find("UICamera").transform;

        ShopUI shopUI = UiBase.transform.FindChild("ShopUI").GetComponent<ShopUI>();

        if (shopUI != null)
        {
            shopUI.SetInitTabNum(1, 0.9f);
            MainCtrl.OnClickShopUI();          
        }        
    }

    void Callback_Recharge(bool bResult)
    {        
        if(!this.gameObject.activeSelf)            
            this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Callback of the low-crystal dialog; only a positive answer opens the recharge shop.
    /// </summary>
    void ErrorLowJewel(bool bResult)
    {
        if (bResult)
        {
            Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(false);
        }
    }

    void ErrorLowGold(bool bResult)
    {
        if(bResult)
        {
            if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop)
            {
                return;
            }

            Transform UiBase = GameObject.Find("UICamera").transform;

            ShopUI shopUI = UiBase.transform.FindChild("ShopUI").GetComponent<ShopUI>();

            if (shopUI != null)
            {                
                shopUI.SetInitTabNum(3, 0);
                MainCtrl.OnClickShopUI();
                eCurrentState = GoPageState.EGoPage_Gold;
            }
        }

    }

    /// <summary>
    /// Callback of the price confirmation dialog; a negative answer sends no request.
    /// </summary>
    public void CallbackPlusOpenComfirm(bool bResult)
    {
        if (bResult)
            RequestPlusOpen();
    }

    /// <summary>
    /// Both the success and the error callback go to Ack_RequestPlusOpen. If the protocol object is
    /// missing, the ack is called directly with -1 and, like any other nonzero code, does nothing.
    /// </summary>
    public void RequestPlusOpen()
    {
        WebProtocol_HeroCombine_OpenLastHero ptc = (WebProtocol_HeroCombine_OpenLastHero)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine_OpenLastHero));

        if (ptc != null)
        {
            ptc.reqType = WebProtocol_HeroCombine_OpenLastHero.ReqType.ReqType_Open;
            ptc.Request(Ack_RequestPlusOpen, Ack_RequestPlusOpen);                        
        }
        else
            Ack_RequestPlusOpen(-1);
    }

    /// <summary>
    /// Same request path as RequestPlusOpen, but with the free-select type and the chosen hero
    /// index, so the same acknowledgement and effect chain show the result.
    /// </summary>
    public void RequestFreeSelect(int HeroIndex)
    {
        WebProtocol_HeroCombine_OpenLastHero ptc = (WebProtocol_HeroCombine_OpenLastHero)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine_OpenLastHero));

        if (ptc != null)
        {
            ptc.reqType = WebProtocol_HeroCombine_OpenLastHero.ReqType.ReqType_FreeSelect;
            ptc.FreeSelectHero = HeroIndex;
            ptc.Request(Ack_RequestPlusOpen, Ack_RequestPlusOpen);
        }
        else
            Ack_RequestPlusOpen(-1);
    }

    /// <summary>
    /// Acts only on error 0. It builds a level-1, unenchanted HeroInfo from the returned hero id
    /// with the fixed UID "2" and re-evaluates free select. It then fills the third slot while
    /// keeping it hidden, refreshes prices and marks the popup as plus-opened. Finally it sets
    /// bIsEffecting and starts the first effect, whose callback continues the reveal.
    /// </summary>
    void Ack_RequestPlusOpen(int iError)
    {
        if (iError == 0)
        {
            WebProtocol_HeroCombine_OpenLastHero ptc = (WebProtocol_HeroCombine_OpenLastHero)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine_OpenLastHero));

            if (ptc != null)
            {
                HeroInfo OpenedHero = new HeroInfo();
                OpenedHero.ResID = int.Parse(ptc.OpenHeroID);
                OpenedHero.UID = (2).ToString();
                OpenedHero.Level = 1;
                OpenedHero.Enchant = 0;
                OpenedHero.Grade = ResouceManager.instance.GetRes(OpenedHero.ResID).Grade; ;                

                IsActiveFreeSelect = IsAcitveFreeSelect();

                ShowHeroItem3rd(false);
                SetHeroItem3rd(OpenedHero);
                SetCombineData();

                bPlusOpened = true; // Plus Open Checking
            }

            // 이펙트 발생
            bIsEffecting = true;

            Transform trans = HeroPlusOpen.transform.FindChild("QuestionIcon");
            // bIsEffecting was set just before this call and is cleared only in
            // Callback_PlusOpenResult, so the click handlers stay blocked through both effects.
            Singleton<UIEffectManager>.instance.PlayParentCallBack(7021, trans, 2.0f, Callback_PlusOpenEffect);
            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_shop_heroprocess");
        }
    }

    /// <summary>
    /// Second stage: only a true result plays the next effect on the third slot, then reveals and
    /// selects that slot.
    /// </summary>
    public void Callback_PlusOpenEffect(bool bResult)
    {
        if (bResult)
        {
            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_combat_heroget");
            Transform trans = HeroButtons[2].transform;
            Singleton<UIEffectManager>.instance.PlayParentCallBack(7025, trans, 2.0f, Callback_PlusOpenResult);
            ShowHeroItem3rd(true);            
        }
    }

    /// <summary>
    /// Final stage: stops both effects and unblocks the click handlers, whatever bResult is.
    /// </summary>
    public void Callback_PlusOpenResult(bool bResult)
    {
        Singleton<UIEffectManager>.instance.DisableEffect(7021);
        Singleton<UIEffectManager>.instance.DisableEffect(7025);

        bIsEffecting = false;
    }
    #endregion

    /// <summary>
    /// Returns 0 once RepeatCount exceeds MaxCombineCount (e.g. 21); otherwise it returns the
    /// resource table price for that grade and count.
    /// </summary>
    public int GetPaymentJewel(int grade, int RepeatCount = 1)
    {
        if (MaxCombineCount < RepeatCount)
            return 0;

        return ResouceManager.instance.GetHeroPlusOpenPrice(grade, RepeatCount);
    }

    /// <summary>
    /// Looks up price and currency for a grade and repeat count, defaulting to price 0 and
    /// CType_None when no row exists. Counts above MaxCombineCount are clamped to MaxCombinePoint
    /// while the evolution-point content is closed, and return None once that content is open. With
    /// count 21, closed content prices row 20, while open content gives None and 0.
    /// </summary>
    public ResHeroPlusOpenInfo.EConsumeType GetCombinePrice(out int price, int grade, int RepeatCount = 1)
    {
        price = 0;
        ResHeroPlusOpenInfo.EConsumeType eType = ResHeroPlusOpenInfo.EConsumeType.CType_None;

        if (RepeatCount > MaxCombineCount)
        {
            if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_EvolutionPoint))
                RepeatCount = MaxCombinePoint;
            else
                return ResHeroPlusOpenInfo.EConsumeType.CType_None;
        }        

        ResHeroPlusOpenInfo res = ResouceManager.instance.GetHeroPlusOpenInfo(grade, RepeatCount);

        if(null != res)
        {
            price = res.NeedsPrice;
            eType = res.ConsumeType;
        }           

        return eType;
    }

    /// <summary>
    /// True at CombineCount 20 or more. At 19 the open is still allowed, and pricing then uses
    /// RepeatCount 20.
    /// </summary>
    public bool IsOverCount()
    {
        return Singleton<AccountInfo>.instance.Account.CombineCount >= MaxCombineCount;
    }

    /// <summary>
    /// True only when the evolution-point content is open, CombinePoint reaches MaxCombinePoint and
    /// the combine grade is exactly 6. For example, 20 points at grade 5 is still false.
    /// </summary>
    public bool IsAcitveFreeSelect()
    {
        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_EvolutionPoint))
            return false;

        bool result = Singleton<AccountInfo>.instance.Account.CombinePoint >= MaxCombinePoint;
        result = result && 6 == iCombineGrade;

        return result;
    }

    #region 전체적인 조합 설정
    /// <summary>
    /// Recomputes all price-dependent UI, so iCombineGrade, CombineCount and IsActiveFreeSelect
    /// must be set before calling it. The plus-open button is enabled below the count cap, and free
    /// select re-enables it even above the cap.
    /// </summary>
    public void SetCombineData()
    {
        bool bUseBtn = true;
        if (IsOverCount())
        {
            bUseBtn = false;
        }

        if (IsActiveFreeSelect)
        {
            bUseBtn = true;
            FreeSelectOpenEffect.gameObject.SetActive(true);
        }
        else
            FreeSelectOpenEffect.gameObject.SetActive(false);

        // PlushOpen 버튼 조작
        BtHeroPlusOpen.isEnabled = bUseBtn;
        if (bUseBtn)
            BtHeroPlusOpen.SetState(UIButtonColor.State.Normal, true);
        else
            BtHeroPlusOpen.SetState(UIButtonColor.State.Disabled, true);

        // 가격및 기타 정보 표기
        int iPrice = 0;
        int iRepeatPO = (int)Singleton<AccountInfo>.instance.Account.CombineCount + 1;
        ResHeroPlusOpenInfo.EConsumeType eType = GetCombinePrice(out iPrice, iCombineGrade, iRepeatPO);

        //조합 안내문
        SetTipComment(eType, iPrice);

        //조합버튼 관련 정보
        SetCombineButtonInfo(eType, iPrice);

        // 조합 포인트 게이지 처리
        UpdateCombinePointGauge();
    }

    /// <summary>
    /// Appends a currency-specific line to the base tip; that line takes the price as its format
    /// argument. With no currency, only the base tip is shown.
    /// </summary>
    public void SetTipComment(ResHeroPlusOpenInfo.EConsumeType eType, int iPrice)
    {
        string sComent = string.Empty;

        if (eType == ResHeroPlusOpenInfo.EConsumeType.CType_Gold)
        {
            sComent = Localization.Get("HeroCombineSuccessTip") + Localization.Get("HeroCombineSuccessTip3");
            LbCombineComment.text = string.Format(sComent, iPrice);
        }
        else if (eType == ResHeroPlusOpenInfo.EConsumeType.CType_Crystal)
        {
            sComent = Localization.Get("HeroCombineSuccessTip") + Localization.Get("HeroCombineSuccessTip2");
            LbCombineComment.text = string.Format(sComent, iPrice);
        }
        else
        {
            LbCombineComment.text = Localization.Get("HeroCombineSuccessTip");
        }
    }

    /// <summary>
    /// Free select shows its own label with price 0. Otherwise the label depends on bPlusOpened and
    /// the looked-up price is shown. The currency icon follows eType. With CType_None the price is
    /// forced to 0 and one icon is hidden by grade: crystal below 6, gold at 6 or above.
    /// </summary>
    public void SetCombineButtonInfo(ResHeroPlusOpenInfo.EConsumeType eType, int iPrice)
    {
        if (IsActiveFreeSelect)
        {
            LbPlusOpen.text = Localization.Get("FreeSellect");
            LbPlusOpenPrice.text = "0";
        }
        else
        {
            if (bPlusOpened)
                LbPlusOpen.text = Localization.Get("RePlusOpen");
            else
                LbPlusOpen.text = Localization.Get("PlusOpen");

            LbPlusOpenPrice.text = iPrice.ToString();
        }
        
        if (eType == ResHeroPlusOpenInfo.EConsumeType.CType_Gold)
        {
            SpCrystal.gameObject.SetActive(false);
            SpGold.gameObject.SetActive(true);
        }
        else if (eType == ResHeroPlusOpenInfo.EConsumeType.CType_Crystal)
        {
            SpCrystal.gameObject.SetActive(true);
            SpGold.gameObject.SetActive(false);
        }
        else
        {
            if(iCombineGrade < 6)
                SpCrystal.gameObject.SetActive(false);
            else
                SpGold.gameObject.SetActive(false);

            LbPlusOpenPrice.text = "0";
        }
    }

    /// <summary>
    /// The gauge appears only for grades above 5 with the evolution-point content open. Its label
    /// shows the current CombinePoint against MaxCombinePoint.
    /// </summary>
    private void UpdateCombinePointGauge()
    {
        if (iCombineGrade <= 5 || !Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_EvolutionPoint))
        {
            SlProgressCombinePoint.gameObject.SetActive(false);
            return;
        }

        SlProgressCombinePoint.gameObject.SetActive(true);

        SlProgressCombinePoint.value = Mathf.Clamp(Singleton<AccountInfo>.instance.Account.CombinePoint / MaxCombinePoint, 0f, 1f);
        int i = (int)Singleton<AccountInfo>.instance.Account.CombinePoint;
        LbProgressCombinePoint.text = string.Format(Localization.Get("CombinePoint"), i.ToString(), MaxCombinePoint.ToString());
    }
    #endregion
}
