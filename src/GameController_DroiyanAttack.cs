/*
 * Runs a five-against-five battle mode on top of the arena controller. SetUsingProtocol reads the
 * lobby protocol for the skill wait time and the current step. InitUnitsByDeck and InitEnemies
 * build both teams from GetHeroInfo and skip heroes already marked dead. The state coroutines then
 * hand control along BattleWaiting, BattleReady, BattleBegin, BattleWaitingEnd and BattleEndMsg by
 * assigning battleState, while UpdateAilveUnits decides each outcome, including a timeout.
 * KilledMessage keeps the kill flags and counters that RequestStoryModeEnd later sends to the
 * server as lists of dead ally and enemy UIDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//////////////////////////////////////////////////////////////////////////
/// <summary>
/// 가젯 소탕전
/// </summary>
//////////////////////////////////////////////////////////////////////////
public class GameController_DroiyanAttack : GameController_Arena7
{
	//===============================================
	// Member Variable
	//===============================================
	private WebProtocol_DroiyanAttackLobbyInfo Protocol = null;
	/// <summary>
	/// Created in InitBattleMessage and used by StartBattleMessage, so the message UI must be set
	/// up before BattleReady runs.
	/// </summary>
	private UIBattleDroiyanAttackStartInfo UIDroiyanStart = null;	
	/// <summary>
	/// Taken from the same GameObject in Init; GameControlMng and KilledMessage call it without a
	/// null check.
	/// </summary>
	protected PlayerController_DroiyanAttack DroiyanAtkPC = null;

	// 스킬별 제한시간
	private string encrypted_SkillWaitTime = null;
	/// <summary>
	/// The value is held only as an AES-encrypted string: each set formats and encrypts it, and
	/// each get decrypts and parses it again. It is assigned from the protocol in SetUsingProtocol
	/// and read once per battle in GameControlMng as the countdown in seconds.
	/// </summary>
	public int iSkillWaitTime
	{
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_SkillWaitTime)); }
		set { encrypted_SkillWaitTime = Utility.AES.AESEncrypt128(value.ToString()); }
	}
	// 현재 단계
	public int StartGameStep;

	// 제한 시간 체크.(코치 타임 아웃 이벤트 처리를 위해 추가)
	private string encrypted_IsTimeOut = null;
	/// <summary>
	/// Stored encrypted the same way as iSkillWaitTime. BattleBegin resets it to false,
	/// UpdateAilveUnits sets it to true when the timer runs out, and RequestStoryModeEnd reads it
	/// to choose how the dead allies are reported.
	/// </summary>
	public bool IsTimeOut
	{
		get { return bool.Parse(Utility.AES.AESDecrypt128(encrypted_IsTimeOut)); }
		set { encrypted_IsTimeOut = Utility.AES.AESEncrypt128(value.ToString()); }
	}
	List<Skill> ReviveBuff = new List<Skill>();

	//===============================================
	// 함수
	//===============================================
	// 초기화
	protected override void Init()
	{
		// Base initialization runs first, then the mode-specific player controller is fetched from
		// this GameObject.
		base.Init();

		DroiyanAtkPC = GetComponent<PlayerController_DroiyanAttack>();
	}

	// 사용 프로토콜 설정
	protected override void SetUsingProtocol()
	{
		// The protocol is looked up by type. When none is registered, the wait time and step are
		// left as they are, and InitEnemies and BattleEndMsg fall back to no enemy buff and step
		// 0.
		Protocol = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));
		if (null != Protocol)
		{
			iSkillWaitTime = Protocol.iSkillWaitTime;
			StartGameStep = Protocol.iCurrentStep;
		}
	}

	// 스킬대기 / 자동 스킬 처리
	IEnumerator GameControlMng()
	{
		// 스킬 셋업 면 잠시 표시
		DroiyanAtkPC.IsViewSkillSet = true;
		// IsViewSkillSet is raised only around the ShowSkillSet(false) call and then lowered, so
		// the panel is refreshed while the flag stays off for the countdown.
		DroiyanAtkPC.ShowSkillSet(false);
		DroiyanAtkPC.IsViewSkillSet = false;

		// 현재 자동스킬 사용 상황
		SetAutoPlay(DroiyanAtkPC.GetIsAutoSkill());

		// 남은 시간
		int iTotalSec = iSkillWaitTime;
		// The countdown shows the value before each one-second wait and stops after showing 0.
		// With a wait time of 3 it shows 3, 2, 1, 0 over three seconds. A value of zero or less is
		// shown once and ends the loop at once.
		while (true)
		{
			// 초읽기
			DroiyanAtkPC.UpdatePartyCountDown(iTotalSec);
			if (0 >= iTotalSec) break;

			//---------------------------------------------
			// 대기
			//---------------------------------------------
			yield return new WaitForSeconds(1f);
			// Decremented only after the wait, so each shown number stays on screen for a full
			// second.
			iTotalSec--;
		}

		// 현재 자동스킬 사용 상황
		SetAutoPlay(DroiyanAtkPC.GetIsAutoSkill());

		// 스킬 셋업
		DroiyanAtkPC.IsViewSkillSet = true;
		// The auto-skill state is read again after the countdown so a toggle made during it takes
		// effect; the skill set is then shown and the flag is left raised.
		DroiyanAtkPC.ShowSkillSet(true);
	}

	// BattleWaiting 
	protected override IEnumerator BattleWaitingEnd()
	{
		// After a one-second pause, polls every 0.3 s until the controller exists and its message
		// queue is empty, so kill messages finish before the result appears.
		yield return new WaitForSeconds(1f);
		while (true)
		{
			// 메세지가 모두 처리되면
			if(DroiyanAtkPC != null && DroiyanAtkPC.EmptyMessageQueue())
				break;

			yield return new WaitForSeconds(0.3f);
		}
		// BattleEndMsg both shows the result text and returns the next state, BattleEnd or
		// BattleExit.
		battleState = BattleEndMsg();
	}

	// BattleBegin
	protected override IEnumerator BattleBegin()
	{
		//05.22 전투 시간 체크를 위한 변수
		CurrentAreaBattleStartTime = Time.time;
		// Both start times are taken from the same frame's Time.time.
		CurrentWaveStartTime = Time.time;

		AreaTrigger at = null;
		// Reset at the start of every battle so a timeout from an earlier run does not change the
		// report in RequestStoryModeEnd.
		IsTimeOut = false;

		//05.16 공격하던 몹 조기 전진 방지
		for (int i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			// Each area unit's controller radius is restored from the AI's saved fOldRadius before
			// the fight starts.
			CurrentAreaUnits[i].CharacterCtrl.radius = CurrentAreaUnits[i].AICtrl.fOldRadius;
		}
		// 아레나 정보 매칭
		for (int i = 0; i < MyUnitsInfo.Count; i++) MyUnitsInfo[i].ut.SpawnPointIndex = i;
		for (int i = 0; i < EnemysInfo.Count; i++) EnemysInfo[i].ut.SpawnPointIndex = i;
		//
		for (int i = 0; i < CurrentAreaUnits.Count; ++i)
			for (int j = 0; j < CurrentAreaUnits[i].Buffer.Count; ++j)
				CurrentAreaUnits[i].Buffer[j].StartBattleState(GameController.BattleState.BattleBegin);

		// The skill countdown runs as its own coroutine, alongside the polling loop below.
		StartCoroutine(GameControlMng());

		// Every 0.3 s, checks for an end condition first and only then wakes area units; the first
		// true result from UpdateAilveUnits ends the battle.
		while (true)
		{
			if (UpdateAilveUnits())
				break;

			// 지형지물에 닿은 정찰 유닛 반경 증가
			WakeUpCurrentAreaUnits();

			yield return new WaitForSeconds(0.3f);
		}
		// The wait-end state drains the message queue before the result is shown.
		battleState = BattleState.BattleWaitingEnd;
	}

	// AI가 전진을 시작하면 BattleBegin
	protected override IEnumerator BattleWaiting()
	{
		//05.15 카운팅 초기화
		ChangeArea(CurrentArea);

		// Scans all triggers for the one whose AreaIndex equals CurrentArea; when several match,
		// the last one is kept. The code needs a match, because at is dereferenced right after.
		yield return new WaitForSeconds(1f);
		AreaTrigger at = null;
		for (int i = 0; i < triggers.Length; ++i)
		{
			AreaTrigger temp = triggers[i].GetComponent<AreaTrigger>();
			if (temp.AreaIndex == CurrentArea)
			{
				at = temp;
			}
		}
		at.bCheckStart = true;

		// Polls every 0.5 s until CheckStateAIContollers reports the Wait state, and only then
		// orders the move to the next area.
		while (CheckStateAIContollers(AIController.State.Wait, false) == false)
		{
			yield return new WaitForSeconds(0.5f);
		}
		// The AI is switched to MoveNextArea and the camera speed is set to 1 before counting how
		// many units must arrive.
		ChangeStateAIContollers(AIController.State.MoveNextArea, 0, false, false);
		cameraMover.speed = 1f;
		yield return new WaitForSeconds(0.1f);
		int iStartCount = 0;
		for (int i = 0; i < MyUnits.Count; ++i)
		{
			if (MyUnits[i].bIsDied == false)
				iStartCount++;
		}
		// Half of the living allies, but never less than 1. For example, 5 alive gives 5/2 = 2,
		// and 1 alive gives 0, which is raised to 1.
		iStartCount = Mathf.Max(1, iStartCount / 2);

		while (true)
		{

			// The wait ends only when the camera has reached the current area and the AI is back
			// in Wait; the state then becomes BattleReady.
			if (cameraMover.IsReachedTarget(CurrentArea) && CheckStateAIContollers(AIController.State.Wait, false) == true)
			{
				battleState = BattleState.BattleReady; break;
			}
			// Once the trigger has counted at least iStartCount units, the camera is pointed at
			// the current area. The inequality check stops it from being reassigned on every 0.1 s
			// tick.
			if (at.UnitCount >= iStartCount && cameraMover.NextIndex != CurrentArea)
			{
				cameraMover.NextIndex = CurrentArea;
			}
			yield return new WaitForSeconds(0.1f);
		}
		
		// Runs after the loop exits, once the area is reached and BattleReady has been set.
		CompletedMoveArea();
		yield return null;
	}

	// 메세지 출력 후 가까이 있는 애들을 관전 모드로
	protected override IEnumerator BattleReady()
	{
		// Waits the full message time returned by StartBattleMessage (6 s) before starting the
		// UpdateTime timer coroutine.
		float time = StartBattleMessage();
		yield return new WaitForSeconds(time);
		StartCoroutine(UpdateTime());

		// 아직 플레이어 캐릭 배치가 덜 된 곳은 재배치 여부
		InitDiedStarterUnit();

		// 전투 시작
		battleState = BattleState.BattleBegin;
	}

	//===============================================
	// 세팅 함수
	//===============================================

	/// <summary>
	/// 가젯 정보 반환
	/// </summary>
	/// <param name="InTeamIndex"></param>
	/// <param name="InOrder"></param>
	/// <returns></returns>
	protected override HeroInfo GetHeroInfo(int InTeamIndex, int InOrder)
	{
		// 최대치 넘어가면 리턴
		if (InOrder >= 5)
			return null;
		// 내 파티 일 경우 내 파티 슬롯의 정보로 반환
		if (InTeamIndex == 0)
		{
			// Orders 5 and above have already returned null. An ally slot resolves to a UID from
			// the deck; a UID that is missing from the account's heroes, or that belongs to a hero
			// marked dead, gives null, and the init methods count that slot as empty.
			string strUID = DroiyanAttackGameRuleInfo.GetHeroUIDInDeck(InOrder);
			HeroInfo ret = null;
			if (AccountInfo.instance.heroes.ContainsKey(strUID))
				ret = AccountInfo.instance.heroes[strUID];

			// [16-01-26 2PS-309]탈 것 소탕 [BM] 보정안 적용
			// 사망 한 경우
			if (ret != null && true == DroiyanAttackGameRuleInfo.IsDiedHero(ret.UID))
				ret = null;

			// A null result here means no unit is created for this slot.
			return ret;
		}
		// 적의 파티인 경우 해당 UID의 정보를 반환
		else
		{
			// Enemy heroes come straight from the protocol's EnemyHerosInfo by order. When no
			// protocol is found, ret stays null, so every enemy slot counts as empty.
			WebProtocol_DroiyanAttackLobbyInfo aaProtocol = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));
			HeroInfo ret = null;
			if (aaProtocol != null)
			{
				// An enemy already marked dead returns null at once, so it is counted as an empty
				// slot and a kill in InitEnemies.
				ret = aaProtocol.EnemyHerosInfo[InOrder];

				// [16-01-26 2PS-309]탈 것 소탕 [BM] 보정안 적용
				// 사망 한 경우
				if (ret != null && true == DroiyanAttackGameRuleInfo.IsDeadEnemy(ret.UID))
					return null;
			}			
			// Returns the protocol's hero as is, which may itself be null.
			return ret;
		}
	}


	// 전투 메세지 UI 초기화
	protected override void InitBattleMessage()
	{
		// 현재 씬에 있는 UI카메라 받아오기
		Transform uiCameraAnchor = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;

		// [16-02-02 2PS-309]탈 것 소탕 [BM] 보정안 적용

		// 일반 UI 앵커
		Transform uiBattleResultNormalAnchor = uiCameraAnchor.transform.FindChild("BattleMsgNormalAnchor");
		// The anchors are found by the UIMsgCamera tag and fixed child names; a missing object
		// would throw here.
		UIBattleMessage = uiBattleResultNormalAnchor.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();

		// 전투 메세지 초기화
		UIBattleMessage.InitUI();
		// UIBattleResult is returned by this mode's init and is used later in RequestStoryModeEnd
		// to record kill counts per slot.
		UIBattleResult = UIBattleMessage.InitDroiyanAttackBattleMode();

		//-----------------------------------
		// 전투 시작 메세지
		//-----------------------------------
		// UI BattleMsg 생성
		GameObject uiBattleStart = GameObject.Instantiate(Resources.Load("Prefabs/UI/PnBattleDroiyanAttackStart"), Vector3.zero, Quaternion.identity) as GameObject;
		// The start panel is parented to the normal anchor at a fixed local offset and reset to
		// unit scale before it is resized.
		uiBattleStart.transform.parent = uiBattleResultNormalAnchor;
		uiBattleStart.transform.localPosition = new Vector3(800, 20, 0);
		uiBattleStart.transform.localScale = Vector3.one;

		// Scales the panel to a width based on 800 x 450 units. At 1920x1080, heightScale is 2.4
		// and widthScale is 1920/(800*2.4) = 1. At 2400x1080, widthScale is 2400/1920 = 1.25, so
		// the panel grows to 1.25.
		float heightScale = Screen.height / 450.0f;
		float widthScale = Screen.width / (800 * heightScale);
		Vector3 changedSize = uiBattleStart.transform.localScale;
		changedSize *= widthScale;
		uiBattleStart.transform.localScale = changedSize;

		UIDroiyanStart = uiBattleStart.GetComponent<UIBattleDroiyanAttackStartInfo>();
		// The start panel receives this controller and the message UI it plays against.
		UIDroiyanStart.InitUI(this, UIBattleMessage);
	}

	/// <summary>
	/// [보정안 적용][12. 1. 탈 것 소탕전_이벤트]
	/// 
	/// - 유닛 생성 및 메모리 할당 가젯버젼.
	/// </summary>
	protected override void InitUnitsByDeck()
	{
		//-----------------------------------------------
		// 스폰 위치 원본 변수
		//-----------------------------------------------
		SpawnPoint	spawnPointUnit		= null;
		GameObject	prefab_OriObject	= null;
		Unit		unit				= null;
		ResCreature resC				= null;
		//-----------------------------------------------

		int emptySpawnCnt				= 0;
		// Slots that give no hero are counted and stacked here.
		Stack<int> emptySpawnPoints		= new Stack<int>();

		// 아군 초기 파티 수
		AllyStartPartyNum = 0;

		// 내 덱 정보로 유닛 생성
		for (int i = 0; i < 5; i++)
		{
			// Loops over the five deck slots; a null hero skips the slot, so AllyStartPartyNum
			// counts only the units actually created.
			HeroInfo heroInfo = GetHeroInfo((int)eTeam.Ally, i);

			if (heroInfo == null)
			{
				if (i < 5)
				{
					++emptySpawnCnt;
					emptySpawnPoints.Push(i);
				}
				continue;
			}

			AllyStartPartyNum++;

			//=============================================================
			// 유닛 자체 생성
			//=============================================================
			prefab_OriObject = GameObject.Instantiate(UnitPrefab) as GameObject;

			// 이름 세팅
			Utility.Game.stringBuilder.Length = 0;
			// The shared string builder is cleared before and after use, so other callers always
			// start from an empty buffer; names are MyUnit followed by the slot.
			Utility.Game.stringBuilder.AppendFormat("{0}{1}", Utility.const_string.MyUnit, i);
			prefab_OriObject.name = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			
			// 애니메이터 세팅
			resC = ResouceManager.instance.GetRes(heroInfo.ResID);
			// Heal, summon and mixed-support classes get the Unit_Healer component; all other
			// classes get the plain Unit.
			if (resC.Class == ResCreature.eClassType.Support_Heal || resC.Class == ResCreature.eClassType.Summon || resC.Class == ResCreature.eClassType.Support_Mix)
			{
				unit = prefab_OriObject.AddComponent<Unit_Healer>();
			}
			else
			{
				unit = prefab_OriObject.AddComponent<Unit>();
			}

			// 나의 스폰 포인트 값을 구해서
			spawnPointUnit							= FindPlayerStartPoint(i, (int)eTeam.Ally);
			// The formation matrix index sets where this slot stands. The ally moves its next-move
			// spawn point to AllyBase plus (-14*t.x, 14*t.y): for t = (1, 2), x is AllyBase.x - 14
			// and z is AllyBase.z + 28.
			Vector2 t								= ArenaFormationTable.instance.GetFormationMatrixIndex(i, GetFormation((int)eTeam.Ally));
			SpawnPoint nextSpawn					= FindSpawnPoint(spawnPointUnit.NextMoveIndex);

			nextSpawn.transform.position			= new Vector3(AllyBase.x + (-14f * t.x), spawnPointUnit.transform.position.y,	AllyBase.z + (14f * t.y));
			// The unit is created at its own start point with team index 0, using the hero's
			// level, grade, enchant and medicine values.
			unit.Init(UnitIndex++, heroInfo.ResID, heroInfo.Level, heroInfo.Grade, heroInfo.Enchant, heroInfo.MedicineUseAtk, heroInfo.MedicineUseDef,
				heroInfo.MedicineUseHp, 0 /* 자아군*/, spawnPointUnit.AreaIndex, spawnPointUnit.Index,
				spawnPointUnit.gameObject.transform.position, spawnPointUnit.gameObject.transform.rotation, this, 0, 0f, heroInfo);

			// Keeps the deck slot on the unit, separate from the list index assigned later to
			// SpawnPointIndex.
			unit.PlayerStartSlot = i;
			// 전체 List에 추가
			ListUnits.Add(unit);
			MyUnits.Add(unit);
			// 종류
			SUnitInfo.EType addType;
			// Melee_Deal and NONE count as Attacker, the three ranged classes count as Ranger, and
			// every other class counts as None.
			if (unit.ClassType == ResCreature.eClassType.Melee_Deal || unit.ClassType == ResCreature.eClassType.NONE)
				addType = SUnitInfo.EType.Attacker;
			else if (unit.ClassType == ResCreature.eClassType.Ranged_Explosion || unit.ClassType == ResCreature.eClassType.Ranged_Magic
				|| unit.ClassType == ResCreature.eClassType.Ranged_Piercing)
				addType = SUnitInfo.EType.Ranger;
			else addType = SUnitInfo.EType.None;
			// 기본 보유 스킬 -- 모든 적군에게
			ResSkill resSkill = ResouceManager.instance.GetResSkill(50007);  //Herobattle_all_Enemy
			// Each unit gets skill 50007 as an active auto skill on its own new GameObject; when
			// the resource is missing, the skill is skipped.
			if (resSkill != null)
			{
				GameObject skillPrefab = new GameObject("Skill_Herobattle_all_Enemy");
				Skill herobattle_all = skillPrefab.AddComponent(resSkill.ClassName) as Skill;
				herobattle_all.Init(resSkill, string.Empty, unit, this);
				unit.AutoSkills.Add(herobattle_all);
				herobattle_all.gameObject.SetActive(true);
			}
			// 진영 보여주는 시전자용 스킬
			resSkill = ResouceManager.instance.GetResSkill(ArenaFormationTable.instance.GetFormationSkillIndex(GetFormation((int)eTeam.Ally)));
			// The formation skill for the team's current formation is added but left inactive.
			if (resSkill != null)
			{
				GameObject skillPrefab = new GameObject("Skill_Formation_Enemy");
				Skill formation = skillPrefab.AddComponent(resSkill.ClassName) as Skill;
				formation.Init(resSkill, string.Empty, unit, this);
				unit.AutoSkills.Add(formation);
				formation.gameObject.SetActive(false);
			}

			// prefab 기본 세팅
			unit.Spawn();
			// Spawn runs before SetHeroInfo.
			unit.SetHeroInfo(heroInfo);

			// 아군
			MyUnitsInfo.Add(new SUnitInfo(unit, 0.0f, addType, i));
		}
		// The spawned count equals the number of units actually created.
		AllySpawnedCount = AllyStartPartyNum;
	}

	/// <summary>
	/// [보정안 적용][12. 1. 탈 것 소탕전_이벤트]
	/// 
	/// - 유닛 생성 및 메모리 할당 가젯버젼.
	/// </summary>
	protected override void InitEnemies()
	{
		//-----------------------------------------------
		// 스폰 위치 원본 변수
		//-----------------------------------------------
		SpawnPoint	spawnPointUnit		= null;
		GameObject	prefab_OriObject	= null;
		Unit		unit				= null;
		ResCreature resC				= null;
		//-----------------------------------------------
		
		int		emptySpawnCnt		= 0;
		// The enemy buff comes from the map button info for the protocol's current step. With no
		// protocol or no info, enemyBuffSkill stays null and no enemy gets the buff.
		int		enemyBuffIndex		= 0;
		ResSkill enemyBuffSkill		= null;

		if (null != Protocol)
		{
			// 해당 단계의 ResDroiyanAttackMapButtonInfo 참조 얻어오기
			ResDroiyanAttackMapButtonInfo resMapButtonInfo = ResouceManager.instance.GetDroiyanAttackMapButtonInfo(Protocol.iCurrentStep);
			if (null != resMapButtonInfo)
			{
				// 적용 시키려는 enemy buff 정보
				enemyBuffIndex		= resMapButtonInfo.EnemyBuff;
				// ENEMY 버프 정보 참조 얻어오기
				enemyBuffSkill		= ResouceManager.instance.GetResSkill(enemyBuffIndex);	
			}			
		}

		// 부활 처리 스텍
		Stack<int> emptySpawnPoints = new Stack<int>();

		// 내 덱 정보로 유닛 생성
		for (int slotIdx = 0; slotIdx < 5; slotIdx++)
		{
			// Same five-slot loop as for allies; a null hero pushes the slot onto the stack and
			// adds to emptySpawnCnt.
			HeroInfo heroInfo = GetHeroInfo((int)eTeam.Enemy, slotIdx);

			if (heroInfo == null)
			{
				if (slotIdx < 5)
				{
					++emptySpawnCnt;
					emptySpawnPoints.Push(slotIdx);
				}
				continue;
			}
			
			//=============================================================
			// 유닛 자체 생성
			//=============================================================
			prefab_OriObject = GameObject.Instantiate(UnitPrefab) as GameObject;

			// 이름 세팅
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("{0}{1}", Utility.const_string.Enemy, slotIdx);
			prefab_OriObject.name = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;

			// 애니메이터 세팅
			resC = ResouceManager.instance.GetRes(heroInfo.ResID);
			if (resC.Class == ResCreature.eClassType.Support_Heal || resC.Class == ResCreature.eClassType.Summon || resC.Class == ResCreature.eClassType.Support_Mix)
			{
				unit = prefab_OriObject.AddComponent<Unit_Healer>();
			}
			else
			{
				unit = prefab_OriObject.AddComponent<Unit>();
			}

			// 나의 스폰 포인트 값을 구해서
			spawnPointUnit							= FindPlayerStartPoint(slotIdx, (int)eTeam.Enemy);
			Vector2 t								= ArenaFormationTable.instance.GetFormationMatrixIndex(slotIdx, GetFormation((int)eTeam.Enemy));
			// The enemy moves its own start point, with signs mirrored from the ally side. For t =
			// (1, 2), x is EnemyBase.x + 14 and z is EnemyBase.z - 28.
			spawnPointUnit.transform.position		= new Vector3(EnemyBase.x + (14f * t.x), spawnPointUnit.transform.position.y, EnemyBase.z + (-14f * t.y));
			// Enemies are created with null hero info; SetHeroInfo attaches it after Spawn.
			unit.Init(UnitIndex++, heroInfo.ResID, heroInfo.Level, heroInfo.Grade, heroInfo.Enchant, heroInfo.MedicineUseAtk, heroInfo.MedicineUseDef, heroInfo.MedicineUseHp,
				(int)eTeam.Enemy, 1 /* 적군*/, spawnPointUnit.Index,
				spawnPointUnit.gameObject.transform.position, spawnPointUnit.gameObject.transform.rotation, this, 0, 0f, null);
			
			unit.PlayerStartSlot = slotIdx;
			// 전체 List에 추가
			ListUnits.Add(unit);
			Enemies.Add(unit);
			// 종류
			SUnitInfo.EType addType;
			if (unit.ClassType == ResCreature.eClassType.Melee_Deal || unit.ClassType == ResCreature.eClassType.NONE)
				addType = SUnitInfo.EType.Attacker;
			else if (unit.ClassType == ResCreature.eClassType.Ranged_Explosion || unit.ClassType == ResCreature.eClassType.Ranged_Magic
				|| unit.ClassType == ResCreature.eClassType.Ranged_Piercing)
				addType = SUnitInfo.EType.Ranger;
			else addType = SUnitInfo.EType.None;
			// 기본 보유 스킬 -- 모든 적군에게
			ResSkill resSkill = ResouceManager.instance.GetResSkill(50007);  //Herobattle_all_Enemy
			if (resSkill != null)
			{
				GameObject skillPrefab = new GameObject("Skill_Herobattle_all_Enemy");
				Skill herobattle_all = skillPrefab.AddComponent(resSkill.ClassName) as Skill;
				herobattle_all.Init(resSkill, string.Empty, unit, this);
				unit.AutoSkills.Add(herobattle_all);
				herobattle_all.gameObject.SetActive(true);
			}
			// 진영 보여주는 시전자용 스킬
			resSkill = ResouceManager.instance.GetResSkill(ArenaFormationTable.instance.GetFormationSkillIndex(GetFormation((int)eTeam.Enemy)));
			if (resSkill != null)
			{
				GameObject skillPrefab = new GameObject("Skill_Formation_Enemy");
				Skill formation = skillPrefab.AddComponent(resSkill.ClassName) as Skill;
				formation.Init(resSkill, string.Empty, unit, this);
				unit.AutoSkills.Add(formation);
				formation.gameObject.SetActive(false);
			}

			// 버프 스킬
			if (null != enemyBuffSkill)
			{
				// Each enemy gets its own inactive copy of the step buff, named after the skill's
				// class.
				GameObject goEnemyBuff				= new GameObject(enemyBuffSkill.ClassName);
				Skill skEnemyBuff					= goEnemyBuff.AddComponent(enemyBuffSkill.ClassName) as Skill;
				skEnemyBuff.Init(enemyBuffSkill, string.Empty, unit, this);
				unit.AutoSkills.Add(skEnemyBuff);
				skEnemyBuff.gameObject.SetActive(false);
			}

			// 부활 상황 체크
			if (slotIdx >= 5)
			{
				unit.Spawn(false);
			}
			else
			{
				unit.Spawn();
			}

			// 마지막에 prefab 세팅
			unit.SetHeroInfo(heroInfo);

			EnemysInfo.Add(new SUnitInfo(unit, 0.0f, addType, slotIdx));
		}
		// Empty slots reduce the starting party. For example, 2 dead or missing enemies give 5 - 2
		// = 3.
		EnemyStartPartyNum = 5 - emptySpawnCnt;

		// 유닛배치가 덜된 경우의 처리
		if (EnemyStartPartyNum < 5)
		{
			// Entries whose SpawnOrder is 5 or more take a freed slot from the stack, highest
			// index first since the slots were pushed in ascending order. They are moved to that
			// slot's formation position and add one to EnemyStartPartyNum.
			for (int i = 0; i < EnemysInfo.Count; ++i)
			{
				if (EnemysInfo[i].SpawnOrder >= 5 && emptySpawnPoints.Count > 0)
				{
					EnemysInfo[i].ut.PlayerStartSlot = emptySpawnPoints.Pop();
					SpawnPoint nextSpawn = FindPlayerStartPoint(0, (int)eTeam.Enemy);
					Vector2 t = ArenaFormationTable.instance.GetFormationMatrixIndex(EnemysInfo[i].ut.PlayerStartSlot, GetFormation((int)eTeam.Enemy));
					nextSpawn.transform.position = new Vector3(EnemyBase.x + (14f * t.x), nextSpawn.transform.position.y, EnemyBase.z + (-14f * t.y));
					EnemysInfo[i].ut.SetPosition(nextSpawn.transform.position);
					EnemysInfo[i].ut.SetRotation(nextSpawn.transform.rotation);
					EnemyStartPartyNum++;
				}
			}
		}

		// Empty enemy slots are credited to the ally kill count, capped at GetMaxGameScore. For
		// example, 4 kills plus 2 empty slots gives min(5, 6) = 5.
		EnemySpawnedCount = EnemyStartPartyNum;
		AllyKillCount += emptySpawnCnt;
		AllyKillCount = Mathf.Min(GetMaxGameScore(), AllyKillCount);
	}

	// 전투 시작시 서버에 알리기
	protected override void RequestStoryModeEnd()
	{
		// With no protocol, the request is skipped and the callback runs directly with code 0.
		WebProtocol_DroiyanAttackLobbyInfo aaProtocol = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));

		if (aaProtocol != null)
		{
			// Both dead lists are cleared so each request carries only this battle's results.
			aaProtocol.AllyDeadInfo.Clear();
			aaProtocol.EnemyDeadInfo.Clear();

			// In a normal end, kill counts are stored by deck slot index, and only allies that
			// were flagged killed and are actually dead are marked dead in the deck and reported.
			if (!IsTimeOut)
			{
				// 아군 처치 수, 사망 유닛 정보 넣기
				for (int i = 0; i < MyUnitsInfo.Count; ++i)
				{
					if (null != MyUnitsInfo[i].ut && null != MyUnitsInfo[i].ut.heroInfo)
					{
						int slotIndex = DroiyanAttackGameRuleInfo.GetSlotIndexInDeck(MyUnitsInfo[i].ut.heroInfo.UID);

						UIBattleResult.SetArenaKillCount(slotIndex, MyUnitsInfo[i].KillCount);
					}

					if (MyUnitsInfo[i].bKilled && null != MyUnitsInfo[i].ut && MyUnitsInfo[i].ut.bIsDied && null != MyUnitsInfo[i].ut.heroInfo)
					{
						DroiyanAttackGameRuleInfo.SetDiedHeroInDeck(MyUnitsInfo[i].ut.heroInfo);
						if (!string.IsNullOrEmpty(MyUnitsInfo[i].ut.heroInfo.UID))
							aaProtocol.AllyDeadInfo.Add(MyUnitsInfo[i].ut.heroInfo.UID);
					}
				}
			}
			else
			{
				// On timeout, kill counts are stored by list index, and every ally with hero info
				// is marked dead and reported, whether or not it died.
				for(int i = 0; i < MyUnitsInfo.Count; ++i )
				{
					// 타임 아웃엔 처치화면 강제 처리보다..
					UIBattleResult.SetArenaKillCount(i, MyUnitsInfo[i].KillCount);
					//아군을 죽일 수 있는 상황 만 처리
					if (MyUnitsInfo[i].bKilled)
					{
						UIBattleResult.SetArenaKillCount(i, MyUnitsInfo[i].KillCount);
					}
					// 타임 아웃 일시 로컬로 파티 체력 반영(DroiyanAttackGameRuleInfo.SaveBattleLog에서 보정 코드 걸려서 여기서 업데이트) -- 0으로 남겨서 전송
					if (null != MyUnitsInfo[i].ut && MyUnitsInfo[i].ut.heroInfo != null)
					{
						DroiyanAttackGameRuleInfo.SetDiedHeroInDeck(MyUnitsInfo[i].ut.heroInfo);
						if (!string.IsNullOrEmpty(MyUnitsInfo[i].ut.heroInfo.UID))
							aaProtocol.AllyDeadInfo.Add(MyUnitsInfo[i].ut.heroInfo.UID);
					}
				}
			}

			// 적군의 체력 반영
			for (int i = 0; i < EnemysInfo.Count; ++i)
			{
				// Only enemies flagged killed are marked dead locally; a UID is sent only when it
				// is non-empty.
				if (EnemysInfo[i].bKilled && null != EnemysInfo[i].ut && EnemysInfo[i].ut.heroInfo != null)
				{
					// Enemy 죽은 정보 Set up
					DroiyanAttackGameRuleInfo.SetEnemydHero(EnemysInfo[i].ut.heroInfo.UID, true);
					if (!string.IsNullOrEmpty(EnemysInfo[i].ut.heroInfo.UID))
						aaProtocol.EnemyDeadInfo.Add(EnemysInfo[i].ut.heroInfo.UID);
				}
			}

			// 요청
			aaProtocol.reqType = WebProtocol_DroiyanAttackLobbyInfo.ReqType.BattleEnd;
			// The same callback handles both success and failure and decides by the error code.
			aaProtocol.Request(this.NetworkCallback_EndStoryMode, this.NetworkCallback_EndStoryMode);
		}
		else
		{
			// Code 0 takes the success path, so the game still ends without a server round trip.
			NetworkCallback_EndStoryMode(0);
		}
	}

	// 전투 종료 후 승리 확인
	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		// Only error code 0 ends the game here; any other code leaves the UI as it is.
		if (iErrorCode == 0)
		{
			WebProtocol_DroiyanAttackLobbyInfo aaProtocol = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));

			UIBattleMessage.EndGame();
		}
	}

	// 진형아이디
	protected override ArenaFormationTable.EFormationType GetFormation(int InTeamIndex)
	{
		// 내 진형
		if (InTeamIndex == 0)
			return DroiyanAttackGameRuleInfo.GetCurrentFormation();

		// 상대 진형
		return DroiyanAttackGameRuleInfo.GetCurrentEnemyFormation();
	}

	// 모든 유닛이 죽었는지 체크
	protected override bool UpdateAilveUnits()
	{
		// 첫 가젯 소탕전 필드 같지 않어 각 웨이브마다 PN_battleMsg가 존재 
		// 시간제한 처리
		if (bStartCount && RemainTime <= TimeSpan.Zero)
		{
			// The timeout is checked before the team wipes, so it wins even if the enemies die on
			// the same tick. It jumps CurrentArea to MaxArea and records the clear area and wave.
			if (null != Protocol)
			{
				Protocol.IsTimeOut = true;
			}
			IsTimeOut = true;

			BattleMsg = EBattleMsgState.Failed;
			// 전멸 하였으므로 마지막 Area, Wave 숫자를 넣어준다.
			CurrentArea = MaxArea;
			ClearArea = CurrentArea;
			ClearWave = CurrentWave;

			// 더 이상 유닛들 업데이트 하지 않도록 유닛 리스를 클리어한다.
			ListUnits.Clear();
			// ListUnits is cleared so no unit keeps updating after the timeout.
			return true;
		}

		// 적 전멸
		if (GetAliveUnitNum((int)eTeam.Enemy) == 0)
		{
			// Only the last area and last wave give WinMap and stop the timer; an earlier wipe
			// gives AreaClear and the timer keeps running.
			if (CurrentArea == MaxArea && CurrentWave == MaxWave)
			{
				bStartCount = false;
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

		// 아군 전멸
		if (GetAliveUnitNum((int)eTeam.Ally) == 0)
		{
			// An ally wipe stops the timer and fails without changing the area or wave counters.
			bStartCount = false;
			BattleMsg = EBattleMsgState.Failed;
			return true;
		}
		// False keeps the BattleBegin polling loop running.
		return false;
	}


	// 클리어 체크 필요 없음
	protected override void ClientClearMap()
	{
	}
	/// <summary>
	/// Left empty; BattleEndMsg still calls these, so the base area and map handling does nothing
	/// in this mode.
	/// </summary>
	protected override void ClientClearArea()
	{
	}
	/// <summary>
	/// Empty for the same reason; called on the Failed path.
	/// </summary>
	protected override void ClientFailedArea()
	{
	}

	// 아레나에선 추가 스폰 없음
	protected override void SpawnNextUnit(Unit DiedUnit)
	{
	}

	//--------------------------------------------------------------------
	// 처치 메세지
	//--------------------------------------------------------------------
	protected override void KilledMessage(Unit AttackUnit, Unit DiedUnit)
	{
		// 적을 적이 죽이면 아군 카운트
		if (AttackUnit.RealTeamIndex == DiedUnit.RealTeamIndex)
		{
			// A death caused by a teammate is credited to the other side: an ally killed by an
			// ally adds to EnemyKillCount, and an enemy killed by an enemy adds to AllyKillCount.
			// The bKilled flag stops the same death from being counted twice.
			if (AttackUnit.RealTeamIndex == 0)
			{
                //뽑은뒤에들어노므로 리젠 못일어남 -> 바로 함수 종료
				if (MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled == true) return;

				// Counts one point for the enemy side, only on the first recorded death of this
				// unit.
				EnemyKillCount++;

				MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled = true;
			}
			else
			{
                //뽑은뒤에들어노므로 리젠 못일어남 -> 바로 함수 종료
				if (EnemysInfo[DiedUnit.SpawnPointIndex].bKilled == true) return;
				// Counts one point for the ally side, only on the first recorded death of this
				// unit.
				AllyKillCount++;

				EnemysInfo[DiedUnit.SpawnPointIndex].bKilled = true;

				// 가젯 소탕전 처치 로그
				DroiyanAtkPC.PushKillMessage(EnemysInfo[AttackUnit.SpawnPointIndex].KillCount, AttackUnit.Res_Creature.IconName, DiedUnit.Res_Creature.IconName, 0);
			}
		}
		else if (AttackUnit.GetTeamIndex() == 0)
		{
			//뽑은뒤에 들어오기때문에 쏜사람과 맞은사람이 모두 존재하는지 확인 + 이미 죽었다면 패스
			if (MyUnitsInfo.Count <= AttackUnit.SpawnPointIndex || EnemysInfo.Count <= DiedUnit.SpawnPointIndex) return;
			// Returns early when either index is out of range for its info list, and again when
			// the enemy is already flagged killed.
			if (EnemysInfo[DiedUnit.SpawnPointIndex].bKilled == true) return;

			// 가젯 소탕전 처치 로그
			DroiyanAtkPC.PushKillMessage(MyUnitsInfo[AttackUnit.SpawnPointIndex].KillCount, AttackUnit.Res_Creature.IconName, DiedUnit.Res_Creature.IconName, GetBonusGold(MyUnitsInfo[AttackUnit.SpawnPointIndex].KillCount));

			// The log entry above uses the kill count from before this increment, so a first kill
			// is logged with 0.
			MyUnitsInfo[AttackUnit.SpawnPointIndex].KillCount++; // 골드 연동
			AllyKillCount++;

			EnemysInfo[DiedUnit.SpawnPointIndex].bKilled = true;
		}
		else
		{
			// Same range and duplicate checks for an enemy killing an ally; this side raises the
			// attacker's KillCount without pushing a log entry.
			if (EnemysInfo.Count <= AttackUnit.SpawnPointIndex || MyUnitsInfo.Count <= DiedUnit.SpawnPointIndex) return;
			if (MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled == true) return;

			EnemysInfo[AttackUnit.SpawnPointIndex].KillCount++;
			EnemyKillCount++;

			MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled = true;
		}
	}

	// 시작시 배틀 메세지
	protected override float StartBattleMessage()
	{
		// The start info plays only in areas 0 and 1, but 6 s is returned every time, so
		// BattleReady always waits the same length.
		if (CurrentArea < 2)
		{
			UIDroiyanStart.PlayArenaBattleInfo(3f, false);
		}
		return 6f;	//3.0f + 3.0f
	}

	// 게임 종료 메세지
	protected override BattleState BattleEndMsg()
	{
		// Defaults to BattleEnd, so any message state other than the three handled ones ends
		// without showing text.
		BattleState changeState = BattleState.BattleEnd;
		switch (BattleMsg)
		{
			case EBattleMsgState.AreaClear:
			case EBattleMsgState.WinMap:
				ClientClearArea();
				ClientClearMap();

				string winMsg = Localization.Get("DroiyanAttackWin");
				Utility.Game.stringBuilder.Length = 0;

				// The step falls back to 0 without a protocol; the localized text is then
				// formatted with the battle index and the max stage.
				int iStep_org = ((null != Protocol) ? Protocol.iCurrentStep : 0);                      // 단계 정보

				int iBattleIndex = ResouceManager.instance.GetDroiyanAttackBattleIndex(iStep_org);
				Utility.Game.stringBuilder.AppendFormat(winMsg, iBattleIndex, ResouceManager.instance.GetDroiyanAttackMaxStage());

				UIBattleMessage.LastWinMesssage(Utility.Game.stringBuilder.ToString());
				Utility.Game.stringBuilder.Length = 0;

				changeState = BattleState.BattleEnd;
				break;
			case EBattleMsgState.Failed:
				ClientFailedArea();

				string failMsg = Localization.Get("DroiyanAttackLose");
				Utility.Game.stringBuilder.Length = 0;

				int iStep_org_Lose = ((null != Protocol) ? Protocol.iCurrentStep : 0);                      // 단계 정보

				int iBattleIndex2 = ResouceManager.instance.GetDroiyanAttackBattleIndex(iStep_org_Lose);
				Utility.Game.stringBuilder.AppendFormat(failMsg, iBattleIndex2, ResouceManager.instance.GetDroiyanAttackMaxStage());

				UIBattleMessage.FailMesssage(Utility.Game.stringBuilder.ToString());
				Utility.Game.stringBuilder.Length = 0;

				// A failure leads to BattleExit instead of BattleEnd.
				changeState = BattleState.BattleExit;
				break;
		}

		// The message state is reset so a later check does not replay this result.
		BattleMsg = EBattleMsgState.None;
		return changeState;
	}

	// 최대 점수
	protected override int GetMaxGameScore()
	{
		// Matches the five slots per team and caps AllyKillCount in InitEnemies.
		return 5;
	}

	// 보상
	public override int GetBonusGold(int AttackerKilLCount)
	{
		// Zero bonus gold means every kill log entry in this mode carries 0 gold.
		return 0;
	}

}
