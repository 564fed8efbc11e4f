/*
 * Runs the main lobby scene. It finds every sub-screen under the UI camera and hides it, shows up
 * to four 3D hero models for the current deck, and switches screens through the static
 * ScreenChanger stack. Each stack entry pairs a screen state with an ActiveDelegate method of this
 * class, which is called with true to show that screen and false to hide it. Because the stack is
 * static and outlives the scene, Awake rebinds its entries to the new instance by method name, and
 * Start then shows whatever screen is on top. A chain of server callbacks (daily check, newbie
 * timer, buffs, friends, boss check, story quests) ends by setting GetDataState to SuccessGetData,
 * which Update turns into Complete and one-time lobby work.
 */
using System;
using System.Reflection;
using System.Linq;
using UnityEngine;

/// <summary>
/// Main Lobby
/// </summary>
public class MainLobbyController : MonoBehaviour
{
    /// <summary>
    /// Progress of the lobby's startup data. Awake sets RequestData. SuccessGetData is set by
    /// AckCheckVersion at the end of the request chain, by AckDailyCheck when only the first
    /// tutorial runs, or by GetSequenceServerData when the web client is unusable. Update then
    /// moves it to Complete after its one-time work. None is only the value before the first Awake.
    /// </summary>
    public enum EGetDataState
    {
        None = 0,
        Complete,
        RequestData,
        SuccessGetData,
    }
    /// <summary>
    /// Static, so it keeps its value across scene loads, but Awake resets it to RequestData each
    /// time the lobby scene starts. SetActiveLobbyUI refreshes global buffs itself only after this
    /// reads Complete; before that, Update performs the first refresh.
    /// </summary>
    public static EGetDataState GetDataState = EGetDataState.None;
    
    /// <summary>
    /// Found in Start under the UI camera. Many SetActive methods switch it together with their
    /// screen, so it shows behind those sub-screens and hides when they close. The first it touches
    /// is SetActiveModeUI(false), called during Start.
    /// </summary>
    public GameObject BackPanel = null;
    /// <summary>
    /// Waiting indicator looked up in Awake. Update hides it once the startup data has arrived.
    /// </summary>
    private GameObject lobbyIndicator = null;

    /// <summary>
    /// Map index of the last story battle started by RequestStoryModeStart, kept static so it
    /// survives the trip to the battle scene. When the restored top screen is not the lobby, Update
    /// reopens the party popup for this map. Showing the lobby screen resets it to 0 before Update
    /// checks it, so no retry popup appears over the lobby itself.
    /// </summary>
    public static int iRetryMapIndex = 0;

    #region UI Variables
    private LobbyUI lobbyUI = null;
    /// <summary>
    /// New-mark sprites on the message-box button and the quest button. RefreshMsgInfo,
    /// AckCallMainLobby, AckStoryQuestGetInfo and SetLobbyStoryQuestIcon switch them on and off.
    /// StoryQuestNewMark can be looked up again if it is missing.
    /// </summary>
    private GameObject MsgBoxNewMark = null;
    private GameObject StoryQuestNewMark = null;
    private UIStickerManager StickerMng = null;
    private GlobalBuffController GlobalBuffCont = null;
    
    private ModeUI modeUI = null;
    private NormalModeUI normalModeUI = null;
    public ModeHeroUI modeHeroUI = null;
    public ModeChampLeagueUI modeChampLeagueUI = null;
    private ModeWeeklyDungeonUI modeWeeklyDungeonUI = null;
    private AntiqueModeUI ModeAntiqueUI = null;
    private InfiniteTowerUI ModeInfiniteTowerUI = null;
    
    public DeckManager DeckMgrUI = null;
    private HeroEnchantManager HeroEnchantMgrUI = null;
    private HeroCombineManager HeroCombineMgrUI = null;
    private HeroChangeExpUI heroChangeExpUI = null;
    private HeroTranscendManager HeroTranscendMgrUI = null;
    private HeroTranscendImmortalManager HeroTranscendImmortalUI = null;
    private ImmortalEnchantMng ImmortalEnchantUI = null;
    private BadgeCombineManager BadgeCombineUI = null;
    
    private HeroBookUI herobook = null;
    public ShopUI shop = null;
    public GuildUI guild = null;
    private FriendMngUI friend = null;
    private ModeDominionUI modeDominionUI = null;
    private GuildVSUI guildVS = null;
    private ModeGuildVSArenaUI guildVSArenaUI = null;
    private ArenaSquadMngUI arenaSquadMngUI = null;
    
    private ItemMngUI ItemMngUI = null;
    private ItemMngUI_Enchant ItemEnchantUI = null;
    private ItemMngUI_Smelt ItemSmeltUI = null;
    
    private CostumeUIMng CostumeUI = null;

    private EventDungeonUIMng EventDungeonUI = null;

    private ModeSpaceCreviceUIMng ModeSCUI = null;

    private TreasureStoreUIManager TreasureStoreUI = null;

    private QuestUIMng QuestUI = null;

    private ModeDroiyanAttackUIMng ModeDroiyanAttackUI = null;
    private ModeDroiyanAttackDeckUIMng ModeDroiyanAttackDeckUI = null;
    
    private HallOfFrameUI hallOfFrameUI = null;
    private GameObject TopUserInfoUI = null;
    public UILabel LbTopInfoTitle = null;

    /// <summary>
    /// The four display slots, one per deck slot. Every per-slot array here is indexed by the same
    /// slot number, 0 to 3. DisplayPoint is filled in Start, and Models holds the spawned hero
    /// models. The three effect arrays keep what SetActiveEffect attached, so UpdateCurrentDeck and
    /// SetActiveLobbyUI can detach and hide those effects later.
    /// </summary>
    public GameObject[] DisplayPoint = new GameObject[4];
    public GameObject[] Models = new GameObject[4];
    public GameObject[] TranscendEffect = new GameObject[4];
    public GameObject[] Transcend2ndEffect = new GameObject[4];
    public GameObject[] SoulMasterEffect = new GameObject[4];

    /// <summary>
    /// Info panel for each display slot. UpdateCurrentDeck hides a panel when its deck slot is
    /// empty and fills it with level, enchant, name and grade otherwise.
    /// </summary>
    private UILobby_UnitInfo[] UnitInfos = new UILobby_UnitInfo[4];
    
    /// <summary>
    /// Created in Awake from a prefab. Every push and pop of a sub-screen in this class goes
    /// through it.
    /// </summary>
    public ScreenChanger screenChanger = null;
    /// <summary>
    /// Lets Update start the fade-in on its first frame only. That frame returns early, so input
    /// and the data-state check begin on the second frame.
    /// </summary>
    private bool bIsFadeInStarted = false;

    /// <summary>
    /// Delegate found on top of the stack when Start ran. Invoking it with true shows the screen
    /// being restored.
    /// </summary>
    private ActiveDelegate StartUIFunc = null;
    /// <summary>
    /// Costume target kept between OnClick_CostumeItem and its acknowledgement, which passes it to
    /// the costume screen.
    /// </summary>
    private int CostumeTargetIndex = 0;
    private UISprite ChatSprite = null;
    
    #endregion

    #region 3D Object Variables
    private bool bIsTouched = false;
    /// <summary>
    /// Pointer position from the previous frame while a model is held. UpdateInput turns the
    /// horizontal change since then into a rotation.
    /// </summary>
    private Vector3 TouchedPosition;
    private Camera uiCamera = null;
    /// <summary>
    /// Static record of the hero UID and resource id each slot last showed, kept across scene
    /// loads. UpdateCurrentDeck reuses a slot's model only when both still match and the model
    /// object exists. Models belongs to the instance, so the first lobby update after a scene load
    /// builds fresh models anyway.
    /// </summary>
    private static string[] DisplayHeroUIDs = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
    private static int[] DisplayHeroResIDs = new int[4];
    /// <summary>
    /// Root object of the layer-10 collider hit when the pointer went down. It stays set while the
    /// pointer is held and is cleared on release.
    /// </summary>
    private GameObject TouchedModel = null;
    #endregion
   
    /// <summary>
    /// Clears the first slot that recorded this UID, so the next UpdateCurrentDeck rebuilds that
    /// slot's model even if the deck is unchanged. Only the first match is cleared. A UID that no
    /// slot recorded leaves the array unchanged.
    /// </summary>
    public static void ResetDisplayHeroUID(string uid)
    {
        for (int i = 0; i < DisplayHeroUIDs.Length; ++i)
        {
            if (string.Compare(DisplayHeroUIDs[i], uid) == 0)
            {
                DisplayHeroUIDs[i] = string.Empty;
                break;
            }
        }
    }

    /// <summary>
    /// Prepares what Start and the stack need. It places the screen-changer prefab under the UI
    /// camera, adds the prison screen as a root entry for a jailed account, looks up the waiting
    /// indicator and rebinds the saved screen stack. GetDataState becomes RequestData here, so
    /// Update does no startup work until the request chain finishes.
    /// </summary>
    void Awake()
    {        
        // The prefab is parented to the UI camera and its UIAnchor is pointed at that camera.
        // Scale is set back to one after parenting.
        GameObject ScreenChangerObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity);
        uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        ScreenChangerObj.transform.parent = uiCamera.gameObject.transform;
        ScreenChangerObj.transform.localScale = Vector3.one;
        
        UIAnchor anchor = ScreenChangerObj.GetComponent<UIAnchor>();
        anchor.uiCamera = uiCamera;
        screenChanger = ScreenChangerObj.GetComponentInChildren<ScreenChanger>();
        
