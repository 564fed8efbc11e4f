/*
 * Runs a screen that raises a hero's enchant level by using unequipped badges as material. The
 * screen lists the account's badges that no hero has equipped, sorted and optionally filtered by
 * IsSmelt. The user moves up to six of them into material slots, and each selection recomputes the
 * gold cost and enchant points from resource tables, then refreshes the stat preview, the progress
 * gauge and the badge count. After confirmation, coroutines animate the slots and then send a web
 * request with the hero UID and the badge UIDs; the reply refreshes the hero and clears the
 * selection. Start must run before Init, and SetTargetHeroInfo must supply TargetHero before any
 * selection, because the selection and cost paths dereference it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 불멸기사단 배찌강화 컨트롤
/// </summary>

public class ImmortalEnchantMng : MainUIParent
{
    #region UI
    //강화캐릭터버튼
    private GameObject TargetButton = null;

    #region 강화 플레이어대상 Parents
    /// <summary>
    /// Both parents are looked up by hierarchy path in Start.
    /// </summary>
    private GameObject PNCenter = null;
    private GameObject RootItemEnchant = null;
    #endregion

    //강화플레이어대상
    private HeroInfo TargetHero;

    /// <summary>
    /// Parent of the draggable badge list; Start resolves ItemDragPanel and ItemGrid beneath it.
    /// </summary>
    private GameObject RootItemList = null;
    private GameObject MaterialListGroup = null;

    private GameObject LBNextEnchantValue = null;
    private GameObject LBEnchantValue = null;

    #region 강화스텟
    /// <summary>
    /// Title labels for the current level and the previewed level; UpdateStatInfo writes both.
    /// </summary>
    private UILabel LBImmortalEnchantCurrent = null;
    private UILabel LBImmortalEnchantNext = null;

    /// <summary>
    /// Group holding the current attack, defence and HP labels. NextEnchantValue uses the same
    /// child names, so the lookups in Start differ only by parent.
    /// </summary>
    private GameObject EnchantValue = null;
    private UILabel LBAttack = null;
    private UILabel LBDefence = null;
    private UILabel LBHP = null;

    /// <summary>
    /// Group holding the preview labels, which show either the same level's stats or the next
    /// level's, or MAX.
    /// </summary>
    private GameObject NextEnchantValue = null;
    private UILabel LBAttackNext = null;
    private UILabel LBDefenceNext = null;
    private UILabel LBHPNext = null;
    #endregion

    #region 강화Panel
    /// <summary>
    /// Enchant body panel; most slot, label and gauge lookups in Start search beneath it.
    /// </summary>
    private UIPanel PNEnchantBody = null;
    /// <summary>
    /// The slider value is always clamped to 0..1, while the label under it shows the percentage of
    /// the current or the next level.
    /// </summary>
    private UISlider SlProgressPoint = null;
    private UISprite SpProgressPoint = null;
    private UILabel LbProgressPoint = null;
    #endregion

    //강화이펙트
    private bool bIsEffecting = false;
    /// <summary>
    /// Point that material slots move toward during the first animation stage; it is also the
    /// parent for effects 7041 and 7042.
    /// </summary>
    private GameObject EffectLoc = null;
    /// <summary>
    /// vStart and vEnd are captured in Start from slot 0 and the target button.
    /// </summary>
    private Vector3 vStart;
    private Vector3 vEnd;
    /// <summary>
    /// Taken from slot 0 and restored to every slot by ResetMaterialBadge, after the animation has
    /// shrunk the slots to zero.
    /// </summary>
    private Vector3 vDefaultScale;
    /// <summary>
    /// Shown for 1.2 seconds in the third animation stage, just before the request is sent.
    /// </summary>
    private GameObject EffectStep03 = null;
    #endregion

    #region 배지
    //임시포인터
    private BadgeInfo ConsumeItem = null;

    /// <summary>
    /// Assigned in Start from the drag panel's child.
    /// </summary>
    public UIGrid ItemGrid = null;
    /// <summary>
    /// Virtualized list: Init and Refresh take a row count, computed as ceil(badges / 4), and call
    /// NotifyCreateItem and NotifyUpdateItem.
    /// </summary>
    public UIDraggablePanelEx ItemDragPanel = null;

    /// <summary>
    /// One entry per row object created by the drag panel; a row's nCreateIndex is its index here.
    /// </summary>
    private List<SItemSet> ItemList = new List<SItemSet>();
    /// <summary>
    /// Badges currently shown in the list, kept in CompareItem order; selected badges are removed
    /// from it and put back when deselected.
    /// </summary>
    private List<Itemable> SortItemInfoList = new List<Itemable>();
    /// <summary>
    /// Badges chosen as material, in selection order. After RemoveMateriaBadge runs, slot i shows
    /// entry i. The list is cleared when the request is sent.
    /// </summary>
    private List<BadgeInfo> SelectItemList = new List<BadgeInfo>();
    //배지강화 필요재료창
    private UIItemData[] MaterialList = new UIItemData[MaxMaterialRegistration];
    /// <summary>
    /// Each slot's original local position, captured in Start and restored after the animation
    /// moves the slots.
    /// </summary>
    private Vector3[] MaterialListTM = new Vector3[MaxMaterialRegistration];

    //이펙트
    private GameObject[] MaterialEffectList = new GameObject[MaxMaterialRegistration];
    #endregion

    #region 하단버튼
    //강화실행
    private UIButton BTEnchant = null;
    #endregion

    #region 결과표시비용
    /// <summary>
    /// Price label. The discount label stays hidden from Start until the discount branch of
    /// UpdateEnchantPrice activates it.
    /// </summary>
    private UILabel LBPrice = null;
    private UILabel LBDiscount = null;
    /// <summary>
    /// Set false in Start and in Init; selects the branch taken in UpdateEnchantPrice.
    /// </summary>
    private bool IsDiscount;
    /// <summary>
    /// Divisor applied to the price in the discount branch of UpdateEnchantPrice.
    /// </summary>
    private float discountRate = 0;
    /// <summary>
    /// Sum of NeedGold over the selected badges, written by CacultateMaterialsPrice and compared
    /// with account gold in IsEnableEnchant.
    /// </summary>
    private int resultEnchantPrice = 0;
    /// <summary>
    /// Sum of enchant points the selected badges would add, written by CacultateMaterialsPrice and
    /// read by the stat preview and the gauge.
    /// </summary>
    private int CurrentMaterialEnchantPoint = 0;
    #endregion

    /// <summary>
    /// Reused buffer; each use resets its Length to 0 before and after.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Set at the end of Start together with bIsStarted.
    /// </summary>
    private bool bInitUI = false;
    /// <summary>
    /// Unity calls OnEnable before Start on first activation, while every UI reference is still
    /// null. This flag lets OnEnable skip Init until Start has run.
    /// </summary>
    private bool bIsStarted = false;

    /// <summary>
    /// Sizes the slot, position and effect arrays and caps the selection; Start fills exactly six
    /// named slots, so the two must agree.
    /// </summary>
    private const int MaxMaterialRegistration = 6;

    #region 배지리스트필터
    /// <summary>
    /// Group with the badge count label and the three filter buttons.
    /// </summary>
    private GameObject GmBadgeGroup;
    private UILabel LbBadgeCount;

    /// <summary>
    /// Values 0..2 match the ints passed to UpdateBadgeCheckPanel. Filtering tests IsSmelt on each
    /// badge.
    /// </summary>
    private enum EBadgeFilterType
    {
        ShowAll = 0,
        ShowSmeltOn = 1,
        ShowSmeltOff = 2,
    }

    /// <summary>
    /// Static, so it is shared by every instance; Init resets it to ShowAll through
    /// OnClickBadgeShowAll.
    /// </summary>
    private static EBadgeFilterType eBadgeFilterType = EBadgeFilterType.ShowAll;

    /// <summary>
    /// Buttons whose normalSprite is switched between "check" and "checkpanel" to mark the active
    /// filter.
    /// </summary>
    private UIButton btSpAllBadge;
    private UIButton btSpBadgeSmeltOn;
    private UIButton btSpBadgeSmeltOff;
    #endregion

    /// <summary>
    /// One list row: its grid and its UIItemData children by child index. A child without
    /// UIItemData leaves a null entry.
    /// </summary>
    private struct SItemSet
    {
        public UIGrid grid;
        public UIItemData[] Items;
    }

    /// <summary>
    /// Order shared by Sort in RefreshBadgeList and BinarySearch in InsertItemInSortedList, so
    /// insertion keeps the list sorted. Higher grade comes first, then higher enchant, then item
    /// name. For example, a grade 5 item against a grade 3 item returns -1 and is placed first.
    /// </summary>
    private class CompareItem : IComparer<Itemable>
    {
        public int Compare(Itemable e1, Itemable e2)
        {
            // Equal UIDs compare equal before any other key, so BinarySearch finds the same badge
            // as a match.
            if (e1.GetUID() == e2.GetUID())
            {
                return 0;
            }

            // Descending grade: the greater grade returns -1.
            if (e1.GetGrade() > e2.GetGrade())
            {
                return -1;
            }
            else if (e1.GetGrade() < e2.GetGrade())
            {
                return 1;
            }

            // For equal grades, descending enchant breaks the tie.
            if (e1.GetEnchant() > e2.GetEnchant())
            {
                return -1;
            }
            else if (e1.GetEnchant() < e2.GetEnchant())
            {
                return 1;
            }

            // Final tie-break: item names from the resource table, compared with culture-aware
            // String.Compare.
            ItemRes item1 = ResouceManager.instance.GetResItem(e1.GetResID());
            ItemRes item2 = ResouceManager.instance.GetResItem(e2.GetResID());

            return String.Compare(item1.ItemName, item2.ItemName);
        }
    }

    //*******************************************************************
    //!초기화
    //*******************************************************************
    void Start()
    {
        // Every reference is found by a fixed hierarchy path, so renaming or moving a child in the
        // prefab changes what this lookup finds.
        PNCenter = this.gameObject.transform.FindChild("AnchorCenter/PN_Center").gameObject as GameObject;
        RootItemEnchant = this.gameObject.transform.FindChild("AnchorCenter/PN_Center/RootItemEnchant").gameObject as GameObject;

        //타겟
        TargetButton = this.gameObject.transform.FindChild("AnchorCenter/PN_Center/RootItemEnchant/PN_EnchantBody/EnchantHero").gameObject as GameObject;
        //Enchant강화
        PNEnchantBody = this.gameObject.transform.FindChild("AnchorCenter/PN_Center/RootItemEnchant/PN_EnchantBody").GetComponent<UIPanel>();

        // The title labels are looked up relative to the enchant body panel rather than the root.
        LBImmortalEnchantCurrent = PNEnchantBody.transform.FindChild("LB_EnchantTitle").GetComponent<UILabel>();
        LBImmortalEnchantNext = PNEnchantBody.transform.FindChild("LB_NextEnchantTitle").GetComponent<UILabel>();

        EnchantValue = PNEnchantBody.transform.FindChild("LB_EnchantValue").gameObject;
        NextEnchantValue = PNEnchantBody.transform.FindChild("LB_NextEnchantValue").gameObject;
        LBAttack = EnchantValue.transform.FindChild("LB_Attack").GetComponent<UILabel>();
        LBDefence = EnchantValue.transform.FindChild("LB_Defence").GetComponent<UILabel>();
        LBHP = EnchantValue.transform.FindChild("LB_HP").GetComponent<UILabel>();

        LBAttackNext = NextEnchantValue.transform.FindChild("LB_Attack").GetComponent<UILabel>();
        LBDefenceNext = NextEnchantValue.transform.FindChild("LB_Defence").GetComponent<UILabel>();
        LBHPNext = NextEnchantValue.transform.FindChild("LB_HP").GetComponent<UILabel>();


        // The foreground sprite and the percentage label are children of the slider.
        SlProgressPoint = PNEnchantBody.transform.FindChild("PG_StatusValue").GetComponent<UISlider>();
        SpProgressPoint = SlProgressPoint.transform.FindChild("Foreground").GetComponent<UISprite>();
        LbProgressPoint = SlProgressPoint.transform.FindChild("LB_GauageValue").GetComponent<UILabel>();

        RootItemList = this.gameObject.transform.FindChild("AnchorCenter/PN_Center/RootItemList").gameObject;
        ItemDragPanel = RootItemList.transform.FindChild("PN_EnchantDragItemList").GetComponent<UIDraggablePanelEx>();
        ItemGrid = ItemDragPanel.transform.FindChild("ItemListGrid").GetComponent<UIGrid>();
        MaterialListGroup = PNEnchantBody.transform.FindChild("MaterialListGroup").gameObject;
		
        // Slot index follows the child name order; InsertMateriaBadge and RemoveMateriaBadge
        // depend on this index.
        MaterialList[0] = PNEnchantBody.transform.FindChild("MaterialListGroup/MaterialTarget01").GetComponent<UIItemData>();
        MaterialList[1] = PNEnchantBody.transform.FindChild("MaterialListGroup/MaterialTarget02").GetComponent<UIItemData>();
        MaterialList[2] = PNEnchantBody.transform.FindChild("MaterialListGroup/MaterialTarget03").GetComponent<UIItemData>();
        MaterialList[3] = PNEnchantBody.transform.FindChild("MaterialListGroup/MaterialTarget04").GetComponent<UIItemData>();
        MaterialList[4] = PNEnchantBody.transform.FindChild("MaterialListGroup/MaterialTarget05").GetComponent<UIItemData>();
        MaterialList[5] = PNEnchantBody.transform.FindChild("MaterialListGroup/MaterialTarget06").GetComponent<UIItemData>();

        // Caches each slot's home position and its effect child, and hides every effect so no slot
        // starts highlighted.
        for (int i = 0; i < MaterialList.Length; ++i)
        {
            MaterialListTM[i] = MaterialList[i].gameObject.transform.localPosition;
            MaterialEffectList[i] = MaterialList[i].gameObject.transform.FindChild("7033_Gon_UI_FX003").gameObject;

            if (null != MaterialEffectList[i])
            {
                MaterialEffectList[i].SetActive(false);
            }
        }


        // The start and end points are captured once from slot 0 and the target button.
        vStart = MaterialList[0].transform.localPosition;
        vEnd = TargetButton.transform.localPosition;
        EffectLoc = MaterialListGroup.transform.FindChild("EffectLoc").gameObject;
        vDefaultScale = MaterialList[0].transform.localScale;

        //강화 및 나가기
        BTEnchant = this.gameObject.transform.FindChild("AnchorCenter/PN_Center/BT_Enchant").GetComponent<UIButton>();

        //비용
        LBPrice = this.gameObject.transform.FindChild("AnchorCenter/PN_Center/BT_Enchant/LB_EnchantCost").GetComponent<UILabel>();
        LBDiscount = this.gameObject.transform.FindChild("AnchorCenter/PN_Center/BT_Enchant/LB_DiscountCost").GetComponent<UILabel>();
        // Hidden until the discount branch of UpdateEnchantPrice shows it.
        LBDiscount.gameObject.SetActive(false);

        //강화 이펙트
        EffectStep03 = this.gameObject.transform.FindChild("AnchorCenter/PN_Center/RootItemEnchant/EffectGroup/EffectStep03").gameObject;
        EffectStep03.gameObject.SetActive(false);

        //배지 갯수 및 필터
        GmBadgeGroup = this.transform.FindChild("AnchorCenter/PN_Center/BadgeGroup").gameObject;
        LbBadgeCount = GmBadgeGroup.transform.FindChild("LB_Badgecount").GetComponent<UILabel>();
        btSpAllBadge = GmBadgeGroup.transform.FindChild("BT_AllBadge").GetComponent<UIButton>();
        btSpBadgeSmeltOn = GmBadgeGroup.transform.FindChild("BT_BadgeSmeltOn").GetComponent<UIButton>();
        btSpBadgeSmeltOff = GmBadgeGroup.transform.FindChild("BT_BadgeSmeltOff").GetComponent<UIButton>();


        // The flags are set last, so a later OnEnable runs Init against fully resolved references.
        bInitUI = true;
        bIsStarted = true;
        IsDiscount = false;
        resultEnchantPrice = 0;
        CurrentMaterialEnchantPoint = 0;
    }

    /// <summary>
    /// On first activation this runs before Start and does nothing; every later activation resets
    /// the screen through Init.
    /// </summary>
    public void OnEnable()
    {
        if (bIsStarted)
        {
            Init();
        }
    }

    /// <summary>
    /// Clears both lists and empties the slots before deactivating, so the next activation starts
    /// from Init.
    /// </summary>
    public override void OnCloseUI()
    {
        SortItemInfoList.Clear();
        SelectItemList.Clear();
        ResetMaterialBadge();
        resultEnchantPrice = 0;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets only the selection data; slots and the badge list are not touched. AckImmortalEnchant
    /// calls it before UpdateInfo.
    /// </summary>
    public void ClearEnchantInfo()
    {
        SelectItemList.Clear();
        resultEnchantPrice = 0;
        CurrentMaterialEnchantPoint = 0;
    }


    /// <summary>
    /// Each step returns early when TargetHero is null. UpdateStatInfo and UpdateEnchantGauge read
    /// CurrentMaterialEnchantPoint as stored and do not recompute it.
    /// </summary>
    public void UpdateInfo()
    {
        UpdateStatInfo();
        UpdateEnchantPrice();
        UpdateEnchantGauge();
    }


    //*******************************************************************
    //!초기화
    //*******************************************************************
    public void Init()
    {
        // Empties the selection and slots first, so the gauge and preview below are computed with
        // zero material points.
        SortItemInfoList.Clear();
        SelectItemList.Clear();
        
        ResetMaterialBadge();
        resultEnchantPrice = 0;
        CurrentMaterialEnchantPoint = 0;

        UpdateEnchantGauge();
        UpdateStatInfo();

        IsDiscount = false;
        bIsEffecting = false;

        // The slots are empty here, so IsMaterialRegistration excludes no badge during this
        // rebuild.
        RefreshBadgeList();

        for (int i = 0; i < MaterialList.Length; ++i)
        {
            if (null != MaterialEffectList[i])
            {
                MaterialEffectList[i].SetActive(false);
            }
        }

        // Resets the static filter to ShowAll, updates the button sprites and rebuilds the list
        // again, so a filter chosen earlier is not kept across Init.
        OnClickBadgeShowAll();
    }

    /// <summary>
    /// The drag panel passes a pooled row and the data row index it must show. The row's cells map
    /// to consecutive entries of SortItemInfoList: with four cells, data row 2 and cell 1 read
    /// entry 2*4+1 = 9.
    /// </summary>
    private void NotifyUpdateItem(UIListItem item, int index)
    {
        // The cell count per row comes from the prefab's children, not from the 4 used in the
        // row-count formula.
        int nLoopCount = ItemList[item.nCreateIndex].Items.Length;

        for (int i = 0; i < nLoopCount; ++i)
        {
            UIItemData itemData = ItemList[item.nCreateIndex].Items[i];
            // Cells past the end of the list are hidden, for example on the last, partly filled
            // row.
            if (SortItemInfoList.Count <= (index * nLoopCount + i))
            {
                if (itemData.gameObject.activeSelf == true)
                {
                    itemData.gameObject.SetActive(false);
                }
                continue;
            }

            if (itemData.gameObject.activeSelf == false)
            {
                itemData.gameObject.SetActive(true);
            }

            int idx = (index * nLoopCount) + i;
            // Only entries with grade below 10 are written into the cell; the cell stays active
            // either way.
            if (SortItemInfoList[idx].GetGrade() < 10)
            {
                itemData.SetData(SortItemInfoList[(index * nLoopCount + i)]);
            }
        }

        // Asks the grid to lay out again after cells were shown or hidden.
        item.Target.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Called once for each pooled row object. nCreateIndex records where this row's SItemSet lands
    /// in ItemList, which NotifyUpdateItem later indexes.
    /// </summary>
    private void NotifyCreateItem(UIListItem item)
    {
        item.nCreateIndex = ItemList.Count;
        SItemSet set = new SItemSet();
        set.grid = item.Target.GetComponent<UIGrid>();

        Transform target = item.Target.transform;
        set.Items = new UIItemData[target.childCount];
        for (int i = 0; i < target.childCount; ++i)
        {
            UIItemData data = target.GetChild(i).GetComponent<UIItemData>();
            if (null == data)
            {
                continue;
            }

            // Each cell is initialised with this object and type as its owner.
            data.init(this.gameObject, this.GetType());
            set.Items[i] = data;
        }
        ItemList.Add(set);
    }

    /// <summary>
    /// Maps a hero class to the one badge slot type that counts as matching. Defense matches
    /// GuardianBadge, both melee classes match ChampionBadge, the three ranged classes match
    /// MagicalpowersBadge, and both support classes match CureBadge. Any other class matches
    /// nothing.
    /// </summary>
    protected bool IsSameClassType(ResCreature.eClassType eType, Itemable.EEquipSlot badgeType)
    {
        int resBadgeType = -1;
        bool bIsSameClassType = false;

        switch (eType)
        {
            case ResCreature.eClassType.Defense:
                {
                    bIsSameClassType = badgeType == Itemable.EEquipSlot.GuardianBadge ? true : false;
                }
                break;
            case ResCreature.eClassType.Melee_Raid:
            case ResCreature.eClassType.Melee_Deal:
                {
                    bIsSameClassType = badgeType == Itemable.EEquipSlot.ChampionBadge ? true : false;
                }
                break;
            case ResCreature.eClassType.Ranged_Magic:
            case ResCreature.eClassType.Ranged_Piercing:
            case ResCreature.eClassType.Ranged_Explosion:
                {
                    bIsSameClassType = badgeType == Itemable.EEquipSlot.MagicalpowersBadge ? true : false;
                }
                break;
            case ResCreature.eClassType.Support_Mix:
            case ResCreature.eClassType.Support_Heal:
                {
                    bIsSameClassType = badgeType == Itemable.EEquipSlot.CureBadge ? true : false;
                }
                break;
            default:
                break;
        }

        return bIsSameClassType;
    }

    //불멸 최대 EnchantPoint
    private bool IsEnchantMaxPoint()
    {
        // A missing hero resource returns true, which blocks adding material.
        var res = ResouceManager.instance.GetRes(TargetHero.ResID);

        if (res == null)
        {
            return true;
        }

        // Sums the points of the already selected badges. A badge uses BadgeEnchantPoint1 when it
        // matches the hero's class, otherwise BadgeEnchantPoint2.
        int resultEnchantPoint = 0;

        for (int i = 0; i < SelectItemList.Count; ++i)
        {
            BadgeInfo itemData = SelectItemList[i];
            if (itemData != null)
            {
                // 기존 배지 타입 찾기
                int resBadgeType = ResouceManager.instance.GetBadgeClassType(itemData.GetResID());
                // The table row is chosen by the hero's current enchant, the badge grade and the
                // badge class type derived from its resource ID.
                ResBadgeEnchantInfo badgeEnchantInfo = ResouceManager.instance.GetBadgeEnchantInfo((int)TargetHero.Enchant, itemData.GetGrade(), resBadgeType);

                Itemable.EEquipSlot badgeType = itemData.GetEquipSlot();
                if (IsSameClassType(res.Class, badgeType))
                {
                    resultEnchantPoint += badgeEnchantInfo.BadgeEnchantPoint1;
                }
                else
                {
                    resultEnchantPoint += badgeEnchantInfo.BadgeEnchantPoint2;
                }
            }
        }


        // The test uses a strict greater-than and runs before the clicked badge is added. With
        // hero points 40, selected 60 and a maximum of 100, the total of 100 passes, so one more
        // badge may still be added.
        int heroTotalEnchantPoint = TargetHero.EnchantPoint + resultEnchantPoint;
        int enchantPointLevel = ResouceManager.instance.GetBadgeEnchantMaxPoint((int)(TargetHero.Enchant));

        if (heroTotalEnchantPoint > enchantPointLevel)
        {
            string msg = Localization.Get("FullSelectedMaterial");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Recomputes cost and points from scratch over SelectItemList with the same point rule as
    /// IsEnchantMaxPoint. Two badges with NeedGold 100 and 250 give resultEnchantPrice 350. When
    /// the hero resource is missing, both fields keep their old values.
    /// </summary>
    private void CacultateMaterialsPrice()
    {
        var res = ResouceManager.instance.GetRes(TargetHero.ResID);

        if (res == null)
        {
            return;
        }

        int resultEnchantPoint = 0;
        int enchantPrice = 0;

        for (int i = 0; i < SelectItemList.Count; ++i)
        {
            BadgeInfo itemData = SelectItemList[i];
            if (itemData != null)
            {
                // 기존 배지 타입 찾기
                int resBadgeType = ResouceManager.instance.GetBadgeClassType(itemData.GetResID());
                ResBadgeEnchantInfo badgeEnchantInfo = ResouceManager.instance.GetBadgeEnchantInfo((int)TargetHero.Enchant, itemData.GetGrade(), resBadgeType);

                enchantPrice += badgeEnchantInfo.NeedGold;

                Itemable.EEquipSlot badgeType = itemData.GetEquipSlot();
                if (IsSameClassType(res.Class, badgeType))
                {
                    resultEnchantPoint += badgeEnchantInfo.BadgeEnchantPoint1;
                }
                else
                {
                    resultEnchantPoint += badgeEnchantInfo.BadgeEnchantPoint2;
                }
            }
        }

        CurrentMaterialEnchantPoint = resultEnchantPoint;
        resultEnchantPrice = enchantPrice;
    }

    //최대 강화 포인트 계산
    private void UpdateStatInfo()
    {
        // Fills the current stat labels, then the preview labels. The preview is for the current
        // level, or for the next level once the material points reach that level's maximum.
        if (TargetHero == null)
        {
            return;
        }

        var res = ResouceManager.instance.GetRes(TargetHero.ResID);
        if (res == null)
        {
            return;
        }

        LBImmortalEnchantCurrent.text = (string.Format(Localization.Get("ImmortalEnchantCurrent") + " +{0}", (int)TargetHero.Enchant));

        float nResultValue = 0;
        // Every stat passes the resource grade minus one, and each displayed value is rounded up
        // with CeilToInt.
        nResultValue = Utility.Math.GetCalcStat(res.Grade - 1, res.Atk, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseAtk, TargetHero.Is2ndTranscend);
        LBAttack.text = ":" + Mathf.CeilToInt(nResultValue).ToString();

        nResultValue = Utility.Math.GetCalcStat(res.Grade - 1, res.Def, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseDef, TargetHero.Is2ndTranscend);
        LBDefence.text = ":" + Mathf.CeilToInt(nResultValue).ToString();

        nResultValue = Utility.Math.GetCalcStat(res.Grade - 1, res.HP, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseHp, TargetHero.Is2ndTranscend);
        LBHP.text = ":" + Mathf.CeilToInt(nResultValue).ToString();

        #region 결과 강화수치 미리 보기
        // Example: hero points 70 plus material 30 against a maximum of 100 gives 100 >= 100, so
        // the preview shows Enchant + 1. Only one level is previewed, even if the total also
        // exceeds the next maximum.
        int heroTotalEnchantPoint = TargetHero.EnchantPoint + CurrentMaterialEnchantPoint;
        int enchantPointLevel = ResouceManager.instance.GetBadgeEnchantMaxPoint((int)(TargetHero.Enchant));

        bool bIsEnchantGradeUp = heroTotalEnchantPoint >= enchantPointLevel ? true : false;

        // A maximum of zero or less from the table puts MAX in the preview title and in all three
        // preview stat labels.
        if (enchantPointLevel > 0)
        {
            if (bIsEnchantGradeUp == false)
            {
                LBImmortalEnchantNext.text = (string.Format(Localization.Get("ImmortalEnchantResult") + " +{0}", (int)TargetHero.Enchant));

                nResultValue = Utility.Math.GetCalcStat(res.Grade - 1, res.Atk, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseAtk, TargetHero.Is2ndTranscend);
                LBAttackNext.text = Mathf.CeilToInt(nResultValue).ToString();

                nResultValue = Utility.Math.GetCalcStat(res.Grade - 1, res.Def, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseDef, TargetHero.Is2ndTranscend);
                LBDefenceNext.text = Mathf.CeilToInt(nResultValue).ToString();

                nResultValue = Utility.Math.GetCalcStat(res.Grade - 1, res.HP, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseHp, TargetHero.Is2ndTranscend);
                LBHPNext.text = Mathf.CeilToInt(nResultValue).ToString();
           }
           else
           {
                LBImmortalEnchantNext.text = (string.Format(Localization.Get("ImmortalEnchantResult") + " +{0}", (int)TargetHero.Enchant + 1));

                nResultValue = Utility.Math.GetCalcStat(res.Grade - 1, res.Atk, TargetHero.Level, TargetHero.Enchant + 1, TargetHero.MedicineUseAtk, TargetHero.Is2ndTranscend);
                LBAttackNext.text = Mathf.CeilToInt(nResultValue).ToString();

                nResultValue = Utility.Math.GetCalcStat(res.Grade - 1, res.Def, TargetHero.Level, TargetHero.Enchant + 1, TargetHero.MedicineUseDef, TargetHero.Is2ndTranscend);
                LBDefenceNext.text = Mathf.CeilToInt(nResultValue).ToString();

                nResultValue = Utility.Math.GetCalcStat(res.Grade - 1, res.HP, TargetHero.Level, TargetHero.Enchant + 1, TargetHero.MedicineUseHp, TargetHero.Is2ndTranscend);
                LBHPNext.text = Mathf.CeilToInt(nResultValue).ToString();
           }
        }
        else
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.Append("MAX");

            LBImmortalEnchantNext.text = Utility.Game.stringBuilder.ToString();
            LBAttackNext.text = Utility.Game.stringBuilder.ToString();
            LBDefenceNext.text = Utility.Game.stringBuilder.ToString();
            LBHPNext.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
        }
        #endregion
    }


    //강화 비용
    public void UpdateEnchantPrice()
    {
        // In the plain branch the stored price is shown with thousand separators, so 12345 shows
        // as "12,345" under a culture that uses commas. The discount branch stores the divided
        // price back into resultEnchantPrice, and that value is what IsEnableEnchant checks.
        if (TargetHero == null)
        {
            return;
        }

        int retPrice = resultEnchantPrice;
        sb.Length = 0;

        if (IsDiscount == false)
        {
            resultEnchantPrice = retPrice;

            sb.AppendFormat("{0:N0}", resultEnchantPrice);
            LBPrice.text = sb.ToString();
            sb.Length = 0;
        }
        else
        {
            LBDiscount.gameObject.SetActive(true);
            resultEnchantPrice = (int)(retPrice / discountRate);
            
            sb.AppendFormat("{0:N0}", resultEnchantPrice);
            LBDiscount.text = sb.ToString();
            sb.Length = 0;
        }
    }

    //강화 Point 프로그레스 바
    private void UpdateEnchantGauge()
    {
        // The gauge shows progress toward the current level's maximum. Once the points reach it,
        // the gauge shows the overflow against the next level's maximum instead.
        if (TargetHero == null)
        {
            return;
        }

        var res = ResouceManager.instance.GetRes(TargetHero.ResID);
        if (res == null)
        {
            return;
        }

        int heroTotalEnchantPoint = (int)TargetHero.EnchantPoint + CurrentMaterialEnchantPoint;
        int enchantPointLevel = ResouceManager.instance.GetBadgeEnchantMaxPoint((int)(TargetHero.Enchant));

        // The ratio is clamped to 0..2 before the level-up test. Points 120 against a maximum of
        // 100 give 1.2.
        float fratio = Mathf.Clamp((((float)(heroTotalEnchantPoint) / (float)enchantPointLevel)), 0f, 2f);

        bool bIsEnchantGradeUp = false;
        if (fratio >= (1.0f)) //다음 강화 증가 단계에 속하는가
        {
            bIsEnchantGradeUp = true;

            // Continuing the example, the residue of 20 against a next maximum of 80 gives 0.25,
            // shown as "25.00%".
            int residueEnchantPoint = heroTotalEnchantPoint - enchantPointLevel;
            int nextEnchantPointLevel = ResouceManager.instance.GetBadgeEnchantMaxPoint((int)TargetHero.Enchant + 1);
            fratio = Mathf.Clamp((((float)residueEnchantPoint / (float)nextEnchantPointLevel)), 0f, 1f);
        }


        SlProgressPoint.value = Mathf.Clamp(fratio, 0.0f, 1.0f);

        //Max 강화단계이면 MAX로 표시
        if (!IsMaxEnchantGrade(bIsEnchantGradeUp))
        {
            sb.Length = 0;
            sb.AppendFormat("{0:F2}", (fratio * 100f));
            LbProgressPoint.text = sb.ToString() + "%";
            sb.Length = 0;
        }
        else
        {
            //100%로 표시
            SlProgressPoint.value = 1f;
            LbProgressPoint.text = "MAX";
        }
    }


    //*******************************************************************
    //!data정리
    //*******************************************************************
    public void SetTargetHeroInfo(HeroInfo hInfo)
    {
        // Material selection and pricing all read TargetHero, so this must run before badges are
        // selected. UpdateInfo reuses the stored material points without recomputing them.
        TargetHero = hInfo;

        if (TargetButton != null)
        {
            TargetButton.GetComponent<FormationButton>().SetHeroInfo(hInfo);
        }

        UpdateInfo();
    }

    /// <summary>
    /// A click on a material slot removes that badge from the selection; a click in the list adds
    /// it. Both paths then recompute and redraw everything. While the enchant animation runs, all
    /// clicks are ignored.
    /// </summary>
    public void OnSelectItem(UIItemData UiItem)
    {
        if (bIsEffecting)
        {
            return;
        }

        Itemable item = UiItem.userItem;
        if (item == null)
        {
            return;
        }

        BadgeInfo itemData = item as BadgeInfo;
        if (null == itemData)
        {
            return;
        }

        if (UiItem.UsedTable == UIItemData.EUsedTable.EUT_MaterialRegistration)
        {
            // The badge leaves SelectItemList first because RemoveMateriaBadge redraws the slots
            // from that list. It goes back into the list only if it passes the current filter.
            SelectItemList.Remove(itemData);
            InsertItemInSortedList(item);
            RemoveMateriaBadge(item);
        }
        else
        {
            // Checks run in order: already-selected points over the maximum, the current level
            // being max or level-gated, then the slot cap. Each failing check leaves the selection
            // unchanged.
            if (IsEnchantMaxPoint())
            {
                return;
            }

            if (IsMaxEnchantGrade())
            {
                return;
            }

            if (SelectItemList.Count >= MaxMaterialRegistration)
            {
                string msg = Localization.Get("FullSelectedMaterial");
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg);
                return;
            }

            // The badge is added before InsertMateriaBadge, which uses the new count to pick the
            // slot; for example, the third badge lands in slot 2.
            SelectItemList.Add(itemData);
            RemoveItemInSortedList(item);
            InsertMateriaBadge(item);
        }

        // CacultateMaterialsPrice must run first, because the next three calls read the fields it
        // writes.
        CacultateMaterialsPrice();
        UpdateStatInfo();
        UpdateEnchantPrice();
        UpdateEnchantGauge();
        UpdateBadgeCount();
    }

    /// <summary>
    /// The row count is the list size divided by 4 and rounded up, so 9 badges make 3 rows.
    /// </summary>
    private void RemoveItemInSortedList(Itemable eInfo)
    {
        SortItemInfoList.Remove(eInfo);
        ItemDragPanel.Refresh(Mathf.CeilToInt(SortItemInfoList.Count / 4f));
    }

    private void InsertItemInSortedList(Itemable eInfo)
    {
        // Applies the same filter as RefreshBadgeList, so a deselected badge that fails the active
        // filter is not shown.
        if(eBadgeFilterType == EBadgeFilterType.ShowSmeltOn)
        {
            if(eInfo.IsSmelt() == false) return;
        }
        else if(eBadgeFilterType == EBadgeFilterType.ShowSmeltOff)
        {
            if(eInfo.IsSmelt()) return;
        }

        CompareItem compare = new CompareItem();
        // BinarySearch with CompareItem returns the bitwise complement of the insertion point when
        // no match exists. A result of -3 becomes 2, and the badge is inserted at index 2.
        int pos = SortItemInfoList.BinarySearch(eInfo, compare);
        if (pos < 0)
        {
            pos = ~pos;
        }
        SortItemInfoList.Insert(pos, eInfo);

        ItemDragPanel.Refresh(Mathf.CeilToInt(SortItemInfoList.Count / 4f));
    }

    //강화 재료 Badge Item 등록
    public bool InsertMateriaBadge(Itemable eInfo)
    {
        // The caller has already added the badge, so the count is at least 1 and the slot index is
        // count minus 1, within 0..5.
        int resultTotalSelectMaterial = Mathf.Clamp(SelectItemList.Count, 0, MaxMaterialRegistration);

        UIItemData itemList = MaterialList[resultTotalSelectMaterial - 1];

        if (null != itemList)
        {
            // The slot receives the badge before the resource check, so it is already filled even
            // when the method returns false.
            itemList.SetData(eInfo);

            var res = ResouceManager.instance.GetRes(TargetHero.ResID);
            if (res == null)
            {
                return false;
            }

            // 기존 배지 타입 찾기
            int resBadgeType = ResouceManager.instance.GetBadgeClassType(itemList.userItem.GetResID());
            ResBadgeEnchantInfo badgeEnchantInfo = ResouceManager.instance.GetBadgeEnchantInfo((int)TargetHero.Enchant, itemList.Grade, resBadgeType);

            Itemable.EEquipSlot badgeType = itemList.EquipSlot;
            // Only a badge matching the hero's class turns on the slot's effect.
            if (IsSameClassType(res.Class, badgeType))
            {
                if (null != MaterialEffectList[resultTotalSelectMaterial - 1])
                {
                    MaterialEffectList[resultTotalSelectMaterial - 1].gameObject.SetActive(true);
                }
            }
        }

        return true;
    }

    //강화 재료 Badge Item 강화 과정에서 제외
    public bool RemoveMateriaBadge(Itemable eInfo)
    {
        // Rebuilds all six slots from SelectItemList, which closes gaps. Removing slot 1 of three
        // moves the badge from slot 2 into slot 1, and slots at or past the count are emptied.
        int resultTotalSelectMaterial = Mathf.Clamp(SelectItemList.Count, 0, MaxMaterialRegistration);

        var res = ResouceManager.instance.GetRes(TargetHero.ResID);
        if (res == null)
        {
            return false;
        }
        for (int i = 0; i < MaterialList.Length; i++)
        {
            UIItemData itemList = MaterialList[i];

            if (resultTotalSelectMaterial <= i)
            {
                itemList.SetEmpty();
            }
            else
            {
                itemList.SetData(SelectItemList[i]);
            }
        }

        // A second pass sets each slot's effect to match its new badge: on for a class match, off
        // for a mismatch or an empty slot.
        for (int i = 0; i < MaterialList.Length; i++)
        {
            UIItemData itemList = MaterialList[i];

            if (itemList.userItem != null)
            {
                // 기존 배지 타입 찾기
                int resBadgeType = ResouceManager.instance.GetBadgeClassType(itemList.userItem.GetResID());
                ResBadgeEnchantInfo badgeEnchantInfo = ResouceManager.instance.GetBadgeEnchantInfo((int)TargetHero.Enchant, itemList.Grade, resBadgeType);

                Itemable.EEquipSlot badgeType = itemList.EquipSlot;
                if (IsSameClassType(res.Class, badgeType))
                {
                    if (null != MaterialEffectList[i] && false == MaterialEffectList[i].gameObject.activeSelf)
                    {
                        MaterialEffectList[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    if(null != MaterialEffectList[i] && MaterialEffectList[i].gameObject.activeSelf)
                    {
                        MaterialEffectList[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (null != MaterialEffectList[i] && MaterialEffectList[i].gameObject.activeSelf)
                {
                    MaterialEffectList[i].gameObject.SetActive(false);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Empties each slot, marks it as a material slot so that clicking it takes the removal path in
    /// OnSelectItem, and restores the scale, rotation and position the animation changed.
    /// </summary>
    public void ResetMaterialBadge()
    {
        for (int i = 0; i < MaterialList.Length; ++i)
        {
            UIItemData itemList = MaterialList[i];

            if (itemList != null)
            {
                itemList.init(this.gameObject, this.GetType());
                itemList.SetEmpty();
                itemList.SetUsedTabel(UIItemData.EUsedTable.EUT_MaterialRegistration);

                itemList.transform.localScale = vDefaultScale;
                itemList.transform.localRotation = Quaternion.identity;
                itemList.transform.localPosition = MaterialListTM[i];
            }
        }
    }

    //강화버튼이벤트
    public bool IsEnableEnchant()
    {
        // Account gold is stored as a string and parsed here. The checks run in order: gold,
        // enchant 8 or above, then the level gates (enchant 5 needs level 10, 6 needs 20, 7 needs
        // 30). The first failure shows its message and returns false.
        if (resultEnchantPrice > int.Parse(Singleton<AccountInfo>.instance.Account.Gold))
        {
            string msg = Localization.Get("NotEnoughGold");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg);

            return false;
        }

        if (TargetHero.Enchant >= 8f)
        {
            string msg = Localization.Get("MaxEnchant");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg);

            return false;
        }

        sb.Length = 0;

        if (TargetHero.Enchant == 5f && TargetHero.Level < 10)
        {
            // The message is formatted with the required hero level and the enchant level it
            // unlocks.
            sb.AppendFormat(Localization.Get("ImmortalTranscendTip14"), 10, (6));
            string msg = sb.ToString();
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg);

            sb.Length = 0;
            return false;
        }

        if (TargetHero.Enchant == 6 && TargetHero.Level < 20)
        {
            sb.AppendFormat(Localization.Get("ImmortalTranscendTip14"), 20, (7));
            string msg = sb.ToString();
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg);

            sb.Length = 0;
            return false;
        }

        if (TargetHero.Enchant == 7 && TargetHero.Level < 30)
        {
            sb.AppendFormat(Localization.Get("ImmortalTranscendTip14"), 30, (8));
            string msg = sb.ToString();
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg);

            sb.Length = 0;
            return false;
        }

        return true;
    }


    //최대 강화 단계인지 체크.
    public bool IsMaxEnchantGrade(bool IsEnchantGradeUp = false)
    {
        // With the flag set, the test uses the level after one level-up. A level of 8 or more
        // counts as max, and so does a level whose hero level requirement is not met.
        int resTargetEnchant = (int)TargetHero.Enchant;
        //결과 강화단계를 기준으로 보여준다.
        if (IsEnchantGradeUp == true)
        {
            resTargetEnchant = (int)TargetHero.Enchant + 1;
        }


        if (resTargetEnchant >= 8)
        {
            return true;
        }

        //강화단계가 5 이상일 경우 10레벨 이상이여야함
        if (resTargetEnchant == 5 && TargetHero.Level < 10)
        {
            return true;
        }

        if (resTargetEnchant == 6 && TargetHero.Level < 20)
        {
            return true;
        }

        if (resTargetEnchant == 7 && TargetHero.Level < 30)
        {
            return true;
        }

        return false;
    }


    //*******************************************************************
    //!강화 실행
    //*******************************************************************
    public void OnClick_Enchant()
    {
        // Runs only when no animation is active, at least one badge is selected and
        // IsEnableEnchant passes. The enchant itself waits for the confirmation callback.
        if (bIsEffecting)
        {
            return;
        }

        if (SelectItemList.Count <= 0)
        {
            return;
        }

        if (IsEnableEnchant() == false)
        {
            //강화실패
            return;
        }

        string msg = Localization.Get("ImmortalTranscendTip15");
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, msg, CallBack_EnchantConfirm);
    }

    public void CallBack_EnchantConfirm(bool bResult)
    {
        if (bResult)
        {
            // Locks input for the whole sequence. The stages run concurrently on timers: the slots
            // shrink over 1.5 s, the first effect starts at once, the second starts at 1.2 s, and
            // the third stage runs from 2.0 s to 3.2 s, then sends the request and unlocks.
            bIsEffecting = true;
            UIButton.DisableAll = true;

            StartCoroutine(EffectEnchant_0st());
            EffectEnchant_1st();
            StartCoroutine(EffectEnchant_2nd());
            StartCoroutine(EffectEnchant_3rd());

            for (int i = 0; i < MaterialList.Length; ++i)
            {
                if (null != MaterialEffectList[i])
                {
                    MaterialEffectList[i].SetActive(false);
                }
            }
        }
    }

    //*******************************************************************
    //!프로토콜 전송
    //*******************************************************************
    private void RequestProtocol()
    {
        // Fills all six badge slots of the request: selected UIDs in selection order, and "0" for
        // the rest.
        var protocol = (WebProtocol_ImmortalWarrior_Reinforce)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior_Reinforce));
        if (null != protocol)
        {
            protocol.heroUID = TargetHero.UID;

            int nCnt = (int)SelectItemList.Count;
            for (int i = 0; i < MaxMaterialRegistration; i++)
            {
                if (nCnt > i)
                {
                    BadgeInfo badge = (SelectItemList[i]);

                    if (null != badge)
                    {
                        protocol.badge_seq[i] = badge.GetUID();
                    }
                    continue;
                }

                protocol.badge_seq[i] = "0";
            }

            // The selection is cleared before the request is sent, so the reply handler starts
            // from an empty selection.
            SelectItemList.Clear();

            protocol.Request(AckImmortalEnchant, AckImmortalEnchant);
        }
    }

    /// <summary>
    /// On success the hero is read again from account info by the UID that was sent, so the stats
    /// reflect the server result. On failure the error code is appended to the message, as in
    /// "text(3)". Both paths clear the selection data and redraw.
    /// </summary>
    public void AckImmortalEnchant(int iErroCode)
    {
        if (iErroCode == 0)
        {
            var protocol = (WebProtocol_ImmortalWarrior_Reinforce)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior_Reinforce));
            if (null != protocol)
            {
                TargetHero = Singleton<AccountInfo>.instance.GetHero(protocol.heroUID);
                if (TargetButton != null)
                {
                    TargetButton.GetComponent<FormationButton>().SetHeroInfo(TargetHero);
                }
            }
        }
        else
        {
            Utility.Game.stringBuilder.Length = 0;
            string msg = Localization.Get("EnchantFail");
            Utility.Game.stringBuilder.AppendFormat("{0}({1})", msg, iErroCode);
            msg = Utility.Game.stringBuilder.ToString();

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, msg);
            Utility.Game.stringBuilder.Length = 0;
        }
        ClearEnchantInfo();
        UpdateInfo();
    }

    //*******************************************************************
    //!이펙트 실행
    //*******************************************************************
    IEnumerator EffectEnchant_0st()
    {
        // Every 0.03 s, each filled slot rotates, shrinks from unit scale toward zero and moves
        // toward EffectLoc, with progress taken from Time.time so the wait length does not change
        // the timing.
        float AnimRotateValue = 2f;
        float ScaleTime = 1.5f;
        Vector3 ScaleFrom = new Vector3(1f, 1f, 1f);
        Vector3 ScaleTo = Vector3.zero;

        float StartTime = Time.time;

        while (true)
        {
            float t = Time.time - StartTime;

            // After 1.5 s each filled slot is left at zero scale at its home position; it stays
            // invisible until ResetMaterialBadge restores the default scale.
            if (t > ScaleTime)
            {
                for (int i = 0; i < MaterialList.Length; ++i)
                {
                    Itemable data = MaterialList[i].userItem;

                    if (data != null)
                    {
                        MaterialList[i].transform.localScale = ScaleTo;
                        MaterialList[i].transform.localPosition = MaterialListTM[i];
                    }
                }

                yield break;
            }


            for (int i = 0; i < MaterialList.Length; ++i)
            {
                Itemable data = MaterialList[i].userItem;

                if (data != null)
                {
                    MaterialList[i].transform.RotateAround(transform.forward, AnimRotateValue * (float)(0.1f));
                    MaterialList[i].transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t / ScaleTime);
                    MaterialList[i].transform.localPosition = Vector3.Lerp(MaterialListTM[i], EffectLoc.transform.localPosition, (t / ScaleTime));
                }
            }

            yield return new WaitForSeconds(0.03f);
        }
    }

    void EffectEnchant_1st()
    {
        // Plays effect 7041 under EffectLoc with 2f and a callback, then plays the enchant sound.
        Singleton<UIEffectManager>.instance.PlayParentCallBack(7041, EffectLoc.transform, 2f, EffectResult_1st);
        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchant");
    }

    void EffectResult_1st(bool bResult)
    {
        // The effect is disabled whatever the callback result is.
        Singleton<UIEffectManager>.instance.DisableEffect(7041);

        if (!bResult)
        {
            return;
        }
    }

    IEnumerator EffectEnchant_2nd()
    {
        // Starts effect 7042 after 1.2 s, while the slots are still shrinking.
        yield return new WaitForSeconds(1.2f);
        Singleton<UIEffectManager>.instance.PlayParentCallBack(7042, EffectLoc.transform, 2f, EffectResult_2nd);
    }

    void EffectResult_2nd(bool bResult)
    {
        Singleton<UIEffectManager>.instance.DisableEffect(7042);

        if (!bResult)
        {
            return;
        }
    }
    IEnumerator EffectEnchant_3rd()
    {
        // Runs 2.0 s after the start and is the stage that sends the request, so input stays
        // locked until 3.2 s. The slots are reset after the request is sent.
        yield return new WaitForSeconds(2.0f);
        EffectStep03.gameObject.SetActive(true);

        yield return new WaitForSeconds(1.2f);
        EffectStep03.gameObject.SetActive(false);

        RequestProtocol();
        bIsEffecting = false;
        UIButton.DisableAll = false;
        ResetMaterialBadge();
    }

    /// <summary>
    /// Performs the same closing steps as EffectEnchant_3rd, and also disables effect 7043 and
    /// rebuilds the badge list.
    /// </summary>
    void EffectResult_3rd(bool bResult)
    {
        RequestProtocol();
        bIsEffecting = false; 
        UIButton.DisableAll = false;
        Singleton<UIEffectManager>.instance.DisableEffect(7043);
        ResetMaterialBadge();
        RefreshBadgeList();
    }
    #region BadgeFilter

    private void UpdateBadgeCount()
    {
        // Counts only the badges currently listed (unequipped, passing the filter and not
        // selected) against the account's total badge inventory size.
        int badgeCount = SortItemInfoList.Count;

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("BadgeStorageCount"), badgeCount, Singleton<AccountInfo>.instance.Account.TotalBadgeInvenCount);
        LbBadgeCount.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// The chosen filter's button gets the "check" sprite and the other two get "checkpanel". An
    /// int outside 0..2 changes no button.
    /// </summary>
    public void UpdateBadgeCheckPanel(int filterType)
    {
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.Append("check");

        switch((EBadgeFilterType)filterType)
        {
            case EBadgeFilterType.ShowAll:
                btSpAllBadge.normalSprite = Utility.Game.stringBuilder.ToString();
                break;
            case EBadgeFilterType.ShowSmeltOn:
                btSpBadgeSmeltOn.normalSprite = Utility.Game.stringBuilder.ToString();
                break;
            case EBadgeFilterType.ShowSmeltOff:
                btSpBadgeSmeltOff.normalSprite = Utility.Game.stringBuilder.ToString();
                break;
        }

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.Append("checkpanel");

        switch((EBadgeFilterType)filterType)
        {
            case EBadgeFilterType.ShowAll:
                btSpBadgeSmeltOn.normalSprite = Utility.Game.stringBuilder.ToString();
                btSpBadgeSmeltOff.normalSprite = Utility.Game.stringBuilder.ToString();
                break;
            case EBadgeFilterType.ShowSmeltOn:
                btSpAllBadge.normalSprite = Utility.Game.stringBuilder.ToString();
                btSpBadgeSmeltOff.normalSprite = Utility.Game.stringBuilder.ToString();
                break;
            case EBadgeFilterType.ShowSmeltOff:
                btSpBadgeSmeltOn.normalSprite = Utility.Game.stringBuilder.ToString();
                btSpAllBadge.normalSprite = Utility.Game.stringBuilder.ToString();
                break;
        }

        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// Each filter handler sets the static filter, updates the button sprites and rebuilds the list
    /// from account data.
    /// </summary>
    public void OnClickBadgeShowAll()
    {
        eBadgeFilterType = EBadgeFilterType.ShowAll;
        UpdateBadgeCheckPanel(0);
        RefreshBadgeList();
    }

    public void OnClickBadgeShowSmeltOn()
    {
        eBadgeFilterType = EBadgeFilterType.ShowSmeltOn;
        UpdateBadgeCheckPanel(1);
        RefreshBadgeList();
    }

    public void OnClickBadgeShowSmeltOff()
    {
        eBadgeFilterType = EBadgeFilterType.ShowSmeltOff;
        UpdateBadgeCheckPanel(2);
        RefreshBadgeList();
    }

    /// <summary>
    /// Rebuilds the list from the account's badge dictionary. A badge equipped by any hero is
    /// skipped, and every other badge has isEquip set to 0 on the shared badge object. The filter
    /// is then applied and badges already in a slot are excluded. The result is sorted and the drag
    /// panel is reinitialized with the new row count and both callbacks.
    /// </summary>
    private void RefreshBadgeList()
    {
        SortItemInfoList.Clear();
        foreach (KeyValuePair<string, BadgeInfo> pair in Singleton<AccountInfo>.instance.badgeList)
        {
            if (Singleton<AccountInfo>.instance.GetHeroInfoByBadge(pair.Value.UID) == null)
            {
                pair.Value.isEquip = 0;

                if(eBadgeFilterType == EBadgeFilterType.ShowSmeltOn)
                {
                    if(pair.Value.IsSmelt() == false) continue;
                }
                else if(eBadgeFilterType == EBadgeFilterType.ShowSmeltOff)
                {
                    if(pair.Value.IsSmelt()) continue;
                }

                if (IsMaterialRegistration(pair.Value.GetUID()) == false)
                {
                    SortItemInfoList.Add(pair.Value);
                }
                
            }
        }
        SortItemInfoList.Sort(new CompareItem().Compare);
        ItemDragPanel.Init(Mathf.CeilToInt(SortItemInfoList.Count / 4f), new UIDraggablePanelEx.deleNotifyChangeIndex(NotifyUpdateItem), new UIDraggablePanelEx.deleNotifyCreateItem(NotifyCreateItem));

        UpdateBadgeCount();
    }

    /// <summary>
    /// Matches the UID against each slot's badge by ordinal string equality; slots without a badge
    /// are skipped.
    /// </summary>
    private bool IsMaterialRegistration(string itemUID)
    {
        for (int i = 0; i < MaterialList.Length; i++)
        {
            if ((MaterialList[i].userItem as BadgeInfo) != null && String.Equals(itemUID, (MaterialList[i].userItem as BadgeInfo).GetUID()))
            {
                return true;
            }
        }

        return false;
    }

    #endregion
    //*******************************************************************
    //!Update
    //*******************************************************************
    void Update()
    {
    }
}
