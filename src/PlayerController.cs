/*
 * Runs the player's side of a battle. It picks which own unit is controlled, turns mouse clicks
 * and drags into attack or move orders, and keeps the skill buttons, party list, summon button,
 * boss bar and option buttons in step with the game. Start finds the game controller for the
 * current battle mode, binds every widget by its path under the object tagged "UICamera", selects
 * the first own unit, and loads saved options. A coroutine then calls UpdateUI every 0.05 s of
 * game time. Clicks are stored as SavedAttackTarget or SavedMovePos and applied to Owner later in
 * the same UpdateInput pass, and only during BattleBegin.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


/**
 * 유닛들을 선택하고 스킬 사용 등의 기본적인 PC 조작을 담당하는 클래스
 */
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Number of party slots looped over when building the party list and when reading or applying
    /// auto-skill settings per slot.
    /// </summary>
    protected const int MAX_PARTY_COUNT = 4;

    //--------------------------------------------------------------------------
    // 변수 선언부
    //--------------------------------------------------------------------------

    //--------------------------------------------------------------------------
    // 마우스 커서 타입 변수.
    //--------------------------------------------------------------------------
    protected enum ECursorState
    {
        Default = 0,                    // 기본
        Attack,                         // 마우스 타입 공격
        Heal,                           // 마우스 타입 힐
    };

    /// <summary>
    /// Gates click handling in UpdateInput. In Heal state enemy clicks are ignored, and in Attack
    /// state ally clicks are ignored. DragUpdate only runs while this is Default.
    /// </summary>
    protected ECursorState CursorState = ECursorState.Default;

    private Texture2D CursorAttack = null;         // 마우스 타입별 커서 이미지 공격
    private Texture2D CursorHeal = null;           // 마우스 타입별 커서 이미지 힐
    private Texture2D CursorDefault = null;        // 마우스 타입별 커서 이미지 기본

    public Unit Owner;

    protected GameController GC;
    /// <summary>
    /// Set once the pointer has moved more than 25 pixels from DownScreenPos after an ally was
    /// pressed. DragUpdate does nothing unless this is true.
    /// </summary>
    protected bool bTouchDrag;
    /// <summary>
    /// Set only when a click lands on a selectable own hero. It arms the drag-distance check in
    /// UpdateInput, and every release or leaving BattleBegin clears it.
    /// </summary>
    protected bool bTouchDragDown;

    /// <summary>
    /// Unit currently under an active drag. On release it becomes the attack target; DragUpdate
    /// clears it when the pointer leaves it or the unit is not a valid target.
    /// </summary>
    protected Unit DragTarget;
    /// <summary>
    /// Pending attack or heal target from a click or drag release. It is consumed, and set back to
    /// null, the next time UpdateInput issues orders while the battle is running.
    /// </summary>
    protected Unit SavedAttackTarget;

    /// <summary>
    /// Last drag point on layer 9. An x or z of zero is treated as "no point", so a release only
    /// turns into a move when both are nonzero.
    /// </summary>
    protected Vector3 DragMeshPos = Vector3.zero;
    protected Vector3 DownScreenPos = Vector3.zero;
    /// <summary>
    /// Pending move destination. It is applied and cleared together with bSavedMove in the order
    /// step of UpdateInput.
    /// </summary>
    protected Vector3 SavedMovePos;
    protected bool bSavedMove;

    //--------------------------------------------------------------------------
    // 소환수 관련.
    //--------------------------------------------------------------------------
    protected UIButtonMessage Button_CallFriend;
    protected UISprite Button_CallFriend_FriendIcon;
    protected UILabel Button_CallFriend_Duration;

    protected Camera UICamera;
    /// <summary>
    /// Summon slot index mapped to the Time.time of its call. Nothing in this class removes an
    /// entry, so after one successful call IsUsableFriend keeps returning false for that slot.
    /// </summary>
    protected Dictionary<int, float> FriendCallTime = new Dictionary<int, float>();
    /// <summary>
    /// Seconds a summoned friend lasts. It is passed to SpawnMyFriend and also drives the countdown
    /// label in Update_FriendUI.
    /// </summary>
    protected float FriendDuration = 30;       // 소환수 유지 시간.

    //--------------------------------------------------------------------------
    // 스킬 관련.
    //--------------------------------------------------------------------------
    protected GameObject Panel_Skill;
    /// <summary>
    /// The skill-slot arrays hold five entries, but InitSkillUI only fills slots 0 to 2 through
    /// MakeSkillObject. Code that walks them checks for null or stays within the first three.
    /// </summary>
    protected GameObject[] SkillItems = new GameObject[5];
    protected UISprite[] UI_ActiveSkills = new UISprite[5];
    protected UIButton[] UI_Button_ActiveSkills = new UIButton[5];
    protected UISprite[] UI_ActiveSkills_CoolTime = new UISprite[5];
    protected GameObject[] SkillActiveEffect = new GameObject[5];
    /// <summary>
    /// Combined remaining cooldown per slot from the previous UI tick. Update_SkillUI compares
    /// against it to detect the moment a skill becomes ready.
    /// </summary>
    protected float[] fOldRemainTime = new float[5];
    protected UILabel[] UILabel_ActiveSkills_CoolTime = new UILabel[5];
    protected GameObject[] Background_Skill = new GameObject[5];

    /// <summary>
    /// Shared scratch builder. Every user sets Length to 0 before appending and again afterwards,
    /// so no text leaks from one label into another.
    /// </summary>
    protected StringBuilder Text_Builder = new StringBuilder();

    //--------------------------------------------------------------------------
    // 툴팁.
    //--------------------------------------------------------------------------
    protected UIPanel Panel_SkillTooltip;
    protected UISprite Sprite_SkillTooltip;
    protected UILabel Label_SkillTooltip_Desc;
    protected UILabel Label_SkillTooltip_Name;
    protected UILabel Label_SkillTooltip_CoolTime;

    /// <summary>
    /// Format string cached once in InitSkillUI. Its first placeholder receives the skill cooldown
    /// as a whole number.
    /// </summary>
    protected string Localized_CoolTime;

    //--------------------------------------------------------------------------
    // 오토 스킬 보조표시.
    //--------------------------------------------------------------------------

    protected GameObject[] PN_SkillAutoActive = new GameObject[5];
    protected float OldScale = 0.83f;
    protected Vector3 SelectScale = new Vector3(1.0f, 1.0f, 1.0f);
    protected Vector3 NormalScale = new Vector3(0.83f, 0.83f, 0.83f);

    /// <summary>
    /// Time.time after which the tooltip hides. During the last second before it, the panel alpha
    /// fades from 1 to 0.
    /// </summary>
    protected float EndTime_SkillTooltip = 0.0f;
    /// <summary>
    /// Time.time when a skill button was pressed, or -1 when no press is waiting.
    /// UpdateSkillTooltip fills the tooltip once and then resets this to -1.
    /// </summary>
    protected float PressTime_SkillButton = -1.0f;
    /// <summary>
    /// Skill of the pressed button, read from Owner.ActiveSkills by the OnPress handlers.
    /// </summary>
    protected Skill Press_Skill = null;

    //--------------------------------------------------------------------------
    // 아군 캐릭터 창
    //--------------------------------------------------------------------------
    protected int TabPartyIndex = 0;
    protected GameObject Panel_Party;
    /// <summary>
    /// One element per party slot, filled in InitPartyUI. Element i is linked to GC.MyUnits[i],
    /// which OnChangeOwner relies on when it reuses the element index as a unit index.
    /// </summary>
    protected UIPartyElement[] PartyElements;
    protected Vector3 PartyElementPos;

    //--------------------------------------------------------------------------
    // 설정.
    //--------------------------------------------------------------------------
    protected GameObject Global_GuildBuff = null;
    protected GameObject Global_GuildBuffTooltip = null;

    protected UISprite Button_AutoOnOff = null;
    protected UILabel   LbAutoOnOffCnt = null;
    protected UIButtonMessage BtGameSpeedUP = null;
    protected UISprite Button_GameSpeedUP = null;
    protected UISprite Button_Pause = null;
    protected UISprite Button_Chat = null;

    // 보스
    GameObject  BossHP       = null;
    protected UISprite  SpBossHP      = null;
    UILabel     LbBossName   = null;
    protected UILabel   LbBossHP      = null;
    /// <summary>
    /// Unit whose HP the boss bar shows. UpdateUI refreshes the bar only while this is non-null;
    /// AddBoss sets it and RemoveBoss clears it.
    /// </summary>
    [System.NonSerialized] public Unit BossUnit     = null;

    //-------------------------------------------------------
    // 아카이브용 UI
    protected bool bIsAuto = false;
    protected bool bIsPause = false;

    protected UIPanel PNTimerBar = null;
    protected GameObject TimerBar = null;
    protected UISprite SpTimerGauge = null;
    protected UISprite SpClock = null;
    protected UILabel LbTimerAmount = null;

    protected GameObject TowerTitle = null;
    protected UILabel LbBattleTime = null;

    /// <summary>
    /// Only written through the setter below; nothing in this class reads it.
    /// </summary>
    protected bool _IsViewSkillSet = false;

    public bool IsViewSkillSet
    {
        set { _IsViewSkillSet = value; }
    }


    /// <summary>
    /// Two separate speed cycles. Values 0 and 1 form the normal cycle and values 3 to 5 the cash
    /// cycle. NormalMax (2) and CashMax (6) are bounds used for clamping and wrapping, never
    /// selected states.
    /// </summary>
    protected enum EGameSpeedUp
    {
        NormalSpeed1X,
        NormalSpeed1HalfX,
        NormalMax,
        CashSpeed1X,
        CashSpeed2X,
        CashSpeed1HalfX,
        CashMax,
    }

    protected EGameSpeedUp GameSpeedUp = EGameSpeedUp.NormalSpeed1X;
    /// <summary>
    /// "1" marks a player allowed to use the cash speed cycle and "0" a player limited to the
    /// normal cycle. It is decided in InitGamePlayUI and compared as a string everywhere else.
    /// </summary>
    protected string SpeedCashUser = "0";

    protected UILabel Label_Reason;

    /// <summary>
    /// Display flags loaded from PlayerPrefs. UpdateShowOption pushes them to the HUD managers.
    /// </summary>
    protected bool bIsAlwaysShowHPBar = false;
    protected bool bIsShowBuffIcon = false;
    protected bool bIsShowDamage = false;

    /// <summary>
    /// Time.time at which the reason label hides. Update_ReasonText derives the label's fading
    /// alpha from the time left until then.
    /// </summary>
    private float fEndTime_ReasonText = -1.0f;
    private float fShowReasonDuration = 2.0f;

    /// <summary>
    /// Defers all setup to the virtual Init so that derived controllers can change it.
    /// </summary>
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Setup order matters. The UI lookups must run before SetOwner, because OnChangeOwner walks
    /// PartyElements and returns early while Panel_Skill is null. InitFriendUI must precede
    /// InitGamePlayUI, which hides Button_CallFriend during the tutorial. SetOwner runs before
    /// LoadOption so that ActiveSkillRot sees a non-null Owner.
    /// </summary>
    protected virtual void Init()
    {
        // Both versus modes need the hero-battle controller component; every other mode uses the
        // plain GameController on the same object.
        switch (SceneController.Mode)
        {
            case SceneController.EBattleMode.HeroVS:
            case SceneController.EBattleMode.FriendVS:
                {
                    GC = gameObject.GetComponent<GameController_BattleHero>();
                } break;

            default:
                {
                    GC = gameObject.GetComponent<GameController>();
                } break;
        }

        // Camera used by IsHitUI to test whether a click landed on UI.
        UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();

        InitSkillUI();
        InitFriendUI();
        InitPartyUI();
        InitGamePlayUI();

        /// 최초로 보여질 유닛은 첫번째 유닛.
        SetOwner(GC.MyUnits[0]);

        // Starts the periodic UI refresh. UpdateUI is not driven from Update.
        StartCoroutine(StartTick());

        LoadOption();

        // Singleton Attach
        Singleton<AutoStartBattleController>.instance.AttachAutoBattle(Button_Pause, GC);
    }

    void Tick()
    {
        UpdateUI();
    }

    protected IEnumerator StartTick()
    {
        // WaitForSeconds counts scaled time. While Time.timeScale is 0 (paused) the tick stops,
        // and at 2x speed it runs every 0.025 real seconds.
        yield return new WaitForSeconds(1.0f);
        
        while (true)
        {
            Tick();
            yield return new WaitForSeconds(0.05f);
        }
    }

    //--------------------------------------------------------------------------
    // 설정 버튼
    //--------------------------------------------------------------------------
    void OpenOptionWindow()
    {
        Singleton_PrefabUI< PopupUI_InGameOption >.instance.OpenWindow(gameObject, CloseOptionWindow );
    }

    /// <summary>
    /// Callback for the option popup. It rereads the four display keys from PlayerPrefs, where a
    /// missing key reads as 0 (off), and reapplies them.
    /// </summary>
    void CloseOptionWindow(bool bResult)
    {
        int iTemp = PlayerPrefs.GetInt("AlwaysShowHPBar");
        bIsAlwaysShowHPBar = iTemp == 0 ? false : true;

        iTemp = PlayerPrefs.GetInt("ShowBuffIcon");
        bIsShowBuffIcon = iTemp == 0 ? false : true;

        iTemp = PlayerPrefs.GetInt("ShowDamage");
        bIsShowDamage = iTemp == 0 ? false : true;

        iTemp = PlayerPrefs.GetInt("GraphicEffectQuality");
        EffectPool.bIsEffectQuality = iTemp == 0 ? false : true;

        UpdateShowOption();
    }

    /// <summary>
    /// Callback for the team auto-skill popup. It copies each filled slot's auto flag from the
    /// popup onto the unit. Only the slot that is currently Owner updates the on-screen auto
    /// indicator. The button badge is refreshed afterwards.
    /// </summary>
    void CloseAutoSkillOptionWindow(bool bResult)
    {
        for (int i = 0; i < MAX_PARTY_COUNT; ++i)
        {
            if (GC.MyUnits.Count <= i) continue;

            if (Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.IsAutoSkillSlot(i))
            {
                GC.MyUnits[i].SetAutoPlay(true);
                if (Owner == GC.MyUnits[i])
                    ActiveSkillRot(true);
            }
            else
            {
                GC.MyUnits[i].SetAutoPlay(false);
                if (Owner == GC.MyUnits[i])
                    ActiveSkillRot(false);
            }
        }

        UpdateActiveAutoSkillCnt();
    }

    /// <summary>
    /// Clears the retry map index before returning to the lobby.
    /// </summary>
    public void OnClickExit()
    {
        MainLobbyController.iRetryMapIndex = 0;
        GC.ReturnLobby();
    }

    /// <summary>
    /// Same as OnClickExit, but also empties ScreenChanger.StackFunc before leaving.
    /// </summary>
    public void OnClickToMainPage()
    {
        MainLobbyController.iRetryMapIndex = 0;
        ScreenChanger.StackFunc.Clear();
        GC.ReturnLobby();
    }
    
    /// <summary>
    /// Binds the bottom-left and top-right widgets, decides the speed cycle, clamps the saved speed
    /// into that cycle, and sets up the boss bar, timer, guild buff button, tutorial hiding and
    /// cursor textures.
    /// </summary>
    protected virtual void InitGamePlayUI()
    {
        Global_GuildBuff = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft/Button_GuildBuff").gameObject;
        Global_GuildBuffTooltip = Global_GuildBuff.transform.FindChild("PnGlobalBuffToolTip").gameObject;

        Button_AutoOnOff = GameObject.FindGameObjectWithTag("UICamera").transform.
            FindChild("Anchor_BottomLeft/Panel_BottomLeft/Button_AutoSkill").GetComponentInChildren<UISprite>();
        LbAutoOnOffCnt = GameObject.FindGameObjectWithTag("UICamera").transform.
            FindChild("Anchor_BottomLeft/Panel_BottomLeft/Button_AutoSkill").GetComponentInChildren<UILabel>();
        LbAutoOnOffCnt.gameObject.SetActive(false);

        BtGameSpeedUP = GameObject.FindGameObjectWithTag("UICamera").transform.
            FindChild("Anchor_BottomLeft/Panel_BottomLeft/Button_SpeedUP").GetComponent<UIButtonMessage>();
        Button_GameSpeedUP = GameObject.FindGameObjectWithTag("UICamera").transform.
            FindChild("Anchor_BottomLeft/Panel_BottomLeft/Button_SpeedUP").GetComponentInChildren<UISprite>();
        // Starts each battle as a normal-cycle player. The loop below upgrades to the cash cycle
        // when a speed buff qualifies.
        SpeedCashUser = "0";
        // When WebClientController is not usable, the cash cycle is granted outright. Otherwise
        // one buff with a nonzero consumeType, an IncreaseSpeed type and a true
        // CheckGlobalBuffCool result is enough.
        if (Singleton<WebClientController>.instance.IsUsable == true)
        {
            for (int i = 0; i < Singleton<AccountInfo>.instance.gBuffArray.Length; i++)
            {
                if (Singleton<AccountInfo>.instance.gBuffArray[i].consumeType == 0) continue;

                ResGlobalBuff gBuffRes = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[i].BuffIndex));
                if (gBuffRes != null && gBuffRes.BuffType == ResGlobalBuff.BuffEffectType.IncreaseSpeed)
                {
                    if (Singleton<AccountInfo>.instance.CheckGlobalBuffCool(i))
                    {
                        SpeedCashUser = "1";
                    }
                }
            }
        }
        else
        {
            SpeedCashUser = "1";
        }

        // Forces the saved speed into the player's cycle. For a cash user, min(value, 5) and then
        // max(value, 3) give 3 to 5, so a stored 0 becomes 3 (CashSpeed1X). For others, min(value,
        // 1) and max(value, 0) give 0 to 1, so a stored 4 becomes 1.
        int iTemp = PlayerPrefs.GetInt("GameSpeedUp");
        if (SpeedCashUser == "1")
        {
            iTemp = Mathf.Min(iTemp, (int)EGameSpeedUp.CashMax - 1);
            iTemp = Mathf.Max(iTemp, (int)EGameSpeedUp.NormalMax + 1);
        }
        else
        {
            iTemp = Mathf.Min(iTemp, (int)EGameSpeedUp.NormalMax - 1);
            iTemp = Mathf.Max(iTemp, (int)EGameSpeedUp.NormalSpeed1X);
        }

        // Writes the clamped value back, because LoadOption later casts the stored int straight to
        // EGameSpeedUp.
        PlayerPrefs.SetInt("GameSpeedUp", iTemp);

        Button_Pause = GameObject.FindGameObjectWithTag("UICamera").transform.
            FindChild("Anchor_TopRight/Panel_TopRight/Button_Pause").GetComponentInChildren<UISprite>();
        UIButton btChat = GameObject.FindGameObjectWithTag("UICamera").transform.
            FindChild("Anchor_TopRight/Panel_TopRight/Button_Chat").GetComponent<UIButton>();
        // The handler is bound by method name, so renaming OnClickChat silently breaks this
        // button.
        btChat.onClick.Add(new EventDelegate(this, "OnClickChat"));
        Button_Chat = btChat.transform.FindChild("Background").GetComponent<UISprite>();

        Label_Reason = GameObject.FindGameObjectWithTag("UICamera").transform.
            FindChild("Anchor_Bottom/Label_Reason").GetComponent<UILabel>();
        Label_Reason.gameObject.SetActive(false);

        // 보스
        BossHP = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_TopRight/Panel_Boss/BossHPBar").gameObject;
        SpBossHP = BossHP.transform.FindChild("SpHp").GetComponent<UISprite>();
        LbBossName = BossHP.transform.FindChild("LbBossName").GetComponent<UILabel>();
        LbBossHP = BossHP.transform.FindChild("LbHPAmount").GetComponent<UILabel>();
        BossHP.SetActive(false);

        PNTimerBar = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_TopRight/Panel_Timer").GetComponent<UIPanel>();
        TimerBar = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_TopRight/Panel_Timer/TimerBar").gameObject;
        SpTimerGauge = TimerBar.transform.FindChild("SpTimerGauge").GetComponent<UISprite>();
        LbTimerAmount = TimerBar.transform.FindChild("LbTimerAmount").GetComponent<UILabel>();
        SpClock = TimerBar.transform.FindChild("SpClock").GetComponent<UISprite>();
        TimerBar.SetActive(false);
        TowerTitle = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_TopRight/Panel_Gauge").gameObject;
        LbBattleTime = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_TopRight/Panel_Gauge/ScoreGroup/LB_Score").GetComponent<UILabel>();
        TowerTitle.SetActive(false);

        // In the two tower-defence modes the boss bar shows the guild title sprite instead of the
        // normal one.
        bool bIsTowerBattle = SceneController.Mode == SceneController.EBattleMode.TowerDefence || SceneController.Mode == SceneController.EBattleMode.GuildTowerDefence;
        UISprite tempTitle = BossHP.transform.FindChild("SpTitle").GetComponent<UISprite>();
        tempTitle.cachedGameObject.SetActive(!bIsTowerBattle);
        tempTitle = BossHP.transform.FindChild("SpGuildTitle").GetComponent<UISprite>();
        tempTitle.cachedGameObject.SetActive(bIsTowerBattle);

        // The guild buff button stays visible only when slot 0 of gBuffArray resolves to a
        // resource, the mode is one of the five listed, and CheckGlobalBuffCool(0) is true; in
        // that case only its tooltip is hidden. Every other combination hides the button.
        ResGlobalBuff gRes = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[0].BuffIndex));
        if (gRes == null)
        {
            Global_GuildBuff.SetActive(false);
        }
        else if (SceneController.Mode != SceneController.EBattleMode.Antique &&
                SceneController.Mode != SceneController.EBattleMode.VS &&
                SceneController.Mode != SceneController.EBattleMode.InfiniteTower &&
                SceneController.Mode != SceneController.EBattleMode.WeeklyDungeon &&
                SceneController.Mode != SceneController.EBattleMode.EventDungeon)
        {
            Global_GuildBuff.SetActive(false);
        }
        else if (Singleton<AccountInfo>.instance.CheckGlobalBuffCool(0))
        {
            // 프리팹에서 Off 되어있음.
            Global_GuildBuffTooltip.SetActive(false);
        }
        else
        {
            Global_GuildBuff.SetActive(false);
        }

        // During the battle step of the tutorial the bottom-left panel and the summon button are
        // hidden.
        if (PopupUI_Tutorial.IsTutorial() && Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle)
        {
            GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft").gameObject.SetActive(false);
            GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft").gameObject.SetActive(false);
            Button_CallFriend.gameObject.SetActive(false);
        }

        // Cursor textures are loaded from Resources; UpdateCursor picks one of them for each
        // ECursorState.
        CursorDefault = (Texture2D)Resources.Load("Mouse/Curcor_basic", typeof(Texture2D));
        CursorAttack = (Texture2D)Resources.Load("Mouse/Curcor_attack", typeof(Texture2D));
        CursorHeal = (Texture2D)Resources.Load("Mouse/Curcor_heal", typeof(Texture2D));
    }

    /// <summary>
    /// Applies the display flags. With always-visible HP bars enabled it first activates HUDs for
    /// every spawned, living unit. It then hands the flags to the HUD managers and adds or removes
    /// the "OptionEffect" layer bit in the main camera's culling mask according to effect quality.
    /// </summary>
    protected void UpdateShowOption()
    {
        if (bIsAlwaysShowHPBar == true)
        {
            for (int i = 0; i < GC.GetUnitNum(); i++)
            {
                Unit tee = GC.GetUnit(i);
                // Dead or not-yet-spawned units are skipped so that no HUD is activated for them.
                if (tee.bIsDied || tee.IsSpawned == false) continue;

                Singleton<UnitInfoHUDManager>.instance.Active(tee);
            }
        }

        Singleton<UnitInfoHUDManager>.instance.SetAlwaysShowHPBar(bIsAlwaysShowHPBar);
        Singleton<UnitInfoHUDManager>.instance.SetShowBuffIcon(bIsShowBuffIcon);
        Singleton<UnitDamageHUDManager>.instance.bIsShow = bIsShowDamage;

        // Effect Option.
        if (EffectPool.bIsEffectQuality == true)
            Camera.main.cullingMask |= (1 << LayerMask.NameToLayer("OptionEffect"));
        else
            Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("OptionEffect"));


    }

    //--------------------------------------------------------------------------
    // 옵션 데이터 로딩.
    //--------------------------------------------------------------------------
    protected virtual void LoadOption()
    {
        int iData = 0;

        // The tutorial ignores saved settings: auto is off, speed is 1x, and this controller is
        // registered with the tutorial popup. Otherwise the per-slot auto settings and saved speed
        // are loaded.
        if (PopupUI_Tutorial.IsTutorial())
        {
            bIsAuto = false;

            GameSpeedUp = EGameSpeedUp.NormalSpeed1X;

            PopupUI_Tutorial.SetPlayerController(this);

            ActiveSkillRot(false);
        }
        else
        {
            LoadAutoSkillOption();
            GameSpeedUp = (EGameSpeedUp) PlayerPrefs.GetInt("GameSpeedUp");
        }

        // Maps the speed state to its button sprite and Time.timeScale: 1x is 1.0, both 1.5x
        // states are 1.4, and cash 2x is 2.0.
        switch (GameSpeedUp)
        {
            case EGameSpeedUp.NormalSpeed1X:
                Button_GameSpeedUP.spriteName = "Speedup_Off";
                Time.timeScale = 1.0f;
                break;

            case EGameSpeedUp.CashSpeed1X:
                Button_GameSpeedUP.spriteName = "Speed2X_Off";
                Time.timeScale = 1.0f;
                break;

            case EGameSpeedUp.NormalSpeed1HalfX:
            case EGameSpeedUp.CashSpeed1HalfX:
                Button_GameSpeedUP.spriteName = "Speedup_On";
                Time.timeScale = 1.4f;
                break;

            case EGameSpeedUp.CashSpeed2X:
                Button_GameSpeedUP.spriteName = "Speed2X_On";
                Time.timeScale = 2.0f;
                break;
        }

        // Each display option defaults to on (1) the first time. The default is also written to
        // PlayerPrefs, so the option popup and CloseOptionWindow later read the same value.
        if (PlayerPrefs.HasKey("AlwaysShowHPBar") == true)
        {
            iData = PlayerPrefs.GetInt("AlwaysShowHPBar");
        }
        else
        {
            PlayerPrefs.SetInt("AlwaysShowHPBar", 1);
            iData = 1;
        }

        bIsAlwaysShowHPBar = iData == 0 ? false : true;

        if (PlayerPrefs.HasKey("ShowBuffIcon") == true)
        {
            iData = PlayerPrefs.GetInt("ShowBuffIcon");
        }
        else
        {
            PlayerPrefs.SetInt("ShowBuffIcon", 1);
            iData = 1;
        }

        bIsShowBuffIcon = iData == 0 ? false : true;

        if (PlayerPrefs.HasKey("ShowDamage") == true)
        {
            iData = PlayerPrefs.GetInt("ShowDamage");
        }
        else
        {
            PlayerPrefs.SetInt("ShowDamage", 1);
            iData = 1;
        }

        bIsShowDamage = iData == 0 ? false : true;

        // Effect Option.
        if (PlayerPrefs.HasKey("GraphicEffectQuality") == true)
        {
            iData = PlayerPrefs.GetInt("GraphicEffectQuality");
        }
        else
        {
            PlayerPrefs.SetInt("GraphicEffectQuality", 1);
            iData = 1;
        }

        EffectPool.bIsEffectQuality = iData == 0 ? false : true;

        // Creates this key with 0 only when it is missing; it is not read anywhere in this class.
        if (PlayerPrefs.HasKey("BattleStopLevelUP30") == false)
        {
            PlayerPrefs.SetInt("BattleStopLevelUP30", 0);
        }

        UpdateShowOption();
    }

    /// <summary>
    /// Feeds the saved auto-skill bit flag and each party hero into the popup, then applies the
    /// popup's per-slot answer to GC. Slots without a unit are marked empty. Only slot 0 touches
    /// the auto indicator, because Init has just made MyUnits[0] the Owner.
    /// </summary>
    protected virtual void LoadAutoSkillOption()
    {
        int iData = PlayerPrefs.GetInt("AutoSkillOptionFlag");
        Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.AutoSkillFlag = iData;

        for (int i = 0; i < MAX_PARTY_COUNT; ++i)
        {
            if (GC.MyUnits.Count > i)
            {
                Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.SetHeroInfo(i, GC.MyUnits[i].heroInfo, GC.MyUnits[i].PlayerStartSlot);
                if (Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.IsAutoSkillSlot(i))
                {
                    GC.SetAutoPlay(i, true);
                    if (i == 0)
                        ActiveSkillRot(true);

                    Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.SetAutoSkillSlot(i, true);
                }
                else
                {
                    if (i == 0)
                        ActiveSkillRot(false);

                    GC.SetAutoPlay(i, false);
                    Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.SetAutoSkillSlot(i, false);
                }
            }
            else
            {
                Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.SetEmptyInfo(i);
            }
        }

        UpdateActiveAutoSkillCnt();
    }

    //--------------------------------------------------------------------------
    // 소환수
    //--------------------------------------------------------------------------
    protected virtual bool IsUsableFriend(int index)
    {
        // A summon is allowed only during BattleBegin, only when the account has battle friends,
        // and only if this slot has not been called before in this battle.
        if (GC.battleState != GameController.BattleState.BattleBegin) return false;
        if (Singleton<AccountInfo>.instance.battleFriends.Count <= 0) return false;
        if (FriendCallTime.ContainsKey(index) == true) return false;

        return true;
    }

    /**
     * 소환수 버튼
     */
    public virtual void OnClick_CallFriend()
    {
        if (IsUsableFriend(0) == false) return;

        // The call time is recorded only when SpawnMyFriend returns an object, so a failed spawn
        // leaves the button usable.
        if (GC.SpawnMyFriend(0, Owner, FriendDuration) != null)
        {
            Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_friend_call");
            FriendCallTime.Add(0, Time.time);
        }
    }

    /// <summary>
    /// Shows or hides the auto-skill indicators on the three skill buttons. The third one appears
    /// only when Owner has more than two active skills, and with no Owner all three are hidden.
    /// </summary>
    protected virtual void ActiveSkillRot(bool bActive)
    {
        if (Owner == null)
        {
            PN_SkillAutoActive[0].SetActive(false);
            PN_SkillAutoActive[1].SetActive(false);
            PN_SkillAutoActive[2].SetActive(false);
        }
        else
        {
            PN_SkillAutoActive[0].SetActive(bActive);
            PN_SkillAutoActive[1].SetActive(bActive);
            PN_SkillAutoActive[2].SetActive(bActive && (Owner.ActiveSkills.Count > 2));
        }
    }

    protected void EnableSkillControl(bool bEnabled)
    {
        // The enabled flag is written only when it differs, so repeated calls do not toggle
        // components again.
        for (int i = 0; i < (int)UI_Button_ActiveSkills.Length; ++i)
        {
            if (UI_Button_ActiveSkills[i] != null)
            {
                if (UI_Button_ActiveSkills[i].enabled != bEnabled)
                {
                    UI_Button_ActiveSkills[i].enabled = bEnabled;
                }
            }
        }
    }

    // Auto Skill
    public virtual void OnClickAuto()
    {
        // The tutorial uses a single on/off toggle for the whole team and stores flag 15 (bits 0
        // to 3), meaning all four slots are on. Outside the tutorial the per-slot popup opens
        // instead.
        if (PopupUI_Tutorial.IsTutorial())
        {
            AutoSkillOption_Single();

            // 튜토리얼은 전체 동일.
            PlayerPrefs.SetInt("AutoSkillOptionFlag", (int)(1 << 0 | 1 << 1 | 1 << 2 | 1 << 3));
        }
        else
        {
            AutoSkillOption_Team();
        }        
    }

    /// <summary>
    /// Opens the guild buff tooltip with the buff name and the time left until expiry, measured
    /// against the server time. A parse failure leaves the time label unchanged. The alpha tween
    /// restarts on every click.
    /// </summary>
    public void OnClickGlobalGuildBuff()
    {
        ResGlobalBuff gRes = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[0].BuffIndex));
        if (gRes != null)
        {
            Global_GuildBuffTooltip.SetActive(true);
            UILabel tLabel = Global_GuildBuffTooltip.transform.FindChild("LbCool").GetComponent<UILabel>();
            if (tLabel != null)
            {
                DateTime ExpireDateTime;
                if (DateTime.TryParse(Singleton<AccountInfo>.instance.gBuffArray[0].expire, out ExpireDateTime))
                {
                    // The days, hours and minutes come from the TimeSpan components. An expiry 1
                    // day, 3 h and 20 min ahead yields the arguments 1, 3, 20; an expiry already
                    // passed shows 0, 0, 0.
                    TimeSpan ts = ExpireDateTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
                    int iDay = ts.Days;
                    int iHour = ts.Hours;
                    int iMins = ts.Minutes;

                    Utility.Game.stringBuilder.Length = 0;
                    if (ts.TotalSeconds <= 0)
                    {
                        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GlobalBuffTooltipCool"), 0, 0, 0);
                    }
                    else
                    {
                        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GlobalBuffTooltipCool"), iDay, iHour, iMins);
                    }
                    tLabel.text = Utility.Game.stringBuilder.ToString();
                    Utility.Game.stringBuilder.Length = 0;
                }

            }

            tLabel = Global_GuildBuffTooltip.transform.FindChild("LbTitle").GetComponent<UILabel>();
            if (tLabel != null)
            {
                tLabel.text = string.Format(Localization.Get("GlobalBuffTooltipTitle"), gRes.BuffName);
            }

            TweenAlpha tTweenAlpha = Global_GuildBuffTooltip.GetComponent<TweenAlpha>();
            if (tTweenAlpha != null)
            {
                tTweenAlpha.ResetToBeginning();
                tTweenAlpha.Play();
            }
        }
    }

    /// <summary>
    /// Advances to the next speed within the player's cycle, updates the sprite and persists the
    /// choice. While paused, only the state changes and Time.timeScale stays 0 until
    /// OnClickContinue.
    /// </summary>
    public void OnClickGameSpeedUp()
    {
        if (SpeedCashUser == "1")
        {
            int iTemp = (int)GameSpeedUp + 1;
            // The cash cycle goes 3→4→5, and 5+1=6 wraps because 6 % 6 is 0, back to 3. The normal
            // cycle goes 0→1, and 1+1=2 wraps because 2 % 2 is 0, back to 0.
            GameSpeedUp = (EGameSpeedUp)((iTemp % (int)(EGameSpeedUp.CashMax)) == 0 ? (int)(EGameSpeedUp.CashSpeed1X) : iTemp);
        } 
        else
        {
            int iTemp = (int)GameSpeedUp + 1;
            GameSpeedUp = (EGameSpeedUp)((iTemp % (int)( EGameSpeedUp.NormalMax)) == 0 ? (int)(EGameSpeedUp.NormalSpeed1X) : iTemp);
        }

        switch (GameSpeedUp)
        {
            case EGameSpeedUp.NormalSpeed1X:
                Button_GameSpeedUP.spriteName = "Speedup_Off";
                if (bIsPause == false)
                    Time.timeScale = 1.0f;

                break;

            case EGameSpeedUp.CashSpeed1X:
                Button_GameSpeedUP.spriteName = "Speed2X_Off";
                if (bIsPause == false)
                    Time.timeScale = 1.0f;

                break;

            case EGameSpeedUp.NormalSpeed1HalfX:
            case EGameSpeedUp.CashSpeed1HalfX:
                Button_GameSpeedUP.spriteName = "Speedup_On";
                if (bIsPause == false)
                    Time.timeScale = 1.4f;

                break;

            case EGameSpeedUp.CashSpeed2X:
                Button_GameSpeedUP.spriteName = "Speed2X_On";
                if (bIsPause == false)
                    Time.timeScale = 2.0f;

                break;
        }

        PlayerPrefs.SetInt("GameSpeedUp", (int)GameSpeedUp);
    }

    /// <summary>
    /// Clears the pause flag, picks the pause icon according to the auto-start mode, and restores
    /// the time scale of the current speed state using the same values as LoadOption.
    /// </summary>
    public void OnClickContinue()
    {
        bIsPause = false;
        if(Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == true)
        {
            Button_Pause.spriteName = "AutoStart_off_Base";
        }
        else
        {
            Button_Pause.spriteName = "Icon_Pause";
        }

        switch (GameSpeedUp)
        {
            case EGameSpeedUp.NormalSpeed1X:
            case EGameSpeedUp.CashSpeed1X:
                Time.timeScale = 1.0f;
                break;

            case EGameSpeedUp.NormalSpeed1HalfX:
            case EGameSpeedUp.CashSpeed1HalfX:
                Time.timeScale = 1.4f;
                break;

            case EGameSpeedUp.CashSpeed2X:
                Time.timeScale = 2.0f;
                break;
        }
    }

    // 설정
    public void OnClickPause()
    {
        // Freezes game time, which also stops the StartTick coroutine, then opens the option
        // window. CloseOptionWindow does not resume; OnClickContinue does.
        bIsPause = true;
        Button_Pause.spriteName = "Icon_Play";
        Time.timeScale = 0.0f;

        OpenOptionWindow();
    }

    // 채팅
    public void OnClickChat()
    {
        Singleton_PrefabUI<PopupUI_Chat>.instance.OpenWindow(null, Button_Chat);
    }

    //--------------------------------------------------------------------------
    // 아군 초상화
    //--------------------------------------------------------------------------
    protected virtual void InitFriendUI()
    {
        // The summon button starts disabled with a grey icon; Update_FriendUI enables it each tick
        // through IsUsableFriend.
        Button_CallFriend = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_BottomRight/Panel_BottomRight/Button_CallFriend").GetComponent<UIButtonMessage>();
        Button_CallFriend.enabled = false;

        Button_CallFriend_FriendIcon = Button_CallFriend.gameObject.transform.FindChild("FriendIcon").GetComponent<UISprite>();
        Button_CallFriend_FriendIcon.color = Color.gray;

        FriendBattleInfo fInfo = Singleton<AccountInfo>.instance.GetTakeFriend(0);
        // Without a friend for slot 0 the icon is hidden and the button greyed. Otherwise the icon
        // comes from the friend's hero resource, or is left blank when that resource is missing.
        if (fInfo == null)
        {
            Button_CallFriend_FriendIcon.gameObject.SetActive(false);
            Button_CallFriend.GetComponentInChildren<UISprite>().color = Color.gray;
        }
        else
        {
            FriendInfo info = Singleton<AccountInfo>.instance.FindFriend(fInfo.FriendUID);
            ResCreature res = ResouceManager.instance.GetRes(info.HeroResIdx);
            if (res != null)
            {
                Button_CallFriend_FriendIcon.spriteName = res.IconName;
            }
            else
            {
                Button_CallFriend_FriendIcon.spriteName = string.Empty;
            }
            Button_CallFriend.GetComponentInChildren<UISprite>().color = Color.white;
        }

        Button_CallFriend_Duration = Button_CallFriend.gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
        Button_CallFriend_Duration.text = string.Empty;
        Button_CallFriend_Duration.gameObject.SetActive(false);

    }

    //--------------------------------------------------------------------------
    // 하단 메인 스킬셋
    //--------------------------------------------------------------------------
    protected virtual void InitSkillUI()
    {
        // Builds the three skill buttons under the SkillSet panel, 90 units apart. Slot 2 sits
        // leftmost at x=-227, then slot 0 at -137, then slot 1 at -47. It then caches the tooltip
        // widgets and its default position.
        Panel_Skill = GameObject.FindGameObjectWithTag("UICamera").transform.FindChild("Anchor_BottomRight/Panel_BottomRight/SkillSet").gameObject;

        MakeSkillObject(2, new Vector3(-227.0f, 46.0f, 0.0f));
        MakeSkillObject(0, new Vector3(-137.0f, 46.0f, 0.0f));
        MakeSkillObject(1, new Vector3(-47.0f, 46.0f, 0.0f));

        //------------------------------------------------------------------------------
        // 툴팁
        Panel_SkillTooltip = GameObject.Find("Panel_SkillTooltip").GetComponent<UIPanel>();
        Sprite_SkillTooltip = Panel_SkillTooltip.transform.FindChild("Sprite").GetComponent<UISprite>();
        Label_SkillTooltip_Desc = Panel_SkillTooltip.transform.FindChild("Label_SkillDesc").GetComponent<UILabel>();
        Label_SkillTooltip_Name = Panel_SkillTooltip.transform.FindChild("Label_SkillName").GetComponent<UILabel>();
        Label_SkillTooltip_CoolTime = Panel_SkillTooltip.transform.FindChild("Label_SkillCoolTime").GetComponent<UILabel>();

        Localized_CoolTime = Localization.Get("DisplaySkillCoolTime");
        Panel_SkillTooltip.gameObject.SetActive(false);

        // Saved so that RepositionTooltip can shift the tooltip from a fixed origin each time
        // Owner changes.
        Tooltip_DefaultPos = Panel_SkillTooltip.transform.localPosition;

        EndTime_SkillTooltip = 0.0f;
        PressTime_SkillButton = -1.0f;
        Tooltip_CurrentSkill = null;
    }

    /// <summary>
    /// Instantiates one skill-button prefab for a slot and caches its parts in the slot arrays. Its
    /// button messages are pointed at GC's game object, which is this component's own object, with
    /// handler names built from index+1. Slot 0 therefore calls OnPress_ActiveSkill1,
    /// OnRelease_ActiveSkill1 and OnClick_ActiveSkill1.
    /// </summary>
    protected void MakeSkillObject(int index, Vector3 vPos)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/ActiveSkillSet"), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.parent = Panel_Skill.transform;
        obj.transform.localPosition = vPos;
        obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        SkillItems[index] = obj;

        PN_SkillAutoActive[index] = obj.transform.FindChild("PanelAutoSkillEffect").gameObject;

        UI_ActiveSkills[index] = obj.transform.FindChild("ActiveSkill").gameObject.GetComponent<UISprite>();
        UI_Button_ActiveSkills[index] = obj.transform.FindChild("ActiveSkill").gameObject.GetComponent<UIButton>();
        UI_ActiveSkills_CoolTime[index] = obj.transform.FindChild("ActiveSkill_CoolTime").gameObject.GetComponent<UISprite>();
        UILabel_ActiveSkills_CoolTime[index] = obj.transform.FindChild("ActiveSkill_CoolTime_Label").gameObject.GetComponent<UILabel>();
        SkillActiveEffect[index] = obj.transform.FindChild("ActiveSkillEffect").gameObject;
        SkillActiveEffect[index].SetActive(false);

        Background_Skill[index] = obj.transform.FindChild("SkillBG").gameObject;

        UIButtonMessage[] messages = UI_Button_ActiveSkills[index].GetComponents<UIButtonMessage>();
        foreach (UIButtonMessage msg in messages)
        {
            msg.target = GC.gameObject;

            switch (msg.trigger)
            {
                case UIButtonMessage.Trigger.OnPress:
                    msg.functionName = "OnPress_ActiveSkill" + (index + 1).ToString();
                    break;
                case UIButtonMessage.Trigger.OnRelease:
                    msg.functionName = "OnRelease_ActiveSkill" + (index + 1).ToString();
                    break;
                case UIButtonMessage.Trigger.OnClick:
                    msg.functionName = "OnClick_ActiveSkill" + (index + 1).ToString();
                    break;
            }
        }
    }

    //--------------------------------------------------------------------------
    // 좌상단 아군 정보 리스트
    //--------------------------------------------------------------------------
    protected virtual void InitPartyUI()
    {
        // Binds the party elements Party1..Party4 under "Panel_Party". Each button is wired by
        // name to OnClick_SelectUnit{n}, and element i is linked to MyUnits[i] when that unit
        // exists; otherwise it is hidden.
        Panel_Party = GameObject.Find("Panel_Party");

        PartyElements = new UIPartyElement[MAX_PARTY_COUNT];

        for (int i = 0; i < (int)PartyElements.Length; ++i)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("Party{0}", i + 1);
            GameObject goElement = Panel_Party.transform.FindChild(Utility.Game.stringBuilder.ToString()).gameObject;
            UIButton btnElem = goElement.transform.FindChild("Button").GetComponent<UIButton>();
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("OnClick_SelectUnit{0}", i + 1);
            btnElem.onClick.Add(new EventDelegate(this, Utility.Game.stringBuilder.ToString()));

            PartyElements[i] = new UIPartyElement(GC, goElement, btnElem);
            PartyElements[i].Init();

            if (GC.MyUnits.Count > i)
            {
                PartyElements[i].SetHide(false);
                PartyElements[i].SetUnit(GC.MyUnits[i]);
                PartyElements[i].InitUnitInfo();
            }
            else
            {
                PartyElements[i].SetHide(true);
            }
        }

        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// Each OnClick_SelectUnitN handler selects party unit N-1. It does nothing when that slot is
    /// empty, the unit is dead, or its AI reports that it cannot be selected.
    /// </summary>
    public void OnClick_SelectUnit1()
    {
        if (GC.MyUnits.Count <= (0))
            return;

        if (GC.MyUnits[(0)].bIsDied)
            return;

        if (GC.MyUnits[(0)].AICtrl.IsSelectUnit() == false)
            return;

        SetOwner(GC.MyUnits[(0)]);
    }

    public void OnClick_SelectUnit2()
    {
        if (GC.MyUnits.Count <= (1))
            return;

        if (GC.MyUnits[(1)].bIsDied)
            return;

        if (GC.MyUnits[(1)].AICtrl.IsSelectUnit() == false)
            return;

        SetOwner(GC.MyUnits[(1)]);

    }

    public void OnClick_SelectUnit3()
    {
        if (GC.MyUnits.Count <= (2))
            return;

        if (GC.MyUnits[(2)].bIsDied )
            return;

        if (GC.MyUnits[(2)].AICtrl.IsSelectUnit() == false)
            return;

        SetOwner(GC.MyUnits[(2)]);
    }

    public void OnClick_SelectUnit4()
    {
        if (GC.MyUnits.Count <= (3))
            return;

        if (GC.MyUnits[(3)].bIsDied)
            return;

        if (GC.MyUnits[(3)].AICtrl.IsSelectUnit() == false)
            return;

        SetOwner(GC.MyUnits[(3)]);
    }

    public void OnClick_SelectUnit5()
    {
        if (GC.MyUnits.Count <= (4))
            return;

        if (GC.MyUnits[(4)].bIsDied)
            return;

        if (GC.MyUnits[(4)].AICtrl.IsSelectUnit() == false)
            return;

        SetOwner(GC.MyUnits[(4)]);
    }


    protected virtual void TabPartyUnit()
    {
        
    }

    /// <summary>
    /// Hides the reason label once its end time has passed. Until then it fades the label's alpha
    /// linearly. With 0.5 s left of the 2 s duration the alpha is 0.25.
    /// </summary>
    protected virtual void Update_ReasonText()
    {
        if (Label_Reason.gameObject.activeSelf == false) return;

        if (fEndTime_ReasonText < Time.time)
        {
            Label_Reason.gameObject.SetActive(false);
            return;
        }

        float _fAlpha = (fEndTime_ReasonText - Time.time) / fShowReasonDuration;
        Color _tempColor = Label_Reason.color;
        _tempColor.a = _fAlpha;
        Label_Reason.color = _tempColor;
    }

    /// <summary>
    /// Looks up the localization key "CannotReason" followed by the enum member's name. It shows
    /// the label for fShowReasonDuration seconds, restarting the fade if the label is already
    /// visible.
    /// </summary>
    protected void ShowReasonText(Skill.Reason reason)
    {
        Text_Builder.Length = 0;
        Text_Builder.Append("CannotReason");
        Text_Builder.Append(reason.ToString());
        Label_Reason.text = Localization.Get(Text_Builder.ToString());

        fEndTime_ReasonText = Time.time + fShowReasonDuration;
        if (Label_Reason.gameObject.activeSelf == false) Label_Reason.gameObject.SetActive(true);
        Text_Builder.Length = 0;
    }

    /**
     * 스킬 버튼
     */
    public virtual void OnClick_ActiveSkill1()
    {
        // UseActiveSkill reports its failure through reason, which is then shown to the player; a
        // successful use shows nothing.
        if (Owner == null) return;

        Skill.Reason reason;
        if (Owner.UseActiveSkill(0, out reason) == false)
        {
            ShowReasonText( reason );
        }

    }

    /**
     * 스킬 버튼
     */
    public virtual void OnClick_ActiveSkill2()
    {
        if (Owner == null)
            return;

        Skill.Reason reason;
        if (Owner.UseActiveSkill(1, out reason) == false)
        {
            ShowReasonText(reason);
        }
    }

    /**
     * 스킬 버튼
     */
    public virtual void OnClick_ActiveSkill3()
    {
        if (Owner == null)
            return;

        Skill.Reason reason;
        if (Owner.UseActiveSkill(2, out reason) == false)
        {
            ShowReasonText(reason);
        }

    }

    protected ResSkill Tooltip_CurrentSkill = null;
    protected Vector3 Tooltip_DefaultPos;

    protected void UpdateSkillTooltip()
    {
        // A pending press fills the tooltip once, from the first tick after the press and only
        // when the skill differs from the one shown. PressTime_SkillButton is reset to -1, so the
        // next tick takes the else branch and clears Tooltip_CurrentSkill.
        if (PressTime_SkillButton > 0.0f && Time.time - PressTime_SkillButton > 0.0f && Tooltip_CurrentSkill != Press_Skill.Res_Skill)
        {
            ResSkill res = Press_Skill.Res_Skill;
            Tooltip_CurrentSkill = res;

            Text_Builder.Length = 0;
            Text_Builder.Append("[FFFF00]");
            Text_Builder.Append(res.Name);
            Label_SkillTooltip_Name.text = Text_Builder.ToString();

            Text_Builder.Length = 0;
            Text_Builder.AppendFormat(Localized_CoolTime, (int)res.CoolTime);
            Label_SkillTooltip_CoolTime.text = Text_Builder.ToString();

            Text_Builder.Length = 0;
            Text_Builder.Append("[F0F0F0]");
            Text_Builder.Append(res.Desc);
            Label_SkillTooltip_Desc.text = Text_Builder.ToString();

            Panel_SkillTooltip.gameObject.SetActive(true);
            PressTime_SkillButton = -1.0f;

            Text_Builder.Length = 0;

            // 내용에 따른 툴팁창 크기.
            Vector2 tempBoundDesc = Label_SkillTooltip_Desc.printedSize;
            tempBoundDesc.x *= Label_SkillTooltip_Desc.transform.localScale.x;
            tempBoundDesc.y *= Label_SkillTooltip_Desc.transform.localScale.y;
            // Resizes the tooltip to its text. The name and cooldown labels are placed
            // 6+descHeight+4 up, and the sprite height adds the name height plus 6. A 40-unit
            // description and a 20-unit name give labels at y=50 and a sprite height of 76.
            float fHeight = 0.0f + 6.0f + tempBoundDesc.y + 4.0f;

            Vector3 tempPos = Label_SkillTooltip_Name.transform.localPosition;
            tempPos.y = fHeight;
            Label_SkillTooltip_Name.transform.localPosition = tempPos;
            tempPos.x = Label_SkillTooltip_CoolTime.transform.localPosition.x;
            Label_SkillTooltip_CoolTime.transform.localPosition = tempPos;

            Vector2 tempBoundName = Label_SkillTooltip_Name.printedSize;
            tempBoundName.x *= Label_SkillTooltip_Name.transform.localScale.x;
            tempBoundName.y *= Label_SkillTooltip_Name.transform.localScale.y;
            fHeight = 0.0f + 6.0f + tempBoundDesc.y + 4.0f + tempBoundName.y + 6.0f;

            Sprite_SkillTooltip.height = Mathf.RoundToInt(fHeight);
        }
        else
        {
            Tooltip_CurrentSkill = null;
        }

        if (Time.time > EndTime_SkillTooltip)
        {
            if (Panel_SkillTooltip.gameObject.activeSelf == true)
                Panel_SkillTooltip.gameObject.SetActive(false);
        }
        else
        {
            // Alpha stays at 1 until the last second before EndTime_SkillTooltip, then falls to 0.
            // After a release, the tooltip is therefore fully visible for 3 s and fades over 1 s.
            float fAlpha = Mathf.Min(1.0f, EndTime_SkillTooltip - Time.time);
            Panel_SkillTooltip.alpha = fAlpha;
        }
    }

    private void ShowSkillTooltip(int iIndex)
    {
        EndTime_SkillTooltip = Time.time;
    }

    //--------------------------------------------------------------------------
    // 툴팁
    //--------------------------------------------------------------------------
    public void OnRelease_ActiveSkill1()
    {
        PressTime_SkillButton = -1.0f;
        // Starts the 4 second hide countdown and cancels any pending press that has not yet filled
        // the tooltip.
        EndTime_SkillTooltip = Time.time + 4.0f;
    }

    public void OnRelease_ActiveSkill2()
    {
        PressTime_SkillButton = -1.0f;
        EndTime_SkillTooltip = Time.time + 4.0f;
    }

    public void OnRelease_ActiveSkill3()
    {
        PressTime_SkillButton = -1.0f;
        EndTime_SkillTooltip = Time.time + 4.0f;
    }

    public void OnPress_ActiveSkill1()
    {
        if (Owner == null)
            return;

        PressTime_SkillButton = Time.time;
        // A huge end time keeps the tooltip fully visible for as long as the button is held; the
        // release handler replaces it.
        EndTime_SkillTooltip = Time.time + 10000.0f;
        Press_Skill = Owner.ActiveSkills[0];
    }

    public void OnPress_ActiveSkill2()
    {
        if (Owner == null)
            return;

        PressTime_SkillButton = Time.time;
        EndTime_SkillTooltip = Time.time + 10000.0f;
        Press_Skill = Owner.ActiveSkills[1];
    }

    public void OnPress_ActiveSkill3()
    {
        if (Owner == null)
            return;

        PressTime_SkillButton = Time.time;
        EndTime_SkillTooltip = Time.time + 10000.0f;
        Press_Skill = Owner.ActiveSkills[2];
    }

    private void SetUI_AutoSkill(int iIndex)
    {


    }

    /// <summary>
    /// Refreshes one skill button right after Owner changes. It hides the slot when Owner has no
    /// skill at that index; otherwise it shows the icon and the cooldown fill and label.
    /// </summary>
    protected virtual void SetUI_ActiveSkill(int iIndex)
    {
        if (iIndex >= Owner.ActiveSkills.Count)
        {
            if (SkillItems[iIndex] != null)
                SkillItems[iIndex].SetActive(false);
            return;
        }

        if (SkillItems[iIndex] != null)
            SkillItems[iIndex].SetActive(true);

        if (Background_Skill[iIndex] != null)
            Background_Skill[iIndex].SetActive(true);

        UI_ActiveSkills[iIndex].gameObject.SetActive(true);

        //--------------------------------------------------------------------------
        // 스킬 쿨타임의 남은 시간은 글로벌 쿨타임과 스킬 쿨타임 중 Max 값이다.
        //--------------------------------------------------------------------------
        float fRemainGlobalCoolTime = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
        float fGlobalCoolTime = GC.GetGlobalCoolTime(Owner.GetTeamIndex());

        float fRemainTime = 0.0f;
        float fTotalCoolTime = 0.0f;

        Owner.GetActiveSkill_CoolTime(iIndex, ref fRemainTime, ref fTotalCoolTime);

        // The larger of the skill's own remaining time and the team's global cooldown wins,
        // together with its total, so the fill is measured against the matching length. The unit
        // cooldown is not included here; Update_SkillUI adds it on the next tick.
        if (fRemainTime < fRemainGlobalCoolTime)
        {
            fRemainTime = fRemainGlobalCoolTime;
            fTotalCoolTime = fGlobalCoolTime;
        }

        ResSkill skill = Owner.ActiveSkills[iIndex].Res_Skill;
        UI_ActiveSkills[iIndex].spriteName = skill.IconName;
        UI_Button_ActiveSkills[iIndex].normalSprite = skill.IconName;

        float fRate = 0.0f;
        // Fill is remaining/total and the label is the remaining time rounded up. 2.3 s left of 10
        // s gives a fill of 0.23 and the label "3"; no time left gives an empty label.
        if (fRemainTime > 0.0f)
            fRate = fRemainTime / fTotalCoolTime;

        UI_ActiveSkills_CoolTime[iIndex].fillAmount = fRate;

        string strNote;
        if (fRate > 0)
            strNote = Mathf.CeilToInt(fRemainTime).ToString();
        else
            strNote = string.Empty;

        UILabel_ActiveSkills_CoolTime[iIndex].text = strNote;
    }


    /// <summary>
    /// Recursively searches from iCurrentIndex for a living unit whose CharType equals the enum's
    /// default value. Past the end of MyUnits it restarts at 0.
    /// </summary>
    private int GetNextUnit(int iCurrentIndex)
    {
        if (iCurrentIndex < GC.MyUnits.Count)
        {
            if (GC.MyUnits[iCurrentIndex].bIsDied)
            {
                return GetNextUnit(++iCurrentIndex);
            }
            else if (GC.MyUnits[iCurrentIndex].Res_Creature.CharType != default(ResCreature.eCharacterType))
            {
                return GetNextUnit(++iCurrentIndex);
            }
        }
        else
        {
            iCurrentIndex = 0;
            return GetNextUnit(iCurrentIndex);
        }

        return iCurrentIndex;
    }

    /// <summary>
    /// 스킬 아이콘이 늘어나면서 정이 깨지는 문제를 고치기 위한...
    /// </summary>
    public virtual void RepositionTooltip()
    {
        // Shifts the tooltip 90 units left, the spacing of the skill buttons, for each active
        // skill beyond two. With three skills it moves 90 left; with two or fewer it stays at the
        // default position.
        if (Owner == null) return;

        float fIconCount = Owner.ActiveSkills.Count - 2;
        fIconCount = (Mathf.Max(0, fIconCount));

        Vector3 tempPos = Tooltip_DefaultPos;
        tempPos.x -= 90 * fIconCount;
        Panel_SkillTooltip.transform.localPosition = tempPos;
    }

    /// <summary>
    /// Rebuilds the UI for a new Owner. It restacks the party list, hides the skill panel and
    /// selects the first living unit when Owner is null, and otherwise refreshes the three skill
    /// buttons, the auto indicator and the tooltip position.
    /// </summary>
    public virtual void OnChangeOwner()
    {
        if (Panel_Skill == null)
            return;

        //--------------------------------------------------------------------------
        // 아군 정보창.
        //--------------------------------------------------------------------------

        PartyElementPos = Vector3.zero;
        // Party elements are stacked downward from y=0. The selected one takes 89 units and the
        // others 72.17. Selecting slot 1 of four gives y=0, -72.17, -161.17 and -233.34.
        Transform t;
        int selectedIndex = -1;

        for (int i = 0; i < PartyElements.Length; ++i)
        {
            t = PartyElements[i].Parent.transform;

            if (Owner == PartyElements[i].LinkUnit)
            {
                PartyElements[i].SetSelect(true);

                t.localPosition = PartyElementPos;
                PartyElementPos.y -= 89.0f;

                selectedIndex = i;
            }
            else
            {
                PartyElements[i].SetSelect(false);

                t.localPosition = PartyElementPos;
                PartyElementPos.y -= 72.17f;
            }
        }

        if (Owner == null)
        {
            Panel_Skill.SetActive(false);

            // SetOwner re-enters OnChangeOwner with a living unit. When every unit is dead, Owner
            // stays null and the skill panel stays hidden.
            for (int i = 0; i < GC.MyUnits.Count; ++i)
            {
                if (GC.MyUnits[i].bIsDied == false)
                {
                    SetOwner(GC.MyUnits[i]);
                    break;
                }
            }
            
            return;
        }
        else
        {
            Panel_Skill.SetActive(true);
        }

        SetUI_ActiveSkill(0);
        SetUI_ActiveSkill(1);
        SetUI_ActiveSkill(2);
        
        if (!PopupUI_Tutorial.IsTutorial())
        {
            // selectedIndex is an index into PartyElements, and it also works as an index into
            // MyUnits because InitPartyUI links them slot by slot. It stays -1 when Owner is not
            // in the party list, and then the indicator is left alone.
            if (selectedIndex >= 0)
            {
                if (GC.MyUnits[selectedIndex].IsAutoPlay() == true)
                    ActiveSkillRot(true);
                else
                    ActiveSkillRot(false);
            }
        }
        
        RepositionTooltip();
    }

    protected virtual void Update_PartyUI()
    {
        for (int i = 0; i < PartyElements.Length; ++i)
        {
            PartyElements[i].Update();
        }
    }

    /**
     * 스킬 UI 갱신
     */
    protected virtual void Update_SkillUI()
    {
        // The tooltip is updated even with no Owner, so an open tooltip still fades out.
        UpdateSkillTooltip();

        if (Owner == null)
            return;

        //--------------------------------------------------------------------------
        // 일반화된 스킬에 대해 쿨타임의 남은 시간은 글로벌 쿨타임과 유닛 쿨타임 중 Max 값이다.
        //--------------------------------------------------------------------------
        float fRemainGlobalCoolTime = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
        // The team's global cooldown and the unit's own cooldown are merged first: whichever has
        // more time left supplies both the remaining time and the total length. Each skill is then
        // compared against that result.
        float fGlobalCoolTime = GC.GetGlobalCoolTime( Owner.GetTeamIndex() );

        float fRemainCoolTime = Owner.GetUnitCoolDownEndTime() - Time.time;

        if (fRemainGlobalCoolTime < fRemainCoolTime)
        {
            fRemainGlobalCoolTime = fRemainCoolTime;
            fGlobalCoolTime = Owner.GetUnitCoolTime();
        }

        for (int i = 0; i < (int)Owner.ActiveSkills.Count; ++i)
        {
            float fRemainTime = 0.0f;
            float fTotalCoolTime = 0.0f;

            Owner.GetActiveSkill_CoolTime(i, ref fRemainTime, ref fTotalCoolTime);

            if (fRemainTime < fRemainGlobalCoolTime)
            {
                fRemainTime = fRemainGlobalCoolTime;
                fTotalCoolTime = fGlobalCoolTime;
            }

            if (i < 3)
            {
                // Shows the ready effect when a slot's combined remaining time goes from nonzero
                // to exactly zero between two ticks. Only the first three slots have effect
                // objects.
                if (fOldRemainTime[i] != 0.0f && fRemainTime == 0.0f)
                {
                    SkillActiveEffect[i].SetActive(true);
                }
            }

            fOldRemainTime[i] = fRemainTime;

            if (fRemainTime > 0)
            {
                UI_ActiveSkills_CoolTime[i].fillAmount = fRemainTime / fTotalCoolTime;
            }
            else
            {
                UI_ActiveSkills_CoolTime[i].fillAmount = 0.0f;
            }       

            string strNote = null;

            if (UI_ActiveSkills_CoolTime[i].fillAmount > 0)
                strNote = Mathf.CeilToInt(fRemainTime).ToString();
            else
                strNote = string.Empty;

            UILabel_ActiveSkills_CoolTime[i].text = strNote;
        }
        
    }

    /// <summary>
    /// Enables the summon button when a call is allowed and shows a countdown while a called friend
    /// lasts. After that the icon turns grey for good. Before any call the icon is white or grey
    /// depending on availability.
    /// </summary>
    protected virtual void Update_FriendUI()
    {
        bool bIsUsableFriend = IsUsableFriend(0);

        if (Button_CallFriend.enabled != bIsUsableFriend)
            Button_CallFriend.enabled = bIsUsableFriend;

        if (FriendCallTime.ContainsKey(0))
        {
            if (FriendCallTime[0] + FriendDuration >= Time.time)
            {
                // Seconds left, rounded up. A call at t=100 with a 30 s duration shows
                // 30-12.4=17.6, so "18" at t=112.4.
                int iSec = Mathf.CeilToInt(FriendDuration - (Time.time - FriendCallTime[0]));

                if (Button_CallFriend_Duration.gameObject.activeSelf == false)
                    Button_CallFriend_Duration.gameObject.SetActive(true);

                Button_CallFriend_Duration.text = iSec.ToString();

                Button_CallFriend_FriendIcon.color = Color.white;
            }
            else
            {
                if (Button_CallFriend_Duration.gameObject.activeSelf == true)
                    Button_CallFriend_Duration.gameObject.SetActive(false);

                Button_CallFriend_FriendIcon.color = Color.gray;
            }
        }
        else if (Button_CallFriend_FriendIcon.gameObject.activeSelf == true)
        {
            if (bIsUsableFriend)
            {
                Button_CallFriend_FriendIcon.color = Color.white;
            }
            else
            {
                Button_CallFriend_FriendIcon.color = Color.gray;
            }
        }
    }

    public virtual void Callback_BossCryUI(float InCryStep) 
    {
        
    }

    /// <summary>
    /// In tower-defence modes only TDBoss and TDBoss_Tower units are shown on the boss bar; in
    /// other modes any unit passed here is accepted.
    /// </summary>
    public virtual void AddBoss(Unit Boss)
    {
        if (BossHP == null) 
            return;

        if (SceneController.Mode == SceneController.EBattleMode.TowerDefence || SceneController.Mode == SceneController.EBattleMode.GuildTowerDefence)
        {
            if (Boss.Res_Creature.CharType != ResCreature.eCharacterType.TDBoss &&
                Boss.Res_Creature.CharType != ResCreature.eCharacterType.TDBoss_Tower)
                return;
        }

        BossHP.SetActive(true);
        LbBossName.text = Boss.Res_Creature.GetHeroName();
        BossUnit = Boss;
    }

    public virtual void RemoveBoss()
    {
        BossHP.SetActive(false);
        BossUnit = null;
    }

    /**
    * 최신화 플레이어 UI
    */
    protected virtual void UpdateUI()
    {
        // Runs on every StartTick tick. The boss bar text shows the current and maximum HP
        // truncated to whole numbers, so 1234.7 of 5000 reads "1234/5000".
        Update_SkillUI();
        Update_PartyUI();
        Update_FriendUI();
        Update_ReasonText();

        if (BossUnit != null)
        {
            Text_Builder.Length = 0;
            SpBossHP.fillAmount = BossUnit.GetHPRate();
            Text_Builder.AppendFormat("{0}/{1}", (long)BossUnit.fHP, (long)BossUnit.GetMaxHP());
            LbBossHP.text = Text_Builder.ToString();
            Text_Builder.Length = 0;
        }


    }

    /**
     * 마우스가 UI 클릭했는지 체크
     */
    protected bool IsHitUI()
    {
        // UI colliders are expected on layers 12 and 15. The 2D raycast with a zero direction acts
        // as a point test at the cursor's position in UI space.
        int UILayerMask = (1 << 12);
        UILayerMask |= (1 << 15);

        RaycastHit2D hit = Physics2D.Raycast(UICamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, Mathf.Infinity, UILayerMask);

        if (hit.collider != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Handles input every frame. Escape is ignored during the tutorial and while
    /// UIButton.DisableAll is set. With no popup open, GC gets the back key first and the game
    /// pauses only if GC does not handle it; otherwise the topmost popup handles it.
    /// </summary>
    protected virtual void Update()
    {
        UpdateInput();

        if (Input.anyKeyDown)
        {

            if (Input.GetKeyDown(KeyCode.Escape) && !PopupUI_Tutorial2.bStartingNow && PopupUI_Tutorial.IsTutorial() == false)
            {
                if (UIButton.DisableAll) return;
                if (Singleton_PrefabUI_Count.IsExistPopupObject == false)
                {
                    if (GC.PressBackKey() == false)
                        OnClickPause();
                }
                else
                {
                    Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
                }
            }
        }
    }

    /// <summary>
    /// Reads mouse input and turns it into orders. A press on a unit (layer 10) selects or targets
    /// it, and a press elsewhere on layer 9 becomes a move point. A release ends a drag with an
    /// attack or a move. Stored orders are then applied to Owner only during BattleBegin and when
    /// its AI accepts control.
    /// </summary>
    protected virtual void UpdateInput()
    {
        if (GC.EffInterface == null)
            return;

        bool bDoneTap = false;

        //--------------------------------------------------------------------------
        // Owner가 NULL인 상태에서 드래그 하면 이상 동작함.
        //--------------------------------------------------------------------------
        if (Owner != null && Owner.bIsDied == true)
        {
            // When the controlled unit has died, all drag state and effects are cleared and
            // selection goes through SetOwner(null). OnChangeOwner then picks the first living
            // unit.
            bTouchDrag = false;
            bTouchDragDown = false;

            DragMeshPos = Vector3.zero;

            GC.EffInterface.StopAllEffect();

            SetOwner(null);
        }

        DragUpdate();

        // A press only becomes a drag once the pointer has moved more than 25 pixels on screen, so
        // small jitter still counts as a tap.
        if (bTouchDrag == false && bTouchDragDown == true)
        {
            if (Vector3.Distance( Input.mousePosition, DownScreenPos ) > 25f )
                bTouchDrag = true;
        }

        if (Input.GetButtonDown("Fire1") && IsHitUI() == false) //마우스 입력
        {
            DownScreenPos = Input.mousePosition;

            // Unit colliders sit on layer 10 and their parent object carries the Unit component.
            int UnitLayerMask = (1 << 10);
            Ray TempRay = Camera.main.ScreenPointToRay( Input.mousePosition );
            RaycastHit tempHit;

            //--------------------------------------------------------------------------
            // 유닛 선택 입력.
            //--------------------------------------------------------------------------
            if (Physics.Raycast(TempRay, out tempHit, Mathf.Infinity, UnitLayerMask)) //바운딩 박스 충돌
            {
                Unit TempUnit = tempHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();

                // 숲에 가려진 놈인가.
                if (TempUnit.AICtrl.IsSelectUnit())
                {
                    // An enemy of a selected Owner becomes the attack target when the cursor is
                    // not in Heal state, the enemy is alive, and it is either detected or not
                    // hidden.
                    if (Owner != null && Owner.GetTeamIndex() != TempUnit.GetTeamIndex())
                    {
                        if (CursorState != ECursorState.Heal)
                        {
                            if (TempUnit.bIsDied == false)
                            {
                                if (TempUnit.bIsDetected || TempUnit.bIsHidden == false)
                                {
                                    SetMouseCursor(ECursorState.Default);
                                    SavedAttackTarget = TempUnit;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (CursorState != ECursorState.Attack)
                        {
                            // Only team 0 units whose exact runtime type is Unit or Unit_Healer
                            // qualify. Subclasses other than Unit_Healer fail the GetType
                            // comparison. In Heal state the clicked ally becomes the target;
                            // otherwise it becomes the new Owner and a drag may start.
                            if (TempUnit.GetTeamIndex() < 1)            // HERO
                            {
                                if ( typeof(Unit) == TempUnit.GetType() ||
                                     typeof(Unit_Healer) == TempUnit.GetType())
                                {
                                    if (CursorState == ECursorState.Heal)
                                    {
                                        SavedAttackTarget = TempUnit;
                                    }
                                    else
                                    {
                                        SetOwner(TempUnit);
                                    }

                                    SetMouseCursor(ECursorState.Default);
                                    bTouchDragDown = true;
                                }
                            }
                        }
                    }

                    //--------------------------------------------------------------------------
                    // 하나의 터치 중에는 하나의 명령만 유효하게.
                    //--------------------------------------------------------------------------
                    bDoneTap = true;
                }
            }

            // bDoneTap is set whenever a selectable unit was hit, even if no order followed. This
            // stops the same click from also issuing a move.
            if (Owner != null)
            {
                if (bDoneTap == false)
                {
                    // A hit on layer 9 supplies the move destination; its point is stored for the
                    // order step and shown through NormalTouch.
                    UnitLayerMask = (1 << 9);

                    if (Physics.Raycast(TempRay, out tempHit, Mathf.Infinity, UnitLayerMask)) //바운딩 박스 충돌
                    {
                        SetMouseCursor(ECursorState.Default);

                        SavedMovePos = tempHit.point;
                        bSavedMove = true;

                        GC.EffInterface.NormalTouch(tempHit.point, Owner.gameObject);
                    }
                }
            }
        }
        else if (Input.GetButtonUp("Fire1"))
        {
            // Releasing over a drag target turns it into the attack target. Otherwise a drag point
            // with nonzero x and z becomes a move destination. Both drag flags and positions are
            // reset either way.
            if (Owner != null && DragTarget != null)
            {
                SavedAttackTarget = DragTarget;
                DragTarget = null; 
            }
            else if (DragMeshPos.x != 0.0f && DragMeshPos.z != 0.0f)
            {
                SavedMovePos = DragMeshPos;
                bSavedMove = true;

                GC.EffInterface.NormalTouch(DragMeshPos, Owner.gameObject);
            }

            bTouchDrag = false;
            bTouchDragDown = false;

            DragMeshPos = Vector3.zero;
            DownScreenPos = Vector3.zero;
        }

        //--------------------------------------------------------------------------
        // 전투 준비 상태가 아니면 드래그 아이콘을 숨긴다.
        //--------------------------------------------------------------------------
        if ( GC.battleState != GameController.BattleState.BattleBegin )
        {
            // Outside BattleBegin every pending order and drag effect is dropped, so clicks made
            // before the battle starts are not replayed later.
            bTouchDrag = false;
            bTouchDragDown = false;

            DragMeshPos = Vector3.zero;

            GC.EffInterface.StopDrag();
            GC.EffInterface.StopEnemySelect();

            SavedAttackTarget = null;

            bSavedMove = false;

            return;
        }

        //--------------------------------------------------------------------------
        // 입력에 따른 명령.
        //--------------------------------------------------------------------------
        if (Owner != null && Owner.AICtrl.IsCanControl())
        {
            if (SavedAttackTarget != null)
            {
                // During UsingMoveSkill the AI state is left alone and the unit only walks toward
                // the target's feet; otherwise it locks the target and switches to
                // chase-and-attack.
                if (Owner.AICtrl.state != AIController.State.UsingMoveSkill)
                {
                    Owner.LockTarget(SavedAttackTarget.gameObject);
                    Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, true);
                }
                else
                {
                    Owner.UnLockTarget();
                    Owner.SetTarget(null);

                    Owner.MoveTo(SavedAttackTarget.GetFeetPosition());
                }

                // The selection effect differs by team: enemy targets use the enemy effect, and
                // ally targets (heal) use the ally one.
                if (SavedAttackTarget.GetTeamIndex() != Owner.GetTeamIndex())
                {
                    GC.EffInterface.EnemyNormalSelect(SavedAttackTarget);
                }
                else
                {
                    GC.EffInterface.AllyNormalSelect(SavedAttackTarget);
                }

                SavedAttackTarget = null;
            }

            if (bSavedMove)
            {
                // A move order drops any locked target first. It changes the AI state only when no
                // move skill is running, just like attack orders.
                bSavedMove = false;

                Owner.UnLockTarget();
                Owner.SetTarget(null);

                if ( Owner.AICtrl.state != AIController.State.UsingMoveSkill)
                {
                    Owner.SetDestination(SavedMovePos);
                    Owner.AICtrl.ChangeState(AIController.State.MoveTo, true);
                }
                else
                    Owner.MoveTo(SavedMovePos);
            }
        }
    }



    /**
     * 드래그 업데이트, 드래그 대상이 아군이면 이펙트의 색이 파랑색,
     * 드래그 대상이 적이면 이펙트의 색이 빨강색
     */
    protected virtual void DragUpdate()
    {
        // Runs only during an active drag with the default cursor; otherwise the drag effect is
        // stopped. It finds the drag target or point each frame and draws the drag effect toward
        // it.
        if (bTouchDrag == false || CursorState != ECursorState.Default)
        { 
            GC.EffInterface.StopDrag();
            return;
        }

        bool bDoneTarget = false;

        Ray TempRay = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit tempHit;
        int UnitLayerMask = (1 << 10);

        // 유닛을 날리는 순간, 잡는게 이상해진다.
        if (Physics.Raycast(TempRay, out tempHit, Mathf.Infinity, UnitLayerMask))
        {
            // Hitting a unit clears the ground point, so a release over a rejected unit does not
            // turn into a move.
            DragMeshPos.x = 0.0f;
            DragMeshPos.z = 0.0f;

            DragTarget = tempHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();

            if (DragTarget.AICtrl.IsSelectUnit() && DragTarget.bIsDied == false)
            {
                // Same-team targets are valid only when Owner's exact type is Unit_Healer and the
                // target has bCreature set. Enemies are valid when detected or not hidden. Dead or
                // unselectable units are rejected.
                if (Owner.GetTeamIndex() == DragTarget.GetTeamIndex() && typeof(Unit_Healer) == Owner.GetType() && DragTarget.bCreature == true)
                {
                    GC.EffInterface.DragingTarget(DragTarget.transform.position, Owner, DragTarget);
                    bDoneTarget = true;
                }
                else if (Owner.GetTeamIndex() != DragTarget.GetTeamIndex())
                {
                    if (DragTarget.bIsDetected || DragTarget.bIsHidden == false)
                    {
                        GC.EffInterface.DragingTarget(DragTarget.transform.position, Owner, DragTarget);
                        bDoneTarget = true;
                    }
                    else
                    {
                        DragTarget = null;
                    }
                }
                else
                {
                    DragTarget = null;
                }
            }
            else
            {
                DragTarget = null;
            }
        }

        // Without a valid unit this frame, the layer 9 point is used. A target kept from an
        // earlier frame stays locked while the point is within 15 units of it. At 16 units it is
        // dropped and the drag aims at the bare point.
        if (bDoneTarget == false)
        {
            UnitLayerMask = (1 << 9);
            if (Physics.Raycast(TempRay, out tempHit, Mathf.Infinity, UnitLayerMask))
            {
                DragMeshPos = tempHit.point;

                if (DragTarget != null && DragTarget.bIsDied == false && Vector3.Distance(DragTarget.transform.position, DragMeshPos) <= 15.0f)
                {
                    GC.EffInterface.DragingTarget(DragTarget.transform.position, Owner, DragTarget);
                }
                else
                {
                    DragTarget = null;
                    GC.EffInterface.DragingTarget(DragMeshPos, Owner, DragTarget);
                }
            }
            else
            {
                GC.EffInterface.DragingTarget(DragMeshPos, Owner, DragTarget);
            }
        }
    }

    public void SetEnable(bool b)
    {
        this.enabled = b;
    }

    /// <summary>
    /// Returns Owner's position in MyUnits, or -1 when there is no Owner or it is not in the list.
    /// </summary>
    public int GetOwnerIndex()
    {
        if (Owner == null)
            return -1;

        for (int i = 0; i < GC.MyUnits.Count; ++i)
        {
            if (Owner == GC.MyUnits[i])
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Every selection change goes through here. Effects are stopped only when the unit actually
    /// changes. ChangeUnitNormalSelect receives the old Owner before the field is overwritten, and
    /// OnChangeOwner then refreshes the UI.
    /// </summary>
    public virtual void SetOwner(Unit ct)
    {
        if (Owner != ct)
        { 
            GC.EffInterface.StopAllEffect();
        }

        // -1 marks no selection; otherwise the unit's starting slot is recorded.
        TabPartyIndex = ct != null ? ct.PlayerStartSlot : -1;
        GC.EffInterface.ChangeUnitNormalSelect(Owner, ct);
        Owner = ct;
        OnChangeOwner();
    }

    /// <summary>
    /// When the app is sent to the background outside the tutorial, the game pauses and the option
    /// window opens.
    /// </summary>
    public virtual void OnApplicationPause(bool bPause)
    {
        if (PopupUI_Tutorial.IsTutorial()) return;
        if (bPause) OnClickPause();
    }

    private void UpdateActiveAutoSkillCnt()
    {
        // Shows the auto button as on, with a badge giving the number of slots set to auto,
        // whenever at least one is set; with none it shows off and hides the badge.
        int iActiveCnt = Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.ActiveAutoSkillCnt;

        if (iActiveCnt > 0)
        {
            Button_AutoOnOff.spriteName = "AutoSkill_On";
            LbAutoOnOffCnt.gameObject.SetActive(true);

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("{0}", iActiveCnt);
            LbAutoOnOffCnt.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }

        else
        {
            Button_AutoOnOff.spriteName = "AutoSkill_Off";
            LbAutoOnOffCnt.gameObject.SetActive(false);
        }
    }

    protected void AutoSkillOption_Single()
    {
        // Tutorial-only toggle applied to all units at once. Its state is stored under "AutoSkill"
        // as 1 or 0.
        bIsAuto = !bIsAuto;

        if (bIsAuto == true)
        {
            Button_AutoOnOff.spriteName = "AutoSkill_On";
        }
        else
        {
            Button_AutoOnOff.spriteName = "AutoSkill_Off";
        }

        GC.SetAutoPlay(bIsAuto);
        ActiveSkillRot(bIsAuto);

        int bauto = 0;
        if (bIsAuto == true)
            bauto = 1;

        PlayerPrefs.SetInt("AutoSkill", bauto);
    }

    protected void AutoSkillOption_Team()
    {
        // Freezes the game while the per-slot auto-skill popup is open; CloseAutoSkillOptionWindow
        // applies the result.
        bIsPause = true;
        Button_Pause.spriteName = "Icon_Play";
        Time.timeScale = 0.0f;

        Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>.instance.OpenWindow(gameObject, CloseAutoSkillOptionWindow);
    }


    //--------------------------------------------------------------------------
    // 보스 공격 
    public virtual void OnPress_BossActiveSkill1() { }

    public virtual void OnPress_BossActiveSkill2() { }

    public virtual void OnPress_BossActiveSkill3() { }

    public virtual void OnPress_BossActiveSkill4() { }

    public virtual void OnPress_BossActiveSkill5() { }

    /// <summary>
    /// Shows or hides the whole skill button panel; it does nothing before InitSkillUI has bound
    /// it.
    /// </summary>
    public virtual void ShowSkillSet( bool bVisible )
    {
        if (Panel_Skill != null)
            Panel_Skill.SetActive(bVisible);
    }

    //--------------------------------------------------------------------------
    // 마우스 상태 변경.
    //--------------------------------------------------------------------------
    private void UpdateCursor()
    {
        switch (CursorState)
        {
            case ECursorState.Default:
                Cursor.SetCursor(CursorDefault, Vector2.zero, CursorMode.Auto);
                break;

            case ECursorState.Attack:
                Cursor.SetCursor(CursorAttack, Vector2.zero, CursorMode.Auto);
                break;

            case ECursorState.Heal:
                Cursor.SetCursor(CursorHeal, Vector2.zero, CursorMode.Auto);
                break;
        }
    }

    /// <summary>
    /// Changes the hardware cursor only when the state really changes, so repeated calls with the
    /// same state do not call Cursor.SetCursor again.
    /// </summary>
    protected void SetMouseCursor(ECursorState state)
    {
        if (CursorState == state)
            return;

        CursorState = state;

        UpdateCursor();
    }
}
