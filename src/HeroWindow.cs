/*
 * Shows one hero's details inside the lobby deck screen and turns each action on that hero into a
 * server request or a SendMessage to MainLobbyController. The actions are sell, divide, combine,
 * transcend, enchant, medicine, experience potions and costume. Init runs InitUI to cache child
 * objects by fixed hierarchy paths, points the UIButtonMessage components at the right receivers,
 * then hides the window. OpenWindow chooses the normal or immortal right menu, stores the
 * DeckManager, applies tutorial locks and calls SetHeroInfo, which refreshes the labels, the 3D
 * model and the party buttons; it then asks for costume info and starts a cooldown label
 * coroutine. The right side switches between three panels: hero info, medicine, and experience-up.
 * The experience-up panel builds a local preview in UsedExpPotionCount and IncEXPUPValue that
 * reaches the server only after confirmation and is cleared on success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// Prefab-based singleton window for the lobby. Init must run before OpenWindow, because every
/// cached UI reference used by the other methods is filled in InitUI.
/// </summary>
public class HeroWindow : Singleton_PrefabUI<HeroWindow>
{
    #region ================================ Private Var

    /// <summary>
    /// Root of most FindChild lookups ("Anchor_Center/Panel"); it stays null until InitUI runs.
    /// </summary>
    private Transform Panel_Transform = null;
    
    /// <summary>
    /// Set by OpenWindow, possibly to null; UpdateButtons and the party and close handlers test it
    /// for null, but the sell, divide and enchant paths call it directly.
    /// </summary>
    DeckManager DeckMgr;
    HeroInfo heroInfo = null;
    GameObject GmRight_MedicineInfo;    // 메인 버튼 -> 힘의 약 강화 메뉴
    GameObject GmRight_HeroInfo;        // 돌아가기 버튼 -> 기본 정보 메뉴
    GameObject GmRight_EXPUPInfo;       // 메인 버튼 -> 경험치 강화 메뉴
    GameObject GmLeft_HeroStatInfo;     // 히어로 스텟 정보 메뉴
    Equipments equipments = new Equipments();
    /*수련의 약과 경험치 강화 제약식*/
    UISprite SpSelectMarkMedicine;
    /// <summary>
    /// Medicine slot sprites 0..2. InitUI fills the buff text of slot i from (EMedicineType)i, and
    /// UpdateMyMedicineCount writes Atk, Def and HP counts into slots 0, 1 and 2.
    /// </summary>
    UISprite[] SpMedicineSlotList = new UISprite[3];
    UILabel[] LbMedicineCurCount = new UILabel[3];
    UILabel[] LbMedicineBuffDesc = new UILabel[3];
    UISprite SpSelectMarkEXPUP;
    /// <summary>
    /// Exp potion slot sprites; the click handlers bind slot 0 to the small potion, 1 to the middle
    /// and 2 to the big one.
    /// </summary>
    UISprite[] SpEXPUPSlotList = new UISprite[3];
    UILabel[] LbEXPUPCurCount = new UILabel[3];
    UILabel LbBeforeEXPUP;
    UILabel LbAfterEXPUP;
    /// <summary>
    /// Potions queued in the current preview but not yet sent, indexed 0 small, 1 middle, 2 big.
    /// This order is the reverse of the EExpPotion values, so UpdateExpPotion maps each case by
    /// hand.
    /// </summary>
    int[] UsedExpPotionCount = new int[3];
    /// <summary>
    /// Total experience added by the queued potions; it affects only the preview labels until
    /// MessageBoxUseExpPotion sends the counts.
    /// </summary>
    float IncEXPUPValue = 0;
    /// <summary>
    /// Potion chosen by the last slot click; None after ResetExpPotion, and then UpdateExpPotion
    /// adds nothing.
    /// </summary>
    EExpPotion LastSelectedExpPotion = EExpPotion.None;
    /// <summary>
    /// Declared order is Big=0, Middle=1, Small=2, None=3; these values are never used as indices
    /// into the slot or count arrays.
    /// </summary>
    enum EExpPotion { BigExpPotion = 0, MiddleExpPotion, SmallExpPotion, None };
    UILabel LbExpUpTip;
    UISprite SpExpUpActiveEffect;
    GameObject SpMaster;
    UIButton btHeroTranscendImmortal = null;
    UIButton btHeroTranscend = null;
    UIButton BTCostume;
    /// <summary>
    /// Labels showing "used/max" medicine counts, indexed by (int)EMedicineType and filled by
    /// UpdateData.
    /// </summary>
    UILabel[] uiMedicineUseCnt = new UILabel[3];
    HeroViewWithItem heroViewWindow = null;
    GameObject Button_LeftParty = null;
    GameObject Button_LeftAllParty = null;
    GameObject Button_Formation = null;
    UILabel Label_Button_Formation = null;
    UILabel Label_Button_LeftParty = null;

    /*불멸의 용사 변신 제약식*/
    UILabel LbTranscend = null;
    /// <summary>
    /// Cooldown text under the immortal change button; hidden in InitUI and shown only while
    /// UpdateImmortalChangeLabel sees time remaining.
    /// </summary>
    UILabel LbImmortalChange_Cooltime = null;

    /// <summary>
    /// Alias for whichever right menu OpenWindow chose; OnClick_HeroInfo, OnClick_MedicineInfo and
    /// OnClick_EXPUP toggle it, so it must be set before any of them run.
    /// </summary>
    GameObject RightMenu = null;
    GameObject RightMenuNormal = null;
    GameObject RightMenuImmortal = null;

    UISprite uiTreeSkill = null;
    /// <summary>
    /// True only after a successful costume info response; OnClick_Costume ignores clicks until
    /// then.
    /// </summary>
    bool IsAckCostumeInfo = false;

    /// <summary>
    /// Static builder shared by every use in this class; GetSkillDesc clears it before formatting,
    /// while OnClick_Sell appends first and clears afterwards.
    /// </summary>
    private static StringBuilder sb = new StringBuilder();
    #endregion

    #region ================================ Private Properties
    public DeckManager deckManager
    {
        get { return DeckMgr; }
        set { DeckMgr = value; }
    }

    public HeroInfo HeroInfo
    {
        get { return heroInfo; }
        set { heroInfo = value; }
    }

    /// <summary>
    /// Uses the costume button's own active state as the record of whether the hero has a costume,
    /// so it depends on SetExistCostume being the only code that toggles that button.
    /// </summary>
    bool IsExistCostume
    {
        get
        {
            if (BTCostume == null)
                return false;

            return BTCostume.gameObject.activeSelf;
        }
    }
    #endregion
    #region 초보자 시스템 관련 변수
    UILabel LBEvolution;
    UIButton BtMedicineApply;
    UIButton BtExpUPApply;
    UIToggle HideCostume;
    TooltipWithTitle ToolTip;
    UIButton BtCombine;
    UIButton BtDivide;
    UIButton BtTranscend;
    UIButton BtResurrect;
    UIButton BtChangeExp;

    /// <summary>
    /// Lock overlays drawn over the tutorial-gated buttons; SetBlock keeps each one visible exactly
    /// when its button is disabled.
    /// </summary>
    GameObject BlCombine;
    GameObject BlDivide;
    GameObject BlTranscend;
    GameObject BlResurrect;
    GameObject BlChangeExp;
    #endregion
    //BuffCount
    void InitUI()
    {
        // Caches every child used later, by fixed names under the panel; a renamed or moved child
        // makes the matching FindChild return null and the chained call throw.
        Panel_Transform = this.gameObject.transform.FindChild("Anchor_Center/Panel");

        // The hero view lives on the same object as GmRight_HeroInfo ("Right_HeroInfo"), which
        // matters for the button retargeting in Init.
        heroViewWindow = transform.FindChild("Anchor_Center/Panel/Right_HeroInfo").GetComponent<HeroViewWithItem>();
        heroViewWindow.InitUI();

        SpMaster = Panel_Transform.FindChild("Right_HeroInfo/Panel_Center/SpMaster").gameObject;
        SpMaster.SetActive(false);

        // Maps the three "+" stat labels to the medicine types, so label 4 shows attack, 5 defense
        // and 6 HP use counts.
        uiMedicineUseCnt[(int)HeroInfo.EMedicineType.ATK] = Panel_Transform.FindChild("Right_HeroInfo/Left/HeroStat_Value/Label_Value_4_Plus").GetComponent<UILabel>();
        uiMedicineUseCnt[(int)HeroInfo.EMedicineType.DEF] = Panel_Transform.FindChild("Right_HeroInfo/Left/HeroStat_Value/Label_Value_5_Plus").GetComponent<UILabel>();
        uiMedicineUseCnt[(int)HeroInfo.EMedicineType.HP] = Panel_Transform.FindChild("Right_HeroInfo/Left/HeroStat_Value/Label_Value_6_Plus").GetComponent<UILabel>();
        
        Button_LeftParty = Panel_Transform.FindChild("Bottom/Button_LeftParty").gameObject;
        Button_LeftAllParty = Panel_Transform.FindChild("Bottom/Button_LeftAllParty").gameObject;
        Button_Formation = Panel_Transform.FindChild("Bottom/Button_ChangeFormation").gameObject;

        Label_Button_LeftParty = Button_LeftParty.GetComponentInChildren<UILabel>();
        Label_Button_Formation = Button_Formation.GetComponentInChildren<UILabel>();

        // The formation label is not set here; UpdateButtons rewrites it on every refresh.
        Label_Button_LeftParty.text = Localization.Get("PartyLeft");

        //우측 기본 정보 버튼 ============================================================
        RightMenuNormal = Panel_Transform.FindChild("Right").gameObject;

        RightMenuImmortal = Panel_Transform.FindChild("Right_Immortal").gameObject;


        // BtTranscend and LbTranscend are assigned again near the end of this method from the
        // "Right" object, and those later values are the ones kept.
        BtTranscend = RightMenuNormal.transform.FindChild("Button_HeroTranscend").GetComponent<UIButton>();
        LbTranscend = RightMenuNormal.transform.FindChild("Button_HeroTranscend/Label").GetComponent<UILabel>();
        btHeroTranscendImmortal = RightMenuNormal.transform.FindChild("Button_HeroTranscendImmortal").GetComponent<UIButton>();

        // Only the immortal menu has the cooldown label; it starts hidden so a non-immortal hero
        // never shows a stale time.
        LbImmortalChange_Cooltime = RightMenuImmortal.transform.FindChild("Button_ImmortalChange/Label_Cooltime").GetComponent<UILabel>();
        LbImmortalChange_Cooltime.gameObject.SetActive(false);
        //우측 약 정보 버튼 ==========================================================
        GmRight_HeroInfo = Panel_Transform.FindChild("Right_HeroInfo").gameObject;
        GmLeft_HeroStatInfo = Panel_Transform.FindChild("Right_HeroInfo/Left").gameObject;
        GmRight_MedicineInfo = Panel_Transform.FindChild("Right_MedicineInfo").gameObject;
        GmRight_EXPUPInfo = Panel_Transform.FindChild("Right_EXPUPInfo").gameObject;
		BtMedicineApply = GmRight_HeroInfo.transform.FindChild("BT_DrinkMedicine").GetComponent<UIButton>();
        BtExpUPApply = GmRight_HeroInfo.transform.FindChild("Panel_Center/BT_EXPUP").GetComponent<UIButton>();
        LbExpUpTip = GmRight_EXPUPInfo.transform.FindChild("Center/Background2/LB_Desc").GetComponent<UILabel>();

        //수련의 약 메뉴
        SpSelectMarkMedicine = GmRight_MedicineInfo.transform.FindChild("Center/SP_SelectMark").GetComponent<UISprite>();
        SpMedicineSlotList[0] = GmRight_MedicineInfo.transform.FindChild("Center/SP_Slot1").GetComponent<UISprite>();
        SpMedicineSlotList[1] = GmRight_MedicineInfo.transform.FindChild("Center/SP_Slot2").GetComponent<UISprite>();
        SpMedicineSlotList[2] = GmRight_MedicineInfo.transform.FindChild("Center/SP_Slot3").GetComponent<UISprite>();
        // The bound is LbMedicineCurCount.Length (3), which matches both slot arrays; slot i gets
        // its buff description from medicine type i.
        for (int i = 0; i < LbMedicineCurCount.Length; i++)
        {
            LbMedicineCurCount[i] = SpMedicineSlotList[i].transform.FindChild("LB_Count").GetComponent<UILabel>();
            LbMedicineBuffDesc[i] = SpMedicineSlotList[i].transform.FindChild("LB_Desc").GetComponent<UILabel>();
            LbMedicineBuffDesc[i].text = Utility.Game.GetMedicineBuffDesc((HeroInfo.EMedicineType)i);
        }
        //=====================================================
        Utility.Game.stringBuilder.Length = 0;

        //경험치 강화 
        SpSelectMarkEXPUP = GmRight_EXPUPInfo.transform.FindChild("Center/SP_SelectMark").GetComponent<UISprite>();
        SpEXPUPSlotList[0] = GmRight_EXPUPInfo.transform.FindChild("Center/SP_Slot1").GetComponent<UISprite>();
        SpEXPUPSlotList[1] = GmRight_EXPUPInfo.transform.FindChild("Center/SP_Slot2").GetComponent<UISprite>();
        SpEXPUPSlotList[2] = GmRight_EXPUPInfo.transform.FindChild("Center/SP_Slot3").GetComponent<UISprite>();
        // Each exp slot's PressControl gets CheckExpPotionApply as its check callback and
        // DrinkExpPotion as its work callback; the potion they act on is the one last picked
        // through the slot click handlers.
        for (int i = 0; i < SpEXPUPSlotList.Length; i++)
        {
            PressControl press = SpEXPUPSlotList[i].GetComponent<PressControl>();
            press.WorkRoutinue = DrinkExpPotion;
            press.CheckRoutinune = CheckExpPotionApply;
        }
        
        LbBeforeEXPUP = GmRight_EXPUPInfo.transform.FindChild("Center/SP_BeforeEXP/Label").GetComponent<UILabel>();
        LbAfterEXPUP = GmRight_EXPUPInfo.transform.FindChild("Center/SP_AfterEXP/Label").GetComponent<UILabel>();
        SpExpUpActiveEffect = GmRight_EXPUPInfo.transform.FindChild("Center/Background/BT_Apply/Effect").GetComponent<UISprite>();
        
        // Uses LbMedicineCurCount.Length as the bound because all the three-slot arrays have the
        // same length.
        for (int i = 0; i < LbMedicineCurCount.Length; i++)
        {
            LbEXPUPCurCount[i] = SpEXPUPSlotList[i].transform.FindChild("LB_Count").GetComponent<UILabel>(); 
        }
        //=====================================================
        Utility.Game.stringBuilder.Length = 0;

        // The costume button and hide toggle start hidden; only Ack_CostumeInfo or
        // OnClick_HeroInfo turn them on through SetExistCostume.
        BTCostume = Panel_Transform.FindChild("BT_Costume").GetComponent<UIButton>();
        BTCostume.gameObject.SetActive(false);
        HideCostume = Panel_Transform.FindChild("Toggle_Costume").GetComponent<UIToggle>();
        HideCostume.gameObject.SetActive(false);
        
        //=====================================================
        ToolTip = Panel_Transform.FindChild("Panel_ToolTip").GetComponent<TooltipWithTitle>();
        BtTranscend = Panel_Transform.FindChild("Right/Button_HeroTranscend").GetComponent<UIButton>();
        BtCombine = Panel_Transform.FindChild("Right/Button_HeroCombine").GetComponent<UIButton>();
        BtDivide = Panel_Transform.FindChild("Right/Button_HeroDivide").GetComponent<UIButton>();
        BtChangeExp = Panel_Transform.FindChild("Right/Button_ChangeEXP").GetComponent<UIButton>();

        // Lock overlays follow the SpLockNN naming: 00 combine, 01 divide, 02 transcend, 04 exp
        // exchange.
        Transform TfBlock = Panel_Transform.FindChild("Right/RightBlock");

        BlCombine = TfBlock.FindChild("SpLock00").gameObject;
        BlDivide = TfBlock.FindChild("SpLock01").gameObject;
        BlTranscend = TfBlock.FindChild("SpLock02").gameObject;
        BlChangeExp = TfBlock.FindChild("SpLock04").gameObject;
        LbTranscend = BtTranscend.transform.FindChild("Label").GetComponent<UILabel>();
    }
    
    /// <summary>
    /// Init is the one-time setup: cache references, route button messages, then hide the window so
    /// that OpenWindow is what shows it.
    /// </summary>
    public override void Init()
    {
        InitUI();
        //==============================================================================
        GameObject parentObject = this.gameObject;
        // Every button message in the window first targets this object; the next loop then
        // retargets the buttons inside the hero view to that view. The order matters: swapped, the
        // view's buttons would call this window.
        UIButtonMessage[] buttonMsgs = this.gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < buttonMsgs.Length; i++)
        {
            buttonMsgs[i].target = parentObject;
        }
        buttonMsgs = heroViewWindow.gameObject.GetComponentsInChildren<UIButtonMessage>();
        for(int i = 0; i < buttonMsgs.Length; i++)
        {
            buttonMsgs[i].target = heroViewWindow.gameObject;
        }
        // GetComponentsInChildren without the inactive flag skips inactive objects. Both apply
        // buttons sit under Right_HeroInfo, where heroViewWindow lives, so the loop above may have
        // pointed them at the view; this points them back here when their content is open.
        if (Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_Medicine))
        {
            BtMedicineApply.GetComponent<UIButtonMessage>().target = parentObject;
        }
        if (Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_ExpMedicine))
        {
            BtExpUPApply.GetComponent<UIButtonMessage>().target = parentObject;
        }

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Command From DeckMgr
    /// </summary>
    /// <param name="hInfo"></param>
    public void SetHeroInfo(HeroInfo hInfo)
    {
        // Order matters: UpdateData fills labels, UpdateModel rebuilds the 3D model, UpdateButtons
        // reads DeckMgr and the deck lists, and UpdateSwitchContents hides anything locked
        // afterwards.
        this.heroInfo = hInfo;
        
        // A fresh dictionary is filled by reference with the hero's equipped items and handed to
        // the view.
        Dictionary<string, Itemable> itemListForDummy = new Dictionary<string, Itemable>();
        hInfo.GetEquippedItemDic(ref itemListForDummy);
        heroViewWindow.SetHeroInfo(hInfo, itemListForDummy);
        equipments.SetHeroInfo(heroInfo);

        UpdateData();
        UpdateModel(true);
        UpdateButtons();
        UpdateSwitchContents();
    }

    public void UpdateSwitchContents()
    {
        // This method only hides objects and never shows them. OnClick_HeroInfo reactivates every
        // child and then calls it again, so locked contents stay hidden.
        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_HeroSoulMaster))
        {
            RightMenuImmortal.gameObject.SetActive(false);
        }

        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_Medicine))
        {
            uiMedicineUseCnt[0].gameObject.SetActive(false);
            uiMedicineUseCnt[1].gameObject.SetActive(false);
            uiMedicineUseCnt[2].gameObject.SetActive(false);
            BtMedicineApply.gameObject.SetActive(false);
        }

        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_ExpMedicine))
        {
            BtExpUPApply.gameObject.SetActive(false);
        }
    }

    public override void CloseWindow(bool bConfirm = true)
    {
        // The bConfirm argument is ignored; the base close always gets false.
        base.CloseWindow(false);
    }

    public void OpenWindow(DeckManager dm, HeroInfo hInfo)
    {
        // Opens with a null argument; the hero, deck manager and menus are set up by the steps
        // below.
        base.OpenWindow(null);
        // 기본 Right메뉴가 활성화 되어있는 상태에서 넘어온다면 불멸의 Right메뉴가 잠시동안 겹칠 수 있기 때문에
        // 전체적으로 비활성화 시켜준다.
        RightMenuNormal.SetActive(false);
        RightMenuImmortal.SetActive(false);
        if (hInfo.IsImmortalWarrior == false)
        {
            // RightMenu must be chosen before OnClick_HeroInfo, which activates it.
            RightMenu = RightMenuNormal;
        }
        else
        {
            RightMenu = RightMenuImmortal;
        }

        OnClick_HeroInfo();

        // DeckMgr must be stored before SetHeroInfo, because UpdateButtons reads its selected deck
        // index.
        DeckMgr = dm;


        ///초보자 시스템 
        SetBlock();

        SetHeroInfo(hInfo);
        ShowWindow(true);

        // The medicine panel always reopens with the first slot (attack) selected.
        OnClick_MedicineSlot1();

        IsAckCostumeInfo = false;
        WebProtocol_HeroCostume JProtocol = (WebProtocol_HeroCostume)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCostume));
        // Only immortal warriors request costume info from the server; any other hero goes
        // straight to Ack_CostumeInfo(-1), which hides the costume controls.
        if (JProtocol != null && hInfo.IsImmortalWarrior)
        {
            JProtocol.reqType = WebProtocol_HeroCostume.EReqType.Req_CostumeInfo;
            JProtocol.Request(Ack_CostumeInfo, Ack_CostumeInfo);
        }
        else
        {
            Ack_CostumeInfo(-1);
        }

        // Starts the coroutine by name; it ends by itself once the cooldown is over or heroInfo is
        // null.
        StartCoroutine("UpdateImmortalChangeLabel");
    }

    /// <summary>
    /// 초보자 시스템, 단/분/합/거 관련 버튼 접근 여부
    /// </summary>
    void SetBlock()
    {
        // CheckOpen returns 0 for an opened step, so each flag is true when the tutorial step is
        // done; any other value is the step number that OnClickBlock shows in its tooltip.
        bool isEvolution = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroEvolution) == 0;
        bool isDivide = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroDivide) == 0;
        bool isTranscend = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroTranscend) == 0;
        bool isAccessEXP = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroChangeExp) == 0;

        BtCombine.isEnabled = isEvolution;
        BtDivide.isEnabled = isDivide;
        BtTranscend.isEnabled = isTranscend;
        BtChangeExp.isEnabled = isAccessEXP;

        // The overlay must be visible exactly when the button is disabled; SetActive is called
        // only when the current state is wrong.
        if (BlCombine.activeSelf == isEvolution)
        {
            BlCombine.SetActive(!isEvolution);
        }
        if (BlDivide.activeSelf == isDivide)
        {
            BlDivide.SetActive(!isDivide);
        }
        if (BlTranscend.activeSelf == isTranscend)
        {
            BlTranscend.SetActive(!isTranscend);
        }
        if (BlChangeExp.activeSelf == isAccessEXP)
        {
            BlChangeExp.SetActive(!isAccessEXP);
        }
    }
    public void ShowWindow(bool b)
    {
        // Calls SetActive only when the current state differs from the requested one.
        if (this.gameObject.activeSelf ==  !b)
        {
            this.gameObject.SetActive(b);
        }
    }

    void UpdateButtons()
    {
        // With heroInfo null nothing is refreshed and the previous hero's buttons stay as they
        // were.
        if (this.heroInfo == null)
            return;

        //덱에 현재 HeroInfo가 등록되어 있는지
        bool bHeroInDeck = false;
        if (DeckMgr != null)
        {
            // Checks membership in the deck the deck manager currently shows; IsExistHeroInDeck
            // returns a slot index, or a negative value when the hero is absent.
            bHeroInDeck = Singleton<AccountInfo>.instance.IsExistHeroInDeck(DeckMgr.selectedDeckIndex, this.heroInfo.UID) >= 0;
        }

        Label_Button_Formation.text = Localization.Get("PartyJoin");

        // Checks membership in any deck, without a deck index.
        bool IsExistHero = (Singleton<AccountInfo>.instance.IsExistHeroInDeck(heroInfo.UID) >= 0);
        bool bJoinPartyButton = false;
        // Three cases. In the shown deck: leave button labeled "PartyLeft". In no deck: leave
        // button hidden. Only in other decks: the leave button is relabeled "PartyAllLeft" and
        // marked with bJoinPartyButton.
        if (bHeroInDeck == true)
        {
            if (Button_LeftParty.activeSelf == false)
            {
                Button_LeftParty.SetActive(true);
            }

            Label_Button_LeftParty.text = Localization.Get("PartyLeft");
        }
        else if (IsExistHero == false)
        {
            if (Button_LeftParty.activeSelf == true)
            {
                Button_LeftParty.SetActive(false);
            }
        }
        else
        {
            if (Button_LeftParty.activeSelf == false)
            {
                Button_LeftParty.SetActive(true);
            }

            Label_Button_LeftParty.text = Localization.Get("PartyAllLeft");
            bJoinPartyButton = true;
        }
       
        int joinCount = 0;
        // Counts membership over deck indices 0 to 3, so the count ranges from 0 to 4.
        for (int i = 0; i < 4; i++)
        {
            if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(i, heroInfo.UID) >= 0)
            {
                joinCount++; //특정덱에 들어갔니?
            }
        }

        //영입하기 버튼
        //1. 동료가 여러정거장에 투입되어 있을 때
        //2. 동료가 한 정거장에만 투입되어 있고 그 정거장이 지금 덱 매니저가 보여주는 정거장이 아닐 때
        //3. 동료가 어떠한 정거장에도 들어가 있지 않을 때

        bool bLeftAllParty = false;
        // Example: hero in decks 0 and 2, deck 0 shown. bHeroInDeck is true and joinCount is 2, so
        // both leave buttons show. Hero only in deck 0 with deck 0 shown gives joinCount 1, so
        // only the single leave button shows. Hero only in deck 2 sets bJoinPartyButton, so the
        // all-leave button stays hidden.
        if (joinCount > 0 && bJoinPartyButton == false)
        {
            if (joinCount == 1 && bHeroInDeck == true)
            {
                bLeftAllParty = false;
            }
            else
            {
                bLeftAllParty = true;
            }
        }

        if (bLeftAllParty == true)
        {
            if (Button_LeftAllParty.activeSelf == false)
            {
                Button_LeftAllParty.SetActive(true);
            }
        }
        else
        {
            if (Button_LeftAllParty.activeSelf == true)
            {
                Button_LeftAllParty.SetActive(false);
            }
        }

        // The immortal transcend button replaces the normal one only for a second-transcended
        // grade 6 hero while the soul master content is open.
        if (IsActiveButtonTranscendImmortal() == false ||
            Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_HeroSoulMaster) == false)
        {
            btHeroTranscendImmortal.gameObject.SetActive(false);
            BtTranscend.gameObject.SetActive(true);
        }
        else
        {
            btHeroTranscendImmortal.gameObject.SetActive(true);
            BtTranscend.gameObject.SetActive(false);
        }
        // The hide-costume flag is stored per hero UID, with 1 meaning hidden.
        HideCostume.value = (EncryptedPlayerPrefs.GetInt(this.HeroInfo.UID) == 1);

        // Hides the costume controls on every refresh; in OpenWindow the costume info response
        // that follows can show them again.
        SetExistCostume(false);
    }

    /// <summary>
    /// heroInfo가 바뀌지 않았으면 모델 갱신 할 필요없다.
    /// </summary>
    public void UpdateModel(bool bForceChange = false)
    {
        // Transcend is checked before IsImmortalWarrior, so a transcended hero always gets the
        // transcending bone model, whatever its immortal flag.
        if (heroInfo == null)
            return;

        if (heroInfo.Transcend >= 1)
        {
            Hero3DViewer.instance.SetModel(heroInfo.ResID, heroInfo, (int)EBoneModel.SB_TRI_LAST_TRANSCENDING, heroInfo.Is2ndTranscend, bForceChange);
            // A second transcend adds a bone effect on top of the model set just above.
            if (heroInfo.Transcend >= 2)
            {
                Hero3DViewer.instance.AttachBoneEffect((int)EBoneEffect.SE_TRI_LAST_DESTROY);
            }
        }
        else if (heroInfo.IsImmortalWarrior)
        {
            // The immortal model ignores the second-transcend argument and always passes false.
            Hero3DViewer.instance.SetModel(heroInfo.ResID, heroInfo, (int)EBoneModel.SB_UNITMODEL_IMMORTAL_TRANSCENDING, false, bForceChange);
        }
        else
        {
            Hero3DViewer.instance.SetModel(heroInfo.ResID, heroInfo, (int)EBoneModel.SB_NONE, false, bForceChange);
        }
        
    }

    void UpdateData()
    {
        if(heroInfo == null)
            return;

        // Without a resource entry for ResID, nothing below runs, including the hero view's own
        // UpdateData.
        ResCreature rc = ResouceManager.instance.GetRes(heroInfo.ResID);
        if(rc == null)
            return;
        
        //SP_BasicAbility
        if (Singleton<AccountInfo>.instance.heroBooks.ContainsKey(rc.Index) && Singleton<AccountInfo>.instance.heroBooks[rc.Index])
        {
            SpMaster.SetActive(true);
        }
        else
        {
            SpMaster.SetActive(false);
        }

        /// 스텟
        Utility.Game.stringBuilder.Length = 0;
        // Each label shows used and maximum counts through the "MedicineUseCount" format, with
        // both values cast to int.
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineUseCount"), (int)heroInfo.MedicineUseAtk, (int)heroInfo.MaxMedicineUseAtk);
        uiMedicineUseCnt[(int)HeroInfo.EMedicineType.ATK].text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineUseCount"), (int)heroInfo.MedicineUseDef, (int)heroInfo.MaxMedicineUseDef);
        uiMedicineUseCnt[(int)HeroInfo.EMedicineType.DEF].text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineUseCount"), (int)heroInfo.MedicineUseHp, (int)heroInfo.MaxMedicineUseHp);
        uiMedicineUseCnt[(int)HeroInfo.EMedicineType.HP].text = Utility.Game.stringBuilder.ToString();

        // Transcend 0 gives the normal label; transcend 1 or more with grade 6 or above gives the
        // second-transcend label; a transcended hero below grade 6 falls back to the normal one.
        if (heroInfo.Transcend <= 0)
        {
            LbTranscend.text = Localization.Get("NormalTranscend");
        }
        else if (heroInfo.Grade >= 6)
        {
            LbTranscend.text = Localization.Get("NormalTranscend2nd");
        }
        else
        {
            LbTranscend.text = Localization.Get("NormalTranscend");
        }

        heroViewWindow.UpdateData();
    }

    bool GetSkillDesc(out string strTitle, out string strDesc, int skillIndex)
    {
        // Both outputs are set to empty before any early return, so callers always receive
        // non-null strings.
        strTitle = string.Empty;
        strDesc = string.Empty;

        // Indices of zero or below mean no skill and return false without a resource lookup.
        if (skillIndex <= 0)
            return false;

        ResSkill rs = ResouceManager.instance.GetResSkill(skillIndex);
        if (rs == null)
            return false;

        sb.Length = 0;
        // The title is formatted from the skill's name and cooldown; the description is used as
        // stored.
        sb.AppendFormat(Localization.Get("TooltipTitleSkill"), rs.Name, rs.CoolTime);
        strTitle = sb.ToString();

        sb.Length = 0;
        strDesc = rs.Desc;
        return true;
    }

    #region =========== 덱매니저 호출 메소드 ==============
    void Ack_HeroDivide(int iErrorCode)
    {
        // A non-zero error code does nothing here; on success the deck manager reloads before the
        // gained heroes are looked up.
        if (iErrorCode == 0)
        {
            deckManager.Init();
            WebProtocol_HeroDivide JProtocol = (WebProtocol_HeroDivide)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroDivide));
            if (JProtocol != null)
            {
                // One entry per UID the server returned; GetHero results go into the array as they
                // are and are shown in the result popup.
                HeroInfo[] heroArr = new HeroInfo[JProtocol.gainedHeroUID.Length];
                for (int i = 0; i < heroArr.Length; i++)
                {
                    heroArr[i] = Singleton<AccountInfo>.instance.GetHero(JProtocol.gainedHeroUID[i]);
                }

                string tip = Localization.Get("HeroDivideSuccessTip");
                string message = Localization.Get("HeroDivideSuccess");

                Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Confirm, tip, null, heroArr, 0, false, message, null, null, TextAlignment.Left, 0, "Sound_Ui_lobby_button_click");
            }
        }
    }
	
    void AckMedicineDivieHero(int iErrorCode)
    {
        // On success the three values of AddMedicineCnt are shown, in index order 0, 1, 2, in the
        // medicine result popup.
        if (iErrorCode == 0)
        {
            deckManager.Init();
            WebProtocol_MedicineDivideHero JProtocol = (WebProtocol_MedicineDivideHero)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MedicineDivideHero));
            if (JProtocol != null)
            {
                Singleton<UIEffectManager>.instance.PlayLight();
                Singleton_PrefabUI<PopupMessageBox_MedicineResult>.instance.OpenWindow(JProtocol.AddMedicineCnt[0], JProtocol.AddMedicineCnt[1], JProtocol.AddMedicineCnt[2]);
            }
        }
    }

    #endregion

    void ClickedMessageBox_Divide(bool bResult)
    {
        if (bResult)
        {
            // A second-transcended hero is divided through the medicine protocol, any other hero
            // through the hero divide protocol; each has its own acknowledgement handler.
            if (this.HeroInfo.Is2ndTranscend == true)
            {
                WebProtocol_MedicineDivideHero JProtocol = (WebProtocol_MedicineDivideHero)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MedicineDivideHero));
                if (JProtocol != null)
                {
                    JProtocol.heroUID = this.HeroInfo.UID;
                    JProtocol.Request(AckMedicineDivieHero, AckMedicineDivieHero);
                }
            }
            else
            {
                WebProtocol_HeroDivide JProtocol = (WebProtocol_HeroDivide)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroDivide));
                if (JProtocol != null)
                {
                    JProtocol.heroUID = this.HeroInfo.UID;
                    JProtocol.Request(Ack_HeroDivide, Ack_HeroDivide);
                }
            }
            // Closes the hero window right after sending, before the acknowledgement arrives, and
            // also when the protocol lookup returned null.
            deckManager.CloseHeroWindow();
        }
    }

    bool CheckHeroInDeckOrShared(string msgInDeck, string msgShared)
    {
        // 덱에 들어가 있는지를 체크한다.
        if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(this.HeroInfo.UID) >= 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msgInDeck, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return true;
        }

        // 바이럴 공유가 되어 있는지를 체크한다.
        if (Singleton<AccountInfo>.instance.Account.SharedHeroUID == this.HeroInfo.UID)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msgShared, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return true;
        }

        return false;
    }

    /// <summary>
    /// =====================================================
    /// <function>
    /// OnClick_Divide          단 버튼
    /// OnClick_Sell            합 버튼
    /// OnClick_Transcend 
    /// OnClick_Combine         거 버튼
    /// OnClick_Enchant         강화 버튼
    /// </function>
    /// =====================================================
    /// </summary>
    public void OnClick_Divide()
    {
        // During the tutorial the click goes to the tutorial deck manager found under the UI
        // camera, and none of the checks below run.
        if (PopupUI_Tutorial2.bStartingNow)
        {
            GameObject objRoot = GameObject.FindGameObjectWithTag("UICamera");
            DeckManager_Tut dm = objRoot.transform.FindChild("DeckMgrUI").GetComponent<DeckManager_Tut>();
            dm.OnClick_Divide();
            return;
        }

        if (CheckHeroInDeckOrShared(Localization.Get("NotifyCantDivideInParty"), Localization.Get("NotifyCantDivideShared")))
            return;

        // Grade 1 heroes cannot be divided.
        if((int)HeroInfo.Grade < 2)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantDivide1Grade"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if (HeroInfo.IsEquipItem())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        //2차 각성이 아닐 때만 검사.
        if (this.HeroInfo.Is2ndTranscend == false)
        {
            // Needs at least two free hero slots. Example: with 50 slots, 48 heroes passes (48 >
            // 48 is false) but 49 is refused. Second-transcended heroes skip this check because
            // they go through the medicine divide path.
            if (Singleton<AccountInfo>.instance.heroes.Count > Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount - 2) //2개이상이어야 가능
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHeroFull"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return;
            }
        }

        string message = "";
        if (this.HeroInfo.Is2ndTranscend == true)
        {
            Utility.Game.stringBuilder.Length = 0;
            // The second-transcend confirmation text is formatted with MEDICINE_BUFF_STAT_PER; the
            // shared builder is cleared both before and after.
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("NotifyReallyDivideHeroTranscend2nd"), Utility.Game.MEDICINE_BUFF_STAT_PER);
            message = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
        else
        {
            message = Localization.Get("NotifyReallyDivideHero");
        }
        string ConfirmMessage = Localization.Get("HeroDivide");
        string OkButton = Localization.Get("DivideConfirm");

        HeroInfo[] mats = new HeroInfo[1];
        mats[0] = this.HeroInfo;

        // Confirmation popup that shows the hero and calls ClickedMessageBox_Divide with the
        // player's choice.
        Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, message, ClickedMessageBox_Divide, mats, 0, false, ConfirmMessage, OkButton, null, TextAlignment.Center, 7016, "Sound_Ui_lobby_button_click", "Sound_Ui_lobby_hero_disassemble");
    }

    void Ack_HeroSell(int iErrorCode)
    {
        // Runs for any error code: the window closes and the deck manager reloads whether or not
        // the sale succeeded.
        deckManager.CloseHeroWindow();
        deckManager.Init();
    }

    void ClickedMessageBox_Sell(bool bResult)
    {
        if (bResult)
        {
            // Equipment is checked again at confirm time, because items may have changed while the
            // popup was open.
            if (HeroInfo.IsEquipItem())
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("EquipItemNotSell"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return;
            }

            WebProtocol_HeroSell JProtocol = (WebProtocol_HeroSell)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroSell));
            if (JProtocol != null)
            {
                JProtocol.heroUID = this.HeroInfo.UID;
                JProtocol.Request(Ack_HeroSell, Ack_HeroSell);
            }
        }
    }

    public void OnClick_Sell()
    {
        // Heroes with transcend 2 or more cannot be sold; this check runs before the deck and
        // shared check.
        if (this.HeroInfo.Transcend >= 2)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantSellHero"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if (CheckHeroInDeckOrShared(Localization.Get("NotifyCantSellInParty"), Localization.Get("NotifyCantSellShared")))
            return;

        // 히어로 장비 착용여부
        if (HeroInfo.IsEquipItem())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        string message;
        string ConfirmMessage;
        // Grade 1 and 2 get the plain sell title; grade 3 and above get a warning title prefixed
        // with an NGUI color tag.
        if (this.HeroInfo.Grade < 3)
        {
            message = Localization.Get("HeroSellUnder3Grade");
            ConfirmMessage = Localization.Get("HeroSell");
        }
        else
        {
            message = Localization.Get("HeroSellAbove3Grade");
            ConfirmMessage = "[FF0000]" + Localization.Get("Warning");
        }

        // Price comes from grade, enchant and level; the message arguments are grade, the name for
        // the current transcend stage, and that price.
        int price = ResouceManager.instance.GetHeroPrice((int)this.HeroInfo.Grade, (int)this.HeroInfo.Enchant, (int)this.HeroInfo.Level);
        sb.AppendFormat(message, (int)this.HeroInfo.Grade, ResouceManager.instance.GetRes(this.HeroInfo.ResID).GetHeroName(this.HeroInfo.Transcend), price);

        message = sb.ToString();
        sb.Length = 0;

        string OkButton = Localization.Get("SellConfirm");

        HeroInfo[] mats = new HeroInfo[1];
        mats[0] = this.HeroInfo;
        Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, message, ClickedMessageBox_Sell, mats, 0, false, ConfirmMessage, OkButton, null, TextAlignment.Left, 0, "sound_Ui_lobby_hero_sell");
        // The popup's selected hero is set after MessageBox is called.
        Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.selectedHeroInfo = this.HeroInfo;
    }

    public void OnClick_Transcend()
    {
        // The second transcend is the last stage, so transcend 2 or more stops here.
        if (this.HeroInfo.Transcend >= 2)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HeroTranscend2ndState"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // 각성 전일 때
        if (this.HeroInfo.Transcend < 1)
        {
            if (CheckHeroInDeckOrShared(Localization.Get("NotifyCantTranscendInParty"), Localization.Get("NotifyCantTranscendShared")))
                return;
        }
        // 각성 후일 때
        else
        {
            if (CheckHeroInDeckOrShared(Localization.Get("NotifyCantTranscend2ndInParty"), Localization.Get("NotifyCantTranscend2ndShared")))
                return;
        }

        // Level and enchant are read once and checked against the thresholds for the current
        // stage.
        int CurFullEnhance = (int)this.HeroInfo.Level;
        int CurEnhanceCount = (int)this.HeroInfo.Enchant;

        // 각성 후일 때
        if (this.HeroInfo.Transcend >= 1)
        {
            // After the first transcend, a second one needs grade 6 or above, level 30 or above
            // and enchant 8 or above. Example: transcend 1, grade 6, level 30, enchant 7 shows the
            // condition message.
            if (this.HeroInfo.Grade <= 5)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HeroTranscendState"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return;
            }
            else if (CurFullEnhance < 30 || CurEnhanceCount < 8)//최대 Enchant가 Default로 했을 때와 달라서 하드코딩함...
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCanTranscend2ndCondition"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return;
            }
        }
        else if (CurFullEnhance < 30 || CurEnhanceCount < 5)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCanTranscendCondition"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // The transcend screen itself belongs to MainLobbyController; this window only validates,
        // hands over the hero and closes.
        GameObject.Find("MainLobbyController").SendMessage("OnClick_HeroTranscend", this.HeroInfo);
        CloseWindow(true);
    }

    public bool IsActiveButtonTranscendImmortal()
    {
        // Decides only whether the immortal button is shown; IsEnableTranscendImmortal adds the
        // level and enchant requirements for actually using it.
        if (this.HeroInfo.Is2ndTranscend == false)
            return false;

        if (this.HeroInfo.Grade != 6)
            return false;

        return true;
    }
    
    public bool IsEnableTranscendImmortal()
    {
        if (this.HeroInfo.Is2ndTranscend == false)
            return false;

        if (this.HeroInfo.Grade != 6)
            return false;

        // Exact matches: only level 35 with enchant 5 qualifies, so a value above or below fails.
        if (this.HeroInfo.Level != 35) // Level 35
            return false;

        if (this.HeroInfo.Enchant != 5) // Stung Count 5
            return false;

        return true;
    }
    public bool IsItemEquimment(HeroInfo info)
    {
        // A null info counts as equipped, so a caller treating true as "blocked" also blocks a
        // missing hero.
        if (info == null)
            return true;
        if (!String.IsNullOrEmpty(info.WeaponID))
            return true;
        if (!String.IsNullOrEmpty(info.ArmorID))
            return true;
        if (!String.IsNullOrEmpty(info.AccessoryID))
            return true;

        return false;
    }

    public void OnClick_TranscendImmortal()
    {
        // Checks run in this order: eligibility, then party or shared, then equipment; each one
        // shows its own popup and stops.
        if (IsEnableTranscendImmortal() == false)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ImmortalTranscendTip"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
        if (CheckHeroInDeckOrShared(Localization.Get("ImmortalTranscendTip2"), Localization.Get("ImmortalTranscendTip3")))
            return;

        if (HeroInfo.IsEquipItem())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        GameObject.Find("MainLobbyController").SendMessage("OnClick_HeroTranscendImmortal", this.HeroInfo);
        CloseWindow(true);
    }

    public void OnClick_Combine()
    {
        // Checks run in order: transcend 2 blocks, party or shared, level below 30 or enchant
        // below 5, then grade above 5.
        if (this.HeroInfo.Transcend >= 2)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantCombineHero"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if (CheckHeroInDeckOrShared(Localization.Get("NotifyCantCombineInParty"), Localization.Get("NotifyCantCombineShared")))
            return;

        int CurFullEnhance = (int)this.HeroInfo.Level;
        int CurEnhanceCount = (int)this.HeroInfo.Enchant;

        if (CurFullEnhance < 30 || CurEnhanceCount < 5)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCanCombineCondition"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if (this.HeroInfo.Grade > 5)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantCombine6Grade"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
        
        // Combining is carried out by MainLobbyController; this window closes after handing the
        // hero over.
        GameObject.Find("MainLobbyController").SendMessage("OnClick_HeroCombine", this.HeroInfo);
        CloseWindow(true);
    }

    public void OnClick_Enchant()
    {
        bool IsMax = false;

        // The enchant cap depends on the stage: 5 after a second transcend, 8 after a first, and
        // EMaxEnchant.Default before any transcend.
        if (this.HeroInfo.Transcend >= 2)
        {
            if (this.HeroInfo.Enchant >= 5)
            {
                IsMax = true;
            }
        }
        else if (this.HeroInfo.Transcend >= 1)
        {
            if (this.HeroInfo.Enchant >= 8)
            {
                IsMax = true;
            }
        }
        else
        {
            if (this.HeroInfo.Enchant >= (int)ResouceManager.EMaxEnchant.Default)
            {
                IsMax = true;
            }
        }

        if (IsMax == true)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MaxEnchant"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        GameObject.Find("MainLobbyController").SendMessage("OnClick_HeroEnchant", this.HeroInfo);
        
        //초보자 가이드 수정사항
        if (PopupUI_Tutorial.IsTutorial() == true)
        {
            deckManager.selectedHeroInfo = null;
        }
        CloseWindow(true);
    }

    public void OnClick_Resurrect()
    {
    }

    public void OnClick_EquipItem()
    {
        GameObject.Find("MainLobbyController").SendMessage("OnClickItemMng");
        CloseWindow(true);
    }

    public void OnClick_ChangeExp()
    {
        // Returns silently with no popup for immortal warriors, heroes above level 30 and any
        // transcended hero.
        if (heroInfo.IsImmortalWarrior == true)
            return;
        if (heroInfo.Level > 30 || heroInfo.Transcend > 0)
        {
            return;
        }

        GameObject.Find("MainLobbyController").SendMessage("OnClick_HeroChangeExp", heroInfo);
        CloseWindow(true);
    }

    public void OnClick_ImmortalChange()
    {
        // The remaining time comes from the hero; any positive total blocks the change and reports
        // days, hours and minutes with the configured cooldown in days.
        TimeSpan RemainTime = heroInfo.GetImmortalChangeCoomTimeRemain();

        if (RemainTime.TotalSeconds > 0)
        {
            string CoolTimeMessage = string.Format(Localization.Get("HaveImmortalChangeCoolTime"), ResouceManager.instance.ImmortalChangeCoolTimeDay, RemainTime.Days, RemainTime.Hours, RemainTime.Minutes);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, CoolTimeMessage, null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
        }
        else
        {
            ResCreature rc = ResouceManager.instance.GetRes(heroInfo.ResID);
            if (rc == null)
                return;

            // Asks for confirmation with the gold cost and the hero's name;
            // MessageBoxCallBack_ImmortalChange does the checks and the request.
            string Message = string.Format(Localization.Get("ImmortalChangeAsk"), ResouceManager.instance.ImmortalChangeGold, rc.GetHeroName(heroInfo.Transcend));
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
                MessageBoxType.MBT_Both,
                Message,
                MessageBoxCallBack_ImmortalChange, null,
                Localization.Get("ChangedObject"), null,
                TextAlignment.Left, "Sound_Ui_lobby_button_click");
        }
    }

    void MessageBoxCallBack_ImmortalChange(bool bResult)
    {
        if (bResult == false)
            return;

        // Account gold is a string parsed with int.Parse; the gold check runs before the party or
        // shared check.
        if (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) < ResouceManager.instance.ImmortalChangeGold)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughGold"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if (CheckHeroInDeckOrShared(Localization.Get("CantImmortalChangeParty"), Localization.Get("CantImmortalChangeShare")))
            return;

        WebProtocol_ImmortalWarrior_ChangeList JProtocol = (WebProtocol_ImmortalWarrior_ChangeList)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior_ChangeList));
        if (JProtocol == null)
            return;

        JProtocol.iSendHeroResID = heroInfo.ResID;

        ResCreature resIMW = ResouceManager.instance.GetRes(JProtocol.iSendHeroResID);
        if (resIMW == null)
            return;

        // For a costume resource, the request sends the resource's GroudID in place of the hero's
        // own ResID.
        if (resIMW.CharType == ResCreature.eCharacterType.Costume)
        {
            JProtocol.iSendHeroResID = resIMW.GroudID;
        }

        JProtocol.Request(Ack_ImmortalChangeList, Ack_ImmortalChangeList);
    }

    public void Ack_ImmortalChangeList(int iErrorCode)
    {
        // Any error, a missing protocol or an empty candidate list ends quietly with no popup.
        if (iErrorCode != 0)
            return;

        WebProtocol_ImmortalWarrior_ChangeList JProtocol = (WebProtocol_ImmortalWarrior_ChangeList)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior_ChangeList));
        if (JProtocol == null)
            return;

        if (JProtocol.ListHeroList.Count <= 0)
            return;

        HeroInfo[] heroArr = new HeroInfo[JProtocol.ListHeroList.Count];

        // Each candidate becomes a display-only HeroInfo whose UID is its list index ("0", "1",
        // ...) and whose level, enchant and grade copy the current hero, so the selection popup
        // shows them at the same strength.
        for (int i = 0; i < JProtocol.ListHeroList.Count; i++)
        {
            heroArr[i] = new HeroInfo();
            heroArr[i].UID = i.ToString();
            heroArr[i].ResID = JProtocol.ListHeroList[i];
            heroArr[i].Level = heroInfo.Level; ;
            heroArr[i].Enchant = heroInfo.Enchant;
            heroArr[i].Grade = heroInfo.Grade;
        }

        Singleton_PrefabUI<PopupMessageBox_ImmortalSelect>.instance.MessageBox(
            heroArr, null, PopupMessageBox_ImmortalSelect.eImmortalSelectType.ImmortalChange);
    }

    //UI 진입시 한번 실행.
    IEnumerator UpdateImmortalChangeLabel()
    {
        // Refreshes once a minute, so the label has minute resolution. It stops, hiding the label,
        // when the cooldown reaches zero; with heroInfo null it stops at once and leaves the label
        // as it was.
        while (true)
        {
            if (heroInfo == null)
                yield break;

            TimeSpan RemainTime = heroInfo.GetImmortalChangeCoomTimeRemain();

            if (RemainTime.TotalSeconds > 0)
            {
                LbImmortalChange_Cooltime.gameObject.SetActive(true);
                LbImmortalChange_Cooltime.text = string.Format(Localization.Get("ImmortalChangeCoolTime"), RemainTime.Days, RemainTime.Hours, RemainTime.Minutes);
                yield return new WaitForSeconds(1.0f * 60);
            }
            else
            {
                LbImmortalChange_Cooltime.gameObject.SetActive(false);
                yield break;
            }
        }
    }

    /// <summary>
    /// Heroinfo팝업 창을 닫는다.
    /// </summary>
    public void OnClick_CloseWindow()
    {
        // During the tutorial the window closes itself and asks the lobby to refresh; otherwise
        // closing goes through the deck manager, and with neither the click does nothing.
        if (PopupUI_Tutorial2.bStartingNow == true)
        {
            CloseWindow();
            GameObject.Find("MainLobbyController").SendMessage("RefreshCurrentUI");
        }
        else if (deckManager != null)
        {
            deckManager.CloseHeroWindow();
        }
    }

    public void OnClick_LeftParty()
    {
        if (deckManager == null)
            return;

        // With no hero loaded, the click just closes the window.
        if (heroInfo == null)
        {
            deckManager.CloseHeroWindow();
            return;
        }

        // Passes false where OnClick_LeftAllParty passes true for the same UID.
        deckManager.LeftParty(heroInfo.UID, false);
    }

    public void OnClick_ChangeFormation()
    {
        if (deckManager == null)
            return;

        deckManager.WaitForSelectFormation();
    }

    public void OnClick_LeftAllParty()
    {
        if (deckManager == null)
            return;

        // The window closes before the leave request, and even when heroInfo is null.
        deckManager.CloseHeroWindow();

        if (heroInfo == null)
            return;

        deckManager.LeftParty(heroInfo.UID, true);
    }

    public void OnClick_MedicineInfo()
    {
        // Hides every direct child of Right_HeroInfo, then turns the left stat panel back on, so
        // stats stay visible beside the medicine panel.
        Transform list = GmRight_HeroInfo.transform;
        for (int i = 0; i < list.childCount; i++)
        {
            Transform temp = list.GetChild(i);
            if (temp != null)
            {
                temp.gameObject.SetActive(false);
            }
        }
        GmLeft_HeroStatInfo.SetActive(true);
        RightMenu.SetActive(false);

        GmRight_MedicineInfo.SetActive(true);
        GmRight_EXPUPInfo.SetActive(false);

        UpdateMyMedicineCount();

        // The hide-costume toggle belongs to the info view and is hidden while the medicine panel
        // is open.
        if (HideCostume.gameObject.activeSelf == true)
        {
            HideCostume.gameObject.SetActive(false);
        }
    }

    void UpdateMyMedicineCount()
    {
        // Slot order is attack, defense, HP, matching the indices OnClick_MedicineDrink relies on;
        // the shared builder is cleared between labels.
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemCount"), (int)Singleton<AccountInfo>.instance.Account.MedicineAtkCount);
        LbMedicineCurCount[0].text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemCount"), (int)Singleton<AccountInfo>.instance.Account.MedicineDefCount);
        LbMedicineCurCount[1].text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemCount"), (int)Singleton<AccountInfo>.instance.Account.MedicineHPCount);
        LbMedicineCurCount[2].text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
    }

    public void OnClick_HeroInfo()
    {
        // Reactivates every child hidden by the medicine or exp panels; UpdateSwitchContents then
        // hides the locked ones again.
        Transform list = GmRight_HeroInfo.transform;
        for (int i = 0; i < list.childCount; i++)
        {
            Transform temp = list.GetChild(i);
            if (temp != null)
            {
                temp.gameObject.SetActive(true);
            }
        }
        RightMenu.SetActive(true);
        UpdateSwitchContents();

        GmRight_MedicineInfo.SetActive(false);
        GmRight_EXPUPInfo.SetActive(false);

        // Restores the hide-costume toggle that the other panels hid, but only while the costume
        // button is active.
        if (IsExistCostume == true)
        {
            SetExistCostume(true);
        }
    }

    public void OnClick_MedicineSlot1()
    {
        // The selected slot is recorded only by reparenting the mark; OnClick_MedicineDrink and
        // its confirm callback read the mark's parent to learn the choice.
        SpSelectMarkMedicine.transform.parent = SpMedicineSlotList[0].transform;
        SpSelectMarkMedicine.transform.localPosition = Vector3.zero;
    }
    public void OnClick_MedicineSlot2()
    {
        SpSelectMarkMedicine.transform.parent = SpMedicineSlotList[1].transform;
        SpSelectMarkMedicine.transform.localPosition = Vector3.zero;
    }
    public void OnClick_MedicineSlot3()
    {
        SpSelectMarkMedicine.transform.parent = SpMedicineSlotList[2].transform;
        SpSelectMarkMedicine.transform.localPosition = Vector3.zero;
    }
    public void OnClick_MedicineDrink()
    {
        int curUseCount = 0;
        int curPotionCount = 0;
        int maxUSeCount = 0;
        HeroInfo.EMedicineType eType;
        // Any parent other than slots 0 and 1 is treated as the HP slot.
        if (SpSelectMarkMedicine.transform.parent == SpMedicineSlotList[0].transform)
        {
            curPotionCount = (int)Singleton<AccountInfo>.instance.Account.MedicineAtkCount;
            eType = HeroInfo.EMedicineType.ATK;
            curUseCount = (int)this.HeroInfo.MedicineUseAtk;
            maxUSeCount = (int)this.HeroInfo.MaxMedicineUseAtk;
        }
        else if (SpSelectMarkMedicine.transform.parent == SpMedicineSlotList[1].transform)
        {
            curPotionCount = (int)Singleton<AccountInfo>.instance.Account.MedicineDefCount;
            eType = HeroInfo.EMedicineType.DEF;
            curUseCount = (int)this.HeroInfo.MedicineUseDef;
            maxUSeCount = (int)this.HeroInfo.MaxMedicineUseDef;
        }
        else
        {
            curPotionCount = (int)Singleton<AccountInfo>.instance.Account.MedicineHPCount;
            eType = HeroInfo.EMedicineType.HP;
            curUseCount = (int)this.HeroInfo.MedicineUseHp;
            maxUSeCount = (int)this.HeroInfo.MaxMedicineUseHp;
        }

        // Checks run in order: no medicine in stock, then the hero's use count already at its
        // maximum.
        if (curPotionCount <= 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotHasMedicine"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if (curUseCount >= maxUSeCount)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorAlreadyMaxUseMedicine"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        Utility.Game.stringBuilder.Length = 0;
        // The confirmation text for each type is formatted with MEDICINE_BUFF_STAT_PER cast to
        // int.
        if (eType == HeroInfo.EMedicineType.ATK)
        {
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineNotifyUseAtk"), (int)Utility.Game.MEDICINE_BUFF_STAT_PER);
        }
        else if (eType == HeroInfo.EMedicineType.DEF)
        {
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineNotifyUseDef"), (int)Utility.Game.MEDICINE_BUFF_STAT_PER);
        }
        else
        {
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineNotifyUseHp"), (int)Utility.Game.MEDICINE_BUFF_STAT_PER);
        }

        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(), MessageBoxCallBack_MedicineUseConfirm, null, Localization.Get("MedicineDrink"), null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        Utility.Game.stringBuilder.Length = 0;
    }
    void MessageBoxCallBack_MedicineUseConfirm(bool bResult)
    {
        if (bResult == true)
        {
            WebProtocol_MedicineUse JProtocol = (WebProtocol_MedicineUse)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MedicineUse));
            if (JProtocol != null)
            {
                // The type is read again from the mark's parent at confirm time, not saved from
                // OnClick_MedicineDrink.
                if (SpSelectMarkMedicine.transform.parent == SpMedicineSlotList[0].transform)
                {
                    JProtocol.eUseType = HeroInfo.EMedicineType.ATK;
                }
                else if (SpSelectMarkMedicine.transform.parent == SpMedicineSlotList[1].transform)
                {
                    JProtocol.eUseType = HeroInfo.EMedicineType.DEF;
                }
                else
                {
                    JProtocol.eUseType = HeroInfo.EMedicineType.HP;
                }
                JProtocol.heroUID = heroInfo.UID;

                JProtocol.Request(AckMedicineUse, AckMedicineUse);
            }
        }
    }

    void AckMedicineUse(int iErrorCode)
    {
        // A failed request gives no feedback; on success the enchant result popup opens, and its
        // close callback refreshes the labels.
        if (iErrorCode == 0)
        {
            WebProtocol_MedicineUse JProtocol = (WebProtocol_MedicineUse)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MedicineUse));
            if (JProtocol != null)
            {
                Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
                Singleton<UIEffectManager>.instance.PlayLight();
                Singleton_PrefabUI<PopupMessageBox_HeroEnchant>.instance.OpenWindow(heroInfo, JProtocol.eUseType, MessageBoxCallBack_MedicineUseResult);
            }
        }
    }

    void MessageBoxCallBack_MedicineUseResult(bool bResult)
    {
        // Refreshes the hero's use counts and the account's medicine stock after the result popup
        // closes.
        UpdateData();
        UpdateMyMedicineCount();
    }
    


    void Start()
    {

    }

    void Update()
    {
    }

    public void OnClick_ImmortalEnchant()
    {
        // Each gate fires only when enchant sits exactly at one stage's cap and level is below the
        // next threshold. Example: enchant equal to Transcend1st at level 15 reports level 20 and
        // the Transcend2nd cap.
        if (this.HeroInfo.Level < 10 && this.HeroInfo.Enchant == (int)ResouceManager.EMaxEnchant.Default)
        {
            string msg = string.Format(Localization.Get("ImmortalTranscendTip14"), 10, (int)ResouceManager.EMaxEnchant.Transcend1st);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
        else if (this.HeroInfo.Level < 20 && this.HeroInfo.Enchant == (int)ResouceManager.EMaxEnchant.Transcend1st)
        {
            string msg = string.Format(Localization.Get("ImmortalTranscendTip14"), 20, (int)ResouceManager.EMaxEnchant.Transcend2nd);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
        else if (this.HeroInfo.Level < 30 && this.HeroInfo.Enchant == (int)ResouceManager.EMaxEnchant.Transcend2nd)
        {
            string msg = string.Format(Localization.Get("ImmortalTranscendTip14"), 30, (int)ResouceManager.EMaxEnchant.ImmortalTranscend);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
        else if (this.HeroInfo.Enchant >= (int)ResouceManager.EMaxEnchant.ImmortalTranscend)
        {
            string msg = Localization.Get("MaxEnchant");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        GameObject.Find("MainLobbyController").SendMessage("OnClick_ImmortalEnchantUI", this.HeroInfo);
        CloseWindow(true);
    }

    public void OnClick_SkillPassed()
    {
        // Party or shared heroes cannot pass on skills; the popup's confirm goes to
        // ConfirmSkillSelect.
        if(CheckHeroInDeckOrShared(Localization.Get("ImmortalTranscendTip8"), Localization.Get("ImmortalTranscendTip9")))
            return;

        Singleton_PrefabUI<PopupMessageBox_SkillPassed>.instance.MessageBox(this.HeroInfo, ConfirmSkillSelect);
    }

    void ConfirmSkillSelect(bool bResult)
    {
        if (bResult)
        {
            // The lobby controller takes over only after confirmation, and then this window
            // closes.
            GameObject.Find("MainLobbyController").SendMessage("OnClick_SkillPassedImmortal", this.HeroInfo);
            CloseWindow(true);
        }
    }


	void Ack_CostumeInfo(int iErrorCode)
    {
        // Costume controls show when the hero's resource has costume items or is itself a costume;
        // any error code, including the -1 that OpenWindow passes, hides them.
        if (iErrorCode == 0)
        {
            IsAckCostumeInfo = true;

            bool bCostume = ResouceManager.instance.HasCostumeItem(heroInfo.ResID);// 해당 Hero가 코스튬이 있는지 확인
            bCostume = bCostume || ResouceManager.instance.IsCostumeItem(heroInfo.ResID);// 해당탭이 코스튬 인지 확인
            if (bCostume)
            {
                //코스튬 갈아입을 수 있다.
                SetExistCostume(true);
            }
            else
            {
                //입으려는 영웅이 코스튬이 존재하지 않다.
                SetExistCostume(false);
            }
        }
        else
        {
            IsAckCostumeInfo = false;
            SetExistCostume(false);
        }
    }

    public void SetExistCostume(bool bExist)
    {
        // Button and toggle are switched together and only when their state differs; when shown,
        // the toggle reloads its value through Utility.Game.IsHideCostume.
        if (BTCostume.gameObject.activeSelf != bExist)
        {
            BTCostume.gameObject.SetActive(bExist);
        }
        if (HideCostume.gameObject.activeSelf != bExist)
        {
            HideCostume.gameObject.SetActive(bExist);
        }
        if (bExist)
        {
            HideCostume.value = Utility.Game.IsHideCostume(this.HeroInfo.UID);
        }
    }

    public void OnClick_HideCostume()
    {
        // Does nothing unless the costume button is active and a hero is loaded.
        if (IsExistCostume == false)
            return;
        if (this.HeroInfo == null)
            return;

        int iCheck = 0;
        if (HideCostume.value == true)
        {
            iCheck = 1;
        }
        else
        {
            iCheck = 0;
        }
        // Stores 1 for hidden and 0 for shown under the hero UID, the same key UpdateButtons
        // reads.
        EncryptedPlayerPrefs.SetInt(this.HeroInfo.UID, iCheck);

        // The lobby's display state for this UID is reset before the model is forcibly rebuilt, so
        // the new hide setting takes effect.
        MainLobbyController.ResetDisplayHeroUID(this.HeroInfo.UID);
        UpdateModel(true);
    }

    public void OnClick_Costume()
    {
        if (IsAckCostumeInfo == false)
            return;

        // Does nothing when the costume screen is already on top of the ScreenChanger stack.
        if (ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.CostumeItem)
        {
            GameObject TempGO = GameObject.Find("MainLobbyController");

            if (TempGO != null)
            {
                // The tab index defaults to the hero's ResID and becomes the costume info's CharID
                // when one exists; Type "1" or "3" returns without opening anything.
                int iOpenTabIndex = this.HeroInfo.ResID;

                if (string.Compare(this.HeroInfo.Type, "1") == 0
                    || string.Compare(this.HeroInfo.Type, "3") == 0)
                {
                    //있어서는 안될 오류
                    return;
                }
                else
                {
                    ResCostumeInfo rcInfo = ResouceManager.instance.GetCostumeInfo(this.HeroInfo.ResID);
                    if (rcInfo != null)
                    {
                        iOpenTabIndex = rcInfo.CharID;
                    }
                }

                MainLobbyController cm = TempGO.GetComponent<MainLobbyController>();
                cm.OnClick_CostumeItem(iOpenTabIndex);
                CloseWindow(true);
            }
        }
    }

    //========================================================================================
    //경험치 강화 .....
    #region GUI Func
    public void OnClick_EXPUP()
    {
        // Every visit to the exp panel starts from an empty preview, so queued potions from an
        // earlier visit are dropped.
        ResetExpPotion();

        Transform list = GmRight_HeroInfo.transform;
        for (int i = 0; i < list.childCount; i++)
        {
            Transform temp = list.GetChild(i);
            if (temp != null)
            {
                temp.gameObject.SetActive(false);
            }
        }
        GmLeft_HeroStatInfo.SetActive(true);
        RightMenu.SetActive(false);

        GmRight_MedicineInfo.SetActive(false);
        GmRight_EXPUPInfo.SetActive(true);

        // Labels are refreshed in the same order that DrinkExpPotion and AckUpdateExpPotion use.
        UpdateAfterExpUP();
        UpdateMyExpUPCount();
        UpdateExpUPScreen();

        if (HideCostume.gameObject.activeSelf == true)
        {
            HideCostume.gameObject.SetActive(false);
        }
    }

    public void OnClick_SmallExpPotionSlot()
    {
        // Small potions use slot and count index 0, even though their enum value is 2.
        SpSelectMarkEXPUP.transform.parent = SpEXPUPSlotList[0].transform;
        SpSelectMarkEXPUP.transform.localPosition = Vector3.zero;
        LastSelectedExpPotion = EExpPotion.SmallExpPotion;
    }
    public void OnClick_MiddleExpPotionSlot()
    {
        SpSelectMarkEXPUP.transform.parent = SpEXPUPSlotList[1].transform;
        SpSelectMarkEXPUP.transform.localPosition = Vector3.zero;
        LastSelectedExpPotion = EExpPotion.MiddleExpPotion;
    }
    public void OnClick_BigExpPotionSlot()
    {
        SpSelectMarkEXPUP.transform.parent = SpEXPUPSlotList[2].transform;
        SpSelectMarkEXPUP.transform.localPosition = Vector3.zero;
        LastSelectedExpPotion = EExpPotion.BigExpPotion;
    }

    bool CheckExpPotionApply()
    {
        // A potion can be queued only while the account count minus the queued count is above
        // zero. With nothing selected (None), the small potion count is checked.
        if (LastSelectedExpPotion == EExpPotion.BigExpPotion)
        {
            if (Singleton<AccountInfo>.instance.Account.BigExpPotionCount - UsedExpPotionCount[2] <= 0)
            {
                return false;
            }
        }
        else if (LastSelectedExpPotion == EExpPotion.MiddleExpPotion)
        {
            if (Singleton<AccountInfo>.instance.Account.MiddleExpPotionCount - UsedExpPotionCount[1] <= 0)
            {
                return false;
            }
        }
        else
        {
            if (Singleton<AccountInfo>.instance.Account.SmallExpPotionCount - UsedExpPotionCount[0] <= 0)
            {
                return false;
            }
        }

        int afterLv = 0;
        float nextExp = 0;
        // The level is simulated from current experience plus the potions already queued, without
        // the one about to be added, so a press is refused only once the queued preview has
        // already reached the cap.
        float AtfterUseCurExp = heroInfo.Exp + IncEXPUPValue;
        Utility.Game.GetNextEXP((int)heroInfo.Level, heroInfo.IsImmortalWarrior, ref AtfterUseCurExp, out nextExp, out afterLv); //다음 레벨까지의  경험치 량

        // Grade 3 and below stop at level 30; higher grades stop at HERO_RELIC_LEVEL_MAX. Either
        // way a popup explains the refusal.
        if (heroInfo.Grade <= 3)
        {
            if (afterLv >= 30)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageNotApplyExpUpLimitLevel"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            if (afterLv >= Utility.Game.HERO_RELIC_LEVEL_MAX)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CanNotLevelUP"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    void DrinkExpPotion()
    {
        // Adds the potion first, so that the labels refreshed next include it.
        UpdateExpPotion();
        UpdateAfterExpUP();
        UpdateMyExpUPCount();
        UpdateExpUPScreen();
    }

    void UpdateExpPotion()
    {
        // Each case raises its own count index and adds that potion's fixed experience value; None
        // falls through without a change.
        switch (LastSelectedExpPotion)
        {
            case EExpPotion.BigExpPotion:
                UsedExpPotionCount[2]++;
                IncEXPUPValue += Utility.Game.BigExpUPValue;
                break;
            case EExpPotion.MiddleExpPotion:
                UsedExpPotionCount[1]++;
                IncEXPUPValue += Utility.Game.MiddleExpUPValue;
                break;
            case EExpPotion.SmallExpPotion:
                UsedExpPotionCount[0]++;
                IncEXPUPValue += Utility.Game.SmallExpUPValue;
                break;
        }
    }
    
    public void OnClick_EXPUPApply()
    {
        // Confirmation is offered only when something is queued; otherwise a popup reports that
        // nothing is selected.
        if (IncEXPUPValue > 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("MessageUseEXPPotion"), MessageBoxUseExpPotion, null,null,null,TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
        else
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageNotApplyExpUpNoCount"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
    }

    void MessageBoxUseExpPotion(bool bResult)
    {
        if (bResult == true)
        {
            WebProtocol_UpdateExpPotion JProtocol = (WebProtocol_UpdateExpPotion)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_UpdateExpPotion));
            if (JProtocol != null)
            {
                // Sends the queued counts in small, middle, big order; the preview stays intact
                // until the acknowledgement.
                JProtocol.Request(heroInfo.UID,
                    UsedExpPotionCount[0],
                    UsedExpPotionCount[1],
                    UsedExpPotionCount[2],
                    AckUpdateExpPotion, AckUpdateExpPotion);
            }
        }
    }

    void AckUpdateExpPotion(int iErrorCode)
    {
        // On failure the preview is kept so the player can retry; on success it is cleared, and
        // the labels and the hero view are redrawn from the updated hero.
        if (iErrorCode == 0)
        {
            Singleton<UIEffectManager>.instance.PlayLight();
            ResetExpPotion();
            UpdateMyExpUPCount();
            UpdateAfterExpUP();
            UpdateExpUPScreen();
            heroViewWindow.UpdateData();//exp
            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
        }
    }

    void UpdateMyExpUPCount()
    {
        Utility.Game.stringBuilder.Length = 0;
        // Shows the stock left after the queued potions, for example 5 owned with 2 queued shows
        // 3.
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemCount"), (int)Singleton<AccountInfo>.instance.Account.SmallExpPotionCount - UsedExpPotionCount[0]);
        LbEXPUPCurCount[0].text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemCount"), (int)Singleton<AccountInfo>.instance.Account.MiddleExpPotionCount - UsedExpPotionCount[1]);
        LbEXPUPCurCount[1].text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemCount"), (int)Singleton<AccountInfo>.instance.Account.BigExpPotionCount - UsedExpPotionCount[2]);
        LbEXPUPCurCount[2].text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
    }
    void UpdateAfterExpUP()
    {
        float curExp = heroInfo.Exp;
        float curMaxExp = 0;

        // GetEXP turns total experience into progress within the current level. Example: progress
        // 50 out of 200 gives "LV12 25.00%".
        Utility.Game.GetEXP((int)heroInfo.Level, heroInfo.IsImmortalWarrior, ref curExp, ref curMaxExp); //현재 레벨까지의 경험치 량.
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("LV{0} {1:F2}%", (int)heroInfo.Level, curExp / curMaxExp * 100);
        LbBeforeEXPUP.text = Utility.Game.stringBuilder.ToString();

        int afterLv = 0;
        float nextExp = 0;
        float AtfterUseCurExp = heroInfo.Exp + IncEXPUPValue;

        // GetNextEXP works from experience plus the queued total and reports the resulting level
        // and its threshold, which the second label formats the same way.
        Utility.Game.GetNextEXP((int)heroInfo.Level, heroInfo.IsImmortalWarrior, ref AtfterUseCurExp, out nextExp, out afterLv); //다음 레벨까지의  경험치 량

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("LV{0} {1:F2}%", afterLv, AtfterUseCurExp / nextExp * 100);
        LbAfterEXPUP.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
    }
    void UpdateExpUPScreen()
    {
        // A non-empty preview switches the tip text and turns on the apply button effect; an empty
        // one turns them back.
        if (IncEXPUPValue > 0)
        {
            LbExpUpTip.text = Localization.Get("ExpUpApplyTip2");
            if (SpExpUpActiveEffect.cachedGameObject.activeSelf == false)
            {
                SpExpUpActiveEffect.cachedGameObject.SetActive(true);
            }
            
        }
        else
        {
            LbExpUpTip.text = Localization.Get("ExpUpApplyTip1");
            SpExpUpActiveEffect.cachedGameObject.SetActive(false);            
        }
    }

    void ResetExpPotion()
    {
        // Clears the queued experience, the three counts and the potion selection together, so the
        // labels computed from them stay consistent.
        IncEXPUPValue = 0;
        Array.Clear(UsedExpPotionCount, 0, UsedExpPotionCount.Length);
        LastSelectedExpPotion = EExpPotion.None;
    }

    #endregion
    //========================================================================================
    //초보자 시스템
    /// <summary>
    /// 초보자 시스템 진화단계 잠금 툴팁 오픈
    /// </summary>
    /// <param name="go"></param>
    public void OnClickBlock(GameObject go)
    {
        // The tab index on the clicked lock picks which tutorial step and which button the tooltip
        // attaches to.
        StringBuilder tsb = new StringBuilder();
        int step = 0;
        Transform parentFrame = null;

        //스위치로 인덱스와 설명을 받아옴
        switch (go.GetComponent<UIButtonTabIndex>().TabIndex)
        {
            case 0://진화 = 합
                step = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroEvolution);
                parentFrame = BtCombine.transform;
                break;
            case 1://단 = 분
                step = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroDivide);
                parentFrame = BtDivide.transform;
                break;
            case 2://각성 = 변
                step = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroTranscend);
                parentFrame = BtTranscend.transform;
                break;
            case 4://경험치 교환
                step = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroChangeExp);
                parentFrame = BtChangeExp.transform;
                break;
        }
        // The step number minus 2 is split into chapter and stage, three stages per chapter.
        // Example: CheckOpen returns 7, so step is 5 and the text reads "5/3+1" to "5%3+1", that
        // is "2-3".
        step = step - 2;

        tsb.Append(Localization.Get("UITopInfoStoryTitle"));
        tsb.AppendFormat(" {0}-{1}", step / 3 + 1, step % 3 + 1);
        string sTmp = tsb.ToString();
        tsb.Length = 0;

        tsb.AppendFormat(Localization.Get("AfterComplete"), sTmp);
        sTmp = tsb.ToString();
        tsb.Length = 0;

        // The tooltip is reparented to the locked button and placed 150 units to its left, with
        // rotation and scale reset to keep its look under the new parent.
        ToolTip.gameObject.transform.parent = parentFrame;
        ToolTip.gameObject.transform.localPosition = new Vector3(-150.0f, 0.0f, 0.0f);
        ToolTip.gameObject.transform.localRotation = Quaternion.identity;
        ToolTip.gameObject.transform.localScale = Vector3.one;
        ToolTip.ShowTooltip(sTmp, Localization.Get("CanUse"), 3.0f, 4.0f);
    }

    /// <summary>
    /// 영웅 커뮤니티 웹 켜기 - 나머지는 옷의 소개 페이지
    /// </summary>
    public void OnClickHeroCommuniy()
    {   
        //  영웅페이지
        GameObject.Find("MainLobbyController").SendMessage("OnClickHeroCommunity");
        //카메라 처리는 MainLobbyCtroller 맡김.

    }
    public override void PressBackKey()
    {
        // The back key follows the same path as the close button, including the tutorial case.
        OnClick_CloseWindow();
    }
}
