/*
 * Drives the event-dungeon lobby screen. Picking one of five difficulty buttons resolves a map
 * index and refreshes the monster list and the enter button. Entering runs a chain of server
 * requests that ends in loading the battle scene. OpenUI takes the difficulty from the
 * party-select popup, then either requests event info or reopens the popup directly. The
 * event-info path runs AckDungeonInfo, then quest data in AckQuestReward, then rebuilds the
 * achievement table. Entry goes OnClick_Enter, the popup's CallBackGameStart, Ack_EventDungeon,
 * RequestStoryModeStart and NetworkCallBack_Start, which sets the static IsEnterMap so the next
 * AckDungeonInfo fetches quest info.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventDungeonUIMng : MainUIParent
{
    /// <summary>
    /// The selected map index is stored only as the AES-encrypted text of its decimal string. Every
    /// read decrypts it and parses it with Int32.Parse, which throws if the decrypted text is not a
    /// number. Every write re-encrypts value.ToString().
    /// </summary>
    private string encrypted_MapIndex;
    public int iSelectMapIdx
    {
        get { return System.Int32.Parse(Utility.AES.AESDecrypt128(encrypted_MapIndex)); }
        set { encrypted_MapIndex = Utility.AES.AESEncrypt128(value.ToString()); }
    }

    /// <summary>
    /// Static, so the value survives the scene change made by Application.LoadLevel.
    /// NetworkCallBack_Start sets it before the battle, and AckDungeonInfo clears it once it has
    /// sent the quest request.
    /// </summary>
    private static bool IsEnterMap = false;

    private MainLobbyController MainCtrl;

    #region Cache Variable
    private System.DayOfWeek eDayOfWeek;

    private UIButton BtEnterDungeon;

    // MapInfo
    private GameObject BossTypeSelectGroup;
    private GameObject GmSelectedLevelMark;

    private UILabel LbBossType;

    private UIMonsterListView BossDeckInfo;
    private UILabel LBRemainedCount;

    private UILabel LBRewardDes;


    /// <summary>
    /// Limit and clear count as last copied from the event-info protocol. OnClick_Enter refuses
    /// entry once iCount_Clear reaches iCount_Max. Both start at 0, so entry is refused until a
    /// reply has filled them.
    /// </summary>
    private int iCount_Max;
    private int iCount_Clear;

    private ResEventDungeon.EDifficulty DefaultDungeonLevel;

    private ResEventDungeon.EDifficulty eDungeonLevel;
    public ResEventDungeon.EDifficulty DungeonLevel
    {
        // Setting the difficulty also moves SelectedMark under the matching button. The button is
        // found by indexing BtLevelList with the enum's numeric value minus one, so a value of 1
        // picks slot 0 (BT_VeryEasy). The mark is then placed at that button's origin.
        set
        {
            eDungeonLevel = value;
            GmSelectedLevelMark.transform.parent = BtLevelList[(int)eDungeonLevel - 1].transform;
            GmSelectedLevelMark.transform.localPosition = Vector3.zero;
        }
        get
        {
            return eDungeonLevel;
        }
    }
    #endregion

    // 퀘스트 관련
    private UIPanel PNRewardList;
    private UIScrollView PNAchieveList;
    private UITable AchieveTable;

    /// <summary>
    /// Row scripts bound by ResetQuestItem, in the same order as listQuest. UpdateQuestInfo walks
    /// this list to push progress values.
    /// </summary>
    private List<EventDungeonAchieveItemInfo> AchieveItem = new List<EventDungeonAchieveItemInfo>();

    /// <summary>
    /// Awake fills slots 0 to 4 in order, from BT_VeryEasy to BT_VeryHard.
    /// </summary>
    private UIButton[] BtLevelList = new UIButton[6];

    /// <summary>
    /// Set when a full-hero or full-equipment prompt sends the player to another screen. The next
    /// OpenUI clears it and skips the difficulty and map reset.
    /// </summary>
    private bool bGoInventory;
    /// <summary>
    /// Quest resources with the Message reward type whose Index lies in 5000..5999. The order here
    /// decides which table row shows which quest.
    /// </summary>
    private List<ResQuest> listQuest = new List<ResQuest>();
    /// <summary>
    /// Server quest entries of type SQEvent, copied in AckQuestReward. GetQuestCount reads progress
    /// values from this list.
    /// </summary>
    private List<PopupMessageBox_QuestComplete.QuestInfo> QuestList = new List<PopupMessageBox_QuestComplete.QuestInfo>();

    #region Unity Method
    /// <summary>
    /// Caches widgets by fixed hierarchy paths. A renamed or moved child makes FindChild return
    /// null, and the GetComponent call chained on it then throws.
    /// </summary>
    void Awake()
    {
        GameObject uiCamObj = GameObject.Find("UICamera");

        MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

        // Level
        Transform TfLevelGroup = transform.FindChild("PnDungeonMain/LevelSelectGroup");
        GmSelectedLevelMark = TfLevelGroup.FindChild("SelectedMark").gameObject;
        LBRemainedCount = TfLevelGroup.FindChild("LB_RemainedCount").GetComponent<UILabel>();

        // This order must match how BtLevelList is indexed: difficulty value minus one.
        string[] LevelBtnNames = new string[] { "BT_VeryEasy", "BT_Easy", "BT_Normal", "BT_Hard", "BT_VeryHard" };
        for (int i = 0; i < LevelBtnNames.Length; ++i)
        {
            BtLevelList[i] = TfLevelGroup.FindChild(LevelBtnNames[i]).GetComponent<UIButton>();
        }

        // Boss Deck
        Transform BossListGroup = transform.FindChild("PnDungeonMain/DungeonMonsterList");
        BossDeckInfo = BossListGroup.FindChild("MonsterViewGroup").GetComponent<UIMonsterListView>();

        // Reward Deck
        Transform TBRewardGroup = transform.FindChild("PnDungeonMain/RewardGroup");
        LBRewardDes = TBRewardGroup.transform.FindChild("RewardDesc/LB_Reward").GetComponent<UILabel>();

        BtEnterDungeon = TBRewardGroup.FindChild("BT_Enter").GetComponent<UIButton>();

        PNRewardList = transform.FindChild("PnDungeonMain/PN_RewardList").GetComponent<UIPanel>();
        PNAchieveList = PNRewardList.transform.FindChild("PN_Table").GetComponent<UIScrollView>();
        AchieveTable = PNRewardList.transform.FindChild("PN_Table/AchieveTable").GetComponent<UITable>();
    }

    void Start()
    {
    }

    void Update()
    {
    }
    #endregion
    #region Public Method
    /// <summary>
    /// On a normal open, it resets difficulty from the popup, resolves the map and refreshes the
    /// widgets. If DeckOption is off, it then asks the server for event info. If the protocol is
    /// missing or busy, it calls AckDungeonInfo(0) directly, so labels and quests come from the
    /// protocol's last values. If DeckOption is on, it reopens the popup instead.
    /// </summary>
    public void OpenUI()
    {
        if(bGoInventory == false)
        {
            // 상태 초기화.
            DungeonLevel = Singleton_PrefabUI<PopupUI_SelectPartyAndEvent>.instance.GetDungeonLevel();

            // Must follow the DungeonLevel assignment, because the map index is looked up by the
            // new difficulty's numeric value.
            iSelectMapIdx = ResouceManager.instance.GetEventDungeonMapIndex((int)DungeonLevel);
            UpdateBossDeck();
            UpdateStartState();

            if(Singleton_PrefabUI<PopupUI_SelectPartyAndEvent>.instance.DeckOption == false)
            {
                WebProtocol_EventDungeon Cs_EventDungeon = (WebProtocol_EventDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventDungeon));

                if (null != Cs_EventDungeon && false == Cs_EventDungeon.bIsRequesting)
                {
                    Cs_EventDungeon.reqType = WebProtocol_EventDungeon.ReqType.EventInfo;
                    Cs_EventDungeon.Request(AckDungeonInfo, AckDungeonInfo);
                }
                else
                {
                    AckDungeonInfo(0);
                }
            }
            else
            {
                Singleton_PrefabUI<PopupUI_SelectPartyAndEvent>.instance.OpenPopupWindow(iSelectMapIdx, eDungeonLevel, CallBackGameStart);
            }
        }
        else
        {
            // Returning from the hero or item screen keeps the previous difficulty and map. The
            // popup is reopened only when DeckOption is set.
            bGoInventory = false;

            if(Singleton_PrefabUI<PopupUI_SelectPartyAndEvent>.instance.DeckOption == true)
            {
                Singleton_PrefabUI<PopupUI_SelectPartyAndEvent>.instance.OpenPopupWindow(iSelectMapIdx, eDungeonLevel, CallBackGameStart);
            }
        }
    }
    #endregion
    #region Quest Method
    // 퀘스트 정리하기.
    protected void ResetQuestItem()
    {
        // Rebuilds the achievement table in three steps. It filters quests into listQuest, grows
        // or shrinks the table's children to the same count, then binds child i to listQuest[i].
        listQuest.Clear();

        List<ResQuest> dicQ = ResouceManager.instance.GetResQuestRewardType(ResQuest.ERwardType.Message);

        for (int i = 0; i < dicQ.Count; ++i)
        {
            ResQuest Quest = dicQ[i];
            if (null == Quest)
                continue;
            // Only indices 5000 through 5999 inclusive are kept; 4999 and 6000 are skipped.
            if (Quest.Index < 5000 || Quest.Index > 5999)
                continue;
            listQuest.Add(Quest);
        }

        int iChildCnt = listQuest.Count;
        // Extra rows are removed from the end. Missing rows are instantiated from the
        // EventDungeonAchieveItem prefab and reset to local origin, rotation and unit scale.
        if (AchieveTable.transform.childCount != iChildCnt)
        {
            if (AchieveTable.transform.childCount > iChildCnt)
            {
                while (AchieveTable.transform.childCount != iChildCnt)
                {
                    Transform go = AchieveTable.transform.GetChild(AchieveTable.transform.childCount - 1);
                    // DestroyImmediate lowers childCount at once, which the loop condition depends
                    // on. A deferred Destroy would leave the count unchanged until the frame ends.
                    DestroyImmediate(go.gameObject);
                }
            }
            else
            {
                while (AchieveTable.transform.childCount != iChildCnt)
                {
                    GameObject go = Instantiate(Resources.Load("Prefabs/UI/EventDungeonAchieveItem"), Vector3.zero, Quaternion.identity) as GameObject;
                    // The suffix is the child count before parenting: with three rows present, the
                    // new one gets 3 appended.
                    go.name += AchieveTable.transform.childCount.ToString();
                    go.transform.parent = AchieveTable.transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;

                    go.GetComponent<EventDungeonAchieveItemInfo>().Init(gameObject);
                }
            }
        }

        // 테이블 재 정렬.
        AchieveTable.GetComponent<UITable>().repositionNow = true;

        AchieveItem.Clear();
        // Rows beyond listQuest's count are left unbound. So are rows without the item script and
        // rows whose message resource is missing; none of these enter AchieveItem.
        for (int i = 0; i < AchieveTable.transform.childCount; ++i )
        {
            EventDungeonAchieveItemInfo sc = AchieveTable.transform.GetChild(i).gameObject.GetComponent<EventDungeonAchieveItemInfo>();
            if (null != sc)
            {
                if (i >= listQuest.Count)
                    break;
                ResQuest resQuest = listQuest[i];
                if (null == resQuest)
                    continue;

                ResMessage ResMsg = ResouceManager.instance.GetResMessage(resQuest.Category, resQuest.Type);
                if (null == ResMsg)
                    continue;

                string DetailTarget = string.Empty;
                // Completed quests show the localized Complete text. Others format RewardCount
                // with the reward count as {0} and the qualification target as {1}.
                if (true == resQuest.bComplete)
                {
                    DetailTarget = Localization.Get("Complete");
                }
                else
                {
                    // Utility.Game.stringBuilder is shared, so it is emptied before and after each
                    // use.
                    Utility.Game.stringBuilder.Length = 0;
                    Utility.Game.stringBuilder.AppendFormat(Localization.Get("RewardCount"), resQuest.RewardCount.ToString(), resQuest.Qualification.ToString());
                    DetailTarget = Utility.Game.stringBuilder.ToString();
                    Utility.Game.stringBuilder.Length = 0;
                }

                int iItemRes = ResMsg.ItemIndex;
                ItemRes IRes = ResouceManager.instance.GetResItem(iItemRes);
                // The reward text is the localized EventReward label, a colon, and the name of the
                // item referenced by the quest's message resource.
                string Reward = Localization.Get("EventReward") + " : " + IRes.ItemName;

                sc.Init(gameObject);
                sc.SetData(resQuest.Index, resQuest.Desc, Reward, resQuest.Qualification, resQuest.bComplete);
                AchieveItem.Add(sc);
            }
        }

        // 다시 정렬.
        AchieveTable.Reposition();
        // 패널 조절.
        PNAchieveList.ResetPosition();
    }

    /// <summary>
    /// Pushes the current progress into each bound row. A quest with no entry in QuestList gets 0
    /// from GetQuestCount.
    /// </summary>
    private void UpdateQuestInfo()
    {
        for (int i = 0; i < AchieveItem.Count; ++i )
        {
            EventDungeonAchieveItemInfo sc = AchieveItem[i];
            if(sc != null)
            {
                int iCount = GetQuestCount(sc.QuestIndex);
                sc.UpdateInfo(iCount);
            }
        }
    }

    // 입장시 보내는 프로토콜.
    void AckDungeonInfo(int iErrorCode)
    {
        // Reached from the event-info reply or directly from OpenUI. On success it copies the
        // clear and max counts into the fields and the remaining-count label. Either way it goes
        // on to the quest step.
        if (0 == iErrorCode)
        {
            WebProtocol_EventDungeon Cs_EventDungeon = (WebProtocol_EventDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventDungeon));

            if (null != Cs_EventDungeon)
            {
                iCount_Clear = Cs_EventDungeon.iClearCount;
                iCount_Max = Cs_EventDungeon.iMaxCount;

                Utility.Game.stringBuilder.Length = 0;
                // EventClearCount gets the clear count as {0} and the max as {1}, for example 2
                // and 5.
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("EventClearCount"), iCount_Clear.ToString(), iCount_Max.ToString());

                LBRemainedCount.text = Utility.Game.stringBuilder.ToString();

                Utility.Game.stringBuilder.Length = 0;
            }
        }
        else
        {
        }

        // Right after a battle, fresh quest info is requested. Otherwise AckQuestReward(0)
        // rebuilds from whatever the quest protocol currently holds.
        if (IsEnterMap)
        {
            RequestQuestReward();
            IsEnterMap = false;
        }
        else
        {
            AckQuestReward(0);
        }
    }

    /// <summary>
    /// Does nothing when the protocol is missing or already requesting, so the table rebuild in
    /// AckQuestReward is skipped in that case.
    /// </summary>
    private void RequestQuestReward()
    {
        // 퀘스트 정보.
        WebProtocol_QuestGetInfo Cs_Quest = (WebProtocol_QuestGetInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_QuestGetInfo));
        if (null != Cs_Quest && false == Cs_Quest.bIsRequesting)
        {
            Cs_Quest.Request(AckQuestReward, AckQuestReward);
        }
    }

    /// <summary>
    /// Copies the SQEvent entries out of the protocol's list, then empties that list, so each
    /// reply's entries are consumed once. The table is rebuilt and refreshed only on success.
    /// </summary>
    private void AckQuestReward(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            WebProtocol_QuestGetInfo Cs_Quest = (WebProtocol_QuestGetInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_QuestGetInfo));
            if (null != Cs_Quest)
            {
                QuestList.Clear();
                for (int i = 0; i < Cs_Quest.QuestList.Count; ++i)
                {
                    if( Cs_Quest.QuestList[i].type == ResQuest.EQuestType.SQEvent )
                        QuestList.Add(Cs_Quest.QuestList[i]);
                }
                Cs_Quest.QuestList.Clear();
            }
            ResetQuestItem();
            UpdateQuestInfo();
        }
        else
        {
        }
    }

    /// <summary>
    /// Linear search for the first entry with a matching QuestIdx; returns its Qualification, or 0
    /// when none matches. For example, an entry with QuestIdx 5003 and Qualification 2 gives 2 for
    /// 5003.
    /// </summary>
    private int GetQuestCount(int iIndex)
    {
        int iCount = 0;
        for( int i = 0; i < QuestList.Count; ++i )
        {
            if( QuestList[i].QuestIdx == iIndex )
            {
                iCount = QuestList[i].Qualification;
                break;
            }
        }

        return iCount;
    }
    #endregion
    #region Base Override Method
    /// <summary>
    /// Only hides the object. Fields such as the difficulty, the map index and bGoInventory carry
    /// over to the next OpenUI.
    /// </summary>
    public override void OnCloseUI()
    {
        gameObject.SetActive(false);
    }
    #endregion    
    #region Cache UI Callback
    /// <summary>
    /// Entry is refused, in this order, when the event is not on and when the clear limit is
    /// reached. Otherwise the hero and item capacity check decides.
    /// </summary>
    public void OnClick_Enter()
    {
        // 열려있는 이벤트가 없다면
        if( Singleton<AccountInfo>.instance.eventState != AccountInfo.EEventDungeonState.Event_On )
        {
            string StrFeature = Localization.Get("EventDungeonNotice05");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, StrFeature, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // For example, a max of 5 and 5 clears blocks entry with a message showing 5.
        if (iCount_Max <= iCount_Clear)
        {
            string temp = string.Format(Localization.Get("EventDungeonNotice04"), iCount_Max.ToString());
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, temp, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // When the check returns true, the popup opens here. The two callbacks passed in are the
        // other paths that can open it.
        if(Utility.Game.CheckFullHeroAndItem(MessageBoxCallBack_FullHero, MesssageBoxCallBack_FullEquipment))
        {
            Singleton_PrefabUI<PopupUI_SelectPartyAndEvent>.instance.OpenPopupWindow(iSelectMapIdx, eDungeonLevel, CallBackGameStart);
            bGoInventory = false;
        }
    }

    /// <summary>
    /// Confirming opens the popup anyway. Declining switches to the hero screen and sets
    /// bGoInventory, so the next OpenUI keeps the current selection.
    /// </summary>
    void MessageBoxCallBack_FullHero(bool bResult)
    {
        if (bResult)
        {
            Singleton_PrefabUI<PopupUI_SelectPartyAndEvent>.instance.OpenPopupWindow(iSelectMapIdx, eDungeonLevel, CallBackGameStart);
        }
        else
        {
            MainCtrl.ButtonClick_Hero();
            bGoInventory = true;
        }
    }

    /// <summary>
    /// Same pattern as the hero prompt, but declining goes to the item screen.
    /// </summary>
    void MesssageBoxCallBack_FullEquipment(bool bResult)
    {
        if (bResult)
        {
            Singleton_PrefabUI<PopupUI_SelectPartyAndEvent>.instance.OpenPopupWindow(iSelectMapIdx, eDungeonLevel, CallBackGameStart);
        }
        else
        {
            MainCtrl.OnClickItemMng();
            bGoInventory = true;
        }
    }

    /// <summary>
    /// Popup result handler. On true it re-requests event info before entering; it does nothing if
    /// the protocol is missing or busy.
    /// </summary>
    public void CallBackGameStart(bool bResult)
    {

        if(bResult == true)
        {
            WebProtocol_EventDungeon Cs_EvnetDungeon = (WebProtocol_EventDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventDungeon));

            if(null != Cs_EvnetDungeon && false == Cs_EvnetDungeon.bIsRequesting)
            {
                Cs_EvnetDungeon.reqType = WebProtocol_EventDungeon.ReqType.EventInfo;
                Cs_EvnetDungeon.Request(Ack_EventDungeon, Ack_EventDungeon);
            }
        }
    }

    /// <summary>
    /// Stores the chosen difficulty on the protocol and rechecks that the event is on. It then sets
    /// spawn, scene and loading info for the selected map before asking the server to start.
    /// </summary>
    void Ack_EventDungeon(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            WebProtocol_EventDungeon Cs_EventDungeon = (WebProtocol_EventDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventDungeon));
            if (null != Cs_EventDungeon)
            {
                Cs_EventDungeon.iDifficulty = (int)eDungeonLevel;
            }

            if (Singleton<AccountInfo>.instance.eventState != AccountInfo.EEventDungeonState.Event_On)
            {
                string StrFeature = Localization.Get("EventDungeonNotice05");
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, StrFeature, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return;
            }

            ResMap resMap = ResouceManager.instance.GetResMap(iSelectMapIdx);
            if (null == resMap)
                return;

            // Map, spawn and loading data are all set before the start request, so they are in
            // place when NetworkCallBack_Start loads the Loading scene.
            Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

            Singleton<SpawnManager>.instance.SetSpawnData(resMap.SpawnIndex);
            SceneController.SetMapInfo(resMap, SceneController.EBattleMode.EventDungeon);
            LoadingController.SetLoadSceneInfo(resMap);

            RequestStoryModeStart();
        }
        else
        {
        }
    }

    void RequestStoryModeStart()
    {
        WebProtocol_StoryMode_Start protocol = (WebProtocol_StoryMode_Start)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start));
        if (null != protocol)
        {
            protocol.friendUID = string.Empty;
            protocol.Request(NetworkCallBack_Start, NetworkCallBack_Start);
        }
    }

    /// <summary>
    /// On success, loads the Loading scene and raises IsEnterMap for the lobby's next
    /// AckDungeonInfo. An error code leaves the screen as it is.
    /// </summary>
    void NetworkCallBack_Start(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            Application.LoadLevel("Loading");
            IsEnterMap = true;
        }
        else
        {
        }
    }

    /// <summary>
    /// Each difficulty handler sets the level (which moves the mark) and resolves that level's map
    /// index. It then refreshes the monster list and the enter button, in that order, because both
    /// refreshes read the new values.
    /// </summary>
    public void OnClick_VeryHard()
    {
        DungeonLevel = ResEventDungeon.EDifficulty.VeryHard;

        DefaultDungeonLevel = eDungeonLevel;

        iSelectMapIdx = ResouceManager.instance.GetEventDungeonMapIndex((int)DungeonLevel);
        UpdateBossDeck();
        UpdateStartState();
    }

    public void OnClick_Hard()
    {
        DungeonLevel = ResEventDungeon.EDifficulty.Hard;

        DefaultDungeonLevel = eDungeonLevel;

        iSelectMapIdx = ResouceManager.instance.GetEventDungeonMapIndex((int)DungeonLevel);
        UpdateBossDeck();
        UpdateStartState();
    }

    public void OnClick_Normal()
    {
        DungeonLevel = ResEventDungeon.EDifficulty.Normal;

        DefaultDungeonLevel = eDungeonLevel;

        iSelectMapIdx = ResouceManager.instance.GetEventDungeonMapIndex((int)DungeonLevel);
        UpdateBossDeck();
        UpdateStartState();
    }

    public void OnClick_Easy()
    {
        DungeonLevel = ResEventDungeon.EDifficulty.Easy;

        DefaultDungeonLevel = eDungeonLevel;

        iSelectMapIdx = ResouceManager.instance.GetEventDungeonMapIndex((int)DungeonLevel);
        UpdateBossDeck();
        UpdateStartState();
    }

    public void OnClick_VeryEasy()
    {
        DungeonLevel = ResEventDungeon.EDifficulty.VeryEasy;
        DefaultDungeonLevel = eDungeonLevel;

        iSelectMapIdx = ResouceManager.instance.GetEventDungeonMapIndex((int)DungeonLevel);
        UpdateBossDeck();
        UpdateStartState();
    }
    #endregion

    #region UI Update
    /// <summary>
    /// Reads iSelectMapIdx, so it must run after the index has been set.
    /// </summary>
    void UpdateBossDeck()
    {
        // Map 해당 디파라서 보스와 일반 몬스터 리스트를 셋팅해준다.
        // 여기선 monster Info를 셋팅한다.

        BossDeckInfo.SetMap(iSelectMapIdx);
    }

    /// <summary>
    /// Copies the selected level button's isEnabled onto the enter button, using the same
    /// difficulty-minus-one slot as DungeonLevel.
    /// </summary>
    void UpdateStartState()
    {
        if(BtLevelList[(int)DungeonLevel-1].isEnabled == true)
        {
            BtEnterDungeon.UpdateColor(true);
            BtEnterDungeon.isEnabled = true;
        }
        else
        {
            BtEnterDungeon.UpdateColor(true);
            BtEnterDungeon.isEnabled = false;          
        }       
    }
    #endregion
}
