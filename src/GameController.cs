/*
 * Runs a story-mode battle from scene setup to result. Init (called from Awake) resets the static
 * battle stats, collects spawn points and builds the ally, enemy and friend units. Start fades in
 * and launches UpdateBattleState, which starts one state coroutine each time battleState changes.
 * The states go Waiting → Ready → Begin → End, then to the next wave, the next area through
 * Moving, or the end request; failure goes to Exit. CurrentAreaUnits holds the units fighting in
 * the current area and is what combat, counts and AI changes loop over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//// 전투 진행 (스토리 모드) : 유닛 생성, 지역(Area)별 전투, 승패 판정, 종료 요청과 결과 표시
public class GameController : MonoBehaviour
{
	public enum BattleState
	{
		None,
		BattleWaiting,
		BattleMoving,
		BattleReady,
		BattleBegin,
		BattleWaitingEnd,
		BattleEnd,
		BattleExit,
		MoveNextStage
	}

	public enum EBattleMsgState
	{
		None,
		AreaClear,
		WinMap,
		Failed
	}

	public enum eTeam
	{
		Ally,
		Enemy
	}

	public enum ServerErrorCode
	{
		Success = 0,
		Script_Hacking_HeroBattle = 764,
		SH_Script_EH1 = 765,
		SH_Script_BCE = 766,
		ErrorAccountTime = 1087,
		NotTimeTowerDefence = 1128,
		Already_Reward = 1135
	}

	public enum ErrorCode
	{
		COUNTER_VALIENASS_HERO_BEFORE_USE = 1136,
		COUNTER_VALIENASS_HERO_AFTER_USE = 1137,
		WD_CLOSED = 1139,
		WD_NOT_READY_TOMORROW = 1140,
		WD_NOT_READY_TODAY = 1141
	}

	/// <summary>
	/// InitSpawnPoints caps MaxArea at this value, so areas beyond it are never fought.
	/// </summary>
	public const int HandledAreaCount = 3;

	//// 종료 요청에 보내는 전투 기록
	public static float MaxDmgPoint;
	/// <summary>
	/// These statics outlive the scene, so Init zeroes all four at the start of each battle; Attack
	/// counts only ally attacks.
	/// </summary>
	public static float MaxHealPoint;
	public static int TotAttackCount;
	public static int TotHealCount;

	/// <summary>
	/// Being non-serialized, it starts null; the getter then creates an empty GameObject named
	/// UnitPrefab, and CreateUnit clones it for every unit.
	/// </summary>
	[System.NonSerialized] GameObject m_UnitPrefab;
	// The units' base object (a prefab set in the Inspector): made on first use, as modes whose Init skips this one's use it too.
	public GameObject UnitPrefab { get { return m_UnitPrefab ?? (m_UnitPrefab = new GameObject("UnitPrefab")); } }
	/// <summary>
	/// Every unit created in this battle, of any team; ChangeArea scans it to rebuild
	/// CurrentAreaUnits.
	/// </summary>
	public List<Unit> ListUnits = new List<Unit>();
	public List<Unit> MyUnits = new List<Unit>();
	public List<Unit> Enemies = new List<Unit>();
	public List<Unit> MyFriends = new List<Unit>();
	public List<Unit> AddMyHeros = new List<Unit>();
	/// <summary>
	/// The units fighting now: spawned, living allies plus the current area's spawned enemies,
	/// rebuilt by ChangeArea and added to as units appear.
	/// </summary>
	public List<Unit> CurrentAreaUnits = new List<Unit>();
	public List<SpawnPoint> ListEnemySpawnPoints = new List<SpawnPoint>();
	public List<SpawnPoint> ListFriendSpawnPoints = new List<SpawnPoint>();
	/// <summary>
	/// Scene spawn points plus any made on demand by MakeSpawnPoint.
	/// </summary>
	protected List<SpawnPoint> ListSpawnPoints = new List<SpawnPoint>();
	/// <summary>
	/// Scene objects tagged AreaTrigger; while empty, GetAreaPosition falls back to fixed spacing.
	/// </summary>
	public GameObject[] triggers = new GameObject[0];
	public Vector3 vCurretnAreaTriggerPos;

	public BattleState battleState = BattleState.None;
	EBattleMsgState battleMsg = EBattleMsgState.None;
	protected EBattleMsgState LastBattleMsg = EBattleMsgState.None;
	/// <summary>
	/// Any value other than None is also stored in LastBattleMsg, which BattleEnd reads after
	/// BattleEndMsg has reset BattleMsg.
	/// </summary>
	public EBattleMsgState BattleMsg
	{
		get { return battleMsg; }
		set
		{
			battleMsg = value;
			if (value != EBattleMsgState.None)
			{
				LastBattleMsg = value;
			}
		}
	}

	public int UnitIndex;
	/// <summary>
	/// Areas are numbered from 1.
	/// </summary>
	public int CurrentArea = 1;
	public int MaxArea = 1;
	public int CurrentWave;
	public int MaxWave;
	public int ClearArea;
	public int ClearWave;
	public float CurrentAreaBattleStartTime;
	public float CurrentWaveStartTime;
	public float CurrentBattleStartTime;
	/// <summary>
	/// Index 0 is the ally team and 1 the enemy team; callers' team indices are clamped into this
	/// range.
	/// </summary>
	public float[] GlobalCoolDownEndTime = new float[2];
	public float[] GlobalCoolTime = new float[2];
	public bool bIsStartedFadeIn;
	/// <summary>
	/// Keeps the end request to at most one per battle.
	/// </summary>
	protected bool bRequestedEnd;
	/// <summary>
	/// Running gold total over all cleared areas.
	/// </summary>
	protected int GainedGold;

	[System.NonSerialized] public UIBattleMsg_Base UIBattleMessage;
	public IUIBattleResult UIBattleResult;
	[System.NonSerialized] public ScreenChanger screenChanger;
	[System.NonSerialized] public CameraMover cameraMover;
	public EffectInterface EffInterface = new EffectInterface();

	void Awake()
	{
		Init();
	}

	void Start()
	{
		// The fade runs only if bIsStartedFadeIn is still false; without a ScreenChanger the
		// battle starts at once.
		if (!bIsStartedFadeIn)
		{
			bIsStartedFadeIn = true;
			if (screenChanger != null)
			{
				screenChanger.FadeIn(1f, CompletedFadeIn);
			}
			else
			{
				CompletedFadeIn();
			}
		}
		// The state loop always starts, but nothing happens until CompletedFadeIn moves
		// battleState off None.
		StartCoroutine(UpdateBattleState());
	}

	protected virtual void Init()
	{
		MaxDmgPoint = 0f;
		MaxHealPoint = 0f;
		TotAttackCount = 0;
		TotHealCount = 0;
		// Touches the two HUD manager singletons before any unit is made.
		Singleton<UnitInfoHUDManager>.instance.Dummy();
		Singleton<UnitDamageHUDManager>.instance.Dummy();
		for (int i = 0; i < GlobalCoolDownEndTime.Length; ++i)
		{
			GlobalCoolDownEndTime[i] = Time.time;
			GlobalCoolTime[i] = 0f;
		}
		// Spawn points come first: unit setup places units on them, and MaxArea bounds the enemy
		// loop.
		InitSpawnPoints();
		InitUnits();
		// Set before InitEnemies, which shows at once only area-1 enemies of wave 0 with no delay.
		CurrentArea = 1;
		InitEnemies();
		InitMyFriends();
		InitAddMyHeros();
		triggers = GameObject.FindGameObjectsWithTag("AreaTrigger");
		GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
		if (cam != null)
		{
			cameraMover = cam.GetComponent<CameraMover>();
		}
		// If the prefab does not load, screenChanger stays null and Start skips the fade.
		GameObject changer = Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity) as GameObject;
		if (changer != null)
		{
			screenChanger = changer.GetComponentInChildren<ScreenChanger>();
		}
		InitBattleMessage();
	}

	protected virtual void InitBattleMessage()
	{
		GameObject cam = GameObject.FindGameObjectWithTag("UIMsgCamera");
		Transform anchor = (cam != null) ? cam.transform.FindChild("BattleMsgNormalAnchor") : null;
		if (anchor != null)
		{
			UIBattleMessage = anchor.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
		}
		// Falls back to a bare PN_BattleMsg object when the camera, anchor or component is
		// missing, so UIBattleMessage is never null after this.
		if (UIBattleMessage == null)
		{
			UIBattleMessage = new GameObject("PN_BattleMsg").AddComponent<UIBattleMsg_Base>();
		}
		UIBattleMessage.InitUI();
		UIBattleResult = UIBattleMessage.InitStoryMode(this);
	}

	public void InitEffect()
	{
		Singleton<EffectPool>.instance.ForcePrecache(1075, 2);
	}

	//// 씬에 놓인 SpawnPoint 들 (아군 시작 위치 / 적 생성 위치)
	protected virtual void InitSpawnPoints()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("SpawnPoint");
		for (int i = 0; i < objs.Length; ++i)
		{
			SpawnPoint sp = objs[i].GetComponent<SpawnPoint>();
			if (sp != null)
			{
				ListSpawnPoints.Add(sp);
				// MaxArea becomes the highest AreaIndex among the spawn points, and at least 1.
				MaxArea = Mathf.Max(MaxArea, sp.AreaIndex);
			}
		}
		if (Singleton<SpawnManager>.instance.iCurrentIndex >= 0)
		{
			MaxArea = Mathf.Max(MaxArea, Singleton<SpawnManager>.instance.GetMaxArea());
		}
		// Spawn points up to area 2 with spawn data up to area 5 give 5, capped to 3.
		MaxArea = Mathf.Min(MaxArea, HandledAreaCount);
	}

	//// 지역의 전투 위치 (AreaTrigger 가 없는 씬이면 x 축으로 늘어놓음)
	protected Vector3 GetAreaPosition(int iArea)
	{
		for (int i = 0; i < triggers.Length; ++i)
		{
			AreaTrigger at = triggers[i].GetComponent<AreaTrigger>();
			if (at != null && at.AreaIndex == iArea)
			{
				return triggers[i].transform.position;
			}
		}
		// Fallback: area n sits at x = n × 80, so area 2 is at (160, 0, 0).
		return new Vector3(iArea * 80f, 0f, 0f);
	}

	SpawnPoint MakeSpawnPoint(int iIndex, int iArea, int iTeam, Vector3 vPos)
	{
		SpawnPoint sp = new GameObject("SpawnPoint" + iIndex).AddComponent<SpawnPoint>();
		sp.Index = iIndex;
		sp.AreaIndex = iArea;
		sp.TeamIndex = iTeam;
		sp.transform.position = vPos;
		// Team 0 faces +x; every other team faces −x.
		sp.transform.rotation = Quaternion.LookRotation(iTeam == 0 ? Vector3.right : -Vector3.right);
		ListSpawnPoints.Add(sp);
		return sp;
	}

	public SpawnPoint FindPlayerStartPoint(int iSlot, int iTeamIndex)
	{
		for (int i = 0; i < ListSpawnPoints.Count; ++i)
		{
			// On the enemy team a point must be flagged bPlayerStart; for allies any point with
			// the slot index matches.
			if (ListSpawnPoints[i].TeamIndex == iTeamIndex && ListSpawnPoints[i].Index == iSlot && (ListSpawnPoints[i].bPlayerStart || iTeamIndex == 0))
			{
				return ListSpawnPoints[i];
			}
		}
		// Slot i is offset (i − 2) × 5 in z, so slot 0 sits at −10 and slot 3 at +5; allies stand
		// 25 left of area 1 and enemies 25 right. The new point is flagged bPlayerStart so later
		// lookups find it.
		Vector3 v = GetAreaPosition(1) + new Vector3(iTeamIndex == 0 ? -25f : 25f, 0f, (iSlot - 2) * 5f);
		SpawnPoint sp = MakeSpawnPoint(iSlot, 1, iTeamIndex, v);
		sp.bPlayerStart = true;
		return sp;
	}

	public SpawnPoint FindSpawnPoint(int iIndex)
	{
		// Player start points are skipped, and the first match in list order wins.
		List<SpawnPoint>[] lists = { ListSpawnPoints, ListEnemySpawnPoints, ListFriendSpawnPoints };
		foreach (List<SpawnPoint> list in lists)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				if (!list[i].bPlayerStart && list[i].Index == iIndex)
				{
					return list[i];
				}
			}
		}
		// AreaIndex −1 marks a made-up point, for which InitEnemies computes its own position.
		return MakeSpawnPoint(iIndex, -1, 1, GetAreaPosition(1) + new Vector3(15f, 0f, 0f));
	}

	protected virtual void InitUnits()
	{
		InitUnitsByDeck();
	}

	protected Unit CreateUnit(string strName, ResCreature res)
	{
		GameObject obj = Instantiate(UnitPrefab) as GameObject;
		obj.name = strName;
		obj.SetActive(true);
		// The tower type wins over class; healing, summoning and mixed support classes get
		// Unit_Healer, and all others a plain Unit.
		if (res.CharType == ResCreature.eCharacterType.TDBoss_Tower)
		{
			return obj.AddComponent<Unit_Tower>();
		}
		if (res.Class == ResCreature.eClassType.Support_Heal || res.Class == ResCreature.eClassType.Summon || res.Class == ResCreature.eClassType.Support_Mix)
		{
			return obj.AddComponent<Unit_Healer>();
		}
		return obj.AddComponent<Unit>();
	}

	//// 현재 덱의 영웅들로 아군 생성
	protected virtual void InitUnitsByDeck()
	{
		// Four deck slots; empty slots and heroes without resource data are skipped, which leaves
		// gaps in PlayerStartSlot but not in MyUnits.
		for (int i = 0; i < 4; ++i)
		{
			HeroInfo hero = Singleton<AccountInfo>.instance.GetHeroInfoFromCurrentDeckSlot(i);
			if (hero == null)
			{
				continue;
			}
			ResCreature res = ResouceManager.instance.GetRes(hero.ResID);
			if (res == null)
			{
				continue;
			}
			Unit ut = CreateUnit("MyUnit_" + i, res);
			SpawnPoint sp = FindPlayerStartPoint(i, 0);
			ut.PlayerStartSlot = i;
			// UnitIndex++ gives each unit a running index that is unique across all lists.
			ut.Init(UnitIndex++, hero.ResID, hero.Level, hero.Grade, hero.Enchant, hero.MedicineUseAtk, hero.MedicineUseDef, hero.MedicineUseHp,
				0, sp.AreaIndex, sp.Index, sp.transform.position, sp.transform.rotation, this, 0, 0f, hero);
			ListUnits.Add(ut);
			MyUnits.Add(ut);
			ut.Spawn(true);
			ut.SetHeroInfo(hero);
		}
	}

	//// 맵의 스폰 데이터로 적 생성 (첫 지역, 첫 웨이브만 바로 등장)
	protected virtual void InitEnemies()
	{
		for (int iArea = 1; iArea <= MaxArea; ++iArea)
		{
			List<SpawnData> listData = Singleton<SpawnManager>.instance.GetAreaSpawnData(iArea);
			for (int i = 0; i < listData.Count; ++i)
			{
				SpawnData data = listData[i];
				int iResID = data.UnitIndex;
				// A unit index of zero or less picks a random member of the spawn group; an empty
				// group yields 0 and the entry is skipped.
				if (iResID <= 0)
				{
					List<int> group = Singleton<SpawnManager>.instance.GetSpawnGroupList(data.UnitGroupIndex);
					iResID = group.Count > 0 ? group[Random.Range(0, group.Count)] : 0;
				}
				ResCreature res = iResID > 0 ? ResouceManager.instance.GetRes(iResID) : null;
				if (res == null)
				{
					continue;
				}
				SpawnPoint sp = FindSpawnPoint(data.SpawnPointIndex);
				Vector3 vPos = sp.transform.position;
				if (sp.AreaIndex < 0)
				{
					// Made-up points lay enemies out in rows of three: entry 4 gets x offset 15 +
					// 1 × 4 = 19 and z offset (1 − 1) × 5 = 0.
					vPos = GetAreaPosition(iArea) + new Vector3(15f + (i % 3) * 4f, 0f, (i / 3 - 1) * 5f);
				}
				Unit ut = CreateUnit("Enemy" + iArea + "_" + i, res);
				ut.Init(UnitIndex++, iResID, data.UnitLevel, res.Grade, res.Enchant, 0f, 0f, 0f, 1, iArea, data.SpawnPointIndex, vPos, sp.transform.rotation, this, data.Wave, data.SpawnTime, null);
				ListUnits.Add(ut);
				Enemies.Add(ut);
				// Only enemies of the current area in wave 0 with no delay appear now; the rest
				// wait for CompletedMoveArea, WakeUpCurrentAreaUnits or SpawnNextWave.
				ut.Spawn(iArea == CurrentArea && data.Wave == 0 && data.SpawnTime <= 0f);
			}
		}
	}

	//// 함께 싸울 친구 영웅 (버튼으로 불러낼 때까지 숨어 있음)
	protected virtual void InitMyFriends()
	{
		for (int i = 0; i < Singleton<AccountInfo>.instance.battleFriends.Count; ++i)
		{
			FriendBattleInfo fbi = Singleton<AccountInfo>.instance.battleFriends[i];
			HeroInfo hero = fbi.heroInfo;
			ResCreature res = (hero != null) ? ResouceManager.instance.GetRes(hero.ResID) : null;
			if (res == null)
			{
				continue;
			}
			Unit ut = CreateUnit("MyFriend_" + i, res);
			// Friends start hidden at the origin; SpawnMyFriend moves each to its owner.
			ut.Init(UnitIndex++, hero.ResID, hero.Level, hero.Grade, hero.Enchant, hero.MedicineUseAtk, hero.MedicineUseDef, hero.MedicineUseHp,
				0, 0, 0, Vector3.zero, Quaternion.identity, this, 0, 0f, hero);
			ListUnits.Add(ut);
			MyFriends.Add(ut);
			ut.SetFriendInfo(fbi);
			ut.SetHeroInfo(hero);
			ut.Spawn(false);
		}
	}

	/// <summary>
	/// Empty here, so AddMyHeros stays empty unless a subclass fills it.
	/// </summary>
	protected virtual void InitAddMyHeros()
	{
	}

	public virtual bool IsMyUnitSpawnRule(string UID)
	{
		return true;
	}

	//// 친구 영웅 소환 (일정 시간 동안 싸움)
	public virtual Unit SpawnMyFriend(int iIndex, Unit InOwner, float fDuration)
	{
		if (iIndex < 0 || iIndex >= MyFriends.Count || InOwner == null)
		{
			return null;
		}
		Unit ut = MyFriends[iIndex];
		// A friend that is already fighting is not summoned again; a dead or never-spawned one can
		// be.
		if (ut.bIsSpawned && !ut.bIsDied)
		{
			return null;
		}
		ut.SetOwner(InOwner);
		ut.SetPosition(InOwner.GetFeetPosition());
		ut.Spawn(true);
		ut.SetAutoPlay(true);
		AddUnitCurrentArea(ut);
		ut.AICtrl.ChangeState(AIController.State.FindTarget, true);
		// After fDuration seconds it is killed if still alive and removed from the area.
		StartCoroutine(DisappearAfter(ut, fDuration));
		return ut;
	}

	public virtual Unit SpawnAddMyHero(int iIndex, Unit InOwner, float fDuration)
	{
		if (iIndex < 0 || iIndex >= AddMyHeros.Count)
		{
			return null;
		}
		Unit ut = AddMyHeros[iIndex];
		if (InOwner != null)
		{
			ut.SetPosition(InOwner.GetFeetPosition());
		}
		ut.Spawn(true);
		AddUnitCurrentArea(ut);
		ut.AICtrl.ChangeState(AIController.State.FindTarget, true);
		// A duration of zero or less keeps the hero until it dies.
		if (fDuration > 0)
		{
			StartCoroutine(DisappearAfter(ut, fDuration));
		}
		return ut;
	}

	IEnumerator DisappearAfter(Unit ut, float fDuration)
	{
		yield return new WaitForSeconds(fDuration);
		// Units already dead are not killed twice; either way the unit leaves the area list and is
		// hidden.
		if (!ut.bIsDied)
		{
			ut.Died();
		}
		CurrentAreaUnits.Remove(ut);
		ut.gameObject.SetActive(false);
	}

	//// 현재 지역에서 싸우는 유닛
	public int GetUnitNum()
	{
		return CurrentAreaUnits.Count;
	}

	public Unit GetUnit(int iIndex)
	{
		// Indexes CurrentAreaUnits, not ListUnits.
		return CurrentAreaUnits[iIndex];
	}

	public virtual bool AddUnitCurrentArea(Unit ut)
	{
		// Null and duplicates are refused, so a unit appears in the area list once.
		if (ut == null || CurrentAreaUnits.Contains(ut))
		{
			return false;
		}
		CurrentAreaUnits.Add(ut);
		return true;
	}

	public int GetAliveUnitNum(int iTeamIndex)
	{
		int iCount = 0;
		for (int i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			Unit ut = CurrentAreaUnits[i];
			if (!ut.bIsDied && ut.bIsSpawned && ut.GetTeamIndex() == iTeamIndex)
			{
				++iCount;
			}
		}
		return iCount;
	}

	//// 아직 등장하지 않은 현재 지역의 적
	protected int GetPendingEnemyNum()
	{
		int iCount = 0;
		for (int i = 0; i < Enemies.Count; ++i)
		{
			// Counts unspawned, living enemies of this area, so an area is not cleared while later
			// waves or delayed spawns remain.
			if (Enemies[i].AreaIndex == CurrentArea && !Enemies[i].bIsSpawned && !Enemies[i].bIsDied)
			{
				++iCount;
			}
		}
		return iCount;
	}

	protected virtual void ChangeArea(int iAreaIndex)
	{
		CurrentArea = iAreaIndex;
		CurrentWave = 0;
		MaxWave = 0;
		CurrentAreaUnits.Clear();
		for (int i = 0; i < ListUnits.Count; ++i)
		{
			Unit ut = ListUnits[i];
			// MaxWave is taken from every enemy of the area, whether spawned, alive or dead.
			if (ut.GetTeamIndex() != 0 && ut.AreaIndex == iAreaIndex)
			{
				MaxWave = Mathf.Max(MaxWave, ut.Wave);
			}
			if (ut.bIsDied || !ut.bIsSpawned)
			{
				continue;
			}
			// Allies follow from area to area; enemies count only for their own area.
			if (ut.GetTeamIndex() == 0 || ut.AreaIndex == iAreaIndex)
			{
				CurrentAreaUnits.Add(ut);
			}
		}
		vCurretnAreaTriggerPos = GetAreaPosition(iAreaIndex);
	}

	public void ChangeStateAIContollers(AIController.State InState, int iTeamIndex = -1, bool bOnlyAlive = true, bool bForce = false)
	{
		for (int i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			Unit ut = CurrentAreaUnits[i];
			if ((bOnlyAlive && ut.bIsDied) || (iTeamIndex >= 0 && ut.GetTeamIndex() != iTeamIndex))
			{
				continue;
			}
			// Move and exit orders drop the unit's target and send it 10 left of the area
			// position, spread in z by start slot as the start points are.
			if (InState == AIController.State.MoveNextArea || InState == AIController.State.BattleExit)
			{
				ut.SetTargetUnit(null);
				ut.SetDestination(vCurretnAreaTriggerPos + new Vector3(-10f, 0f, (ut.PlayerStartSlot - 2) * 5f));
			}
			ut.AICtrl.ChangeState(InState, bForce);
		}
	}

	public bool CheckStateAIContollers(AIController.State InState, bool bOnlyMyUnits = true)
	{
		for (int i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			Unit ut = CurrentAreaUnits[i];
			// Dead and unspawned units, and by default enemies, are ignored; if none remain the
			// check is true.
			if (ut.bIsDied || !ut.bIsSpawned || (bOnlyMyUnits && ut.GetTeamIndex() != 0))
			{
				continue;
			}
			if (ut.AICtrl.state != InState)
			{
				return false;
			}
		}
		return true;
	}

	//// 웨이브/시간에 맞춰 적 등장, 쉬고 있는 유닛 깨우기
	protected void WakeUpCurrentAreaUnits()
	{
		// Time since the current wave started, compared with each enemy's ShouldSpawnTime.
		float fElapsed = Time.time - CurrentWaveStartTime;
		bool bWaveAlive = false;
		for (int i = 0; i < Enemies.Count; ++i)
		{
			Unit ut = Enemies[i];
			if (ut.AreaIndex != CurrentArea || ut.bIsDied)
			{
				continue;
			}
			if (!ut.bIsSpawned && ut.Wave == CurrentWave && ut.ShouldSpawnTime <= fElapsed)
			{
				ut.Spawn(true);
				AddUnitCurrentArea(ut);
			}
			if (ut.Wave == CurrentWave)
			{
				bWaveAlive = true;
			}
		}
		// Once nothing of the current wave is left alive, the next wave begins and its clock
		// restarts: wave 0 cleared with MaxWave 2 moves to wave 1.
		if (!bWaveAlive && CurrentWave < MaxWave)
		{
			++CurrentWave;
			CurrentWaveStartTime = Time.time;
		}
		for (int i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			Unit ut = CurrentAreaUnits[i];
			if (ut.bIsDied || !ut.bIsSpawned || ut.AICtrl == null)
			{
				continue;
			}
			AIController.State s = ut.AICtrl.state;
			// Idle units are sent back to target search.
			if (s == AIController.State.Wait || s == AIController.State.Ready || s == AIController.State.None)
			{
				ut.AICtrl.ChangeState(AIController.State.FindTarget);
			}
		}
	}

	/// <summary>
	/// Empty here; BattleBegin may pass a null trigger.
	/// </summary>
	protected virtual void UpdateCurrentAreaEnemies(AreaTrigger at)
	{
	}

	//// 한쪽이 전멸하면 true
	protected virtual bool UpdateAilveUnits()
	{
		// A win needs no living spawned enemy and none pending in this area, and the last area
		// gives WinMap. Enemies are checked before allies, so a mutual wipe counts as a win.
		if (GetAliveUnitNum(1) == 0 && GetPendingEnemyNum() == 0)
		{
			BattleMsg = (CurrentArea >= MaxArea) ? EBattleMsgState.WinMap : EBattleMsgState.AreaClear;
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

	IEnumerator UpdateBattleState()
	{
		BattleState running = BattleState.None;
		while (true)
		{
			// Only a change of battleState starts a routine; earlier routines are not stopped.
			if (battleState != running)
			{
				running = battleState;
				IEnumerator routine = GetStateRoutine(running);
				if (routine != null)
				{
					StartCoroutine(routine);
				}
			}
			yield return null;
		}
	}

	IEnumerator GetStateRoutine(BattleState state)
	{
		switch (state)
		{
		case BattleState.BattleWaiting: return BattleWaiting();
		case BattleState.BattleMoving: return BattleMoving();
		case BattleState.BattleReady: return BattleReady();
		case BattleState.BattleBegin: return BattleBegin();
		case BattleState.BattleWaitingEnd: return BattleWaitingEnd();
		case BattleState.BattleEnd: return BattleEnd();
		case BattleState.BattleExit: return BattleExit();
		case BattleState.MoveNextStage: return MoveNextStage();
		}
		return null;
	}

	protected void CompletedFadeIn()
	{
		CurrentBattleStartTime = Time.time;
		// Only the move off None happens here; a state that is already set is kept.
		if (battleState == BattleState.None)
		{
			battleState = BattleState.BattleWaiting;
		}
	}

	protected virtual IEnumerator BattleWaiting()
	{
		// The first area is entered without moving, and every unit waits half a second.
		ChangeArea(CurrentArea);
		ChangeStateAIContollers(AIController.State.Wait, -1);
		yield return new WaitForSeconds(0.5f);
		// The Ready routine starts on a later frame of the state loop, after CompletedMoveArea has
		// spawned the area's first wave.
		battleState = BattleState.BattleReady;
		CompletedMoveArea();
	}

	protected virtual IEnumerator BattleMoving()
	{
		// Past the last area the battle goes to exit.
		if (CurrentArea >= MaxArea)
		{
			battleState = BattleState.BattleExit;
			yield break;
		}
		ChangeArea(CurrentArea + 1);
		ChangeStateAIContollers(AIController.State.MoveNextArea, 0);
		float fStart = Time.time;
		// Polls every 0.3 s until all living allies report Wait, for at most 30 s.
		while (!CheckStateAIContollers(AIController.State.Wait) && Time.time - fStart < 30f)
		{
			yield return new WaitForSeconds(0.3f);
		}
		battleState = BattleState.BattleReady;
		CompletedMoveArea();
	}

	protected void CompletedMoveArea()
	{
		for (int i = 0; i < Enemies.Count; ++i)
		{
			Unit ut = Enemies[i];
			//// 도착한 지역의 첫 웨이브 등장
			if (ut.AreaIndex == CurrentArea && !ut.bIsDied && !ut.bIsSpawned && ut.Wave == 0 && ut.ShouldSpawnTime <= 0f)
			{
				// Enemies of the arrived area in wave 0 with no delay appear here.
				ut.Spawn(true);
			}
			if (ut.AreaIndex == CurrentArea && !ut.bIsDied && ut.bIsSpawned)
			{
				AddUnitCurrentArea(ut);
			}
		}
		if (cameraMover != null)
		{
			cameraMover.NextIndex = CurrentArea;
		}
	}

	protected virtual IEnumerator BattleReady()
	{
		// The start message's length, 1 s in this class, delays the fight.
		float fPlayTime = StartBattleMessage();
		yield return new WaitForSeconds(fPlayTime);
		ChangeStateAIContollers(AIController.State.FindTarget, -1);
		battleState = BattleState.BattleBegin;
	}

	protected virtual float StartBattleMessage()
	{
		UIBattleMessage.SetStartMsg(CurrentArea);
		return 1f;
	}

	protected virtual IEnumerator BattleBegin()
	{
		CurrentAreaBattleStartTime = Time.time;
		CurrentWaveStartTime = Time.time;
		AreaTrigger at = null;
		// The last trigger with this area index is used, or null if there is none.
		for (int i = 0; i < triggers.Length; ++i)
		{
			AreaTrigger temp = triggers[i].GetComponent<AreaTrigger>();
			if (temp != null && temp.AreaIndex == CurrentArea)
			{
				at = temp;
			}
		}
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
		// A 1 s pause after the result, before the message and the state change.
		yield return new WaitForSeconds(1f);
		battleState = BattleEndMsg();
	}

	protected virtual BattleState BattleEndMsg()
	{
		BattleState result = BattleState.BattleEnd;
		switch (BattleMsg)
		{
		case EBattleMsgState.AreaClear:
			ClientClearArea();
			UIBattleMessage.WinMesssage(string.Format(Localization.Get("MissionSuccess"), CurrentArea));
			break;
		case EBattleMsgState.WinMap:
			ClientClearArea();
			ClientClearMap();
			UIBattleMessage.LastWinMesssage(Localization.Get("MissionWin"));
			break;
		case EBattleMsgState.Failed:
			ClientFailedArea();
			UIBattleMessage.FailMesssage(Localization.Get("MissionFailed"));
			// Failure skips BattleEnd and goes straight to exit.
			result = BattleState.BattleExit;
			break;
		}
		// Reset so the next fight starts clean; LastBattleMsg keeps the result for BattleEnd.
		BattleMsg = EBattleMsgState.None;
		return result;
	}

	protected virtual IEnumerator BattleWaitingEnd()
	{
		yield break;
	}

	protected virtual IEnumerator MoveNextStage()
	{
		yield break;
	}

	//// 지역 클리어면 남은 웨이브나 다음 지역으로, 맵 클리어면 종료 요청
	protected virtual IEnumerator BattleEnd()
	{
		// On AreaClear, after 1 s the next wave fights if one can spawn, otherwise the battle
		// moves to the next area.
		if (LastBattleMsg != EBattleMsgState.WinMap)
		{
			yield return new WaitForSeconds(1f);
			battleState = SpawnNextWave() ? BattleState.BattleBegin : BattleState.BattleMoving;
			yield break;
		}
		yield return StartCoroutine(WaitMessageAndRequestEnd());
	}

	//// 현재 지역의 다음 웨이브 등장 (없으면 false)
	protected bool SpawnNextWave()
	{
		bool bSpawned = false;
		// Skips waves with nothing left to spawn: from wave 0 with MaxWave 3, an empty wave 1
		// moves on to wave 2. Returns false once MaxWave is reached without a spawn.
		while (!bSpawned && CurrentWave < MaxWave)
		{
			++CurrentWave;
			for (int i = 0; i < Enemies.Count; ++i)
			{
				Unit ut = Enemies[i];
				if (ut.AreaIndex == CurrentArea && ut.Wave == CurrentWave && !ut.bIsDied && !ut.bIsSpawned)
				{
					ut.Spawn(true);
					AddUnitCurrentArea(ut);
					bSpawned = true;
				}
			}
		}
		return bSpawned;
	}

	protected virtual IEnumerator BattleExit()
	{
		ChangeStateAIContollers(AIController.State.Wait, -1);
		yield return StartCoroutine(WaitMessageAndRequestEnd());
	}

	IEnumerator WaitMessageAndRequestEnd()
	{
		float fStart = Time.time;
		// Polls every 0.2 s for the message to finish, for at most 5 s.
		while (UIBattleMessage != null && !UIBattleMessage.bMsgFinish && Time.time - fStart < 5f)
		{
			yield return new WaitForSeconds(0.2f);
		}
		if (!bRequestedEnd)
		{
			bRequestedEnd = true;
			RequestStoryModeEnd();
		}
	}

	protected virtual void ClientClearArea()
	{
		ClientGainedExp();
		ClientGainedGold();
	}

	protected virtual void ClientClearMap()
	{
		ClearArea = MaxArea;
	}

	protected virtual void ClientFailedArea()
	{
		// A failure in area 3 reports 2 cleared areas.
		ClearArea = CurrentArea - 1;
	}

	//// 지역 클리어 경험치 : 시작 요청에서 받은 레벨업 정보 적용
	protected void ClientGainedExp()
	{
		WebProtocol_StoryMode_Start ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start)) as WebProtocol_StoryMode_Start;
		if (ptc == null)
		{
			return;
		}
		// Level-ups for this area from the start response are added to the allied units with
		// matching hero UIDs.
		List<LevelUPElement> list = ptc.GetLevelUPHeroes(CurrentArea);
		for (int i = 0; list != null && i < list.Count; ++i)
		{
			for (int j = 0; j < MyUnits.Count; ++j)
			{
				if (MyUnits[j].heroInfo != null && MyUnits[j].heroInfo.UID == list[i].UID && list[i].LevelUP > 0)
				{
					MyUnits[j].Level += list[i].LevelUP;
				}
			}
		}
	}

	protected void ClientGainedGold()
	{
		WebProtocol_StoryMode_Start ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start)) as WebProtocol_StoryMode_Start;
		int iGold = 0;
		// gainedGold is indexed by area minus one, so area 2 reads gainedGold[1]; missing or
		// unparseable entries add 0.
		if (ptc != null && ptc.gainedGold != null && CurrentArea - 1 < ptc.gainedGold.Length && CurrentArea >= 1)
		{
			int.TryParse(ptc.gainedGold[CurrentArea - 1], out iGold);
		}
		GainedGold += iGold;
		UIBattleMessage.SetGoldGain(GainedGold);
	}

	//// 스토리 모드 종료 요청
	protected virtual void RequestStoryModeEnd()
	{
		WebProtocol_StoryMode_End ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_End)) as WebProtocol_StoryMode_End;
		if (ptc == null)
		{
			// Without a protocol object the end runs as a success, with error code 0.
			NetworkCallback_EndStoryMode(0);
			return;
		}
		ptc.clearArea = ClearArea.ToString();
		// The same callback serves success and failure and tells them apart by error code.
		ptc.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
	}

	protected virtual void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if (iErrorCode != 0)
		{
			// Any nonzero code shows a message box whose confirm returns to the lobby.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		WebProtocol_StoryMode_End ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_End)) as WebProtocol_StoryMode_End;
		if (ptc != null)
		{
			// Only the first gained hero is shown; equipment is shown only when no hero was
			// gained.
			if (ptc.gainedHeroes.Count > 0)
			{
				UIBattleResult.SetTakeHero(Singleton<AccountInfo>.instance.GetHero(ptc.gainedHeroes[0]));
			}
			else if (ptc.gainedEquipments.Count > 0)
			{
				UIBattleResult.SetTakeItem(Singleton<AccountInfo>.instance.GetItemByUID(ptc.gainedEquipments[0]));
			}
		}
		if (PopupUI_Tutorial.IsTutorial())
			RequestTutorialStep();
		else
			UIBattleMessage.EndGame();
	}

	void MessageBoxCallback_ReturnLobby(bool bResult)
	{
		ReturnLobby();
	}

	protected void RequestTutorialStep()
	{
		Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate));
		UIBattleMessage.EndGame();
	}

	public void ReturnLobby()
	{
		// Stops the battle coroutines and restores normal time scale before the Loading scene
		// loads.
		StopAllCoroutines();
		Time.timeScale = 1f;
		Utility.Game.PoolClear();
		LoadingController.SetLoadSceneInfo(null);
		Application.LoadLevel("Loading");
	}

	public bool PressBackKey()
	{
		return UIBattleResult != null && UIBattleResult.PressBackKey();
	}

	//// 일반 공격 / 스킬 공격 데미지 계산
	public virtual void Attack(Unit Attacker, Unit Victim, Skill sk, float fFrequency = 1f)
	{
		if (Attacker == null || Victim == null || Victim.bIsDied)
		{
			return;
		}
		if (Attacker.GetTeamIndex() == 0)
		{
			++TotAttackCount;
		}
		float fDefSumLevel;
		// fDefSumLevel comes out of the basic damage calculation and is passed on to TakeDamage.
		float fDamage = Utility.Game.GetBasicD(Attacker, Victim, out fDefSumLevel) * fFrequency;
		bool IsCritical = false;
		// When a skill computes its own damage and returns true, its critical result stands.
		// Otherwise the critical hit rolls per mille, so a rate of 150 hits on 150 of 1000 rolls,
		// or 15%.
		if (sk == null || !sk.CalcSkillDamage(Attacker, Victim, ref fDamage, ref IsCritical))
		{
			IsCritical = Random.Range(0, 1000) < Attacker.GetCriticalRate();
			if (IsCritical)
			{
				fDamage *= Attacker.GetCriticalDamageRate();
			}
		}
		//// 회피 (DodgeRate 1000분율)
		if (sk == null && Attacker.bIsBlind && Random.Range(0, 1000) < 500)
		{
			// A blinded attacker's plain attack misses on rolls 0–499 of 0–999, which is half the
			// time.
			fDamage = 0;
		}
		// Buffs are copied first, so both loops use the buffs present when the attack began.
		List<Skill> skills = new List<Skill>(Attacker.Buffer);
		for (int i = 0; i < skills.Count; ++i)
		{
			skills[i].PreAttack(Attacker, Victim, ref fDamage, ref IsCritical, sk);
		}
		// Damage and the critical flag pass by ref through the pre-hooks, TakeDamage and the
		// post-hooks, in that order.
		Victim.TakeDamage(Attacker, ref fDamage, ref IsCritical, sk, fDefSumLevel, false);
		for (int i = 0; i < skills.Count; ++i)
		{
			skills[i].PostAttack(Attacker, Victim, ref fDamage, ref IsCritical, sk);
		}
	}

	//// 범위 공격
	public void AttackRadius(Unit Attacker, Skill sk, Vector3 vCenter, float fRadius, float fFrequency = 1f)
	{
		// Victims are collected before any hit, so deaths during the attacks do not change the
		// scan. Distance is measured on the ground plane plus the victim's radius: radius 3
		// reaches a victim of radius 1 up to 4 units away.
		List<Unit> victims = new List<Unit>();
		for (int i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			Unit ut = CurrentAreaUnits[i];
			if (!ut.bIsDied && ut.bIsSpawned && ut.GetTeamIndex() != Attacker.GetTeamIndex())
			{
				Vector3 v = ut.GetFeetPosition() - vCenter;
				v.y = 0;
				if (v.magnitude <= fRadius + ut.GetRadius())
				{
					victims.Add(ut);
				}
			}
		}
		for (int i = 0; i < victims.Count; ++i)
		{
			Attack(Attacker, victims[i], sk, fFrequency);
		}
	}

	public virtual void DiedCallback(Unit Attacker, Unit Victim)
	{
	}

	public float GetGlobalCoolTime(int iTeamIndex)
	{
		// Out-of-range teams are clamped, so team 5 reads the enemy slot.
		return GlobalCoolTime[Mathf.Clamp(iTeamIndex, 0, GlobalCoolTime.Length - 1)];
	}

	public float GetGlobalCoolDownEndTime(int iTeamIndex)
	{
		return GlobalCoolDownEndTime[Mathf.Clamp(iTeamIndex, 0, GlobalCoolDownEndTime.Length - 1)];
	}

	public void StartGlobalCoolDown(int iTeamIndex, float fCoolTime)
	{
		// A cool time of zero or less leaves the current cooldown as it is.
		if (fCoolTime <= 0)
		{
			return;
		}
		int i = Mathf.Clamp(iTeamIndex, 0, GlobalCoolTime.Length - 1);
		GlobalCoolTime[i] = fCoolTime;
		GlobalCoolDownEndTime[i] = Time.time + fCoolTime;
	}

	public void SetAutoPlay(bool bAuto)
	{
		for (int i = 0; i < MyUnits.Count; ++i)
		{
			MyUnits[i].SetAutoPlay(bAuto);
		}
	}

	public void SetAutoPlay(int iIndex, bool bAuto)
	{
		if (iIndex >= 0 && iIndex < MyUnits.Count)
		{
			MyUnits[iIndex].SetAutoPlay(bAuto);
		}
	}

	//// 자동 전투 : 아군 전체가 스스로 목표를 찾아 싸움
	public void SetAutoBattle(bool bAuto)
	{
		SetAutoPlay(bAuto);
		// During a fight, allies are also sent to target search at once.
		if (bAuto && battleState == BattleState.BattleBegin)
		{
			ChangeStateAIContollers(AIController.State.FindTarget, 0);
		}
	}

	/// <summary>
	/// This mode offers no revive popup.
	/// </summary>
	public virtual UIBattleReviveInAntique GetRevivePopup()
	{
		return null;
	}
}
