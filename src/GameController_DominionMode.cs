/*
 * Runs a tower-defence battle mode that also serves as a guild raid when bIsGuildTower is set.
 * Init resets the time and damage scores and sets the time cap, InitEnemies builds every enemy for
 * all areas up front, and the base state machine then cycles BattleReady, BattleBegin, BattleEnd
 * and BattleMoving until BattleEndMsg returns BattleExit. During BattleBegin a 0.3 s loop advances
 * waves, spawns delayed enemies and checks for win or loss through UpdateAilveUnits. Attack adds
 * every hit by team 0 to DamagePoint, while UpdateGoldTime adds TickGold to TimePoint once a
 * second. At the end, the guild path copies both scores and the boss damage into
 * WebProtocol_DominionMode, and CheckEndError turns server error codes into popups that return to
 * the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController_DominionMode : GameController
{
    /// <summary>
    /// Time-point cap for guild towers, which replaces the MAXGOLD value that Init would otherwise
    /// take.
    /// </summary>
    protected const float GUILD_MAX_GOLD = 6000f;
    /// <summary>
    /// Static, so it is shared by every instance; when true, OnClickGuildTowerEnd skips the server
    /// and goes straight to the success callback.
    /// </summary>
    public static bool bIsTraining = false;
    public bool bIsGuildTower = false;

    /// <summary>
    /// Upper limit for TimePoint, set in Init. With TickGold at 30 per second, a cap of 6000 is
    /// reached after 200 one-second ticks.
    /// </summary>
    protected float MAXGOLD;
    protected float TickGold;

    /// <summary>
    /// The scores and the shared-health rate are stored only through these Crypto wrappers, and the
    /// properties below read and write their value.
    /// </summary>
    protected CryptoBigDoubleWithString encryptedDamagePoint = new CryptoBigDoubleWithString("TowerDefence_DamagePoint ");
    protected CryptoBigFloatWithString encryptedTimePoint = new CryptoBigFloatWithString("TowerDefence_TimePoint");
    private CryptoFloat encrypted_BossSharedHealth = new CryptoFloat("BossSharedHealth");

    protected double DamagePoint
    {
        get { return encryptedDamagePoint.value; }
        set { encryptedDamagePoint.value = value; }
    }
    protected float TimePoint
    {
        get { return encryptedTimePoint.value; }
        set { encryptedTimePoint.value = value; }
    }
    private float fBossSharedHealth
    {
        get { return encrypted_BossSharedHealth.value; }
        set { encrypted_BossSharedHealth.value = value; }
    }

    protected PlayerController PC;
    /// <summary>
    /// Set only when a guild boss starts with positive HP; its death ends the run at once in
    /// UpdateAilveUnits and BattleEnd.
    /// </summary>
    protected Unit GuildRaidBossUnit;
    /// <summary>
    /// True when the guild boss HP on the account is already zero or below, so the run is a bonus
    /// stage: no boss-kill victory is checked and no boss damage is reported.
    /// </summary>
    protected bool bGuildRaidBonusStage = false;

    /// <summary>
    /// Raises the chat raiding flag for as long as this component is enabled; OnDisable clears it
    /// again.
    /// </summary>
    protected void OnEnable()
    {
        UITextListChat.bIsRaiding = true;
    }

    protected void OnDisable()
    {
        UITextListChat.bIsRaiding = false;
    }

    protected override void Init()
    {
        base.Init();

        TimePoint = 0;
        DamagePoint = 0;

        UIBattleResult.SetTowerPointTitle(DamagePoint);
        UIBattleResult.SetTowerTimeTitle(TimePoint.ToString());

        PC = GetComponent<PlayerController>();

        // A DefenceGold of zero or less falls back to 10000. The guild check runs afterwards, so
        // guild towers always get 6000.
        MAXGOLD = Utility.Game.DefenceGold > 0 ? Utility.Game.DefenceGold : 10000;
        if(bIsGuildTower)MAXGOLD = GUILD_MAX_GOLD;
        TickGold = 30;
    }
    protected override void InitBattleMessage()
    {
        // Expects a UIMsgCamera-tagged object with BattleMsgNormalAnchor/PN_BattleMsg under it.
        // The result panel comes from the guild (dominion) or tower-defence initialiser, and the
        // map name background is hidden.
        Transform RootUICamera = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;
        Transform anchor = RootUICamera.transform.FindChild("BattleMsgNormalAnchor");
        UIBattleMessage = anchor.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
        UIBattleMessage.InitUI();
        if (bIsGuildTower)
        {
            UIBattleResult = UIBattleMessage.InitDominionMode();
        }
        else
        {
            UIBattleResult = UIBattleMessage.InitTowerDefMode();
        }

        GameObject NameBG = GameObject.Find("SP_BattleMapNameBG");
        NameBG.SetActive(false);
    }
    protected override void InitEnemies()
    {
        // Reset before the loop, so a value is left only if a boss in this map carries a
        // Skill_BossSharedHealth.
        fBossSharedHealth = 0f;

        //에너미 풀 생성
        for (int i = 0; i <= MaxArea; i++)
        {
            // Areas run from 0 to MaxArea inclusive. Every spawn entry gets its own GameObject
            // now, and later code only spawns or revives these.
            List<SpawnData> listSPD = Singleton<SpawnManager>.instance.GetAreaSpawnData(i);

            for (int j = 0; j < listSPD.Count; j++)
            {
                GameObject obj = Instantiate(UnitPrefab) as GameObject;
                obj.name = "Enemy" + i + j;

                SpawnPoint SP = FindSpawnPoint(listSPD[j].SpawnPointIndex);
                ResCreature Res = ResouceManager.instance.GetRes(listSPD[j].UnitIndex);

                Unit CP = null;
                // The component follows the resource: TDBoss_Tower becomes Unit_Tower, heal,
                // summon or mix support classes become Unit_Healer, and everything else is a plain
                // Unit.
                if (Res.CharType == ResCreature.eCharacterType.TDBoss_Tower)
                {
                    CP = obj.AddComponent<Unit_Tower>();
                }
                else if( Res.Class == ResCreature.eClassType.Support_Heal || Res.Class == ResCreature.eClassType.Summon || Res.Class == ResCreature.eClassType.Support_Mix)
                {
                    CP = obj.AddComponent<Unit_Healer>();
                }
                else
                {
                    CP = obj.AddComponent<Unit>();
                }
                // UnitIndex++ hands out sequential ids across all areas.
                CP.Init(UnitIndex++, listSPD[j].UnitIndex, listSPD[j].UnitLevel, Res.Grade, Res.Enchant, 0f, 0f, 0f, 1, listSPD[j].AreaIndex, listSPD[j].SpawnPointIndex, SP.gameObject.transform.position, SP.gameObject.transform.rotation, this, listSPD[j].Wave, listSPD[j].SpawnTime);

                ListUnits.Add(CP);
                Enemies.Add(CP);
                if(Res.CharType == ResCreature.eCharacterType.TDBoss || Res.CharType == ResCreature.eCharacterType.TDBoss_Tower)
                {
                    // The guild boss takes its HP from the guild record. The normal tower boss
                    // takes account HP scaled by WORLD_BOSS_MUL_VALUE; for example, 1000 HP with a
                    // multiplier of 10 gives 10000.
                    if (bIsGuildTower)
                    {
                        if(Singleton<AccountInfo>.instance.Guild.GuildBossHP > 0)
                        {
                            CP.fMaxHP = Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP;
                            CP.fHP = Singleton<AccountInfo>.instance.Guild.GuildBossHP;
                            GuildRaidBossUnit = CP;
                        }
                        else
                        {
                            bGuildRaidBonusStage = true;
                        }
                    }
                    else 
                    {
                        CP.fMaxHP = Singleton<AccountInfo>.instance.Account.TowerDefense_BossMaxHP * Utility.Game.WORLD_BOSS_MUL_VALUE;
                        CP.fHP = Singleton<AccountInfo>.instance.Account.TowerDefense_BossHP * Utility.Game.WORLD_BOSS_MUL_VALUE;
                    }

                    // Active skills are scanned first and auto skills second, so if both lists
                    // hold the shared-health skill, the auto skill's fHPRate wins.
                    for (int k = 0; k < CP.ActiveSkills.Count; k++)
                    {
                        if (CP.ActiveSkills[k].GetType() == typeof(Skill_BossSharedHealth))
                        {
                            Skill_BossSharedHealth tempSkill = (Skill_BossSharedHealth)CP.ActiveSkills[k];
                            fBossSharedHealth = tempSkill.fHPRate;
                        }
                    }

                    for (int k = 0; k < CP.AutoSkills.Count; k++)
                    {
                        if (CP.AutoSkills[k].GetType() == typeof(Skill_BossSharedHealth))
                        {
                            Skill_BossSharedHealth tempSkill = (Skill_BossSharedHealth)CP.AutoSkills[k];
                            fBossSharedHealth = tempSkill.fHPRate;
                        }
                    }
                }
                // Units in a later area, in a later wave or with a spawn delay are created
                // unspawned; UpdateCurrentAreaEnemies or ChangeArea spawns them later.
                if(listSPD[j].AreaIndex > CurrentArea || listSPD[j].Wave > 0 || listSPD[j].SpawnTime > 0)
                {
                    CP.Spawn(false);
                }
                else
                {
                    CP.Spawn(true);
                }
            }
        }
    }

    /// <summary>
    /// Adds TickGold to TimePoint each second and updates the UI until the cap is reached or the
    /// battle is won or failed. Min keeps the last tick from overshooting, so 5990 + 30 stores
    /// 6000.
    /// </summary>
    IEnumerator UpdateGoldTime()
    {
        while (true)
        {
            if (TimePoint >= MAXGOLD)
            {
                TimePoint = MAXGOLD;
                yield break;
            }
            if (BattleMsg == EBattleMsgState.WinMap || BattleMsg == EBattleMsgState.Failed)
            {
                yield break;
            }


            TimePoint = Mathf.Min(MAXGOLD, TimePoint + TickGold);

            UIBattleResult.SetTowerTimeTitle(TimePoint.ToString());

            yield return new WaitForSeconds(1);
        }
    }

    protected override IEnumerator BattleBegin()
    {
        // BattleBegin runs again for every area, but the timer starts only when it runs with
        // CurrentArea equal to 1, so only one timer coroutine is started.
        if (CurrentArea == 1)
        {
            StartCoroutine(UpdateGoldTime());
        }

        CurrentAreaBattleStartTime = Time.time;
        CurrentWaveStartTime = Time.time;

        AreaTrigger at = null;
        // Every trigger is re-tagged with the current area; `at` and the stored trigger position
        // end up as the last trigger in the array.
        for (int j = 0; j < triggers.Length; j++)
        {
            AreaTrigger temp = triggers[j].GetComponent<AreaTrigger>();
            temp.AreaIndex = CurrentArea;
            vCurretnAreaTriggerPos = temp.transform.position;
            at = temp;
        }
        for (int i = 0; i < CurrentAreaUnits.Count; i++)
        {
            for (int j = 0; j < CurrentAreaUnits[i].Buffer.Count; j++)
            {
                CurrentAreaUnits[i].Buffer[j].StartBattleState(BattleState.BattleBegin);
            }
        }

        // Polls every 0.3 s. The win/loss check runs before the wave update, so a finished battle
        // stops before any further spawning.
        while (true)
        {
            if (UpdateAilveUnits())
            {
               
                break;
            }
            UpdateCurrentAreaEnemies(at);
            WakeUpCurrentAreaUnits();
            yield return new WaitForSeconds(0.3f);
        }

        yield return new WaitForSeconds(1f);
        
        // The extra second lets the last hit settle before BattleEndMsg picks the next state from
        // BattleMsg.
        battleState = BattleEndMsg();       // 알림창 시간 지연용
    }

    private void ClearEnemyList()
    {
        ListUnits.Clear();
    }

    protected override bool UpdateAilveUnits()
    {
        // A guild boss kill wins the whole map at once: CurrentArea jumps to MaxArea so
        // BattleMoving exits instead of moving on, and ListUnits is emptied.
        if (GuildRaidBossUnit != null && !bGuildRaidBonusStage && GuildRaidBossUnit.bIsDied)
        {
            BattleMsg = EBattleMsgState.WinMap;
            CurrentArea = MaxArea;
            ClearArea = CurrentArea;
            ClearWave = CurrentWave;
            ClearEnemyList();
            return true;
        }

        // The checks run in this order, so a boss kill beats an area clear and an area clear beats
        // a failure. The map counts as won only on the last area and wave; otherwise it is an
        // AreaClear.
        if (GetAliveUnitNum(1) == 0)
        {
            if(CurrentArea == MaxArea && CurrentWave == MaxWave)
            {
                BattleMsg = EBattleMsgState.WinMap;
            }
            else
            {
                BattleMsg = EBattleMsgState.AreaClear;
            }

            ClearArea = CurrentArea;
            ClearWave = CurrentWave;
            return true;
        }

        if (GetAliveUnitNum(0) == 0)
        {
            // On failure TowerOff is started first. It does nothing in this class, and being
            // virtual it can be overridden by derived classes.
            StartCoroutine(TowerOff());
            BattleMsg = EBattleMsgState.Failed;
            return true;
        }

        return false;
    }

    protected override void InitSpawnPoints()
    {
        // Spawn 포인트 정보 읽어오기
        GameObject[] objSPs = GameObject.FindGameObjectsWithTag("SpawnPoint");
        // Spawn points with TeamIndex 0 are friendly and all others are enemy. Each object is
        // deactivated once it has been read, because only the positions are used from then on.
        MaxArea = Singleton<SpawnManager>.instance.GetMaxArea();

        for (int i = 0; i < objSPs.Length; i++)
        {
            SpawnPoint SPTmp = objSPs[i].GetComponent<SpawnPoint>();

            if (SPTmp.TeamIndex == 0)
            {
                ListFriendSpawnPoints.Add(SPTmp);
            }
            else
            {
                ListEnemySpawnPoints.Add(SPTmp);
            }

            objSPs[i].SetActive(false);
        }
    }

    protected override IEnumerator BattleMoving()
    {
        // From the last area the battle exits. Otherwise the enemy spawn points are re-tagged to
        // the new area before ChangeArea spawns its wave-0 units.
        if (CurrentArea == MaxArea)
        {
            battleState = BattleState.BattleExit;
            ChangeStateAIContollers(AIController.State.BattleExit);
            yield break;
        }

        // 다음 스테이지로 이동
        CurrentArea++;
        for (int i = 0; i < ListEnemySpawnPoints.Count; i++)
        {
            ListEnemySpawnPoints[i].AreaIndex = CurrentArea;
        }
        ChangeArea(CurrentArea);

        yield return new WaitForSeconds(0.1f);

        battleState = BattleState.BattleBegin;

        CompletedMoveArea();
    }

    protected virtual IEnumerator TowerOff()
    {
        yield break;
    }

    protected override IEnumerator BattleReady()
    {
        // StartBattleMessage here always returns 0.2, so the AI switches to Ready after 0.2 s.
        float delayTime = StartBattleMessage();
        yield return new WaitForSeconds(delayTime);

        ChangeStateAIContollers(AIController.State.Ready, -1);

        battleState = BattleState.BattleBegin;
    }

    protected override void ChangeArea(int iAreaIndex)
    {
        CurrentArea = iAreaIndex;
        // MaxWave is rebuilt from scratch as the highest Wave among Enemies in this area; for
        // example, waves 0, 1 and 3 give 3.
        CurrentWave = 0;
        MaxWave = 0;

        for (int i = 0; i < Enemies.Count; i++)
        {
            if (Enemies[i].AreaIndex == CurrentArea)
            {
                if (Enemies[i].Wave > MaxWave)
                {
                    MaxWave = Enemies[i].Wave;
                }
            }
        }

        CurrentAreaUnits.Clear();
        // Team 0 keeps only living, spawned units. On the other team, Wave -1 units with no delay
        // are spawned on every area change, whatever their area, and current-area wave-0 units
        // with no delay are spawned too. Towers are spawned but kept out of CurrentAreaUnits.
        for (int i = 0; i < ListUnits.Count; i++)
        {
            if (ListUnits[i].GetTeamIndex() == 0)// 아군 유닛들
            {
                if (ListUnits[i].bIsDied || !ListUnits[i].IsSpawned)
                {
                    continue;
                }
                if (ListUnits[i].Res_Creature.CharType == ResCreature.eCharacterType.TDBoss_Tower)
                {
                    continue;
                }

                CurrentAreaUnits.Add(ListUnits[i]);
            }
            else
            {
                if (ListUnits[i].Wave == -1 && ListUnits[i].ShouldSpawnTime <= 0)
                {
                    ListUnits[i].Spawn(true);
                    if (ListUnits[i].Res_Creature.CharType == ResCreature.eCharacterType.TDBoss_Tower)
                    {
                        continue;
                    }
                    CurrentAreaUnits.Add(ListUnits[i]);
                }

                if (ListUnits[i].AreaIndex == CurrentArea && ListUnits[i].Wave == CurrentWave && ListUnits[i].ShouldSpawnTime <= 0)
                {
                    ListUnits[i].Spawn(true);
                    if (ListUnits[i].Res_Creature.CharType == ResCreature.eCharacterType.TDBoss_Tower)
                    {
                        continue;
                    }
                    CurrentAreaUnits.Add(ListUnits[i]);
                }
            }
        }
    }

    protected override void UpdateCurrentAreaEnemies(AreaTrigger at)
    {
        Vector3 vTriggerPos = at.transform.position;

        // Counts current-wave enemies in this area that are not yet spawned or still alive. When
        // none are left, the wave advances before the spawn loop below, so the new wave's
        // zero-delay enemies appear in the same tick.
        int jLength = 0;
        for (int j = 0; j < Enemies.Count; j++)
        {
            if (Enemies[j].AreaIndex != CurrentArea)
            {
                continue;
            }

            if (Enemies[j].IsSpawned && Enemies[j].bIsDied)
            {
                continue;
            }

            if (Enemies[j].Wave != CurrentWave)
                continue;

            jLength++;
        }
        if (jLength == 0)
        {
            CurrentWave++;
            CurrentWaveStartTime = Time.time;
        }

        for (int j = 0; j < Enemies.Count; j++)
        {
            if (Enemies[j].AreaIndex != CurrentArea)
            {
                continue;
            }

            if (Enemies[j].IsSpawned)
            {
                // Idle, living enemies with active AI are sent to the trigger at their own feet
                // height, which keeps the target on their ground level.
                if (!Enemies[j].bIsDied && Enemies[j].AICtrl.bActiveState && Enemies[j].AICtrl.state == AIController.State.Wait && at != null)
                {
                    vTriggerPos.y = Enemies[j].GetFeetPosition().y;
                    Enemies[j].SetDestination(vTriggerPos);
                    Enemies[j].AICtrl.ChangeState(AIController.State.MoveToBattleArea, false);
                }
            }
            else if (Enemies[j].Wave == CurrentWave || Enemies[j].Wave == -1)
            {
                // Delayed spawns are timed from the start of the wave; for example, a wave started
                // at t = 10 with ShouldSpawnTime 5 spawns at the first poll at or after t = 15.
                if (CurrentWaveStartTime + Enemies[j].ShouldSpawnTime <= Time.time)
                {
                    Enemies[j].Spawn(true);
                }
            }
        }
    }
    protected override void RequestStoryModeEnd()
    {
        // Only guild towers fill the protocol here. Both scores are truncated to int for the UI,
        // and any boss HP that truncates to zero or below is stored as 0.
        if (bIsGuildTower)
        {
            WebProtocol_DominionMode WP = (WebProtocol_DominionMode)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode));
            if (WP != null)
            {
                UIBattleResult.SetTakeBattlePoint((int)TimePoint, (int)(DamagePoint), 0, 0);
                if ((long)PC.BossUnit.fHP <= 0)
                {
                    PC.BossUnit.fHP = 0;
                }

                WP.getPoint = ((int)DamagePoint).ToString();
                WP.getGold = TimePoint.ToString();

                if (!bGuildRaidBonusStage)
                {
                    // Damage is the guild HP stored on the account minus the boss HP now, floored
                    // at 0; for example, 100000 - 75000 gives 25000. OnClickGuildTowerEnd
                    // overwrites GuildBossHP with the current boss HP, so this must run before it
                    // for the difference to be nonzero.
                    long damage = (long)Singleton<AccountInfo>.instance.Guild.GuildBossHP - (long)PC.BossUnit.fHP;
                    if (damage < 0)
                    {
                        damage = 0;
                    }

                    WP.bossGiveDamage = damage.ToString();
                }

                UIBattleMessage.EndGame();
            }
        }


    }

    protected bool CheckEndError(int iErrorCode)
    {
        // Returns true only for Success. Each known error opens a confirm popup that returns to
        // the lobby, and any other code returns false with no popup.
        if (iErrorCode == (int)ServerErrorCode.Success)
        {
            return true;
        }

        if(iErrorCode == (int)ServerErrorCode.NotTimeTowerDefence)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeTowerDefence"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
        else if(iErrorCode == (int)ServerErrorCode.ErrorAccountTime)
        {
            Utility.Game.MessageBoxDominionModeAccountTime(MessageBoxCallback_ReturnLobby);
            return false;
        }
        else if(iErrorCode == (int)ServerErrorCode.Script_Hacking_HeroBattle || iErrorCode == (int)ServerErrorCode.SH_Script_EH1 ||
            iErrorCode == (int)ServerErrorCode.SH_Script_BCE)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackHeroBattle"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
        else if(iErrorCode == (int)ServerErrorCode.Already_Reward)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHasGetReward"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
       
        return false;
    }

    public void OnClickGuildTowerEnd(bool bRetry)
    {
        // Training runs finish locally as if the server had replied with Success, which leads
        // straight to ReturnLobby.
        if (bIsTraining)
        {
            NetworkCallback_EndGuildTower((int)ServerErrorCode.Success);
            return;
        }

        Singleton<AccountInfo>.instance.Guild.GuildBossHP = PC.BossUnit.fHP;
        WebProtocol_DominionMode WP = (WebProtocol_DominionMode)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode));
        if (WP != null)
        {
            // The same callback handles both the success and the failure reply, and CheckEndError
            // sorts out which one it is.
            WP.IsRetry = bRetry ? 1 : 0;
            WP.reqType = WebProtocol_DominionMode.EReqType.GameEnd;
            WP.Request(NetworkCallback_EndGuildTower, NetworkCallback_EndGuildTower);
        }
    }
    void NetworkCallback_EndGuildTower(int iErrorCode)
    {
        if (CheckEndError(iErrorCode) == false)
        {
            return;
        }

        if (iErrorCode == (int)ServerErrorCode.Success)
        {
            ReturnLobby();
        }
    }
    protected override void NetworkCallback_EndStoryMode(int iErrorCode)
    {
        if (CheckEndError(iErrorCode) == false)
        {
            return;
        }

        if (iErrorCode == (int)ServerErrorCode.Success)
        {
            // The story-mode reply shows the truncated scores only after a successful end.
            UIBattleResult.SetTakeBattlePoint((int)TimePoint, (int)(DamagePoint),  0, 0);
            UIBattleMessage.EndGame();
        }
    }
    void MessageBoxCallback_ReturnLobby(bool bResult)
    {
        ReturnLobby();
    }

    protected override IEnumerator BattleEnd()
    {
        // Every path inside ends in yield break, so the outer loop body runs once. Targets are
        // cleared first, then the AI is polled every 0.5 s until every controller waits, unless a
        // guild boss kill forces BattleExit first.
        while (true)
        {
            for (int i = 0; i < GetUnitNum(); i++)
            {
                GetUnit(i).UnLockTarget();
                GetUnit(i).SetTarget(null);
            }
            while (CheckStateAIContollers(AIController.State.Wait) == false)
            {
                if (GuildRaidBossUnit != null && !bGuildRaidBonusStage && GuildRaidBossUnit.bIsDied)
                {
                    battleState = BattleState.BattleExit;
                    ChangeStateAIContollers(AIController.State.BattleExit);
                    yield break;
                }
                yield return new WaitForSeconds(0.5f);
            }
            battleState = BattleState.BattleMoving;
            yield break;
        }
    }

    protected override BattleState BattleEndMsg()
    {
        // AreaClear and WinMap lead to BattleEnd and then BattleMoving, while Failed exits
        // directly. Any other BattleMsg value leaves the default BattleEnd, and BattleMsg is
        // always reset to None.
        BattleState temp = BattleState.BattleEnd;
        switch (BattleMsg)
        {
            case EBattleMsgState.AreaClear:
                ClientClearArea();
                temp = BattleState.BattleEnd;
                break;
            case EBattleMsgState.WinMap:
                if (bIsGuildTower)
                {
                    if (bGuildRaidBonusStage)
                    {
                        UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildBonusEnd")));
                    }
                    else
                    {
                        UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildEnd")));
                    }
                }
                else
                {
                    UIBattleMessage.LastWinMesssage(Localization.Get("TowerBattleEnd"));
                }   
                temp = BattleState.BattleEnd;
                break;                
            case EBattleMsgState.Failed:
                ClientFailedArea();
                // Guild towers show the same end text on failure as on a win, because the scores
                // are reported either way.
                if (bIsGuildTower)
                {
                    if (bGuildRaidBonusStage)
                    {
                        UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildBonusEnd")));
                    }
                    else
                    {
                        UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildEnd")));
                    }
                }
                else 
                {
                    UIBattleMessage.FailMesssage(Localization.Get("TowerBattleEnd"));
                }
                
                temp = BattleState.BattleExit;
                break;
        }

        BattleMsg = EBattleMsgState.None;
        return temp;
    }
    protected override void ClientClearMap()
    {

    }
    protected override void ClientClearArea()
    {

    }
    protected override void ClientFailedArea()
    {

    }

    protected override float StartBattleMessage()
    {
        // The opening message is shown only while CurrentArea is below 2. The return value is the
        // delay BattleReady waits before the AI starts.
        if (CurrentArea < 2)
        {
            if (bIsGuildTower)
            {
                if (bGuildRaidBonusStage)
                {
                    UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildBonus")));
                }
                else
                {
                    UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildMsg")));
                }
            }
            else 
            {
                UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerBattleMsg")));
            }
           
        }
        return 0.2f;
    }

    public override void Attack(Unit Attacker, Unit Victim, Skill sk, float fFrequency = 1f)
    {
        // Once the battle is exiting, hits no longer change the score.
        if (battleState == BattleState.BattleExit)
        {
            return;
        }

        double prevHP = Victim.fHP;

        // The value from Utility.Game.AAA is only scored here: it becomes 0 against invincible
        // victims and is counted only when the attacker is on team 0.
        float AAA = Utility.Game.AAA(this, Attacker, Victim, sk, fFrequency);

        if (Victim.bIsInvincible)
        {
            AAA = 0;
        }

        if (Attacker.GetTeamIndex() == 0)
        {
            // Overkill is capped at the victim's remaining HP, then raised by the shared-health
            // rate; for example, a 100 hit on 40 HP with rate 0.5 scores 40 + 20 = 60.
            if(prevHP < AAA)
            {
                AAA = (float)prevHP;
            }

            if(fBossSharedHealth > 0)
            {
                AAA += (AAA * fBossSharedHealth);
            }

            DamagePoint += AAA;
        }

        // The score display is refreshed on every call, even when nothing was added.
        UIBattleResult.SetTowerPointTitle(DamagePoint);
    }

    public override Unit SpawnMyFriend(int iIndex, Unit InOwner, float fDuration)
    {
        // Returns null for an out-of-range index, or when neither the given owner nor any unit in
        // MyUnits is alive.
        if (MyFriends.Count == 0)
        {
            return null;
        }
        if (MyFriends.Count <= iIndex)
        {
            return null;
        }

        if (InOwner == null || InOwner.bIsDied)
        {
            InOwner = null;
            for (int i = 0; i < MyUnits.Count; i++)
            {
                if (MyUnits[i].bIsDied == false)
                {
                    InOwner = MyUnits[i];
                    break;
                }
            }
        }

        if (InOwner == null)// 살아있는애가 없으면 리턴
        {
            return null;
        }

        MyFriends[iIndex].Spawn(true);

        MyFriends[iIndex].SetOwner(InOwner);
        MyFriends[iIndex].SetAutoPlay(true);
        MyFriends[iIndex].friendDurationTime = fDuration;
        Vector3 vOwnerPos = InOwner.GetFeetPosition();
        // The friend is placed at the nearest valid point within 50 of the owner's feet, lifted by
        // 1. If none is found, vSpawnPosition stays Vector3.zero, and the effect below plays
        // there.
        float iRange = 50f;
        Vector3 vSpawnPosition = Vector3.zero;
        if (MyFriends[iIndex].GetNearestPositionTarget(vOwnerPos, ref vSpawnPosition, iRange))
        {
            vSpawnPosition.y = vSpawnPosition.y + 1;
            MyFriends[iIndex].SetPosition(vSpawnPosition);
        }

        // A friend that died earlier is fully reset before it rejoins the area.
        if (MyFriends[iIndex].bIsDied)
        {
            FriendRevive(MyFriends[iIndex]);
        }

        // A friend goes through the override below, so tower-type friends would not be added to
        // the area.
        AddUnitCurrentArea(MyFriends[iIndex]);

        Effect effect = Singleton<EffectPool>.instance.GetEffect(1132, MyFriends[iIndex].gameObject);
        effect.PlayEffect(vSpawnPosition);


        return MyFriends[iIndex];
    }

    private void FriendRevive(Unit ut)
    {
        // Restores full HP and clears every control and status flag so the revived unit starts
        // clean in FindTarget.
        ut.bIsDied = false;
        ut.fHP = ut.GetMaxHP();
        ut.canMove = true;

        ut.bIsFreeze = false;
        ut.bBinding = false;
        ut.bIsDetected = false;
        ut.bIsHidden = false;
        ut.bIsInvincible = false;
        ut.bIsBlind = false;
        ut.bIsReflected = false;
        ut.CurrentSkill = null;

        ut.Model.animation.CrossFade("Idle");
        ut.CurrentAnimState = ut.Model.animation["Idle"];
        ut.CharacterCtrl.enabled = true;
        ut.MoveStop();
        ut.DiedTime = 0f;

        ut.AICtrl.ChangeState(AIController.State.FindTarget, false);

        // Skill objects that were deactivated, for example at death, are switched back on, and
        // each buffer gets its own Revive hook.
        for (int i = 0; i < ut.ActiveSkills.Count; i++)
        {
            if (ut.ActiveSkills[i].gameObject.activeSelf == false)
            {
                ut.ActiveSkills[i].gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < ut.AutoSkills.Count; i++)
        {
            if (ut.AutoSkills[i].gameObject.activeSelf == false)
            {
                ut.AutoSkills[i].gameObject.SetActive(true);
            }
        }
        for (int i = 0; i < ut.Buffer.Count; i++)
        {
            ut.Buffer[i].Revive(ut);
        }
    }

    void Update()
    {
        // Starts the one-time fade-in on the first frame and then does nothing on later frames.
        if (!bIsStartedFadeIn)
        {
            screenChanger.FadeIn(1f, CompletedFadeIn);
            bIsStartedFadeIn = true;
            return;
        }
    }

    public override bool AddUnitCurrentArea(Unit ut)
    {
        // Tower units are never tracked as current-area units; ChangeArea skips them the same way.
        if(ut.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss_Tower)
        {
            return false;
        }

        return base.AddUnitCurrentArea(ut);
    }
}
