/*
 * Runs a hero summon screen where the player spreads up to a required total of four kinds of
 * summon stones, then asks the server to summon a hero of grade 4, 5 or 6. Awake caches widgets.
 * OpenUI builds the per-grade hero lists once through InitUI and selects grade 4, and each grade
 * button resets the allocation and sets the required total. The plus and minus buttons store a
 * signed step and a stone type, which the press-control routines apply through PutInSummonStone;
 * that updates the shared counters, the graph corners drawn in OnGUI, the labels and the per-hero
 * percentages in the scrolling list. A confirmed summon sends the allocation, then chains effect
 * callbacks to a result popup while bIsEffecting and UIButton.DisableAll block input.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonPageUI : MainUIParent
{
    const int DEFINE_SUMMON_ID = 19105;   // 소환룸 모델 ID
    const int DEFAULT_HERO_GRADE = 4;       // 디폴트 소환 등급

    const int MinHeroGrade = 4;             // 소환 가능 최저 등급
    const int MaxHeroGrade = 6;             // 소환 가능 최대 등급

    const int HeroList_ViewCount = 4;           // 한줄에 보여주는 영웅 숫자

    /// <summary>
    /// Number of stone types; sizes each array indexed by stone type. These arrays are indexed both
    /// by the ResWeeklyDungeonInfo constants and by cast EBossType values, so both must name the
    /// same slot for each type.
    /// </summary>
    const int DefinedBossType = 4;

    /// <summary>
    /// Invalid is -1, so Grade4 through Grade6 take indices 0 to 2 and Max is 3, the array size.
    /// The selected grade itself is stored as 4 to 6, so its index is grade - MinHeroGrade.
    /// </summary>
    enum HeroGrade
    {
        Invalid = -1,

        Grade4, 
        Grade5,
        Grade6,

        Max
    }

    GameObject uiCamera;
    MainLobbyController     MainCtrl;

    #region 쓰레기들

    bool                    bIsInit;
    public bool IsInit
    {
        get { return bIsInit; }
        set { bIsInit = value; }
    }

    #endregion

    /// <summary>
    /// Pick percentages for one stone type: iPickClassHeroPer is the type's share of the required
    /// total, iPickHeroPer is that share spread over the type's heroes in the selected grade, and
    /// iLastPickHeroPer is the per-hero value the list was last refreshed for.
    /// </summary>
    class SHeroPickInfo
    {
        public int iLastPickHeroPer;
        public int iPickHeroPer;
        public int iPickClassHeroPer;

        public SHeroPickInfo() { }

        /// <summary>
        /// Returns true once per change of iPickHeroPer and records the new value, so
        /// WorkPutInSummonStone redraws the hero list only when a shown percentage changes.
        /// </summary>
        public bool IsRefreshData()
        {
            if (this.iLastPickHeroPer != this.iPickHeroPer)
            {
                this.iLastPickHeroPer = iPickHeroPer;
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Slots stay null until InitUI or InitHeroList fills them; ResetPutInSummonStone and the list
    /// callbacks dereference them, so one of those must run first.
    /// </summary>
    SHeroPickInfo[] HeroPickInfo = new SHeroPickInfo[DefinedBossType];
    
    /// <summary>
    /// Holds the grade itself (4 to 6) or -1 while no grade is chosen. OnClick_SummonGraph refuses
    /// to open the allocation view at -1, which keeps the grade - MinHeroGrade index used by
    /// PutInSummonStone in range.
    /// </summary>
    int                     iSelectHeroGrade;     
    
    /// <summary>
    /// fCurSummonStoneCnt is the total of stones placed across all types and fMaxSummonStoneCnt is
    /// the total the selected grade requires; OnClick_SummonRun only proceeds when they are equal.
    /// Both move in whole steps even though they are stored as float.
    /// </summary>
    float                   fCurSummonStoneCnt;
    float                   fMaxSummonStoneCnt;

    /// <summary>
    /// Stones placed per type; each placement changes its entry and fCurSummonStoneCnt by the same
    /// amount, and the entry sets how far that type's graph corner moves out.
    /// </summary>
    float[]                 fCurSummonStat = new float[DefinedBossType];
    /// <summary>
    /// Stones the player still holds per type, parsed from the account, reduced as stones are
    /// placed and increased as they are taken back.
    /// </summary>
    int[]                   iMySummonStoneCnt = new int[DefinedBossType];

    UISummonStoneItem[]     MySummonStone = new UISummonStoneItem[DefinedBossType];
    UILabel[]               LbNeedSummonStoneCnt = new UILabel[(int)HeroGrade.Max];             // 소환석 필요 갯수
    UILabel[]               LbSummonHeroGrade = new UILabel[(int)HeroGrade.Max];                // 영웅 소환 등급

    class SHeroGradeInfo
    {
        public int[] iHeroCnt = new int[DefinedBossType];

        public SHeroGradeInfo()
        {

        }
    }
    /// <summary>
    /// Per grade, how many listed heroes fall under each stone type; this is the divisor for
    /// per-hero percentages.
    /// </summary>
    SHeroGradeInfo[]           HeroGradeInfo  = new SHeroGradeInfo[(int)HeroGrade.Max];

    #region 소환실 소환 UI 
    UILabel                 LbSummonRunNeeds;               // 소환 필요 갯수
    UILabel                 LbSummonRunApply;               // 소환 적용된 갯수        x / x개
    UILabel                 LbSummonRunTitle;               // 소환 등급

    /// <summary>
    /// Screen-space GUI positions of the four graph corners, one per stone type, recomputed by
    /// UpdateSummonGraph and joined by DrawSummonGraph.
    /// </summary>
    Vector2[]               vGraphPos = new Vector2[DefinedBossType];
    GameObject              GmSummonPriviewGroup;
    GameObject              GmSummonGraphGroup;

    UILabel[]               LbSummonStatRatio = new UILabel[DefinedBossType];

    // 소환실 조절바 UI포지션
    GameObject              GmBottomDummyPos;
    /// <summary>
    /// Each type's corner slides between a center dummy (no stones) and an outer dummy (full
    /// total): top for Defence, left for Heal, right for Melee, bottom for Ranged.
    /// </summary>
    GameObject              GmTopDummyPos;
    GameObject              GmLeftDummyPos;
    GameObject              GmRightDummyPos;        
    GameObject              GmLeftCenterDummyPos;
    GameObject              GmRightCenterDummyPos;        
    GameObject              GmTopCenterDummyPos;
    GameObject              GmBottomCenterDummyPos;
    
    Transform               TrSummonEffectLoc;

    GameObject              GmSummonRoomModel;

    // 소환실 영웅 뽑기 UI
    UILabel                 LbHeroPickTitle;            // 영웅등급 + 영웅 상성비                        

    UIDraggablePanelEx PnDragHeroList;
    /// <summary>
    /// Heroes that can be summoned, split by grade index 0 to 2; the drag list shows them row by
    /// row in this order.
    /// </summary>
    List<ResCreature>[] HeroResList = new List<ResCreature>[(int)HeroGrade.Max];

    /// <summary>
    /// True from the start of the summon effect until its result callback, or until a failed
    /// request or a missing ready effect clears it; every OnClick handler returns early while it is
    /// set.
    /// </summary>
    bool                    bIsEffecting;
    GameObject              GmSummonRoomIdleEffect;
    #endregion


    /// <summary>
    /// Signed step (10 or -10) and stone type chosen by the last plus or minus button;
    /// CheckPutInSummonStone applies them.
    /// </summary>
    int                     iPutInStoneCnt;
    ResWeeklyDungeonInfo.EBossType ePutInStoneType;

    /// <summary>
    /// Caches the camera, controller and widgets by hierarchy path. A renamed child makes FindChild
    /// return null, and the GetComponent call that follows then throws. Afterwards fills the grade
    /// buttons with their required stone counts.
    /// </summary>
    void Awake()
    {
        uiCamera = GameObject.Find("UICamera").gameObject;
        MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

        #region 소환실 UI
        Transform SummonList = transform.FindChild("PnSummonMain/SummonList");
        MySummonStone[ResWeeklyDungeonInfo.Defence] = SummonList.FindChild("SummonStoneItem01").GetComponent<UISummonStoneItem>();
        MySummonStone[ResWeeklyDungeonInfo.Melee] = SummonList.FindChild("SummonStoneItem02").GetComponent<UISummonStoneItem>();
        MySummonStone[ResWeeklyDungeonInfo.Ranged] = SummonList.FindChild("SummonStoneItem03").GetComponent<UISummonStoneItem>();
        MySummonStone[ResWeeklyDungeonInfo.Heal] = SummonList.FindChild("SummonStoneItem04").GetComponent<UISummonStoneItem>();

        LbNeedSummonStoneCnt[(int)HeroGrade.Grade4] = SummonList.FindChild("BT_HeroGrade4/LB_NeedsCount").GetComponent<UILabel>();
        LbNeedSummonStoneCnt[(int)HeroGrade.Grade5] = SummonList.FindChild("BT_HeroGrade5/LB_NeedsCount").GetComponent<UILabel>();
        LbNeedSummonStoneCnt[(int)HeroGrade.Grade6] = SummonList.FindChild("BT_HeroGrade6/LB_NeedsCount").GetComponent<UILabel>();

        LbSummonHeroGrade[(int)HeroGrade.Grade4] = SummonList.FindChild("BT_HeroGrade4/Label").GetComponent<UILabel>();
        LbSummonHeroGrade[(int)HeroGrade.Grade5] = SummonList.FindChild("BT_HeroGrade5/Label").GetComponent<UILabel>();
        LbSummonHeroGrade[(int)HeroGrade.Grade6] = SummonList.FindChild("BT_HeroGrade6/Label").GetComponent<UILabel>();

        #region 소환실 소환 UI
        Transform SummonRun = transform.FindChild("PnSummonMain/SummonRun");
        LbSummonRunNeeds = SummonRun.FindChild("LB_SummonNeeds").GetComponent<UILabel>();
        LbSummonRunApply = SummonRun.FindChild("SummonGraphGroup/LB_SummonApply").GetComponent<UILabel>();
        LbSummonRunTitle = SummonRun.FindChild("SP_UITitleBG/Label").GetComponent<UILabel>();

        GmSummonPriviewGroup = SummonRun.FindChild("SummonPreviewGroup").gameObject;
        GmSummonGraphGroup = SummonRun.FindChild("SummonGraphGroup").gameObject;

        string[] ScalingStoneBtnName = 
        {
            "BT_HealPlus","BT_HealMinus",
            "BT_DefencePlus","BT_DefenceMinus",
            "BT_MeleePlus","BT_MeleeMinus",
            "BT_RangePlus","BT_RangeMinus"
        };

        // Every plus and minus button gets the same pair of routines; the type and sign come from
        // iPutInStoneCnt and ePutInStoneType, which the OnClick plus and minus handlers set.
        for (int i = 0; i < ScalingStoneBtnName.Length; i++)
        {
            Transform FindTr = GmSummonGraphGroup.transform.FindChild(ScalingStoneBtnName[i]);  

            PressControl PressCtrl = FindTr.GetComponent<PressControl>();
            PressCtrl.CheckRoutinune = CheckPutInSummonStone;
            PressCtrl.WorkRoutinue = WorkPutInSummonStone;
        }

        TrSummonEffectLoc = GmSummonPriviewGroup.transform.FindChild("EffectLoc");

        LbSummonStatRatio[ResWeeklyDungeonInfo.Heal] = GmSummonGraphGroup.transform.FindChild("SP_HealValueBG/Label").GetComponent<UILabel>();
        LbSummonStatRatio[ResWeeklyDungeonInfo.Melee] = GmSummonGraphGroup.transform.FindChild("SP_MeleeValueBG/Label").GetComponent<UILabel>();
        LbSummonStatRatio[ResWeeklyDungeonInfo.Ranged] = GmSummonGraphGroup.transform.FindChild("SP_RangeValueBG/Label").GetComponent<UILabel>();
        LbSummonStatRatio[ResWeeklyDungeonInfo.Defence] = GmSummonGraphGroup.transform.FindChild("SP_DefenceValueBG/Label").GetComponent<UILabel>();


        Transform GraphPosDummy = SummonRun.FindChild("SummonGraphGroup/SP_SummonGroupBG");
        GmBottomDummyPos = GraphPosDummy.FindChild("BottomDummyPos").gameObject;
        GmTopDummyPos = GraphPosDummy.FindChild("TopDummyPos").gameObject;
        GmLeftDummyPos = GraphPosDummy.FindChild("LeftDummyPos").gameObject;
        GmRightDummyPos = GraphPosDummy.FindChild("RightDummyPos").gameObject;
        GmLeftCenterDummyPos = GraphPosDummy.FindChild("LeftCenterDummyPos").gameObject;
        GmRightCenterDummyPos = GraphPosDummy.FindChild("RightCenterDummyPos").gameObject;
        GmTopCenterDummyPos = GraphPosDummy.FindChild("TopCenterDummyPos").gameObject;
        GmBottomCenterDummyPos = GraphPosDummy.FindChild("BottomCenterDummyPos").gameObject;

        #endregion

        #region 소환실 영웅 뽑기 UI
        Transform HeroList = transform.FindChild("PnSummonMain/HeroList");

        LbHeroPickTitle = HeroList.transform.FindChild("SP_UITitleBG/Label").GetComponent<UILabel>();
       
        PnDragHeroList = HeroList.transform.FindChild("PN_HeroList").GetComponent<UIDraggablePanelEx>();
         
        #endregion

        #endregion
         
        // Index i maps to grade MinHeroGrade + i, so i = 2 shows the stone count needed for grade
        // 6. The shared string builder is cleared before each format and after the loop.
        for (int i = 0; i < (int)HeroGrade.Max; i++)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneButtonNeedsCount"), ResouceManager.instance.GetSummonStoneNeeds(MinHeroGrade + i));
            LbNeedSummonStoneCnt[i].text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonHeroGrade"), MinHeroGrade + i);
            LbSummonHeroGrade[i].text = Utility.Game.stringBuilder.ToString();
             
        }
        Utility.Game.stringBuilder.Length = 0;
    }

    #region CallBack
    /// <summary>
    /// InitUI runs only on the first open; later opens keep the built lists. Each open returns to
    /// the preview view, resets the room model and selects grade 4 through its click handler, which
    /// also clears placed stones.
    /// </summary>
    public void OpenUI()
    {
        if (false == this.bIsInit)
            this.InitUI();

        GmSummonGraphGroup.SetActive(false);
        GmSummonPriviewGroup.SetActive(true);
        
        ResetSummonModel();
        
        OnClick_HeroGrade4();
    }

    /// <summary>
    /// Turns the ready effect off and drops its reference, so the next SummonReadyEffect fetches
    /// effect 7032 again; also clears the lines drawn for the graph.
    /// </summary>
    public override void OnCloseUI()
    {
        SummonReadyEffect(false);
        GmSummonRoomIdleEffect = null;
        base.gameObject.SetActive(false);

        DrawLine2D64.Clear();
    }

 

    #endregion

    /// <summary>
    /// Sorts each hero creature with positive Area and grade 4 to 6 into HeroResList and counts it
    /// under its stone type in HeroGradeInfo. The bIsInit guard keeps repeated calls from adding
    /// duplicates.
    /// </summary>
    public void InitUI()
    {
        if(this.bIsInit == true) return;

        for (int i = 0; i < (int)HeroGrade.Max; i++)
        {
            this.HeroResList[i] = new List<ResCreature>();
            this.HeroGradeInfo[i] = new SHeroGradeInfo();
        }

        for (int i = 0; i < DefinedBossType; i++)
        {
            this.HeroPickInfo[i] = new SHeroPickInfo();
        }

        Dictionary<int, ResCreature>    CreatureDic = ResouceManager.instance.GetCreatureDic();

        foreach (KeyValuePair<int, ResCreature> pair in CreatureDic)
        {
            // Drops non-heroes, Area of zero or less, and grades under 4; grades over 6 fall to
            // the default case below.
            if (0 >= pair.Value.Area || pair.Value.Grade < MinHeroGrade || pair.Value.CharType != CharacterType.Hero) continue;

            switch (pair.Value.Grade)
            {
                case 4: HeroResList[0].Add(pair.Value); break;
                case 5: HeroResList[1].Add(pair.Value); break;
                case 6: HeroResList[2].Add(pair.Value); break;
                default: continue;
            }

            // Classes map to stone types: Defense to Defence, both Melee classes to Melee, the
            // three Ranged classes to Ranged, and the two Support classes to Heal. A hero with any
            // other class stays in the list but is counted under no type.
            switch (pair.Value.Class)
            {
                case ResCreature.eClassType.Defense :
                    HeroGradeInfo[pair.Value.Grade - 4].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Defence] += 1;
                    break;

                case ResCreature.eClassType.Melee_Raid:
                case ResCreature.eClassType.Melee_Deal:
                    HeroGradeInfo[pair.Value.Grade - 4].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Melee] += 1;
                    break; 

                case ResCreature.eClassType.Ranged_Magic:
                case ResCreature.eClassType.Ranged_Piercing:
                case ResCreature.eClassType.Ranged_Explosion:
                    HeroGradeInfo[pair.Value.Grade - 4].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Ranged] += 1;
                    break;  

                case ResCreature.eClassType.Support_Mix:
                case ResCreature.eClassType.Support_Heal:
                    HeroGradeInfo[pair.Value.Grade - 4].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Heal] += 1;
                    break;   
            }
        }
         
        this.bIsInit = true;
    }

    /// <summary>
    /// Discards all built lists, counts and pick info so the lists can be refilled one creature at
    /// a time through AddHero. Leaves bIsInit unchanged.
    /// </summary>
    public void InitHeroList()
    {
        for (int i = 0; i < (int)HeroGrade.Max; i++)
        {
            this.HeroResList[i] = new List<ResCreature>();
            this.HeroGradeInfo[i] = new SHeroGradeInfo();
        }

        for (int i = 0; i < DefinedBossType; i++)
        {
            this.HeroPickInfo[i] = new SHeroPickInfo();
        }
    }

    /// <summary>
    /// Applies the same filter and class counting as InitUI to one creature and returns false when
    /// it is not added. Needs the lists created by InitHeroList or InitUI.
    /// </summary>
    public bool AddHero(ResCreature InHero)
    {
        if (0 >= InHero.Area || InHero.Grade < MinHeroGrade || InHero.CharType != CharacterType.Hero) 
        { 
            return false; 
        }

        switch (InHero.Grade)
        {
            case 4: HeroResList[0].Add(InHero); break;
            case 5: HeroResList[1].Add(InHero); break;
            case 6: HeroResList[2].Add(InHero); break;
            default: 
                return false;
        }

        switch (InHero.Class)
        {
            case ResCreature.eClassType.Defense :
                HeroGradeInfo[InHero.Grade - 4].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Defence] += 1;
                break;

            case ResCreature.eClassType.Melee_Raid:
            case ResCreature.eClassType.Melee_Deal:
                HeroGradeInfo[InHero.Grade - 4].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Melee] += 1;
                break; 

            case ResCreature.eClassType.Ranged_Magic:
            case ResCreature.eClassType.Ranged_Piercing:
            case ResCreature.eClassType.Ranged_Explosion:
                HeroGradeInfo[InHero.Grade - 4].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Ranged] += 1;
                break;

            case ResCreature.eClassType.Support_Mix:
            case ResCreature.eClassType.Support_Heal:
                HeroGradeInfo[InHero.Grade - 4].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Heal] += 1;
                break; 
        }

        return true;
    }
    void NotifyCreateHeroList(UIListItem item)
    {

    }

    /// <summary>
    /// Fills one row of the drag list: each slot gets a hero of the selected grade along with the
    /// per-hero pick percentage of that hero's stone type.
    /// </summary>
    void NotifyUpdateHeroList(UIListItem item, int index)
    {
        UIHeroItemList HeroUI = item.Target.GetComponent<UIHeroItemList>();

        if (HeroUI != null)
        {
            // Row index times row width gives the first hero; with ElemCount 4, row 2 covers
            // heroes 8 to 11 in slots j = 0 to 3. Row counts elsewhere use HeroList_ViewCount, so
            // the two widths must match for every hero to appear.
            int start = index * HeroUI.ElemCount ;
            int end = (index + 1) * HeroUI.ElemCount;

            int j = 0;
            for (int i = start; i < end; i++, j++)
            {
                ResCreature Res = GetResHeroInfo(i);

                if (Res != null)
                {
                    switch (Res.Class)
                    {
                        case ResCreature.eClassType.Defense :
                            HeroUI.SetData(j, Res, HeroPickInfo[(int)ResWeeklyDungeonInfo.EBossType.Defence].iPickHeroPer);  
                            break;

                        case ResCreature.eClassType.Melee_Raid :
                        case ResCreature.eClassType.Melee_Deal :
                            HeroUI.SetData(j, Res, HeroPickInfo[(int)ResWeeklyDungeonInfo.EBossType.Melee].iPickHeroPer);  
                            break;

                        case ResCreature.eClassType.Ranged_Magic :
                        case ResCreature.eClassType.Ranged_Piercing :
                        case ResCreature.eClassType.Ranged_Explosion :
                            HeroUI.SetData(j, Res, HeroPickInfo[(int)ResWeeklyDungeonInfo.EBossType.Ranged].iPickHeroPer);  
                            break;

                        case ResCreature.eClassType.Support_Mix :
                        case ResCreature.eClassType.Support_Heal :
                            HeroUI.SetData(j, Res, HeroPickInfo[(int)ResWeeklyDungeonInfo.EBossType.Heal].iPickHeroPer);  
                            break;
                        // Heroes whose class maps to no stone type are hidden, as are slots past
                        // the end of the list.
                        default :
                            HeroUI.SetHide(j); 
                            break;
                    }
                }
                else
                {
                    HeroUI.SetHide(j);
                }
            }
        }
    }

    /// <summary>
    /// Reloads owned stones, clears placements and the hero list, and marks no grade as selected.
    /// The grade handlers set iSelectHeroGrade afterwards and call UpdateSummonState with the real
    /// requirement.
    /// </summary>
    void ResetUI()
    {
        ResetPutInSummonStone();

        iSelectHeroGrade = -1;

        PnDragHeroList.RemoveAllItem();

        fMaxSummonStoneCnt = 0;

        // UpdateSummonState only rewrites totals and labels when GetSummonStoneNeeds returns a
        // count above zero for this value.
        UpdateSummonState(ResouceManager.instance.GetSummonStoneNeeds(iSelectHeroGrade));
    }

    /// <summary>
    /// Takes back every placed stone by reloading owned counts from the account, zeroes the placed
    /// totals and percentages, pulls each graph corner back to its center and turns off the ready
    /// effect. fMaxSummonStoneCnt is left as it is.
    /// </summary>
    void ResetPutInSummonStone()
    {
        // int.Parse throws on text that is not a whole number, so the account stone fields must
        // hold plain integers.
        iMySummonStoneCnt[ResWeeklyDungeonInfo.Defence]  = int.Parse(Singleton<AccountInfo>.instance.Account.defStone);
        iMySummonStoneCnt[ResWeeklyDungeonInfo.Heal]     = int.Parse(Singleton<AccountInfo>.instance.Account.healStone);
        iMySummonStoneCnt[ResWeeklyDungeonInfo.Melee]    = int.Parse(Singleton<AccountInfo>.instance.Account.meleeStone);
        iMySummonStoneCnt[ResWeeklyDungeonInfo.Ranged]   = int.Parse(Singleton<AccountInfo>.instance.Account.rangeStone);

        fCurSummonStoneCnt = 0;

        for (int i = 0; i < DefinedBossType; i++)
        {
            fCurSummonStat[i] = 0;

            HeroPickInfo[i].iPickClassHeroPer = 0;
            HeroPickInfo[i].iPickHeroPer = 0;
            // Set to -1, which differs from the 0 just stored, so IsRefreshData reports a change
            // on the first placement after a reset and the list is redrawn.
            HeroPickInfo[i].iLastPickHeroPer = -1;
             
            UpdateSummonGraph((ResWeeklyDungeonInfo.EBossType)i);
        }

        UpdateMySummonStone();
        UpdateSummonStat();

        SummonReadyEffect(false);
    }
    void UpdateMySummonStone()
    {
        MySummonStone[ResWeeklyDungeonInfo.Defence].SetData(ResWeeklyDungeonInfo.EBossType.Defence, iMySummonStoneCnt[ResWeeklyDungeonInfo.Defence]); 
        MySummonStone[ResWeeklyDungeonInfo.Melee].SetData(ResWeeklyDungeonInfo.EBossType.Melee, iMySummonStoneCnt[ResWeeklyDungeonInfo.Melee]); 
        MySummonStone[ResWeeklyDungeonInfo.Ranged].SetData(ResWeeklyDungeonInfo.EBossType.Ranged, iMySummonStoneCnt[ResWeeklyDungeonInfo.Ranged]); 
        MySummonStone[ResWeeklyDungeonInfo.Heal].SetData(ResWeeklyDungeonInfo.EBossType.Heal, iMySummonStoneCnt[ResWeeklyDungeonInfo.Heal]);
    }

    /// <summary>
    /// Starts a new allocation for a requirement above zero: zeroes the placed total, sets the
    /// required total and shows how many stones the player lacks overall. A value of zero or less
    /// leaves everything unchanged. The title labels read iSelectHeroGrade, so it must be set
    /// before this call.
    /// </summary>
    void UpdateSummonState(int InSummonNeedsCnt)
    {    
        if (InSummonNeedsCnt > 0)
        {
            fCurSummonStoneCnt = 0;
            fMaxSummonStoneCnt = InSummonNeedsCnt;
            int iHaveSummonStone = 0;

            for (int i = 0; i < iMySummonStoneCnt.Length; i++)
            {
                iHaveSummonStone += iMySummonStoneCnt[i];
            }

            // Compares the requirement against the sum of all four owned types. For example, 60
            // needed with 20+10+10+5 owned leaves 15 missing; at zero or below, the no-needs text
            // appears instead.
            int iEmptyCnt = InSummonNeedsCnt - iHaveSummonStone;
            if (iEmptyCnt > 0)
            {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneButtonNeedsCount"), iEmptyCnt);
                LbSummonRunNeeds.text = Utility.Game.stringBuilder.ToString();
            }
            else
            {
                LbSummonRunNeeds.text = Localization.Get("SummonStoneButtonNoNeeds");
            }

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneApplyCount"), ((int)fCurSummonStoneCnt).ToString(), ((int)fMaxSummonStoneCnt).ToString());
            LbSummonRunApply.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonHeroGrade"), iSelectHeroGrade.ToString());
            LbSummonRunTitle.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneHeroPickTitle"), iSelectHeroGrade.ToString());
            LbHeroPickTitle.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
        }
    }

    /// <summary>
    /// Joins the corners in the order Defence, Heal, Ranged, Melee and back to Defence, that is
    /// top, left, bottom, right, closing a four-sided outline. Called from OnGUI.
    /// </summary>
    void DrawSummonGraph()
    {
        DrawLine2D64.DrawLine(vGraphPos[ResWeeklyDungeonInfo.Defence], vGraphPos[ResWeeklyDungeonInfo.Heal], Color.green, 5);
        DrawLine2D64.DrawLine(vGraphPos[ResWeeklyDungeonInfo.Heal], vGraphPos[ResWeeklyDungeonInfo.Ranged], Color.green, 5);
        DrawLine2D64.DrawLine(vGraphPos[ResWeeklyDungeonInfo.Ranged], vGraphPos[ResWeeklyDungeonInfo.Melee], Color.green, 5);
        DrawLine2D64.DrawLine(vGraphPos[ResWeeklyDungeonInfo.Melee], vGraphPos[ResWeeklyDungeonInfo.Defence], Color.green, 5);
    }

    /// <summary>
    /// Moves one type's corner: the type's share of the required total picks a point between its
    /// center and outer dummy. For example, 30 of 60 stones gives 0.5, halfway out.
    /// </summary>
    void UpdateSummonGraph(ResWeeklyDungeonInfo.EBossType InType)
    {
        Vector3 v = Vector3.zero;
        float temp = Mathf.Clamp01(fCurSummonStat[(int)InType] / fMaxSummonStoneCnt);
        // When both counts are zero the division gives NaN, which Mathf.Clamp01 passes through
        // unchanged, so it is replaced with 0 to keep the corner at the center.
        if(float.IsNaN(temp))
            temp = 0f;

        switch (InType)
        {
            case ResWeeklyDungeonInfo.EBossType.Defence:
                v = Vector3.Lerp(GmTopCenterDummyPos.transform.position, GmTopDummyPos.transform.position, temp);
                v = uiCamera.camera.WorldToScreenPoint(v);
			break;

		case ResWeeklyDungeonInfo.EBossType.Heal:
                v = Vector3.Lerp(GmLeftCenterDummyPos.transform.position, GmLeftDummyPos.transform.position, temp);
                v = uiCamera.camera.WorldToScreenPoint(v);
			break;

		case ResWeeklyDungeonInfo.EBossType.Melee:
                v = Vector3.Lerp(GmRightCenterDummyPos.transform.position, GmRightDummyPos.transform.position, temp);
                v = uiCamera.camera.WorldToScreenPoint(v);
			break;

		case ResWeeklyDungeonInfo.EBossType.Ranged:
                v = Vector3.Lerp(GmBottomCenterDummyPos.transform.position, GmBottomDummyPos.transform.position, temp);
                v = uiCamera.camera.WorldToScreenPoint(v);
			break;
        }

        // WorldToScreenPoint measures y from the bottom while GUI drawing measures from the top,
        // so y is flipped against Screen.height.
        vGraphPos[(int)InType] = new Vector2(v.x, Screen.height - v.y);
    }

    /// <summary>
    /// Shows each type's share of the required total as a percentage, plus the placed/required
    /// count.
    /// </summary>
    void UpdateSummonStat()
    {
        for (int i = 0; i < DefinedBossType; i++)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("{0}%", HeroPickInfo[i].iPickClassHeroPer);
            LbSummonStatRatio[i].text = Utility.Game.stringBuilder.ToString();
        }

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneApplyCount"),
                                            ((int)fCurSummonStoneCnt).ToString(),
                                            ((int)fMaxSummonStoneCnt).ToString());
        LbSummonRunApply.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
    }


    /// <summary>
    /// Applies a signed step of stones for one type and returns whether anything changed. A
    /// positive step is cut to the room left in the total and to the stones owned; a negative step
    /// is cut to what that type holds. For example, required 60, placed 55, owned 3, step 10: the
    /// room cuts it to 5, then owned cuts it to 3, leaving 58 placed and 0 owned.
    /// </summary>
    bool PutInSummonStone(int InCount, ResWeeklyDungeonInfo.EBossType InType)
    {
        // Rejects a step that cannot change anything: a gain with no room or no owned stones of
        // the type, or a removal with nothing placed overall or in this type.
        if (InCount > 0)
        {
            if (fMaxSummonStoneCnt - fCurSummonStoneCnt < 1)
            {
                return false;
            }
            else if (0 >= iMySummonStoneCnt[(int)InType])
            {
                return false;
            }
        }
        else
        {
            if (0 >= fCurSummonStoneCnt)
            {
                return false;   
            }

            if (0 >= fCurSummonStat[(int)InType])
            {
                return false;
            }
        }

        if (InCount > 0)
        {
            if (fMaxSummonStoneCnt < fCurSummonStoneCnt + InCount)
            {
                InCount = (int)(fMaxSummonStoneCnt - fCurSummonStoneCnt);
            }
            if (iMySummonStoneCnt[(int)InType] < InCount)
            {
                InCount = (int)iMySummonStoneCnt[(int)InType];
            }
        }
        else
        {
            // For example, step -10 with 4 placed becomes -4, leaving the type at 0 and returning
            // 4 stones to the owned count.
            if (0 > fCurSummonStat[(int)InType] + InCount)
            {
                InCount = (int)(-1 * fCurSummonStat[(int)InType]);
            }
        }

        // A negative InCount returns stones to the owned count through the subtraction.
        fCurSummonStoneCnt += InCount;
        iMySummonStoneCnt[(int)InType] -= InCount;
        fCurSummonStat[(int)InType] += InCount;

        // Class share: 30 of 60 stones gives 50. The per-hero share divides it by the type's hero
        // count in the selected grade and rounds up, so 50 over 3 heroes gives 17. Needs a
        // selected grade of 4 to 6 for the HeroGradeInfo index.
        HeroPickInfo[(int)InType].iPickClassHeroPer = Mathf.RoundToInt(fCurSummonStat[(int)InType] / fMaxSummonStoneCnt * 100);
        HeroPickInfo[(int)InType].iPickHeroPer = Mathf.CeilToInt(fCurSummonStat[(int)InType] / fMaxSummonStoneCnt * 100 / HeroGradeInfo[iSelectHeroGrade - MinHeroGrade].iHeroCnt[(int)InType]);

        return true;
    }

    /// <summary>
    /// Checks in order that stones were placed, that the placed total equals the requirement, and
    /// that the hero inventory has room for one more. It shows a message and stops at the first
    /// failure; otherwise it asks for confirmation, showing the required count.
    /// </summary>
    public void OnClick_SummonRun()
    {
        if (bIsEffecting) return;

        if (0 == fCurSummonStoneCnt || iSelectHeroGrade < MinHeroGrade && iSelectHeroGrade > MaxHeroGrade)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageEmptySummonStoneCount"));
            return;
        }

        if (fCurSummonStoneCnt != fMaxSummonStoneCnt)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageNoEnoughSummon"));
            return;
        }

        // Room check for one hero: with 50 heroes held and TotalHeroInvenCount 50, the 51 exceeds
        // the limit and the summon is refused.
        if (Singleton<AccountInfo>.instance.heroes.Count + 1 > Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHeroFull"));
            return;
        }

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageSummon"), ResouceManager.instance.GetSummonStoneNeeds(iSelectHeroGrade));
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(), MessageBox_SummonRun);
        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// On confirmation, fills the shared weekly-dungeon protocol object with the stones placed per
    /// type and the grade, then sends it. AckSummonRun is given as both callback arguments and acts
    /// on the error code it receives.
    /// </summary>
    void MessageBox_SummonRun(bool bResult)
    {
        if (true == bResult)
        {
            WebProtocol_WeeklyDungeon m_pObj = (WebProtocol_WeeklyDungeon)(Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)));

            if (null != m_pObj)
            {
                m_pObj.reqType = WebProtocol_WeeklyDungeon.ReqType.Summon;

                m_pObj.iGainDefenceStone = Mathf.RoundToInt(fCurSummonStat[ResWeeklyDungeonInfo.Defence]);
                m_pObj.iGainHealStone = Mathf.RoundToInt(fCurSummonStat[ResWeeklyDungeonInfo.Heal]);
                m_pObj.iGainMeleeStone = Mathf.RoundToInt(fCurSummonStat[ResWeeklyDungeonInfo.Melee]);
                m_pObj.iGainRangedStone = Mathf.RoundToInt(fCurSummonStat[ResWeeklyDungeonInfo.Ranged]);

                m_pObj.byHeroGrade = (byte)iSelectHeroGrade;

				m_pObj.Request(AckSummonRun, AckSummonRun);
            }
        }
           
    }

    /// <summary>
    /// Opens the stone allocation view from the preview; refuses while no grade is selected, since
    /// allocation indexes by grade.
    /// </summary>
    public void OnClick_SummonGraph()
    {
        if (bIsEffecting) return;
        if (iSelectHeroGrade == -1)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageSummonNoHeroGrade"));
            return;
        }

        if (GmSummonPriviewGroup.activeSelf)
        {
            GmSummonPriviewGroup.gameObject.SetActive(false);
            GmSummonGraphGroup.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Takes back every placed stone and redraws the hero list with zero percentages; needs a
    /// selected grade for the list's row count.
    /// </summary>
    public void OnClick_SummonReset()
    {
        if (bIsEffecting) return;
        
        ResetPutInSummonStone(); 

        RefreshHeroList();
    }

    /// <summary>
    /// Leaves the allocation view. With the requirement unmet, it asks first and keeps the ready
    /// effect off; with it met, it returns to the preview at once and lights the ready effect.
    /// Placed stones stay placed either way, ready for OnClick_SummonRun.
    /// </summary>
    public void OnClick_SummonSetupComplete()
    {
        if (bIsEffecting) return;
        if (GmSummonGraphGroup.activeSelf)
        {
            if(fCurSummonStoneCnt != fMaxSummonStoneCnt)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("MessagePutInSummonOut"), PopupMessageBox_PutInSummonOut);
                SummonReadyEffect(false);
            }
            else
            {
                // The model reset inside this call runs first, so the effect is then parented to
                // the model that GetModel returns after the reset.
                PopupMessageBox_PutInSummonOut(true);
                SummonReadyEffect(true);
            }
        }
    }

    /// <summary>
    /// On yes, swaps back to the preview and resets the room model; on no, stays in the allocation
    /// view.
    /// </summary>
    void PopupMessageBox_PutInSummonOut(bool bResult)
    {
        if (bResult)
        {
            GmSummonPriviewGroup.gameObject.SetActive(true);
            GmSummonGraphGroup.gameObject.SetActive(false);

            ResetSummonModel();
        }
    }

    /// <summary>
    /// ResetUI clears state and leaves no grade selected, then the grade and its requirement are
    /// set. The list is rebuilt with one row per four heroes, rounded up, so 10 heroes give 3 rows.
    /// </summary>
    public void OnClick_HeroGrade4()
    {
        if (bIsEffecting) return;
        int CurNeedsStoneCnt = ResouceManager.instance.GetSummonStoneNeeds(MinHeroGrade);

        ResetUI();

        iSelectHeroGrade = 4;
        UpdateSummonState(CurNeedsStoneCnt);

        int viewCount = HeroResList[(int)HeroGrade.Grade4].Count / HeroList_ViewCount;
        if (HeroResList[(int)HeroGrade.Grade4].Count % HeroList_ViewCount > 0)
        {
            viewCount++;
        }

        PnDragHeroList.Init(viewCount, NotifyUpdateHeroList, NotifyCreateHeroList);
    }

    /// <summary>
    /// Same steps as grade 4; the enum index 1 makes the requirement lookup ask for grade 4 + 1 =
    /// 5.
    /// </summary>
    public void OnClick_HeroGrade5()
    {
        if (bIsEffecting) return;
        
        int CurNeedsStoneCnt = ResouceManager.instance.GetSummonStoneNeeds(MinHeroGrade + (int)HeroGrade.Grade5);

        ResetUI();

        iSelectHeroGrade = 5;
        UpdateSummonState(CurNeedsStoneCnt);

        int viewCount = HeroResList[(int)HeroGrade.Grade5].Count / HeroList_ViewCount;
        if (HeroResList[(int)HeroGrade.Grade5].Count % HeroList_ViewCount > 0)
        {
            viewCount++;
        }

        PnDragHeroList.Init(viewCount, NotifyUpdateHeroList, NotifyCreateHeroList);
    }

    /// <summary>
    /// Same steps as grade 4; the enum index 2 gives grade 6.
    /// </summary>
    public void OnClick_HeroGrade6()
    {
        if (bIsEffecting) return;
        
        int CurNeedsStoneCnt = ResouceManager.instance.GetSummonStoneNeeds(MinHeroGrade + (int)HeroGrade.Grade6);

        ResetUI();

        iSelectHeroGrade = 6;
        UpdateSummonState(CurNeedsStoneCnt);

        int viewCount = HeroResList[(int)HeroGrade.Grade6].Count / HeroList_ViewCount;
        if (HeroResList[(int)HeroGrade.Grade6].Count % HeroList_ViewCount > 0)
        {
            viewCount++;
        }

        PnDragHeroList.Init(viewCount, NotifyUpdateHeroList, NotifyCreateHeroList);
    }

    /// <summary>
    /// Each plus and minus handler only records a step of 10 or -10 and a type; stones move later,
    /// in CheckPutInSummonStone.
    /// </summary>
    public void OnClick_HealPlus()
    {
        if (bIsEffecting) return;
        iPutInStoneCnt = 10; ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Heal;
    }

    public void OnClick_HealMinus()
    {
        if (bIsEffecting) return;
        iPutInStoneCnt = -10; ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Heal;
    }

    public void OnClick_DefencePlus()
    {
        if (bIsEffecting) return;
        iPutInStoneCnt = 10; ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Defence;
    }

    public void OnClick_DefenceMinus()
    {
        if (bIsEffecting) return;
        iPutInStoneCnt = -10; ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Defence;
    }

    public void OnClick_RangePlus()
    {
        if (bIsEffecting) return;
        iPutInStoneCnt = 10; ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Ranged;
    }

    public void OnClick_RangeMinus()
    {
        if (bIsEffecting) return;
        iPutInStoneCnt = -10; ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Ranged;
    }

    public void OnClick_MeleePlus()
    {
        if (bIsEffecting) return;
        iPutInStoneCnt = 10; ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Melee;
    }

    public void OnClick_MeleeMinus()
    {
        if (bIsEffecting) return;
        iPutInStoneCnt = -10; ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Melee;
    }

    /// <summary>
    /// Registered as each graph button's check routine; makes the actual change and reports whether
    /// it happened.
    /// </summary>
    bool CheckPutInSummonStone()
    {
        return PutInSummonStone(iPutInStoneCnt, ePutInStoneType);
    }

    /// <summary>
    /// Registered as the work routine; redraws the corner, labels and owned counts from the state
    /// PutInSummonStone left behind.
    /// </summary>
    void WorkPutInSummonStone()
    {
		UpdateSummonGraph(ePutInStoneType);
        UpdateSummonStat();
        UpdateMySummonStone();
        // The list redraws only when this type's per-hero percentage has changed.
        if (HeroPickInfo[(int)ePutInStoneType].IsRefreshData())
            RefreshHeroList();
    }

    /// <summary>
    /// Draws the graph on each GUI pass while the allocation view is open, skipping it while the
    /// message, chat or recharge popup is active.
    /// </summary>
    void OnGUI()
    {
        if (GmSummonGraphGroup.activeSelf &&
            !Singleton_PrefabUI<PopupMessageBox>.instance.gameObject.activeSelf &&
            !Singleton_PrefabUI<PopupUI_Chat>.instance.gameObject.activeSelf &&
            !Singleton_PrefabUI<PopupUI_Recharge>.instance.gameObject.activeSelf)
        {
            DrawSummonGraph();
        }
    }

    /// <summary>
    /// Server reply: code 0 starts the summon effect; any other code clears the input block.
    /// </summary>
    void AckSummonRun(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            SummonEffectStart();
        }
		else
		{
			bIsEffecting = false;
            UIButton.DisableAll = false;
		}
          
    }

    /// <summary>
    /// Closing the result popup returns to grade 4 and the plain room model, which also clears
    /// placed stones and reloads owned counts.
    /// </summary>
    void MessageBox_SummonRunResult(bool bResult)
    {
        if (true == bResult)
        {
            OnClick_HeroGrade4();
            ResetSummonModel();
        }
    }

    /// <summary>
    /// Returns the hero at position InOrder in the selected grade's list, or null when no grade 4
    /// to 6 is selected or the position is past the end.
    /// </summary>
    ResCreature GetResHeroInfo(int InOrder)
    {
        if (iSelectHeroGrade < MinHeroGrade || iSelectHeroGrade > MaxHeroGrade)
        {
            return null;
        }

        int arIndex = iSelectHeroGrade - MinHeroGrade;

        if (HeroResList[arIndex].Count > InOrder)
        {
            return HeroResList[arIndex][InOrder];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Redraws the list in place with the same ceil(count / 4) row count; iSelectHeroGrade must be
    /// 4 to 6 or the index falls outside the array.
    /// </summary>
    void RefreshHeroList()
    {
        int arIndex = iSelectHeroGrade - MinHeroGrade;
        
        int viewCount = HeroResList[arIndex].Count / HeroList_ViewCount;
        if (HeroResList[arIndex].Count % HeroList_ViewCount > 0)
        {
            viewCount++;
        }

        PnDragHeroList.Refresh(viewCount);
    }

    /// <summary>
    /// Second stage, called back after the ready effect: hides the idle effect and plays effect
    /// 7030 attached to the room model, with SummonEffectResult as its callback.
    /// </summary>
    void SummonEffectReadyEnd(bool bResult)
    {
        SummonReadyEffect(false);

        GameObject GmSummonRoomEffect = Singleton<UIEffectManager>.instance.GetEffect(7030);

        if (null != GmSummonRoomEffect)
        {
            GmSummonRoomEffect.SetActive(false);
            Transform pTr = Hero3DViewer.instance.GetModel().transform;
            Singleton<UIEffectManager>.instance.PlayParentCallBack(7030, pTr, 2.5f, SummonEffectResult);
            // Parents the effect object to the model at zero local offset and rotation so it
            // follows the model.
            GmSummonRoomEffect.transform.parent = pTr;
            GmSummonRoomEffect.transform.localPosition = Vector3.zero;
            GmSummonRoomEffect.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Last stage: hides effect 7030 and opens the result popup with the hero id and grade held by
    /// the protocol object. Input is unblocked whether bResult is true or false.
    /// </summary>
    void SummonEffectResult(bool bResult)
    {
        if (bResult)
        {
            GameObject GmSummonRoomEffect = Singleton<UIEffectManager>.instance.GetEffect(7030);

            if (null != GmSummonRoomEffect)
            {
                GmSummonRoomEffect.transform.parent = null;
                GmSummonRoomEffect.SetActive(false);
            }

            WebProtocol_WeeklyDungeon m_pObj = (WebProtocol_WeeklyDungeon)(Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)));

            if (null != m_pObj)
            {
                Singleton_PrefabUI<PopupMessageBox_SummonResult>.instance.SetHero(m_pObj.iHeroResId, m_pObj.byHeroGrade);       
                Singleton_PrefabUI<PopupMessageBox_SummonResult>.instance.OpenMessageBox(this, MessageBox_SummonRunResult);
            }
        }

        bIsEffecting = false;
        UIButton.DisableAll = false;
    }

    /// <summary>
    /// Loads the room model by DEFINE_SUMMON_ID into the 3D viewer and sets a fixed local position
    /// and rotation.
    /// </summary>
    void ResetSummonModel()
    {
        Hero3DViewer.instance.SetModel(DEFINE_SUMMON_ID);

        GameObject SummonRoomModel = Hero3DViewer.instance.GetModel();

        if (null != SummonRoomModel)
        {
             SummonRoomModel.transform.localPosition = new Vector3(1, -3, -53);
             SummonRoomModel.transform.localRotation = Quaternion.Euler(14f, 47f, 16f);    
        }
    }

    /// <summary>
    /// Fetches and hides effect 7032 on first use, then either attaches it to the room model and
    /// shows it, or detaches and hides it. Returns false only when the effect could not be
    /// obtained.
    /// </summary>
    bool SummonReadyEffect(bool InReadyState)
    { 
        if (null == GmSummonRoomIdleEffect)
        {
            GmSummonRoomIdleEffect = Singleton<UIEffectManager>.instance.GetEffect(7032);

            if (null != GmSummonRoomIdleEffect)
            {
                GmSummonRoomIdleEffect.SetActive(false);
            }
        }

        if (null != GmSummonRoomIdleEffect)
        {
            if (InReadyState)
            {
                Transform pTr = Hero3DViewer.instance.GetModel().transform;
                GmSummonRoomIdleEffect.transform.parent = pTr;

                GmSummonRoomIdleEffect.transform.localPosition = Vector3.zero;
                GmSummonRoomIdleEffect.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                
                GmSummonRoomIdleEffect.SetActive(true);
            }
            else
            {
                // Only an active effect is detached; an inactive one is left where it is.
                if (GmSummonRoomIdleEffect.activeSelf)
                {
                    GmSummonRoomIdleEffect.transform.parent = null;
                    GmSummonRoomIdleEffect.SetActive(false);
                }
            }
            return true;
        } 

        return false;
    }

    /// <summary>
    /// First stage after a successful reply: blocks input, plays the summon sound, resets the model
    /// and shows the ready effect, then plays effect 7032 with SummonEffectReadyEnd as its
    /// callback. Without a cached ready effect it only unblocks input, so the later stages never
    /// start.
    /// </summary>
    public void SummonEffectStart()
    {
        if (null != GmSummonRoomIdleEffect)
        {
            bIsEffecting = true;
            UIButton.DisableAll = true;

            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_summon");

            ResetSummonModel();

            if (SummonReadyEffect(true))
            {
                // The cached object is hidden again while the effect manager plays effect 7032 on
                // the model.
                GmSummonRoomIdleEffect.SetActive(false);
                
                Transform pTr = Hero3DViewer.instance.GetModel().transform;
                Singleton<UIEffectManager>.instance.PlayParentCallBack(7032, pTr, 1.5f, SummonEffectReadyEnd);
            }
        }
        else
        {
            bIsEffecting = false;
            UIButton.DisableAll = false;
        }
    }
}
