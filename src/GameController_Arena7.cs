/*
 * Runs a five-minute arena match between the player's deck and an enemy deck taken from the arena
 * start protocol. Each side's first five deck slots start on the field in formation cells, and
 * later slots wait as reserves. Each death calls SpawnNextUnit to bring in the next reserve at the
 * victim's feet, and calls KilledMessage to update the encrypted kill counts and the kill feed.
 * The coroutines move from BattleWaiting to BattleReady to BattleBegin through battleState.
 * BattleBegin runs the retargeting loops until UpdateAilveUnits reports a win, a loss or a
 * timeout, and then picks the end state.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class GameController_Arena7 : GameController
{
	/// <summary>
	/// Size of one formation cell in world units for each side. A starter's x is base.x + XPer *
	/// column and its z is base.z + ZPer * row, so the two grids grow in opposite directions.
	/// Example: enemy cell (1, 2) gives x = -128 + 14 = -114 and z = 78 - 28 = 50.
	/// </summary>
	protected const float AllyXPer = -14.0f;
	protected const float AllyZPer = 14.0f;
	protected const float EnemyXPer = 14.0f;
	protected const float EnemyZPer = -14.0f;
	/// <summary>
	/// Deck slots 0 to 4 start on the field. Slots 5 and up are reserves that come in one at a time
	/// as units die.
	/// </summary>
	protected const int StartPartyNum = 5;
	/// <summary>
	/// The value 0.1 has two uses here. It is the HP fraction at or below which rangers focus a
	/// unit, and it is also the wait in seconds for several polling loops.
	/// </summary>
	private const float LowHealthRate = 0.1f;
	/// <summary>
	/// Length of the countdown that UpdateTime starts in BattleReady.
	/// </summary>
	private const int TotalMinutes = 5;

	/// <summary>
	/// Bookkeeping for one unit, kept in the order of non-empty deck slots. BattleBegin sets each
	/// unit's SpawnPointIndex to its index in these lists, so KilledMessage can find the record
	/// from a Unit.
	/// </summary>
	public class SUnitInfo
	{
		/// <summary>
		/// Kills scored by this unit. It indexes ConsKill for bonus gold and is passed to the
		/// result screen.
		/// </summary>
		public int KillCount;
		/// <summary>
		/// Attacker covers the melee deal and assassin classes, and Ranger covers the three ranged
		/// classes. Every other class gets None and is skipped by both retargeting loops.
		/// </summary>
		public enum EType
		{
			None,
			Attacker,
			Ranger
		}
		public EType type;
		/// <summary>
		/// The Time.time after which the unit may roll for a retarget again. It starts at 0, so the
		/// first check passes at once.
		/// </summary>
		public float fChangeSec;
		public Unit ut;
		/// <summary>
		/// Set once this unit's death has been scored. A later death report for the same record
		/// adds no further kill.
		/// </summary>
		public bool bKilled;
		/// <summary>
		/// Original deck slot index. Comparing it with StartPartyNum separates starters from
		/// reserves, even after PlayerStartSlot is reassigned.
		/// </summary>
		public int SpawnOrder;
		public SUnitInfo(Unit InUt, float t, EType InType, int InSpawnOrder)
		{
			ut = InUt;
			fChangeSec = t;
			type = InType;
			SpawnOrder = InSpawnOrder;
		}
	}

	/// <summary>
	/// Copied from the start protocol. It switches the win and fail texts, makes bonus gold zero,
	/// and picks which end protocol is sent.
	/// </summary>
	private bool bIsFriendBattle;

	/// <summary>
	/// Holds only non-empty deck slots, so a list index can differ from the deck slot when slots
	/// are empty.
	/// </summary>
	public List<SUnitInfo> MyUnitsInfo = new List<SUnitInfo>();
	public List<SUnitInfo> EnemysInfo = new List<SUnitInfo>();

	/// <summary>
	/// Origin of each side's formation grid. Only x and z are used, and the y of the looked-up
	/// spawn point is kept.
	/// </summary>
	protected Vector3 AllyBase = new Vector3(-7.0f, 3.5f, 22.0f);
	protected Vector3 EnemyBase = new Vector3(-128.0f, 3.5f, 78.0f);

    protected PlayerController_Arena7 ArenaPC;
	/// <summary>
	/// Plain copies refreshed on every get and set of the kill count properties. The values
	/// actually read always come from the CryptoFloat fields.
	/// </summary>
	protected float AllyKillCount_Display;
	protected float EnemyKillCount_Display;
	/// <summary>
	/// True while the countdown runs. UpdateTime returns early if it is already true, so only one
	/// countdown can run at a time. Clearing it makes the running countdown stop.
	/// </summary>
	protected bool bStartCount = false;
	protected TimeSpan RemainTime = new TimeSpan();
    protected UILabel LbTimer = null;
	private WebProtocol_ArenaEnd ArenaEndPtc = null;
	private WebProtocol_ArenaStart ArenaStartPtc = null;
	private UIBattleArenaStartInfo UIArenaStart = null;

	/// <summary>
	/// Index in EnemysInfo of the next reserve to bring in. It starts at the number of units placed
	/// on the field at setup.
	/// </summary>
	protected int EnemySpawnedCount = 0;
	protected int AllySpawnedCount = 0;

	/// <summary>
	/// Number of units on the field at start, counting reserves moved into empty starter slots.
	/// SpawnNextUnit subtracts it to find the waiting-icon index.
	/// </summary>
	protected int AllyStartPartyNum;
	protected int EnemyStartPartyNum;
	/// <summary>
	/// Reused for the chat lines. Each use resets Length to 0 after reading the text.
	/// </summary>
	private StringBuilder sb = new StringBuilder();
	/// <summary>
	/// Reading the value also refreshes AllyKillCount_Display.
	/// </summary>
	public float AllyKillCount
	{
		get
		{
			AllyKillCount_Display = encAllyKillCount.value;
			return encAllyKillCount.value;
		}
		set
		{
			encAllyKillCount.value = value;
			AllyKillCount_Display = value;
		}
	}
	protected CryptoFloat encAllyKillCount = new CryptoFloat("ArenaAllyKillCount");

	public float EnemyKillCount
	{
		get
		{
			EnemyKillCount_Display = encEnemyKillCount.value;
			return encEnemyKillCount.value;
		}
		set
		{
			encEnemyKillCount.value = value;
			EnemyKillCount_Display = value;
		}
	}
	protected CryptoFloat encEnemyKillCount = new CryptoFloat("ArenaEnemyKillCount");

	/// <summary>
	/// Gold multiplier chosen by the attacker's kill count before the current kill. Index 0 gives
	/// 1x and index 3 gives 1.7x. There are seven entries, for counts 0 to 6.
	/// </summary>
	private float[] ConsKill = new float[]{1f, 1.2f, 1.4f, 1.7f, 2f, 2.5f, 3f};
	/// <summary>
	/// Chance out of 1000 given to IsInRandom when a unit's retarget timer runs out. Init replaces
	/// these values with game settings or its own fallbacks.
	/// </summary>
	private int MeleeChangeRate = 330;
	private int RangeChangeRate = 160;
	/// <summary>
	/// Centre of the random retarget interval. Random.Range on floats picks a time up to one second
	/// either side of it.
	/// </summary>
	private float MeleeChangedSeconds = 7;
	private float RangeChangedSeconds = 5;
	//===========================================================================================================================================
	//===========================================================================================================================================
	// Initialize
	//===========================================================================================================================================
	//===========================================================================================================================================
	void Awake()
	{
		Init();
	}

	protected override void Init()
	{
		// A game setting is used only when it is positive. Otherwise Init's fallback applies,
		// which differs from the field initializer. Example: ArenaHeroMeleeRate 0 gives 500, a 50%
		// chance per roll.
		MeleeChangeRate = (Utility.Game.ArenaHeroMeleeRate > 0) ?  Utility.Game.ArenaHeroMeleeRate : 500;
		RangeChangeRate = (Utility.Game.ArenaHeroRangeRate > 0) ?  Utility.Game.ArenaHeroRangeRate : 330;
		MeleeChangedSeconds = (Utility.Game.ArenaHeroMeleeSeconds > 0) ?  Utility.Game.ArenaHeroMeleeSeconds : 5;
		RangeChangedSeconds = (Utility.Game.ArenaHeroRangeSeconds > 0) ?  Utility.Game.ArenaHeroRangeSeconds : 3;

		MaxDmgPoint = 0.0f;
		MaxHealPoint = 0.0f;
		TotAttackCount = 0;

		// Must run first, because InitBattleMessage and InitEnemies read ArenaStartPtc.
		SetUsingProtocol();

		Unit.ActiveSkillCount = 2;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Singleton<UnitInfoHUDManager>.instance.Dummy();
		Singleton<UnitDamageHUDManager>.instance.Dummy();

		InitEffect();
		// Both global cooldown slots start as ready at the current time, with zero cool time.
		GlobalCoolDownEndTime = new float[2];
		GlobalCoolDownEndTime[0] = Time.time;
		GlobalCoolDownEndTime[1] = Time.time;

		GlobalCoolTime = new float[2];
		GlobalCoolTime[0] = 0.0f;
		GlobalCoolTime[1] = 0.0f;

		InitSpawnPoints();
		InitUnits();

		// CurrentArea is 1 here. StartBattleMessage plays the intro only while CurrentArea is
		// below 2.
		CurrentArea = 1;
		UnitIndex = 0;
		// A negative index means no spawn data is selected yet, so entry 0 is selected before the
		// enemies are built.
		if(Singleton<SpawnManager>.instance.iCurrentIndex < 0) Singleton<SpawnManager>.instance.SetSpawnData(0);
		// Enemies are built before InitBattleMessage, which clears the enemy hero entries in the
		// start protocol that GetHeroInfo reads for team 1.
		InitEnemies();

		cameraMover = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraMover>();
		triggers = GameObject.FindGameObjectsWithTag("AreaTrigger");

		// Creates the screen changer, parents it under the UI camera and anchors it to that
		// camera.
		GameObject ScreenChangerObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity);
		GameObject Camera = GameObject.Find("UICamera");
		ScreenChangerObj.transform.parent = Camera.transform;
		ScreenChangerObj.transform.localScale = Vector3.one;
		UIAnchor UiAnchor = ScreenChangerObj.GetComponent<UIAnchor>();
		UiAnchor.uiCamera = Camera.GetComponent<UnityEngine.Camera>();
		screenChanger = ScreenChangerObj.GetComponentInChildren<ScreenChanger>(); 

		InitBattleMessage();

		// Preloads two copies each of the two effects that ArenaSpawn plays on every reserve
		// spawn.
		Singleton<EffectPool>.instance.ForcePrecache(1075, 2);
		Singleton<EffectPool>.instance.ForcePrecache(1076, 2);

		ArenaPC = GetComponent<PlayerController_Arena7>();

		GameObject EventCam = GameObject.FindGameObjectWithTag("UICamera").gameObject;
        // This label receives the countdown text written by UpdateTime.
        LbTimer = EventCam.transform.FindChild("Anchor_Top/Panel/LbDesc").GetComponent<UILabel>();
	}

	protected virtual void SetUsingProtocol()
	{
        // Both protocol objects are fetched once and kept, and later steps write results into
        // ArenaEndPtc.
        ArenaEndPtc = (WebProtocol_ArenaEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnd));
		ArenaStartPtc = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));

		bIsFriendBattle = ArenaStartPtc.bIsFriendBattle;
	}

	protected override void InitBattleMessage()
	{
		// 결과 메시지 관련
		Transform BattleMsgCamAnchor = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;
		Transform NormalAnchor = BattleMsgCamAnchor.transform.FindChild("BattleMsgNormalAnchor");
		UIBattleMessage = NormalAnchor.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
		UIBattleMessage.InitUI();
		UIBattleResult = UIBattleMessage.InitArenaBattleMode();

		// 게임 시작 메시지
		GameObject ArenaStart = (GameObject)Instantiate(Resources.Load("Prefabs/UI/PnBattleArenaStart"), Vector3.zero, Quaternion.identity);
		ArenaStart.transform.parent = NormalAnchor;
		// Scales the panel for screens whose shape differs from an 800x450 layout. ResAspect =
		// height / 450 and fScale = width / (800 * ResAspect). Example: 1920x1080 gives 2.4 and
		// 1.0, and 2400x1080 gives 1.25.
		ArenaStart.transform.localPosition = new Vector3(800, 20, 0);
		ArenaStart.transform.localScale = Vector3.one;
		
		float ResAspect = Screen.height / 450f; 
		float fScale = Screen.width / (800f * ResAspect);
		Vector3 MaxScale = ArenaStart.transform.localScale;
		MaxScale *= fScale;
		ArenaStart.transform.localScale = MaxScale;

		UIArenaStart = ArenaStart.GetComponent<UIBattleArenaStartInfo>();
		UIArenaStart.InitUI(this, UIBattleMessage);

		// Runs after UIArenaStart.InitUI. It clears the existence flags and hero entries for every
		// enemy slot in the start protocol.
		for(int i = 0; i < ArenaStartPtc.EnemyHerosInfo.Length; i++)
		{
			ArenaStartPtc.bExistHeros[i] = false;
			ArenaStartPtc.EnemyHerosInfo[i] = null;
		}
	}

	/// <summary>
	/// Counts down from TotalMinutes, showing MM:SS once per second: 05:00, then 04:59, and so on.
	/// At zero it writes "00:00" and ends. UpdateAilveUnits then sees RemainTime at or below zero
	/// and ends the battle as a timeout.
	/// </summary>
	protected IEnumerator UpdateTime()
	{
		if (bStartCount)
			yield break;
		
		RemainTime = new TimeSpan(0, TotalMinutes, 0);
		bStartCount = true;
		while(true)
		{
			if (!bStartCount)
				yield break;

			if (RemainTime <= TimeSpan.Zero)
			{
                LbTimer.text = "00:00";
				yield break;
			}

			// The shared builder is cleared before and after use, because other methods reuse it.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("{0:D2}:{1:D2}", RemainTime.Minutes, RemainTime.Seconds);
			LbTimer.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;

			// One second is subtracted before each wait of one second.
			RemainTime = RemainTime.Subtract(new TimeSpan(0, 0, 1));

			yield return new WaitForSeconds(1.0f);
		}
	}

	// 자기팀
	protected override void InitUnits()
	{
		InitUnitsByDeck();
	}

	// 상대팀
	protected override void InitEnemies()
	{
		// Builds the enemy side in the same way as InitUnitsByDeck. The loop bound is the length
		// of the player's deck 4, and it is used for both sides.
		int iTotalDiedEnemies = 0;
		Stack<int> DiedEnemiesStack = new Stack<int>();
		for (int i = 0; i < Singleton<AccountInfo>.instance.GetDeckInfo(4).Length; ++i)
		{
			HeroInfo EnemyInfo = GetHeroInfo(1, i);
			// An empty starter slot is remembered so a reserve can fill it, and it is scored after
			// the loop. An empty reserve slot adds one kill to the ally count at once.
			if(EnemyInfo == null)
			{
				if (i < GameController_Arena7.StartPartyNum)
				{
					iTotalDiedEnemies++;
					DiedEnemiesStack.Push(i);
				}
                else
                {
					AllyKillCount += 1;
                }
                continue;
            }

			GameObject UnitObject = Instantiate(UnitPrefab) as GameObject;
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("Enemy{0}", i);
			UnitObject.name = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			ResCreature res = ResouceManager.instance.GetRes(EnemyInfo.ResID);
			Unit Enemy = null;
			// Healing, summon and mixed support classes get the Unit_Healer component, and all
			// other classes get Unit.
			if(res.Class == ResCreature.eClassType.Support_Heal ||
				res.Class == ResCreature.eClassType.Summon ||
				res.Class == ResCreature.eClassType.Support_Mix)
			{
				Enemy = UnitObject.AddComponent<Unit_Healer>();
			}
			else
			{
				Enemy = UnitObject.AddComponent<Unit>();
			}

			// Reserves are initialised with spawn point -1 at the origin and spawned later with
			// Spawn(false). Starters use a start point that is moved to their formation cell
			// first.
			if (i >= StartPartyNum)
			{
				Enemy.Init(UnitIndex++, EnemyInfo.ResID, EnemyInfo.Level, EnemyInfo.Grade, EnemyInfo.Enchant, EnemyInfo.MedicineUseAtk, EnemyInfo.MedicineUseDef, EnemyInfo.MedicineUseHp, (int)Unit.eTeam.Hostile, 1, -1, Vector3.zero, Quaternion.identity, this, 0, 0, null);
			}
			else
			{
				// The shared SpawnPoint transform is moved before Init, so Init reads the
				// formation position rather than the scene position.
				SpawnPoint SpawnPoint = FindPlayerStartPoint(i, (int)Unit.eTeam.Hostile);
				Vector2 vMatrixIndex = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex(i, GetFormation((int)Unit.eTeam.Hostile));
				SpawnPoint.transform.position = new Vector3(EnemyBase.x + (EnemyXPer * vMatrixIndex.x), SpawnPoint.transform.position.y, EnemyBase.z + (EnemyZPer * vMatrixIndex.y));
				Enemy.Init(UnitIndex++, EnemyInfo.ResID, EnemyInfo.Level, EnemyInfo.Grade, EnemyInfo.Enchant, EnemyInfo.MedicineUseAtk, EnemyInfo.MedicineUseDef, EnemyInfo.MedicineUseHp, (int)Unit.eTeam.Hostile, 1, SpawnPoint.Index, SpawnPoint.transform.position, SpawnPoint.gameObject.transform.rotation, this, 0, 0, null);
			}
			Enemy.PlayerStartSlot = i;
        	ListUnits.Add(Enemy);
        	Enemies.Add(Enemy);

			SUnitInfo.EType eType;
			if ((Enemy.ClassType == ResCreature.eClassType.Melee_Deal) || (Enemy.ClassType == ResCreature.eClassType.Melee_Assassin))
				eType = SUnitInfo.EType.Attacker;
			else if ((Enemy.ClassType == ResCreature.eClassType.Ranged_Explosion) ||
					 (Enemy.ClassType == ResCreature.eClassType.Ranged_Magic) ||
					 (Enemy.ClassType == ResCreature.eClassType.Ranged_Piercing))
				eType = SUnitInfo.EType.Ranger;
			else
				eType = SUnitInfo.EType.None;


			// Every unit gets the skill resource 50007, active, and its side's formation skill,
			// inactive. Both are added to its AutoSkills.
			ResSkill res_skill = ResouceManager.instance.GetResSkill(50007);
			if(res_skill != null)
			{
				GameObject inner_gamecontroller = new GameObject("Skill_Herobattle_all_Enemy");
				Skill skill_entity = inner_gamecontroller.AddComponent(res_skill.ClassName) as Skill;
				skill_entity.Init(res_skill, string.Empty, Enemy, this);
				Enemy.AutoSkills.Add(skill_entity);
				skill_entity.gameObject.SetActive(true);
			}

			res_skill = ResouceManager.instance.GetResSkill(Singleton<ArenaFormationTable>.instance.GetFormationSkillIndex(GetFormation((int)Unit.eTeam.Hostile)));
			if(res_skill != null)
			{
				GameObject inner_gamecontroller = new GameObject("Skill_Formation_Enemy");
				Skill skill_entity = inner_gamecontroller.AddComponent(res_skill.ClassName) as Skill;
				skill_entity.Init(res_skill, string.Empty, Enemy, this);
				Enemy.AutoSkills.Add(skill_entity);
				skill_entity.gameObject.SetActive(false);
			}

			if(i >= StartPartyNum) Enemy.Spawn(false);
			else Enemy.Spawn(true);
			Enemy.SetHeroInfo(EnemyInfo);
			// Records are appended only for real units, so EnemysInfo indices follow the non-empty
			// slots in order.
			EnemysInfo.Add(new SUnitInfo(Enemy, 0f, eType, i));
		}

		// Empty starter slots are filled with the earliest reserves, in stack order. Example:
		// slots 1 and 3 are empty and slots 5 and 6 hold reserves. The count drops to 3, slot 5's
		// unit takes slot 3, slot 6's unit takes slot 1, and the count returns to 5. These
		// reserves are only placed here; InitDiedStarterUnit spawns them in BattleReady.
		EnemyStartPartyNum = StartPartyNum - iTotalDiedEnemies;
		if(EnemyStartPartyNum < StartPartyNum)
		{
			for(int i = 0; i < EnemysInfo.Count; ++i)
			{
				if(EnemysInfo[i].SpawnOrder >= StartPartyNum)
				{
					if(DiedEnemiesStack.Count > 0)
					{
						EnemysInfo[i].ut.PlayerStartSlot = DiedEnemiesStack.Pop();
						SpawnPoint SpawnPoint = FindPlayerStartPoint(0, (int)Unit.eTeam.Hostile);
						Vector2 vMatrixIndex = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex(EnemysInfo[i].ut.PlayerStartSlot, GetFormation((int)Unit.eTeam.Hostile));
						SpawnPoint.transform.position = new Vector3(EnemyBase.x + (EnemyXPer * vMatrixIndex.x), SpawnPoint.transform.position.y, EnemyBase.z + (EnemyZPer * vMatrixIndex.y));
						EnemysInfo[i].ut.SetPosition(SpawnPoint.transform.position);
						EnemysInfo[i].ut.SetRotation(SpawnPoint.transform.rotation);
						++EnemyStartPartyNum;
					}
				}
			}
		}

		// Continuing that example, EnemysInfo holds 3 starters and 2 moved reserves, so a count of
		// 5 already points past the moved reserves. A unit in deck slot 7 would sit at index 5 and
		// would be the next one SpawnNextUnit brings in.
		EnemySpawnedCount = EnemyStartPartyNum;

		// Each unfilled starter slot is a kill for the allies, and the total is capped at
		// GetMaxGameScore.
		AllyKillCount += iTotalDiedEnemies;
		AllyKillCount = Mathf.Min(GetMaxGameScore(), AllyKillCount);
	}

	//===========================================================================================================================================
	//===========================================================================================================================================
	// Init Player & Enemy Units
	//===========================================================================================================================================
	//===========================================================================================================================================

	protected override void InitUnitsByDeck()
	{
		// Mirrors InitEnemies for the player's deck. Here the stack and counter track the player's
		// own empty starter slots, and those slots score for the enemy side.
		int iTotalDiedEnemies = 0;
		Stack<int> DiedEnemiesStack = new Stack<int>();
		for (int i = 0; i < Singleton<AccountInfo>.instance.GetDeckInfo(4).Length; ++i)
		{
			HeroInfo DeckHero = GetHeroInfo(0, i);
			if(DeckHero == null)
			{
				if (i < GameController_Arena7.StartPartyNum)
				{
					++iTotalDiedEnemies;
					DiedEnemiesStack.Push(i);
				}
				else
				{
					EnemyKillCount += 1;
				}
				continue;
			}

			GameObject UnitObject = Instantiate(UnitPrefab) as GameObject;
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("MyUnit{0}", i);
			UnitObject.name = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			ResCreature res = ResouceManager.instance.GetRes(DeckHero.ResID);
			Unit DeckUnit = null;
			if(res.Class == ResCreature.eClassType.Support_Heal ||
				res.Class == ResCreature.eClassType.Summon ||
				res.Class == ResCreature.eClassType.Support_Mix)
			{
				DeckUnit = UnitObject.AddComponent<Unit_Healer>();
			}
			else
			{
				DeckUnit = UnitObject.AddComponent<Unit>();
			}

			if (i >= StartPartyNum)
			{
				DeckUnit.Init(UnitIndex++, DeckHero.ResID, DeckHero.Level, DeckHero.Grade, DeckHero.Enchant, DeckHero.MedicineUseAtk, DeckHero.MedicineUseDef, DeckHero.MedicineUseHp, (int)Unit.eTeam.Player, 0, -1, Vector3.zero, Quaternion.identity, this, 0, 0, DeckHero);
			}
			else
			{
				SpawnPoint SpawnPoint = FindPlayerStartPoint(i, (int)Unit.eTeam.Player);
				Vector2 vMatrixIndex = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex(i, GetFormation((int)Unit.eTeam.Player));
				SpawnPoint.transform.position = new Vector3(AllyBase.x + (AllyXPer * vMatrixIndex.x), SpawnPoint.transform.position.y, AllyBase.z + (AllyZPer * vMatrixIndex.y));
				// Ally starters pass the spawn point's AreaIndex, where the enemy starters pass 1.
				DeckUnit.Init(UnitIndex++, DeckHero.ResID, DeckHero.Level, DeckHero.Grade, DeckHero.Enchant, DeckHero.MedicineUseAtk, DeckHero.MedicineUseDef, DeckHero.MedicineUseHp, (int)Unit.eTeam.Player, SpawnPoint.AreaIndex, SpawnPoint.Index, SpawnPoint.gameObject.transform.position, SpawnPoint.gameObject.transform.rotation, this, 0, 0, DeckHero);
			}
			DeckUnit.PlayerStartSlot = i;
        	ListUnits.Add(DeckUnit);
        	MyUnits.Add(DeckUnit);

			SUnitInfo.EType eType;
			if ((DeckUnit.ClassType == ResCreature.eClassType.Melee_Deal) || (DeckUnit.ClassType == ResCreature.eClassType.Melee_Assassin))
				eType = SUnitInfo.EType.Attacker;
			else if ((DeckUnit.ClassType == ResCreature.eClassType.Ranged_Explosion) ||
					 (DeckUnit.ClassType == ResCreature.eClassType.Ranged_Magic) ||
					 (DeckUnit.ClassType == ResCreature.eClassType.Ranged_Piercing))
				eType = SUnitInfo.EType.Ranger;
			else
				eType = SUnitInfo.EType.None;


			ResSkill res_skill = ResouceManager.instance.GetResSkill(50007);
			if(res_skill != null)
			{
				GameObject inner_gamecontroller = new GameObject("Skill_Herobattle_all_Enemy");
				Skill skill_entity = inner_gamecontroller.AddComponent(res_skill.ClassName) as Skill;
				skill_entity.Init(res_skill, string.Empty, DeckUnit, this);
				DeckUnit.AutoSkills.Add(skill_entity);
				skill_entity.gameObject.SetActive(true);
			}

			// The ally formation skill comes from the player's formation type. It is created
			// inactive, as on the enemy side.
			res_skill = ResouceManager.instance.GetResSkill(Singleton<ArenaFormationTable>.instance.GetFormationSkillIndex(GetFormation((int)Unit.eTeam.Player)));
			if(res_skill != null)
			{
				GameObject inner_gamecontroller = new GameObject("Skill_Formation_Enemy");
				Skill skill_entity = inner_gamecontroller.AddComponent(res_skill.ClassName) as Skill;
				skill_entity.Init(res_skill, string.Empty, DeckUnit, this);
				DeckUnit.AutoSkills.Add(skill_entity);
				skill_entity.gameObject.SetActive(false);
			}

			if(i >= StartPartyNum) DeckUnit.Spawn(false);
			else DeckUnit.Spawn(true);
			DeckUnit.SetHeroInfo(DeckHero);
			MyUnitsInfo.Add(new SUnitInfo(DeckUnit, 0f, eType, i));
		}

		AllyStartPartyNum = StartPartyNum - iTotalDiedEnemies;
		if(AllyStartPartyNum < StartPartyNum)
		{
			for(int i = 0; i < MyUnitsInfo.Count; ++i)
			{
				if(MyUnitsInfo[i].SpawnOrder >= StartPartyNum)
				{
					if(DiedEnemiesStack.Count > 0)
					{
						MyUnitsInfo[i].ut.PlayerStartSlot = DiedEnemiesStack.Pop();
						// The position is built from AllyBase and the formation cell of the
						// reassigned slot. Only the y and the rotation come from the looked-up
						// spawn point.
						SpawnPoint SpawnPoint = FindPlayerStartPoint(0, (int)Unit.eTeam.Hostile);
						Vector2 vMatrixIndex = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex(MyUnitsInfo[i].ut.PlayerStartSlot, GetFormation((int)Unit.eTeam.Player));
						SpawnPoint.transform.position = new Vector3(AllyBase.x + (AllyXPer * vMatrixIndex.x), SpawnPoint.transform.position.y, AllyBase.z + (AllyZPer * vMatrixIndex.y));
						MyUnitsInfo[i].ut.SetPosition(SpawnPoint.transform.position);
						MyUnitsInfo[i].ut.SetRotation(SpawnPoint.transform.rotation);
						++AllyStartPartyNum;
					}
				}
			}
		}

		AllySpawnedCount = AllyStartPartyNum;

		// The player's unfilled starter slots become enemy kills, capped in the same way.
		EnemyKillCount += iTotalDiedEnemies;
		EnemyKillCount = Mathf.Min(GetMaxGameScore(), EnemyKillCount);
	}

	//===========================================================================================================================================
	//===========================================================================================================================================
	// state functions
	//===========================================================================================================================================
	//===========================================================================================================================================

	protected override IEnumerator BattleBegin()
	{
		// Restores each area unit's controller radius and notifies every buff that the battle has
		// begun. It then polls every 0.3 s until UpdateAilveUnits reports an end.
		CurrentAreaBattleStartTime = Time.time;
		CurrentWaveStartTime = Time.time;

		for (var i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			CurrentAreaUnits[i].CharacterCtrl.radius = CurrentAreaUnits[i].AICtrl.fOldRadius;
		}

		// KilledMessage indexes MyUnitsInfo and EnemysInfo with SpawnPointIndex, which relies on
		// this assignment.
		for(var i = 0; i < MyUnitsInfo.Count; i++)
			MyUnitsInfo[i].ut.SpawnPointIndex = i;
		for(var i = 0; i < EnemysInfo.Count; i++)
			EnemysInfo[i].ut.SpawnPointIndex = i;

		for (var i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			for(var j = 0; j < CurrentAreaUnits[i].Buffer.Count; ++j)
			{
				CurrentAreaUnits[i].Buffer[j].StartBattleState(BattleState.BattleBegin);
			}
		}

		// Both targeting coroutines keep running until battleState becomes BattleExit.
		StartCoroutine(UpdateUnitTarget());
		StartCoroutine(UpdateRangerUnitTarget());

		while (true)
		{
			if (UpdateAilveUnits())
				break;

			WakeUpCurrentAreaUnits();

			yield return new WaitForSeconds(0.3f);
		}

		// After one second, the end message is chosen only once ArenaPC reports that its message
		// queue is empty.
		yield return new WaitForSeconds(1.0f);
		while (true)
        {
            if (ArenaPC != null && ArenaPC.EmptyMessageQueue())
                break;
			else
				yield return new WaitForSeconds(0.3f);
        }

		battleState = BattleEndMsg();
	}

	protected override IEnumerator BattleWaiting()
	{
		// Puts every spawned, living unit into the current area and turns off all area triggers,
		// keeping the last trigger's position. It then waits until every AI controller is in Wait,
		// and checks again after 0.1 s before moving to BattleReady.
		ChangeArea(CurrentArea);

		yield return new WaitForSeconds(1.0f);

		for (int i = 0; i < triggers.Length; ++i) 
		{
			vCurretnAreaTriggerPos = triggers[i].transform.position;
			triggers[i].gameObject.SetActive(false);
		}

		while (!CheckStateAIContollers(AIController.State.Wait))
		{
			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(LowHealthRate);

		while (true)
		{
			if (CheckStateAIContollers(AIController.State.Wait))
			{
				battleState = BattleState.BattleReady;
				break;
			}
			yield return new WaitForSeconds(LowHealthRate);
		}

		CompletedMoveArea();
        // Shows the kill counts on the HUD, including points from empty deck slots added at setup.
        ArenaPC.SetKillCountAlly((int)AllyKillCount);
        ArenaPC.SetKillCountEnemy((int)EnemyKillCount);
		yield return null;
	}

	protected override IEnumerator BattleReady()
	{
		// Waits for the length of the start message, starts the countdown, and then spawns the
		// reserves placed in empty starter slots.
		float fPlayTime = StartBattleMessage();

		yield return new WaitForSeconds(fPlayTime);

		StartCoroutine(UpdateTime());

		InitDiedStarterUnit();
		
		battleState = BattleState.BattleBegin;
	}

	/// <summary>
	/// Spawns reserves that the init methods moved into empty starter slots: SpawnOrder is at least
	/// 5 but PlayerStartSlot is below 5. ChangeArea ran earlier in BattleWaiting, so these units
	/// are added to CurrentAreaUnits here.
	/// </summary>
	protected void InitDiedStarterUnit()
	{
		for(int i = 0; i < MyUnitsInfo.Count; ++i)
		{
			if(MyUnitsInfo[i].SpawnOrder >= StartPartyNum && MyUnitsInfo[i].ut.PlayerStartSlot < StartPartyNum)
			{
				MyUnitsInfo[i].ut.Spawn(true);
				MyUnitsInfo[i].ut.ReviveEffect();
				CurrentAreaUnits.Add(MyUnitsInfo[i].ut);
			}
		}

		for(int i = 0; i < EnemysInfo.Count; ++i)
		{
			if(EnemysInfo[i].SpawnOrder >= StartPartyNum && EnemysInfo[i].ut.PlayerStartSlot < StartPartyNum)
			{
				EnemysInfo[i].ut.Spawn(true);
				EnemysInfo[i].ut.ReviveEffect();
				CurrentAreaUnits.Add(EnemysInfo[i].ut);
			}
		}
	}

	//===========================================================================================================================================
	//===========================================================================================================================================
	// Utility
	//===========================================================================================================================================
	//===========================================================================================================================================

	protected override void ChangeArea(int iAreaIndex) 
	{
		// Resets the wave values to 0 and rebuilds CurrentAreaUnits from ListUnits, skipping dead
		// or unspawned units.
		CurrentArea = iAreaIndex;
		CurrentWave = 0;

		MaxWave = 0;

		CurrentAreaUnits.Clear();
		for (var i = 0; i < ListUnits.Count; ++i)
		{
			if (ListUnits[i].bIsDied || !ListUnits[i].IsSpawned)
				continue;

			CurrentAreaUnits.Add(ListUnits[i]);
		}
	}

	/// <summary>
	/// A normal arena match sends the opponent's UID and both kill counts, with one callback for
	/// success and failure. Without an end protocol, the callback is called directly with 0. A
	/// friend battle sends "1" when wn / 10 is at least 1. Example: a win with 3 enemy kills gives
	/// wn 14, so "1"; a loss gives at most 7, so "0".
	/// </summary>
	protected override void RequestStoryModeEnd()
	{
        ArenaStartPtc.enemyItems.Clear();

		if(!bIsFriendBattle)
		{
			if (ArenaEndPtc != null)
			{
				ArenaEndPtc.MatchUserSeq = ArenaStartPtc.enemyUserUID;
				ArenaEndPtc.AllyKillCount = AllyKillCount;
				ArenaEndPtc.EnemyKillCount = EnemyKillCount;
				ArenaEndPtc.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
			}
			else
			{
				NetworkCallback_EndStoryMode(0);
			}
		}
		else
		{
			WebProtocol_FriendBattleEnd ProtocolFriendBattleEnd = (WebProtocol_FriendBattleEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendBattleEnd));
			if(ProtocolFriendBattleEnd != null && ArenaStartPtc.fInfo != null)
			{
				ProtocolFriendBattleEnd.type = ArenaStartPtc.fInfo.Type;
				ProtocolFriendBattleEnd.friendUID = ArenaStartPtc.fInfo.UID;
				ProtocolFriendBattleEnd.battleResult = (int)(ArenaEndPtc.wn/10) > 0 ? "1" : "0";
				ProtocolFriendBattleEnd.Request(NetworkCallback_EndFriendMode, NetworkCallback_EndFriendMode);
				ArenaStartPtc.fInfo = null;
			}
			else
			{
				NetworkCallback_EndStoryMode(0);
			}
		}
	}

	/// <summary>
	/// Code 763 shows a confirm box whose callback logs out. Codes 1128 and 1087 show one whose
	/// callback returns to the lobby. Code 0 fills the result UI, and any other code does nothing
	/// here.
	/// </summary>
	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if (iErrorCode == 763)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"), MessageBoxCallback_Logout, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else if (iErrorCode == 1128 || iErrorCode == 1087)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeArenaMode"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else if(iErrorCode == 0)
		{
			if(ArenaEndPtc != null && !ArenaStartPtc.bIsFriendBattle)
			{
				// The start point minus one is passed as the first point value, along with the
				// new, acquired and bonus points from the end response.
				UIBattleResult.SetTakeBattlePoint(ArenaStartPtc.StartPoint-1, ArenaEndPtc.NewPoint, ArenaEndPtc.AcquiredPoint, ArenaEndPtc.BonusPoint);
		    }
			
			// Result entries are indexed by position in MyUnitsInfo, not by deck slot.
			for(var i = 0; i < MyUnitsInfo.Count; i++)
				UIBattleResult.SetArenaKillCount(i, MyUnitsInfo[i].KillCount);

			UIBattleMessage.SetGoldGain(ArenaPC.encryptedGoldBonus.value);
			UIBattleMessage.EndGame();
		}
	}

	private void NetworkCallback_EndFriendMode(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			for(var i = 0; i < MyUnitsInfo.Count; i++)
				UIBattleResult.SetArenaKillCount(i, MyUnitsInfo[i].KillCount);
			UIBattleMessage.EndGame();
		}
	}

	/// <summary>
	/// Stops the map music with a one-second fade, resets timeScale, clears the pools and loads
	/// scene 0.
	/// </summary>
	protected void MessageBoxCallback_Logout(bool bResult)
	{
		ResMap map = SceneController.GetMapInfo();
		if (map != null && map.MusicName != string.Empty)
			Singleton<MusicManager>.instance.StopMusic (SceneController.GetMapInfo ().MusicName, 1f);

		Time.timeScale = 1f;
		Utility.Game.PoolClear ();
		Application.LoadLevel (0);
	}

	protected void MessageBoxCallback_ReturnLobby(bool bResult)
	{
		// In Arena7 mode, pops screen states until the top is VSMode or Lobby, so ReturnLobby
		// lands on one of them.
		if (SceneController.Mode == SceneController.EBattleMode.Arena7 && ScreenChanger.StackFunc.Count > 0)
		{
			while (ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.VSMode && ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.Lobby)
				ScreenChanger.StackFunc.Pop();
		}

		ReturnLobby();
	}

	/// <summary>
	/// The intro plays only while CurrentArea is below 2. The fixed 6 seconds returned is the wait
	/// used by BattleReady.
	/// </summary>
	protected override float StartBattleMessage()
	{
		if (CurrentArea < 2)
		{
        	UIArenaStart.PlayArenaBattleInfo(3, bIsFriendBattle);
		}

		return 6f;
	}

	/// <summary>
	/// AreaClear and WinMap both count as a win and lead to BattleEnd. Failed leads to BattleExit,
	/// which stops the targeting coroutines. Any other value gives BattleEnd with no message.
	/// BattleMsg is reset so the result is read only once.
	/// </summary>
	protected override BattleState BattleEndMsg()
	{
		BattleState state = BattleState.BattleEnd;
		switch (BattleMsg)
		{
			case EBattleMsgState.AreaClear:
			case EBattleMsgState.WinMap:
			{
				ClientClearArea();
				ClientClearMap();

				if(bIsFriendBattle)
					UIBattleMessage.LastWinMesssage(Localization.Get("FriendMode7Win"));
				else
					UIBattleMessage.LastWinMesssage(Localization.Get("ArenaModeWin"));
				state = BattleState.BattleEnd;
			}
			break;

			case EBattleMsgState.Failed:
			{
				ClientFailedArea();

				if(bIsFriendBattle)
					UIBattleMessage.FailMesssage(Localization.Get("FriendMode7Failed"));
				else
					UIBattleMessage.FailMesssage(Localization.Get("ArenaModeFail"));
				state = BattleState.BattleExit;
			}
			break;
		}
		BattleMsg = EBattleMsgState.None;
		return state;
	}

	protected override void ClientClearMap()
	{
		if (ArenaEndPtc != null)
		{
			// A win is stored as 10 + max(1, 7 - enemy kills). Example: 2 enemy kills give 15, and
			// 7 give 11.
			ArenaEndPtc.wn = 10f + Mathf.Max(1, 7 - EnemyKillCount);
	        ArenaEndPtc.encryptedGd = ArenaPC.encryptedGoldBonus;
			ArenaEndPtc.IsWin = true;
		}
	}

	protected override void ClientClearArea()
	{
	}

	protected override void ClientFailedArea()
	{
		if (ArenaEndPtc != null)
		{
			// A loss is stored as max(1, 7 - ally kills). Example: 3 ally kills give 4, and 7 give
			// 1. Because the value stays below 10 here, the friend battle path reads it as a loss.
			ArenaEndPtc.wn = Mathf.Max(1, 7 - AllyKillCount);
	        ArenaEndPtc.encryptedGd = ArenaPC.encryptedGoldBonus;
			ArenaEndPtc.IsWin = false;
		}
	}

	// 플레이 중 계속 체크
	protected override bool UpdateAilveUnits()
	{
		// Timeout is checked first. The allies win only with strictly more kills, so a tie counts
		// as a failure. The area is set to MaxArea and ListUnits is emptied before reporting the
		// end.
		if (bStartCount && RemainTime <= TimeSpan.Zero)
		{
			ArenaEndPtc.IsTimeOut = true;

			if(AllyKillCount > EnemyKillCount)
			{
				BattleMsg = EBattleMsgState.WinMap;
			}
			else
			{
				BattleMsg = EBattleMsgState.Failed;
			}

			CurrentArea = MaxArea;
			ClearArea = CurrentArea;
			ClearWave = CurrentWave;

			ListUnits.Clear();
            return true;
		}

		// The hostile side is checked before the player side, so if both reach zero in the same
		// poll the result is a win. WinMap needs the last area and wave; otherwise AreaClear is
		// reported, which BattleEndMsg also treats as a win.
		if (GetAliveUnitNum((int)Unit.eTeam.Hostile) == 0)
		{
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
		else if (GetAliveUnitNum((int)Unit.eTeam.Player) == 0)
		{
			bStartCount = false;
			BattleMsg = EBattleMsgState.Failed;

			return true;
		}

		return false;
	}

	/// <summary>
	/// When both units share a RealTeamIndex, the victim's side concedes a point with no gold and
	/// no KillCount change. Across teams, the attacker's GetTeamIndex picks the branch. Each branch
	/// adds the feed line before the bKilled check, so a repeated death still shows in chat but is
	/// not scored again.
	/// </summary>
	protected virtual void KilledMessage(Unit AttackUnit, Unit DiedUnit)
	{
		if (AttackUnit.RealTeamIndex == DiedUnit.RealTeamIndex)
		{
			if (AttackUnit.RealTeamIndex == (int)Unit.eTeam.Player)
			{
				AddBattleResultMessage(AttackUnit, DiedUnit);
				if (MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled)
					return;
				EnemyKillCount += 1;
				ArenaPC.SetKillCountEnemy((int)EnemyKillCount);
				MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled = true;
			}
			else
			{
				AddBattleResultMessage(AttackUnit, DiedUnit);
				if (EnemysInfo[DiedUnit.SpawnPointIndex].bKilled)
					return;
				AllyKillCount += 1;
				ArenaPC.SetKillCountAlly((int)AllyKillCount);
				EnemysInfo[DiedUnit.SpawnPointIndex].bKilled = true;
				ArenaPC.PushKillMessage(EnemysInfo[AttackUnit.SpawnPointIndex].KillCount, AttackUnit.Res_Creature.IconName, DiedUnit.Res_Creature.IconName, 0);
			}
		}
		else
		{
			if (AttackUnit.GetTeamIndex() == (int)Unit.eTeam.Player)
			{
				if(MyUnitsInfo.Count <= AttackUnit.SpawnPointIndex || EnemysInfo.Count <= DiedUnit.SpawnPointIndex)
					return;
				AddBattleResultMessage(AttackUnit, DiedUnit);
				if (EnemysInfo[DiedUnit.SpawnPointIndex].bKilled)
					return;
				// Gold is worked out before KillCount is raised, so a unit's first kill uses
				// ConsKill[0], which is 1x.
				ArenaPC.PushKillMessage(MyUnitsInfo[AttackUnit.SpawnPointIndex].KillCount, AttackUnit.Res_Creature.IconName, DiedUnit.Res_Creature.IconName, GetBonusGold(MyUnitsInfo[AttackUnit.SpawnPointIndex].KillCount));
				MyUnitsInfo[AttackUnit.SpawnPointIndex].KillCount++;
				AllyKillCount += 1;
				ArenaPC.SetKillCountAlly((int)AllyKillCount);
				EnemysInfo[DiedUnit.SpawnPointIndex].bKilled = true;
			}
			else
			{
				if(EnemysInfo.Count <= AttackUnit.SpawnPointIndex || MyUnitsInfo.Count <= DiedUnit.SpawnPointIndex)
					return;
				AddBattleResultMessage(AttackUnit, DiedUnit);
				if (MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled)
					return;
				EnemysInfo[AttackUnit.SpawnPointIndex].KillCount++;
				EnemyKillCount += 1;
				ArenaPC.SetKillCountEnemy((int)EnemyKillCount);
				MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled = true;
			}
		}
	}

	/// <summary>
	/// Builds two NGUI colour-tagged hero names: one tag for the player's RealTeamIndex and another
	/// for any other team. Names use the transcend level, or 0 when the unit has no heroInfo.
	/// </summary>
	protected void AddBattleResultMessage(Unit AttackUnit, Unit DiedUnit)
	{
		float attackerTranscendLevel = (AttackUnit.heroInfo != null) ? AttackUnit.heroInfo.Transcend : 0;
		float victimTranscendLevel = (DiedUnit.heroInfo != null) ? DiedUnit.heroInfo.Transcend : 0;

		if (AttackUnit.RealTeamIndex == (int)Unit.eTeam.Player)
			sb.Append("[0096FF]");
		else
			sb.Append("[FF0000]");

		sb.Append(AttackUnit.Res_Creature.GetHeroName(attackerTranscendLevel));
		string AttackName = sb.ToString();

		sb.Length = 0;

		if (DiedUnit.RealTeamIndex == (int)Unit.eTeam.Player)
			sb.Append("[0096FF]");
		else
			sb.Append("[FF0000]");
		
		sb.Append(DiedUnit.Res_Creature.GetHeroName(victimTranscendLevel));
		string DiedName = sb.ToString();

		sb.Length = 0;

		ArenaPC.AddChatKill(AttackName, DiedName);
	}

	/// <summary>
	/// Returns 0 in a friend battle. Otherwise it returns the deck point gold for the enemy grade
	/// against the player's arena grade (0 when unset), times ConsKill[count], cut to an int.
	/// Example: a base of 100 with count 2 gives 140.
	/// </summary>
	public virtual int GetBonusGold(int AttackerKilLCount)
	{
		if (bIsFriendBattle)
		{
			return 0;
		}

		WebProtocol_ArenaStart ArenaStartProtocol = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));
		int iEnemyRank = 0;
		int iAllyRank = 0;
		if (ArenaStartProtocol != null)
		{
			iEnemyRank = ArenaStartProtocol.EnemyGrade;
		}
		if (Singleton<AccountInfo>.instance.Account.ArenaRankGrade != 0)
		{
			iAllyRank = Singleton<AccountInfo>.instance.Account.ArenaRankGrade;
		}

		return (int)(Utility.Game.GetDeckPointGold(iEnemyRank, iAllyRank) * ConsKill[AttackerKilLCount]);
	}

	/// <summary>
	/// A team index above Player selects the enemy reserves. The hidden waiting icon is spawned
	/// count minus start count. Example: start 5 and spawned 5 hide icon 0, bring in EnemysInfo[5]
	/// and raise the count to 6. When no reserves are left, it returns without doing anything.
	/// </summary>
	protected virtual void SpawnNextUnit(Unit DiedUnit)
	{
		if (DiedUnit.RealTeamIndex > (int)Unit.eTeam.Player)
		{
			if(EnemySpawnedCount >= EnemysInfo.Count)
				 return;

			ArenaPC.EnemyWaitPartyIcon[EnemySpawnedCount - EnemyStartPartyNum].gameObject.SetActive(false);
			
			StartCoroutine(ArenaSpawn(EnemysInfo[EnemySpawnedCount].ut, DiedUnit.GetFeetPosition()));
			EnemySpawnedCount++;
		}
		else
		{
			if(AllySpawnedCount >= MyUnitsInfo.Count)
				return;
			
			ArenaPC.AllyWaitPartyIcon[AllySpawnedCount - AllyStartPartyNum].gameObject.SetActive(false);

			StartCoroutine(ArenaSpawn(MyUnitsInfo[AllySpawnedCount].ut, DiedUnit.GetFeetPosition()));
			AllySpawnedCount++;
		}
	}

	/// <summary>
	/// The replacement is queued before scoring. A unit with an Owner gives the kill credit to that
	/// owner.
	/// </summary>
	public override void DiedCallback(Unit Attacker, Unit Victim)
	{
		SpawnNextUnit(Victim);
		if (Attacker.Owner == null)
		{
			KilledMessage(Attacker, Victim);
		}
		else
		{
			KilledMessage(Attacker.Owner, Victim);
		}
	}

	/// <summary>
	/// After one second, the reserve is placed at the victim's feet. It then tries a nearby
	/// position within 20 units (raised by 5), then within 50 units, and stays at the feet if
	/// neither is found. Finally it joins the area, is spawned with auto play, shows both effects,
	/// posts a chat line and is invincible for one second.
	/// </summary>
	protected IEnumerator ArenaSpawn( Unit SpawnTarget, Vector3 vPos)
	{
		yield return new WaitForSeconds(1.0f);

		Vector3 vDest = default(Vector3);
		Vector3 vPosition = vPos;
		SpawnTarget.SetPosition(vPosition);

		// 근처로 변경
		if (SpawnTarget.GetNearestPositionTarget(vPosition, ref vDest, 20f))
		{
			vDest.y += 5f;
			SpawnTarget.SetPosition(vDest);
		}
		else if (SpawnTarget.GetNearestPositionTarget(vPosition, ref vDest, 50f))
		{
			SpawnTarget.SetPosition(vDest);
		}

		AddUnitCurrentArea(SpawnTarget);
		SpawnTarget.Spawn(true);
        SpawnTarget.SetAutoPlay(true);

		Effect MarkEff = Singleton<EffectPool>.instance.GetEffect(1075, SpawnTarget.gameObject, true, 0, false);
		MarkEff.PlayEffect(SpawnTarget.transform.localPosition);
		Effect BuffEff = Singleton<EffectPool>.instance.GetEffect(1076, SpawnTarget.gameObject, true, 0, false);
		BuffEff.PlayEffect(SpawnTarget.transform.localPosition);

		if (SpawnTarget.GetTeamIndex() == (int)Unit.eTeam.Player)
			sb.Append("[0096FF]");
		else
			sb.Append("[FF0000]");

		float SpawnTargetTranscend = (SpawnTarget.heroInfo != null) ? SpawnTarget.heroInfo.Transcend : 0;
		sb.Append(SpawnTarget.Res_Creature.GetHeroName(SpawnTargetTranscend));
		ArenaPC.AddChatSpawn(sb.ToString());
		sb.Length = 0;
		SpawnTarget.SetInvincible(1.0f, true);
	}

	/// <summary>
	/// Picks the spawned, living, not fascinated enemy with the lowest GetDefLevel. On a tie the
	/// earlier entry stays, because the comparison is strict. Returns null when none qualifies.
	/// </summary>
	private Unit FindLowDefEnemies()
	{
		Unit target = null;
		for (int i = 0; i < EnemysInfo.Count; ++i)
		{
			if (EnemysInfo[i].ut.bIsSpawned && !EnemysInfo[i].ut.bIsDied && !EnemysInfo[i].ut.bIsFascinated)
			{
				if(target == null)
				{
					target = EnemysInfo[i].ut;
				}
				else
				{
					if(target.GetDefLevel() > EnemysInfo[i].ut.GetDefLevel())
					{
						target = EnemysInfo[i].ut;
					}
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Does the same search over the player's units, for the enemy retargeting loop.
	/// </summary>
	private Unit FindLowDefMyUnits()
	{
		Unit target = null;
		for (int i = 0; i < MyUnitsInfo.Count; ++i)
		{
			if (MyUnitsInfo[i].ut.bIsSpawned && !MyUnitsInfo[i].ut.bIsDied && !MyUnitsInfo[i].ut.bIsFascinated)
			{
				if(target == null)
				{
					target = MyUnitsInfo[i].ut;
				}
				else
				{
					if(target.GetDefLevel() > MyUnitsInfo[i].ut.GetDefLevel())
					{
						target = MyUnitsInfo[i].ut;
					}
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Returns the first match in CurrentAreaUnits order, not the lowest HP. Example: 90 of 1000 HP
	/// gives 0.09, which is at or below 0.1, so the unit matches.
	/// </summary>
	private Unit FindLowHealth(int iTeamindex, float fRate)
	{
		for (int i = 0; i < CurrentAreaUnits.Count; ++i)
		{
			if (!CurrentAreaUnits[i].bIsDied && CurrentAreaUnits[i].bCreature && CurrentAreaUnits[i].GetTeamIndex() == iTeamindex && (CurrentAreaUnits[i].fHP / CurrentAreaUnits[i].GetMaxHP()) <= fRate)
			{
				return CurrentAreaUnits[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Every 0.3 s, enemies are retargeted first and then allies, until battleState becomes
	/// BattleExit.
	/// </summary>
	private IEnumerator UpdateUnitTarget()
	{
		while (true)
		{
			if(battleState == BattleState.BattleExit)
				yield break;

			SetEnemyUnitsTarget();
			SetMyUnitsTarget();
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Units that are readying, using a skill, freezing, frozen or sleeping are left alone. Every
	/// other state may be retargeted.
	/// </summary>
	private bool IsCanChangeState(AIController.State state)
	{
		if(state == AIController.State.Ready ||
			state == AIController.State.UsingSkill ||
			state == AIController.State.Freezing ||
			state == AIController.State.Frozen ||
			state == AIController.State.Sleeping)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// When a unit's timer has run out, a new timer is set whether or not the roll succeeds.
	/// Example: 5 seconds gives the next check 4 to 6 s later. On a successful roll, a current
	/// target at or below 10% HP is kept; otherwise the unit is taunted onto the enemy with the
	/// lowest defence.
	/// </summary>
	private void SetMyUnitsTarget()
	{
		for (int i = 0; i < MyUnitsInfo.Count; ++i)
		{
			if(MyUnitsInfo[i].type == SUnitInfo.EType.None)
				continue;

			if (!MyUnitsInfo[i].ut.bIsSpawned || MyUnitsInfo[i].ut.bIsDied || !IsCanChangeState(MyUnitsInfo[i].ut.AICtrl.state))
				continue;

			if (Time.time > MyUnitsInfo[i].fChangeSec)
			{
				bool bCanSet = false;
				if (MyUnitsInfo[i].type == SUnitInfo.EType.Attacker)
				{
					MyUnitsInfo[i].fChangeSec = Time.time + UnityEngine.Random.Range(MeleeChangedSeconds-1, MeleeChangedSeconds+1);
					bCanSet = Utility.Math.IsInRandom(MeleeChangeRate, 1000);
				}
				else if (MyUnitsInfo[i].type == SUnitInfo.EType.Ranger)
				{
					MyUnitsInfo[i].fChangeSec = Time.time + UnityEngine.Random.Range(RangeChangedSeconds-1, RangeChangedSeconds+1);
					bCanSet = Utility.Math.IsInRandom(RangeChangeRate, 1000);
				}

				if(bCanSet)
				{
					Unit target = MyUnitsInfo[i].ut.GetTargetUnit();
					if(target != null && (target.fHP / target.GetMaxHP()) <= 0.1f)
						continue;
					target = FindLowDefEnemies();
					if(target != null)
					{
						MyUnitsInfo[i].ut.SetTargetByTaunt(target);
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirrors SetMyUnitsTarget for enemy units, choosing the player unit with the lowest defence.
	/// </summary>
	private void SetEnemyUnitsTarget()
	{
		for(int i = 0; i < EnemysInfo.Count; ++i)
		{
			if(EnemysInfo[i].type == SUnitInfo.EType.None)
				continue;

			if (!EnemysInfo[i].ut.bIsSpawned || EnemysInfo[i].ut.bIsDied || !IsCanChangeState(EnemysInfo[i].ut.AICtrl.state))
				continue;

			if (Time.time > EnemysInfo[i].fChangeSec)
			{
				bool bCanSet = false;
				if (EnemysInfo[i].type == SUnitInfo.EType.Attacker)
				{
					EnemysInfo[i].fChangeSec = Time.time + UnityEngine.Random.Range(MeleeChangedSeconds-1, MeleeChangedSeconds+1);
					bCanSet = Utility.Math.IsInRandom(MeleeChangeRate, 1000);
				}
				else if (EnemysInfo[i].type == SUnitInfo.EType.Ranger)
				{
					EnemysInfo[i].fChangeSec = Time.time + UnityEngine.Random.Range(RangeChangedSeconds-1, RangeChangedSeconds+1);
					bCanSet = Utility.Math.IsInRandom(RangeChangeRate, 1000);
				}

				if(bCanSet)
				{
					Unit target = EnemysInfo[i].ut.GetTargetUnit();
					if(target != null && (target.fHP / target.GetMaxHP()) <= 0.1f)
						continue;
					target = FindLowDefMyUnits();
					if(target != null)
					{
						EnemysInfo[i].ut.SetTargetByTaunt(target);
					}
				}
			}
		}
	}

	/// <summary>
	/// Every 0.1 s, eligible rangers on each side are taunted onto the first low-HP unit of the
	/// other side, unless they already target it. Because it runs more often than UpdateUnitTarget,
	/// its choice usually replaces the random retarget.
	/// </summary>
	private IEnumerator UpdateRangerUnitTarget()
	{
		while (true)
		{
			if (battleState == BattleState.BattleExit)
				yield break;

			Unit LowHealthUnit = FindLowHealth((int)Unit.eTeam.Hostile, LowHealthRate);
			if (LowHealthUnit != null)
			{
				for (int i = 0; i < MyUnitsInfo.Count; ++i)
				{
					if (MyUnitsInfo[i].type != SUnitInfo.EType.Ranger)
						continue;

					if (!MyUnitsInfo[i].ut.bIsSpawned || MyUnitsInfo[i].ut.bIsDied || !IsCanChangeState(MyUnitsInfo[i].ut.AICtrl.state))
						continue;

					if (MyUnitsInfo[i].ut.GetTarget() != LowHealthUnit.gameObject)
					{
						MyUnitsInfo[i].ut.SetTargetByTaunt(LowHealthUnit);
					}
				}
			}
			LowHealthUnit = FindLowHealth((int)Unit.eTeam.Player, LowHealthRate);
			if (LowHealthUnit != null)
			{
				for (int i = 0; i < EnemysInfo.Count; ++i)
				{
					if (EnemysInfo[i].type != SUnitInfo.EType.Ranger)
						continue;

					if (!EnemysInfo[i].ut.bIsSpawned || EnemysInfo[i].ut.bIsDied || !IsCanChangeState(EnemysInfo[i].ut.AICtrl.state))
						continue;

					if (EnemysInfo[i].ut.GetTarget() != LowHealthUnit.gameObject)
					{
						EnemysInfo[i].ut.SetTargetByTaunt(LowHealthUnit);
					}
				}
			}

			yield return new WaitForSeconds(LowHealthRate);
		}
	}

	/// <summary>
	/// Team 0 reads the player's deck 4 at the given slot. Any other team reads the start
	/// protocol's enemy list.
	/// </summary>
	protected virtual HeroInfo GetHeroInfo(int InTeamIndex, int InOrder)
	{
		if(InTeamIndex == 0)
			return Singleton<AccountInfo>.instance.GetHero(4, InOrder);

		return ArenaStartPtc.EnemyHerosInfo[InOrder];
	}

	/// <summary>
	/// Team 0 uses the account's arena party formation. Any other team uses the enemy formation
	/// from the start protocol.
	/// </summary>
	protected virtual ArenaFormationTable.EFormationType GetFormation(int InTeamIndex)
	{
		if(InTeamIndex == 0)
			return (ArenaFormationTable.EFormationType)Singleton<AccountInfo>.instance.Account.ArenaPartyFormation;
		
		return (ArenaFormationTable.EFormationType)ArenaStartPtc.EnemyFormation;
	}

	/// <summary>
	/// Upper limit for kill counts built up from empty slots at setup. The same 7 also appears
	/// directly in the wn formulas.
	/// </summary>
	protected virtual int GetMaxGameScore()
	{
		return 7;
	}
}
