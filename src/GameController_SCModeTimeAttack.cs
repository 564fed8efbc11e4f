/*
 * Runs the time-attack battle mode, in which a party clears stage after stage against a shared
 * countdown. Init and StartBattleMessage load the remaining limit time from the
 * WebProtocol_TimeAttack data. BattleBegin starts UpdateTime, which drains that time every 0.2
 * seconds. UpdateAilveUnits turns a timeout, a cleared field or a wiped party into BattleMsg, and
 * BattleEndMsg turns that into the next BattleState, asking the server for rewards after a map
 * win. The reply path (NetworkCallback_EndStoryMode, FinishedMsg) sets the static IsRetryBattle
 * flag from Protocol.MapIndex. MoveNextStage waits on that flag, walks the heroes off, and
 * RetryEnterStart fades out and loads the next map's scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController_SCModeTimeAttack : GameController
{
	#region Member Var
	/// <summary>
	/// Fetched from WebClientController in Init. A MapIndex of 0 or less is read everywhere below
	/// as "no further stage to enter".
	/// </summary>
	private WebProtocol_TimeAttack	Protocol;
	public int		CampLevel;
	public float	lastTickTime;
	public string	strBattleTime;

	private int		iMapIdx;

	/// <summary>
	/// Static, so these values are shared by every instance and keep their values across the
	/// Application.LoadLevel calls that start each new stage. IsRetryBattle is the gate
	/// MoveNextStage polls before leaving the stage.
	/// </summary>
	private static bool		IsRetryBattle = false;
	private static bool		EndMovePoint = false;
	private static int		preRewardItemCount = 0;
	/// <summary>
	/// Whole seconds since CurrentBattleStartTime, written by UpdateTime and sent to the server in
	/// RequestNextStage. It is reset only when a battle starts in area 0 or 1.
	/// </summary>
	private static int		playTime = 0;
	private static int[]	CallFriends_Duration = new int[3];

	/// <summary>
	/// The three limit and battle timers are held in CryptoFloatWithString wrappers and are read
	/// and written only through the properties below.
	/// </summary>
	private CryptoFloatWithString cryptoStartLimitTime = new CryptoFloatWithString("cryptoStartLimitTime");
	public float StartLimitTime { get { return cryptoStartLimitTime.value; } set { cryptoStartLimitTime.value = value; } }

	private CryptoFloatWithString cryptoRemainLimitTime = new CryptoFloatWithString("cryptoRemainLimitTime");
	public float RemainLimitTime { get { return cryptoRemainLimitTime.value; } set { cryptoRemainLimitTime.value = value; } }

	private CryptoFloatWithString cryptoBattleTime = new CryptoFloatWithString("cryptoBattleTime");
	public float BattleTime { get { return cryptoBattleTime.value; } set { cryptoBattleTime.value = value; } }
	#endregion
	
	protected override void Init()
	{
		LoadingController.ReassignShaders();

		//현재 진행중인 천계, 지옥문에 대한 데이터 셋팅. 
		Protocol = (WebProtocol_TimeAttack)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TimeAttack));
		
		base.Init();
		// Reset after base.Init. lastTickTime must be set again in BattleBegin, or UpdateTime's
		// first tick would subtract the whole of Time.time.
		CampLevel = 0;
		lastTickTime = 0f;
		
		// 속도 둔화 디버프 스킬 자동발동 타입
		ResSkill resSkill = ResouceManager.instance.GetResSkill(50008);
		if (resSkill != null)
		{
			// Both the party and the summonable heroes are scanned, so a summoned hero of the
			// matching camp also carries the skill.
			List<Unit> listUnits = new List<Unit>();
			listUnits.AddRange(MyUnits);
			listUnits.AddRange(AddMyHeros);

			for (int i = 0; i < listUnits.Count; i++)
			{
				// Map camp type 1 targets Camp_Heaven creatures and 2 targets Camp_Hell. Any other
				// value attaches nothing.
				switch (LoadingController.mapInfo.CampType)
				{
				case 1:
					if (listUnits[i].Res_Creature.CampType == ResCreature.eCampType.Camp_Heaven)
					{
						GameObject AM = new GameObject("Skill_DebuffAbilityDown");
						Skill skil = AM.AddComponent(resSkill.ClassName) as Skill;
						skil.Init(resSkill, string.Empty, listUnits[i], this);
						listUnits[i].AutoSkills.Add(skil);
						// The skill object starts inactive. FriendRevive later activates every
						// inactive auto skill of a revived hero, this one included.
						skil.gameObject.SetActive(false);
					}
					break;
				case 2:
					if (listUnits[i].Res_Creature.CampType == ResCreature.eCampType.Camp_Hell)
					{
						GameObject AM = new GameObject("Skill_DebuffAbilityDown");
						Skill skil = AM.AddComponent(resSkill.ClassName) as Skill;
						skil.Init(resSkill, string.Empty, listUnits[i], this);
						listUnits[i].AutoSkills.Add(skil);
						skil.gameObject.SetActive(false);
					}
					break;
				}
			}
		}

		if (Protocol != null)
		{
			// 전투 남은 시간 저장
			float fTempRemainLimitTime = 0f;
			// A failed parse leaves 0, and negatives are clamped to 0. Either way UpdateAilveUnits
			// then reports a failure on its first check.
			float.TryParse(Protocol.GameLimitTime, out fTempRemainLimitTime);
			RemainLimitTime = Mathf.Max(0, fTempRemainLimitTime);
			StartLimitTime = Protocol.GameStartLimitTime;
			
			if (UIBattleResult != null)
			{
				// Seconds are truncated before splitting. For example, 125.7 becomes 125, giving
				// nMin 2 and nSec 5, shown as "2 : 05". A time of 130 gives "2 : 10".
				int nMin = (int)(Mathf.Max(0, (float)(int)RemainLimitTime) / 60);
				int nSec = (int)(Mathf.Max(0, (float)(int)RemainLimitTime)) % 60;
				// The StringBuilder is shared, so it is emptied both before and after building the
				// text.
				Utility.Game.stringBuilder.Length = 0;
				
				if (nSec < 10)
				{
					Utility.Game.stringBuilder.Append(nMin.ToString());
					Utility.Game.stringBuilder.Append(" : 0");
					Utility.Game.stringBuilder.Append(nSec.ToString());
					strBattleTime = Utility.Game.stringBuilder.ToString();
				}
				else
				{
					Utility.Game.stringBuilder.Append(nMin.ToString());
					Utility.Game.stringBuilder.Append(" : ");
					Utility.Game.stringBuilder.Append(nSec.ToString());
					strBattleTime = Utility.Game.stringBuilder.ToString();
				}
				
				Utility.Game.stringBuilder.Length = 0;
				UIBattleResult.SetTowerTimeTitle(strBattleTime);
			}
		}
	}

	protected override void InitBattleMessage()
	{
		Transform msgCamera = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;
		Transform anchorMsgNormal = msgCamera.transform.FindChild("BattleMsgNormalAnchor");

		UIBattleMessage = anchorMsgNormal.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
		UIBattleMessage.InitUI();
		UIBattleResult = UIBattleMessage.InitSCModeTimeAttack();

		/// 맵 이름 수정
		UISprite		spriteNameBG	= GameObject.Find("SP_BattleMapNameBG").GetComponent<UISprite>();
		UILabel			labelMapName	= spriteNameBG.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();

		ResMap MapInfo = SceneController.GetMapInfo();
		labelMapName.text = MapInfo.MapName;

		// The result reduces to textWidth + 35, that is, the printed label width times its scale
		// plus 47. A 200-wide label gives a 235-wide background.
		float textWidth = (labelMapName.printedSize.x * labelMapName.gameObject.transform.localScale.x) + 12.0f;
		int nTargetWidth = 230;
		float nCanIncreaseWidth = textWidth - (float)nTargetWidth;
		spriteNameBG.width = Mathf.CeilToInt(nTargetWidth + nCanIncreaseWidth + 35f);
	}

	/// <summary>
	/// Returns true only for code 0. The listed codes show a confirm box that returns to the lobby,
	/// and any other nonzero code returns false with no popup.
	/// </summary>
	private bool CheckEndError(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			return true;
		}

		if (iErrorCode == 1139 || iErrorCode == 1140 || iErrorCode == 1141)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				Localization.Get("NotTimeWeeklyDungeon"),
				MessageBoxCallback_ReturnLobby );
		}
		else if (iErrorCode == 764 || iErrorCode == 765)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				Localization.Get("ErrorHackHeroBattle"),
				MessageBoxCallback_ReturnLobby );
		}
		
		return false;
	}

	private void MessageBoxCallback_ReturnLobby(bool bResult)
	{
		ReturnLobby();
	}

	protected override float StartBattleMessage()
	{
		// Cleared at every start so that MoveNextStage blocks until the next stage result sets it
		// again.
		IsRetryBattle = false;

		if (Protocol != null)
		{
			// 전투 남은 시간 저장
			float fTempRemainLimitTime = 0f;
			float.TryParse(Protocol.GameLimitTime, out fTempRemainLimitTime);
			RemainLimitTime = Mathf.Max(0f, fTempRemainLimitTime);
			StartLimitTime = Protocol.GameStartLimitTime;
		}

		// 진행하는 UI_SCModeTimeAttackProgress 층 설정
		bool bResult = int.TryParse(GetCurrentStage(), out CampLevel);

		// Only the first area of a stage resets playTime and shows the start message, so later
		// areas keep counting the same play time.
		if (CurrentArea < 2)
		{
			// 플레이 시간을 구하는 임의의 시간 변수를 셋팅해 준다
			playTime = 0;
			// 진행중인 층 Text 만들어 주기.
			UIBattleMessage.WinMesssage(string.Format(Localization.Get("SCModeTimeAttackStart"), GetCurrentStage()));
			UIBattleMessage.SetStartMsg(1);

			int ResMapIndex = 0;
			ResMap tempMapInfo = ResouceManager.instance.GetResMap(Protocol.MapIndex);
			if( tempMapInfo != null && tempMapInfo.Area3ItemGroup > 0 )
			{
				// Only the first entry of the lottery list is used to fill the reward preview,
				// tagged with the current StageCount. An empty list leaves RewardItem unchanged.
				List<int> listItemIndex = ResouceManager.instance.GetLotteryListOfBox(tempMapInfo.Area3ItemGroup);

				if( listItemIndex.Count > 0 )
				{
					ItemRes		tempItem	= null;

					tempItem	= ResouceManager.instance.GetResItem( listItemIndex[0] );
					if( tempItem != null )
					{
						Protocol.RewardItem.itemType		= tempItem.ItemType;
						Protocol.RewardItem.itemGrade	= (int)tempItem.ItemGrade;
						Protocol.RewardItem.itemIndex	= tempItem.ItemID;
						Protocol.RewardItem.gainedCount	= tempItem.Amount;
						Protocol.RewardItem.currentStage = Protocol.StageCount;
					}
				}
			}
		}

		RemainCoolTimeManager.UpdateStartTime(Time.time, this);
		return 0.2f;
	}

	/// <summary>
	/// The order of checks decides ties. A timeout counts as failure even if the enemies died in
	/// the same tick, and a simultaneous wipe of both sides counts as a clear because team 1 is
	/// checked before team 0. Returns true once a result is set.
	/// </summary>
	protected override bool UpdateAilveUnits()
	{
		// 전투 타이머 제한. 
		if (RemainLimitTime <= 0.0f)
		{
			BattleMsg = EBattleMsgState.Failed;
			return true;
		}

		if (GetAliveUnitNum(1) == 0)	// 적을 물리쳤다면
		{
			// WinMap needs both the last area and the last wave. Any earlier wave cleared is an
			// AreaClear.
			if (CurrentArea == MaxArea && CurrentWave == MaxWave)
			{	// 맵을 깬 마지막 관문이면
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
			BattleMsg = EBattleMsgState.Failed;
			return true;
		}
		
		return false;
	}

	protected override IEnumerator BattleWaiting()
	{
		ChangeArea(CurrentArea);

		yield return new WaitForSeconds(1.0f);

		bool bLoop = true;
		AreaTrigger at = null;
		// If several triggers share the area index, the last one found is used.
		for (int i = 0; i < triggers.Length; ++i)
		{
			AreaTrigger temp = triggers[i].GetComponent<AreaTrigger>();
			if (temp.AreaIndex == CurrentArea)
			{
				at = temp;
			}
		}
		at.bCheckStart = true;

		while (!CheckStateAIContollers(AIController.State.Wait) )
		{
			yield return new WaitForSeconds(0.5f);
		}

		ChangeStateAIContollers(AIController.State.MoveNextArea, 0);
		cameraMover.speed = 1f;

		yield return new WaitForSeconds(0.1f);

		int iStartCount = 0;
		for (int i = 0; i < MyUnits.Count; ++i)
		{
			if (false == MyUnits[i].bIsDied)
			{
				++iStartCount;
			}
		}
		// Half of the living party, at least 1. With 5 alive, 2 must enter the trigger; with 1
		// alive, max(1, 0) gives 1.
		iStartCount = Mathf.Max(1, iStartCount/2);

		while (bLoop)
		{
			if (cameraMover.IsReachedTarget(CurrentArea) && CheckStateAIContollers(AIController.State.Wait))
			{
				battleState = BattleState.BattleReady;
				break;
			}

			// The camera is sent on toward this area only after enough units stand inside the
			// trigger.
			if (at.UnitCount >= iStartCount && cameraMover.NextIndex != CurrentArea)
			{
				cameraMover.NextIndex = CurrentArea;
			}

			// A party wiped while moving ends the wait as a failure, which is routed through
			// BattleEndMsg below instead of CompletedMoveArea.
			if (GetAliveUnitNum(0) == 0 )
			{
				BattleMsg = EBattleMsgState.Failed;
				break;
			}

			yield return new WaitForSeconds(0.1f);
		}

		at.bCheckStart = false;

		if (BattleMsg == EBattleMsgState.Failed)
		{
			battleState = BattleEndMsg();
		}
		else
		{
			CompletedMoveArea();
		}

		yield return null;
	}

	protected override IEnumerator BattleBegin()
	{
		// The start time and the countdown coroutine are set up only in area 1. Later areas reuse
		// the same running UpdateTime.
		if (CurrentArea == 1)
		{
			CurrentBattleStartTime = Time.time;
			lastTickTime = Time.time;

			// 남은 제한 시간 표시
			StopCoroutine(UpdateTime());
			StartCoroutine(UpdateTime());
		}
		
		return base.BattleBegin();
	}

	/// <summary>
	/// Converts BattleMsg into the next state. An area clear ends the area, a map win advances or
	/// ends the run by StageCount, and a failure exits and forgets the run's dead heroes.
	/// </summary>
	protected override BattleState BattleEndMsg()
	{
		IsRetryBattle = false;

		BattleState NextState = BattleState.BattleEnd;
		string BattleResultText = string.Empty;

		switch (BattleMsg)
		{
		case EBattleMsgState.AreaClear:
			// 제한 시간 일시 정지
			RemainCoolTimeManager.UnRegister();
				
			ClientClearArea();
			NextState = BattleState.BattleEnd;
			break;
		case EBattleMsgState.WinMap:
			// 최종 맵 클리어 판정
			RemainCoolTimeManager.SetEndTime(this);
			ClientClearArea();

			ClientClearMap();

			// At the maximum layer, MapIndex is zeroed so that the reply path and RetryEnterStart
			// treat the run as finished.
			if (Protocol.StageCount >= ResouceManager.instance.GetTimeAttackMaxLayer())
			{
				Protocol.MapIndex = 0;
				NextState = BattleState.BattleEnd;
			}
			else
			{
				NextState = BattleState.MoveNextStage;
			}

			// Sent after NextState is chosen. The reply arrives in NetworkCallback_EndStoryMode,
			// which shows the stage-end message.
			RequestNextStage();
			break;
		case EBattleMsgState.Failed:
		{
			RemainCoolTimeManager.UnRegister();
			ClientFailedArea();
			UIBattleMessage.FailMesssage(string.Format(Localization.Get("SCModeTimeAttackFailed"), GetCurrentStage()));
			
			NextState = BattleState.BattleExit;
			
			SCModeSpawnRule.ClearData();

			// Zeroing MapIndex makes every later retry check decide against entering another
			// stage.
			if( Protocol != null )
			{
				Protocol.MapIndex = 0;
			}
		}
			break;
		}

		// Reset so the same result is not handled twice.
		BattleMsg = EBattleMsgState.None;
		return NextState;
	}

	private void BattleMsgStateGameEnd()
	{
		// Shows the stage one below the current StageCount. For example, a StageCount of 4
		// displays "3". Bonus time is looked up for that same previous stage and shown only when
		// positive.
		int preStage = int.Parse( GetCurrentStage() ) - 1;

		// 종료 메시지
		UIBattleMessage.LastWinMesssage(string.Format(Localization.Get("SCModeTimeAttackSuccess"), preStage.ToString()));

		int tempRemainTime = (int)(ResouceManager.instance.GetTimeAttackBonusTime(GetCurrentCampType(), (int.Parse(GetCurrentStage()) - 1)));
		if (tempRemainTime > 0)
		{
			UIBattleMessage.SetEndMsg(tempRemainTime);
		}

		// Only the first item gained on the stage is displayed, then the list is emptied.
		if( null != Protocol && Protocol.listGainedRewardItemOnStage.Count > 0 ) 
		{
			UIBattleMessage.SetRewardItem( Protocol.listGainedRewardItemOnStage[0] );
			Protocol.listGainedRewardItemOnStage.Clear();
		}

		StopCoroutine(FinishedMsg());
		StartCoroutine(FinishedMsg());
	}

	/// <summary>
	/// Waits until the message UI reports it is finished, or 5 seconds pass, polling every 0.2
	/// seconds. The flag set while waiting is then overwritten by the MapIndex check below.
	/// </summary>
	private IEnumerator FinishedMsg() {

		float msgStartTime = Time.time;
		float fDeltaTime = 0;
		bool bloop = true;
		while( bloop ) {
			if(UIBattleMessage.bMsgFinish) {
				IsRetryBattle = true;
				bloop = false;
				break;
			}

			fDeltaTime = Time.time - msgStartTime;
			if(fDeltaTime > 5.0f) {
				IsRetryBattle = true;
				bloop = false;
				break;
			}

			yield return new WaitForSeconds(0.2f);
		}

		//protocol check.
		if( 0 < Protocol.MapIndex ) {
			// 다시 시작 하도록
			IsRetryBattle = true;
			//한번더 들어가지 못하는 상태면 IsRetryBattle = false 해준다.
		} else {
			IsRetryBattle = false;
		}

		if (IsRetryBattle)
		{
		}
		else
		{
			ViewRewardUI();

			//Protocol 요청.
			if( PopupUI_Tutorial.IsTutorial() ) {
				RequestTutorialStep();
			}
			else {
				UIBattleMessage.EndGame();
			}
			SCModeSpawnRule.ClearData();
		}
	}

	/// <summary>
	/// Makes the same retry decision as FinishedMsg, but at once, without waiting for the message.
	/// When Protocol is null, IsRetryBattle keeps whatever value it had.
	/// </summary>
	protected override void RequestStoryModeEnd()
	{
		StopCoroutine(FinishedMsg());
		if (Protocol != null)
		{
			//protocol check.
			if( 0 < Protocol.MapIndex ) {
				// 다시 시작 하도록
				IsRetryBattle = true;
				//한번더 들어가지 못하는 상태면 IsRetryBattle = false 해준다.
			} else {
				IsRetryBattle = false;
			}
		}

		if (false == IsRetryBattle)
		{
			ViewRewardUI();

			//Protocol 요청.
			if( PopupUI_Tutorial.IsTutorial() ) {
				RequestTutorialStep();
			}
			else {
				UIBattleMessage.EndGame();
			}
			SCModeSpawnRule.ClearData();
		}
	}

	/// <summary>
	/// The same callback handles both success and error. Without a Protocol, the battle is ended
	/// locally and the callback is run with code 0.
	/// </summary>
	protected void RequestNextStage() {
		if (null != Protocol)
		{
			Protocol.reqType = WebProtocol_TimeAttack.ReqType.GameRewardInfo;
			Protocol.PlayTime = playTime.ToString();
			Protocol.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);			
		} else {
			IsRetryBattle = false;
			battleState = BattleState.BattleEnd;
			NetworkCallback_EndStoryMode(0);
		}
	}

	/// <summary>
	/// On success, a positive MapIndex returns early and leaves battleState as BattleEndMsg set it,
	/// so MoveNextStage can continue. On error, the popup is shown if the code is known, and
	/// MapIndex is zeroed so no further stage is entered.
	/// </summary>
	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			// BattleMsgState가 진입까지 하지만. onack 콜백에서 다시 한번 해준다.
			// 코루틴이 동작 중이라 state가 이상해진다.

			BattleMsgStateGameEnd();

			// 다시 시작 하도록
			if (0 < Protocol.MapIndex)
			{
				return;
			}
			else
			{
				battleState = BattleState.BattleEnd;
				IsRetryBattle = false;
			}
		}
		else
		{
			CheckEndError(iErrorCode);
			Protocol.MapIndex = 0;
			battleState = BattleState.BattleEnd;
			IsRetryBattle = false;
		}
	}

	protected override IEnumerator MoveNextStage()
	{
		// Blocks until FinishedMsg or the network callback allows a retry.
		while (false == IsRetryBattle)
		{
			yield return new WaitForSeconds(0.2f);
		}

		bool bLoop = true;

		SpawnPoint sp = null;
		for (int i = 0; i < ListEnemySpawnPoints.Count; ++i)
		{
			// Spawn point 35 is used as the exit the party walks to. Without it, the battle exits
			// and RetryEnterStart runs at once.
			if (ListEnemySpawnPoints[i].Index == 35)
			{
				sp = ListEnemySpawnPoints[i];
				break;
			}
		}

		if (null == sp)
		{
			battleState = BattleState.BattleExit;
			ChangeStateAIContollers(AIController.State.BattleExit, -1);
			bLoop = false;
			
			RetryEnterStart(0);

			yield return null;
		}

		while (!CheckStateAIContollers(AIController.State.Wait))
		{
			yield return new WaitForSeconds(0.5f);
		}


		if (sp != null)
		{
			Vector3 vTriggerPosition = sp.transform.position;
			
			for (int i = 0; i < GetUnitNum(); ++i)
			{
				if (GetUnit(i).GetTeamIndex() == 0 && GetUnit(i).bIsDied == false)
				{
					GetUnit(i).SetDestination(vTriggerPosition);
					GetUnit(i).AICtrl.ChangeState(AIController.State.MoveTo, true);
				}
			}
		}

		// Living team-0 units walk toward the point for 3 seconds and are then stopped before the
		// next map is entered.
		yield return new WaitForSeconds(3);

		for (int i = 0; i < GetUnitNum(); ++i)
		{
			if (GetUnit(i).GetTeamIndex() == 0 && GetUnit(i).bIsDied == false)
			{
				GetUnit(i).MoveStop();
			}
		}
		RetryEnterStart(0);

		yield return null;
	}

	/// <summary>
	/// Stops music over 1 second and clears cached scenes other than this map's. If the scene is
	/// not cached, it downloads the bundle using the version saved in EncryptedPlayerPrefs. A
	/// missing URL or version, or a download error, loads scene 0 instead of the map.
	/// </summary>
	private IEnumerator DirectLoadLevel(ResMap MapInfo) {
		Singleton<MusicManager>.instance.StopAllMusic(1.0f);
		
		AssetBundleManager.instance.ClearScenes(MapInfo == null ? null : MapInfo.SceneName);

		if(false == AssetBundleManager.instance.IsCachingScene(MapInfo.SceneName)) {
			string url = AssetBundleManager.instance.GetSceneBundleURL(MapInfo.SceneName);
			string BundleName = AssetBundleManager.instance.GetSceneBundleName(MapInfo.SceneName);
			string version = EncryptedPlayerPrefs.GetString(BundleName+".scenes");
			
			if(string.IsNullOrEmpty(url) || string.IsNullOrEmpty(version)) {
				Application.LoadLevel( 0 );
				yield break;
			}
			
			using (WWW www = WWW.LoadFromCacheOrDownload(url, 1, uint.Parse(version))){ 
				yield return www;
				if (!string.IsNullOrEmpty(www.error)) {
					Application.LoadLevel( 0 );
					yield break;
				}

				AssetBundleManager.instance.AddBundle(BundleName, www.assetBundle, true);
				
				www.Dispose();
			}
		}
		
		Application.LoadLevel(MapInfo.SceneName);
	}

	/// <summary>
	/// Runs as the fade-out callback. It sets the map's spawn data, mode and loading info before
	/// the scene load begins, and does nothing if iMapIdx names no map.
	/// </summary>
	private void CompletedFadeOut()
	{
		ResMap res = ResouceManager.instance.GetResMap(iMapIdx);
		if (res == null)
			return;
		
		// 던전 및 스토리 모드에서 SpawnRule을 선언하여 넘겨준다
		Singleton<SpawnManager>.instance.SetSpawnData(res.SpawnIndex);
		SceneController.SetMapInfo(res, SceneController.EBattleMode.ModeSCTimeAttack);

		LoadingController.SetLoadSceneInfo(res);
		StartCoroutine(DirectLoadLevel(res));
	}
	/// <summary>
	/// Nonzero error codes are ignored. The local Protocol hides the field and is fetched again,
	/// and a MapIndex of 0 or less ends the game instead of fading out.
	/// </summary>
	public void RetryEnterStart(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");
			// SpawnRule과 ResMap의 연결 고리로 ResMap Index를 받아 온다
			iMapIdx = 0;
			WebProtocol_TimeAttack Protocol = (WebProtocol_TimeAttack)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TimeAttack));
			if (Protocol != null)
			{
				iMapIdx = Protocol.MapIndex;
			}

			// 다시 시작 하도록
			if (iMapIdx <= 0)
			{
				battleState = BattleState.BattleExit;
				UIBattleMessage.EndGame();
				return;
			}
			
			screenChanger.gameObject.SetActive(true);
			screenChanger.FadeOut(0.3f, CompletedFadeOut);
		}
	}

	// 지역 클리어
	protected override void ClientClearArea()
	{
		// 지역을 깼을 경우 Skill Level Up을 해 준다.
		ClientGainedExp();
	}

	protected override void ClientClearMap()
	{
		// Each dead team-0 hero with hero info is recorded by UID, and IsMyUnitSpawnRule then
		// reports false for it. The records are cleared when the run fails or ends.
		base.ClientClearMap();

		for ( int i = 0; i < MyUnits.Count; i++ )
		{
			if ( MyUnits[i].bIsDied && MyUnits[i].GetTeamIndex() == 0 && MyUnits[i].heroInfo != null )
			{
				SCModeSpawnRule.PutData(MyUnits[i].heroInfo.UID);
			}
		}
	}

	public override bool IsMyUnitSpawnRule(string UID)
	{
		if (SCModeSpawnRule.IsDiedHero(UID))
			return false;
		
		return true;
	}


	protected override void InitEnemies()
	{
		// Areas run from 0 through MaxArea inclusive. Entries with an unknown spawn point are
		// skipped.
		for (int j = 0; j <= MaxArea; ++j)
		{
			List<SpawnData> list = Singleton<SpawnManager>.instance.GetAreaSpawnData(j);
			for (int i = 0; i < list.Count; ++i)
			{
				GameObject UnitObject = (GameObject)Instantiate(UnitPrefab);
				UnitObject.name = "Enemy" + j + "" + i;

				SpawnPoint tempSP = FindSpawnPoint(list[i].SpawnPointIndex);
				if( null == tempSP ) {
					//잘못 설정됨.
					continue;
				}

				ResCreature res = null;
				int iUnitNum = list[i].UnitIndex;

				if (iUnitNum > 0)
				{
					res = ResouceManager.instance.GetRes(list[i].UnitIndex);
				}
				else
				{
					// With no fixed unit index, a random unit is drawn from the group. An empty
					// group leaves iUnitNum at 0 or less, and the entry is skipped below.
					int iUnitGroup = list[i].UnitGroupIndex;
					List<int> unitList = Singleton<SpawnManager>.instance.GetSpawnGroupList(iUnitGroup);
					if (unitList.Count > 0)
					{
						int iUnit = Random.Range(0, unitList.Count);
						iUnitNum = unitList[iUnit];
						res = ResouceManager.instance.GetRes(iUnitNum);
					}
				}

				if (iUnitNum <= 0)
				{
					continue;
				}

				Unit tempUnit = null;
				// Tower bosses get Unit_Tower, the healing, summoning and mixed-support classes
				// get Unit_Healer, and all others get plain Unit.
				if (ResCreature.eCharacterType.TDBoss_Tower == res.CharType)
				{
					tempUnit = UnitObject.AddComponent<Unit_Tower>();
				}
				else if (ResCreature.eClassType.Support_Heal == res.Class || 
                        ResCreature.eClassType.Summon == res.Class || 
                        ResCreature.eClassType.Support_Mix == res.Class )
				{
					tempUnit = UnitObject.AddComponent<Unit_Healer>();
				}
				else
				{
					tempUnit = UnitObject.AddComponent<Unit>();
				}

				tempUnit.Init(UnitIndex++, iUnitNum, list[i].UnitLevel, res.Grade, res.Enchant, 0, 0, 0, 1,
				              list[i].AreaIndex, list[i].SpawnPointIndex, tempSP.gameObject.transform.position, 
				              tempSP.gameObject.transform.rotation, this, list[i].Wave, list[i].SpawnTime);
				ListUnits.Add(tempUnit);
				Enemies.Add(tempUnit);

				// Only units in the current or an earlier area, in wave 0, with no spawn delay,
				// appear at once. The rest are spawned hidden.
				if(list[i].AreaIndex > CurrentArea || list[i].Wave > 0 || list[i].SpawnTime > 0 ) {
					tempUnit.Spawn(false);
				}
				else {
					tempUnit.Spawn(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Overridden to add nothing, so no friend units take part in this mode.
	/// </summary>
	protected override void InitMyFriends()
	{
		// 적 용병은 보여지지 않도록 한다
	}

	protected override void InitAddMyHeros()
	{
		// Effect 1132 is precached once per summonable hero. SpawnAddMyHero plays it whenever a
		// hero is called in.
		Singleton<EffectPool>.instance.ForcePrecache(1132, Singleton<AccountInfo>.instance.BattleAddMyHeros.Count);
		for (int i = 0; i < Singleton<AccountInfo>.instance.BattleAddMyHeros.Count; ++i)
		{
			HeroInfo info = Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.BattleAddMyHeros[i]);
			if (info == null)
			{
				continue;
			}
			
			GameObject UnitObject = (GameObject)Instantiate(UnitPrefab);
			UnitObject.name = "MyFriend_" + i;
			
			Unit tempUnitObject = null;
			ResCreature res = ResouceManager.instance.GetRes(info.ResID);
			if (ResCreature.eClassType.Support_Heal == res.Class ||
                ResCreature.eClassType.Summon == res.Class || 
                ResCreature.eClassType.Support_Mix == res.Class)
			{
				tempUnitObject = UnitObject.AddComponent<Unit_Healer>();
			}
			else
			{
				tempUnitObject = UnitObject.AddComponent<Unit>();
			}
			
			tempUnitObject.Init(UnitIndex++, info.ResID, info.Level, info.Grade, info.Enchant, info.MedicineUseAtk, 
			                    info.MedicineUseDef, info.MedicineUseHp, 0, 0, 0, Vector3.zero, Quaternion.identity, this, 0, 0f, info);
			ListUnits.Add(tempUnitObject);
			AddMyHeros.Add(tempUnitObject);
			
			tempUnitObject.SetHeroInfo(info);				// Tower 파라미터에 HeroInfo 를 넘겨준다.
			tempUnitObject.IsFriend = 0;                    // -1 아무도 함께 싸우지 않는 유닛. 0 .. n 특정 진영만 함께 싸운다
			tempUnitObject.IsAddMyHeros = true;
			// Summoned heroes take player slots from 4 upward and are spawned hidden until
			// SpawnAddMyHero calls them.
			tempUnitObject.PlayerStartSlot = 4 + i;
			tempUnitObject.Spawn(false);
		}
	}

	public override Unit SpawnAddMyHero(int iIndex, Unit InOwner, float fDuration)
	{
		if (AddMyHeros.Count == 0)
		{
			return null;
		}
		
		if (AddMyHeros.Count <= iIndex)
		{
			return null;
		}

		// A missing or dead owner falls back to the first living party member. If none is alive,
		// nothing is summoned.
		if (null == InOwner || InOwner.bIsDied == true)
		{
			InOwner = null;
			for (int i = 0 ; i < MyUnits.Count ; i++)
			{
				if (MyUnits[i].bIsDied == false)
				{
					InOwner = MyUnits[i];
					break;
				}
			}
		}
		
		if (null == InOwner)
		{
			return null;
		}

		AddMyHeros[iIndex].Spawn(true);
		AddMyHeros[iIndex].SetOwner(InOwner);
		AddMyHeros[iIndex].SetAutoPlay(true);
		AddMyHeros[iIndex].friendDurationTime = fDuration;
		
		Vector3 v = InOwner.GetFeetPosition();
		float R = 50f;
		
		Vector3 pos = Vector3.zero;
		// Looks for a position within 50 units of the owner's feet and lifts it by 1 along y.
		if (AddMyHeros[iIndex].GetNearestPositionTarget(v, ref pos, R))
		{ // 가까이 가도록
			pos.y = pos.y + 1f;
			AddMyHeros[iIndex].SetPosition(pos);
		}
		
		// A hero that died in an earlier summon is fully restored by FriendRevive before rejoining
		// the area.
		if (AddMyHeros[iIndex].bIsDied)
		{
			FriendRevive(AddMyHeros[iIndex]);
		}

		AddUnitCurrentArea(AddMyHeros[iIndex]);

		Effect ef = Singleton<EffectPool>.instance.GetEffect(1132, AddMyHeros[iIndex].gameObject);
		ef.PlayEffect(pos);
		
		return AddMyHeros[iIndex];
	}

	public string GetCurrentModeType()
	{
		if (Protocol == null)
		{
			return string.Empty;
		}

		// Stage type 1 is heaven, 2 is hell, and any other value yields an empty name.
		switch (Protocol.StageType)
		{
		case 1:
			return Localization.Get("SCModeHeaven");
		case 2:
			return Localization.Get("SCModeHell");
		default:
			return string.Empty;
		}
	}

	public int GetCurrentCampType()
	{
		if (Protocol == null)
		{
			return (int)0;
		}
		return Protocol.StageType;
	}

	public string GetCurrentStage()
	{
		if (Protocol == null)
		{
			return string.Empty;
		}
		return Protocol.StageCount.ToString();
	}
	
	// 전투 제한 시간을 업데이트 한다
	IEnumerator UpdateTime()
	{
		int min = 0, sec = 0;
		strBattleTime = string.Empty;
		float deltaTime = 0.0f;
		
		// Each tick subtracts the real time since the previous tick. For example, ticks at 10.0
		// and 10.2 remove 0.2 from RemainLimitTime. The loop ends once BattleMsg is WinMap or
		// Failed.
		while (true)
		{
			if (BattleMsg == EBattleMsgState.WinMap || BattleMsg == EBattleMsgState.Failed )
			{
				yield break;
			}

			deltaTime = Time.time - lastTickTime;
			BattleTime = (Time.time - CurrentBattleStartTime);
			RemainLimitTime = RemainLimitTime - deltaTime;

			playTime = (int)BattleTime;

			lastTickTime = Time.time;

			yield return new WaitForSeconds(0.2f);
		}
	}


	public void ViewRewardUI()
	{
		if (Protocol != null)
		{
			// Only one reward is shown, in order of preference: a hero, then an item, then an
			// amount of a stackable item. The amount is shown only if its item resource exists.
			if ( Protocol.GainedHero != null )
			{
				HeroInfo info = Protocol.GainedHero;
				UIBattleResult.SetTakeHero(info);
			}
			else if ( Protocol.GainedItem != null )
			{
				Itemable item = Protocol.GainedItem;
				UIBattleResult.SetTakeItem(item);
			}
			else if ( Protocol.GainedTakeAddAmount > 0)
			{
				int itemIdx = Protocol.GainedTakeItemIndex;

				ItemRes	itemRes	= ResouceManager.instance.GetResItem( itemIdx );
				
				if ( itemRes != null )
				{
					UIBattleResult.SetTakeETC(itemRes.ItemIconName, Protocol.GainedTakeAddAmount);
				}
			}
		}
	}

	public void SaveCoolTime(int i, int iTime)
	{
	}
	
	// 전투 데이터 초기화
	protected override void InitUnits()
	{
		base.InitUnits();

		// After the base setup, both the start and the end time of RemainCoolTimeManager are
		// recorded.
		RemainCoolTimeManager.UpdateStartTime(Time.time, this);
		RemainCoolTimeManager.SetEndTime(this);
	}

	/// <summary>
	/// Restores a dead summoned hero: full HP, cleared status flags, idle animation and AI back to
	/// FindTarget. It reactivates every inactive active and auto skill and revives each buff
	/// object.
	/// </summary>
	private void FriendRevive(Unit ut)
	{
		ut.IsAddMyHeros = true;
		ut.IsFriend = 0;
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
		
		ut.DiedTime = 0.0f;
		ut.AICtrl.ChangeState(AIController.State.FindTarget);
		for (int i = 0; i < ut.ActiveSkills.Count; ++i)
		{
			if (false == ut.ActiveSkills[i].gameObject.activeSelf)
			{
				ut.ActiveSkills[i].gameObject.SetActive(true);
			}
		}
		for (int i = 0; i < ut.AutoSkills.Count; ++i)
		{
			if (false == ut.AutoSkills[i].gameObject.activeSelf)
			{
				ut.AutoSkills[i].gameObject.SetActive(true);
			}
		}
		
		// 각종 Buff 효과 객체를 부활 시킨다
		for (int i = 0; i < ut.Buffer.Count; ++i)
		{
            ut.Buffer[i].Revive(ut);
		}
	}

}
