/*
 * Builds a two-view book screen: heroes grouped into six grade sets, and immortal creatures in a
 * single fixed table. Awake finds the widgets and creates one entry per qualifying creature from
 * the creature dictionary. Start then lays the tables out, refreshes the counts and opens the
 * first view, and OnEnable repeats the refresh on later activations. eBookView guards the two
 * toggle handlers, and the shared StringBuilder is cleared around each use. Clicking any entry
 * sends its creature data to the detail window.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class HeroBookUI : MainUIParent
{
    /// <summary>
    /// The values are bit flags, but this class only compares them for equality.
    /// </summary>
    public enum EBookViewType
    {
        EViewType_Immortal = (1 << 0),
        EViewType_Hero = (1 << 1),
    }

    /// <summary>
    /// Holds the current view. Each OnClick toggle returns early when this already equals its own
    /// view, so callers set the opposite value first to force a switch.
    /// </summary>
    EBookViewType eBookView = EBookViewType.EViewType_Hero;

    bool bInitUI = false;

    /// <summary>
    /// Pairs a map-set prefab instance with the inner table that holds its entries.
    /// </summary>
    struct SHeroSet
    {
        public GameObject go;
        public UITable HeroSetTable;

        public SHeroSet(GameObject InGo)
        {
            go = InGo;
            // The prefab must contain a child named "HerosTable", or GetComponent is called on a
            // null transform.
            HeroSetTable = go.transform.FindChild("HerosTable").GetComponent<UITable>();
        }
    }

    private UIScrollView PnHeroBookList;
    private UITable HeroBookTable;

    private UIScrollView PnImmortalBookList;
    private UILabel LBHeroBookDescript;
    private UITable ImmortalBookTableFixed;

    ResCreature SelectUnitRes = null;

    private HeroBookWindow bWindow;

    private GameObject SpMaster;
    private GameObject BTCostume;

    /// <summary>
    /// A shared buffer; every use sets Length to 0 before or after formatting so that text does not
    /// carry over.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    private UILabel LbGetHeroCount;

    /// <summary>
    /// Cached by UpdateHeroBookItem so OnClick_Hero can rebuild the count label without querying
    /// every item again.
    /// </summary>
    int HaveHeroCount = 0;

    List<SHeroSet> HeroSetList = new List<SHeroSet>();

    List<HeroBookItem> bookItems = new List<HeroBookItem>();

    void Awake()
    {
        PnHeroBookList = this.transform.FindChild("Anchor_Center/PN_HeroBookList").GetComponent<UIScrollView>();
        HeroBookTable = PnHeroBookList.transform.FindChild("HeroBookTable").GetComponent<UITable>();

        LbGetHeroCount = this.transform.FindChild("Anchor_Center/LB_GetHeroCount").GetComponent<UILabel>();
        bWindow = this.transform.FindChild("Anchor_Center/HeroBookWindow").GetComponent<HeroBookWindow>();
        SpMaster = bWindow.transform.FindChild("Panel/Panel_Center/SP_MasterMark").gameObject;

        LBHeroBookDescript = this.transform.FindChild("Anchor_Center/LB_HeroBookDescript").GetComponent<UILabel>();
        BTCostume = this.transform.FindChild("Anchor_Center/PN_HeroBookBG/BT_Costume").gameObject;

        PnImmortalBookList = this.transform.FindChild("Anchor_Center/PN_HeroBookImmortalList").GetComponent<UIScrollView>();
        ImmortalBookTableFixed = this.transform.FindChild("Anchor_Center/PN_HeroBookImmortalList/HeroBookTable").GetComponent<UITable>();

        // Entries are created here so that Start can reposition tables that are already filled.
        SetContents();
    }


    private void SetContents()
    {
        InitHeroBookList();

        InitHeroBookChildUnit();

        // While EC_HeroSoulMaster is closed, both toggle buttons are hidden and no immortal
        // entries are built, leaving only the hero view reachable.
        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_HeroSoulMaster))
        {
            GameObject BookBT_Immortal = this.transform.FindChild("Anchor_Center/BT_Immortal").gameObject;
            GameObject BookBT_Hero = this.transform.FindChild("Anchor_Center/BT_Hero").gameObject;

            if (BookBT_Immortal != null)
                BookBT_Immortal.SetActive(false);

            if (BookBT_Hero != null)
                BookBT_Hero.SetActive(false);
        }
        else
        {
            if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_SMCostume))
            {
                BTCostume.SetActive(false);
            }

            InitImmortalBookList();

            InitImmortalBookChildUnit();
        }
    }

    void Start()
    {
        // The inner set tables are laid out before HeroBookTable, so the outer table stacks sets
        // using their filled sizes.
        for (int i = 0; i < HeroSetList.Count; ++i)
        {
            HeroSetList[i].HeroSetTable.Reposition();
        }

        HeroBookTable.Reposition();

        UpdateHeroBookItem();

        PnHeroBookList.ResetPosition();



        for (int i = 0; i < ImmortalSetList.Count; ++i)
        {
            ImmortalSetList[i].HeroSetTable.Reposition();
        }

        UpdateImmortalBookItem();

        PnImmortalBookList.ResetPosition();

        ImmortalBookTableFixed.Reposition();

        // Preset to Immortal so that OnClick_Hero passes its early-return guard.
        eBookView = EBookViewType.EViewType_Immortal;




        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_HeroSoulMaster))
        {
            OnClick_Hero();
        }
        else
        {
            // Flipped to Hero so OnClick_ImmortalWarrior passes its guard; when the content is
            // open, the immortal view is what shows first.
            eBookView = EBookViewType.EViewType_Hero;
            OnClick_ImmortalWarrior();
        }


        // OnEnable does nothing until this is set. Unity calls OnEnable before Start on first
        // activation, and tables are not laid out until Start.
        bInitUI = true;
    }

    /// <summary>
    /// On each reopen after the first, counts are refreshed and scrolls reset without rebuilding
    /// entries, then the view is chosen the same way as in Start.
    /// </summary>
    void OnEnable()
    {
        if (!bInitUI)
        {
            return;
        }

        eBookView = EBookViewType.EViewType_Immortal;

        UpdateHeroBookItem();

        PnHeroBookList.ResetPosition();

        UpdateImmortalBookItem();

        PnImmortalBookList.ResetPosition();


        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_HeroSoulMaster))
        {
            OnClick_Hero();
        }
        else
        {
            eBookView = EBookViewType.EViewType_Hero;
            OnClick_ImmortalWarrior();
        }
    }


    public override void OnCloseUI()
    {
        this.gameObject.SetActive(false);
    }

    #region Hero


    private void InitHeroBookList()
    {
        // Creates six sets, one per hero grade 1 to 6. The title key is zero-padded: i = 0 gives
        // "HeroBookArea01" and i = 5 gives "HeroBookArea06".
        for (int i = 0; i < 6; ++i)
        {
            GameObject clone = Instantiate(Resources.Load("Prefabs/UI/HeroBookMapSet"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform tf = clone.transform;
            tf.parent = HeroBookTable.transform;
            tf.localPosition = Vector3.zero;
            tf.localRotation = Quaternion.identity;
            tf.localScale = Vector3.one;

            sb.AppendFormat("HeroBookArea{0:D2}", i + 1);
            UILabel lbTitle = clone.transform.FindChild("LB_MapName").GetComponent<UILabel>();
            lbTitle.text = Localization.Get(sb.ToString());
            sb.Length = 0;

            SHeroSet HeroSet = new SHeroSet(clone);
            HeroSetList.Add(HeroSet);
        }
    }

    /// <summary>
    /// Counts the entries whose UpdateInfo(true) returns true. For example, 12 of 40 formats
    /// "HeroBookCount" with 12 and 40, and 12 is cached in HaveHeroCount.
    /// </summary>
    private void UpdateHeroBookItem()
    {
        int CountObtained = 0;

        for (int i = 0; i < bookItems.Count; ++i)
        {
            if(bookItems[i].UpdateInfo(true))
                CountObtained++;
        }

        sb.AppendFormat(Localization.Get("HeroBookCount"), CountObtained, bookItems.Count);
        LbGetHeroCount.text = sb.ToString();
        sb.Length = 0;

        HaveHeroCount = CountObtained;

    }

    /// <summary>
    /// Keeps creatures with Area above 0, Grade from 1 to 6, and CharType None or Chinacharacter.
    /// InitHeroBookList must run first, because the grade picks the set.
    /// </summary>
    private void InitHeroBookChildUnit()
    {
        Dictionary<int, ResCreature> dicCreature = ResouceManager.instance.GetCreatureDic();

        foreach (var keyValuePair in dicCreature)
        {
            if (keyValuePair.Value.Area <= 0)
                continue;

            if (keyValuePair.Value.Grade < 1)
                continue;

            if ((keyValuePair.Value.CharType != ResCreature.eCharacterType.None && keyValuePair.Value.CharType != ResCreature.eCharacterType.Chinacharacter)
                || keyValuePair.Value.Grade > 6)
            {
                    continue;
            }

                    

            GameObject clone = Instantiate(Resources.Load("Prefabs/UI/HeroBookItem"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform tf = clone.transform;
            // Grade 3 goes to HeroSetList[2]. The index is always valid because grades outside 1
            // to 6 were skipped above.
            tf.parent = HeroSetList[keyValuePair.Value.Grade - 1].HeroSetTable.transform;
            tf.localPosition = Vector3.zero;
            tf.localRotation = Quaternion.identity;
            tf.localScale = Vector3.one;

            HeroBookItem bookItem = clone.GetComponent<HeroBookItem>();
            bookItem.Init(this.gameObject);
            bookItem.SetData(keyValuePair.Value, 30);
            bookItem.UpdateInfo(true);
            bookItems.Add(bookItem);
        }
    }

    /// <summary>
    /// Stores the clicked entry's creature, fills the detail window and shows the master mark
    /// according to the entry's bMaster flag. A null object or an entry without a creature leaves
    /// the window unchanged.
    /// </summary>
    public void OnClick_HeroItem(GameObject Clicked)
    {
        if (null == Clicked)
            return;

        HeroBookItem bookItem = Clicked.GetComponent<HeroBookItem>();

        SelectUnitRes = bookItem.ResUnit;
        if (SelectUnitRes == null)
            return;

        // The hero view uses the basic setter. The immortal view uses the extended setter with all
        // of its extra numeric values zeroed and the final flag set to false.
        if (eBookView == EBookViewType.EViewType_Hero)
        {
            bWindow.SetUnitResInfo(SelectUnitRes, bookItem.Level);
        }
        else
        {
            bWindow.SetUnitResInfoEx(SelectUnitRes, bookItem.Level, 0, 0, 0, 0, 0f, 0f, 0f, 0f, false);
        }

        SpMaster.SetActive(bookItem.bMaster);
    }



    #endregion

    List<SHeroSet> ImmortalSetList = new List<SHeroSet>();

    List<HeroBookItem> bookItems_Immortal = new List<HeroBookItem>();

    private void InitImmortalBookList()
    {
    }

    /// <summary>
    /// Keeps creatures with Grade 11 or higher, Area above 0 and CharType None, and places all of
    /// them in the single fixed table.
    /// </summary>
    private void InitImmortalBookChildUnit()
    {
        Dictionary<int, ResCreature> dicCreature = ResouceManager.instance.GetCreatureDic();

        foreach (var keyValuePair in dicCreature)
        {
            if (keyValuePair.Value.Grade < 11 || keyValuePair.Value.Grade < 1)
                continue;

            if (keyValuePair.Value.Area <= 0 || keyValuePair.Value.CharType != ResCreature.eCharacterType.None)
                continue;

            GameObject clone = Instantiate(Resources.Load("Prefabs/UI/HeroBookItem"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform tf = clone.transform;
            tf.parent = ImmortalBookTableFixed.transform;
            tf.localPosition = Vector3.zero;
            tf.localRotation = Quaternion.identity;
            tf.localScale = Vector3.one;

            HeroBookItem bookItem = clone.GetComponent<HeroBookItem>();
            bookItem.Init(this.gameObject);
            bookItem.SetData(keyValuePair.Value, 30);
            bookItem.UpdateInfo(true);
            bookItems_Immortal.Add(bookItem);
        }
    }

    private void UpdateImmortalBookItem()
    {
        // Returns while the content is closed, since no immortal entries were built in that case.
        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_HeroSoulMaster))
            return;

        int CountObtained = 0;
        for (int i = 0; i < bookItems_Immortal.Count; ++i)
        {
            if (bookItems_Immortal[i].UpdateInfo(true))
                CountObtained++;
        }

        sb.Length = 0;
        // The label shows the account's immortal master count and maximum, not CountObtained. The
        // loop above still runs UpdateInfo on each entry.
        sb.AppendFormat(Localization.Get("HeroBookImmortalCount"), Singleton<AccountInfo>.instance.ImmortalMasterCount, Singleton<AccountInfo>.instance.ImmortalMasterMaxCount);
        LbGetHeroCount.text = sb.ToString();
        sb.Length = 0;
    }

    /// <summary>
    /// Shows the immortal panel, shows or hides the costume button according to EC_SMCostume,
    /// rebuilds the count and description labels, then selects the first immortal entry.
    /// </summary>
    public void OnClick_ImmortalWarrior()
    {
        if (eBookView == EBookViewType.EViewType_Immortal)
            return;

        PnHeroBookList.gameObject.SetActive(false);
        PnImmortalBookList.gameObject.SetActive(true);
       
        if(!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_SMCostume))
        {
            BTCostume.SetActive(false);
        }
        else
        {
            BTCostume.SetActive(true);
        }

        eBookView = EBookViewType.EViewType_Immortal;

        sb.Length = 0;
        sb.AppendFormat(Localization.Get("HeroBookImmortalCount"), Singleton<AccountInfo>.instance.ImmortalMasterCount, Singleton<AccountInfo>.instance.ImmortalMasterMaxCount);
        LbGetHeroCount.text = sb.ToString();
        sb.Length = 0;

        string Descript = string.Empty;
        Descript = Localization.Get("HeroBookDesc2");

        string TextHigh = Localization.Get("UITopInfoHeroTranscendImmortal");

        sb.Length = 0;
        // "HeroBookDesc2" is a format string taking two arguments, here the immortal title text
        // and "100".
        sb.AppendFormat(Descript, TextHigh, "100");
        LBHeroBookDescript.text = sb.ToString();

        sb.Length = 0;

        List<Transform> childList = ImmortalBookTableFixed.GetChildList();
        // Needs at least one entry in the fixed table; with none, childList[0] throws.
        OnClick_HeroItem(childList[0].gameObject);
    }

    /// <summary>
    /// Mirrors OnClick_ImmortalWarrior for heroes: it always hides the costume button and uses the
    /// cached HaveHeroCount for the count label.
    /// </summary>
    public void OnClick_Hero()
    {
        if (eBookView == EBookViewType.EViewType_Hero)
            return;

        PnHeroBookList.gameObject.SetActive(true);
        PnImmortalBookList.gameObject.SetActive(false);
        BTCostume.SetActive(false);

        eBookView = EBookViewType.EViewType_Hero;

        sb.Length = 0;
        sb.AppendFormat(Localization.Get("HeroBookCount"), HaveHeroCount, bookItems.Count);
        LbGetHeroCount.text = sb.ToString();

        sb.Length = 0;

        string Descript = string.Empty;
        Descript = Localization.Get("HeroBookDesc2");

        string TextHigh = Localization.Get("UITopInfoDeckTitle");

        sb.Length = 0;
        // Fills the same description format, here with the deck title text and "35".
        sb.AppendFormat(Descript, TextHigh, "35");
        LBHeroBookDescript.text = sb.ToString();

        sb.Length = 0;

        // Selects the first entry of the grade-1 set, so that set must hold at least one hero.
        List<Transform> childList = HeroSetList[0].HeroSetTable.GetChildList();
        OnClick_HeroItem(childList[0].gameObject);
    }



    public void OnClick_Costume()
    {
        // Opens the costume book popup, passing null as its argument.
        Singleton_PrefabUI<PopupUI_CostumeBook>.instance.OpenPopupWindow(null);
    }



}
