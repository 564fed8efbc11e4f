/*
 * A stationary unit whose stats follow its Owner, run by an AIController_Ward, that never moves,
 * attacks or heals and plays only Idle and Die. InitStats and RefreshStat use one formula: the
 * Owner's level, enchant, grade less one and second transcend go through GetCalcStat, and the
 * result is multiplied by 1.3 to the power of the grade. Revive works only during BattleBegin
 * while some teammate is alive. It recomputes stats, rejoins the current area at the Owner's feet
 * and fires every auto skill. Update hides the object once DisableSecond has passed since
 * DiedTime.
 */
using UnityEngine;
using System.Collections;

public class Egg : Unit
{
	public Egg()
	{

	}


	public override void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, float InMedicineUseAtk, float InMedicineUseDef, float InMedicineUseHp,
		int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0, HeroInfo InHeroInfo = null)
	{
		base.Init(idx, iResIndex, InLevel, InGrade, InEnchant, InMedicineUseAtk, InMedicineUseDef, InMedicineUseHp,
			iTeamIndex, iAreaIndex, iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime, InHeroInfo);

		this.bCreature = false;	//// 크리쳐 계열은 UnitInfoHUD 표시 막기 위해 false	
	}

	/// <summary>
	/// Replaces the base coroutine with one that yields a single frame and ends.
	/// </summary>
	protected override IEnumerator HHH()
	{
		yield return null;
	}

	protected override void InitStats()
	{
		this.fAttackSpeed = Res_Creature.AtkSpd;
		// The resource rate is rounded to a per-mille integer, so 0.15 becomes 150.
		this.iCriticalRate = Mathf.RoundToInt(this.Res_Creature.CriticalRate * 1000);
		this.fCriticalDamageRate = this.Res_Creature.CritcalMultiple;
		this.AttackType = this.Res_Creature.AtkType;
		this.ArmorType = this.Res_Creature.ArmorType;
		this.ClassType = (idEngineInfo.eUnitClass)this.Res_Creature.Class;

		// A positive projectile id marks a ranged unit and precaches that projectile in the
		// ProjectilePool now. Zero or less marks it melee.
		if (Res_Creature.ProjectileID > 0)
		{
			Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Creature.ProjectileID);
			this.bIsMeleeType = false;
		}
		else
		{
			this.bIsMeleeType = true;
		}

		MoveSpeed = Res_Creature.BattleMoveSpd;
		AreaMoveSpeed = Res_Creature.MoveSpd;
		MaxSpeed = MoveSpeed;
		speed = MoveSpeed;


		//// Level & Grade Stat 적용
		this.Grade = 0;
		// Without an Owner, Grade stays 0, level and enchant keep their Init values, and the
		// enhanced flag stays false.
		bool _bEnhanced = false;

		if (Owner != null)
		{
			this.Level = Owner.Level;
			this.Enchant = Owner.Enchant;
			this.Grade = Owner.Grade - 1;	//// 표시용 Grade는 0부터
			_bEnhanced = Owner.Is2ndTranscend();
		}

		// Grades above 9.9 drop the exponent to 0, so the factor is 1. For example, Owner.Grade 3
		// gives Grade 2 and a factor of 1.3^2 = 1.69, while the raw Grade still goes to
		// GetCalcStat.
		float _grade = Grade;

		if (_grade > 9.9f)
		{
			_grade = 0f;
		}

		this.fAtkLevel = (float)Utility.Math.GetCalcStat((float)this.Grade, this.Res_Creature.Atk, (float)this.Level, (float)this.Enchant, this.MedicineUseAtk, _bEnhanced) * Mathf.Pow(1.3f, _grade);
		this.fDefLevel = (float)Utility.Math.GetCalcStat((float)this.Grade, this.Res_Creature.Def, (float)this.Level, (float)this.Enchant, this.MedicineUseDef, _bEnhanced) * Mathf.Pow(1.3f, _grade);
		this.fHP = (float)Utility.Math.GetCalcStat((float)this.Grade, this.Res_Creature.HP, (float)this.Level, (float)this.Enchant, this.MedicineUseHp, _bEnhanced) * Mathf.Pow(1.3f, _grade);

		// Max HP is reset to the freshly computed HP, so each call also refills HP to that value.
		this.fMaxHP = this.fHP;

	}

	/// <summary>
	/// Recomputes stats from the Owner's current level, enchant, grade and second transcend with
	/// the same formula as InitStats, always from Res_Creature values, so repeated calls do not
	/// compound. Without an Owner nothing changes.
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

	protected override void StartSkills()
	{
	}

	protected override void InitAIController()
	{
		AICtrl = gameObject.AddComponent(typeof(AIController_Ward)) as AIController;	//// 와드 AI
	}

	/// <summary>
	/// Only Die and Idle reach the base player. Every other request is dropped.
	/// </summary>
	public override void PlayAnimation(string szAnim, float fTargetWeight, float fFadeLength, bool bIsLoop)
	{
		//// 애니매이션 없는애는 무시
		if (szAnim != "Die" && szAnim != "Idle")
		{
			return;
		}

		base.PlayAnimation(szAnim, fTargetWeight, fFadeLength, bIsLoop);
	}

	public override bool Revive(double InHp = 0, Unit NearTarget = null, bool bForceRevive = false)
	{
		// Revival needs an active battle and an Owner, because the height, area, wave, position
		// and rotation below are all copied from the Owner.
		if (GC.battleState != GameController.BattleState.BattleBegin || Owner == null)
		{
			return false;
		}

		//// 같은 편 유닛이 모두 죽어 있으면 부활시키지 않는다.
		bool _bAllOtherUnitDied = true;
		// One living unit on the same team, as reported by GetTeamIndex, is enough to allow
		// revival.
		for (int _i = 0; _i < GC.GetUnitNum(); ++_i)
		{
			Unit _u = GC.GetUnit(_i);

			if (this.GetTeamIndex() == _u.GetTeamIndex() && _u.bIsDied == false)
			{
				_bAllOtherUnitDied = false;
				break;
			}
		}

		if (_bAllOtherUnitDied == true)
		{
			return false;
		}

		//// 부활
		this.RefreshStat();

		this.bIsSpawned = true;
		this.gameObject.SetActive(true);
		this.bIsDied = false;

		GC.AddUnitCurrentArea(this);

		this.AICtrl.nextState = AIController.State.None;
		this.bIsDied = false;
		this.ClearUnitValue();

		// Zero InHp refills to max. Any other value is not applied, so fHP keeps what RefreshStat
		// computed.
		if (InHp == 0)
		{
			this.fHP = GetMaxHP();
		}

		this.FirstSpawnYPos = Owner.transform.position.y;	//// 라인 기준 높이(지형 높이차 계산에 필요)
		this.AreaIndex = Owner.AreaIndex;	//// 현재 있는 라인
		this.Wave = Owner.Wave;

		this.DiedTime = 0;
		this.CurrentSkill = null;
		this.Model.animation.CrossFade("Idle");
		this.CurrentAnimState = Model.animation["Idle"];


		this.MoveStop();


		// The AI's nextState was cleared to None above, and the AI is then switched straight to
		// Wait.
		this.AICtrl.ChangeState(AIController.State.Wait);

		// Hud
		Singleton<UnitInfoHUDManager>.instance.Active(this);

		//// targetPosition 바로 위치시킴
		this.SetPosition(Owner.GetFeetPosition());
		this.SetRotation(Owner.GetRotation());

		//// 스킬들 초기화
		ActionSkill();

		return true;
	}

	/// <summary>
	/// Shows any hidden auto skill object, then calls Action on each skill in list order.
	/// </summary>
	void ActionSkill()
	{
		for (int _i = 0; _i < this.AutoSkills.Count; ++_i)
		{
			if (this.AutoSkills[_i].gameObject.activeSelf == false)
			{
				this.AutoSkills[_i].gameObject.SetActive(true);
			}

			this.AutoSkills[_i].Action();
		}
	}

	public override void UpdateAnimation()
	{
	}

	public override void UpdateMove()
	{
	}

	public override void Died()
	{
		base.Died();

		//// 소멸 상태로 다시 변환. : 와드가 해제될 때 위치 기억 때문.
		AICtrl.bActiveState = false;
	}

	public override void HealHP(Unit Helper, double fAmount, bool bIsCritical, Skill sk)
	{
	}

	protected override void FixedUpdate()
	{
	}

	public override void Attack()
	{
	}

	/// <summary>
	/// Only animation and color are updated each frame. DiedTime 0 means alive, and Revive resets
	/// it to 0, so the object is hidden only after a recorded death plus more than DisableSecond
	/// seconds.
	/// </summary>
	protected override void Update()
	{
		if (this.bIsFreeze == false)
		{
			this.UpdateAnimation();
		}

		this.UpdateUnitColor();

		if (DiedTime != 0 && Time.time - DiedTime > DisableSecond)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fascinated is refused outright with a total time of 0. Every other state goes to the base.
	/// </summary>
	public override bool SetDistemperature(AIController.State InState, float InStartTime, float InForSec, out float InTotalTime)
	{
		if (InState == AIController.State.Fascinated)
		{
			InTotalTime = 0;
			return false;
		}

		return base.SetDistemperature(InState, InStartTime, InForSec, out InTotalTime);
	}
}