        if (Singleton<WebClientController>.instance.IsUsable)
        {
            WebProtocol_AccountAuth Protocol = (WebProtocol_AccountAuth)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AccountAuth));
            System.TimeSpan remainTime = Protocol.outPrisonTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
            // remainTime is the release time minus the server time. A positive span counts as
            // jailed, and so does any non-zero blacklist type. For example, release at 10:30 with
            // the server at 10:00 gives 1800 seconds. This check is skipped when the web client is
            // not usable.
            if (remainTime.TotalSeconds > 0 || (int)Protocol.blackListType != 0)
            {
                screenChanger.AddRootDelegate(new ActiveDelegate(SetActivePrison), ScreenChanger.ECurrentUIState.Prison);
            }
        }

        // GetDataState changes only after the indicator is found. Update hides the indicator when
        // the state later reaches SuccessGetData.
        lobbyIndicator = uiCamera.transform.FindChild("LobbyWaitingIndicator").gameObject;
        GetDataState = EGetDataState.RequestData;

        // Runs after screenChanger exists, because an empty stack gets the lobby screen added
        // through screenChanger.
        InitStackUIFunc();

        UIPlaySound.SetCommonClickSound("Sound_Ui_lobby_button_click");
    }
    
    /// <summary>
    /// The static stack still holds delegates bound to the controller of an earlier lobby scene. An
    /// empty stack just gets the lobby screen as its root. Otherwise every entry is popped, its
    /// method name and state are saved, and it is pushed again as a delegate bound to this
    /// instance. CreateDelegate is asked to throw on a bind failure, so every method put on the
    /// stack must be an ActiveDelegate instance method of this class with the same name.
    /// </summary>
    private void InitStackUIFunc()
    {
        if (ScreenChanger.StackFunc.Count < 1)
        {
            ScreenChanger.StackFunc.Clear();
            screenChanger.AddRootDelegate(new ActiveDelegate(SetActiveLobbyUI), ScreenChanger.ECurrentUIState.Lobby);
            return;
        }

        ScreenChanger.ECurrentUIState[] states = new ScreenChanger.ECurrentUIState[ScreenChanger.StackFunc.Count];
        string[] names = new string[ScreenChanger.StackFunc.Count];
        
        int count = 0;
        // Popping puts the top entry at index 0. Example: with Lobby, VSMode, BattleMode from
        // bottom to top, names becomes SetActiveNormalModeUI, SetActiveModeUI, SetActiveLobbyUI.
        while (ScreenChanger.StackFunc.Count != 0)
        {
            ScreenChanger.SUIState tempState = ScreenChanger.StackFunc.Pop();
            names[count] = tempState.Func.Method.Name;
            states[count] = tempState.state;
            ++count;
        }
        
        ScreenChanger.StackFunc.Clear();
        
        // Pushing from the last index back to index 0 restores the original order. In the example
        // the lobby is at the bottom again and SetActiveNormalModeUI is on top.
        for (int i = names.Length - 1; i >= 0; --i)
        {
            // The delegate is bound by name to this instance, so the state keeps its own screen
            // while the method now acts on this scene's objects.
            ActiveDelegate tempDelegate = (ActiveDelegate)Delegate.CreateDelegate(typeof(ActiveDelegate), this, names[i], true);
            var tempStackState = new ScreenChanger.SUIState(tempDelegate, states[i]);
            ScreenChanger.StackFunc.Push(tempStackState);
        }
    }

    /// <summary>
    /// Caches the display slots and every sub-screen, then hides them all. Next it shows the screen
    /// on top of the stack, opens any pending level-up, max-level and quest-complete popups, and
    /// starts the server request chain. The hiding has to come before StartUIFunc is invoked,
    /// because the invoked method opens exactly one screen on top of that hidden state.
    /// </summary>
    void Start()
    {
        Singleton<GameClient>.instance.m_userseq = Singleton<AccountInfo>.instance.Account.UID;
        Singleton<UIEffectManager>.instance.AttachCamera();
        
        // Slots are found by name and hidden. Models are later placed at these positions but are
        // not parented to the slots.
        DisplayPoint[0] = GameObject.Find("Display_Slot0");
        DisplayPoint[1] = GameObject.Find("Display_Slot1");
        DisplayPoint[2] = GameObject.Find("Display_Slot2");
        DisplayPoint[3] = GameObject.Find("Display_Slot3");

        for (int i = 0; i < 4; ++i)
            DisplayPoint[i].SetActive(false);

        #region Find UIs
        // BackPanel is looked up first, because SetActiveModeUI(false) further down switches it.
        BackPanel = uiCamera.transform.FindChild("UIBackPanel").gameObject;

        this.lobbyUI = uiCamera.transform.FindChild("LobbyUI").GetComponent<LobbyUI>();

        this.ChatSprite = lobbyUI.transform.FindChild("Anchor_Top/Parent/Panel_Top/Bt_Chat/Background").GetComponent<UISprite>();

        // The sticker manager and the global buff controller sit on one scene object. Both are
        // initialised with the lobby UI root.
        GameObject UIStickerManager = GameObject.Find("UIStickerManager");
        StickerMng = UIStickerManager.GetComponent<UIStickerManager>();
        StickerMng.InitUI(lobbyUI.gameObject);
        GlobalBuffCont = UIStickerManager.GetComponent<GlobalBuffController>();
        GlobalBuffCont.Init(lobbyUI.gameObject);

        MsgBoxNewMark = lobbyUI.transform.FindChild("Anchor_Top/Parent/Panel_Center/Button_VSubMenu3/SpNew").gameObject;

        StoryQuestNewMark = lobbyUI.transform.FindChild("Anchor_Top/Parent/Panel_Center/Bt_Quest/SpNew").gameObject;

        // The quest button is hidden while quest content is closed. The story-quest callbacks
        // check the same condition before touching its new mark.
        if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_QuestSystem))
        {
            lobbyUI.transform.FindChild("Anchor_Top/Parent/Panel_Center/Bt_Quest").gameObject.SetActive(false);
        }
        
        // Panel paths follow the slot numbers 0 to 3, matching DisplayPoint and Models.
        UnitInfos[0] = lobbyUI.transform.FindChild("Anchor_Center/Lobby_Panel_UnitInfo0").GetComponent<UILobby_UnitInfo>();
        UnitInfos[1] = lobbyUI.transform.FindChild("Anchor_Center/Lobby_Panel_UnitInfo1").GetComponent<UILobby_UnitInfo>();
        UnitInfos[2] = lobbyUI.transform.FindChild("Anchor_Center/Lobby_Panel_UnitInfo2").GetComponent<UILobby_UnitInfo>();
        UnitInfos[3] = lobbyUI.transform.FindChild("Anchor_Center/Lobby_Panel_UnitInfo3").GetComponent<UILobby_UnitInfo>();

        this.friend = uiCamera.transform.FindChild("FriendMngUI").GetComponent<FriendMngUI>();
        this.friend.gameObject.SetActive(false);
        
        this.TopUserInfoUI = uiCamera.transform.FindChild("TopUserInfoUI").gameObject;
        this.LbTopInfoTitle = TopUserInfoUI.transform.FindChild("Anchor_Top/ModePanel_Top/Lb_ModeTitle").GetComponent<UILabel>();
        this.TopUserInfoUI.SetActive(false);

        this.normalModeUI = uiCamera.transform.FindChild("NormalModeUI").GetComponent<NormalModeUI>();
        this.normalModeUI.gameObject.SetActive(false);

        this.ItemMngUI = uiCamera.transform.FindChild("ItemMngUI").GetComponent<ItemMngUI>();
        this.ItemEnchantUI = uiCamera.transform.FindChild("ItemEnchantUI").GetComponent<ItemMngUI_Enchant>();
        this.ItemMngUI.gameObject.SetActive(false);
        this.ItemEnchantUI.gameObject.SetActive(false);
        this.ItemSmeltUI = uiCamera.transform.FindChild("ItemSmeltUI").GetComponent<ItemMngUI_Smelt>();
        this.ItemSmeltUI.gameObject.SetActive(false);

        this.DeckMgrUI = uiCamera.transform.FindChild("DeckMgrUI").GetComponent<DeckManager>();
        this.DeckMgrUI.gameObject.SetActive(false);
        this.HeroEnchantMgrUI = uiCamera.transform.FindChild("HeroEnchantMgrUI").GetComponent<HeroEnchantManager>();
        this.HeroEnchantMgrUI.gameObject.SetActive(false);
        this.HeroCombineMgrUI = uiCamera.transform.FindChild("HeroCombineMgrUI").GetComponent<HeroCombineManager>();
        this.HeroCombineMgrUI.gameObject.SetActive(false);

        this.heroChangeExpUI = uiCamera.transform.FindChild("HeroChangeExpUI").GetComponent<HeroChangeExpUI>();
        this.heroChangeExpUI.gameObject.SetActive(false);

        this.HeroTranscendMgrUI = uiCamera.transform.FindChild("HeroTranscendMgrUI").GetComponent<HeroTranscendManager>();
        this.HeroTranscendMgrUI.gameObject.SetActive(false);
        this.HeroTranscendImmortalUI = uiCamera.transform.FindChild("HeroTranscendImmortalUI").GetComponent<HeroTranscendImmortalManager>();
        this.HeroTranscendImmortalUI.gameObject.SetActive(false);

        this.ImmortalEnchantUI = uiCamera.transform.FindChild("ImmortalEnchantUI").GetComponent<ImmortalEnchantMng>();
        this.ImmortalEnchantUI.gameObject.SetActive(false);

        this.BadgeCombineUI = uiCamera.transform.FindChild("BadgeCombineUI").GetComponent<BadgeCombineManager>();
        this.BadgeCombineUI.gameObject.SetActive(false);

        // SetActiveModeUI(false) is called instead of a plain deactivate, so the mode screen gets
        // OnCloseUI and BackPanel is hidden as well.
        this.modeUI = uiCamera.transform.FindChild("ModeUI").GetComponent<ModeUI>();
        SetActiveModeUI(false);
        this.modeHeroUI = uiCamera.transform.FindChild("ModeHeroUI").GetComponent<ModeHeroUI>();
        this.modeHeroUI.gameObject.SetActive(false);
        this.modeWeeklyDungeonUI = uiCamera.transform.FindChild("ModeWeeklyDungeonUI").GetComponent<ModeWeeklyDungeonUI>();
        this.modeWeeklyDungeonUI.gameObject.SetActive(false);
        this.EventDungeonUI = uiCamera.transform.FindChild("EventDungeonUI").GetComponent<EventDungeonUIMng>();
        this.EventDungeonUI.gameObject.SetActive(false);
        this.modeDominionUI = uiCamera.transform.FindChild("ModeDominionUI").GetComponent<ModeDominionUI>();
        this.modeDominionUI.gameObject.SetActive(false);
        this.modeChampLeagueUI = uiCamera.transform.FindChild("ModeChampLeagueUI").GetComponent<ModeChampLeagueUI>();
        this.modeChampLeagueUI.gameObject.SetActive(false);
        ModeAntiqueUI = uiCamera.transform.FindChild("AntiqueUI").GetComponent<AntiqueModeUI>();
        ModeAntiqueUI.gameObject.SetActive(false);
        ModeInfiniteTowerUI = uiCamera.transform.FindChild("ModeInfiniteTower").GetComponent<InfiniteTowerUI>();
        ModeInfiniteTowerUI.gameObject.SetActive(false);

        this.herobook = uiCamera.transform.FindChild("HeroBookUI").GetComponent<HeroBookUI>();
        this.herobook.gameObject.SetActive(false);
        this.shop = uiCamera.transform.FindChild("ShopUI").GetComponent<ShopUI>();
        this.shop.gameObject.SetActive(false);
        this.guild = uiCamera.transform.FindChild("GuildUI").GetComponent<GuildUI>();
        this.guild.gameObject.SetActive(false);
        this.guildVS = uiCamera.transform.FindChild("GuildVSUI").GetComponent<GuildVSUI>();
        this.guildVS.gameObject.SetActive(false);
        this.guildVSArenaUI = uiCamera.transform.FindChild("ModeGuildVSArenaUI").GetComponent<ModeGuildVSArenaUI>();
        this.guildVSArenaUI.gameObject.SetActive(false);
        this.arenaSquadMngUI = uiCamera.transform.FindChild("ArenaSquadMngUI").GetComponent<ArenaSquadMngUI>();
        this.arenaSquadMngUI.gameObject.SetActive(false);
        this.CostumeUI = uiCamera.transform.FindChild("CostumeItemUI").GetComponent<CostumeUIMng>();
        this.CostumeUI.gameObject.SetActive(false);

        this.ModeSCUI = uiCamera.transform.FindChild("ModeSpaceCreviceUI").GetComponent<ModeSpaceCreviceUIMng>();
        this.ModeSCUI.gameObject.SetActive(false);
        this.hallOfFrameUI = uiCamera.transform.FindChild("HallOfFrameUI").GetComponent<HallOfFrameUI>();
        this.hallOfFrameUI.gameObject.SetActive(false);
        this.TreasureStoreUI = uiCamera.transform.FindChild("TreasureStoreUI").GetComponent<TreasureStoreUIManager>();
        this.TreasureStoreUI.gameObject.SetActive(false);

        this.QuestUI = uiCamera.transform.FindChild("QuestUI").GetComponent<QuestUIMng>();
        this.QuestUI.gameObject.SetActive(false);

        this.ModeDroiyanAttackDeckUI = uiCamera.transform.FindChild("ModeDroiyanAttackDeckUI").GetComponent<ModeDroiyanAttackDeckUIMng>();
        this.ModeDroiyanAttackDeckUI.gameObject.SetActive(false);

        this.ModeDroiyanAttackUI = uiCamera.transform.FindChild("ModeDroiyanAttackUI").GetComponent<ModeDroiyanAttackUIMng>();
        this.ModeDroiyanAttackUI.gameObject.SetActive(false);

        // Hides the lobby screen, its models and global buffs, and shows the top user bar. The
        // screen on top of the stack therefore starts from this hidden state.
        SetActiveLobbyUI(false);
        #endregion

        // Peek needs a non-empty stack. When the stack was empty, InitStackUIFunc handed the lobby
        // screen to AddRootDelegate.
        StartUIFunc = ScreenChanger.StackFunc.Peek().Func;
        StartUIFunc.Invoke(true);

        // Level is stored as text, as the int.Parse below shows. Copying Level into PrevLevel
        // makes the level-up popup appear once for each change.
        if (Singleton<AccountInfo>.instance.Account.Level != Singleton<AccountInfo>.instance.Account.PrevLevel)
        {
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(16);

            Singleton_PrefabUI<PopupUI_AccountLevelUP>.instance.OpenWindow();

            Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;

            ResAccountInfo tempResAccountInfo = ResouceManager.instance.GetAccountLevelInfo(int.Parse(Singleton<AccountInfo>.instance.Account.Level));

            if (null != tempResAccountInfo)
            {
            }
        }

        if (PopupUI_MaxLevel.MasterHeros.Count > 0)
        {
            // Only the last entry of MasterHeros is shown. The third argument tells the popup
            // whether that hero's grade equals 11.
            ResCreature tempRes = ResouceManager.instance.GetRes(PopupUI_MaxLevel.MasterHeros[PopupUI_MaxLevel.MasterHeros.Count - 1]);
            if (null != tempRes)
            {
                Singleton_PrefabUI<PopupUI_MaxLevel>.instance.OpenWindow(tempRes.GetHeroName(0.0f), null, tempRes.Grade == 11);
            }
        }

        if (Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.GetQeustListNum() > 0)
        {
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
        }
        
        Singleton_PrefabUI<PopupUI_Chat>.instance.Dummy();

        // Starts the request chain. GetDataState stays at RequestData until one of its ends sets
        // SuccessGetData.
        GetSequenceServerData();
        Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();
        Singleton<AutoStartBattleController>.instance.Init();
    }

    /// <summary>
    /// First step of the startup chain. With an unusable web client the data is marked ready at
    /// once. Otherwise the daily check takes one of three routes. A success flag left by an earlier
    /// title request is consumed and treated as code 0. A new calendar day sends a request. The
    /// same day calls AckDailyCheck with -99, which skips the reward part but still continues the
    /// chain.
    /// </summary>
    private void GetSequenceServerData()
    {
        if (!Singleton<WebClientController>.instance.IsUsable)
        {
            GetDataState = EGetDataState.SuccessGetData;
            return;
        }
        
        WebProtocol_DailyCheck protocol = (WebProtocol_DailyCheck)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DailyCheck));
        // The flag is cleared before use, so a later lobby load in the same run falls through to
        // the day comparison.
        if (protocol.bTitleReqSuccess)
        {
            protocol.bTitleReqSuccess = false;
            AckDailyCheck(0);
        }
        else
        {
            // A missing key reads as 0, which never equals DayOfYear (1 to 366), so the first
            // launch always sends the request.
            int iConnectDayOfYear = PlayerPrefs.HasKey("ConnectDayOfYear") ? PlayerPrefs.GetInt("ConnectDayOfYear") : 0;
            if (iConnectDayOfYear != DateTime.Now.DayOfYear)
            {
                // Success and failure both arrive in AckDailyCheck. Only error code 0 stores the
                // day, so a failed check is tried again on the next lobby load.
                protocol.Request(new OnAckDelegate(AckDailyCheck), new OnAckDelegate(AckDailyCheck));
            }
            else
            {
                AckDailyCheck(-99); // -99, nothing
            }
        }
    }
    /// <summary>
    /// Deletes the keys Notice00 through Notice12; the D2 format pads the number to two digits.
    /// Notice10, Notice11 and Notice12 gate the package popup, the month-event window and
    /// OpenFirstRecharge, so clearing them on a new day lets those show again.
    /// </summary>
    void ClearNoticePlayerPref()
    {
        for (int i = 0; i < 13; ++i)
            PlayerPrefs.DeleteKey(string.Format("Notice{0:D2}", i));
    }

    /// <summary>
    /// Second step of the chain. Code 0 stores today, resets FriendBattleKey and clears the notice
    /// flags. When DayCount is non-zero it also shows the daily window, the message new mark and,
    /// with a monthly card, its box. It then branches on the tutorials. Outside both, it shows
    /// notices only when the stack holds one entry. In the second tutorial it goes straight to the
    /// newbie timer. In the first tutorial alone it requests buffs and ends the chain, skipping the
    /// friend, boss and story-quest steps.
    /// </summary>
    void AckDailyCheck(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            PlayerPrefs.SetInt("ConnectDayOfYear", DateTime.Now.DayOfYear);            
            Singleton<AccountInfo>.instance.Account.FriendBattleKey = 0;
            ClearNoticePlayerPref();
            
            WebProtocol_DailyCheck protocol = (WebProtocol_DailyCheck)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DailyCheck));
            if (protocol.DayCount != 0)
            {
                SetActiveMsgNew(true);
                Singleton_PrefabUI<PopupUI_Daily>.instance.OpenWindow(protocol.DayCount, true);

                if (protocol.bHasMonthlyCard == true)
                {
                    Singleton_PrefabUI<PopupMessageBox_MonthlyCard>.instance.OpenMessageBox(protocol.MonthlyCardDate);
                }
            }
        }

        if (!PopupUI_Tutorial.IsTutorial() && !PopupUI_Tutorial2.CheckTutorial())
        {
            // Only with a single stack entry, so these popups do not cover a sub-screen restored
            // from an earlier visit.
            if (ScreenChanger.StackFunc.Count <= 1)
            {
                WebProtocol_StartLoadInfo protocol = (WebProtocol_StartLoadInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo));
                foreach (var p in protocol.Notices)
                {
                    Singleton_PrefabUI<PopupUI_Notice>.instance.AddNotice(p.Key, p.Value);
                }
                if (protocol.Notices.Count > 0)
                    Singleton_PrefabUI<PopupUI_Notice>.instance.OpenWindow();
                // Cleared once queued, so a later lobby load does not queue the same notices
                // again.
                protocol.Notices.Clear();
                
                // A missing or zero Notice11 counts as unread, and the month-event window opens
                // with the server time.
                int iRead = PlayerPrefs.HasKey("Notice11") ? PlayerPrefs.GetInt("Notice11") : 0;
                if (iRead == 0)
                {
                    Singleton_PrefabUI<PopupUI_MonthEvent>.instance.OpenEventWindow(Singleton<AccountInfo>.instance.serverTime);
                }
                
                RequestNewbieRewardStart(0);
            }
            else
            {
                RequestNewbieRewardStart(1);
            }
        }
        else if (PopupUI_Tutorial2.CheckTutorial())
        {
            RequestNewbieRewardStart(1);
        }
        else
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_GlobalBuffGet));
            
            GetDataState = EGetDataState.SuccessGetData;
        }
    }

    /// <summary>
    /// Requests the newbie reward timer until one request succeeds; success is tracked by the
    /// static AccountInfo.bRequestNewbieReward. Until then the next time is reset to
    /// DateTime.MinValue. The request goes out only for accounts below level 10 whose
    /// NewbieRewardIndex is under 5. Every other case calls AckNewbieRewardTime(1), which skips the
    /// timer and continues the chain.
    /// </summary>
    private void RequestNewbieRewardStart(int iErrorCode)
    {
        if (!AccountInfo.bRequestNewbieReward)
        {
            Singleton<AccountInfo>.instance.NewbieRewardNextTime = DateTime.MinValue;
            if (int.Parse(Singleton<AccountInfo>.instance.Account.Level) < 10 && Singleton<AccountInfo>.instance.Account.NewbieRewardIndex < 5)
            {
                WebProtocol_NewbieRewardTake protocol = (WebProtocol_NewbieRewardTake)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_NewbieRewardTake));
                protocol.StartTimeCount = 1;
                // StartTimeCount is set on the shared protocol object before the request, and both
                // outcomes return through the same callback.
                protocol.Request(new OnAckDelegate(AckNewbieRewardTime), new OnAckDelegate(AckNewbieRewardTime));
                return;
            }
        }
        AckNewbieRewardTime(1);
    }

    /// <summary>
    /// On success this marks the timer as fetched and sets the next reward time. That time is the
    /// server time plus the reward entry's Value in minutes plus 2 seconds; for example, Value 30
    /// at 12:00:00 gives 12:30:02. The entry is indexed by NewbieRewardIndex, which the request
    /// path kept below 5. With one stack entry and no tutorial it may show the package popup. It
    /// then requests global buffs, with RefreshGameFriends as both callbacks.
    /// </summary>
    private void AckNewbieRewardTime(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            AccountInfo.bRequestNewbieReward = true;
            ResNewbieReward Res = ResouceManager.instance.ListNewbieReward[ Singleton<AccountInfo>.instance.Account.NewbieRewardIndex ];
            DateTime NextTime = Singleton<AccountInfo>.instance.serverTime.AddMinutes(Res.Value).AddSeconds(2);
            Singleton<AccountInfo>.instance.NewbieRewardNextTime = NextTime; 
        }

        if (ScreenChanger.StackFunc.Count <= 1 && !PopupUI_Tutorial.IsTutorial() &&  !PopupUI_Tutorial2.CheckTutorial())
        {
            OpenPackagePopup();        
        }

        // Whatever the buff request returns, RefreshGameFriends continues the chain.
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_GlobalBuffGet), new OnAckDelegate(RefreshGameFriends), new OnAckDelegate(RefreshGameFriends));
    }

    /// <summary>
    /// True when the account has not made its first recharge and Notice12 is missing or 0.
    /// </summary>
    private bool OpenFirstRecharge()
    {
        int iRead = PlayerPrefs.HasKey("Notice12") ? PlayerPrefs.GetInt("Notice12") : 0;
        if (Singleton<AccountInfo>.instance.Account.bFristRecharge == false && iRead == 0)
            return true;
        return false;
    }
    
    /// <summary>
    /// Reads the ShopListGet protocol's last result without sending a request. When Notice10 is
    /// unread and a package exists, it opens the shop notice on the half-price tab and returns
    /// true.
    /// </summary>
    private bool OpenPackagePopup()
    {
        WebProtocol_ShopListGet LobbyProtocol = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet));
        
        int iRead = PlayerPrefs.HasKey("Notice10") ? PlayerPrefs.GetInt("Notice10") : 0;
        if (iRead == 0 && LobbyProtocol.bHasPackage)
        {
            Singleton_PrefabUI<PopupUI_NoticeShop>.instance.OpenPopup(NoticeShopTab.Half_Price);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fetches friends only when AccountInfo says the refresh interval has passed. Otherwise the
    /// chain continues at once with code 0, whatever the buff request returned.
    /// </summary>
    private void RefreshGameFriends(int iErrorCode)
    {
        if (Singleton<AccountInfo>.instance.IsRefreshTimeGameFriends())
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_FriendGetInfo), new OnAckDelegate(AckEndRefreshFriend), new OnAckDelegate(AckEndRefreshFriend));
        }
        else
        {
            AckEndRefreshFriend(0);
        }
    }

    /// <summary>
    /// When the world-boss refresh time has come and the stack holds one entry, it sends
    /// HeroBattleEnter as a tower-defence request with the enter check turned off. If the check is
    /// not due, or the protocol is missing or already requesting, the chain continues with code 0.
    /// </summary>
    private void AckEndRefreshFriend(int iErrorCode)
    {
        if (Singleton<AccountInfo>.instance.IsRefreshTimeWorldBossCheck() && ScreenChanger.StackFunc.Count <= 1)
        {
            WebProtocol_HeroBattleEnter protocolRight = (WebProtocol_HeroBattleEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnter));
            if ( protocolRight != null && !protocolRight.bIsRequesting )
            {
                protocolRight.UIType                = ModeHeroUI.EModeUIType.TowerDefence;
                protocolRight.bTowerDefenceEnterCheck     = false;
                protocolRight.Request( new OnAckDelegate( AckBossAppearCheck ), new OnAckDelegate( AckBossAppearCheck ) );
                return;
            }
        }

        AckBossAppearCheck(0);
    }

    /// <summary>
    /// A successful boss check refreshes the lobby buttons. Any result goes on to
    /// AckCheckVersion(0).
    /// </summary>
    private void AckBossAppearCheck(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            lobbyUI.UpdateLobbyUI();
        }

        AckCheckVersion(0);
    }

    /// <summary>
    /// Last step: passes this controller to the deep-link check, marks the data ready for Update
    /// and starts the story-quest request. That request finishes on its own callback and does not
    /// hold up Update.
    /// </summary>
    private void AckCheckVersion(int iErrorCode)
    {
        Singleton<AdFrescaHandler>.instance.CheckPushEnterDeepLink(this);

        GetDataState = EGetDataState.SuccessGetData;
        RequestStoryQuestInfo();
    }

    /// <summary>
    /// Called each time the lobby screen opens. When the message-box interval has passed it sends
    /// MainLobbyCall, whose callback sets the new marks; otherwise it runs that callback with 0 on
    /// the cached result. A null protocol means no callback runs. A value check follows either way.
    /// </summary>
    public void RefreshMsgInfo()
    {
        if( Singleton<AccountInfo>.instance.IsRefreshTimeMessageBox() )
        {
            WebProtocol_MainLobbyCall lobbyProtocol = (WebProtocol_MainLobbyCall)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_MainLobbyCall ) );
            if( lobbyProtocol != null )
            {
                lobbyProtocol.Request( new OnAckDelegate( AckCallMainLobby ), new OnAckDelegate( AckCallMainLobby ) );
            }
        }
        else
        {
            AckCallMainLobby(0);
        }

        {
            // Parses HackChecker.strExtraMulti as a float. A ValueState request is sent when that
            // value or any of the listed Unit check values is below 0.1.
            float clientExtraMulti = float.Parse( HackChecker.strExtraMulti );

            if( ( Unit.checkMinMulti.value < 0.1f ) ||
                ( Unit.checkMaxLevel10.value < 0.1f ) ||
                ( Unit.checkMaxLevel20.value < 0.1f ) ||
                ( Unit.checkMaxLevel33.value < 0.1f ) ||
                ( Unit.checkCriticalMulti.value < 0.1f ) ||
                ( clientExtraMulti < 0.1f ) )
            {
                Singleton<WebClientController>.instance.RequestProtocol( typeof( WebProtocol_ValueState ) );
            }
        }
    }

    /// <summary>
    /// Returns at once unless the loaded scene has build index 1. It always asks for a cookie
    /// refresh. On success it shows the message mark when MsgNewValue is above 0 and hides it
    /// otherwise. A null mark returns before the story-quest check. The story-quest mark is only
    /// switched on here, never off.
    /// </summary>
    private void AckCallMainLobby(int iErrorCode)
    {
        if( Application.loadedLevel != 1 )
            return;
        
        Singleton<WebClientController>.instance.RequestProtocol( typeof( WebProtocol_RefreshCookie ) );

        if( iErrorCode == 0 )
        {
            if( MsgBoxNewMark == null )
                return;

            WebProtocol_MainLobbyCall lobbyProtocol = (WebProtocol_MainLobbyCall)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_MainLobbyCall ) );
            if( lobbyProtocol.MsgNewValue > 0 )
                MsgBoxNewMark.SetActive( true );
            else
                MsgBoxNewMark.SetActive( false );
        }

        WebProtocol_LoadStoryQuestInfo protocolStoryQuest = ( WebProtocol_LoadStoryQuestInfo )Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_LoadStoryQuestInfo ) );

        if( null != protocolStoryQuest && protocolStoryQuest.IsNewMark && Utility.GameContens.IsOpenedContents( Utility.GameContens.EContensType.EC_QuestSystem ) )
        {
            StoryQuestNewMark.SetActive( true );
        }
    }

    /// <summary>
    /// Skipped in the DroiyanAttack battle mode. Otherwise the request is sent only when none is
    /// already running, and AckStoryQuestGetInfo handles the reply.
    /// </summary>
    void RequestStoryQuestInfo()
    {
        if( SceneController.Mode == SceneController.EBattleMode.DroiyanAttack )
        {
            return;
        }

        WebProtocol_LoadStoryQuestInfo protocol = ( WebProtocol_LoadStoryQuestInfo )Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_LoadStoryQuestInfo ) );

        if( null != protocol && !protocol.bIsRequesting )
        {
            protocol.Request( new OnAckDelegate( AckStoryQuestGetInfo ), new OnAckDelegate( AckStoryQuestGetInfo ) );
        }
    }

    /// <summary>
    /// On success, with quest content open, sets the story-quest mark from IsNewMark. If the mark
    /// reference is gone, LobbyUI is found again under the UI camera, which replaces lobbyUI as
    /// well, and the mark is taken from it. If nothing is found, the mark is left alone.
    /// </summary>
    void AckStoryQuestGetInfo( int iErrorCode )
    {
        if( iErrorCode == 0 )
        {
            WebProtocol_LoadStoryQuestInfo protocol = ( WebProtocol_LoadStoryQuestInfo )Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_LoadStoryQuestInfo ) );

            if( null != protocol && Utility.GameContens.IsOpenedContents( Utility.GameContens.EContensType.EC_QuestSystem ) )
            {
                Transform parentTrasnform = uiCamera.transform;

                if( null == StoryQuestNewMark && null != parentTrasnform )
                {
                    Transform storytQuestUi = parentTrasnform.FindChild( "LobbyUI" );

                    if( null != storytQuestUi )
                    {
                        lobbyUI = storytQuestUi.GetComponent<LobbyUI>();

                        if( null != lobbyUI )
                        {
                            StoryQuestNewMark = lobbyUI.transform.FindChild( "Anchor_Top/Parent/Panel_Center/Bt_Quest/SpNew" ).gameObject;
                        }
                    }
                }

                if( null != StoryQuestNewMark )
                {
                    if( protocol.IsNewMark )
                    {
                        StoryQuestNewMark.SetActive( true );
                    }
                    else
                    {
                        StoryQuestNewMark.SetActive( false );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Calls SetActive only when the mark's current state differs from bActive.
    /// </summary>
    public void SetActiveMsgNew(bool bActive)
    {
        if (MsgBoxNewMark.activeSelf == !bActive)
            MsgBoxNewMark.SetActive(bActive);
    }

    /// <summary>
    /// The prison screen is a popup window, not a lobby sub-screen. True opens it and false closes
    /// it, like the other stack entries.
    /// </summary>
    void SetActivePrison(bool b)
    {
        if (b)
            Singleton_PrefabUI<PopupUI_Prison>.instance.OpenWindow();
        else
            Singleton_PrefabUI<PopupUI_Prison>.instance.CloseWindow();
    }

    /// <summary>
    /// The target hero is handed to the manager before the push, so the screen has its hero when it
    /// opens. The next several handlers follow the same order.
    /// </summary>
    public void OnClick_HeroTranscend(HeroInfo hInfo)
    {
        HeroTranscendMgrUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(new ActiveDelegate(SetActiveHeroTranscendMgr), ScreenChanger.ECurrentUIState.HeroTranscendMgr);
    }

    public void OnClick_HeroTranscendImmortal(HeroInfo hInfo)
    {
        // Transcend and skill pages share one immortal manager, and the page type passed here
        // chooses which one opens.
        HeroTranscendImmortalUI.SetTargetHeroInfo(hInfo, HeroTranscendImmortalManager.EPageType.EType_Transcend);
        screenChanger.PushUItack(new ActiveDelegate(SetActiveHeroTranscendImmortalMgr), ScreenChanger.ECurrentUIState.HeroTranscendImmortalMgr);
    }

    public void OnClick_ImmortalEnchantUI(HeroInfo hInfo)
    {
        ImmortalEnchantUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(new ActiveDelegate(SetActiveImmortalEnchant), ScreenChanger.ECurrentUIState.ImmortalEnchant);
    }

    public void OnClick_BadgeCombineUI( UIItemData selectedItemData )
    {
        // Works only while the item management screen is active, so badge combining always stacks
        // above it.
        if( ItemMngUI.gameObject.activeSelf )
        {
            BadgeCombineUI.SetTargetInfo( selectedItemData );
            screenChanger.PushUItack( new ActiveDelegate( SetActiveBadgeCombineUI ), ScreenChanger.ECurrentUIState.BadgeCombine );
        }
    }

    public void OnClick_SkillPassedImmortal(HeroInfo hInfo)
    {
        HeroTranscendImmortalUI.SetTargetHeroInfo(hInfo, HeroTranscendImmortalManager.EPageType.EType_SkillPassed);
        screenChanger.PushUItack(new ActiveDelegate(SetActiveHeroTranscendImmortalMgr), ScreenChanger.ECurrentUIState.HeroTranscendImmortalMgr);
    }

    public void OnClick_HeroCombine(HeroInfo hInfo)
    {
        HeroCombineMgrUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(new ActiveDelegate(SetActiveHeroCombineMgr), ScreenChanger.ECurrentUIState.HeroCombineMgr);
    }

    public void OnClick_HeroEnchant(HeroInfo hInfo)
    {
        HeroEnchantMgrUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(new ActiveDelegate(SetActiveHeroEnchantMgr), ScreenChanger.ECurrentUIState.HeroEnchantMgr);

        // The first tutorial advances only after the enchant screen is pushed.
        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    public void OnClick_HeroChangeExp(HeroInfo hInfo)
    {
        heroChangeExpUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(new ActiveDelegate(SetActiveHeroChangeExp), ScreenChanger.ECurrentUIState.HeroChangeExp);
    }

    public void ButtonClick_Hero()
    {
        screenChanger.PushUItack(new ActiveDelegate(SetActiveDeckMgr), ScreenChanger.ECurrentUIState.DeckMgr);

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    /// <summary>
    /// Guild-war entry. It does nothing during the first tutorial, shows a message for an account
    /// without a guild, and stops when guildVS.CheckAccountTime() returns true. It requests lobby
    /// info and pushes the screen only on success; without the protocol it pushes at once.
    /// </summary>
    public void OnClick_GuildVS()
    {
        if (PopupUI_Tutorial.IsTutorial())
            return;

        if (!Singleton<AccountInfo>.instance.Account.HasGuild())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildVSEnter"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

            return;
        }

        if( guildVS.CheckAccountTime() )
            return;

        WebProtocol_GuildVSLobby protocol = ( WebProtocol_GuildVSLobby )Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_GuildVSLobby ) );
        if( null != protocol )
        {
            protocol.reqType = WebProtocol_GuildVSLobby.ReqType.LobbyInfo;

            protocol.Request( new OnAckDelegate( AckGuildVSEnter ), new OnAckDelegate( AckGuildVSEnter ) );
        }
        else
        {
            AckGuildVSEnter( 0 );
        }
    }

    void AckGuildVSEnter( int iErrorCode )
    {
        if( 0 == iErrorCode )
        {
            screenChanger.PushUItack( new ActiveDelegate( SetActiveGuildVS ), ScreenChanger.ECurrentUIState.GuildVS );
        }
    }

    /// <summary>
    /// Enters one fortress; bAtk true means attacking their fortress. If the cached protocol
    /// already holds the same side and fortress with guardians on that side, the screen opens
    /// without a request. Otherwise the side and fortress are written to the protocol and
    /// GuildVSReady is requested. Example: a cache of attack on fortress 2 with 3 guardians skips
    /// the request for attack 2, while defend 2 sends one.
    /// </summary>
    public void OnClick_GuildVSArena( bool bAtk, int InFortressNum )
    {
        if (!Singleton<AccountInfo>.instance.Account.HasGuild())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildVSEnter"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

            return;
        }

        WebProtocol_GuildVSInGame protocol = ( WebProtocol_GuildVSInGame )Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_GuildVSInGame ) );

        if( null != protocol )
        {
            if( protocol.bIsTheirFortress == bAtk && protocol.FortressNum == InFortressNum )
            {
                if( ( bAtk && protocol.TheirGuardianListCount > 0 ) || 
                    ( !bAtk && protocol.OurGuardianListCount > 0 ) )
                {
                    AckGuildVSArenaEnter( 0 );
                    return;
                }
            }

            protocol.reqType = WebProtocol_GuildVSInGame.ReqType.GuildVSReady;
            protocol.bIsTheirFortress = bAtk;
            protocol.FortressNum      = InFortressNum;

            protocol.Request( new OnAckDelegate( AckGuildVSArenaEnter ), new OnAckDelegate( AckGuildVSArenaEnter ) );
        }
        else
        {
            AckGuildVSArenaEnter( 0 );
        }
    }

    void AckGuildVSArenaEnter( int iErrorCode )
    {
        if( 0 == iErrorCode )
        {
            screenChanger.PushUItack( new ActiveDelegate( SetActiveGuildVSArena ), ScreenChanger.ECurrentUIState.GuildVSArena );
        }
    }

    public void OnClickHallOfFrame()
    {       
        if (PopupUI_Tutorial.IsTutorial())
            return;

        screenChanger.PushUItack(new ActiveDelegate(SetActiveHallOfFrameUI), ScreenChanger.ECurrentUIState.HallOfFrame);        
    }

    /// <summary>
    /// Attaches slot effects from the hero's state. Transcend of 1 or more adds one effect at the
    /// slot position, scaled by Scale. Transcend of 2 or more also adds one parented to the model's
    /// spine bone. An immortal warrior adds another at the slot position. Each effect is stored in
    /// its array so it can be detached later. The bone branch reads Models[i], so the model has to
    /// exist first.
    /// </summary>
    void SetActiveEffect(HeroInfo hInfo, int i, float Scale)
    {
        if( hInfo.Transcend >= 1.0F )
        {
            GameObject transcend;
                
            transcend = Singleton<UIEffectManager>.instance.GetEffect( 7019, false, true );
            if( transcend != null )
            {
                transcend.transform.localPosition = DisplayPoint[i].transform.position;
                transcend.transform.localScale = transcend.transform.localScale * Scale;

                transcend.SetActive( true );
                TranscendEffect[i] = transcend;
            }

            if( hInfo.Transcend >= 2.0f )
            {
                GameObject transcend2;

                transcend2 = Singleton<UIEffectManager>.instance.GetEffect( 7031, false, true );
                if( transcend2 != null )
                {
                    // A model without this bone path gets no second transcend effect.
                    Transform BipTranscend = Models[i].transform.FindChild( "Bip001/Bip001 Pelvis/Bip001 Spine" );
                    if( BipTranscend != null )
                    {
                        transcend2.transform.parent = BipTranscend;

                        transcend2.transform.localPosition = BipTranscend.transform.localPosition;
                        transcend2.transform.localRotation = BipTranscend.transform.localRotation;

                        transcend2.SetActive( true );
                        this.Transcend2ndEffect[i] = transcend2;
                    }
                }
            }
        }

        if( hInfo.IsImmortalWarrior )
        {
            GameObject SoulMaster;

            SoulMaster = Singleton<UIEffectManager>.instance.GetEffect(7037, false, true);

            if (SoulMaster != null)
            {
                SoulMaster.transform.localPosition = DisplayPoint[i].transform.position;
                SoulMaster.transform.localScale = SoulMaster.transform.localScale * Scale;

                SoulMaster.SetActive(true);
                SoulMasterEffect[i] = SoulMaster;
            }
        }
    }

    /// <summary>
    /// Brings the four slots in line with the current deck. If the current deck is invalid, the
    /// first valid deck among indexes 0 to 2 becomes current; if none is valid, the loop uses
    /// whatever the current deck holds. An empty slot loses its model, panel and effects. A slot
    /// whose recorded UID and resource id still match, and whose model exists, only refreshes its
    /// panel and effects. Every other filled slot is rebuilt and recorded.
    /// </summary>
    public void UpdateCurrentDeck()
    {
        DeckInfo currentDeck = Singleton<AccountInfo>.instance.GetCurrentDeckInfo();
        if (!currentDeck.IsValid())
        {
            for (int i = 0; i < 3; ++i)
            {
                if (Singleton<AccountInfo>.instance.GetDeckInfo(i).IsValid())
                {
                    Singleton<AccountInfo>.instance.currentDeckIndex = i;
                    currentDeck = Singleton<AccountInfo>.instance.GetCurrentDeckInfo();
                    break;
                }
            }
        }

        for (int i = 0; i < 4; ++i)
        {
            HeroInfo Info = Singleton<AccountInfo>.instance.GetHeroInfoFromCurrentDeckSlot(i);

            //If there is no deckinfo in i'th slot, delete model
            if (Info == null || Info.ResID <= 0)
            {
                // DestroyImmediate makes the slot compare equal to null at once. The reuse test
                // then fails next time, so DisplayHeroUIDs needs no clearing here.
                GameObject.DestroyImmediate(Models[i]);
                if (UnitInfos[i].gameObject.activeSelf == true)
                    UnitInfos[i].gameObject.SetActive(false);
                // Effects are detached, hidden and dropped from the array rather than destroyed.
                if (this.TranscendEffect[i] != null)
                {
                    this.TranscendEffect[i].transform.parent = null;
                    this.TranscendEffect[i].SetActive(false);
                    this.TranscendEffect[i] = null;
                }
                if (Transcend2ndEffect[i] != null)
                {
                    Transcend2ndEffect[i].transform.parent = null;
                    Transcend2ndEffect[i].SetActive(false);
                    Transcend2ndEffect[i] = null;
                }
                if (SoulMasterEffect[i] != null)
                {
                    SoulMasterEffect[i].transform.parent = null;
                    SoulMasterEffect[i].SetActive(false);
                    SoulMasterEffect[i] = null;
                }
            }
            else
            {
                ResCreature Res = ResouceManager.instance.GetRes(Info.ResID);

                // if model is already here, don't change model
                bool bNoCheck = false;
                // Example: slot 1 recorded UID A with ResID 100 and still has its model. If the
                // deck now holds A with ResID 101, the resource test fails and the model is
                // rebuilt.
                bNoCheck = DisplayHeroUIDs[i] != string.Empty && Info.UID == DisplayHeroUIDs[i] && Models[i] != null;
                bNoCheck = bNoCheck && Info.ResID == DisplayHeroResIDs[i];

                if (bNoCheck)
                {
                    // A model hidden when the lobby was left is shown again and restarts its
                    // default clip.
                    if (Models[i].activeSelf == false)
                    {
                        Models[i].SetActive(true);
                        Models[i].animation.Play(Models[i].animation.clip.name);
                    }
                    if (UnitInfos[i].gameObject.activeSelf == false)
                        UnitInfos[i].gameObject.SetActive(true);
                    UnitInfos[i].SetUnitInfo( (int)Info.Level, (int)Info.Enchant, Res.GetHeroName(Info.Transcend), (int)Info.Grade, Info.ResID, Info.Is2ndTranscend);
                    // Effects are fetched again on each refresh, because SetActiveLobbyUI(false)
                    // dropped the active ones when the lobby closed.
                    SetActiveEffect(Info, i, Res.Scale);

                }
                else
                {
                    if( Models[i] != null )
                    {
                        if (this.TranscendEffect[i] != null)
                        {
                            this.TranscendEffect[i].transform.parent = null;
                            this.TranscendEffect[i].SetActive(false);
                            this.TranscendEffect[i] = null;
                        }
                        if (Transcend2ndEffect[i] != null)
                        {
                            Transcend2ndEffect[i].transform.parent = null;
                            Transcend2ndEffect[i].SetActive(false);
                            Transcend2ndEffect[i] = null;
                        }
                        if (SoulMasterEffect[i] != null)
                        {
                            SoulMasterEffect[i].transform.parent = null;
                            SoulMasterEffect[i].SetActive(false);
                            SoulMasterEffect[i] = null;
                        }
                        GameObject.DestroyImmediate(Models[i]);
                    }
                    // Model variant 1 is used from Transcend 2 upward and 0 below it. The model
                    // takes the slot's local rotation and world position, and its own scale times
                    // Res.Scale.
                    Models[i] = ResouceManager.instance.Create3DModel(Info.ResID, Info, Info.Transcend >= 2.0F ? 1 : 0 );
                    Models[i].transform.rotation = DisplayPoint[i].transform.localRotation;
                    Models[i].transform.localPosition = DisplayPoint[i].transform.position;
                    Models[i].transform.localScale = Models[i].transform.localScale * Res.Scale;
                    SetActiveEffect(Info, i, Res.Scale);

                    // The summon effect from resource effect 5 is made a child of the new model,
                    // half a unit below its origin, so destroying the model removes it too.
                    GameObject StageSumon = UnityEngine.Object.Instantiate(Resources.Load(ResouceManager.instance.GetResEffect(5).ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;

                    StageSumon.transform.parent = Models[i].transform;
                    Vector3 vEffectPosition = Vector3.zero;
                    vEffectPosition.y = -0.5f;
                    StageSumon.transform.localPosition = vEffectPosition;
                    StageSumon.transform.localScale = Vector3.one;
                    StageSumon.SetActive(true);

                    if (UnitInfos[i].gameObject.activeSelf == false)
                        UnitInfos[i].gameObject.SetActive(true);
                    UnitInfos[i].SetUnitInfo((int)Info.Level, (int)Info.Enchant, Res.GetHeroName(Info.Transcend), (int)Info.Grade, Info.ResID, Info.Is2ndTranscend);

                    // Recorded only after a rebuild. These static entries drive the reuse test
                    // above.
                    DisplayHeroUIDs[i] = Info.UID;
                    DisplayHeroResIDs[i] = Info.ResID;
                }
            }
        }
    }

    void MessageBoxCallback_ExitGame(bool bResult)
    {
        // Callback of the exit box shown when escape is pressed with one stack entry; only a
        // confirm quits.
        if (bResult)
            Application.Quit();
    }

    /// <summary>
    /// The first frame only starts the fade-in. After that, escape outside both tutorials and while
    /// buttons are enabled goes to the last popup if one exists. Otherwise the item-enchant or
    /// antique screens handle their own back step, any other sub-screen is popped, and a single
    /// stack entry brings up the quit box. The startup state is then checked and the models take
    /// touch input.
    /// </summary>
    void Update()
    {
        if( !bIsFadeInStarted )
        {
            screenChanger.FadeIn();
            bIsFadeInStarted = true;
            return;
        }

        if( Input.GetKeyDown( KeyCode.Escape ) && !PopupUI_Tutorial2.bStartingNow && !PopupUI_Tutorial.IsTutorial() )
        {
            if (UIButton.DisableAll)
                return;

            if (!Singleton_PrefabUI_Count.IsExistPopupObject)
            {
                if (ScreenChanger.StackFunc.Count > 1)
                {
                    // Enchant and evolution share ItemEnchantUI, and antique has a skill
                    // sub-state. These screens handle the back key themselves instead of being
                    // popped directly.
                    if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.ItemEnchantMng ||
                        ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.ItemEvolutionMng)
                    {
                        ItemEnchantUI.PressBackKey();
                    }
                    else if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.ModeAntique ||
                        ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.AntiqueHeroSkill)
                    {
                        ModeAntiqueUI.PressBackKey();
                    }
                    else
                    {
                        ReturnLobby();
                    }
                }
                else
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NoticeWantExitGame"), MessageBoxCallback_ExitGame, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                }
            }
            else
            {
                Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
            }
        }
        // Runs once per scene, because SuccessGetData is replaced by Complete before the work. It
        // opens the retry popup when iRetryMapIndex is above 0, refreshes buffs, hides the waiting
        // indicator and opens a message box the second tutorial left waiting.
        if( GetDataState == EGetDataState.SuccessGetData )
        {
            GetDataState = EGetDataState.Complete;

            if (iRetryMapIndex > 0)
                Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.OpenPopupWindow(iRetryMapIndex, MessageBoxCallBack_EnterBattleState);

            GlobalBuffCont.UpdateGlobalBuff();
            
            if (lobbyIndicator != null && lobbyIndicator.activeSelf)
            {
                lobbyIndicator.SetActive(false);
            }

            if (PopupUI_Tutorial2.bWaitOpenMessageBox == true)
            {
                PopupUI_Tutorial2.bWaitOpenMessageBox = false;
                OnClickMessageBox();
            }
        }

        UpdateInput();
    }

    /// <summary>
    /// Story map screen, opened by AckStartBattle. It leaves BackPanel alone and advances the first
    /// tutorial on both open and close.
    /// </summary>
    void SetActiveNormalModeUI(bool b)
    {
        if (true == b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoStoryTitle");
            this.normalModeUI.gameObject.SetActive(true);
            this.normalModeUI.OpenUI();
        }
        else
        {
            this.normalModeUI.OnCloseUI();
        }
                
        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    /// <summary>
    /// Start also calls this with false before the screen was ever opened. BackPanel follows b in
    /// both directions.
    /// </summary>
    void SetActiveModeUI(bool b)
    {
        BackPanel.SetActive(b);
                
        if( b )
        {
            this.modeUI.gameObject.SetActive( b );
            this.LbTopInfoTitle.text = Localization.Get( "UITopInfoVSTitle" );
            this.modeUI.OpenUI();
        }
        else
        {
            this.modeUI.OnCloseUI();
        }
    }

    /// <summary>
    /// ModeHeroUI serves hero battle, guild tower and tower defence. Each of those SetActive
    /// methods picks the mode type and title, and all of them close through the same OnCloseUI.
    /// </summary>
    void SetActiveModeHeroUI(bool b)
    {
        BackPanel.SetActive(b);
        if (b)
        {
            this.modeHeroUI.gameObject.SetActive(true);
            this.modeHeroUI.SetModeUI(ModeHeroUI.EModeUIType.HeroBattle);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoHeroBattle");
        }
        else
        {
            this.modeHeroUI.OnCloseUI();
        }
    }

    void SetActiveModeWeeklyDungeonUI(bool b)
    {
        BackPanel.SetActive(b);
        if (b)
        {
            this.modeWeeklyDungeonUI.gameObject.SetActive(true);
            this.modeWeeklyDungeonUI.OpenUI();
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoWeeklyDungeon");
        }
        else
        {
            this.modeWeeklyDungeonUI.OnCloseUI();
        }
    }

    /// <summary>
    /// Unlike most mode screens, dominion leaves BackPanel unchanged.
    /// </summary>
    void SetActiveModeDominionUI(bool b)
    {
        if (b)
        {
            this.modeDominionUI.gameObject.SetActive(true);
            this.modeDominionUI.OpenUI();
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoGuildTowerDefence");
        }
        else
        {
            this.modeDominionUI.OnCloseUI();
        }
    }

    void SetActiveChampLeagueUI(bool b)
    {
        BackPanel.SetActive(b);
        if (b)
        {
            this.modeChampLeagueUI.gameObject.SetActive(true);
            this.modeChampLeagueUI.OpenUI();
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoHeroArena");
        }
        else
        {
            this.modeChampLeagueUI.OnCloseUI();
        }
    }

    void SetActiveModeGuildTowerUI(bool b)
    {
        BackPanel.SetActive(b);
        if (b)
        {
            this.modeHeroUI.gameObject.SetActive(true);
            this.modeHeroUI.SetModeUI(ModeHeroUI.EModeUIType.GuildTowerDefence);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoGuildTowerDefence");
        }
        else
        {
            this.modeHeroUI.OnCloseUI();
        }
    }

    void SetActiveModeTowerUI(bool b)
    {
        BackPanel.SetActive(b);
        if (b)
        {
            this.modeHeroUI.gameObject.SetActive(b);
            this.modeHeroUI.SetModeUI(ModeHeroUI.EModeUIType.TowerDefence);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoTowerDefence");
        }
        else
        {
            this.modeHeroUI.OnCloseUI();
        }
    }
    /// <summary>
    /// Opens through OpenUI without activating the object here, and closes by deactivating the
    /// object instead of calling OnCloseUI. BackPanel is not touched.
    /// </summary>
    void SetActiveAntiqueUI(bool b)
    {
        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UIAntiqueTitle");
            ModeAntiqueUI.OpenUI();
        }
        else
        {
            ModeAntiqueUI.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Opening only activates the object and sets the title, without an OpenUI call. Closing goes
    /// through OnCloseUI.
    /// </summary>
    void SetActiveInfiniteTowerUI(bool b)
    {
        if (b)
        {
            this.ModeInfiniteTowerUI.gameObject.SetActive(b);
            this.LbTopInfoTitle.text = Localization.Get("UIInfiniteTower");
        }
        else
        {
            ModeInfiniteTowerUI.OnCloseUI();
        }
    }

    /// <summary>
    /// Shows or hides the lobby itself. Showing opens the UI, rebuilds the deck models, clears
    /// iRetryMapIndex, advances the tutorials, refreshes messages and stickers, and refreshes buffs
    /// only once the data state is Complete. Hiding closes the UI, detaches the active effects and
    /// stops the buffs. In both cases the models follow b and the top user bar takes the opposite
    /// state.
    /// </summary>
    void SetActiveLobbyUI(bool b)
    {
        lobbyUI.gameObject.SetActive(b);
        if (b)
        {
            lobbyUI.OpenUI();

            UpdateCurrentDeck();
            iRetryMapIndex = 0;
        }
        else
        {
            lobbyUI.OnCloseUI();

            // Only active effects are detached and dropped. Inactive ones keep their array entry
            // until UpdateCurrentDeck clears the slot.
            for (int i = 0; i < this.TranscendEffect.Length; ++i)
            {
                if (this.TranscendEffect[i] != null)
                {
                    if (this.TranscendEffect[i].gameObject.activeSelf)
                    {
                        this.TranscendEffect[i].transform.parent = null;
                        this.TranscendEffect[i].gameObject.SetActive(false);
                        this.TranscendEffect[i] = null;
                    }
                }
                if (Transcend2ndEffect[i] != null)
                {
                    if (Transcend2ndEffect[i].gameObject.activeSelf)
                    {
                        Transcend2ndEffect[i].transform.parent = null;
                        Transcend2ndEffect[i].gameObject.SetActive(false);
                        Transcend2ndEffect[i] = null;
                    }
                }
                if (SoulMasterEffect[i] != null)
                {
                    if (SoulMasterEffect[i].gameObject.activeSelf)
                    {
                        SoulMasterEffect[i].transform.parent = null;
                        SoulMasterEffect[i].gameObject.SetActive(false);
                        SoulMasterEffect[i] = null;
                    }
                }
            }
        }

        // Model Active 
        for (int i = 0; i < 4; ++i)
            if (Models[i] != null)
                Models[i].SetActive(b);

        // The top bar holds LbTopInfoTitle, which the sub-screens set, so it shows exactly while
        // the lobby is hidden.
        this.TopUserInfoUI.SetActive(!b);

        if (b)
        {
            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }

            if (PopupUI_Tutorial2.CheckTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            }

            RefreshMsgInfo();
            StickerMng.UpdateNewItemHero();

            // Before Complete, Update performs the first buff refresh instead.
            if (GetDataState == EGetDataState.Complete)
            {
                GlobalBuffCont.UpdateGlobalBuff();
            }
        }
        else
        {
            GlobalBuffCont.StopGlobalBuff();
        }
    }

    void SetActiveGuildVS(bool b)
    {
        BackPanel.SetActive( b );

        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoGuildVS");
            guildVS.OpenUI();
        }
        else
        {
            guildVS.OnCloseUI();
        }
    }

    /// <summary>
    /// The title is built in the shared Utility.Game.stringBuilder, which is emptied before and
    /// after use. The format text is chosen by side, and the fortress number is inserted into it.
    /// </summary>
    void SetActiveGuildVSArena(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            Utility.Game.stringBuilder.Length = 0;

            WebProtocol_GuildVSInGame protocol = (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));
            if (protocol.bIsTheirFortress == true)
            {
                Utility.Game.stringBuilder.AppendFormat( Localization.Get( "TheirGuildFortress" ), protocol.FortressNum );
                this.LbTopInfoTitle.text = Utility.Game.stringBuilder.ToString();
            }
            else
            {
                Utility.Game.stringBuilder.AppendFormat( Localization.Get( "OurGuildFortress" ), protocol.FortressNum );
                this.LbTopInfoTitle.text = Utility.Game.stringBuilder.ToString();
            }

            Utility.Game.stringBuilder.Length = 0;

            guildVSArenaUI.OpenUI();
        }
        else
        {
            guildVSArenaUI.OnCloseUI();
        }
    }

    void SetActiveArenaSquadMng(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.arenaSquadMngUI.gameObject.SetActive(true);
            arenaSquadMngUI.OpenUI();
        }
        else
        {
            arenaSquadMngUI.OnCloseUI();
        }
    }
   
    /// <summary>
    /// During the second tutorial a DeckManager_Tut component is added to the same object, the
    /// normal manager is disabled and the tutorial one opens. Closing picks the component by the
    /// same flag, so bStartingNow has to read the same when the screen closes as when it opened.
    /// The other tutorial-aware screens below follow this pattern.
    /// </summary>
    void SetActiveDeckMgr(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.DeckMgrUI.gameObject.SetActive(b);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoDeckTitle");

            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }

            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempDeckUI = this.DeckMgrUI.gameObject.AddComponent<DeckManager_Tut>();
                this.DeckMgrUI.enabled = false;
                tempDeckUI.OpenUI();
            }
            else
            {
                this.DeckMgrUI.OpenUI();
            }
        }
        else
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempDeckUI = this.DeckMgrUI.gameObject.GetComponent<DeckManager_Tut>();
                tempDeckUI.OnCloseUI();
            }
            else
            {
                this.DeckMgrUI.OnCloseUI();
            }
        }
    }

    void SetActiveHeroEnchantMgr(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.HeroEnchantMgrUI.gameObject.SetActive(b);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoHeroEnchant");

            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }
        else
        {
            this.HeroEnchantMgrUI.OnCloseUI();
        }
    }

    void SetActiveHeroChangeExp(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.heroChangeExpUI.gameObject.SetActive(b);

            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempDeckUI = this.heroChangeExpUI.gameObject.AddComponent<HeroChangeExpUI_Tut>();
                this.heroChangeExpUI.enabled = false;
                tempDeckUI.OpenUI();
            }
            else
            {
                this.heroChangeExpUI.OpenUI();
            }

            this.LbTopInfoTitle.text = Localization.Get("UIHeroChangeExp");
        }
        else
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempDeckUI = this.heroChangeExpUI.gameObject.GetComponent<HeroChangeExpUI_Tut>();
                tempDeckUI.OnCloseUI();
            }
            else
            {
                this.heroChangeExpUI.OnCloseUI();
            }
        }
    }

    /// <summary>
    /// Same tutorial pattern. When closing during the tutorial finds no tutorial component, it
    /// falls back to the normal manager. The title depends on whether the manager is in its
    /// second-transcend state.
    /// </summary>
    void SetActiveHeroTranscendMgr(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.HeroTranscendMgrUI.gameObject.SetActive( true );

            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempHeroTranscend = this.HeroTranscendMgrUI.gameObject.AddComponent<HeroTranscendManager_Tut>();
                this.HeroTranscendMgrUI.enabled = false;
                tempHeroTranscend.OpenUI();
            }
            else
            {
                this.HeroTranscendMgrUI.OpenUI();
            }

            if (HeroTranscendMgrUI.IsTranscend2ndState())
            {
                this.LbTopInfoTitle.text = Localization.Get("UITopInfoHeroTranscend2nd");
            }
            else
            {
                this.LbTopInfoTitle.text = Localization.Get("UITopInfoHeroTranscend");
            }
        }
        else
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempHeroTranscend_Tut = this.HeroTranscendMgrUI.gameObject.GetComponent<HeroTranscendManager_Tut>();

                if (null != tempHeroTranscend_Tut)
                {
                    tempHeroTranscend_Tut.OnCloseUI();
                }
                else if (null != HeroTranscendMgrUI)
                {
                    HeroTranscendMgrUI.OnCloseUI();
                }
            }
            else
            {
                this.HeroTranscendMgrUI.OnCloseUI();
            }
        }        
    }

    /// <summary>
    /// The page type was already set by the OnClick handler, so opening only activates the object.
    /// </summary>
    void SetActiveHeroTranscendImmortalMgr(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.HeroTranscendImmortalUI.gameObject.SetActive(b);
        }
        else
        {
            this.HeroTranscendImmortalUI.OnCloseUI();
        }
    }

    /// <summary>
    /// Leaves BackPanel unchanged. Opening only activates the object, and the target hero was set
    /// by OnClick_ImmortalEnchantUI.
    /// </summary>
    void SetActiveImmortalEnchant(bool b)
    {
        if (b)
        {
            this.ImmortalEnchantUI.gameObject.SetActive(b);
        }
        else
        {
            ImmortalEnchantUI.OnCloseUI();
        }
    }

    void SetActiveBadgeCombineUI( bool b )
    {
        BackPanel.SetActive( b );

        if( b )
        {
            this.BadgeCombineUI.gameObject.SetActive( b );
            this.LbTopInfoTitle.text = Localization.Get( "UIItemCombine" );
        }
        else
        {
            BadgeCombineUI.OnCloseUI();
        }
    }

    void SetActiveHeroCombineMgr(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.HeroCombineMgrUI.gameObject.SetActive( b );

            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempHeroTranscend = this.HeroCombineMgrUI.gameObject.AddComponent<HeroCombineManager_Tut>();
                this.HeroCombineMgrUI.enabled = false;
                tempHeroTranscend.OpenUI();
            }
            else
            {
                this.HeroCombineMgrUI.OpenUI();
            }
            
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoHeroCombine");
        }
        else
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempHeroTranscend_Tut = this.HeroCombineMgrUI.gameObject.GetComponent<HeroCombineManager_Tut>();

                tempHeroTranscend_Tut.OnCloseUI();
            }
            else
            {
                this.HeroCombineMgrUI.OnCloseUI();
            }
        }
    }

    void SetActiveHeroBook(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.herobook.gameObject.SetActive(true);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoHeroBook");
        }
        else
        {
            this.herobook.OnCloseUI();
        }
    }

    void SetActiveCostume(bool b)
    {
        BackPanel.SetActive(b);

        if( b )
        {
            this.CostumeUI.gameObject.SetActive(b);
            this.LbTopInfoTitle.text = Localization.Get( "UITopInfoCostume" );
        }
        else
        {
            this.CostumeUI.OnCloseUI();
        }
    }
    /// <summary>
    /// The shop and the guild-coin shop share one ShopUI. The type is set before activation, so
    /// anything the screen does when enabled sees the new type.
    /// </summary>
    void SetActiveShop(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.shop.SetShopType(ShopUI.EShopType.GameShop);
            this.shop.gameObject.SetActive(b);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoShop");
        }
        else
        {
            this.shop.OnCloseUI();
        }
    }

    void SetActiveGuildCoinShop(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.shop.SetShopType(ShopUI.EShopType.GuildShop);
            this.shop.gameObject.SetActive(b);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoShop");
        }
        else
        {
            this.shop.OnCloseUI();
        }
    }
   
    void SetActiveGuild(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.guild.gameObject.SetActive(b);

            this.LbTopInfoTitle.text = Localization.Get("UITopInfoGuild");
        }
        else
        {
            this.guild.OnCloseUI();
        }
    }

    void SetActiveFriendMng(bool b)
    {
        BackPanel.SetActive(b);
        if (b)
        {
            this.friend.gameObject.SetActive(true);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoFriendTitle");
        }
        else
        {
            this.friend.OnCloseUI();
        }
    }

    /// <summary>
    /// Passes the hero currently held by HeroWindow, if any, as the selected hero before the screen
    /// opens.
    /// </summary>
    void SetActiveItemMngUI(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.ItemMngUI.gameObject.SetActive(b);

            if (Singleton_PrefabUI<HeroWindow>.instance.HeroInfo != null)
            {
                this.ItemMngUI.SetSelectedHeroInfo(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo);
            }
            
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoItemTitle");

            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempItemMng = this.ItemMngUI.gameObject.AddComponent<ItemMngUI_Tut>();

                this.ItemMngUI.enabled = false;

                tempItemMng.OpenUI();
            }
            else
            {
                this.ItemMngUI.OpenUI();
            }

            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }
        else
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                ItemMngUI_Tut itemMngUITut = this.ItemMngUI.gameObject.GetComponent<ItemMngUI_Tut>();

                itemMngUITut.OnCloseUI();
            }
            else
            {
                this.ItemMngUI.OnCloseUI();
            }            
        }
    }

    /// <summary>
    /// ItemEnchantUI serves enchant, divide, evolution and transcend, and each SetActive sets
    /// eMngUIState before OpenUI. In the tutorial paths of divide and evolution the state is not
    /// set, and the tutorial component opens instead.
    /// </summary>
    void SetActiveItemEnchantUI(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.ItemEnchantUI.gameObject.SetActive(b);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoEnchantTitle");
                
            ItemEnchantUI.eMngUIState = ItemMngUI_Enchant.EMngUIState.Enchant;
            ItemEnchantUI.OpenUI();

            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }
        else
        {
            ItemEnchantUI.OnCloseUI();
        }
    }

    void SetActiveItemSmeltUI(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoSmeltTitle");
            this.ItemSmeltUI.gameObject.SetActive(true);

            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempSmelt = this.ItemSmeltUI.gameObject.AddComponent<ItemMngUI_Smelt_Tut>();
                ItemSmeltUI.enabled = false;
                tempSmelt.OpenUI();
            }
            else
            {
                ItemSmeltUI.OpenUI();
            }
        }
        else
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempSmelt = this.ItemSmeltUI.gameObject.GetComponent<ItemMngUI_Smelt_Tut>();
                tempSmelt.OnCloseUI();
            }
            else
            {
                ItemSmeltUI.OnCloseUI();
            }
        }
    }

    void SetActiveItemDivideUI(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoDivideTitle");
            this.ItemEnchantUI.gameObject.SetActive(true);

            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempDivide = this.ItemEnchantUI.gameObject.AddComponent<ItemMngUI_Enchant_Tut>();
                ItemEnchantUI.enabled = false;
                tempDivide.OpenUI();
            }
            else
            {
                ItemEnchantUI.eMngUIState = ItemMngUI_Enchant.EMngUIState.Divide;
                ItemEnchantUI.OpenUI();
            }
        }
        else
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempDivide = this.ItemEnchantUI.gameObject.GetComponent<ItemMngUI_Enchant_Tut>();
                tempDivide.OnCloseUI();
            }
            else
            {
                ItemEnchantUI.OnCloseUI();
            }
        }
    }

    void SetActiveItemEvolutionUI(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.ItemEnchantUI.gameObject.SetActive(true);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoEvolutionTitle");

            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempEvolution = this.ItemEnchantUI.gameObject.AddComponent<ItemMngUI_Enchant_Tut>();
                ItemEnchantUI.enabled = false;
                tempEvolution.OpenUI();
            }
            else
            {
                ItemEnchantUI.eMngUIState = ItemMngUI_Enchant.EMngUIState.Evolution;
                ItemEnchantUI.OpenUI();
            }
        }
        else
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                var tempEvolution = this.ItemEnchantUI.gameObject.GetComponent<ItemMngUI_Enchant_Tut>();
                tempEvolution.OnCloseUI();
            }
            else
            {
                ItemEnchantUI.OnCloseUI();
            }
        }
    }

    /// <summary>
    /// The community window is a popup, but it sits on the stack like a screen so the back key
    /// closes it. BackPanel is untouched.
    /// </summary>
    void SetActiveGuildComm(bool b)
    {
        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("GuildTab05");
            Singleton_PrefabUI<PopupUI_CommunitUI>.instance.OpenGuildCommunity();
        }
        else
        {
            Singleton_PrefabUI<PopupUI_CommunitUI>.instance.OnCloseWindow();
        }        
    }

    void SetActiveHeroComm(bool b)
    {
        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("CommHeroInfo");
            // Reads the resource id from HeroWindow's current hero, which therefore has to be set
            // when this screen opens.
            Singleton_PrefabUI<PopupUI_CommunitUI>.instance.OpenHeroCommunity(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.ResID);
        }
        else
        {
            Singleton_PrefabUI<PopupUI_CommunitUI>.instance.OnCloseWindow();
        }
    }

    /// <summary>
    /// Sets the transcend state and opens without activating the object here.
    /// </summary>
    void SetActiveItemTranscendUI(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoHeroTranscend");
            ItemEnchantUI.eMngUIState = ItemMngUI_Enchant.EMngUIState.Transcend;
            ItemEnchantUI.OpenUI();
        }
        else
        {
            ItemEnchantUI.OnCloseUI();
        }
    }

    public void OnClickConfiguration()
    {
        Singleton_PrefabUI<PopupUI_Configuration>.instance.OpenWindow();
    }

    public void OnClick_ArenaSquadMngUI()
    {
        screenChanger.PushUItack(new ActiveDelegate(SetActiveArenaSquadMng), ScreenChanger.ECurrentUIState.ArenaSquadMng);        
    }

    /// <summary>
    /// Loads hero book data first. The screen is pushed only when that load succeeds.
    /// </summary>
    public void OnClickHeroBookUI()
    {
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_HeroBookLoad), AckHeroBookLoad, AckHeroBookLoad);
    }

    void AckHeroBookLoad(int iErrorCode)
    {
        if (iErrorCode == 0)
            screenChanger.PushUItack(new ActiveDelegate(SetActiveHeroBook), ScreenChanger.ECurrentUIState.HeroBook);
    }

    /// <summary>
    /// Remembers targetID, then loads the costume shop category. A category of -1 from the resource
    /// manager means there is none, and nothing opens.
    /// </summary>
    public void OnClick_CostumeItem( int targetID )
    {
        this.CostumeTargetIndex = targetID;

        WebProtocol_ShopListGet protocol = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_ShopListGet ) );
        if( null != protocol )
        {
            int iCategory = ResouceManager.instance.GetShopCategoryCostumeItem();
            
            if( iCategory != -1 )
                protocol.RequestCategory( iCategory, AckShopCostumeList, AckShopCostumeList);
        }
    }

    public void OnClickCostumeBookUI()
    {
        Singleton_PrefabUI<PopupUI_CostumeBook>.instance.OpenPopupWindow();
    }

    /// <summary>
    /// On success the shop costume data is reset before the target is handed to the costume screen
    /// and the screen is pushed.
    /// </summary>
    void AckShopCostumeList(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            ResouceManager.instance.ResetShopCostumeData();
            this.CostumeUI.SetTargetInfo( this.CostumeTargetIndex );
            screenChanger.PushUItack(new ActiveDelegate(SetActiveCostume), ScreenChanger.ECurrentUIState.CostumeItem);
        }
    }

    public void OnClickShopUI()
    {
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_ShopListGet), new OnAckDelegate(AckShopList), new OnAckDelegate(AckShopList));
    }

    void AckShopList(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            screenChanger.PushUItack(new ActiveDelegate(SetActiveShop), ScreenChanger.ECurrentUIState.Shop);
        }
    }

    /// <summary>
    /// Requests the guild-coin tab of the shop list. Its acknowledgement opens the shop in guild
    /// mode.
    /// </summary>
    public void OnClickGuildCoinShopUI()
    {
        WebProtocol_ShopListGet protocol = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet));
        if (null != protocol)
        {
            int iCategory = (int)ShopUI.EShopTab.GuildCoinLimited;

            if (iCategory != -1)
                protocol.RequestCategory(iCategory, AckGuildCoinShopList, AckGuildCoinShopList);
        }
    }

    void AckGuildCoinShopList(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            screenChanger.PushUItack(new ActiveDelegate(SetActiveGuildCoinShop), ScreenChanger.ECurrentUIState.GuildCoinShop);
        }
    }

    /// <summary>
    /// Opens the shop even when the package list failed, after setting bGetFailedPackList on the
    /// shop.
    /// </summary>
    void AckPackListFromShop(int iErrorCode)
    {
        if (iErrorCode != 0)
        {
            shop.bGetFailedPackList = true;
        }
        screenChanger.PushUItack(new ActiveDelegate(SetActiveShop), ScreenChanger.ECurrentUIState.Shop);
    }
    
    public void OnClickGuildUI()
    {
        screenChanger.PushUItack(new ActiveDelegate(SetActiveGuild), ScreenChanger.ECurrentUIState.Guild);
    }

    /// <summary>
    /// A locked button does nothing. In the second tutorial the step advances and the screen opens
    /// without the marketing call.
    /// </summary>
    public void OnClickModeHeroUI()
    {
        if (!this.modeUI.bUnLocks[(int)ModeUI.EContentButtons.MBT_ModeHero])
            return;

        if (PopupUI_Tutorial2.bStartingNow)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            screenChanger.PushUItack(new ActiveDelegate(SetActiveModeHeroUI), ScreenChanger.ECurrentUIState.ModeHero);
            return;
        }

        Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(8);
        screenChanger.PushUItack(new ActiveDelegate(SetActiveModeHeroUI), ScreenChanger.ECurrentUIState.ModeHero);
    }

    /// <summary>
    /// A locked arena shows an unlock hint only when ContentVersion is above 1.0999. The value from
    /// CheckOpen minus 2 is split into two numbers for the text. Example: 9 becomes 7, giving 7/3+1
    /// = 3 and 7%3+1 = 2. The protocol's busy flag is cleared before the request is sent.
    /// </summary>
    public void OnClickArenaUI()
    {
        if (!this.modeUI.bUnLocks[(int)ModeUI.EContentButtons.MBT_Arena])
        {
            if (Launch.LaunchConfig.ContentVersion > 1.0999f)
            {
                int iTutorialLocked = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Champions);
                iTutorialLocked -= 2;
                string strTemp = string.Format(Localization.Get("ChampionsCanOpen"), (iTutorialLocked / 3 + 1), (iTutorialLocked % 3 + 1));
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, strTemp, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
            return;
        }
        
        WebProtocol_ArenaEnter protocol = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));
        if (null != protocol)
        {
            protocol.bIsRequesting = false;
            protocol.Request(new OnAckDelegate(AckEnterArenaMode), new OnAckDelegate(AckEnterArenaMode));
        }
    }

    /// <summary>
    /// During the second tutorial the screen is pushed whatever the error code. Outside it, only
    /// code 0 opens the arena.
    /// </summary>
    void AckEnterArenaMode(int iErrorCode)
    {
        if (PopupUI_Tutorial2.bStartingNow)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            screenChanger.PushUItack(new ActiveDelegate(SetActiveChampLeagueUI), ScreenChanger.ECurrentUIState.Arena);
            return;
        }

        if (iErrorCode != 0)
            return;

        Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(7);

        screenChanger.PushUItack(new ActiveDelegate(SetActiveChampLeagueUI), ScreenChanger.ECurrentUIState.Arena);
    }

    /// <summary>
    /// Tower defence opens only while the boss status is POSSIBLE_ITEM0; any other status shows the
    /// time error.
    /// </summary>
    public void OnClickModeTowerUI()
    {
        if (Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus != BossStatus.POSSIBLE_ITEM0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerEnterTimeError"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        screenChanger.PushUItack(new ActiveDelegate(SetActiveModeTowerUI), ScreenChanger.ECurrentUIState.ModeTower);
    }

    /// <summary>
    /// Start of the dominion chain. On a non-dominion day it first sends a tower-defence
    /// HeroBattleEnter request. Otherwise, or without that protocol, it continues with code 0.
    /// </summary>
    public void OnClickModeDominionUI()
    {
        if (!Singleton<AccountInfo>.instance.IsDominionModeDay())
        {
            WebProtocol_HeroBattleEnter protocol = (WebProtocol_HeroBattleEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnter));
            if (null != protocol)
            {
                protocol.UIType = ModeHeroUI.EModeUIType.TowerDefence;
                protocol.Request(new OnAckDelegate(AckDominionModeEnter_WorldBoss), new OnAckDelegate(AckDominionModeEnter_WorldBoss));
                return;
            }
        }

        AckDominionModeEnter_WorldBoss(0);
    }

    /// <summary>
    /// A locked button does nothing. Otherwise it requests lobby info, and AckWeeklyDungeonEnter
    /// pushes the screen.
    /// </summary>
    public void OnClickModeWeekyDungeonUI()
    {
        if (!this.modeUI.bUnLocks[(int)ModeUI.EContentButtons.MBT_WeeklyDungeon])
            return;

        WebProtocol_WeeklyDungeon Protocol = (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon));
        if (null != Protocol)
        {
            Protocol.reqType = WebProtocol_WeeklyDungeon.ReqType.LobbyInfo;
            Protocol.Request(new OnAckDelegate(AckWeeklyDungeonEnter), new OnAckDelegate(AckWeeklyDungeonEnter));
        }
    }

    /// <summary>
    /// Returns true only when the screen is pushed outside the tutorial. It returns false without a
    /// guild, and also in the tutorial, even though the screen is pushed there.
    /// </summary>
    public bool OnClickModeGuildTowerUI()
    {
        if (!Singleton<AccountInfo>.instance.Account.HasGuild())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildTowerEnterError"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }

        if (PopupUI_Tutorial2.bStartingNow)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            screenChanger.PushUItack(new ActiveDelegate(SetActiveModeGuildTowerUI), ScreenChanger.ECurrentUIState.ModeGuildTower);
            return false;
        }
        else
        {
            screenChanger.PushUItack(new ActiveDelegate(SetActiveModeGuildTowerUI), ScreenChanger.ECurrentUIState.ModeGuildTower);
        }

        return true;
    }
    
    /// <summary>
    /// Advances the second tutorial when active, then loads the land state unless guild dominion
    /// can be played. In that case the land list is cleared and the screen opens at once. A missing
    /// protocol opens nothing.
    /// </summary>
    public void OnClickAntiqueUI()
    {
        if (!this.modeUI.bUnLocks[(int)ModeUI.EContentButtons.MBT_Antique])
            return;

        if (PopupUI_Tutorial2.bStartingNow)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        }

        Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(6);

        if (!Singleton<AccountInfo>.instance.IsCanPlayGuildDominionMode())
        {
            WebProtocol_DominionMode Protocol = (WebProtocol_DominionMode)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode));
            if (null != Protocol)
            {
                Protocol.reqType = WebProtocol_DominionMode.EReqType.LandState;
                Protocol.Request(new OnAckDelegate(AckAntiqueEnter), new OnAckDelegate(AckAntiqueEnter));
            }
        }
        else
        {
            Singleton<AccountInfo>.instance.dominionLandInfoList.Clear();
            AckAntiqueEnter(0);
        }
    }

    void AckAntiqueEnter(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            this.screenChanger.PushUItack(new ActiveDelegate(SetActiveAntiqueUI), ScreenChanger.ECurrentUIState.ModeAntique);
        }
    }

    /// <summary>
    /// As with the arena, the tutorial path pushes whatever the error code.
    /// </summary>
    void AckWeeklyDungeonEnter(int iErrorCode)
    {
        if (PopupUI_Tutorial2.bStartingNow)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            screenChanger.PushUItack(new ActiveDelegate(SetActiveModeWeeklyDungeonUI), ScreenChanger.ECurrentUIState.ModeWeeklyDungeon);
            return;
        }

        if (0 == iErrorCode)
        {
            screenChanger.PushUItack(new ActiveDelegate(SetActiveModeWeeklyDungeonUI), ScreenChanger.ECurrentUIState.ModeWeeklyDungeon);
        }
    }

    /// <summary>
    /// When the world-boss step succeeded and today's server weekday matches the join-start or
    /// play-start weekday, lobby info is requested next. Any other case continues with code 0, so a
    /// failed first step still leads on toward opening the screen.
    /// </summary>
    void AckDominionModeEnter_WorldBoss(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            if (Singleton<AccountInfo>.instance.serverTime.DayOfWeek == Singleton<AccountInfo>.instance.dominionModeJoinStartDate.DayOfWeek ||
                Singleton<AccountInfo>.instance.serverTime.DayOfWeek == Singleton<AccountInfo>.instance.dominionModePlayStartDate.DayOfWeek)
            {
                WebProtocol_DominionMode Protocol = (WebProtocol_DominionMode)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode));
                if (null != Protocol)
                {
                    Protocol.reqType = WebProtocol_DominionMode.EReqType.LobbyInfo;
                    Protocol.Request(new OnAckDelegate(AckDominionModeEnter), new OnAckDelegate(AckDominionModeEnter));
                    return;
                }
            }
        }
        AckDominionModeEnter(0);
    }

    /// <summary>
    /// The last step of the dominion chain. Only a failure of its own land-state request keeps the
    /// screen closed.
    /// </summary>
    void AckDominionModeLandState(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            screenChanger.PushUItack(new ActiveDelegate(SetActiveModeDominionUI), ScreenChanger.ECurrentUIState.ModeDominion);
        }
    }

    /// <summary>
    /// When the lobby info succeeded and dominion cannot be played, land state is requested with
    /// the busy flag reset. When it can be played, the land list is cleared. Every other path calls
    /// AckDominionModeLandState(0).
    /// </summary>
    void AckDominionModeEnter(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            if (!Singleton<AccountInfo>.instance.IsCanPlayGuildDominionMode())
            {
                WebProtocol_DominionMode Protocol = (WebProtocol_DominionMode)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode));
                if (null != Protocol)
                {
                    Protocol.reqType = WebProtocol_DominionMode.EReqType.LandState;
                    Protocol.bIsRequesting = false;
                    Protocol.Request(new OnAckDelegate(AckDominionModeLandState), new OnAckDelegate(AckDominionModeLandState));
                    return;
                }
            }
            else
            {
                Singleton<AccountInfo>.instance.dominionLandInfoList.Clear();
            }
        }
        AckDominionModeLandState(0);
    }

    /// <summary>
    /// A locked button does nothing. Tower info is requested only while the cached fInfos list is
    /// empty; otherwise the cached data is used at once.
    /// </summary>
    public void OnClickInfiniteTowerUI()
    {
        if (!this.modeUI.bUnLocks[(int)ModeUI.EContentButtons.MBT_InfiniteTower])
            return;

        Webprotocol_InfiniteTowerStart protocol = (Webprotocol_InfiniteTowerStart)Singleton<WebClientController>.instance.GetProtocol(typeof(Webprotocol_InfiniteTowerStart));

        if (protocol.fInfos.Count <= 0)
        {
            protocol.Request(new OnAckDelegate(AckRefreshInfiniteInfo), new OnAckDelegate(AckRefreshInfiniteInfo));
        }
        else
        {
            AckRefreshInfiniteInfo(0);
        }
    }

    /// <summary>
    /// On success the second tutorial advances if active, then the infinite tower screen is pushed.
    /// </summary>
    void AckRefreshInfiniteInfo(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            }

            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(9);
            screenChanger.PushUItack(new ActiveDelegate(SetActiveInfiniteTowerUI), ScreenChanger.ECurrentUIState.ModeInfiniteTower);
        }
    }
    
    public void OnClickFriendMng()
    {
        screenChanger.PushUItack(new ActiveDelegate(SetActiveFriendMng), ScreenChanger.ECurrentUIState.FriendMng);
    }
    
    public void OnClickItemMng()
    {
        screenChanger.PushUItack(new ActiveDelegate(SetActiveItemMngUI), ScreenChanger.ECurrentUIState.ItemMng);
    }

    /// <summary>
    /// The item sub-screens open only while the item management screen is active, so they always
    /// stack above it.
    /// </summary>
    public void OnClickItemEnchantMng()
    {
        if (ItemMngUI.gameObject.activeSelf)
            screenChanger.PushUItack(new ActiveDelegate(SetActiveItemEnchantUI), ScreenChanger.ECurrentUIState.ItemEnchantMng);
    }

    public void OnClickItemSmeltMng()
    {
        if (ItemMngUI.gameObject.activeSelf)
            screenChanger.PushUItack(new ActiveDelegate(SetActiveItemSmeltUI), ScreenChanger.ECurrentUIState.ItemSmeltMng);
    }

    public void OnClickItemDivideMng()
    {
        if (ItemMngUI.gameObject.activeSelf)
            screenChanger.PushUItack(new ActiveDelegate(SetActiveItemDivideUI), ScreenChanger.ECurrentUIState.ItemDivideMng);
    }

    public void OnClickItemEvolutionMng()
    {
        if (ItemMngUI.gameObject.activeSelf)
            screenChanger.PushUItack(new ActiveDelegate(SetActiveItemEvolutionUI), ScreenChanger.ECurrentUIState.ItemEvolutionMng);
    }

    public void OnClickItemTranscendMng()
    {
        if (ItemMngUI.gameObject.activeSelf)
            screenChanger.PushUItack(new ActiveDelegate(SetActiveItemTranscendUI), ScreenChanger.ECurrentUIState.ItemTranscendMng);
    }

    public void OnClickGuildCommunity()
    {
        screenChanger.PushUItack(new ActiveDelegate(SetActiveGuildComm), ScreenChanger.ECurrentUIState.GuildCommunity);
    }

    /// <summary>
    /// Closes an open hero window before pushing; SetActiveHeroComm still reads that window's
    /// HeroInfo.
    /// </summary>
    public void OnClickHeroCommunity()
    {
        if( Singleton_PrefabUI<HeroWindow>.instance.gameObject.activeSelf )
        {
        	Singleton_PrefabUI<HeroWindow>.instance.CloseWindow();
        }

        screenChanger.PushUItack(new ActiveDelegate(SetActiveHeroComm), ScreenChanger.ECurrentUIState.HeroCommunity);
    }

    public void OnClickVIP()
    {
        Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenWindowVIPInfo();
    }

    /// <summary>
    /// Ignored while the screen is fading out. Otherwise it loads the land state unless dominion
    /// can be played, in which case the land list is cleared and the battle screen opens at once.
    /// </summary>
    public void OnClickStartBattle()
    {
        if (screenChanger.isFadeOut)
            return;

        Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(5);

        if (!Singleton<AccountInfo>.instance.IsCanPlayGuildDominionMode())
        {
            WebProtocol_DominionMode Protocol = (WebProtocol_DominionMode)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode));
            if (null != Protocol)
            {
                Protocol.reqType = WebProtocol_DominionMode.EReqType.LandState;
                Protocol.Request(new OnAckDelegate(AckStartBattle), new OnAckDelegate(AckStartBattle));
            }
        }
        else
        {
            Singleton<AccountInfo>.instance.dominionLandInfoList.Clear();
            AckStartBattle(0);
        }
    }
    
    /// <summary>
    /// Syncs the server time first. AckStartVS pushes the VS mode screen only on success.
    /// </summary>
    public void OnClickStartVS()
    {
        WebProtocol_SyncServerTime protocol = (WebProtocol_SyncServerTime)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_SyncServerTime));
        if (null != protocol)
        {
            protocol.Request(new OnAckDelegate(AckStartVS), new OnAckDelegate(AckStartVS));
        }
    }

    void AckStartBattle(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            screenChanger.PushUItack(new ActiveDelegate(SetActiveNormalModeUI), ScreenChanger.ECurrentUIState.BattleMode);

            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }
    }

    void AckStartVS(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            }
            screenChanger.PushUItack(new ActiveDelegate(SetActiveModeUI), ScreenChanger.ECurrentUIState.VSMode);            
        }
    }
    
    public void OnClickRewardInfo()
    {
        Singleton_PrefabUI<PopupUI_TimeLevelReward>.instance.OpenPopup();
    }

    public void OnClickSCMode()
    {
        screenChanger.PushUItack(new ActiveDelegate(SetActiveSCMode), ScreenChanger.ECurrentUIState.ModeSC);
    }

    void SetActiveSCMode(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.ModeSCUI.gameObject.SetActive(true);
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoSCMode");    
            ModeSCUI.OpenUI();
        }
        else
        {
            ModeSCUI.OnCloseUI();
        }
    }
    
    /// <summary>
    /// Does nothing while buttons are disabled or a popup is open. Otherwise it pops the top screen
    /// through ForceReturnLobby.
    /// </summary>
    public void ReturnLobby()
    {
        if (UIButton.DisableAll)
            return;

        if(Singleton_PrefabUI_Count.IsExistPopupObject)
            return;

        ForceReturnLobby();
    }
        
    /// <summary>
    /// Pops without those checks. A friend refresh is requested first when one is due, and the
    /// first tutorial advances after the pop.
    /// </summary>
    public void ForceReturnLobby()
    {
        if (KakaoHandler.IsUsable && Singleton<KakaoHandler>.instance.IsRefreshTimeFriends())
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_RefreshKakaoFriends));
        }

        screenChanger.PopUIStack();

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    /// <summary>
    /// Pushes a copy of the top entry straight onto the static stack, so the pop in ReturnLobby
    /// leaves the same screen on top. If ReturnLobby returns early, the extra entry stays on the
    /// stack.
    /// </summary>
    public void RefreshCurrentUI()
    {
        ScreenChanger.SUIState state = ScreenChanger.StackFunc.Peek();
        ScreenChanger.StackFunc.Push(state);

        ReturnLobby();
    }
    
    /// <summary>
    /// Fade-out callback that switches to the Loading scene.
    /// </summary>
    void CompletedFadeOut()
    {
        Application.LoadLevel("Loading");
    }

    /// <summary>
    /// Starts the story battle chosen in the party popup and returns quietly for an unknown map. It
    /// records iRetryMapIndex, sets spawn, scene and loading data, and raises LastEnterMapIdx only
    /// upward; for example, a stored 12 stays 12 when map 8 is entered. The start request carries
    /// the chosen friend; without the protocol the callback runs with 0.
    /// </summary>
    void RequestStoryModeStart()
    {
        int iMapIndex = Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.currentMapIndex;
        ResMap resMap = ResouceManager.instance.GetResMap(iMapIndex);
        if (resMap == null)
            return;

        iRetryMapIndex = iMapIndex;
        Singleton<SpawnManager>.instance.SetSpawnData(resMap.SpawnIndex);

        SceneController.SetMapInfo(resMap, SceneController.EBattleMode.Normal);
        LoadingController.SetLoadSceneInfo(resMap);
        
        int iLastEnterMapIdx = PlayerPrefs.HasKey("LastEnterMapIdx") ? PlayerPrefs.GetInt("LastEnterMapIdx") : 0;
        if (iMapIndex > iLastEnterMapIdx)
            PlayerPrefs.SetInt("LastEnterMapIdx", iMapIndex);
        
        WebProtocol_StoryMode_Start protocol = (WebProtocol_StoryMode_Start)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start));
        if (null != protocol)
        {
            protocol.friendUID = Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.SelectedFriendUID;
            protocol.Request(new OnAckDelegate(NetworkCallBack_StartStoryMode), new OnAckDelegate(NetworkCallBack_StartStoryMode));
        }
        else
        {
            NetworkCallBack_StartStoryMode(0);
        }
    }

    /// <summary>
    /// Answer to the full-hero box: yes starts the battle anyway, and no opens the hero deck
    /// screen.
    /// </summary>
    void MessageBoxCallBack_FullHero(bool bResult)
    {
        if (bResult)
        {
            RequestStoryModeStart();
        }
        else
        {
            ButtonClick_Hero();
        }
    }

    /// <summary>
    /// Answer to the full-equipment box: yes starts the battle, and no opens item management.
    /// </summary>
    void MesssageBoxCallBack_FullEquipment(bool bResult)
    {
        if (bResult)
        {
            RequestStoryModeStart();
        }
        else
        {
            OnClickItemMng();
        }
    }

    /// <summary>
    /// A confirmed party popup starts at once when CheckFullHeroAndItem returns true. Otherwise
    /// starting is left to the two callbacks handed to that check.
    /// </summary>
    void MessageBoxCallBack_EnterBattleState(bool bResult)
    {
        if (!bResult)
            return;
                
        if (Utility.Game.CheckFullHeroAndItem(MessageBoxCallBack_FullHero, MesssageBoxCallBack_FullEquipment))
            RequestStoryModeStart();
    }

    public void OnClickButtonInMap()
    {
        // The map index comes from the UIButtonTabIndex on the button that raised the click.
        int iMapIndex = UIButton.current.gameObject.GetComponent<UIButtonTabIndex>().TabIndex;

        ResMap resMap = ResouceManager.instance.GetResMap(iMapIndex);
        if (resMap == null)
            return;

        Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.OpenPopupWindow(iMapIndex, MessageBoxCallBack_EnterBattleState);

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }
    
    /// <summary>
    /// Only a successful start fades out for half a second and then loads the Loading scene.
    /// </summary>
    void NetworkCallBack_StartStoryMode(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            //Loading
            screenChanger.FadeOut(0.5f, CompletedFadeOut);
        }
    }


    #region Button Click Events

    public void OnClickChat()
    {
        Singleton_PrefabUI<PopupUI_Chat>.instance.OpenWindow(null, ChatSprite);
    }

    /// <summary>
    /// Clears the message new mark before the window opens.
    /// </summary>
    public void OnClickMessageBox()
    {
        SetActiveMsgNew(false);
        Singleton_PrefabUI<PopupUI_MessageBox>.instance.OpenWindow();
    }

    public void OnClickAchieveBox()
    {
        Singleton_PrefabUI<PopupUI_Achieve>.instance.OpenWindow(PopupUI_Achieve.EWindowMode.Daily);
    }

    public void OnClickAchieveBox_Event()
    {
        Singleton_PrefabUI<PopupUI_Achieve>.instance.OpenWindow(PopupUI_Achieve.EWindowMode.Event);
    }

    /// <summary>
    /// Reopens the daily window for OldDayCount, passing false where the automatic check in
    /// AckDailyCheck passes true.
    /// </summary>
    public void OnClickDailycheck()
    {
        WebProtocol_DailyCheck Protocol = (WebProtocol_DailyCheck)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DailyCheck));
        if (null != Protocol)
        {
            Singleton_PrefabUI<PopupUI_Daily>.instance.OpenWindow(Protocol.OldDayCount, false);
        }
    }

    public void OnClickMenuGroupOpen()
    {

    }

    public void OnClickMenuGroupClose()
    {

    }

    /// <summary>
    /// Tests whether the pointer is over a 2D collider on layers 12 or 15, giving the mask 4096 |
    /// 32768. The pointer is mapped into the UI camera's world space, and a ray with zero direction
    /// tests just that point.
    /// </summary>
    bool IsHitUI()
    {
        int iUILayer = 1 << 12;
        iUILayer |= 1 << 15;

        Vector2 worldPos = uiCamera.ScreenToWorldPoint(Input.mousePosition);

        Ray2D Ray = new Ray2D(worldPos, Vector2.zero);

        RaycastHit2D hit = Physics2D.Raycast(Ray.origin, Ray.direction, Mathf.Infinity, iUILayer);

        if (hit.collider != null) return true;

        return false;
    }

    /// <summary>
    /// Touch handling for the lobby models, only while the lobby is on top of the stack. A press
    /// not over the UI picks the root object of a layer-10 collider under the pointer. A release
    /// still over a layer-10 collider plays that model's touch animation. While held, horizontal
    /// drags turn the model.
    /// </summary>
    void UpdateInput()
    {
        if (ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.Lobby)
            return;

        if (Input.GetButtonDown("Fire1") && !IsHitUI())
        {
            int layerMask = 1 << 10;
            Ray Ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(Ray, out hit, Mathf.Infinity, layerMask))
            {
                TouchedModel = hit.collider.gameObject.transform.root.gameObject;
                TouchedPosition = Input.mousePosition;
            }
        }

        if (Input.GetButtonUp("Fire1"))
        {
            // The release ray only checks that some layer-10 collider is under the pointer, and
            // TouchedModel is cleared either way. The rotation below then stops in the same frame.
            if (TouchedModel != null)
            {
                int layerMask = 1 << 10;
                Ray Ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(Ray, out hit, Mathf.Infinity, layerMask))
                {
                    PlayModelAnimation(TouchedModel);
                }
                TouchedModel = null;
            }
        }

        if (TouchedModel != null)
        {
            Vector3 vAngle = TouchedModel.transform.localEulerAngles;
            // The drag is scaled so a full screen width equals 800 degrees. Example: on a 1600 px
            // wide screen, moving from x 900 to 800 gives 100/1600*800 = 50 degrees added to Y.
            float angleY = TouchedPosition.x - Input.mousePosition.x;
            angleY /= Screen.width;
            angleY *= 800f;
            vAngle.y += angleY;

            TouchedPosition = Input.mousePosition;

            TouchedModel.transform.localEulerAngles = vAngle;
        }
    }

    /// <summary>
    /// Plays a touch animation and then returns to the model's default clip. For a display-slot
    /// model, the resource's random lobby animation is used, with the group resource when the
    /// costume is hidden. A random lobby sound plays only if none of the hero's lobby sounds is
    /// already playing. With no animation from the resource, a random clip is chosen instead.
    /// </summary>
    void PlayModelAnimation(GameObject TouchedModel)
    {
        string idleAnim = TouchedModel.animation.clip.name;
        string touchAnim = string.Empty;
        string AnimationSound = string.Empty;
        
        for (int i = 0; i < Models.Length; ++i)
        {
            if (Models[i] == TouchedModel)
            {
                int heroid = DisplayHeroResIDs[i];
                if (Utility.Game.IsHideCostume(DisplayHeroUIDs[i]) == true)
                {
                    ResCreature resCreature = ResouceManager.instance.GetRes(heroid);
                    if (resCreature != null)
                        heroid = resCreature.GroudID;
                }

                ResCreature Res = ResouceManager.instance.GetRes(heroid);
                if (Res == null)
                    break;

                touchAnim = Res.RandLobbyAnim;

                string[] ArrayAnimationSound = Res.arrLobbysSounds;
                bool bIsPlayed = false; 
                for( int i1 = 0; i1 < ArrayAnimationSound.Length; i1++ )
                {
                    if( string.IsNullOrEmpty( ArrayAnimationSound[ i1 ] ) == false)
                    {
                        if( Singleton<SoundManager>.instance.IsPlayedSound( ArrayAnimationSound[ i1 ] ) ) 
                        {
                            bIsPlayed = true;
                        }
                    }
                }

                if( bIsPlayed == false)
                {
                    AnimationSound = Res.RandLobbySound;
                    if( string.IsNullOrEmpty( AnimationSound ) == false )
                    {
                        Singleton<SoundManager>.instance.Active( null, AnimationSound );
                    }
                }

                break;
            }
        }

        // Play Idle after animation if animation doesn't exist
        if (string.IsNullOrEmpty(touchAnim))
        {
            // Clip names containing Clone are skipped, so their entries stay null at the end of
            // the array.
            string[] TempArray = new string[TouchedModel.animation.GetClipCount()];
            int iAryCount = 0;
            foreach (AnimationState anim in TouchedModel.animation)
            {
                if (anim.name.Contains("Clone"))
                    continue;
                TempArray[iAryCount++] = anim.name;
            }
            int arrayCount = TempArray.Length;
            // randomize
            for (int i = 0; i < TempArray.Length - 1; ++i)
            {
                int randomIndex = UnityEngine.Random.Range(0, arrayCount);
                string tempStr = TempArray[arrayCount - 1];
                TempArray[arrayCount - 1] = TempArray[randomIndex];
                TempArray[randomIndex] = tempStr;
                --arrayCount;
            }
            int giIdleAnimCount = 0;
            // Takes the first shuffled name that is not empty, Run, Idle, LobbyIdle or Die.
            // Example: Die, Skill, Idle, Attack picks Skill. If none qualifies, the default clip
            // is used.
            for (giIdleAnimCount = 0; giIdleAnimCount < TempArray.Length; giIdleAnimCount++)
            {
                if (string.IsNullOrEmpty(TempArray[giIdleAnimCount]) ||
                    TempArray[giIdleAnimCount] == "Run" ||
                    TempArray[giIdleAnimCount] == "Idle" ||
                    TempArray[giIdleAnimCount] == "LobbyIdle" ||
                    TempArray[giIdleAnimCount] == "Die")
                {
                    continue;
                }
                break;
            }
            touchAnim = giIdleAnimCount < TempArray.Length ? TempArray[giIdleAnimCount] : idleAnim;
        }

        TouchedModel.animation.CrossFade(touchAnim);
        // The default clip is queued with a 0.5 second fade after the touch clip completes.
        TouchedModel.animation.CrossFadeQueued(idleAnim, 0.5f, QueueMode.CompleteOthers);
    }
    #endregion

    /// <summary>
    /// Opens the new-user pack window when the tutorial completes.
    /// </summary>
    public void TutorialCompleteCallback()
    {
        Singleton_PrefabUI<PopupUI_NewUserPack>.instance.OpenWindow();
    }

    /// <summary>
    /// Blocked during the first tutorial; otherwise it follows the dominion entry chain.
    /// </summary>
    public void OnClickWorldBossPages()
    {
        if (!PopupUI_Tutorial.IsTutorial())
        {
            this.OnClickModeDominionUI();
        }
    }

    public void OnClickGuildVSPage()
    {
        OnClick_GuildVS();
    }

    /// <summary>
    /// With the event on but outside play time, it shows the notice and refreshes the lobby's event
    /// button. With the event off, it shows the notice only. Otherwise it requests event info, or
    /// continues with code 0 when the protocol is missing or busy.
    /// </summary>
    public void OnClickEventDungeonUI()
    {
        if (Singleton<AccountInfo>.instance.eventState == AccountInfo.EEventDungeonState.Event_On)
        {
            if (!Singleton<AccountInfo>.instance.IsEventDungeonPlayTime())
            {
                string str = Localization.Get("EventDungeonNotice05");
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, str, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

                if( null != lobbyUI )
                {
                    lobbyUI.UpdateUIEventDungeon();
                }
                return;                
            }
        }
        else
        {
            string str = Localization.Get("EventDungeonNotice05");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, str, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        WebProtocol_EventDungeon protocol = (WebProtocol_EventDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventDungeon));
        if (null != protocol && !protocol.bIsRequesting)
        {
            protocol.reqType = WebProtocol_EventDungeon.ReqType.EventInfo;
            protocol.Request(new OnAckDelegate(Ack_EventDungeon), new OnAckDelegate(Ack_EventDungeon));
        }
        else
        {
            Ack_EventDungeon(0);
        }
    }

    /// <summary>
    /// Goes on only when the info succeeded and the event is still on.
    /// </summary>
    void Ack_EventDungeon(int iErrorCode)
    {
        if (0 == iErrorCode && Singleton<AccountInfo>.instance.eventState == AccountInfo.EEventDungeonState.Event_On)
        {
            RequestQuestReward();
        }
    }

    /// <summary>
    /// Quest info is requested unless the protocol is missing or busy, in which case the next step
    /// runs with 0.
    /// </summary>
    void RequestQuestReward()
    {        
        WebProtocol_QuestGetInfo Protocol = (WebProtocol_QuestGetInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_QuestGetInfo));
        if (null != Protocol && !Protocol.bIsRequesting)
        {
            Protocol.Request(new OnAckDelegate(AckQuestReward), new OnAckDelegate(AckQuestReward));
        }
        else
        {
            AckQuestReward(0);
        }
    }

    /// <summary>
    /// Pushes the event dungeon screen whenever the event is on, whatever the quest request
    /// returned.
    /// </summary>
    void AckQuestReward(int iErrorCode)
    {
        if (Singleton<AccountInfo>.instance.eventState == AccountInfo.EEventDungeonState.Event_On)
        {
            screenChanger.PushUItack(new ActiveDelegate(SetActiveEventDungeon), ScreenChanger.ECurrentUIState.EventDungeon);
        }
    }

    void SetActiveEventDungeon(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoEventDungeon");
            this.EventDungeonUI.gameObject.SetActive(true);
            EventDungeonUI.OpenUI();
        }
        else
        {
            EventDungeonUI.OnCloseUI();
        }
    }
    
    void SetActiveHallOfFrameUI( bool b )
    {
        BackPanel.SetActive( b );

        if( b )
        {
            this.LbTopInfoTitle.text = Localization.Get( "UITopInfoHallOfFrame" );
            this.hallOfFrameUI.gameObject.SetActive( true );
            hallOfFrameUI.OpenUI();
        }
        else
        {
            hallOfFrameUI.OnCloseUI();
        }
    }

    /// <summary>
    /// Requests the shop list unless the protocol is missing or already busy. The screen opens only
    /// on success.
    /// </summary>
    public void OnClickTreasureStore()
    {
        WebProtocol_TreasureShop Protocol = (WebProtocol_TreasureShop)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TreasureShop));
        if (null != Protocol && !Protocol.bIsRequesting)
        {
            Protocol.reqType = WebProtocol_TreasureShop.ReqType.ShopListInfo;
            Protocol.Request(new OnAckDelegate(AckTreasureStore), new OnAckDelegate(AckTreasureStore));
        }
    }

    void AckTreasureStore(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            screenChanger.PushUItack(new ActiveDelegate(SetActiveTreasureStore), ScreenChanger.ECurrentUIState.TreasureStore);
        }
    }
    void SetActiveTreasureStore(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoTreasureStore");
            this.TreasureStoreUI.gameObject.SetActive(true);
            TreasureStoreUI.OpenUI();
        }
        else
        {
            TreasureStoreUI.OnCloseUI();
        }
    }

    /// <summary>
    /// Requests story quest info, then opens the quest screen on success.
    /// </summary>
    public void OnClickStoryQuest()
    {
        WebProtocol_LoadStoryQuestInfo Protocol = (WebProtocol_LoadStoryQuestInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadStoryQuestInfo));
        if( null != Protocol && !Protocol.bIsRequesting)
        {
            Protocol.Request(new OnAckDelegate(AckLobbyStoryQuestClick), new OnAckDelegate(AckLobbyStoryQuestClick));
        }
    }
    public void AckLobbyStoryQuestClick(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            screenChanger.PushUItack(new ActiveDelegate(SetActiveQuestUI), ScreenChanger.ECurrentUIState.StoryQuest);
        }
    }
    /// <summary>
    /// Sets the quest mark only when the protocol exists and quest content is open.
    /// </summary>
    public void SetLobbyStoryQuestIcon(bool IsNew)
    {
        WebProtocol_LoadStoryQuestInfo Protocol = (WebProtocol_LoadStoryQuestInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadStoryQuestInfo));
        if (null != Protocol)
        {
            if (Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_QuestSystem))
                StoryQuestNewMark.SetActive(IsNew);
        }
    }
    /// <summary>
    /// Passes the request on to the quest screen when it was found.
    /// </summary>
    public void RequstQuestInfo()
    {
        if (null != QuestUI)
        {
            QuestUI.RequestQuestInfo();
        }
    }
    void SetActiveQuestUI(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoQuest");
            this.QuestUI.gameObject.SetActive(true);
            QuestUI.OpenUI();
        }
        else
        {
            QuestUI.OnCloseUI();
        }
    }

    /// <summary>
    /// Both Droiyan entries request the same lobby info, and each pushes its own screen on success.
    /// </summary>
    public void OnClickDroiyanAttack()
    {
        WebProtocol_DroiyanAttackLobbyInfo Protocol = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));
        if (null != Protocol && !Protocol.bIsRequesting)
        {
            Protocol.reqType = WebProtocol_DroiyanAttackLobbyInfo.ReqType.LobbyInfo;
            Protocol.Request(new OnAckDelegate(AckLobbyDroiyanAttack), new OnAckDelegate(AckLobbyDroiyanAttack));
        }
    }

    void AckLobbyDroiyanAttack(int iErrorCode)
    {
        if (0 == iErrorCode)
            screenChanger.PushUItack(new ActiveDelegate(SetActiveDroiyanAttack), ScreenChanger.ECurrentUIState.DroiyanAttackUI);
    }

    void SetActiveDroiyanAttack(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoDroiyanAttack");
            this.ModeDroiyanAttackUI.gameObject.SetActive(true);
            ModeDroiyanAttackUI.OpenUI();
        }
        else
        {
            ModeDroiyanAttackUI.OnCloseUI();
        }
    }

    public void OnClickDroiyanAttackDeckUI()
    {
        WebProtocol_DroiyanAttackLobbyInfo Protocol = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));
        if (null != Protocol && !Protocol.bIsRequesting)
        {
            Protocol.reqType = WebProtocol_DroiyanAttackLobbyInfo.ReqType.LobbyInfo;
            Protocol.Request(new OnAckDelegate(AckLobbyDroiyanAttackEnter), new OnAckDelegate(AckLobbyDroiyanAttackEnter));
        }
    }

    void AckLobbyDroiyanAttackEnter(int iErrorCode)
    {
        if (0 == iErrorCode)
            screenChanger.PushUItack(new ActiveDelegate(SetActiveDroiyanAttackDeckUI), ScreenChanger.ECurrentUIState.DroiyanAttackDeckUI);
    }

    void SetActiveDroiyanAttackDeckUI(bool b)
    {
        BackPanel.SetActive(b);

        if (b)
        {
            this.LbTopInfoTitle.text = Localization.Get("UITopInfoDroiyanAttackDeckUI");
            this.ModeDroiyanAttackDeckUI.gameObject.SetActive(true);
            ModeDroiyanAttackDeckUI.OpenUI();
        }
        else
        {
            ModeDroiyanAttackDeckUI.OnCloseUI();
        }
    }

    /// <summary>
    /// Opens the guide only when the localized text differs from the key itself.
    /// </summary>
    public void OnClick_GuideButton()
    {
        string strURL = Localization.Get("GuideURL");

        if (!strURL.Equals("GuideURL"))
        {
           Utility.Game.OpenURL(strURL);
        }
    }
}
