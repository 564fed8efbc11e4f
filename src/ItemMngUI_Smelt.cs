/*
 * Runs the equipment smelting screen. InitUI binds the widgets once. OpenUI shows the selected
 * item's name, enchant level, grade sprites, smelt cost (with an event-buff discount if one
 * applies), the hammer count and two option gauges, then places the smith model. A confirmed smelt
 * sends WebProtocol_ItemSmelt and blocks input through UIButton.DisableAll and IsRunItemSmelt. A
 * successful reply starts a step machine in eSmeltStep, which the model's animation notifies drive
 * hit by hit: stat 1's gauge fills first, then stat 2's. After the Finish step and the end notify,
 * one second passes before the result popup opens. The shared StringBuilder sb is emptied after
 * every formatting use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;



/// <summary>
/// 장비제련 UI
/// </summary>
public class ItemMngUI_Smelt : MainUIParent
{
    #region Enum(s)
    /// <summary>
    /// Steps are taken strictly in declared order: Stat1_Begin, Stat1_Progress (repeated per hit),
    /// Stat2_Begin, Stat2_Progress (repeated per hit), Finish.
    /// </summary>
    enum EEffectSmeltStep
    {
        Stat1_Begin,                    // 능력치 1
        Stat1_Progress,                 // 능력치 1
        Stat2_Begin,                    // 능력치 2
        Stat2_Progress,                 // 능력치 2
        Finish,                         // 완료
    }
    #endregion

    #region Member Variables
    /// <summary>
    /// Set to Stat1_Begin only in AckSuccessSmeltItem and advanced only by NotifyAnimSmeltProgress.
    /// NotifyAnimSmeltEnd does nothing until this reaches Finish.
    /// </summary>
    EEffectSmeltStep eSmeltStep;
    /// <summary>
    /// Lets both Start and OpenUI call InitUI, so widget binding happens whichever runs first and
    /// never twice.
    /// </summary>
    bool bInitUI = false;

    UISprite SpGradationBG;
    /// <summary>
    /// Serves both as the busy overlay while a smelt runs and as the marker that a result is on
    /// screen. OnClickItemSmelt checks activeSelf to decide whether to close the previous result
    /// first.
    /// </summary>
    GameObject PnGradation;

    UILabel LbTargetName;
    UILabel LbTargetEnchant;
    UISprite SpSmeltItemImage;                                  // 물품 이미지 스프라이트
    UISprite SpSmeltItemGradeBG;                                // 물품 등급 백그라운드 스프라이트
    UISprite SpEnchantStar;                                     // 물품 강화 스타 등급 표시 스프라이트
    UILabel LbSmeltMaterialCount;
    UILabel LbSmeltCostCount;
    UILabel LB_DiscountCost;

    /// <summary>
    /// Index 0 and 1 of these parallel arrays match SelectedItem.stats[0] and stats[1] and option
    /// gauge 0 and 1.
    /// </summary>
    UISlider[] PgProgressItemOptionValue = new UISlider[2];     // 장비 옵션 프로그래스바
    UISprite[] SpProgressItemOptionValue = new UISprite[2];     // 장비 옵션 프로그래스바 포그라운드 스프라이트
    UILabel[] LbProgressItemOptionGauage = new UILabel[2];      // 장비 옵션 프로그래스바 레이블
    UISprite[] SpProgressItemOptionFrameImage = new UISprite[2];// 장비 옵션 아이템 프레임
    UIStatusLabel LbCurItemStatus;                              // 장비 강화 옵션 UI
    UILabel[] LbItemOptionInfo = new UILabel[2];                // 장비 강화 능력치 UI
    GameObject[] GmProgressUnknownMark = new GameObject[2];     // 능력치 오픈되지 않았을 때 보여지는 이펙트
    /// <summary>
    /// Number of hammer hits each stat's gauge takes to fill, computed per smelt in
    /// AckSuccessSmeltItem.
    /// </summary>
    int[] nStatProgressCount = new int[2];

    GameObject GmHammerHitEffect;

    [HideInInspector]
    public UIItemData SelectedItem;
    /// <summary>
    /// Hits left for the stat currently being animated; NotifyAnimSmeltProgress reloads it at each
    /// Begin step.
    /// </summary>
    int nCurProgressCount;
    /// <summary>
    /// One builder shared by every label update; each user must empty it (Length = 0) after reading
    /// it so text does not pile up.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    /// <summary>
    /// True from the confirmed request until the result is shown or an error clears it; while true,
    /// smelt presses are ignored.
    /// </summary>
    bool IsRunItemSmelt = false;

    MainLobbyController MainCtrl;
    ShopUI shop;
    #endregion

    #region Implement(s)
    void Start()
    {
        if (bInitUI == false)
        {
            InitUI();
        }
    }

    void InitUI()
    {
        // Looked up by object name in the scene; if the object is absent, Find returns null and
        // the GetComponent call throws.
        MainCtrl = MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
        Transform tRootZone = GameObject.Find("UICamera").transform;
        shop = tRootZone.FindChild("ShopUI").GetComponent<ShopUI>();


        // All paths below are relative to this UI's transform and must match the prefab hierarchy
        // exactly, or FindChild returns null and the chained call throws.
        PnGradation = transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;
        PnGradation.SetActive(false);

        SpGradationBG = PnGradation.transform.FindChild("Sp_GradationBG").GetComponent<UISprite>();

        GameObject goSmeltTargetGroup = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/ItemSmeltTarget").gameObject;

        LbTargetName = goSmeltTargetGroup.transform.FindChild("LB_DestItemName").GetComponent<UILabel>();
        LbTargetEnchant = goSmeltTargetGroup.transform.FindChild("LB_Enchant").GetComponent<UILabel>();
        SpSmeltItemImage = goSmeltTargetGroup.transform.FindChild("SP_DestItem").GetComponent<UISprite>();
        SpSmeltItemGradeBG = goSmeltTargetGroup.transform.FindChild("SP_GradeBG").GetComponent<UISprite>();
        SpEnchantStar = goSmeltTargetGroup.transform.FindChild("SP_DestItemGrade").GetComponent<UISprite>();
        LbSmeltCostCount = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt/LB_SmeltCost").GetComponent<UILabel>();        
        LB_DiscountCost = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt/LB_DiscountCost").GetComponent<UILabel>();
        LbSmeltMaterialCount = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltDisplay/LB_HammerCount").GetComponent<UILabel>();

        GameObject goStatusGroup = transform.FindChild("Item_AnchorCenter/RootItemInfo/ItemInfoGroup").gameObject;

        // Slot 0 reads from OptionGroupBG01 and slot 1 from OptionGroupBG02; the Foreground and
        // Frameground sprites are children of each slider.
        PgProgressItemOptionValue[0] = goStatusGroup.transform.FindChild("OptionGroup/OptionGroupBG01/StatusGroup02/PG_StatusValue").GetComponent<UISlider>();
        LbProgressItemOptionGauage[0] = goStatusGroup.transform.FindChild("OptionGroup/OptionGroupBG01/StatusGroup02/PG_StatusValue/LB_GauageValue").GetComponent<UILabel>();
        SpProgressItemOptionValue[0] = PgProgressItemOptionValue[0].transform.FindChild("Foreground").GetComponent<UISprite>();
                                                                                                                        
        PgProgressItemOptionValue[1] = goStatusGroup.transform.FindChild("OptionGroup/OptionGroupBG02/StatusGroup02/PG_StatusValue").GetComponent<UISlider>();
        LbProgressItemOptionGauage[1] = goStatusGroup.transform.FindChild("OptionGroup/OptionGroupBG02/StatusGroup02/PG_StatusValue/LB_GauageValue").GetComponent<UILabel>();
        SpProgressItemOptionValue[1] = PgProgressItemOptionValue[1].transform.FindChild("Foreground").GetComponent<UISprite>();

        SpProgressItemOptionFrameImage[0] = PgProgressItemOptionValue[0].transform.FindChild("Frameground").GetComponent<UISprite>();
        SpProgressItemOptionFrameImage[1] = PgProgressItemOptionValue[1].transform.FindChild("Frameground").GetComponent<UISprite>();

        LbCurItemStatus = goStatusGroup.transform.FindChild("OptionGroup").GetComponent<UIStatusLabel>();

        LbItemOptionInfo[0] = goStatusGroup.transform.FindChild("SP_LabelBG/LB_SmeltDesc1").GetComponent<UILabel>();
        LbItemOptionInfo[1] = goStatusGroup.transform.FindChild("SP_LabelBG/LB_SmeltDesc2").GetComponent<UILabel>();
        
        // These searches start from LbCurItemStatus's transform, so they must run after it is
        // assigned above.
        GmProgressUnknownMark[0] = LbCurItemStatus.transform.FindChild("OptionGroupBG01/ItemProgressBG").gameObject;
        GmProgressUnknownMark[1] = LbCurItemStatus.transform.FindChild("OptionGroupBG02/ItemProgressBG").gameObject;        

        bInitUI = true;
    }

    /// <summary>
    /// Reads the target from PopupUI_ItemMenu.ItemData every time, so a value given earlier through
    /// SetSelectedItem is overwritten here. If ItemData is null, the widgets keep whatever they
    /// showed last.
    /// </summary>
    public void OpenUI()
    {
        if (bInitUI == false)
        {
            InitUI();
        }

        UIButton btSmeltBtn = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt").GetComponent<UIButton>();
        // Points the button's first click delegate at this instance; the button needs at least one
        // onClick entry.
        btSmeltBtn.onClick[0].target = this;

        SelectedItem = PopupUI_ItemMenu.ItemData;
        if (SelectedItem != null)
        {


            // Header and cost go first. ResetSmeltUI then hides the gauges and refreshes the stat
            // text, followed by the hammer count and the smith model.
            InitTargetItemInfo();
            ResetSmeltUI();
            UpdateOwnSmeltCount();
            InitSmith();
        }
    }

    void InitSmith()
    {
        // Swaps the viewer's model for the smith and applies a fixed position and rotation used on
        // this screen.
        Hero3DViewer.instance.SetModel(Utility.Game.SMITH_MODEL_ID);

        GameObject goModel = Hero3DViewer.instance.GetModel();
        if (goModel != null)
        {
            goModel.transform.localPosition = new Vector3(0.07f, 4.2f, 9.37f);
            goModel.transform.localRotation = Quaternion.Euler(7.8f, 19.28f, 1.31f);

            SmeltAnimNotify notify = goModel.transform.GetComponent<SmeltAnimNotify>();
            if (notify != null)
            {
                // The model's animation events feed the smelt step machine. Without this component
                // nothing advances past the first step started from AckSuccessSmeltItem.
                notify.deleAnimSmeltEnd = NotifyAnimSmeltEnd;
                notify.deleAnimSmeltProgress = NotifyAnimSmeltProgress;
            }

            // The spark child must exist at this bone path. It starts hidden and is switched on at
            // each hammer hit.
            GmHammerHitEffect = goModel.transform.FindChild("Bip001/Bip001 Prop3/7030_Blacksmith_spark").gameObject;
            GmHammerHitEffect.SetActive(false);
        }
    }

    public override void OnCloseUI()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Any value stored here is replaced by the next OpenUI call.
    /// </summary>
    public void SetSelectedItem(UIItemData InItem)
    {
        SelectedItem = InItem;
    }


    /// <summary>
    /// 강화 UI 리셋
    /// </summary>
    void ResetSmeltUI()
    {
        InitSmeltUI();
        UpdateSmeltUI();
    }

    /// <summary>
    /// 장비를 강화UI로 연출하기 위해
    /// UI를 초기화 시켜줌
    /// </summary>
    void InitSmeltUI()
    {
        PnGradation.SetActive(false);

        // "0%" is formatted once and copied into both gauge labels before sb is emptied after the
        // loop.
        sb.AppendFormat("{0}%", 0);

        for (int i = 0; i < PgProgressItemOptionValue.Length; ++i)
        {
            PgProgressItemOptionValue[i].value = 0;
            LbProgressItemOptionGauage[i].text = sb.ToString();
            // Hides each gauge label and shows the frame and unknown mark until the animation
            // reveals that stat.
            LbProgressItemOptionGauage[i].gameObject.SetActive(false);

            SpProgressItemOptionFrameImage[i].gameObject.SetActive(true);
            GmProgressUnknownMark[i].SetActive(true);
        }

        sb.Length = 0;
    }

    void InitTargetItemInfo()
    {
        LbTargetName.text = SelectedItem.itemRes.ItemName;
        
        // 강화
        sb.AppendFormat("+{0}", SelectedItem.Enchant);
        LbTargetEnchant.text = sb.ToString();
        sb.Length = 0;

        // Both grade sprites depend on the grade and on whether the item is transcended.
        SpEnchantStar.spriteName = Utility.Game.GetSpNameByGradeInLobby(SelectedItem.Grade, SelectedItem.userItem.IsTranscend());
        SpSmeltItemImage.spriteName = SelectedItem.itemRes.ItemIconName;        
        SpSmeltItemGradeBG.spriteName = Utility.Game.GetSpNameGradeBG(SelectedItem.Grade, SelectedItem.userItem.IsTranscend());

        //강화시도 비용은 강화도와 무관하게 책정.
        int iSmeltCost = ResouceManager.instance.GetEquipmentSmeltCost(SelectedItem.Grade);
        // The base cost always goes into the cost label; a discounted figure, if any, goes into a
        // separate label below.
        sb.AppendFormat("{0}", iSmeltCost);
        LbSmeltCostCount.text = sb.ToString();
        sb.Length = 0;

        // Hidden by default and shown only when an active event buff of type EventProduct_Sell is
        // found.
        LB_DiscountCost.gameObject.SetActive(false);

        if (Singleton<AccountInfo>.instance.CheckUseEventBuff() == true)
        {
            ResGlobalBuff resGlobalBuff = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);

            if (resGlobalBuff != null && resGlobalBuff.BuffType == ResGlobalBuff.EBuffType.EventProduct_Sell)
            {
                LB_DiscountCost.gameObject.SetActive(true);

                // Discount is cost × Value3 percent, rounded up, then subtracted. For cost 15 and
                // Value3 10, 15 × 10 × 0.01 = 1.5 → 2, giving 13. For cost 100 and Value3 30, the
                // result is 70. N0 adds group separators; the base cost label does not.
                iSmeltCost -= Mathf.CeilToInt(iSmeltCost * resGlobalBuff.Value3 * 0.01f);
                sb.AppendFormat("{0:N0}", iSmeltCost);
                LB_DiscountCost.text  = sb.ToString();
                sb.Length = 0;
            }
        }
    }

    /// <summary>
    /// 강화 재료 현황 UI 갱신
    /// </summary>
    void UpdateOwnSmeltCount()
    {
        // Hammer is held as a string and inserted into the localized "SmeltMaterialCount" format.
        sb.AppendFormat(Localization.Get("SmeltMaterialCount"), Singleton<AccountInfo>.instance.Account.Hammer);
        LbSmeltMaterialCount.text = sb.ToString();
        sb.Length = 0;
    }

    /// <summary>
    /// 장비 강화 UI 갱신
    /// </summary>
    void UpdateSmeltUI()
    {
        // Stats are recomputed before reading; exactly the first two entries of stats are used, so
        // the item must have at least two.
        SelectedItem.RefreshStatData();
        string[] sKeyArray = new string[] { SelectedItem.stats[0].KeyName, SelectedItem.stats[1].KeyName };
        string[] sValueArray = new string[] { SelectedItem.stats[0].StatusValue, SelectedItem.stats[1].StatusValue };
        float[] fOptionGaugeArray = new float[] { SelectedItem.stats[0].OptionGauge, SelectedItem.stats[1].OptionGauge };

        LbCurItemStatus.ChangeKey(sKeyArray);
        LbCurItemStatus.SetValue(sValueArray);
        LbCurItemStatus.SetOptionGauage(fOptionGaugeArray);

        EquipmentInfo sltedEquipInfo = (EquipmentInfo)SelectedItem.userItem;

        sb.Length = 0;
        // Gauge fractions become whole percents, for example 0.456 × 100 = 45.6 → 46. The range
        // text comes from the equipment's own per-option range.
        sb.AppendFormat(Localization.Get("SmeltInfo"), sKeyArray[0], sValueArray[0], Mathf.RoundToInt(fOptionGaugeArray[0] * 100), sltedEquipInfo.GetValueRangeText(0));
        LbItemOptionInfo[0].text = sb.ToString();
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("SmeltInfo"), sKeyArray[1], sValueArray[1], Mathf.RoundToInt(fOptionGaugeArray[1] * 100), sltedEquipInfo.GetValueRangeText(1));
        LbItemOptionInfo[1].text = sb.ToString();
        sb.Length = 0;
    }

    void UpdateResultSmeltUI()
    {
        // fillCenter true marks the overlay as a finished result; during the animation it was
        // false.
        SpGradationBG.fillCenter = true;
        PnGradation.SetActive(true);

        SelectedItem.RefreshStatData();

        EquipmentInfo sltedEquipInfo = (EquipmentInfo)SelectedItem.userItem;
        Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.OpenWindow(gameObject, sltedEquipInfo, PopupMessageBox_ItemSmeltResult);
    }

    void PopupMessageBox_ItemSmeltResult(bool bResult)
    {
        if (bResult == true)
        {
        }
    }
    #endregion

    #region Button Callback(s)
    /// <summary>
    /// 강화 버튼 콜백
    /// </summary>
    public void OnClickItemSmelt()
    {
        // A result from the previous smelt is still up, so reset the gauges and close the result
        // popup before starting again. Retry relies on this.
        if (PnGradation.activeSelf == true)
        {
            //-강화 중일때 에 본다 누르면 강화 처리를 한다.
            ResetSmeltUI();
            PnGradation.SetActive(false);
            Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.CloseWindow(true);
        }

        // Ignores presses while a request or animation is running.
        if (IsRunItemSmelt == false)
        {
            // Recomputes the same discounted cost as InitTargetItemInfo so the hammer check uses
            // the amount actually shown.
            int iSmeltCost = ResouceManager.instance.GetEquipmentSmeltCost(SelectedItem.Grade);

            if (Singleton<AccountInfo>.instance.CheckUseEventBuff() == true)
            {
                ResGlobalBuff resGlobalBuff = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);

                if (resGlobalBuff != null && resGlobalBuff.BuffType == ResGlobalBuff.EBuffType.EventProduct_Sell)
                {
                    LB_DiscountCost.gameObject.SetActive(true);

                    iSmeltCost -= Mathf.CeilToInt(iSmeltCost * resGlobalBuff.Value3 * 0.01f);
                }
            }

            // int.Parse throws if Hammer is not numeric. For example, cost 70 with Hammer "69"
            // shows the no-material message and stops here.
            if (iSmeltCost > int.Parse(Singleton<AccountInfo>.instance.Account.Hammer))
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSmeltMaterial"));
                return;
            }

            sb.Length = 0;
            sb.AppendFormat(Localization.Get("NoticeSmelt"), iSmeltCost);
            // The player's answer arrives as a bool in OnClickSmeltConfirm.
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnClickSmeltConfirm);
            sb.Length = 0;
        }
    }

    /// <summary>
    /// 강화 진행 확인창 콜백
    /// </summary>
    /// <param name="bResult"></param>
    public void OnClickSmeltConfirm(bool bResult)
    {
        if (bResult == true)
        {
            // If no protocol object is returned, nothing is sent and input stays unlocked.
            WebProtocol_ItemSmelt protocol = (WebProtocol_ItemSmelt)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemSmelt));
            if (protocol != null)
            {
                protocol.reqType = WebProtocol_ItemSmelt.EReqType.Equipment;                
                protocol.itemUID = SelectedItem.userItem.GetUID();
                // The same handler receives both callbacks and tells outcomes apart by the error
                // code.
                protocol.Request(AckSuccessSmeltItem, AckSuccessSmeltItem);

                // 백그라운드에서 제단 연출을 위한 UI 초기화
                UIButton.DisableAll = true;
                IsRunItemSmelt = true;

                // Overlay shown with an empty center while the smith animates; UpdateResultSmeltUI
                // fills it later.
                PnGradation.SetActive(true);
                SpGradationBG.fillCenter = false;
            }
        }
    }

    /// <summary>
    /// 장비 강화 ACK 핸들러
    /// </summary>
    /// <param name="iErrorCode"></param>
    public void AckSuccessSmeltItem(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            // 응답 성공
            WebProtocol_ItemSmelt protocol = (WebProtocol_ItemSmelt)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemSmelt));

            if (protocol != null)
            {
                // 프로그래스 바 게이지 환산
                EquipmentInfo sltEquipInfo = (EquipmentInfo)SelectedItem.userItem;
                // Each hit adds 0.2, so hits = ceil(gauge × 100 / 20). Gauge 0.45 gives ceil(2.25)
                // = 3 hits: 0.2, 0.4, then an exact 0.45. Gauge 0 gives 0 hits, and the first
                // progress step sets the exact value at once.
                nStatProgressCount[0] = Mathf.CeilToInt(sltEquipInfo.GetOptionGauge(0) * 100 / 20);
                nStatProgressCount[1] = Mathf.CeilToInt(sltEquipInfo.GetOptionGauge(1) * 100 / 20);

                // 게이지 초기화
                PgProgressItemOptionValue[0].value = 0;
                PgProgressItemOptionValue[1].value = 0;

                // 강화석 갱신
                UpdateOwnSmeltCount();

                // The first step is run directly to reveal stat 1 and start the Attack animation;
                // later steps arrive from the model's progress notify.
                eSmeltStep = EEffectSmeltStep.Stat1_Begin;
                NotifyAnimSmeltProgress();
            }
        }
        else
        {
            // 실패 처리
            PnGradation.SetActive(false);
            SpGradationBG.fillCenter = true;

            UIButton.DisableAll = false;
            IsRunItemSmelt = false;
        }
    }

    /// <summary>
    /// 장비 강화 취소 ACK 핸들러
    /// </summary>
    /// <param name="iErrorCode"></param>
    public void AckSuccessRevertItem(int iErrorCode)
    {
        // Success resets the gauges to the current stats and closes the result popup; codes other
        // than 0 and 739 are ignored.
        if (iErrorCode == 0)
        {
            // 강화 UI 초기화
            ResetSmeltUI();
            PnGradation.SetActive(false);

            // 강화결과 창 닫음
            Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.CloseWindow(true);
        }
        else if (iErrorCode == 739)
        {
            // AUTH_NO_RESOURCE // 존재하지 않는 자원
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotExistItem"), ErrorMessageBoxCallback_Confirm);
        }
    }


    /// <summary>
    /// 장비 강화 재시도 버튼 콜백
    /// </summary>
    public void OnClickResultSmeltRetry()
    {
        // Reuses the normal smelt path, which closes the shown result first because the overlay is
        // still active.
        OnClickItemSmelt();
    }

    /// <summary>
    /// 장비 강화 확인창 버튼 콜백
    /// </summary>
    public void OnClickResultSmeltConfirm()
    {
        // Confirming is ignored while the tutorial is running.
        if (PopupUI_Tutorial2.bStartingNow)
            return;

        ResetSmeltUI();
        PnGradation.SetActive(false);
        Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.CloseWindow(true);
        // Closes the result and then opens the quest-complete box with no callback.
        Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
    }

    /// <summary>
    /// 장비 강화 취소 버튼 콜백
    /// </summary>
    public void OnClickResultSmeltRevert()
    {
        // Sends the revert request for the same item UID. Input is not locked here, and
        // AckSuccessRevertItem handles the reply.
        WebProtocol_ItemSmeltReqress protocol = (WebProtocol_ItemSmeltReqress)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemSmeltReqress));
        if (protocol != null)
        {
            protocol.itemUID = SelectedItem.userItem.GetUID();
            protocol.Request(AckSuccessRevertItem, AckSuccessRevertItem);            
        }
    }

    /// <summary>
    /// 상점 재료 구입 버튼 콜백
    /// </summary>
    public void OnClickSmeltMaterialBuy()
    {
        // Returns early when the top entry of the screen stack is already the shop.
        if(ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop) 
            return;

        shop.SetInitTabNum(1 , 1.0f);
        MainCtrl.OnClickShopUI();
    }
   

    /// <summary>
    /// 강화 애니매이션 완료 메세지 수신
    /// </summary>
    void AckItemSmeltCompleted()
    {
        // Unlocks input before the result popup opens, so the popup's buttons respond.
        UIButton.DisableAll = false;
        IsRunItemSmelt = false;

        UpdateResultSmeltUI();
    }


    /// <summary>
    /// 강화 애니매이션이 진행될 때 불림
    /// </summary>
    public void NotifyAnimSmeltProgress()
    {
        // Assumes the selected item's userItem is an EquipmentInfo; the cast throws otherwise.
        EquipmentInfo sltEquipInfo = (EquipmentInfo)SelectedItem.userItem;
        switch (eSmeltStep)
        {

            // Begin steps only reveal the stat and reload the hit counter; the gauge value does
            // not change until the next notify.
            case EEffectSmeltStep.Stat1_Begin:
                nCurProgressCount = nStatProgressCount[0];

                LbProgressItemOptionGauage[0].gameObject.SetActive(true);
                SpProgressItemOptionFrameImage[0].gameObject.SetActive(false);
                GmProgressUnknownMark[0].SetActive(false);

                Hero3DViewer.instance.GetModel().animation.CrossFade("Attack");

                eSmeltStep = EEffectSmeltStep.Stat1_Progress;
                break;

            case EEffectSmeltStep.Stat1_Progress:

                // Each notify here is one hit. The last hit sets the exact gauge instead of adding
                // 0.2, so the bar never goes past the real value.
                nCurProgressCount--;

                if (nCurProgressCount <= 0)
                {
                    PgProgressItemOptionValue[0].value = sltEquipInfo.GetOptionGauge(0);
                }
                else
                {
                    PgProgressItemOptionValue[0].value += 0.2f;
                }

                sb.AppendFormat("{0}%", Mathf.RoundToInt(PgProgressItemOptionValue[0].value * 100));
                LbProgressItemOptionGauage[0].text = sb.ToString();
                sb.Length = 0;

                Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_normal_hammering");

                GmHammerHitEffect.SetActive(true);

                // The recursive call runs Stat2_Begin within this same notify, so stat 2's first
                // hit comes with the next notify.
                if (nCurProgressCount <= 0)
                {
                    eSmeltStep = EEffectSmeltStep.Stat2_Begin;

                    NotifyAnimSmeltProgress();
                }
                break;

            case EEffectSmeltStep.Stat2_Begin:

                LbProgressItemOptionGauage[1].gameObject.SetActive(true);
                SpProgressItemOptionFrameImage[1].gameObject.SetActive(false);
                GmProgressUnknownMark[1].SetActive(false);

                eSmeltStep = EEffectSmeltStep.Stat2_Progress;
                nCurProgressCount = nStatProgressCount[1];  

                break;

            case EEffectSmeltStep.Stat2_Progress:

                nCurProgressCount--;

                if (nCurProgressCount <= 0)
                {
                    PgProgressItemOptionValue[1].value = sltEquipInfo.GetOptionGauge(1);
                }
                else
                {
                    PgProgressItemOptionValue[1].value += 0.2f;
                }

                sb.AppendFormat("{0}%", Mathf.RoundToInt(PgProgressItemOptionValue[1].value * 100));
                LbProgressItemOptionGauage[1].text = sb.ToString();
                sb.Length = 0;

                // The last hit of stat 2 plays the end sound and moves to Finish, which lets
                // NotifyAnimSmeltEnd close the sequence.
                if (nCurProgressCount <= 0)
                {
                    eSmeltStep = EEffectSmeltStep.Finish;
                    Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_end_hammering");
                }
                else
                {
                    Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_normal_hammering");
                }
                GmHammerHitEffect.SetActive(true);
                
                break;
        }
    }


    /// <summary>
    /// 강화 애니매이션(Loop 타입을 제외한)이 끝났을 때 불림
    /// </summary>
    public void NotifyAnimSmeltEnd()
    {
        // Animation ends before Finish are ignored; only the one after the last stat-2 hit returns
        // to Idle and schedules the result.
        if (eSmeltStep == EEffectSmeltStep.Finish)
        {
            Hero3DViewer.instance.GetModel().animation.CrossFade("Idle");
            StartCoroutine(SmeltEffectFinished());
        }
    }

    /// <summary>
    /// 오류 발생 시.. 
    /// </summary>
    /// <param name="bResult"></param>
    public void ErrorMessageBoxCallback_Confirm(bool bResult)
    {
        // Confirming the error box clears the busy lock and overlay set when the smelt started.
        UIButton.DisableAll = false;
        IsRunItemSmelt = false;

        PnGradation.SetActive(false);
        SpGradationBG.fillCenter = true;
    }
    #endregion

    /// <summary>
    /// WaitForSeconds counts scaled game time, so the one-second pause before the result popup
    /// stretches if Time.timeScale is lowered.
    /// </summary>
    IEnumerator SmeltEffectFinished()
    {
        yield return new WaitForSeconds(1.0f);
        AckItemSmeltCompleted();
    }
}
