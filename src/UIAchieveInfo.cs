/*
 * Fills one row of an achievement list from a quest record, and can expand under it the chain of
 * lower-level quests already cleared. InitUI caches the row's child widgets and creates two pooled
 * completed-quest rows inside the PopupUI_Achieve popup. SetData then sets the title, description,
 * reward icon and a progress gauge measured from the previous level's threshold.
 * OnClickViewComplete toggles the expansion: it walks GetPrevResQuest back step by step and fills
 * one pooled row per step through SetCompleteListInfo, and ClearCompleteList hides those rows
 * again. One StringBuilder is shared by all formatting and is emptied after each use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class UIAchieveInfo : MonoBehaviour
{
    /// <summary>
    /// Row position passed to SetData; it also goes into the names of the pooled completed rows.
    /// </summary>
    private int Index;
    private ResQuest Quest;
    /// <summary>
    /// Progress count given to SetData; it feeds the gauge and is the starting point of the
    /// previous-quest walk in OnClickViewComplete.
    /// </summary>
    private int CurrentQulification;
    /// <summary>
    /// True while completed rows are expanded under this row, so the view button decides here
    /// whether to open or close the list.
    /// </summary>
    private bool bSwitchButton;

    private UISprite SpGuage;
    private UISprite SpGiftIcon;
    private UISprite SpBackGround;
    private UILabel LbTitle;
    private UILabel LbGiftCount;
    private UILabel LbAchieveDesc;
    private UILabel LbGuageCount;

    private UILabel ViewCompleteLable;
    private GameObject MissionComplete;
    private GameObject BtCompleteView;
    private GameObject SpNew;

    /// <summary>
    /// Cached widget references for one pooled completed-quest row; the struct is copied into the
    /// list, but its fields are references, so every copy drives the same widgets.
    /// </summary>
    private struct SChildItem
    {
        public GameObject go;

        public UILabel LbAchieveDesc;
        public UISprite SpGiftIcon;
        public UILabel LbGiftCount;
        public UILabel LbQulification;

        /// <summary>
        /// Each child path must exist in the AchieveItem_Complete prefab; a missing child makes
        /// FindChild return null and the GetComponent call throw.
        /// </summary>
        public SChildItem(GameObject InGo)
        {
            go = InGo;
            LbAchieveDesc = go.transform.FindChild("LB_AchieveDesc").GetComponent<UILabel>();
            SpGiftIcon = go.transform.FindChild("SP_GiftIcon").GetComponent<UISprite>();
            LbGiftCount = go.transform.FindChild("LB_GiftCount").GetComponent<UILabel>();
            LbQulification = go.transform.FindChild("AchieveGuage/LB_Count").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// Pool of completed-quest rows; only the first ActiveCompleteList entries are visible, and the
    /// rest stay hidden for reuse.
    /// </summary>
    private List<SChildItem> CompleteQuestList = new List<SChildItem>();
    private int ActiveCompleteList;

    //팝업 윈도우에서는 안하고있지만 스트링을 처리하기위해 들고 있는것 ㅡ.ㅡ
    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Must run before SetData or any click handler, because every widget field is looked up here.
    /// </summary>
    public void InitUI()
    {
        BtCompleteView = transform.FindChild("BT_ViewComplete").gameObject;
        LbTitle = transform.FindChild("LB_Title").GetComponent<UILabel>();
        LbGiftCount = transform.FindChild("SP_GiftIconBG/LB_GiftCount").GetComponent<UILabel>();
        SpGiftIcon = transform.FindChild("SP_GiftIconBG/SP_GiftIcon").GetComponent<UISprite>();
        LbAchieveDesc = transform.FindChild("LB_AchieveDesc").GetComponent<UILabel>();
        SpGuage = transform.FindChild("AchieveGuage/SP_Guage").GetComponent<UISprite>();
        LbGuageCount = transform.FindChild("AchieveGuage/LB_Count").GetComponent<UILabel>();
        SpBackGround = transform.FindChild("SP_BackGround").GetComponent<UISprite>();
        SpNew = transform.FindChild("SpNew").gameObject;
        ViewCompleteLable = transform.FindChild("BT_ViewComplete/Label").GetComponent<UILabel>();
        MissionComplete = transform.FindChild("MissionComplete").gameObject;
        MissionComplete.SetActive(false);

        // 미리 캐싱을
        PrecacheCompleteAchieveList(2);
    }

    /// <summary>
    /// A background depth of 10 draws it above widgets with lower depth; SetData puts it back to 0
    /// for quests that are not complete.
    /// </summary>
    public void Complete()
    {
        SpBackGround.depth = 10;
        MissionComplete.SetActive(true);
    }

    public void SetData(ResQuest InQuest, int Count, ResQuest.EQuestType type, int InIndex)
    {
        Index = InIndex;
        Quest = InQuest;
        CurrentQulification = Count;

        // The flag is consumed on the quest record itself, so the NEW mark shows only the first
        // time this quest is bound to a row.
        if (InQuest.bIsNew == true)
        {
            SpNew.SetActive(true);
            InQuest.bIsNew = false;
        }
        else
        {
            if (SpNew.activeSelf == true)
                SpNew.SetActive(false);
        }


        if (InQuest.bComplete)
        {
            Complete();
        }
        else
        {
            SpBackGround.depth = 0;
            MissionComplete.SetActive(false);
        }

        // Only Normal quests format the level into the description and offer the completed-list
        // button; Day, Week and event quests show the raw description and hide it, and any other
        // type leaves the previous texts in place.
        switch (type)
        {
            case ResQuest.EQuestType.Normal:
                {
                    LbTitle.text = Localization.Get("QuestNormal");
                    sb.AppendFormat(Localization.Get("QuestItemDesc"), Quest.Level, Quest.Desc);
                    LbAchieveDesc.text = sb.ToString();
                    // Emptying the shared builder right after ToString keeps the next AppendFormat
                    // from adding to old text.
                    sb.Length = 0;
                    BtCompleteView.SetActive(true);
                }
                break;
            case ResQuest.EQuestType.Day:
                LbTitle.text = Localization.Get("QuestDay");
                LbAchieveDesc.text = Quest.Desc;
                BtCompleteView.SetActive(false);
                break;
            case ResQuest.EQuestType.Week:
                LbTitle.text = Localization.Get("QuestWeek");
                LbAchieveDesc.text = Quest.Desc;
                BtCompleteView.SetActive(false);
                break;
            case ResQuest.EQuestType.QEvent:
                LbTitle.text = Localization.Get("QuestEvent");
                LbAchieveDesc.text = Quest.Desc;
                BtCompleteView.SetActive(false);
                break;

            default:
                break;
        }

        int iCount = Quest.RewardCount;
        string strName = string.Empty;

        // 리워드 타입에 따른 메시지처리 
        switch (Quest.RewardType)
        {
            case ResQuest.ERwardType.Gold:
                SpGiftIcon.spriteName = "MenuGold";
                break;
            case ResQuest.ERwardType.Jewel:
                SpGiftIcon.spriteName = "MenuJewel";
                break;
            case ResQuest.ERwardType.Heart:
                SpGiftIcon.spriteName = "MenuHeart";
                break;
            case ResQuest.ERwardType.Relic:
                SpGiftIcon.spriteName = "relic_goldglass";
                break;
            case ResQuest.ERwardType.MagicPowder:
                SpGiftIcon.spriteName = "relic_magicsand";
                break;
            case ResQuest.ERwardType.Message:
                {
                    // Message rewards take icon, name and amount from the item linked through the
                    // message record; if either lookup returns null, the icon keeps its previous
                    // sprite and strName stays empty.
                    ResMessage message = ResouceManager.instance.GetResMessage(Quest.Category, Quest.Type);

                    if (message == null)
                        break;


                    int iItemCode = message.ItemIndex;

                    ItemRes item = ResouceManager.instance.GetResItem(iItemCode);
                    if (item == null)
                        break;

                    strName = item.ItemName;
                    iCount = item.Amount;
                    SpGiftIcon.spriteName = item.ItemIconName;
                }
                break;
            default:
                break;
        }

        // Message rewards show the item name in the count label; every other type shows the
        // formatted amount.
        if (Quest.RewardType != ResQuest.ERwardType.Message)
        {
            sb.AppendFormat(Localization.Get("ItemCount"), iCount);
            LbGiftCount.text = sb.ToString();
            sb.Length = 0;
        }
        else
        {
            LbGiftCount.text = strName;
        }

        //guage set
        int iMaxQualification = Quest.Qualification;
        int iCurrentQualification = CurrentQulification;

        // The gauge counts from the previous level's threshold: with Qualification 50, a previous
        // quest of another level at 20 and progress 35, it reads "15/30" with fill 0.5; with no
        // previous quest, or one of the same level, it uses the absolute numbers.
        ResQuest PrinQuest = ResouceManager.instance.GetPrevResQuest(Quest.Index, CurrentQulification);
        if (PrinQuest != null && PrinQuest.Level != Quest.Level)
        {
            iMaxQualification -= PrinQuest.Qualification;
            iCurrentQualification -= PrinQuest.Qualification;
        }

        sb.AppendFormat("{0}/{1}", iCurrentQualification, iMaxQualification);
        LbGuageCount.text = sb.ToString();
        sb.Length = 0;
        SpGuage.fillAmount = (float)iCurrentQualification / (float)iMaxQualification;

        // set 컴포넌트 (완료된 라인 v업데이트O 에서의 해당라인 셋은 제외)
        bSwitchButton = false;
        // The toggle and its label are reset, so the next click opens the completed list.
        ViewCompleteLable.text = Localization.Get("QuestCompleteInfo");

        //이름 변경
        sb.AppendFormat("AchieveItem_{0}", InIndex);
        // For example, InIndex 4 renames the object to "AchieveItem_4".
        gameObject.name = sb.ToString();
        sb.Length = 0;
    }

    // 팝업이 뜰때와 같이 창에 표시되는게 아니라서 보는 사람은 상관없는데
    // 미리미리 생성을 시킬 필요가 있음
    void PrecacheCompleteAchieveList(int Count)
    {
        // Each copy is parented into the popup by AttachItem, then given a zero local position,
        // identity rotation and unit scale so it sits at its parent's origin; it starts hidden.
        for (int i = 0; i < Count; ++i)
        {
            GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/AchieveItem_Complete"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform trans = obj.transform;
            // Attaching comes before the local transform reset, because those values are relative
            // to the new parent.
            Singleton_PrefabUI<PopupUI_Achieve>.instance.AttachItem(trans);
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;

            SChildItem item = new SChildItem(obj);
            CompleteQuestList.Add(item);

            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the next free pooled row. PrevQuest is the quest below this one in the chain, or null
    /// for the lowest.
    /// </summary>
    void SetCompleteListInfo(ResQuest quest, ResQuest PrevQuest)
    {
        // 사용자가 무지막지하게 퀘를 끊지 않는이상 2개면 충분할것이고
        // 그이상도 문제는 되지않을것임
        if (ActiveCompleteList > CompleteQuestList.Count - 1)
        {
            // Adds two more rows when every pooled row is already in use, so the index below stays
            // in range.
            PrecacheCompleteAchieveList(2);
        }

        CompleteQuestList[ActiveCompleteList].go.SetActive(true);

        CompleteQuestList[ActiveCompleteList].LbAchieveDesc.text = 
            string.Format(Localization.Get("QuestItemDesc"), quest.Level, quest.Desc);

        switch (quest.RewardType)
        {
            case ResQuest.ERwardType.Gold:
                CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "MenuGold";
                break;
            case ResQuest.ERwardType.Jewel:
                CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "MenuJewel";
                break;
            case ResQuest.ERwardType.Heart:
                CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "MenuHeart";
                break;
            case ResQuest.ERwardType.Relic:
                CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "relic_goldglass";
                break;
            case ResQuest.ERwardType.MagicPowder:
                CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "relic_magicsand";
                break;
            default:
                break;
        }

        CompleteQuestList[ActiveCompleteList].LbGiftCount.text = string.Format(Localization.Get("ItemCount"), quest.RewardCount);

        // A completed row always shows a full gauge: thresholds 30 and 10 give "20/20", and with
        // no PrevQuest the full Qualification is shown.
        int iMaxQulification = quest.Qualification;
        if (PrevQuest != null)
        {
            iMaxQulification -= PrevQuest.Qualification;
        }

        sb.AppendFormat("{0}/{1}", iMaxQulification, iMaxQulification);
        CompleteQuestList[ActiveCompleteList].LbQulification.text = sb.ToString();
        sb.Length = 0;

        //이름 변경
        sb.AppendFormat("AchieveItem_{0}_{1:D2}", Index, ActiveCompleteList);
        // For example, Index 3 and pool slot 0 give "AchieveItem_3_00".
        CompleteQuestList[ActiveCompleteList].go.name = sb.ToString();
        sb.Length = 0;

        // The next call fills the next pooled row; ClearCompleteList sets this back to zero.
        ActiveCompleteList += 1;
    }

    /// <summary>
    /// Hides only the rows in use and resets the counter so they are reused, then restores the
    /// button label and lets the popup lay out its items again.
    /// </summary>
    public void ClearCompleteList()
    {
        for (int i = 0; i < ActiveCompleteList; ++i)
        {
            CompleteQuestList[i].go.SetActive(false);
        }


        ActiveCompleteList = 0;

        ViewCompleteLable.text = Localization.Get("QuestCompleteInfo");
        bSwitchButton = false;


        Singleton_PrefabUI<PopupUI_Achieve>.instance.RepositionItems();
    }

    public void OnClickViewComplete()
    {
        if (bSwitchButton)
        {
            ClearCompleteList();
        }
        else
        {
            //현단계 보다 못한 항목들의 리스트를 가져온다
            int Count = 0;
            // Each loop pass first looks up the predecessor of the current step using that step's
            // Qualification - 1, then fills a row with both quests so the row's range is the gap
            // between them. The walk ends when a lookup returns null; if lookups return thresholds
            // 30, then 10, then null, the rows show 30 as "20/20" and 10 as "10/10".
            ResQuest tQuset = ResouceManager.instance.GetPrevResQuest(Quest.Index, CurrentQulification);

            ResQuest PrevQuest = tQuset;

            while (PrevQuest != null)
            {
                tQuset = PrevQuest;
                ++Count;

                PrevQuest = ResouceManager.instance.GetPrevResQuest(PrevQuest.Index, PrevQuest.Qualification - 1);
                SetCompleteListInfo(tQuset, PrevQuest);
            }

            // With no earlier quest nothing is shown and the toggle stays off.
            if (Count == 0)
                return;

            Singleton_PrefabUI<PopupUI_Achieve>.instance.RepositionItems();

        
            bSwitchButton = true;
            if (bSwitchButton)
            {
                ViewCompleteLable.text = Localization.Get("Close");
            }     
        }

       
    }



}
