/*
 * Runs the tower-attack battle mode on top of GameController. It reads camp level, stage, camp
 * type and elapsed play time from the WebProtocol_TowerAttack protocol, builds the enemy and
 * extra-hero units, and drives area movement, results and stage chaining. Play time flows from
 * Protocol.PlayTime into lastStagePlayTime at the first area, and the UpdateTime coroutine adds
 * the time spent in this stage to form BattleTime and the on-screen clock. A map win calls
 * RequestNextStage, whose reply reaches RetryNextStage through NetworkCallback_EndStoryMode and
 * sets the static IsRetryBattle flag; MoveNextStage then walks living units to spawn point 35, and
 * RetryEnterStart fades the screen so CompletedFadeOut can load the next map. Dead heroes' UIDs go
 * to SCModeSpawnRule on a map win, IsMyUnitSpawnRule rejects UIDs that rule reports as died, and
 * the rule data is cleared whenever the run ends or fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController_SCModeTowerAttack : GameController {
    /// <summary>
    /// Tower-attack protocol fetched in Init. When it is null, the stage and time fields are not
    /// taken from the server, and the end-of-map paths fall back to exiting the battle.
    /// </summary>
    private WebProtocol_TowerAttack	Protocol;

    /// <summary>
    /// CurrentStage and CurrentCampLevel are string copies of Protocol.Stage and Protocol.CampLevel
    /// made in Init. They appear in result messages, and ClientClearMap and ClientFailedArea parse
    /// the camp level back to a float for the tower point title.
    /// </summary>
    private string	CurrentStage;
    private string	CurrentCampLevel;

    /// <summary>
    /// Localized mode name chosen in Init from Protocol.CampType; it stays unset for any camp type
    /// other than heaven or hell.
    /// </summary>
    private string	modeTitle;

    /// <summary>
    /// Clock text for the result UI: three spaces, the minutes, " : ", then the seconds padded to
    /// two digits.
    /// </summary>
    public	string	strBattleTime;

	/// <summary>
	/// Total run time so far, held in a CryptoFloatWithString and read or written through its
	/// value. While UpdateTime runs it is recomputed as lastStagePlayTime + CurrentStagePlayTime.
	/// </summary>
	private	CryptoFloatWithString	cryptoBattleTime = new CryptoFloatWithString("cryptoBattleTime");
	public	float	BattleTime {
		get {	return cryptoBattleTime.value;	}
		set {	cryptoBattleTime.value = value;	}
	}
	
	/// <summary>
	/// Seconds spent in the current stage, measured from CurrentBattleStartTime; RequestNextStage
	/// reports this value truncated to an int.
	/// </summary>
	private	CryptoFloatWithString	cryptoCurrentStagePlayTime = new CryptoFloatWithString("cryptoCurrentStagePlayTime");
	public	float	CurrentStagePlayTime {
		get {	return cryptoCurrentStagePlayTime.value;	}
		set {	cryptoCurrentStagePlayTime.value = value;	}
	}
	
	/// <summary>
	/// Play time already accumulated before this stage. It is seeded from Protocol.PlayTime at the
	/// first area and is the base that UpdateTime adds to.
	/// </summary>
	private	CryptoFloatWithString	cryptolastStagePlayTime = new CryptoFloatWithString("cryptolastStagePlayTime");
	public	float	lastStagePlayTime {
		get {	return cryptolastStagePlayTime.value;	}
		set {	cryptolastStagePlayTime.value = value;	}
	}

    /// <summary>
    /// 다음 스테이지로 넘어갈 것인지 우선 넘어 가도록
    /// </summary>
    private static bool IsRetryBattle = false;


    /// <summary>
    /// Shaders are reassigned before base.Init runs; the protocol data and skill setup follow it.
    /// </summary>
    protected override void Init() {
        /// 쉐이더 치환
        LoadingController.ReassignShaders();
		
        base.Init();

        // The protocol is looked up by type and cast, and the rest of Init tolerates a null
        // result.
        Protocol = (WebProtocol_TowerAttack)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerAttack));
        
        if( null != Protocol ) {
            CurrentCampLevel = Protocol.CampLevel.ToString();
            CurrentStage = Protocol.Stage.ToString();

            // Only the heaven and hell camp types set a title.
            switch (Protocol.CampType){
                case (int)ResCreature.eCampType.Camp_Heaven: //천국
                    modeTitle = Localization.Get ("SCModeHeroTitle01");
                    break;
                case (int)ResCreature.eCampType.Camp_Hell:
                    modeTitle = Localization.Get ("SCModeHeroTitle02");
                    break;
            }

            //지금 까지 걸린 시간
            int totalMin = Protocol.PlayTime / 60;
            // Splits the server seconds into minutes and seconds. For example, PlayTime 125 gives
            // 2 and 5, which the builder below renders as "   2 : 05".
            int totalSec = Protocol.PlayTime % 60;

            // The shared Utility.Game.stringBuilder is emptied before and after use, so no
            // leftover text leaks into or out of this string.
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.Append("   ");
            Utility.Game.stringBuilder.Append(totalMin.ToString());
            if (totalSec < 10)
                Utility.Game.stringBuilder.Append(" : 0");
            else
                Utility.Game.stringBuilder.Append(" : ");
            Utility.Game.stringBuilder.Append(totalSec.ToString());
            
            strBattleTime = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }

        // Skill 50008 is attached as a disabled auto skill to each player unit, extra heroes
        // included, whose creature camp matches the map's camp type. Units of the other camp get
        // nothing, and if the resource is missing no skill is added.
        ResSkill RSkill = ResouceManager.instance.GetResSkill(50008);
        if( null != RSkill ) {
            List<Unit> ListUnit = new List<Unit>();
            ListUnit.AddRange( MyUnits );
            ListUnit.AddRange( AddMyHeros );

            for (int i = 0; i < ListUnit.Count; i++) {
                switch( LoadingController.mapInfo.CampType ) {
                    case (int)ResCreature.eCampType.Camp_Heaven:
                        if (ListUnit[i].Res_Creature.CampType == ResCreature.eCampType.Camp_Heaven) {
                            // Each unit gets its own GameObject. The component type is resolved
                            // from the skill's ClassName string, and the object is deactivated
                            // after Init so the skill starts inactive. FriendRevive later
                            // reactivates inactive auto skills.
                            GameObject skillObject = new GameObject("Skill_DebuffAbilityDown");
                            Skill autoSkill = skillObject.AddComponent(RSkill.ClassName) as Skill;
                            autoSkill.Init(RSkill, System.String.Empty, ListUnit[i], (GameController)this);

                            ListUnit[i].AutoSkills.Add(autoSkill);
                            autoSkill.gameObject.SetActive(false);
                        }
                        break;
                    case (int)ResCreature.eCampType.Camp_Hell:
                        if (ListUnit[i].Res_Creature.CampType == ResCreature.eCampType.Camp_Hell) {
                            GameObject skillObject = new GameObject("Skill_DebuffAbilityDown");
                            Skill autoSkill = skillObject.AddComponent(RSkill.ClassName) as Skill;
                            autoSkill.Init(RSkill, System.String.Empty, ListUnit[i], (GameController)this);
                            
                            ListUnit[i].AutoSkills.Add(autoSkill);
                            autoSkill.gameObject.SetActive(false);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Binds the battle message panel under the object tagged UIMsgCamera and takes the result UI
    /// from InitSCModeTowerAttack. It then writes the map name and sizes the name background to fit
    /// the label.
    /// </summary>
    protected override void InitBattleMessage() {
        Transform anchor = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;

        Transform Holder		= anchor.FindChild("BattleMsgNormalAnchor");
        UIBattleMessage	= Holder.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
        UIBattleMessage.InitUI();
        
        UIBattleResult	= UIBattleMessage.InitSCModeTowerAttack();

        //배틀 맵 이름.
        UISprite SP_BattleMapNameBG = GameObject.Find("SP_BattleMapNameBG").GetComponent<UISprite>();
        UILabel LB_BattleMapName = SP_BattleMapNameBG.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();
        
        /// 맵 이름
        ResMap rMap = SceneController.GetMapInfo();
        LB_BattleMapName.text = rMap.MapName;
        
        // The background width works out to the scaled label width plus 47. For example, a printed
        // width of 100 at scale 1 gives rightAnchorPos 112 and offsetX -118, so the width is
        // ceil(230 - 118 + 35) = 147.
        float rightAnchorPos	= (LB_BattleMapName.printedSize.x * LB_BattleMapName.gameObject.transform.localScale.x) + 12;
        float offsetX			= rightAnchorPos - 230;
        SP_BattleMapNameBG.width = Mathf.CeilToInt(230 + offsetX + 35);
    }

    /// <summary>
    /// A negative BattleTime is clamped to zero. The start message and clock reset happen only
    /// while CurrentArea is below 2: BattleTime and lastStagePlayTime take the server total, or 0
    /// without a protocol, and CurrentStagePlayTime starts at 0. The cooldown start time is
    /// refreshed on every call.
    /// </summary>
    protected override float StartBattleMessage() {
		if( BattleTime <= 0f ) {
			BattleTime = 0f;
		}

        if( CurrentArea < 2 ) {
            /// 타워 어텍
            UIBattleMessage.WinMesssage(string.Format(Localization.Get("SCModeTowerAttackStart"), modeTitle, CurrentCampLevel));

            if( null != Protocol ) {
                BattleTime          = Protocol.PlayTime;     // 지금 까지 걸린 전체 시간
                lastStagePlayTime   = Protocol.PlayTime; // 지금 까지 걸린 전체 시간
            } else {
                BattleTime          = 0f;     // 지금 까지 걸린 전체 시간
                lastStagePlayTime   = 0f; // 지금 까지 걸린 전체 시간
            }
            
            CurrentStagePlayTime = 0f;     // 스테이지 시작 시간
        } 

        RemainCoolTimeManager.UpdateStartTime(Time.time, this);
        
        return 0.2f;
    }

    /// <summary>
    /// Only area 1 records CurrentBattleStartTime and starts UpdateTime, so the clock coroutine
    /// starts once per stage rather than once per area. The base coroutine is returned in every
    /// case.
    /// </summary>
    protected override IEnumerator BattleBegin() {
        if( 1 == CurrentArea ) {
            /// 처음 시작
            CurrentBattleStartTime	= Time.time;    //여기서의 시간은 스테이지 시작 시간이다.
            StartCoroutine(UpdateTime());		            // 공격방어 시간 측정
        }

        return base.BattleBegin();
    }

    /// <summary>
    /// Moves the party to CurrentArea. After a one-second pause it enables the area's trigger and
    /// waits until every AI controller is in Wait, then orders MoveNextArea. It then polls every
    /// 0.1 s until the camera reaches the area with the AI waiting again, or until no team-0 unit
    /// is alive.
    /// </summary>
    protected override IEnumerator BattleWaiting() {
        
        ChangeArea(CurrentArea);
        
        yield return new WaitForSeconds(1.0f);
        
        bool bLoop = true;
        AreaTrigger at = null;
        // If several triggers share CurrentArea, the last one found is used.
        for (int i = 0; i < triggers.Length; i++) {
            AreaTrigger temp = triggers[i].GetComponent<AreaTrigger>();
            if (temp.AreaIndex == CurrentArea) {
                at = temp;
            }
        }
        at.bCheckStart = true;
        
        while (CheckStateAIContollers(AIController.State.Wait, false) == false) {
            yield return new WaitForSeconds(0.5f);
        }

        ChangeStateAIContollers(AIController.State.MoveNextArea);
        cameraMover.speed = 1.0f;

        yield return new WaitForSeconds(0.1f);

        /// 시작시 몬스터 수
		int iStartCount = 0;
        // iStartCount is half the living player units, with a minimum of 1: 5 alive gives 2, and 1
        // alive gives 0, which is raised to 1. Once the trigger has counted that many units, the
        // camera target is forced to this area.
        for( int i = 0; i < MyUnits.Count; ++i ) {
            if( MyUnits[i].bIsDied == false ) {
                iStartCount += 1;
            }
        }
		iStartCount = Mathf.Max( 1, iStartCount / 2 );
		
        while (bLoop) {
            if (cameraMover.IsReachedTarget(CurrentArea) && CheckStateAIContollers(AIController.State.Wait, false)) {
                //배틀페이즈 초기 상태로 복귀
                battleState = BattleState.BattleReady;
                break;
            }			
			
			// 타워가 있는 곳에 도착 했을때, 몬스터가 다 지나가지 전에 카메라 워크가 끝나는 현상 처리
            if (at.UnitCount >= iStartCount && cameraMover.NextIndex != CurrentArea) {
                cameraMover.NextIndex = CurrentArea;
            }

            // No living team-0 unit ends the loop as a failure. That failure is turned into a
            // battle state through BattleEndMsg instead of CompletedMoveArea.
            if (GetAliveUnitNum(0) == 0) {
                BattleMsg = EBattleMsgState.Failed;
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        // The trigger stops checking on both exits from the loop.
        at.bCheckStart = false;

        if (BattleMsg == EBattleMsgState.Failed) {
            battleState = BattleEndMsg();
        } else {
            CompletedMoveArea();
        }

        yield return null;
    }
    
    /// <summary>
    /// Turns BattleMsg into the next battle state and shows the matching message. IsRetryBattle is
    /// cleared first, so only a later successful server reply can re-enable stage chaining.
    /// AreaClear returns BattleEnd, WinMap returns MoveNextStage after sending the clear to the
    /// server, Failed returns BattleExit, and any other value returns BattleEnd. BattleMsg is then
    /// reset to None.
    /// </summary>
    protected override BattleState BattleEndMsg() {
        BattleState RetBattleState = BattleState.BattleEnd;

        IsRetryBattle = false;

        switch( BattleMsg ) {
            case EBattleMsgState.AreaClear: {
                    RemainCoolTimeManager.UnRegister();
                    ClientClearArea();

                    // This local modeTitle hides the field and appends the level, for example the
                    // title followed by " LV3".
                    string modeTitle = this.modeTitle + " LV" + CurrentCampLevel.ToString();

                    UIBattleMessage.WinMesssage(string.Format(Localization.Get("SCModeMissionSuccess"), modeTitle, CurrentArea.ToString()));
                    RetBattleState = BattleState.BattleEnd;//다음 맵으로 자동 이동하는 부분을 막는다.
                }
                break;

            case EBattleMsgState.WinMap: {
                    // On a win, the cooldown end time is saved and the area and map results are
                    // recorded. The stage label is built as "level-stage", so camp level 3 and
                    // stage 2 give "3-2".
                    RemainCoolTimeManager.SetEndTime(this);
                    ClientClearArea();
                    ClientClearMap();

                    Utility.Game.stringBuilder.Length = 0;
                    Utility.Game.stringBuilder.Append(CurrentCampLevel.ToString());
                    Utility.Game.stringBuilder.Append("-");
                    Utility.Game.stringBuilder.Append(CurrentStage.ToString());

                    string stageText = Utility.Game.stringBuilder.ToString();

                    UIBattleMessage.LastWinMesssage(string.Format(Localization.Get("SCModeTowerAttackEnd"), modeTitle, stageText));
                    RetBattleState = BattleState.MoveNextStage;//다음 단계 스토리모드 이동
                    
                    // 다음 스테이지로 이동하기 위해서 서버에 전송
                    RequestNextStage(); // 다음스테이지 요청

                    Utility.Game.stringBuilder.Length = 0;
                }
                break;

            case EBattleMsgState.Failed: {
                    RemainCoolTimeManager.UnRegister();
                    ClientFailedArea();

                    UIBattleMessage.FailMesssage(string.Format(Localization.Get("SCModeTowerAttackFailed"), modeTitle, CurrentCampLevel.ToString()));
                    RetBattleState = BattleState.BattleExit;

                    if( null != Protocol ) {
                        // Zeroing NextMapIndex stops RetryNextStage from moving to another map
                        // after a failure.
                        Protocol.NextMapIndex	= 0;
                    }

                    // Clearing the spawn rule drops the recorded dead heroes.
                    SCModeSpawnRule.ClearData();
                }
                break;
        }

        BattleMsg = EBattleMsgState.None;

        return RetBattleState;
    }

    /// <summary>
    /// Ends the mode through the tutorial step when a tutorial is active, otherwise through the UI
    /// end-game call. It then resets the retry flag and the dead-hero data.
    /// </summary>
    protected override void RequestStoryModeEnd() {
        if( PopupUI_Tutorial.IsTutorial() ) {
            RequestTutorialStep();
        } else {
            UIBattleMessage.EndGame();
        }

        IsRetryBattle = false;
        SCModeSpawnRule.ClearData();
    }

    /// <summary>
    /// Registered for both the success and failure replies of RequestNextStage. Error code 0 moves
    /// on to RetryNextStage. Any other code goes to RetryEnterStart, which ends the game for a
    /// nonzero code instead of loading a map.
    /// </summary>
    protected override void NetworkCallback_EndStoryMode( int iErrorCode ) {
        if( 0 == iErrorCode ) {
            RetryNextStage();
        } else {
            RetryEnterStart( iErrorCode );
        }
    }

    /// <summary>
    /// Reports the cleared stage as RGameEnd with IsClear "1" and only this stage's seconds,
    /// truncated, so 93.7 is sent as 93. Without a protocol it exits the battle directly, using the
    /// same ending as RequestStoryModeEnd.
    /// </summary>
    protected void RequestNextStage() {
        if( null != Protocol ) {
            Protocol.reqType        = WebProtocol_TowerAttack.ReqType.RGameEnd;
            Protocol.IsClear        = "1";
            Protocol.SendPlayTime   = (int)CurrentStagePlayTime;

            Protocol.Request( new OnAckDelegate( NetworkCallback_EndStoryMode ), new OnAckDelegate( NetworkCallback_EndStoryMode ) );
        } else {
            battleState = BattleState.BattleExit;
            
            if( PopupUI_Tutorial.IsTutorial() ) {
                RequestTutorialStep();
            } else {
                UIBattleMessage.EndGame();
            }

            IsRetryBattle = false;
            SCModeSpawnRule.ClearData();
        }
    }

    /// <summary>
    /// A NextMapIndex of 0 or less, including the 0 set on failure, ends the run. Otherwise the
    /// next map and stage are copied into MapIndex and Stage, where RetryEnterStart reads them, and
    /// IsRetryBattle lets MoveNextStage proceed. Nothing happens when Protocol is null.
    /// </summary>
    protected void RetryNextStage() {
        if( Protocol != null ) {
            if( Protocol.NextMapIndex <= 0 ) {
                battleState = BattleState.BattleExit;
                
                if( PopupUI_Tutorial.IsTutorial() ) {
                    RequestTutorialStep();
                } else {
                    UIBattleMessage.EndGame();
                }

                IsRetryBattle = false;
                SCModeSpawnRule.ClearData();
            } else {
                Protocol.MapIndex   = Protocol.NextMapIndex;
                Protocol.Stage      = Protocol.NextStage;

                IsRetryBattle = true;
            }
        }
    }

    /// <summary>
    /// A zero error code sets IsRetryBattle; any other code leaves it unchanged.
    /// </summary>
    public void AckTowerAttackStart( int iErrorCode ) {
        if( 0 == iErrorCode ) {
            IsRetryBattle = true;
        }
    }

    /// <summary>
    /// Loads the map scene, first fetching its asset bundle if the scene is not cached. The bundle
    /// URL and the value stored under bundleName + ".scenes" must both be present and the download
    /// must succeed; otherwise scene 0 is loaded instead. The stored value is passed as the CRC
    /// argument of LoadFromCacheOrDownload, with cache version 1.
    /// </summary>
    private IEnumerator DirectLoadLevel( ResMap MapInfo ) {
        Singleton<MusicManager>.instance.StopAllMusic(1f);
            
        AssetBundleManager.instance.ClearScenes((MapInfo == null) ?  null : MapInfo.SceneName );
        
        /// 씬이 미리 캐쉬 되어 있지 않으면
        if( !AssetBundleManager.instance.IsCachingScene(MapInfo.SceneName) ) {
            string url			= AssetBundleManager.instance.GetSceneBundleURL(MapInfo.SceneName);
            string bundleName	= AssetBundleManager.instance.GetSceneBundleName(MapInfo.SceneName);
            string version		= EncryptedPlayerPrefs.GetString(bundleName + ".scenes");

            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(version)) {
                Application.LoadLevel(0);
                yield break;
            }

            using (WWW www = WWW.LoadFromCacheOrDownload(url, 1, uint.Parse(version))) {
                yield return www;

                if (!string.IsNullOrEmpty(www.error)) {
                    Application.LoadLevel(0);
                    yield break;
                }
                
                // The downloaded bundle is registered with the manager before the scene is loaded
                // by name.
                AssetBundleManager.instance.AddBundle(bundleName, www.assetBundle, true);

                www.Dispose();
            }
        }

        Application.LoadLevel(MapInfo.SceneName);
    }

    /// <summary>
    /// Map index chosen by RetryEnterStart and read by CompletedFadeOut once the fade ends.
    /// </summary>
    private	int		iMapIdx;
    /// <summary>
    /// Fade-out callback. It sets the spawn data, the scene controller's map and tower-attack mode,
    /// and the loading info for the chosen map, then starts the scene load. An unknown map index
    /// returns without loading anything.
    /// </summary>
    private void CompletedFadeOut() {
		ResMap mapInfo = ResouceManager.instance.GetResMap(iMapIdx);
        if( null == mapInfo ) {
            return;
        }

        Singleton<SpawnManager>.instance.SetSpawnData( mapInfo.SpawnIndex );
        SceneController.SetMapInfo( mapInfo, SceneController.EBattleMode.ModeSCTowerAttack );
        LoadingController.SetLoadSceneInfo( mapInfo );

        StartCoroutine( DirectLoadLevel( mapInfo ) );
    }

    /// <summary>
    /// With a zero error code it plays the entrance sound and takes Protocol.MapIndex, or 0 without
    /// a protocol. It then fades out over 0.3 s before CompletedFadeOut loads that map. Any other
    /// code ends the mode through the tutorial step or the end-game UI.
    /// </summary>
    public void RetryEnterStart( int iErrorCode ) {
        if( 0 == iErrorCode ) {
            Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

            iMapIdx = 0;
            if( Protocol != null ) {
                iMapIdx = Protocol.MapIndex;
            }
            
			screenChanger.gameObject.SetActive( true );
			screenChanger.FadeOut( 0.3f, CompletedFadeOut );
        } else {
            if( PopupUI_Tutorial.IsTutorial() ) {
                RequestTutorialStep();
            } else {
                UIBattleMessage.EndGame();
            }
        }
    }

    /// <summary>
    /// Runs only after a successful next-stage reply has set IsRetryBattle. It looks for enemy
    /// spawn point index 35; if it is missing, the AI exit and the next map loads at once.
    /// Otherwise it waits for every AI to be in Wait, sends living team-0 units to that point for 3
    /// s, stops them, and loads the next map.
    /// </summary>
    protected override IEnumerator MoveNextStage() {
        if( false == IsRetryBattle ) {
            yield break;
        }

        SpawnPoint	sp = null;
        
        SpawnPoint[] listSpawnPoints = ListEnemySpawnPoints.ToArray();
        
        for( int i = 0; i < listSpawnPoints.Length; ++i ) {
            if( listSpawnPoints[i].Index == 35 ) {
                sp = listSpawnPoints[i];
                break;
            }
        }
        
        if( null == sp ) {
            /// 스폰포인트 이상 
            battleState = BattleState.BattleExit;
		    ChangeStateAIContollers( AIController.State.BattleExit, -1 );

            RetryEnterStart( 0 );

            yield break;
        }

        while (CheckStateAIContollers(AIController.State.Wait, false) == false) {
            yield return new WaitForSeconds(0.5f);
        }

        if( null != sp ) {
            Vector3 vTriggerPosition = sp.transform.position;
            for( int i = 0; i < GetUnitNum(); i++ ) {
                if( GetUnit(i).GetTeamIndex() == 0 && GetUnit(i).bIsDied == false ) {
                    GetUnit(i).SetDestination(vTriggerPosition);
                    GetUnit(i).AICtrl.ChangeState( AIController.State.MoveTo, true );
                }
            }
        }

        // 적이 캐슬에 도달 할 때까지 기다린다.
        yield return new WaitForSeconds(3.0f);
												
        for( int i = 0; i < GetUnitNum(); ++i ) {	
            if( GetUnit(i).GetTeamIndex() == 0 && GetUnit(i).bIsDied == false ) {
                GetUnit(i).MoveStop();
            }
        }

        RetryEnterStart( 0 );

        yield return null;
    }

    /// 타워 종료 버튼
    public void OnClickSCTowerEnd() {
    }
    
    /// <summary>
    /// Clearing an area only grants experience.
    /// </summary>
    protected override void ClientClearArea() {
        ClientGainedExp();
    }

    /// <summary>
    /// On a map win, the UIDs of dead team-0 units that carry hero info are passed to
    /// SCModeSpawnRule.PutData. IsMyUnitSpawnRule refuses UIDs that the rule reports as died.
    /// </summary>
    protected override void ClientClearMap() {
        UIBattleResult.SetTowerPointTitle( float.Parse( CurrentCampLevel ) );

        // 죽은 아군 유닛 UID를 스폰룰에 등록
        for (int i = 0; i < MyUnits.Count; ++i) {
            if( MyUnits[i].bIsDied && MyUnits[i].GetTeamIndex() == 0 ) {
                if (null != MyUnits[i].heroInfo) {
                    SCModeSpawnRule.PutData(MyUnits[i].heroInfo.UID);
                }
            }
        }
    }

    /// <summary>
    /// Marks the stage as not cleared on the protocol object; nothing is sent from here.
    /// </summary>
    protected override void ClientFailedArea() {
        UIBattleResult.SetTowerPointTitle( float.Parse( CurrentCampLevel ) );
        
        if( null != Protocol ) {
            Protocol.IsClear    = "0";
        }
    }

    /// <summary>
    /// Creates enemies for areas 0 through MaxArea inclusive from SpawnManager data, skipping
    /// entries with no spawn point. A positive UnitIndex is used directly; otherwise a random
    /// member of the unit group is picked. An empty group leaves the index at 0 or below, and that
    /// entry is skipped.
    /// </summary>
    protected override void InitEnemies() {
        /// AreaIndex 만큼 나눈다
        for (int iAd = 0; iAd <= MaxArea; ++iAd) {
            List<SpawnData> listData = Singleton<SpawnManager>.instance.GetAreaSpawnData(iAd);

            for (int di = 0; di < listData.Count; di++) {
                GameObject obj = Instantiate(UnitPrefab) as GameObject;
                obj.name = "Enemy" + iAd + di;

                SpawnPoint sp = FindSpawnPoint(listData[di].SpawnPointIndex);
                if (null == sp)
                    continue;

                ResCreature ResUnit = null;

                int iUnitIndex = listData[di].UnitIndex;
                if ( 0 < iUnitIndex ) {
                    ResUnit = ResouceManager.instance.GetRes(listData[di].UnitIndex);
                } else {
                    /// 유닛 그룹에서 재설정
                    int iUnitGroupIndex = listData[di].UnitGroupIndex;
                    List<int>	listGroup = Singleton<SpawnManager>.instance.GetSpawnGroupList( iUnitGroupIndex );

                    if( listGroup.Count > 0 ) {
                        int iGroupRand = Random.Range(0, listGroup.Count);
                        iUnitIndex = listGroup[iGroupRand];
                        ResUnit = ResouceManager.instance.GetRes(iUnitIndex);
                    }
                }

                /// 유닛이 제대로 설정 되어 있지 않으면 무시
                if( 0 >= iUnitIndex ) {
                    continue;
                }

                Unit unit;

                // Tower bosses get Unit_Tower, heal, summon and mixed-support classes get
                // Unit_Healer, and everything else gets plain Unit.
                if(ResUnit.CharType == ResCreature.eCharacterType.TDBoss_Tower){
                    unit = obj.AddComponent<Unit_Tower>();
				}
				else if( ResUnit.Class == ResCreature.eClassType.Support_Heal || ResUnit.Class == ResCreature.eClassType.Summon ||  ResUnit.Class == ResCreature.eClassType.Support_Mix )
					unit = obj.AddComponent<Unit_Healer>();
				else
					unit = obj.AddComponent<Unit>();

				
                unit.Init(UnitIndex++, iUnitIndex, listData[di].UnitLevel, ResUnit.Grade, ResUnit.Enchant, 0f, 0f, 0f, 1, listData[di].AreaIndex, listData[di].SpawnPointIndex, sp.gameObject.transform.position, sp.gameObject.transform.rotation, this, listData[di].Wave, listData[di].SpawnTime, null);
                ListUnits.Add(unit);
                Enemies.Add(unit);

                // Units for a later area, a later wave or a delayed spawn time are created with
                // Spawn(false). Only current-area units with no wave and no delay appear now.
                if (listData[di].AreaIndex > CurrentArea || listData[di].Wave > 0f || listData[di].SpawnTime > 0f)
                    unit.Spawn(false);
                else
                    unit.Spawn();
            }
        }

    }

    protected override void InitMyFriends() {
    }

    /// <summary>
    /// Builds one hidden unit per entry in BattleAddMyHeros, and SpawnAddMyHero shows them later.
    /// Effect 1132 is precached once per hero because SpawnAddMyHero plays it on each spawn.
    /// Entries with missing hero info are skipped, but the slot still follows the list position, so
    /// the first entry is slot 4 and the second is slot 5.
    /// </summary>
    protected override void InitAddMyHeros() {
		Singleton<EffectPool>.instance.ForcePrecache(1132, Singleton<AccountInfo>.instance.BattleAddMyHeros.Count);
        for (int iHi = 0; iHi < Singleton<AccountInfo>.instance.BattleAddMyHeros.Count; ++iHi) {
            HeroInfo Hi = Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.BattleAddMyHeros[iHi]);
            if (Hi == null) {
				continue;
			}
			
            GameObject obj = Instantiate(UnitPrefab) as GameObject;
            obj.name = "MyFriend_" + iHi;


			Unit unit;

            ResCreature resUnit = ResouceManager.instance.GetRes(Hi.ResID);
            if (resUnit.Class == ResCreature.eClassType.Support_Heal || resUnit.Class == ResCreature.eClassType.Summon ||  resUnit.Class == ResCreature.eClassType.Support_Mix)
				unit = obj.AddComponent<Unit_Healer>();
			else
				unit = obj.AddComponent<Unit>();
				
                               
            unit.Init(UnitIndex++, Hi.ResID, Hi.Level, Hi.Grade, Hi.Enchant, Hi.MedicineUseAtk, Hi.MedicineUseDef, Hi.MedicineUseHp, 0, 0, 0, Vector3.zero, Quaternion.identity, this, 0, 0f, Hi);
            ListUnits.Add(unit);
            AddMyHeros.Add(unit);
            unit.SetHeroInfo(Hi);
            unit.IsFriend = 0;
            unit.IsAddMyHeros = true;
            unit.PlayerStartSlot = 4 + iHi;

			unit.Spawn( false );
        }
    }

    /// <summary>
    /// Shows the extra hero at iIndex beside an owner; an out-of-range index returns null. A
    /// missing or dead owner is replaced by the first living unit in MyUnits, and null is returned
    /// if there is none. The hero is moved to the nearest point found within 50 units of the
    /// owner's feet, raised by 1. A dead hero is revived through FriendRevive and added to the
    /// current area.
    /// </summary>
    public override Unit SpawnAddMyHero(int iIndex, Unit InOwner, float fDuration) {
        if (AddMyHeros.Count == 0) {
            return null;
        }

        if (AddMyHeros.Count <= iIndex) {
            return null;
        }

		if (InOwner == null || InOwner.bIsDied) {
			InOwner = null;
			for (int i = 0; i < MyUnits.Count; ++i) {
				if( MyUnits[i].bIsDied == false ) {
					InOwner = MyUnits[i];
					break;
				}
			}
		}

		if( InOwner == null ) {
			return null;
		}

        AddMyHeros[iIndex].Spawn();
        AddMyHeros[iIndex].SetOwner(InOwner);
        AddMyHeros[iIndex].SetAutoPlay(true);
        AddMyHeros[iIndex].friendDurationTime = fDuration;

        Vector3 baseRayPos = InOwner.GetFeetPosition();
        float range = 50f;

        Vector3 position = Vector3.zero;
        if (AddMyHeros[iIndex].GetNearestPositionTarget(baseRayPos, ref position, range)) {
            position.y += 1f;
            AddMyHeros[iIndex].SetPosition(position);
        }

        if (AddMyHeros[iIndex].bIsDied) {
            FriendRevive(AddMyHeros[iIndex]);
        }
        
        
        AddUnitCurrentArea(AddMyHeros[iIndex]);

		Effect eff = Singleton<EffectPool>.instance.GetEffect( 1132, AddMyHeros[iIndex].gameObject );
		eff.PlayEffect( position );

        return AddMyHeros[iIndex];
    }

	/// 자기 유닛 스폰 상태 계산
    public override bool IsMyUnitSpawnRule(string UID) {
        if( SCModeSpawnRule.IsDiedHero(UID) ) {
            return false;
        }

        return true;
    }

    private IEnumerator UpdateBattleTime() {
        while (true) {
            if (BattleMsg == EBattleMsgState.WinMap || BattleMsg == EBattleMsgState.Failed) {
                yield break;
            } 

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Runs until BattleMsg is WinMap or Failed, updating every 0.2 s. Each pass formats BattleTime
    /// into strBattleTime and pushes it to the result UI, then recomputes the times, so the text
    /// shows the previous pass's value. With lastStagePlayTime 120 at 65 s into the stage,
    /// BattleTime becomes 185 and the next pass shows "   3 : 05".
    /// </summary>
    private IEnumerator UpdateTime() {
        int min = 0;
        int sec = 0;

        strBattleTime = System.String.Empty;
        while (true) {
            if (BattleMsg == EBattleMsgState.WinMap || BattleMsg == EBattleMsgState.Failed)
                yield break;

            //배틀 맵 진입해서 처음 부터 경과한 시간을 표시하도록 한다.
            //CurretnStagePlayTime은 현재 스테이지에서 흐른 시간을 의미한다.

            min = (int)BattleTime / 60;
            sec = (int)BattleTime % 60;

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.Append("   ");
            Utility.Game.stringBuilder.Append(min.ToString());
            
            if (sec < 10)
                Utility.Game.stringBuilder.Append(" : 0");
            else
                Utility.Game.stringBuilder.Append(" : ");
            Utility.Game.stringBuilder.Append(sec.ToString());
            
            strBattleTime = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;

            UIBattleResult.SetTowerTimeTitle( strBattleTime );

            //현재 진행 시간
            CurrentStagePlayTime    = Mathf.Max(0f, Time.time - CurrentBattleStartTime);
            BattleTime              = lastStagePlayTime + CurrentStagePlayTime;//마지막 시간 + 현재까지 걸린 시간

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// After the base unit setup, sets the cooldown start time and then immediately the end time.
    /// </summary>
    protected override void InitUnits() {
        base.InitUnits();

        RemainCoolTimeManager.UpdateStartTime(Time.time, this);

        RemainCoolTimeManager.SetEndTime(this);
    }

    /// <summary>
    /// Restores a dead extra hero for reuse. It sets full HP, re-enables movement and the character
    /// controller, clears the status flags, plays the idle animation and sets the AI to FindTarget.
    /// Every inactive active skill and auto skill is reactivated, which can include the disabled
    /// skill attached in Init, and each buff gets Revive.
    /// </summary>
    void FriendRevive(Unit ut) {
        ut.IsAddMyHeros        = true;
        ut.IsFriend             = 0;
        ut.bIsDied              = false;

        ut.fHP                  = ut.GetMaxHP();
        ut.canMove              = true;
        ut.bIsFreeze            = false;
        ut.bBinding             = false;
        ut.bIsDetected          = false;
        ut.bIsHidden            = false;
        ut.bIsInvincible        = false;
        ut.bIsBlind             = false;
        ut.bIsReflected         = false;

        ut.CurrentSkill         = null;

        ut.Model.animation.CrossFade("Idle");
        ut.CurrentAnimState     = ut.Model.animation["Idle"];

        ut.CharacterCtrl.enabled = true;

        ut.MoveStop();
        ut.DiedTime = 0f;

        ut.AICtrl.ChangeState( AIController.State.FindTarget );

        /// 프리스트 부활
        for (int i = 0; i < ut.ActiveSkills.Count; i++) {
            if (ut.ActiveSkills[i].gameObject.activeSelf == false)
                ut.ActiveSkills[i].gameObject.SetActive(true);
        }

        /// 프리스트 부활
        for (int i = 0; i < ut.AutoSkills.Count; i++) {
            if (ut.AutoSkills[i].gameObject.activeSelf == false)
                ut.AutoSkills[i].gameObject.SetActive(true);
        }

        /// 상태 이상 부활.
        for (int i = 0; i < ut.Buffer.Count; i++) {
            ut.Buffer[i].Revive(ut);
        }
    }
}
