/*
 * Runs a guild-versus fortress screen where the player views a fortress's guardians, edits an
 * arena party deck and launches a battle. Start finds child widgets by hierarchy path, wires seven
 * party buttons into an ArenaFormationCtrl, keeps the shared WebProtocol_GuildVSInGame and hides
 * the object. OpenUI may show a pending destroy-score popup and refresh data from the server, then
 * ResetUI fills the labels, sets the start button state and feeds a sorted guardian list to a
 * virtual list through create and update callbacks. EnterArenaMap begins a chain of popups that
 * ends in choosing a map, sending a GuildVSStart request and loading the battle scene. The shared
 * Utility.Game.stringBuilder is cleared before and after each use, and guardianInfoList's sorted
 * order is the index space for the list callbacks and NotifyInfoView.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModeGuildVSArenaUI : MainUIParent
{
    /// <summary>
    /// Root object of this UI, set in Start; hidden and shown as a whole, and handed to child
    /// widgets as their parent.
    /// </summary>
    private GameObject cachedGameObject;
    private UILabel LbRank;
    private UILabel LbBattlePoint;
    private UILabel LbWinCount;
    private UILabel LbBattleCount;
    private UIButton BtModeStart;
    private UILabel LbButtonShow;

    private UILabel LbGuardListTitle;
    private UIDraggablePanelEx DragGuardList;
    private GameObject RootGuardList;

    private HeroInfo SelectedHeroInfo;

    /// <summary>
    /// Owns the seven party slot buttons and the deck manager; most deck actions on this screen are
    /// forwarded to it.
    /// </summary>
    private ArenaFormationCtrl arenaFormationCtrl = new ArenaFormationCtrl();
    /// <summary>
    /// Rebuilt on every ResetUI from either our or their guardian array; list item indexes refer to
    /// this list after sorting.
    /// </summary>
    private List<WebProtocol_GuildVSInGame.SGuardianInfo> guardianInfoList = new List<WebProtocol_GuildVSInGame.SGuardianInfo>();
    /// <summary>
    /// Shared protocol object whose fields hold server results; it is read here and also written
    /// before requests.
    /// </summary>
    private WebProtocol_GuildVSInGame guildVSInGame;

    /// <summary>
    /// Ranked guardians come first in ascending rank, and guardians with Rank 0 go last; ties, and
    /// all unranked guardians, are ordered by user name. Example: (3,"b"), (0,"a"), (1,"c"),
    /// (3,"a") sorts to (1,"c"), (3,"a"), (3,"b"), (0,"a"). The same UID always compares equal.
    /// </summary>
    private int GuardianInfoSortDelegate(WebProtocol_GuildVSInGame.SGuardianInfo h1, WebProtocol_GuildVSInGame.SGuardianInfo h2)
    {
        if (h1.UID == h2.UID) return 0;
        if (h1.Rank == 0 && h2.Rank == 0) return string.Compare(h1.UserName, h2.UserName);
        if (h1.Rank == 0) return 1;
        if (h2.Rank == 0) return -1;
        if (h1.Rank < h2.Rank) return -1;
        if (h1.Rank > h2.Rank) return 1;
        return string.Compare(h1.UserName, h2.UserName);
    }

    void Start()
    {
        cachedGameObject = this.gameObject;

        // Widgets are found by fixed paths in the prefab; if a node is renamed, the chained calls
        // hit a null reference here in Start.
        Transform LbInfo = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/SharedHero_Desc/LBHeroModeInfoSet");
        LbRank = LbInfo.FindChild("LbRank").GetComponent<UILabel>();
        LbBattlePoint = LbInfo.FindChild("LbBattleScore").GetComponent<UILabel>();
        LbBattleCount = LbInfo.FindChild("LbCount").GetComponent<UILabel>();
        LbWinCount = LbInfo.FindChild("LbWinCount").GetComponent<UILabel>();

        BtModeStart = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/SharedHero_Desc/BT_ModeStartButton").GetComponent<UIButton>();

        LbButtonShow = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/Formation/BtViewHero/Label").GetComponent<UILabel>();

        arenaFormationCtrl.RootDeckMng = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/RootDeckMng").GetComponent<ArenaDeckMng>();

        Transform ArenaParty = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/Formation/Panel");
        // The builder is shared across the game, so it is emptied before it is used to build slot
        // names.
        Utility.Game.stringBuilder.Length = 0;
        // Slots are named ArenaParty00 to ArenaParty06; the D2 format pads the index, so i = 3
        // gives "ArenaParty03".
        for (int i = 0; i < 7; ++i)
        {
            Utility.Game.stringBuilder.AppendFormat("ArenaParty{0:D2}", i);
            arenaFormationCtrl.ArenaParty[i] = ArenaParty.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UIArenaPartyButton>();
            // Cleared each pass so the next name does not build on the previous one.
            Utility.Game.stringBuilder.Length = 0;
        }
        // Init runs only after RootDeckMng and all seven ArenaParty entries are assigned.
        arenaFormationCtrl.Init(cachedGameObject);

        RootGuardList = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/RootHeroModeList").gameObject;
        DragGuardList = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/RootHeroModeList/PN_GuardList").GetComponent<UIDraggablePanelEx>();
        LbGuardListTitle = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/RootHeroModeList/LB_Title").GetComponent<UILabel>();
        guildVSInGame = (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));

        // The screen starts hidden; ResetUI makes it visible once data is ready.
        cachedGameObject.SetActive(false);
    }

    public void OpenUI()
    {
        // A nonzero score from destroying a fortress is announced once and then zeroed below, so
        // reopening the UI does not repeat the popup.
        if (guildVSInGame.fortressDestroyScoreByMe > 0)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSIamDestroyFortressMessage"),
                                                    guildVSInGame.FortressNum, guildVSInGame.fortressDestroyScoreByMe);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                    Utility.Game.stringBuilder.ToString(),
                                                                    null, null, null, null,
                                                                    TextAlignment.Center,
                                                                    "Sound_Ui_lobby_button_click");

            Utility.Game.stringBuilder.Length = 0;

            guildVSInGame.fortressDestroyScoreByMe = 0;
        }

        // The info check time is reset to the default value before checking whether the fortress
        // data needs a refresh.
        Singleton<AccountInfo>.instance.RefreshGuildVSInfoCheckTime = Utility.Game.DEFAULT_DATE_TIME;
        if (Singleton<AccountInfo>.instance.IsRefreshTimeGuildVSFortress() == true)
        {
            WebProtocol_GuildVSInGame proGuildVSBattle = (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));
            proGuildVSBattle.reqType = WebProtocol_GuildVSInGame.ReqType.GuildVSReady;
            // The same callback handles success and failure; only error code 0 rebuilds the
            // screen, so a failed request leaves it as it was.
            proGuildVSBattle.Request(AckGuildVSArenaEnter, AckGuildVSArenaEnter);
        }
        else
        {
            // No refresh is needed, so the screen is rebuilt at once from the cached data.
            AckGuildVSArenaEnter(0);
        }

        // A static hook, so any guard list item's info action reaches NotifyInfoView with that
        // item's list index.
        UISimpleGuildVSGuardItem.NotifyInfoView = new UISimpleGuildVSGuardItem.deleNotifyInfoView(NotifyInfoView);
    }

    private void AckGuildVSArenaEnter(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            ResetUI();
        }
    }

    /// <summary>
    /// Rebuilds the whole screen from guildVSInGame. It must run after the server data is in place,
    /// because the list count and the labels are read from it.
    /// </summary>
    public void ResetUI()
    {
        cachedGameObject.SetActive(true);

        Singleton_PrefabUI<ArenaPartyFormation>.instance.SetParentUI(cachedGameObject);

        arenaFormationCtrl.UpdatePartyDeck();
        UpdateShowButton();
        UpdateBattleInfo();

        Utility.Game.stringBuilder.Length = 0;
        // For an enemy fortress, the start button is enabled only during play time and while
        // BattleCount is below the maximum; for our own fortress it is always disabled.
        if (guildVSInGame.bIsTheirFortress == true)
        {
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSTheirGuardList"), guildVSInGame.FortressNum);

            if (Singleton<AccountInfo>.instance.IsGuildVSPlayTime() == true &&
                guildVSInGame.modeInfo.BattleCount < Utility.Game.GUILD_VS_MAX_BATTLE_COUNT)
            {
                BtModeStart.enabled = true;
                BtModeStart.SetState(UIButtonColor.State.Normal, true);
            }
            else
            {
                BtModeStart.enabled = false;
                BtModeStart.SetState(UIButtonColor.State.Disabled, true);
            }
        }
        else
        {
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSOurGuardList"), guildVSInGame.FortressNum);

            BtModeStart.enabled = false;
            BtModeStart.SetState(UIButtonColor.State.Disabled, true);
        }
        LbGuardListTitle.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        // Cleared so repeated resets do not add the same guardians twice.
        guardianInfoList.Clear();
        if (guildVSInGame.bIsTheirFortress == true)
        {
            // Only the first TheirGuardianListCount entries are copied; the count field, not the
            // array length, bounds the list.
            for (int i = 0; i < guildVSInGame.TheirGuardianListCount; ++i)
            {
                guardianInfoList.Add(guildVSInGame.TheirGuardianList[i]);
            }

            WebProtocol_GuildVSLobby proGuildVSLobby = (WebProtocol_GuildVSLobby)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby));
            // FortressNum is 1-based and the HP list is 0-based, so fortress 1 reads element 0;
            // the value is stored as the enemy fortress HP at the start of the game.
            guildVSInGame.resultInfo.TheirFortressHPByGameStart = proGuildVSLobby.TheirGuildFortressHPList[guildVSInGame.FortressNum - 1];
        }
        else
        {
            for (int i = 0; i < guildVSInGame.OurGuardianListCount; ++i)
            {
                guardianInfoList.Add(guildVSInGame.OurGuardianList[i]);
            }
        }
        // Sorted before Init so that the indexes passed to the callbacks match the displayed
        // order.
        guardianInfoList.Sort(GuardianInfoSortDelegate);
        DragGuardList.Init(guardianInfoList.Count, NotifyUpdateGuardList, NotifyCreateGuardList);
    }

    /// <summary>
    /// Only hides the screen; the cached list and protocol data stay until the next ResetUI.
    /// </summary>
    public override void OnCloseUI()
    {
        cachedGameObject.SetActive(false);
    }

    //받아오는 대로 리스트 갱신
    private void NotifyUpdateGuardList(UIListItem item, int index)
    {
        UISimpleGuildVSGuardItem clsDeck = item.Target.GetComponent<UISimpleGuildVSGuardItem>();
        if (clsDeck != null)
        {
            WebProtocol_GuildVSInGame.SGuardianInfo sGuardianInfo = guardianInfoList[index];
            clsDeck.SetData(sGuardianInfo.UserName,
                            sGuardianInfo.ResID,
                            sGuardianInfo.UserLevel,
                            sGuardianInfo.ArenaGrade,
                            sGuardianInfo.Rank,
              	            sGuardianInfo.RankPer);
        }
    }

    /// <summary>
    /// Runs once per created row to give the item this screen's root object.
    /// </summary>
    private void NotifyCreateGuardList(UIListItem item)
    {
        UISimpleGuildVSGuardItem clsGuildDonationItem = item.Target.GetComponent<UISimpleGuildVSGuardItem>();
        if (clsGuildDonationItem != null)
        {
            clsGuildDonationItem.InitUI(cachedGameObject);
        }
    }

    /// <summary>
    /// The label names the view the button will switch to: while the guard list is showing it
    /// offers the hero view, and otherwise it offers the guardian list.
    /// </summary>
    private void UpdateShowButton()
    {
        if (RootGuardList.activeSelf == true)
        {
            LbButtonShow.text = Localization.Get("FriendVisitHeroView");
        }
        else
        {
            LbButtonShow.text = Localization.Get("GuildVSGuardShow");
        }
    }

    /// <summary>
    /// Fills the four stat labels from modeInfo using localized format strings. Remaining entries
    /// are the maximum minus BattleCount; with a maximum of 5 and 2 battles used, the count label
    /// gets 3 and 5.
    /// </summary>
    private void UpdateBattleInfo()
    {
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildTowerMemberRank"), guildVSInGame.modeInfo.Rank);
        LbRank.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("Score"), guildVSInGame.modeInfo.Score);
        LbBattlePoint.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("Counting"), guildVSInGame.modeInfo.WinCount);
        LbWinCount.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("TowerEnterCount")
                                                , Utility.Game.GUILD_VS_MAX_BATTLE_COUNT - guildVSInGame.modeInfo.BattleCount
                                                , Utility.Game.GUILD_VS_MAX_BATTLE_COUNT);
        LbBattleCount.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// These public methods only pass calls through to arenaFormationCtrl.
    /// </summary>
    public void SelectArenaPartySlot(HeroInfo hInfo)
    {
        arenaFormationCtrl.SelectArenaPartySlot(hInfo);
    }

    public void SelectArenaParty(int SlotNum)
    {
        arenaFormationCtrl.SelectArenaParty(SlotNum);
    }

    public void DeActiveArrow()
    {
        arenaFormationCtrl.DeActiveArrow();
    }

    public void SetSelectHeroInfo(HeroInfo hInfo)
    {
        arenaFormationCtrl.SetSelectHeroInfo(hInfo);
    }

    public void ActiveArrow()
    {
        arenaFormationCtrl.ActiveArrow();
    }

    public void OnClickHeroView()
    {
        OnClick_Show();
    }

    /// <summary>
    /// The deck manager and the guard list are mutually exclusive, so exactly one of them is active
    /// after each click.
    /// </summary>
    public void OnClick_Show()
    {
        if (RootGuardList.activeSelf == true)
        {
            arenaFormationCtrl.RootDeckMng.gameObject.SetActive(true);
            RootGuardList.SetActive(false);
        }
        else
        {
            arenaFormationCtrl.RootDeckMng.gameObject.SetActive(false);
            RootGuardList.SetActive(true);
        }

        UpdateShowButton();
    }

    /// <summary>
    /// Checks run in order (battles left, play time, then all seven arena deck slots filled). The
    /// first check that fails shows its popup and stops, and only when all pass does the formation
    /// select window open.
    /// </summary>
    public void OnClick_ModeArenaStart()
    {
        if (guildVSInGame.modeInfo.BattleCount >= Utility.Game.GUILD_VS_MAX_BATTLE_COUNT)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                     Localization.Get("ArenaLowCount"),
                                                                     null, null, null, null,
                                                                     TextAlignment.Center,
                                                                     "Sound_Ui_lobby_button_click");
            return;
        }

        if (Singleton<AccountInfo>.instance.IsGuildVSPlayTime() == false)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                     Localization.Get("GuildVSErrorModeStart"),
                                                                     null, null, null, null,
                                                                     TextAlignment.Center,
                                                                     "Sound_Ui_lobby_button_click");
            return;
        }

        // Any empty slot among the seven arena deck positions blocks the start.
        for (int i = 0; i < 7; ++i)
        {
            HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(EDeckType.Arena, i);
            if (hInfo == null)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                        Localization.Get("ErrorArenaHeroNum"),
                                                                        null, null, null, null,
                                                                        TextAlignment.Center,
                                                                        "Sound_Ui_lobby_button_click");
                return;
            }
        }

        arenaFormationCtrl.OpenFormationSelectWindow();
    }

    /// <summary>
    /// Forces the deck view no matter which view was showing, then updates the toggle label.
    /// </summary>
    public void OpenHeroDeckPanel()
    {
        arenaFormationCtrl.RootDeckMng.gameObject.SetActive(true);
        RootGuardList.SetActive(false);
        UpdateShowButton();
    }

    /// <summary>
    /// Opens the guardian list for the player's own fortress number from the lobby protocol;
    /// confirming it continues in MessageBoxGuardianList.
    /// </summary>
    public void EnterArenaMap()
    {
        WebProtocol_GuildVSLobby proGuildVSLobby = (WebProtocol_GuildVSLobby)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby));
        Singleton_PrefabUI<PopupUI_GuardianList>.instance.OpenWindow(proGuildVSLobby.MyFortressNum,
                                                                     MessageBoxGuardianList);
    }

    /// <summary>
    /// On success, mapIndex (set in MessageBoxGuildVSChoose) is parsed and looked up; if no map
    /// matches, the method returns without loading anything. On error, the fortress check time is
    /// reset and the screen is reopened through OpenUI.
    /// </summary>
    private void AckGuildVSStart(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            ResMap resMap = ResouceManager.instance.GetResMap(int.Parse(guildVSInGame.mapIndex));
            if (resMap == null)
            {
                return;
            }

            SceneController.SetMapInfo(resMap, SceneController.EBattleMode.GuildVS);
            LoadingController.SetLoadSceneInfo(resMap);
            // Map info and battle mode must be set before the Loading scene starts, because the
            // load reads them.
            Application.LoadLevel("Loading");
        }
        else
        {
            Singleton<AccountInfo>.instance.RefreshGuildVSFortressCheckTime = Utility.Game.DEFAULT_DATE_TIME;
            OpenUI();
        }
    }

    /// <summary>
    /// Cancelling the guardian list ends the chain here; confirming opens the choose popup.
    /// </summary>
    private void MessageBoxGuardianList(bool bResult)
    {
        if (bResult == true)
        {
            Singleton_PrefabUI<PopupUI_GuildVSChoose>.instance.OpenWindow(0, 1, MessageBoxGuildVSChoose);
        }
    }

    private void MessageBoxGuildVSChoose(bool bResult)
    {
        if (bResult == true)
        {
            WebProtocol_GuildVSLobby proGuildVSLobby = (WebProtocol_GuildVSLobby)Singleton<WebClientController>.
                instance.GetProtocol(typeof(WebProtocol_GuildVSLobby));
            if (proGuildVSLobby != null)
            {
                // With d = GuildFortressLevel - FortressNum + 1 and M the maximum fortress count:
                // d >= M picks "1005", d >= M - 1 picks "1004", and anything lower picks "1003".
                // With M = 5 and level 5, fortress 1 gives d = 5 ("1005"), fortress 2 gives 4
                // ("1004") and fortress 3 gives 3 ("1003").
                if (proGuildVSLobby.GuildFortressLevel - guildVSInGame.FortressNum + 1 >= Utility.Game.GUILD_VS_MAX_FORTRESS_COUNT)
                {
                    guildVSInGame.mapIndex = "1005";
                }
                else if (proGuildVSLobby.GuildFortressLevel - guildVSInGame.FortressNum + 1 >= Utility.Game.GUILD_VS_MAX_FORTRESS_COUNT - 1)
                {
                    guildVSInGame.mapIndex = "1004";
                }
                else
                {
                    guildVSInGame.mapIndex = "1003";
                }

                // mapIndex is stored on the protocol before the request because AckGuildVSStart
                // reads it back after the reply.
                guildVSInGame.reqType = WebProtocol_GuildVSInGame.ReqType.GuildVSStart;
                guildVSInGame.Request(AckGuildVSStart, AckGuildVSStart);
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// The index comes from a guard item and refers to the sorted guardianInfoList; that guardian's
    /// UID becomes the user to fetch.
    /// </summary>
    private void NotifyInfoView(int index)
    {
        WebProtocol_ArenaGetUserInfo proArenaGetUserInfo = (WebProtocol_ArenaGetUserInfo)Singleton<WebClientController>.
            instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo));
        if (proArenaGetUserInfo != null)
        {
            WebProtocol_GuildVSInGame.SGuardianInfo sUserInfo = guardianInfoList[index];
            proArenaGetUserInfo.getUserSeq = sUserInfo.UID;
            proArenaGetUserInfo.Request(AckArenaGetUserInfo, AckArenaGetUserInfo);
        }
    }

    /// <summary>
    /// Nothing is shown on an error code. On success every returned hero is added to the friend
    /// hero view before the window opens, and an empty hero list shows a notice instead.
    /// </summary>
    private void AckArenaGetUserInfo(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            WebProtocol_ArenaGetUserInfo proArenaGetUserInfo = (WebProtocol_ArenaGetUserInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo));
            if (proArenaGetUserInfo != null)
            {
                if (proArenaGetUserInfo.heroList.Count > 0)
                {
                    for (int i = 0; i < proArenaGetUserInfo.heroList.Count; ++i)
                    {
                        Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.AddHeroInfo(proArenaGetUserInfo.heroList[i]);
                    }
                    Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.OpenWindow(
                        PopupUI_FriendHeroView.UIType.Guardian,
                        proArenaGetUserInfo.getUserSeq,
                        null);
                }
                else
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                            Localization.Get("NoticeNoHero"),
                                                                            null, null, null, null,
                                                                            TextAlignment.Center,
                                                                            "Sound_Ui_lobby_button_click");
                }
            }
        }
    }
}
