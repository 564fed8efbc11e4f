/*
 * Runs the arena battle HUD on top of the shared player controller, picking the game controller
 * for the current battle mode and wiring NGUI widgets found by path under the UI camera. Kill
 * reports go through PushKillMessage into a queue, and Update_PartyUI shows them one at a time as
 * a scaled banner that is held and then faded. The same call adds to an encrypted bonus-gold
 * total, which is shown in every mode except guild battles. Init must run its steps in order,
 * since later steps read the camera, buttons, labels and saved speed setting that earlier steps
 * set up. Skill, friend, drag and tab hooks are left empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController_Arena7 : PlayerController
{
    /// <summary>
    /// Part of the fade timing: the fade takes this value minus 0.4, which is 0.3 seconds.
    /// </summary>
    const float MsgPlayWaitTime  = 0.7f;
    /// <summary>
    /// Time after which the next queued banner may show; while a banner plays it is set one second
    /// ahead, which is also when the fade starts.
    /// </summary>
    float MsgTime;
    /// <summary>
    /// Seconds spent fading so far; reset to zero each time a new banner is shown.
    /// </summary>
    float MsgHideTime;
    /// <summary>
    /// True from the moment a banner is shown until its fade ends; EmptyMessageQueue reads it.
    /// </summary>
    bool bMessagePlayed;

    TweenScale KilledTween;
    UIPanel PnKilled;
    UISprite SpIconAttackUnit;
    UISprite SpIconDiedUnit;
    UILabel LbMessage;
    UILabel LbBonusGold;
    UITextList ChatMessage;
    UILabel LbAllyKillCount;
    UILabel LbEnemyKillCount;
    UILabel LbMainBonusGold;
    GameObject GmBonusGold;

    /// <summary>
    /// Kill banners waiting to be shown, in the order they were pushed.
    /// </summary>
    Queue<SKilledMessage> QueueMessage = new Queue<SKilledMessage>();

    /// <summary>
    /// Banner texts picked by SKilledMessage.KillMessageIndex; PushKillMessage clamps the index to
    /// the last entry.
    /// </summary>
    string[] KillCountMessage = new string[]
    {
        "FIRST KILL!!!",
        "DOUBLE KILL!!!",
        "TRIPLE KILL!!!",
        "QUADRA KILL!!!",
        "IMMORTAL WARRIORS!!"
    };

	protected override void Init()
	{
        // FriendVS and HeroVS share one controller type; any mode not listed falls back to the
        // base GameController.
        switch (SceneController.Mode)
        {
            case SceneController.EBattleMode.FriendVS:
            case SceneController.EBattleMode.HeroVS:
                GC = gameObject.GetComponent<GameController_BattleHero>();
                break;
            case SceneController.EBattleMode.GuildVS:
                GC = gameObject.GetComponent<GameController_GuildVS>();
                break;
            case SceneController.EBattleMode.DroiyanAttack:
                GC = gameObject.GetComponent<GameController_DroiyanAttack>();
                break;
            default:
                GC = gameObject.GetComponent<GameController>();
                break;
        }

		// UICamera must be set before InitGamePlayUI and InitUserInfoUI, which find all their
		// widgets under it.
		UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();

        InitPartyUI();
		InitGamePlayUI();

        // The gold bonus starts at MIN_BONUS_GOLD and only grows through PushKillMessage.
        encryptedGoldBonus.value = MIN_BONUS_GOLD;
        UpdateGoldBonus();

		StartCoroutine(StartTick());

		MsgTime = Time.time;

		// LoadOption reads the speed setting that InitGamePlayUI has just clamped and saved, and
		// sets Button_GameSpeedUP, which that method also found.
		LoadOption();

        // Button_Pause is assigned in InitGamePlayUI, so this call has to stay after it.
        Singleton<AutoStartBattleController>.instance.AttachAutoBattle(Button_Pause, GC);

        // The kill-count labels are created in InitUserInfoUI, so guild counts already held by the
        // game controller can only be copied in after UI setup.
        if (SceneController.Mode == SceneController.EBattleMode.GuildVS)
        {
            GameController_Arena7 game = GC.gameObject.GetComponent<GameController_Arena7>();
            if (game != null)
            {
                SetKillCountAlly((int)game.AllyKillCount);
                SetKillCountEnemy((int)game.EnemyKillCount);
            }
        }
	}

    /// <summary>
    /// The two ally waiting-slot icons show the sixth and seventh entries of MyUnitsInfo (indices 5
    /// and 6); a slot is hidden when the list is too short to reach it.
    /// </summary>
    protected override void InitPartyUI()
    {
        GameController_Arena7 game = GC.gameObject.GetComponent<GameController_Arena7>();

        Panel_Party = GameObject.Find("Panel_PartyWaitAlly");

        AllyWaitPartyIcon[0] = Panel_Party.transform.FindChild("Party1/Icon_Unit").GetComponent<UISprite>();
        if (game.MyUnitsInfo.Count > 5)
        {
            AllyWaitPartyIcon[0].transform.FindChild("Icon_Class").GetComponent<UISprite>().spriteName = Utility.Game.GetClassIconName(game.MyUnitsInfo[5].ut.Res_Creature.Class);
            AllyWaitPartyIcon[0].spriteName = game.MyUnitsInfo[5].ut.Res_Creature.IconName;
        }
        else
        {
            AllyWaitPartyIcon[0].gameObject.SetActive(false);
        }

        AllyWaitPartyIcon[1] = Panel_Party.transform.FindChild("Party2/Icon_Unit").GetComponent<UISprite>();
        if (game.MyUnitsInfo.Count > 6)
        {
            AllyWaitPartyIcon[1].transform.FindChild("Icon_Class").GetComponent<UISprite>().spriteName = Utility.Game.GetClassIconName(game.MyUnitsInfo[6].ut.Res_Creature.Class);
            AllyWaitPartyIcon[1].spriteName = game.MyUnitsInfo[6].ut.Res_Creature.IconName;
        }
        else
        {
            AllyWaitPartyIcon[1].gameObject.SetActive(false);
        }

        Panel_Party = GameObject.Find("Panel_PartyEnemy");

        EnemyWaitPartyIcon[0] = Panel_Party.transform.FindChild("Party1/Icon_Unit").GetComponent<UISprite>();
        EnemyWaitPartyIcon[1] = Panel_Party.transform.FindChild("Party2/Icon_Unit").GetComponent<UISprite>();

        EnemyWaitPartyIcon[0].cachedGameObject.SetActive(false);
        EnemyWaitPartyIcon[1].cachedGameObject.SetActive(false);

        // Enemy icons start hidden and are filled in list order: entries with SpawnOrder below 5
        // are skipped, and each remaining one with PlayerStartSlot of 5 or more takes the next
        // free icon.
        int Cur = 0;
        for (int i = 0; i < game.EnemysInfo.Count; ++i)
        {
            if (game.EnemysInfo[i].SpawnOrder < 5)
                continue;
            if (game.EnemysInfo[i].ut.PlayerStartSlot >= 5)
            {
                EnemyWaitPartyIcon[Cur].transform.FindChild("Icon_Class").GetComponent<UISprite>().spriteName = Utility.Game.GetClassIconName(game.EnemysInfo[i].ut.Res_Creature.Class); 
                EnemyWaitPartyIcon[Cur].spriteName = game.EnemysInfo[i].ut.Res_Creature.IconName;
                EnemyWaitPartyIcon[Cur].cachedGameObject.SetActive(true);

                ++Cur;
            }
        }
    }

    protected override void InitGamePlayUI()
    {
        BtGameSpeedUP = UICamera.transform.FindChild("Anchor_BottomRight/Panel_BottomRight/Button_SpeedUP").GetComponent<UIButtonMessage>();
        Button_GameSpeedUP = BtGameSpeedUP.GetComponentInChildren<UISprite>();

        // SpeedCashUser becomes "1" when the web client is not usable, or when any global buff
        // with a nonzero consumeType is an IncreaseSpeed buff that passes CheckGlobalBuffCool.
        SpeedCashUser = "0";
        if (Singleton<WebClientController>.instance.IsUsable)
        {
            for (int i = 0; i < Singleton<AccountInfo>.instance.gBuffArray.Length; ++i)
            {
                if (Singleton<AccountInfo>.instance.gBuffArray[i].consumeType == 0)
                    continue;

                ResGlobalBuff info = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[i].BuffIndex));
                if (info.BuffType == ResGlobalBuff.BuffEffectType.IncreaseSpeed && Singleton<AccountInfo>.instance.CheckGlobalBuffCool(i))
                {
                    SpeedCashUser = "1";
                }
            }
        }
        else
        {
            SpeedCashUser = "1";
        }

        int gameSpeedup = PlayerPrefs.GetInt("GameSpeedUp");

        // The saved speed is clamped into the range allowed for this user: CashSpeed1X through
        // CashSpeed2X for "1", otherwise NormalSpeed1X through NormalSpeed1HalfX. The clamped
        // value is written back so LoadOption reads it.
        if (SpeedCashUser == "1")
        {
            gameSpeedup = Mathf.Min(gameSpeedup, (int)PlayerController.EGameSpeedUp.CashSpeed2X);
            gameSpeedup = Mathf.Max(gameSpeedup, (int)PlayerController.EGameSpeedUp.CashSpeed1X);
        }
        else
        {
            gameSpeedup = Mathf.Min(gameSpeedup, (int)PlayerController.EGameSpeedUp.NormalSpeed1HalfX);
            gameSpeedup = Mathf.Max(gameSpeedup, (int)PlayerController.EGameSpeedUp.NormalSpeed1X);
        }

        PlayerPrefs.SetInt("GameSpeedUp", gameSpeedup);

        Button_Pause = UICamera.transform.FindChild("Anchor_TopRight/Panel_TopRight/Button_Pause").GetComponentInChildren<UISprite>();

        UIButton BtChat = UICamera.transform.FindChild("Anchor_TopRight/Panel_TopRight/Button_Chat").GetComponent<UIButton>();
        // NGUI calls OnClickChat by name when the chat button is clicked.
        BtChat.onClick.Add(new EventDelegate(this, "OnClickChat"));
        Button_Chat = BtChat.transform.FindChild("Background").GetComponent<UISprite>();

        KilledTween = UICamera.transform.FindChild("Anchor_Top/PnKilled").GetComponent<TweenScale>();
        PnKilled = KilledTween.GetComponent<UIPanel>();

        SpIconAttackUnit = PnKilled.transform.FindChild("IconAttackUnit").GetComponent<UISprite>();
        SpIconDiedUnit = PnKilled.transform.FindChild("IconDiedUnit").GetComponent<UISprite>();
        LbMessage = PnKilled.transform.FindChild("LbMessage").GetComponent<UILabel>();
        LbBonusGold = PnKilled.transform.FindChild("LbBonusGold").GetComponent<UILabel>();
        UILabel LbBonusGoldTitle = PnKilled.transform.FindChild("LbBonusGoldTitle").GetComponent<UILabel>();

        // The kill banner starts invisible; Update_PartyUI sets alpha to 1 when it shows a banner.
        PnKilled.alpha = 0.0f;

        ChatMessage = UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BattleChat/ChatBodyPanel/DragObj/ChatList").GetComponent<UITextList>();

        GmBonusGold = UICamera.transform.FindChild("Anchor_TopLeft/PnGoldBonus").gameObject;
        GmBonusGold.SetActive(false);
        LbMainBonusGold = UICamera.transform.FindChild("Anchor_TopLeft/PnGoldBonus/LbBonusGold").GetComponent<UILabel>();

        // In guild battles the bonus title is relabelled for guild coin but it is hidden, as are
        // both bonus amount labels, so gold changes are not shown. Other modes show the top-left
        // bonus panel, which starts at zero here and is overwritten by UpdateGoldBonus in Init.
        if (SceneController.Mode == SceneController.EBattleMode.GuildVS)
        {
            LbBonusGoldTitle.text = Localization.Get("BonusGuildCoinTitle");
            LbBonusGoldTitle.cachedGameObject.SetActive(false);
            LbMainBonusGold.cachedGameObject.SetActive(false);
            LbBonusGold.cachedGameObject.SetActive(false);
        }
        else
        {
            GmBonusGold.SetActive(true);
            Text_Builder.AppendFormat(Localization.Get("TowerBonusLabel"), 0);
            LbMainBonusGold.text = Text_Builder.ToString();
            Text_Builder.Length = 0;
            LbBonusGoldTitle.text = Localization.Get("BonusGoldTitle");
        }

        InitUserInfoUI();
    }

    /// <summary>
    /// Fills the ally and enemy name, level and rank panels and resets both kill counters to "0".
    /// In guild battles both sides come from the guild protocol, side 0 for ally and side 1 for
    /// enemy, each looked up by that side's start order; otherwise the ally comes from the local
    /// account and the enemy from the arena start protocol. The enemy panel and its kill label are
    /// only set up while the web client is usable.
    /// </summary>
    void InitUserInfoUI()
    {
        Transform TrAlly = UICamera.transform.FindChild("Anchor_Top/Panel/AllyInfo");

        UISprite SpPhoto = TrAlly.FindChild("SpPhoto").GetComponent<UISprite>();
        UILabel LbName = TrAlly.FindChild("LbName").GetComponent<UILabel>();
        LbAllyKillCount = TrAlly.FindChild("LbKillCount").GetComponent<UILabel>();
        LbAllyKillCount.text = "0";

        if (SceneController.Mode == SceneController.EBattleMode.GuildVS)
        {
            if (Singleton<WebClientController>.instance.IsUsable)
            {
                WebProtocol_GuildVSInGame protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame)) as WebProtocol_GuildVSInGame;
                int enemyStartOrder = protocol.GetStartOrder(0);

                SpPhoto.spriteName = Utility.Game.GetSpArenaRankGrade(protocol.GetArenaRankGrade(0, enemyStartOrder));

                // Text_Builder is a shared builder, so every use here clears its Length after
                // reading it out, leaving it empty for the next caller.
                Text_Builder.AppendFormat("LV{0} ", protocol.GetUserLevel(0, enemyStartOrder));
                Text_Builder.Append(protocol.GetUserName(0, enemyStartOrder));
                LbName.text = Text_Builder.ToString();
                Text_Builder.Length = 0;
            }
        }
        else
        {
            Text_Builder.AppendFormat("LV{0} ", Singleton<AccountInfo>.instance.Account.Level);
            Text_Builder.Append(Singleton<AccountInfo>.instance.Account.NickName);
            LbName.text = Text_Builder.ToString();
            Text_Builder.Length = 0;

            SpPhoto.spriteName = Utility.Game.GetSpArenaRankGrade(Singleton<AccountInfo>.instance.Account.ArenaRankGrade);            
        }

        if (Singleton<WebClientController>.instance.IsUsable)
        {
            Transform TrEnemy = UICamera.transform.FindChild("Anchor_Top/Panel/EnemyInfo");

            SpPhoto = TrEnemy.FindChild("SpPhoto").GetComponent<UISprite>();
            LbName = TrEnemy.FindChild("LbName").GetComponent<UILabel>();
            LbEnemyKillCount = TrEnemy.FindChild("LbKillCount").GetComponent<UILabel>();
            LbEnemyKillCount.text = "0";

            if (SceneController.Mode == SceneController.EBattleMode.GuildVS)
            {
                WebProtocol_GuildVSInGame protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame)) as WebProtocol_GuildVSInGame;
                int enemyStartOrder = protocol.GetStartOrder(1);

                SpPhoto.spriteName = Utility.Game.GetSpArenaRankGrade(protocol.GetArenaRankGrade(1, enemyStartOrder));

                Text_Builder.AppendFormat("LV{0} ", protocol.GetUserLevel(1, enemyStartOrder));
                Text_Builder.Append(protocol.GetUserName(1, enemyStartOrder));
                LbName.text = Text_Builder.ToString();
                Text_Builder.Length = 0;                
            }
            else
            {
                WebProtocol_ArenaStart Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart)) as WebProtocol_ArenaStart;
                SpPhoto.spriteName = Utility.Game.GetSpArenaRankGrade(Protocol.EnemyGrade);

                Text_Builder.AppendFormat("LV{0} ", Protocol.EnemyLevel);
                Text_Builder.Append(Protocol.EnemyNickName);
                LbName.text = Text_Builder.ToString();
                Text_Builder.Length = 0;                
            }
        }
    }

    public void SetKillCountAlly(int KillCount)
    {
        LbAllyKillCount.text = KillCount.ToString();
    }

    public void SetKillCountEnemy(int KillCount)
    {
        LbEnemyKillCount.text = KillCount.ToString();
    }

    /// <summary>
    /// When a banner is waiting and the hold time has passed, the next one is shown at full alpha
    /// and held for one second. Once the hold ends, alpha falls linearly over 0.3 seconds; for
    /// example, 0.15 seconds into the fade the alpha is 0.5. A new banner can replace one that is
    /// still fading, since both wait only on MsgTime.
    /// </summary>
    protected override void Update_PartyUI()
    {
        if (QueueMessage.Count > 0 && MsgTime < Time.time)
        {
            SKilledMessage SKilledMsg = QueueMessage.Dequeue();
            SpIconAttackUnit.spriteName = SKilledMsg.Attacker;
            SpIconDiedUnit.spriteName = SKilledMsg.DiedUnit;
            LbMessage.text = KillCountMessage[SKilledMsg.KillMessageIndex];

            // N0 adds group separators and drops decimals, so 1500 shows as "+1,500".
            Text_Builder.AppendFormat("+{0:N0}", SKilledMsg.BonusGold);

            LbBonusGold.text = Text_Builder.ToString();
            Text_Builder.Length = 0;

            // Rewinding before playing makes the scale tween restart for every banner, including
            // back-to-back ones.
            KilledTween.ResetToBeginning();
            KilledTween.PlayForward();

            bMessagePlayed = true;
            MsgHideTime = 0.0f;
            PnKilled.alpha = 1.0f;
            MsgTime = Time.time + 1.0f;
        }

        if (bMessagePlayed && MsgTime < Time.time)
        {
            MsgHideTime += Time.deltaTime;
            PnKilled.alpha = Mathf.Lerp(1.0f, 0.0f, MsgHideTime / (MsgPlayWaitTime - 0.4f));
            if ((MsgPlayWaitTime - 0.4f) < MsgHideTime)
            {
                PnKilled.alpha = 0.0f;
                bMessagePlayed = false;
            }
        }
    }

    /// <summary>
    /// A banner is queued only when KillCount is greater than 1, but the bonus gold is always added
    /// to the total. In guild battles the total still grows even though its label is not refreshed.
    /// </summary>
    public void PushKillMessage(int KillCount, string Attacker, string DiedUnit, int InBonusGold)
    {
        if (1 < KillCount)
        {
            SKilledMessage SKilledMsg;
            SKilledMsg.KillMessageIndex = Mathf.Min(KillCountMessage.Length-1, KillCount);
            SKilledMsg.Attacker = Attacker;
            SKilledMsg.DiedUnit = DiedUnit;
            SKilledMsg.BonusGold = InBonusGold;

            QueueMessage.Enqueue(SKilledMsg);
        }

        encryptedGoldBonus.value += InBonusGold;

        if (SceneController.Mode != SceneController.EBattleMode.GuildVS)
        {
            UpdateGoldBonus();
        }

    }

    void UpdateGoldBonus()
    {
        // Cleared before use as well, since the builder is shared with other methods.
        Text_Builder.Length = 0;
        Text_Builder.AppendFormat(Localization.Get("TowerBonusLabel"), encryptedGoldBonus.value);
        LbMainBonusGold.text = Text_Builder.ToString();
        Text_Builder.Length = 0;
    }

    /// <summary>
    /// Both chat lines are built from localized format strings whose placeholders take the unit
    /// names in argument order.
    /// </summary>
    public void AddChatKill(string Attacker, string Died)
    {
        Text_Builder.AppendFormat(Localization.Get("ArenaMessageKill"), Attacker, Died);

        ChatMessage.Add(Text_Builder.ToString());

        Text_Builder.Length = 0;
    }

    public void AddChatSpawn(string SpawnUnit)
    {
        Text_Builder.AppendFormat(Localization.Get("ArenaMessageSpawn"), SpawnUnit);

        ChatMessage.Add(Text_Builder.ToString());

        Text_Builder.Length = 0;
    }

    /// <summary>
    /// The friend, skill, auto-button, skill-rotation, reason-text, drag and tab hooks of the base
    /// controller are empty overrides, so that UI and input do nothing in this mode.
    /// </summary>
    protected override void InitFriendUI()
	{
	}

	protected override void Update_FriendUI()
	{
	}

	protected override void InitSkillUI()
	{
	}

	protected override void Update_SkillUI()
	{
	}

	public override void OnClick_ActiveSkill1()
	{
	}

	public override void OnClick_ActiveSkill2()
	{	
	}

	public override void OnClickAuto()
	{	
	}

    protected override void ActiveSkillRot(bool bActive)
    {
    }

	protected override void Update_ReasonText()
	{ 
	}

    /// <summary>
    /// Auto play is always turned on here, whatever was saved.
    /// </summary>
    protected override void LoadOption()
	{
		int v = 0;

		bIsAuto = true;
		GC.SetAutoPlay(bIsAuto);

        GameSpeedUp = (PlayerController.EGameSpeedUp)PlayerPrefs.GetInt("GameSpeedUp");

        // Speed modes map to time scales: both 1X modes give 1, both 1HalfX modes give 1.4 and
        // CashSpeed2X gives 2. Any other value leaves the button sprite and time scale unchanged.
        switch(GameSpeedUp)
        {
            case PlayerController.EGameSpeedUp.NormalSpeed1X:
                Button_GameSpeedUP.spriteName = "Speedup_Off";
                Time.timeScale = 1f;
                break;
            case PlayerController.EGameSpeedUp.CashSpeed1X:
                Button_GameSpeedUP.spriteName = "Speed2X_Off";
                Time.timeScale = 1f;
                break;
            case PlayerController.EGameSpeedUp.NormalSpeed1HalfX:
            case PlayerController.EGameSpeedUp.CashSpeed1HalfX:
                Button_GameSpeedUP.spriteName = "Speedup_On";
                Time.timeScale = 1.4f;
                break;
            case PlayerController.EGameSpeedUp.CashSpeed2X:
                Button_GameSpeedUP.spriteName = "Speed2X_On";
                Time.timeScale = 2f;
                break;
        }

		// Each display option defaults to on: if its key is missing, 1 is saved and used, and any
		// nonzero saved value counts as on.
		if (PlayerPrefs.HasKey("AlwaysShowHPBar") == true)
		{
			v = PlayerPrefs.GetInt("AlwaysShowHPBar");
		}
		else
		{
			PlayerPrefs.SetInt("AlwaysShowHPBar", 1);
			v = 1;
		}

		bIsAlwaysShowHPBar = v != 0;

		if (PlayerPrefs.HasKey("ShowBuffIcon") == true)
		{
			v = PlayerPrefs.GetInt("ShowBuffIcon");
		}
		else
		{
			PlayerPrefs.SetInt("ShowBuffIcon", 1);
			v = 1;
		}

		bIsShowBuffIcon = v != 0;

		if (PlayerPrefs.HasKey("ShowDamage") == true)
		{
			v = PlayerPrefs.GetInt("ShowDamage");
		}
		else
		{
			PlayerPrefs.SetInt("ShowDamage", 1);
			v = 1;
		}

		bIsShowDamage = v != 0;

		if (PlayerPrefs.HasKey("GraphicEffectQuality") == true)
		{
			v = PlayerPrefs.GetInt("GraphicEffectQuality");
		}
		else
		{
			PlayerPrefs.SetInt("GraphicEffectQuality", 1);
			v = 1;
		}

		EffectPool.bIsEffectQuality = v != 0;	


		// Applies the flags just loaded.
		UpdateShowOption();
	}

	/// <summary>
	/// True only when no banner is queued and none is still showing or fading.
	/// </summary>
	public bool EmptyMessageQueue()
	{
		return (0 == QueueMessage.Count && !bMessagePlayed);
	}

	/// <summary>
	/// Does nothing until the effect interface exists; after that, once the owned unit dies, it
	/// drops the owner and stops all effects.
	/// </summary>
	protected override void UpdateInput()
	{
		if (GC.EffInterface == null)
			return;

		if (Owner != null)
		{
			if (Owner.bIsDied == true)
			{
				SetOwner(null);
				GC.EffInterface.StopAllEffect();
			}
		}
	}

	protected override void DragUpdate()
	{
	}

	protected override void TabPartyUnit()
	{
	}

	/// <summary>
	/// One queued kill banner: the text index, the two sprite names shown as icons, and the gold
	/// shown under them.
	/// </summary>
	struct SKilledMessage
	{
		public int KillMessageIndex;
		public string Attacker;
		public string DiedUnit;
        public int BonusGold;
	};

    /// <summary>
    /// Starting value of the gold bonus, applied in Init.
    /// </summary>
    readonly float MIN_BONUS_GOLD = 500f;
    /// <summary>
    /// The running bonus total, kept in a CryptoFloat so it is never held as a plain field.
    /// </summary>
    public CryptoFloat encryptedGoldBonus = new CryptoFloat("ArenaGoldBonus");


    /// <summary>
    /// Two waiting-slot icons per side, filled by InitPartyUI.
    /// </summary>
    public UISprite[] AllyWaitPartyIcon = new UISprite[2];
    public UISprite[] EnemyWaitPartyIcon = new UISprite[2];
}
