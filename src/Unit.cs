/*
 * A battle creature. Init reads its ResCreature row, loads the model, and computes stats from
 * level, grade, enchant, medicine and equipment, then adds an AIController and builds the skills;
 * Spawn then switches the unit on and starts its skills. Attacks go from UpdateAttack through
 * Attack to GC.Attack or a pooled projectile. TakeDamage runs damage through the Buffer skills
 * before lowering HP and calling Died. Buffer skills also scale the derived stats through
 * SumBuffer. UpdateUnitColor ends timed states, and Update hides a dead unit after DisableSecond.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Unit : MonoBehaviour
{
	public enum eTeam
	{
		Player,
		Hostile
	}

	/// <summary>
	/// Static cap on active skills per unit; action skills beyond it go to AutoSkills.
	/// </summary>
	public static int ActiveSkillCount = 4;

	//// 서버에서 받는 데미지 검증 값
	public static CryptoFloat checkMinMulti = new CryptoFloat("Unit_checkMinMulti");
	public static CryptoFloat checkMaxLevel10 = new CryptoFloat("Unit_checkMaxLevel10");
	public static CryptoFloat checkMaxLevel20 = new CryptoFloat("Unit_checkMaxLevel20");
	public static CryptoFloat checkMaxLevel33 = new CryptoFloat("Unit_checkMaxLevel33");
	public static CryptoFloat checkCriticalMulti = new CryptoFloat("Unit_checkCriticalMulti");

	[System.NonSerialized] public GameController GC;
	[System.NonSerialized] public AIController AICtrl;
	public ResCreature Res_Creature;
	public HeroInfo heroInfo;
	public FriendBattleInfo friendInfo;
	public Equipments equipmentList = new Equipments();
	[System.NonSerialized] public Unit Owner;
	[System.NonSerialized] public GameObject Model;
	[System.NonSerialized] public CharacterController CharacterCtrl;
	[System.NonSerialized] public Transform tr;

	public int UnitIndex;
	public int TeamIndex;
	public int RealTeamIndex;
	public int AreaIndex;
	public int SpawnPointIndex;
	public int Wave;
	public int PlayerStartSlot = -1;
	/// <summary>
	/// Set to 1 by SetFriendInfo.
	/// </summary>
	public int IsFriend;
	public float ShouldSpawnTime;
	public float friendDurationTime;

	public float Level;
	public int Grade;
	public int Enchant;
	public float MedicineUseAtk;
	public float MedicineUseDef;
	public float MedicineUseHp;

	public double fHP;
	public double fMaxHP;
	public float fAtkLevel;
	public float fDefLevel;
	public float fAttackSpeed = 1f;
	/// <summary>
	/// Kept in thousandths: a CriticalRate of 0.15 becomes 150.
	/// </summary>
	public int iCriticalRate;
	public float fCriticalDamageRate = 1.5f;
	public ResCreature.eAttackType AttackType;
	public ResCreature.eArmorType ArmorType;
	public ResCreature.eClassType ClassType;
	public bool bIsMeleeType = true;
	public float MoveSpeed;
	public float AreaMoveSpeed;
	public float MaxSpeed;
	public float speed;

	public bool bCreature = true;
	public bool bIsDied;
	public bool bIsSpawned;
	public bool bIsFreeze;
	public bool bIsFascinated;
	public bool bIsBlind;
	public bool bIsDetected;
	public bool bIsHidden;
	public bool bIsInvincible;
	public bool bIsReflected;
	public bool bIsSeal;
	public bool bBinding;
	public bool bIsCursed;
	public bool bResistTaunt;
	public bool canMove = true;
	public bool bCanRebirth;
	public bool bIsTargetReached = true;
	public bool IsAddMyHeros;
	public bool IsSpawned { get { return bIsSpawned; } }

	public float DiedTime;
	/// <summary>
	/// Seconds after death before Update hides the object.
	/// </summary>
	public float DisableSecond = 3f;
	public float FirstSpawnYPos;
	public float HealEffTime;
	public float EndTime_Binding;
	public float EndTime_Invincible;
	public float EndTime_Reflected;
	public float EndTime_Cursed;
	public float EndTime_Distemperature;
	/// <summary>
	/// Time.time before which UpdateAttack will not attack; 0 means ready.
	/// </summary>
	protected float NextAttackTime;
	protected bool bAutoPlay = true;
	/// <summary>
	/// Passed to each skill's PostDied when this unit dies.
	/// </summary>
	protected Unit LastAttacker;
	/// <summary>
	/// Shared by every unit: Died fills it with the skills of all units, so each skill is notified
	/// only once, and then clears it.
	/// </summary>
	static HashSet<Skill> PostDiedSkills = new HashSet<Skill>();

	public List<Skill> ActiveSkills = new List<Skill>();
	public List<Skill> AutoSkills = new List<Skill>();
	/// <summary>
	/// Skills acting on this unit; SumBuffer adds up their modifiers, and TakeDamage runs damage
	/// through them.
	/// </summary>
	public List<Skill> Buffer = new List<Skill>();
	[System.NonSerialized] public Skill CurrentSkill;
	public AnimationState CurrentAnimState;

	[System.NonSerialized] public Unit TargetUnit;
	[System.NonSerialized] public GameObject Target;
	protected bool bLockTarget;
	protected Vector3 Destination;

	/// <summary>
	/// Order matters here: Res_Creature and the hero's equipment must be set before InitStats, and
	/// GC must be set before InitSkills hands it to each skill. Grade and Enchant are cut to whole
	/// numbers.
	/// </summary>
	public virtual void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, float InMedicineUseAtk, float InMedicineUseDef, float InMedicineUseHp,
		int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0, HeroInfo InHeroInfo = null)
	{
		UnitIndex = idx;
		Res_Creature = ResouceManager.instance.GetRes(iResIndex);
		Level = InLevel;
		Grade = (int)InGrade;
		Enchant = (int)InEnchant;
		MedicineUseAtk = InMedicineUseAtk;
		MedicineUseDef = InMedicineUseDef;
		MedicineUseHp = InMedicineUseHp;
		// TeamIndex can change while the unit is fascinated; RealTeamIndex keeps the team to
		// restore afterwards.
		TeamIndex = RealTeamIndex = iTeamIndex;
		AreaIndex = iAreaIndex;
		SpawnPointIndex = iSpawnPointIndex;
		GC = InGC;
		Wave = iWave;
		ShouldSpawnTime = fSpawnTime;
		heroInfo = InHeroInfo;
		tr = transform;
		tr.position = vPos;
		tr.rotation = qRot;
		FirstSpawnYPos = vPos.y;
		if (InHeroInfo != null)
		{
			equipmentList.SetHeroInfo(InHeroInfo);
		}

		CharacterCtrl = gameObject.GetComponent<CharacterController>();
		if (CharacterCtrl == null)
		{
			CharacterCtrl = gameObject.AddComponent<CharacterController>();
		}
		LoadModel();
		InitStats();
		InitAIController();
		InitSkills();
		// HHH starts last, once the stats and skills exist.
		StartCoroutine(HHH());
	}

	/// <summary>
	/// A missing prefab gives an empty object named after the creature, which still gets an
	/// Animation so PlayAnimation has one to drive. A Scale of 0 or less counts as 1.
	/// </summary>
	protected virtual void LoadModel()
	{
		Object prefab = Resources.Load(Res_Creature.ResModelPath);
		Model = (prefab != null) ? Instantiate(prefab) as GameObject : null;
		if (Model == null)
		{
			Model = new GameObject(Res_Creature.Name);
		}
		if (Model.GetComponent<Animation>() == null)
		{
			Model.AddComponent<Animation>();
		}
		Model.transform.parent = transform;
		Model.transform.localPosition = Vector3.zero;
		Model.transform.localScale = Vector3.one * (Res_Creature.Scale > 0 ? Res_Creature.Scale : 1f);
	}

	//// 스탯 초기화 (영웅 : 레벨, 등급, 강화, 약물 적용)
	protected virtual void InitStats()
	{
		fAttackSpeed = Res_Creature.AtkSpd;
		iCriticalRate = Mathf.RoundToInt(Res_Creature.CriticalRate * 1000);
		fCriticalDamageRate = Res_Creature.CritcalMultiple;
		AttackType = Res_Creature.AtkType;
		ArmorType = Res_Creature.ArmorType;
		ClassType = Res_Creature.Class;
		// A unit with no projectile ID is melee; a ranged unit has its projectile precached.
		bIsMeleeType = Res_Creature.ProjectileID <= 0;
		if (!bIsMeleeType)
		{
			Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Creature.ProjectileID);
		}
		MoveSpeed = Res_Creature.BattleMoveSpd;
		AreaMoveSpeed = Res_Creature.MoveSpd;
		MaxSpeed = MoveSpeed;
		speed = MoveSpeed;

		bool bEnhanced = Is2ndTranscend();
		// Grade 10 and up gets no grade bonus. Below that, Grade 3 gives exponent 2 and a factor
		// of 1.69, and Grade 0 or 1 gives a factor of 1.
		float fGrade = (Grade > 9.9f) ? 0f : Grade - 1;
		fGrade = Mathf.Max(0f, fGrade);
		fAtkLevel = Utility.Math.GetCalcStat(Grade - 1, Res_Creature.Atk, Level, Enchant, MedicineUseAtk, bEnhanced) * Mathf.Pow(1.3f, fGrade);
		fDefLevel = Utility.Math.GetCalcStat(Grade - 1, Res_Creature.Def, Level, Enchant, MedicineUseDef, bEnhanced) * Mathf.Pow(1.3f, fGrade);
		fHP = Utility.Math.GetCalcStat(Grade - 1, Res_Creature.HP, Level, Enchant, MedicineUseHp, bEnhanced) * Mathf.Pow(1.3f, fGrade);
		// Only heroes add their equipment's values.
		if (heroInfo != null)
		{
			fAtkLevel += equipmentList.AtkLevel;
			fDefLevel += equipmentList.DefLevel;
			fHP += equipmentList.HP;
		}
		// The full HP at creation, equipment included, becomes the maximum.
		fMaxHP = fHP;
	}

	protected virtual void InitAIController()
	{
		AICtrl = gameObject.AddComponent<AIController>();
	}

	//// ResCreature의 스킬들을 ResSkill의 클래스로 생성
	protected virtual void InitSkills()
	{
		// There are eight skill slots; a slot's index also picks its animation name from
		// SkillAnims, which is empty when missing.
		for (int i = 0; i < 8; ++i)
		{
			int iSkill = Res_Creature.GetSkill(i);
			if (iSkill <= 0)
			{
				continue;
			}
			ResSkill rs = ResouceManager.instance.GetResSkill(iSkill);
			if (rs == null)
			{
				continue;
			}
			GameObject obj = new GameObject(rs.ClassName);
			// The component is created from the class name in the skill table; if that class is
			// not a Skill, the object is destroyed.
			Skill sk = obj.AddComponent(rs.ClassName) as Skill;
			if (sk == null)
			{
				Destroy(obj);
				continue;
			}
			string strAnim = (Res_Creature.SkillAnims != null && i < Res_Creature.SkillAnims.Length) ? Res_Creature.SkillAnims[i] : string.Empty;
			sk.Init(rs, strAnim, this, GC);
			// The first four action skills become active ones, used through UseActiveSkill; any
			// further action skills, and all other types, run as auto skills.
			if (rs.Type == ResSkill.eActionType.Action && ActiveSkills.Count < ActiveSkillCount)
			{
				ActiveSkills.Add(sk);
			}
			else
			{
				AutoSkills.Add(sk);
			}
			// Skill objects stay off until Spawn calls StartSkills.
			obj.SetActive(false);
		}
	}

	protected virtual IEnumerator HHH()
	{
		yield return null;
	}

	protected virtual void StartSkills()
	{
		// Auto skills start acting at once; active skills are only switched on, and wait for
		// UseActiveSkill.
		for (int i = 0; i < AutoSkills.Count; ++i)
		{
			AutoSkills[i].gameObject.SetActive(true);
			AutoSkills[i].Action();
		}
		for (int i = 0; i < ActiveSkills.Count; ++i)
		{
			ActiveSkills[i].gameObject.SetActive(true);
		}
	}

	protected virtual void wkqdksjgwl()
	{
	}

	public bool Is2ndTranscend()
	{
		// Without heroInfo the answer is false.
		return heroInfo != null && heroInfo.Transcend >= 2;
	}

	/// <summary>
	/// Stats are set only by InitStats, so this leaves the attack, defense and HP already computed
	/// unchanged.
	/// </summary>
	public void SetHeroInfo(HeroInfo InHeroInfo)
	{
		heroInfo = InHeroInfo;
		if (InHeroInfo != null)
		{
			equipmentList.SetHeroInfo(InHeroInfo);
		}
	}

	public void SetFriendInfo(FriendBattleInfo InInfo)
	{
		friendInfo = InInfo;
		IsFriend = 1;
	}

	public virtual void Spawn(bool bActive = true)
	{
		// Spawn(false) leaves the unit unspawned and hidden, with no skills started; each
		// Spawn(true) starts the skills again.
		bIsSpawned = bActive;
		bIsDied = false;
		DiedTime = 0;
		gameObject.SetActive(bActive);
		if (!bActive)
		{
			return;
		}
		StartSkills();
		PlayAnimation("Idle", 1f, 0.3f, true);
		Singleton<UnitInfoHUDManager>.instance.Active(this);
		//// 보스가 나오면 플레이어 화면에 체력 바
		ResCreature.eCharacterType eChar = Res_Creature.CharType;
		// Only units off team 0 of the four boss types get the player's boss bar, and only when GC
		// has a PlayerController.
		if (GC != null && TeamIndex != 0 && (eChar == ResCreature.eCharacterType.Boss || eChar == ResCreature.eCharacterType.StageBoss
			|| eChar == ResCreature.eCharacterType.TDBoss || eChar == ResCreature.eCharacterType.TDBoss_Tower))
		{
			PlayerController pc = GC.GetComponent<PlayerController>();
			if (pc != null)
			{
				pc.AddBoss(this);
			}
		}
	}

	public virtual int GetTeamIndex()
	{
		return TeamIndex;
	}

	public void SetAutoPlay(bool bAuto)
	{
		bAutoPlay = bAuto;
	}

	public bool IsAutoPlay()
	{
		return bAutoPlay;
	}

	/// <summary>
	/// Null entries are skipped; an empty Buffer sums to 0.
	/// </summary>
	float SumBuffer(System.Func<Skill, float> f)
	{
		float fSum = 0f;
		for (int i = 0; i < Buffer.Count; ++i)
		{
			if (Buffer[i] != null)
			{
				fSum += f(Buffer[i]);
			}
		}
		return fSum;
	}

	public double GetMaxHP()
	{
		return fMaxHP;
	}

	public float GetHPRate()
	{
		// A maximum HP of 0 gives a rate of 0 instead of dividing by zero.
		return fMaxHP > 0 ? (float)(fHP / fMaxHP) : 0f;
	}

	public float GetAttackLevel()
	{
		// Buff sums work as fractions of the base: 0.2 gives 1.2 times the base, and any sum of -1
		// or below gives 0.
		return fAtkLevel * Mathf.Max(0f, 1f + SumBuffer(s => s.GetAttackLevel(this)));
	}

	public float GetDefLevel()
	{
		return fDefLevel * Mathf.Max(0f, 1f + SumBuffer(s => s.GetDefLevel(this)));
	}

	public float GetAttackSpeed()
	{
		// Attack speed is an interval, so buffs divide it: 1.0 with a sum of 0.25 gives 0.8. The
		// divisor floors at 0.1, so the interval gets at most 10 times shorter.
		return fAttackSpeed / Mathf.Max(0.1f, 1f + SumBuffer(s => s.GetAttackSpeed(this)));
	}

	public float GetMoveSpeed()
	{
		return MoveSpeed * Mathf.Max(0f, 1f + SumBuffer(s => s.GetMoveSpeed(this)));
	}

	public int GetCriticalRate()
	{
		// Decreases use the same thousandths and can push the rate below 0.
		return iCriticalRate - Mathf.RoundToInt(SumBuffer(s => s.GetCriticalRateDecrease(this)));
	}

	public float GetCriticalDamageRate()
	{
		// A critical hit never deals less than normal damage.
		return Mathf.Max(1f, fCriticalDamageRate - SumBuffer(s => s.GetCriticalDamageRateDecrease(this)));
	}

	public float GetHealAmountRate()
	{
		return 1f + SumBuffer(s => s.GetHealAmountRate(this));
	}

	public float GetResistDebuffRate()
	{
		return SumBuffer(s => s.GetResistDebuffRate(this));
	}

	public float GetSightRange()
	{
		return Res_Creature.SightRange;
	}

	public float GetAttackRange()
	{
		// This adds the unit's own radius, and IsInAttackRange adds the target's: a range of 5
		// between two scale-1 units reaches 5 + 1.5 + 1.5 = 8.
		return Res_Creature.AtkRange + GetRadius();
	}

	public float GetRadius()
	{
		// The radius is 1.5 times the scale and the height 6 times, with a scale of 0 or less
		// counting as 1.
		return (Res_Creature.Scale > 0 ? Res_Creature.Scale : 1f) * 1.5f;
	}

	public float GetHeight()
	{
		return (Res_Creature.Scale > 0 ? Res_Creature.Scale : 1f) * 6f;
	}

	public Vector3 GetFeetPosition()
	{
		return transform.position;
	}

	public Quaternion GetRotation()
	{
		return transform.rotation;
	}

	public void SetPosition(Vector3 vPos)
	{
		transform.position = vPos;
		// Resetting Destination keeps the unit from walking back to its old goal.
		Destination = vPos;
	}

	public void SetRotation(Quaternion qRot)
	{
		transform.rotation = qRot;
	}

	public void SetDestination(Vector3 vPos)
	{
		Destination = vPos;
		// MoveToDestination does the walking; this only clears the reached flag.
		bIsTargetReached = false;
	}

	public Vector3 GetDestination()
	{
		return Destination;
	}

	public void MoveTo(Vector3 vPos)
	{
		// A player move drops any locked target and forces the AI into MoveTo.
		UnLockTarget();
		SetDestination(vPos);
		if (AICtrl != null)
		{
			AICtrl.ChangeState(AIController.State.MoveTo, true);
		}
	}

	public virtual void MoveStop()
	{
		Destination = transform.position;
		bIsTargetReached = true;
	}

	//// 목적지로 이동, 도착하면 true
	public virtual bool MoveToDestination(float fSpeed, float fStopDistance)
	{
		// While the unit cannot move, is bound or is frozen, the call returns false and leaves the
		// reached flag alone.
		if (!canMove || bBinding || bIsFreeze)
		{
			return false;
		}
		Vector3 vPos = transform.position;
		Vector3 vDir = Destination - vPos;
		// Movement and distance ignore height.
		vDir.y = 0;
		float fDist = vDir.magnitude;
		if (fDist <= fStopDistance)
		{
			bIsTargetReached = true;
			return true;
		}
		float fStep = fSpeed * Time.deltaTime;
		// The last step stops at the stop distance: distance 10, stop 1, speed 5 and a 2 s frame
		// give a step of 10, which is cut to 9, and the goal counts as reached.
		if (fStep >= fDist - fStopDistance)
		{
			fStep = fDist - fStopDistance;
			bIsTargetReached = true;
		}
		transform.position = vPos + vDir / fDist * fStep;
		transform.rotation = Quaternion.LookRotation(vDir / fDist);
		PlayAnimation("Run", 1f, 0.3f, true);
		return bIsTargetReached;
	}

	public virtual void UpdateMove()
	{
	}

	/// <summary>
	/// Returns vPos itself, and succeeds whenever the range is positive.
	/// </summary>
	public bool GetNearestPositionTarget(Vector3 vPos, ref Vector3 vResult, float fRange)
	{
		vResult = vPos;
		return fRange > 0;
	}

	public float GetDistance(Unit ut)
	{
		Vector3 v = ut.transform.position - transform.position;
		v.y = 0;
		return v.magnitude;
	}

	public bool IsInAttackRange(Unit ut)
	{
		return ut != null && GetDistance(ut) <= GetAttackRange() + ut.GetRadius();
	}

	public bool IsInSiteRange(Unit ut, float fRate = 1f)
	{
		return ut != null && GetDistance(ut) <= GetSightRange() * fRate + ut.GetRadius();
	}

	/// <summary>
	/// Only checks that a unit was given; facing is not tested.
	/// </summary>
	public bool IsInAttackAngle(Unit ut)
	{
		return ut != null;
	}

	public bool IsEnemy(Unit ut)
	{
		// Uses the current team indexes, so a fascinated unit treats its own side as enemies.
		return ut != null && ut != this && ut.GetTeamIndex() != GetTeamIndex();
	}

	//// 가장 가까운 살아있는 적
	public virtual Unit FindNearestEnemy()
	{
		Unit best = null;
		float fBest = float.MaxValue;
		for (int i = 0; i < GC.GetUnitNum(); ++i)
		{
			Unit ut = GC.GetUnit(i);
			// Dead, unspawned and hidden units are skipped; at equal distance the earlier index
			// wins.
			if (!IsEnemy(ut) || ut.bIsDied || !ut.bIsSpawned || ut.bIsHidden)
			{
				continue;
			}
			float fDist = GetDistance(ut);
			if (fDist < fBest)
			{
				fBest = fDist;
				best = ut;
			}
		}
		return best;
	}

	public virtual Unit FindHealTarget(float LowerHP)
	{
		return null;
	}

	public Unit FindLowestMaxHP(int iTeamIndex)
	{
		Unit best = null;
		for (int i = 0; i < GC.GetUnitNum(); ++i)
		{
			Unit ut = GC.GetUnit(i);
			// Counts alive members of the team, this unit included, whether spawned or not; at
			// equal maximum HP the earlier index wins.
			if (ut.GetTeamIndex() == iTeamIndex && !ut.bIsDied && (best == null || ut.GetMaxHP() < best.GetMaxHP()))
			{
				best = ut;
			}
		}
		return best;
	}

	public void SetTargetUnit(Unit ut)
	{
		TargetUnit = ut;
		// Target and TargetUnit always change together here.
		Target = (ut != null) ? ut.gameObject : null;
	}

	public void SetTarget(GameObject obj)
	{
		SetTargetUnit(obj != null ? obj.GetComponent<Unit>() : null);
	}

	public void SetOwner(Unit InOwner)
	{
		Owner = InOwner;
	}

	public void SetTargetByTaunt(Unit ut)
	{
		// Units that resist taunts, and null or dead taunters, are ignored; the AI switches to
		// chasing only when it can be controlled.
		if (bResistTaunt || ut == null || ut.bIsDied)
		{
			return;
		}
		SetTargetUnit(ut);
		if (AICtrl != null && AICtrl.IsCanControl())
		{
			AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, true);
		}
	}

	public void SetResistTaunt(bool bResist)
	{
		bResistTaunt = bResist;
	}

	public GameObject GetTarget()
	{
		return Target;
	}

	public virtual Unit GetTargetUnit()
	{
		return TargetUnit;
	}

	public void LockTarget(GameObject obj)
	{
		Unit ut = obj != null ? obj.GetComponent<Unit>() : null;
		SetTargetUnit(ut);
		// A null object, or one without a Unit, clears both the target and the lock; while a lock
		// holds, TakeDamage does not retarget.
		bLockTarget = ut != null;
		if (ut != null && AICtrl != null)
		{
			AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, true);
		}
	}

	public void UnLockTarget()
	{
		bLockTarget = false;
	}

	public bool IsLockTarget()
	{
		return bLockTarget;
	}

	public bool IsAttacking()
	{
		return TargetUnit != null && !TargetUnit.bIsDied;
	}

	public virtual bool IsCanAttack()
	{
		return IsAttacking() && IsInAttackRange(TargetUnit) && IsInAttackAngle(TargetUnit);
	}

	//// 공격 쿨타임이 지났으면 공격
	public bool UpdateAttack()
	{
		// There is no attack before the cooldown ends, while frozen, or while a skill runs.
		if (Time.time < NextAttackTime || bIsFreeze || CurrentSkill != null)
		{
			return false;
		}
		// At time 10 with a 0.8 interval, the next attack comes at 10.8; the interval never drops
		// below 0.1.
		NextAttackTime = Time.time + Mathf.Max(0.1f, GetAttackSpeed());
		if (TargetUnit != null)
		{
			Vector3 vDir = TargetUnit.transform.position - transform.position;
			vDir.y = 0;
			// Turning is skipped when both units stand on one spot, where no direction exists.
			if (vDir.sqrMagnitude > 0.0001f)
			{
				transform.rotation = Quaternion.LookRotation(vDir.normalized);
			}
		}
		PlayAnimation("Attack", 1f, 0.1f, false);
		Attack();
		return true;
	}

	public virtual void Attack()
	{
		if (TargetUnit == null || TargetUnit.bIsDied)
		{
			return;
		}
		// Melee units hit at once through GC.Attack. Ranged units fire from half their height, and
		// fall back to a direct hit when the pool has no projectile.
		if (bIsMeleeType || Res_Creature.ProjectileID <= 0)
		{
			GC.Attack(this, TargetUnit, null, 1f);
			return;
		}
		Vector3 vStartPos = transform.position;
		vStartPos.y += GetHeight() * 0.5f;
		Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Creature.ProjectileID);
		if (proj != null)
		{
			proj.SetTargetAndPlay(TargetUnit, this, vStartPos, GC, null, 0, false, 1f);
		}
		else
		{
			GC.Attack(this, TargetUnit, null, 1f);
		}
	}

	//// 확률(1000분율)로 발동. 봉인 상태면 발동 못함
	public bool SetCastSkill(float fRate, Unit Victim)
	{
		if (bIsSeal || bIsDied)
		{
			return false;
		}
		if (Victim != null && Victim.bIsDied)
		{
			return false;
		}
		// Random.Range with ints excludes 1000, so a rate of 250 passes for 250 of the 1000
		// values, which is 25 percent.
		return Random.Range(0, 1000) < fRate;
	}

	//// 데미지 받음. bIsDot : 지속 데미지
	public virtual void TakeDamage(Unit Attacker, ref float fDamage, ref bool IsCritical, Skill sk, float fDefSumLevel, bool bIsDot, bool bIgnoreSkills = false)
	{
		// A dead or unspawned unit takes no damage.
		if (bIsDied || !bIsSpawned)
		{
			return;
		}
		// Invincibility sets the damage to zero, but the rest of the method still runs, including
		// the HUD number.
		if (bIsInvincible && Time.time < EndTime_Invincible)
		{
			fDamage = 0;
		}
		if (!bIgnoreSkills)
		{
			float fOriDamage = fDamage;
			// Walking a copy lets skills change Buffer during the loop. The first skill to return
			// false cancels the damage and stops the rest, and each skill sees the damage from
			// before any skill ran as fOriDamage.
			Skill[] skills = Buffer.ToArray();
			for (int i = 0; i < skills.Length; ++i)
			{
				if (skills[i] != null && !skills[i].TakeDamage(Attacker, this, ref fDamage, ref IsCritical, sk, false, fOriDamage, fDefSumLevel))
				{
					fDamage = 0;
					break;
				}
			}
		}
		fDamage = Mathf.Max(0f, fDamage);
		// The biggest hit dealt by team 0 is kept in the static MaxDmgPoint.
		if (Attacker != null && Attacker.GetTeamIndex() == 0 && fDamage > GameController.MaxDmgPoint)
		{
			GameController.MaxDmgPoint = fDamage;
		}
		fHP -= fDamage;
		LastAttacker = Attacker;
		Singleton<UnitDamageHUDManager>.instance.Show(this, fDamage, IsCritical, false);
		// HP is floored at 0 before Died, and GC then hears of the kill.
		if (fHP <= 0)
		{
			fHP = 0;
			Died();
			if (GC != null)
			{
				GC.DiedCallback(Attacker, this);
			}
		}
		else
		{
			PlayAnimation("Take", 1f, 0.1f, false);
			// A hurt unit with no target, a controllable AI and no lock turns on its attacker.
			if (TargetUnit == null && Attacker != null && AICtrl != null && AICtrl.IsCanControl() && !bLockTarget)
			{
				SetTargetUnit(Attacker);
				AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
			}
		}
	}

	public virtual void HealHP(Unit Helper, double fAmount, bool bIsCritical, Skill sk = null)
	{
		if (bIsDied)
		{
			return;
		}
		// The heal rate scales the amount, and HP caps at the maximum while the HUD shows the
		// scaled amount: a unit at 90 of 100 HP healed by 30 ends at 100 and shows 30.
		float fHeal = (float)fAmount * GetHealAmountRate();
		if (Helper != null && Helper.GetTeamIndex() == 0 && fHeal > GameController.MaxHealPoint)
		{
			GameController.MaxHealPoint = fHeal;
		}
		fHP = System.Math.Min(GetMaxHP(), fHP + fHeal);
		Singleton<UnitDamageHUDManager>.instance.Show(this, fHeal, bIsCritical, true);
	}

	public virtual void Died()
	{
		bIsDied = true;
		fHP = 0;
		canMove = false;
		if (CharacterCtrl)
		{
			CharacterCtrl.enabled = false;
		}
		// Clearing the target and the skill first keeps the AI and the animation from acting on
		// them while the unit is dead.
		SetTargetUnit(null);
		CurrentSkill = null;
		if (AICtrl != null)
		{
			AICtrl.ChangeState(AIController.State.Died, true);
		}
		PlayAnimation("Die", 1f, 0.1f, false);
		DiedTime = Time.time;
		if (GC != null)
		{
			// LastAttacker is whoever last went through TakeDamage on this unit; every unit's
			// skills, including this unit's own, receive it.
			for (int i = 0; i < GC.GetUnitNum(); ++i)
			{
				Unit ut = GC.GetUnit(i);
				ut.AutoSkills.ForEach(s => PostDiedSkills.Add(s));
				ut.ActiveSkills.ForEach(s => PostDiedSkills.Add(s));
			}
			foreach (Skill sk in PostDiedSkills)
			{
				sk.PostDied(LastAttacker, this);
			}
			PostDiedSkills.Clear();
		}
	}

	public virtual bool Revive(double InHp = 0, Unit NearTarget = null, bool bForceRevive = false)
	{
		// Revival works only during BattleBegin, unless forced.
		if (!bForceRevive && GC.battleState != GameController.BattleState.BattleBegin)
		{
			return false;
		}
		gameObject.SetActive(true);
		bIsSpawned = true;
		bIsDied = false;
		ClearUnitValue();
		// An InHp of 0 or below revives the unit with full HP.
		fHP = (InHp > 0) ? (float)InHp : GetMaxHP();
		DiedTime = 0;
		CurrentSkill = null;
		if (CharacterCtrl)
		{
			CharacterCtrl.enabled = true;
		}
		if (NearTarget != null)
		{
			SetPosition(NearTarget.GetFeetPosition());
		}
		GC.AddUnitCurrentArea(this);
		PlayAnimation("Idle", 1f, 0.1f, true);
		MoveStop();
		// The AI is reset and sent to find a new target, and every Buffer skill is told of the
		// revival.
		AICtrl.nextState = AIController.State.None;
		AICtrl.ChangeState(AIController.State.FindTarget, true);
		for (int i = 0; i < Buffer.Count; ++i)
		{
			Buffer[i].Revive(this);
		}
		Singleton<UnitInfoHUDManager>.instance.Active(this);
		return true;
	}

	public void ReviveEffect()
	{
		Effect ef = Singleton<EffectPool>.instance.GetEffect(1075, gameObject, true);
		if (ef != null)
		{
			ef.PlayEffect(transform.position);
		}
	}

	/// <summary>
	/// Restores the real team, clears the control states, the target and the lock, and makes the
	/// next attack ready at once.
	/// </summary>
	public virtual void ClearUnitValue()
	{
		canMove = true;
		bIsFreeze = false;
		bIsFascinated = false;
		bIsBlind = false;
		bIsInvincible = false;
		bIsReflected = false;
		bIsSeal = false;
		bBinding = false;
		bIsCursed = false;
		TeamIndex = RealTeamIndex;
		EndTime_Distemperature = 0;
		SetTargetUnit(null);
		bLockTarget = false;
		NextAttackTime = 0;
	}

	public void SetInvincible(float fForSec, bool bSet)
	{
		bIsInvincible = bSet;
		// The end time is set even when bSet is false; UpdateUnitColor clears the flag once that
		// time passes.
		EndTime_Invincible = Time.time + fForSec;
	}

	public void SetReflectedState(float fForSec)
	{
		bIsReflected = true;
		EndTime_Reflected = Time.time + fForSec;
	}

	public void SetCursedState(float fForSec)
	{
		bIsCursed = true;
		EndTime_Cursed = Time.time + fForSec;
	}

	public void SetHide(bool bHide)
	{
		bIsHidden = bHide;
		if (bHide)
		{
			for (int i = 0; i < GC.GetUnitNum(); ++i)
			{
				Unit ut = GC.GetUnit(i);
				// Units targeting this one drop it, unless their own bIsDetected is set.
				if (ut.TargetUnit == this && !ut.bIsDetected)
				{
					ut.SetTargetUnit(null);
				}
			}
		}
	}

	//// 상태이상 (기절, 빙결, 수면, 봉인, 매혹...). 저항하면 false
	public virtual bool SetDistemperature(AIController.State InState, float InStartTime, float InForSec, out float InTotalTime)
	{
		InTotalTime = 0;
		// Dead or invincible units resist outright.
		if (bIsDied || (bIsInvincible && Time.time < EndTime_Invincible))
		{
			return false;
		}
		float fResist = SumBuffer(s => s.GetResistDistemperatureRate(this)) + GetResistDebuffRate();
		// The resist sum works as a chance: 0.3 makes the effect fail 30 percent of the time.
		if (fResist > 0 && Random.Range(0f, 1f) < fResist)
		{
			return false;
		}
		// The duration shrinks by the time resist: 4 s with 0.25 becomes 3 s.
		float fTime = InForSec * Mathf.Max(0f, 1f - SumBuffer(s => s.GetResistDistemperatureTime(this)));
		InTotalTime = fTime;
		float fEnd = InStartTime + fTime;
		switch (InState)
		{
		// State None means binding: it only extends EndTime_Binding and skips the AI and skill
		// notices.
		case AIController.State.None:
			bBinding = true;
			EndTime_Binding = Mathf.Max(EndTime_Binding, fEnd);
			return true;
		case AIController.State.Seal:
			bIsSeal = true;
			break;
		case AIController.State.Fascinated:
			bIsFascinated = true;
			// Fascination moves the unit to the other side, 0 to 1 and anything else to 0, and
			// drops its target.
			TeamIndex = (RealTeamIndex == 0) ? 1 : 0;
			SetTargetUnit(null);
			break;
		default:
			bIsFreeze = true;
			break;
		}
		// End times only grow: an effect ending at 10 leaves an existing end of 12 unchanged.
		EndTime_Distemperature = Mathf.Max(EndTime_Distemperature, fEnd);
		AICtrl.SetDistemperature(InState, EndTime_Distemperature);
		// The auto skills of every unit hear of the new state.
		for (int i = 0; i < GC.GetUnitNum(); ++i)
		{
			Unit ut = GC.GetUnit(i);
			for (int j = 0; j < ut.AutoSkills.Count; ++j)
			{
				ut.AutoSkills[j].PostChangeAIState(this, InState);
			}
		}
		return true;
	}

	public void EndDistemperature()
	{
		// Binding is left to its own timer.
		bIsFreeze = false;
		bIsSeal = false;
		if (bIsFascinated)
		{
			bIsFascinated = false;
			TeamIndex = RealTeamIndex;
			SetTargetUnit(null);
		}
	}

	public bool UseActiveSkill(int iIndex, out Skill.Reason reason)
	{
		reason = Skill.Reason.None;
		// The reason is NoSkill for a bad index and CannotAct when dead, frozen or sealed;
		// otherwise it is the skill's own reason.
		if (iIndex < 0 || iIndex >= ActiveSkills.Count || ActiveSkills[iIndex] == null)
		{
			reason = Skill.Reason.NoSkill;
			return false;
		}
		Skill sk = ActiveSkills[iIndex];
		if (bIsDied || bIsFreeze || bIsSeal)
		{
			reason = Skill.Reason.CannotAct;
			return false;
		}
		if (!sk.IsUsable())
		{
			reason = sk.Reason_CannotUse;
			return false;
		}
		sk.Use();
		return true;
	}

	public void GetActiveSkill_CoolTime(int iIndex, ref float fRemainTime, ref float fCoolTime)
	{
		fRemainTime = 0;
		fCoolTime = 0;
		if (iIndex < 0 || iIndex >= ActiveSkills.Count || ActiveSkills[iIndex] == null)
		{
			return;
		}
		Skill sk = ActiveSkills[iIndex];
		fCoolTime = sk.Res_Skill.CoolTime;
		// For a skill started at 10 with an 8 s cooldown, the remaining time at 15 is 3.
		fRemainTime = Mathf.Max(0f, sk.StartTime + fCoolTime - Time.time);
	}

	public float GetUnitCoolTime()
	{
		return GC.GetGlobalCoolTime(GetTeamIndex());
	}

	public float GetUnitCoolDownEndTime()
	{
		return GC.GetGlobalCoolDownEndTime(GetTeamIndex());
	}

	public virtual void PlayAnimation(string szAnim, float fTargetWeight, float fFadeLength, bool bIsLoop)
	{
		if (Model == null)
		{
			return;
		}
		// During a skill or while frozen, only Die may play.
		if (szAnim != "Die" && (CurrentSkill != null || bIsFreeze))
		{
			return;
		}
		// Once Die is the current clip, every later request is ignored.
		if (CurrentAnimState != null && CurrentAnimState.name == "Die")
		{
			return;
		}
		// A looping clip that is already playing is not restarted.
		if (bIsLoop && CurrentAnimState != null && CurrentAnimState.name == szAnim && Model.animation.wrapMode == WrapMode.Loop)
		{
			return;
		}
		SetAnimationCullType(szAnim);
		Model.animation.wrapMode = bIsLoop ? WrapMode.Loop : WrapMode.Once;
		Model.animation.CrossFade(szAnim);
		CurrentAnimState = Model.animation[szAnim];
	}

	public void SetAnimationCullType(string szAnim)
	{
		// Die animates even off screen; other clips stop animating when not rendered.
		Model.animation.cullingType = (szAnim == "Die") ? AnimationCullingType.AlwaysAnimate : AnimationCullingType.BasedOnRenderers;
	}

	public virtual void UpdateAnimation()
	{
		if (CurrentAnimState == null || Model == null)
		{
			return;
		}
		// A one-shot clip that has ended hands control to AnimEnd.
		if (Model.animation.wrapMode == WrapMode.Once && !Model.animation.isPlaying)
		{
			AnimEnd();
		}
	}

	public void AnimEnd()
	{
		// A dead unit stays on its last clip; otherwise any running skill ends and Idle plays.
		if (bIsDied)
		{
			return;
		}
		if (CurrentSkill != null)
		{
			CurrentSkill = null;
		}
		CurrentAnimState = null;
		PlayAnimation("Idle", 1f, 0.3f, true);
	}

	public Material GetSkin()
	{
		Renderer r = Model != null ? Model.GetComponentInChildren<Renderer>() : null;
		if (r == null && Model != null)
		{
			// A model with no renderer gets a MeshRenderer, so a material can still be returned.
			r = Model.AddComponent<MeshRenderer>();
		}
		return r != null ? r.material : null;
	}

	/// <summary>
	/// Clears each timed flag once its end time has passed; nothing here changes color.
	/// </summary>
	public virtual void UpdateUnitColor()
	{
		if (bIsInvincible && Time.time >= EndTime_Invincible)
		{
			bIsInvincible = false;
		}
		if (bIsReflected && Time.time >= EndTime_Reflected)
		{
			bIsReflected = false;
		}
		if (bIsCursed && Time.time >= EndTime_Cursed)
		{
			bIsCursed = false;
		}
		if (bBinding && Time.time >= EndTime_Binding)
		{
			bBinding = false;
		}
	}

	protected virtual void FixedUpdate()
	{
	}

	protected virtual void Update()
	{
		// Animation updates pause while the unit is frozen.
		if (!bIsFreeze)
		{
			UpdateAnimation();
		}
		UpdateUnitColor();
		UpdateMove();
		// A DiedTime of 0 means alive. A unit that died at 20 with a DisableSecond of 3 is hidden
		// on the first frame after 23.
		if (DiedTime != 0 && Time.time - DiedTime > DisableSecond)
		{
			gameObject.SetActive(false);
		}
	}
}
