/*
 * A summoned unit run by AIController_Minion whose stats come from its Owner. InitStats loads
 * resource values and copies the Owner's level, enchant, grade and medicine use. It then scales
 * attack, defense and HP through GetCalcStat and a factor of 1.3 per grade. RefreshStat repeats
 * that from Res_Creature before each revive. Revive needs BattleBegin and an Owner, places the
 * minion at a position searched around the Owner, and shows its skill objects again. PlayAnimation
 * keeps skills, freezes and Die from being cut off.
 */
using UnityEngine;
using System.Collections;

public class Minion : Unit
{
	public Minion()
	{
	}

	public override void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, float InMedicineUseAtk, float InMedicineUseDef, float InMedicineUseHp,
		int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0, HeroInfo InHeroInfo = null)
	{
		base.Init(idx, iResIndex, InLevel, InGrade, InEnchant, InMedicineUseAtk, InMedicineUseDef, InMedicineUseHp, iTeamIndex, iAreaIndex, iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime, InHeroInfo);

		this.bCreature = false;	//// 크리쳐 계열은 UnitInfoHUD 표시 막기 위해 false	
	}

	protected override void InitAIController()
	{
		this.AICtrl = this.gameObject.AddComponent(typeof(AIController_Minion)) as AIController;
	}

	protected override IEnumerator HHH()
	{
		yield return null;
	}

	protected override void StartSkills()
	{
	}

	#region ## Unit init virtual 함수 ##
	/// <summary>
	/// Raw resource stats are stored first, and below they are fed back into GetCalcStat as the
	/// base values.
	/// </summary>
	protected override void InitStats()
	{
		//// 스탯 초기화
		fAttackSpeed = Res_Creature.AtkSpd;
		fHP = Res_Creature.HP;
		fAtkLevel = Res_Creature.Atk;
		fDefLevel = Res_Creature.Def;
		// The resource rate is rounded to a per-mille integer, so 0.15 becomes 150.
		iCriticalRate = Mathf.RoundToInt(Res_Creature.CriticalRate * 1000);
		fCriticalDamageRate = Res_Creature.CritcalMultiple;

		AttackType = Res_Creature.AtkType;
		ArmorType = Res_Creature.ArmorType;
		ClassType = (idEngineInfo.eUnitClass)Res_Creature.Class;

		// A positive projectile id marks a ranged unit and precaches that projectile now. Zero or
		// less marks it melee.
		if (Res_Creature.ProjectileID > 0)
		{
			Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Creature.ProjectileID);
			bIsMeleeType = false;
		}
		else
		{
			bIsMeleeType = true;
		}




		MoveSpeed = Res_Creature.BattleMoveSpd;
		AreaMoveSpeed = Res_Creature.MoveSpd;
		MaxSpeed = MoveSpeed;
		speed = MoveSpeed;


		//// Level & Grade Stat 적용
		this.Grade = 0;
		bool _bEnhanced = false;

		// Grade starts at 0. With an Owner, it becomes the Owner's Grade minus one, and the three
		// medicine bonuses are copied as well.
		if (Owner != null)
		{
			this.Level = Owner.Level;
			this.Enchant = Owner.Enchant;
			this.Grade = Owner.Grade - 1;	//// 표시용 Grade는 0부터
			MedicineUseAtk = Owner.MedicineUseAtk;
			MedicineUseDef = Owner.MedicineUseDef;
			MedicineUseHp = Owner.MedicineUseHp;
			_bEnhanced = Owner.Is2ndTranscend();
		}

		// For example, Owner.Grade 5 gives Grade 4 and a factor of 1.3^4 ≈ 2.86. Above 9.9 the
		// exponent drops to 0, so the factor is 1.
		float _grade = Grade;

		if (_grade > 9.9f)
		{
			_grade = 0f;
		}

		this.fAtkLevel = (float)Utility.Math.GetCalcStat((float)this.Grade, this.fAtkLevel, (float)this.Level, (float)this.Enchant, this.MedicineUseAtk, _bEnhanced) * Mathf.Pow(1.3f, _grade);
		this.fDefLevel = (float)Utility.Math.GetCalcStat((float)this.Grade, this.fDefLevel, (float)this.Level, (float)this.Enchant, this.MedicineUseDef, _bEnhanced) * Mathf.Pow(1.3f, _grade);
		this.fHP = (float)Utility.Math.GetCalcStat((float)this.Grade, (float)this.fHP, (float)this.Level, (float)this.Enchant, this.MedicineUseHp, _bEnhanced) * Mathf.Pow(1.3f, _grade);


		this.fMaxHP = this.fHP;
	}

	/// <summary>
	/// Same formula as InitStats, but always starting from Res_Creature values, so repeated calls
	/// do not compound. Without an Owner, nothing changes.
	/// </summary>
	public void RefreshStat()
	{
		if (Owner == null)
		{
			return;
		}


		//// Level & Grade Stat 적용
		this.Level = Owner.Level;
		this.Enchant = Owner.Enchant;
		this.Grade = Owner.Grade - 1;	//// 표시용 Grade는 0부터
		MedicineUseAtk = Owner.MedicineUseAtk;
		MedicineUseDef = Owner.MedicineUseDef;
		MedicineUseHp = Owner.MedicineUseHp;
		bool _bEnhanced = Owner.Is2ndTranscend();

		float _grade = Grade;
		if (_grade > 9.9f)
		{
			_grade = 0f;
		}

		this.fAtkLevel = (float)Utility.Math.GetCalcStat((float)this.Grade, this.Res_Creature.Atk, (float)this.Level, (float)this.Enchant, this.MedicineUseAtk, _bEnhanced) * Mathf.Pow(1.3f, _grade);
		this.fDefLevel = (float)Utility.Math.GetCalcStat((float)this.Grade, this.Res_Creature.Def, (float)this.Level, (float)this.Enchant, this.MedicineUseDef, _bEnhanced) * Mathf.Pow(1.3f, _grade);
		this.fHP = (float)Utility.Math.GetCalcStat((float)this.Grade, this.Res_Creature.HP, (float)this.Level, (float)this.Enchant, this.MedicineUseHp, _bEnhanced) * Mathf.Pow(1.3f, _grade);

		this.fMaxHP = this.fHP;
	}
	#endregion ## Unit init virtual 함수 ##

	public override bool Revive(double InHp = 0, Unit NearTarget = null, bool bForceRevive = false)
	{
		// An Owner is required, because stats, area, wave and placement all read from it.
		if (GC.battleState != GameController.BattleState.BattleBegin || Owner == null)
		{
			return false;
		}

			
		//// 부활(새로 생성)
		RefreshStat();	//// 부활 시점에 주인의 스탯을 새로 계산해야함. Init안에서 주인 스탯 가져올 수 없기 때문에 따로 작업

		this.bIsSpawned = true;
		this.gameObject.SetActive(true);
		this.bIsDied = false;


		this.ClearUnitValue();
		GC.AddUnitCurrentArea(this);	//// 현재 area에 추가
		this.AICtrl.nextState = AIController.State.FindTarget;

		// Zero InHp fills to max. Other values are not applied, leaving the HP set by RefreshStat.
		if (InHp == 0)
		{
			this.fHP = GetMaxHP();
		}

		this.AreaIndex = Owner.AreaIndex;	//// 현재 있는 라인
		this.Wave = Owner.Wave;


		CharacterCtrl.enabled = true;

		this.DiedTime = 0;
		this.CurrentSkill = null;
		Model.animation.CrossFade("Idle");
		CurrentAnimState = Model.animation["Idle"];

		this.MoveStop();

		// nextState is cleared again before ChangeState, replacing the FindTarget set earlier, and
		// the switch to FindTarget then happens with false.
		this.AICtrl.nextState = AIController.State.None;
		this.AICtrl.ChangeState(AIController.State.FindTarget, false);

		// Hud
		Singleton<UnitInfoHUDManager>.instance.Active(this);

		// NearTarget only chooses the branch, and its own position is not read. With it, the
		// minion starts at the Owner's feet and a 50-unit search is tried, raising a hit by 5.
		// Next comes a 100-unit search with no raise. If both fail, the minion stays at the
		// Owner's feet. Without it, the search runs from its own feet within 100, adds 3 to the
		// height, and the result is set whether or not the search reports success.
		Vector3 _unitPosition = new Vector3();

		if (NearTarget != null)
		{
			Vector3 _vOwner = Owner.GetFeetPosition();
			SetPosition(_vOwner);

			if (GetNearestPositionTarget(_vOwner, ref _unitPosition, 50f))
			{
				_unitPosition.y += 5f;
				SetPosition(_unitPosition);
			}            
			else if (GetNearestPositionTarget(_vOwner, ref _unitPosition, 100f))
			{
				SetPosition(_unitPosition);
			}
		}
		else
		{
			GetNearestPositionTarget(GetFeetPosition(), ref _unitPosition, 100);
			_unitPosition.y = _unitPosition.y + 3;
			SetPosition(_unitPosition);
		}

		//// 스킬들 초기화
		for (int _i = 0; _i < this.ActiveSkills.Count; ++_i)
		{
			// Hidden skill objects are only shown again. Unlike Egg, no Action is called here.
			if (this.ActiveSkills[_i].gameObject.activeSelf == false)
			{
				this.ActiveSkills[_i].gameObject.SetActive(true);
			}
		}

		for (int _i = 0; _i < this.AutoSkills.Count; ++_i)
		{
			if (this.AutoSkills[_i].gameObject.activeSelf == false)
			{
				this.AutoSkills[_i].gameObject.SetActive(true);
			}
		}

		return true;
	}

	protected override void Update()
	{
		if (this.bIsFreeze == false)
		{
			this.UpdateAnimation();
		}

		this.UpdateUnitColor();

		// DiedTime 0 means alive. A recorded death hides the object after more than DisableSecond
		// seconds.
		if (DiedTime != 0 && Time.time - DiedTime > DisableSecond)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// CurrentAnimState is what the Die and same-loop guards below read, so it must be updated each
	/// time a clip actually starts.
	/// </summary>
	public override void PlayAnimation(string szAnim, float fTargetWeight, float fFadeLength, bool bIsLoop)
	{
		if (Model == null)
		{
			return;
		}

		//// 죽은 애니매이션은 스킬을 사용했어도 가능함.
		if (szAnim != "Die")
		{
			//// 현재 스킬을 사용 중인데 공격, 피격 모션을 진행하여 스킬 모션이 끊기지 않도록 한다
			if (this.CurrentSkill != null || this.bIsFreeze == true)
			{
				return;
			}
		}

		//// die모션이 진행중이라면 놔두어서 중간에 모션이 바뀌지 않도록한다.
		if (this.CurrentAnimState != null && this.CurrentAnimState.name == "Die")
		{
			return;
		}


		//// 반복동작인데 이미 재생중인 모션이 동일한 상태라면 패스함(애니매이션 중간에 별 이상한 자세가 나오는 경우가 있어서 막아놓음)
		if (Model.animation.wrapMode == WrapMode.Loop && bIsLoop == true &&
			this.CurrentAnimState != null && this.CurrentAnimState.name == szAnim)
		{
			return;
		}


		this.SetAnimationCullType(szAnim);	//// 컬타입 정책 설정
		// The wrap mode is stored on the Animation component itself, and the next call's loop
		// check reads it.
		if (bIsLoop == true)
		{
			Model.animation.wrapMode = WrapMode.Loop;
		}
		else
		{
			Model.animation.wrapMode = WrapMode.Once;
		}


		//// 공격, 피격 모션은 진행중이던 애니매이션이 끊겨도 괜찮으므로 바로 실행
		if (szAnim == "Attack" || szAnim == "Heal")
		{
			Model.animation.Play(szAnim);
		}
		else
		{
			Model.animation.CrossFade(szAnim);	//// 지속되는 모션은 페이드 되었으면 좋겠음(걷기, Die 같은)
		}

		this.CurrentAnimState = Model.animation[szAnim];
	}

	/// <summary>
	/// While the Owner is fascinated, the minion reports the Owner's team. Otherwise it reports its
	/// own.
	/// </summary>
	public override int GetTeamIndex()
	{
		if (Owner != null)
		{
			if (Owner.bIsFascinated == true)
			{
				return Owner.TeamIndex;
			}
		}

		return TeamIndex;
	}
}
