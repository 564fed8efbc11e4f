/*
 * Runs a hero-picker popup listing every Transcend creature of one grade with a positive Area,
 * shows the clicked hero in a detail window, and confirms the pick. MessageBox opens it and
 * rebuilds the list through Reset only when the grade changes. Clicks store SelectUnitRes, which
 * OnClik_Confirm and CallBackConfirm read to route the choice to the combine popup or the message
 * box; the Patriot grade first goes through a skill-selection window that calls back
 * SelectHeroSkillConfirm.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class PopupUI_FreeSelect : Singleton_PrefabUI<PopupUI_FreeSelect> 
{
    /// <summary>
    /// CombineSelect sends the pick to the combine-select popup; FreeSelect sends it to
    /// FreeSelectConfirm and uses the extended detail view.
    /// </summary>
    public enum eFreeSelectType
    {
        CombineSelect,
        FreeSelect
    }
    private struct SHeroSet
    {
       public GameObject go;
       public UITable   HeroSetTable;
       public SHeroSet(GameObject InGo) 
       {
           go = InGo;
           HeroSetTable = go.transform.FindChild("HerosTable").GetComponent<UITable>();
       }
    }

    StringBuilder           sb = new StringBuilder();

    bool                    bInitUI = false;
    UIScrollView            PnHeroBookList;
    UITable                 HeroBookTable;
    
    List<HeroBookItem>      bookItems = new List<HeroBookItem>();
    List<ResCreature>       ListResCreature = new List<ResCreature>();
    ResCreature             SelectUnitRes = null;
    HeroBookWindow          bWindow     = null;

    eFreeSelectType	        eSelectType;
    UILabel                 lbDescript;
    UILabel                 lbBtnLabel;
    /// <summary>
    /// Starts at -1, so the first MessageBox call always rebuilds the list for any real grade.
    /// </summary>
    int                     iPossibleGrade = -1;

    public override void Init()
    {
        base.Init();

        PnHeroBookList          = transform.FindChild("Anchor_Center/PN_HeroBookList").GetComponent<UIScrollView>();
        HeroBookTable           = PnHeroBookList.transform.FindChild("HeroBookTable").GetComponent<UITable>();
        bWindow                 = transform.FindChild("Anchor_Center/HeroBookWindow").GetComponent<HeroBookWindow>();
        lbDescript              = transform.FindChild("Anchor_Center/LB_HeroBookDescript").GetComponent<UILabel>();
        lbBtnLabel              = transform.FindChild("Anchor_Center/PN_Button/Button_Confirm/LbConfirm").GetComponent<UILabel>();

        gameObject.SetActive(false);
    }

    // 특성 4성영웅, 공훈 영웅자동 선택
    public void MessageBox(eFreeSelectType eType = eFreeSelectType.CombineSelect, int	iGrade = 6, ResultDelegate result = null)
    {
        base.OpenWindow(result);

        eSelectType = eType;

        int  iChangePossibleGrade = iPossibleGrade;
        iPossibleGrade = iGrade;
        if(iChangePossibleGrade != iGrade)
        {
            Reset();
        }

        PnHeroBookList.ResetPosition();
        UpdateHeroBookItem();

        List<Transform> Childs = HeroBookTable.GetChildList();
        // Shows the first entry in the detail window; this needs the table to have at least one
        // child.
        OnClick_HeroItem(Childs[0].gameObject);

        // Cleared after the preview, so Confirm reports that nothing is selected until the player
        // clicks an entry.
        SelectUnitRes = null;

        bInitUI = true;
    }

    /// <summary>
    /// Collects the creatures that match the grade and filters, resizes the table's children to
    /// that count, binds each child to a creature and sets the texts for the grade.
    /// </summary>
    void Reset()
    {
        bookItems.Clear();
        ListResCreature.Clear();

        //Create HeroBook List

        Dictionary<int, ResCreature> p = ResouceManager.instance.GetCreatureDic();
        foreach( KeyValuePair<int, ResCreature> kvp in p ){
            if( kvp.Value.Grade != iPossibleGrade )
                continue;
            if( kvp.Value.CharType != ResCreature.ECharType.Transcend )
                continue;
            if( kvp.Value.Area <= 0 )
                continue;
            ListResCreature.Add(kvp.Value);
        }

        // With no match this returns early, leaving the previous children and labels in place
        // while bookItems stays empty.
        if( ListResCreature.Count <= 0)
            return;

        bool bResetPosition = false;
        if (HeroBookTable.transform.childCount != ListResCreature.Count)
            bResetPosition = true;

        // DestroyImmediate lowers childCount at once; a deferred destroy would leave the count
        // unchanged and this loop would never end.
        while (HeroBookTable.transform.childCount != ListResCreature.Count)
        {
            if (HeroBookTable.transform.childCount > ListResCreature.Count)
            {
                DestroyImmediate(HeroBookTable.transform.GetChild(HeroBookTable.transform.childCount - 1).gameObject);
            }
            else
            {
                GameObject Obj = Instantiate(Resources.Load("Prefabs/UI/HeroBookItem"), Vector3.zero, Quaternion.identity) as GameObject;
                Transform trans = Obj.transform;
                trans.parent = HeroBookTable.transform;
                trans.localPosition = Vector3.zero;
                trans.localRotation = Quaternion.identity;
                trans.localScale = Vector3.one;
            }
        }

        // Repositions only when the number of items changed.
        if (bResetPosition == true)
        {
            HeroBookTable.Reposition();
        }

        // Binds children to creatures by position, so item i shows ListResCreature[i], in the
        // dictionary's enumeration order.
        List<Transform> childs = HeroBookTable.GetChildList();
        for (int i = 0; i < childs.Count; i++)
        {
            HeroBookItem bookItem = childs[i].GetComponent<HeroBookItem>();
            bookItem.Init(gameObject);
            bookItem.SetData(ListResCreature[i], 1);
            bookItem.UpdateInfo(false);
            bookItems.Add(bookItem);
        }

        string DescriptSting = "";
        string ButtonLabel = "";
        // The Patriot grade gets fixed texts; any other grade is put into the description format
        // string.
        if( iPossibleGrade == (int)eUnitGrade.Patriot ) {
            DescriptSting   = Localization.Get("ImmortalFreeSelectComment");
            ButtonLabel     = Localization.Get("ImmortalSelect");
        }
        else {
            DescriptSting   = string.Format(Localization.Get("HeroFreeSelectComment"), iPossibleGrade);
            ButtonLabel     = Localization.Get("HeroSelect");
        }
        
        lbDescript.text = DescriptSting;
        lbBtnLabel.text = ButtonLabel;
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void CloseWindow(bool bConfirm)
    {
        base.CloseWindow(bConfirm);
    }

    void InitHeroBookList()
    {

    }

    void UpdateHeroBookItem()
    {
        int iCountActive = 0;

        for (int i = 0; i < bookItems.Count; i++)
        {
            if ( bookItems[i].UpdateInfo(false))
            {
                iCountActive++;
            }
        }

    }

    /// <summary>
    /// Appends a new item for every grade 6 match without removing existing children, so calling it
    /// on a filled table duplicates entries.
    /// </summary>
    void InitHeroBookChildUnit()
    {
        Dictionary<int, ResCreature> p = ResouceManager.instance.GetCreatureDic();
        foreach( KeyValuePair<int, ResCreature> kvp in p ) {
            if( kvp.Value.Grade != 6 )
                continue;
            if( kvp.Value.CharType != ResCreature.ECharType.Transcend )
                continue;
            if( kvp.Value.Area <= 0 )
                continue;

            GameObject Obj = Instantiate(Resources.Load("Prefabs/UI/HeroBookItem"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform trans = Obj.transform;
            trans.parent = HeroBookTable.transform;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;

            HeroBookItem bookItem = Obj.GetComponent<HeroBookItem>();
            bookItem.Init(gameObject);
            bookItem.SetData(kvp.Value, 1);
            bookItem.UpdateInfo(false);
            bookItems.Add(bookItem);
        }
    }

    /// <summary>
    /// Stores the clicked item's creature as the selection; a null object or an item without a
    /// creature leaves the detail window unchanged.
    /// </summary>
    public void OnClick_HeroItem(GameObject Clicked)
    {
        if (Clicked == null) { return; }

        HeroBookItem bookItem = Clicked.GetComponent<HeroBookItem>();

        SelectUnitRes = bookItem.ResUnit;

        if (SelectUnitRes == null) { return; }

        for (int i = 0; i < bookItems.Count; i++)
        {
            GameObject child = bookItems[i].gameObject;
            if (child.activeSelf == false) continue;
        }

        // Only the FreeSelect view passes the extra zeroed stat arguments to the detail window.
        if( eSelectType == eFreeSelectType.CombineSelect ) {
            bWindow.SetUnitResInfo(SelectUnitRes, bookItem.Level);
        }
        else if (eSelectType == eFreeSelectType.FreeSelect)
        {
            bWindow.SetUnitResInfoEx(SelectUnitRes, bookItem.Level, 0,0,0,0, 0f,0f,0f,0f, false);
        }

    }

    /// <summary>
    /// Confirm takes one of three paths: no selection shows a notice, the Patriot grade opens skill
    /// selection, and any other grade asks a yes/no question first.
    /// </summary>
    public void OnClik_Confirm()
    {
        if( SelectUnitRes == null ) {
            Singleton_PrefabUI<PopupMessageBox>.Instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoticeFreeSelectEmpty"));
            return;
        }

        // 임페리얼 수호신, 스킬 선택 윈도우
        if( iPossibleGrade == (int)eUnitGrade.Patriot ) {
            // The popup stays open and the selection is kept so SelectHeroSkillConfirm can read
            // SelectUnitRes.Index when the skills come back.
            Singleton_PrefabUI<PopupUI_SelectHeroSkill>.Instance.OpenWindow(SelectUnitRes.Index);
            return;
        }

        string str = string.Format(Localization.Get("NoticeFreeSelect"), SelectUnitRes.GetHeroName(0f));
        Singleton_PrefabUI<PopupMessageBox>.Instance.MessageBox(MessageBoxType.MBT_Both, str, CallBackConfirm);
    }

    //Message box Confirm Delegate 	MBT_Both Type
    void CallBackConfirm(bool bResult)
    {
        if (bResult == false)
            return;

        // The FreeSelect path passes 0 for both skill indexes; only the Patriot path supplies real
        // ones.
        if( eSelectType == eFreeSelectType.CombineSelect )
            Singleton_PrefabUI<PopupMessageBox_CombineSelect>.Instance.RequestFreeSelect(SelectUnitRes.Index);
        else if(eSelectType == eFreeSelectType.FreeSelect )
            Singleton_PrefabUI<PopupUI_MessageBox>.Instance.FreeSelectConfirm(SelectUnitRes.Index, 0, 0);

        OnClik_Close();
    }

    public void OnClik_Close()
    {
        SelectUnitRes = null;
        CloseWindow(true);
    }

    public void SelectHeroSkillConfirm( int iSkillIndex1, int iSkillIndex2 ) {
        // Depends on SelectUnitRes still being set from OnClik_Confirm, so it has to run before
        // this popup is closed.
        Singleton_PrefabUI<PopupUI_MessageBox>.Instance.FreeSelectConfirm(SelectUnitRes.Index, iSkillIndex1, iSkillIndex2);
        OnClik_Close();
    }




}
