/*
 * A temporary copy unit that uses no skills and vanishes the moment it dies. Init marks it so
 * zombies can be attacked, and gives copies on team 0 a blue translucent hidden shader.
 * IllusionStats then sets its stats as rates of a level-based calculation. Revive puts it back in
 * the current area looking for targets, and Died hides it in the same call. GetTeamIndex reports
 * the Owner's team while the Owner is fascinated.
 */
using UnityEngine;
using System.Collections;

public class Illusion : Unit
{
	/// <summary>
	/// The shader and tint applied only to copies on team 0.
	/// </summary>
	Shader HiddenShader;
	Color TintColor;

	public Illusion()
	{
	}

	public override void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, float InMedicineUseAtk, float InMedicineUseDef, float InMedicineUseHp,
		int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0, HeroInfo InHeroInfo = null)
	{
		base.Init(idx, iResIndex, InLevel, InGrade, InEnchant, InMedicineUseAtk, InMedicineUseDef, InMedicineUseHp, iTeamIndex, iAreaIndex,
			iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime, InHeroInfo);


		this.IsFriend = 2;	//// Illusion일때는 좀비도 공격 가능하게 영향줌.

		//// 셰이더
		this.HiddenShader = Shader.Find(ResouceManager.instance.GetHiddenShaderName(this.GetSkin().shader.name));
		// The tint ends as r 0, g 0, b 1, a 0.4: blue at 40 percent alpha.
		this.TintColor = Color.white;
		this.TintColor.r = this.TintColor.g = 0;
		this.TintColor.b = 1;
		this.TintColor.a = 0.4f;

		this.DisableSecond = 0.0f;	//// 환영은 죽음 후 바로 사라짐.(GC에서 그렇게 처리)
		this.bCreature = false;	//// 크리쳐 계열은 UnitInfoHUD 표시 막기 위해 false	

		if (this.TeamIndex == 0)	//// 우리편
		{
			this.GetSkin().shader = this.HiddenShader;
			this.GetSkin().SetColor("_TintColor", this.TintColor);
		}
	}

	protected override IEnumerator HHH()
	{
		yield return null;
	}

	protected override void InitSkills()
	{
		//// 환영은 스킬 사용 하지 않음
	}

	protected override void StartSkills()
	{
	}

	/// <summary>
	/// Runs GetCalcStat at Grade minus one with OwnerLevel, then scales each stat by its rate. No
	/// 1.3 grade power is applied here. For example, a computed attack of 200 with AtkRate 0.5
	/// gives 100. HP and max HP share HPrate, so the copy starts full.
	/// </summary>
	public void IllusionStats(float OwnerLevel, float AtkRate, float DefRate, float HPrate)
	{
		this.Level = OwnerLevel;

		bool _bEnhanced = false;

		if (this.Owner != null)
		{
			_bEnhanced = this.Owner.Is2ndTranscend();
		}

		this.fAtkLevel = (float)Utility.Math.GetCalcStat(Grade - 1, this.Res_Creature.Atk, (float)this.Level, this.Enchant, this.MedicineUseAtk, _bEnhanced);
		this.fDefLevel = (float)Utility.Math.GetCalcStat(Grade - 1, this.Res_Creature.Def, (float)this.Level, this.Enchant, this.MedicineUseDef, _bEnhanced);
		this.fHP = (float)Utility.Math.GetCalcStat(Grade - 1, this.Res_Creature.HP, (float)this.Level, this.Enchant, this.MedicineUseHp, _bEnhanced);

		this.fMaxHP = this.fHP;

		this.fAtkLevel *= AtkRate;
		this.fDefLevel *= DefRate;
		this.fHP *= HPrate;
		this.fMaxHP *= HPrate;
	}

	public override bool Revive(double InHp = 0, Unit NearTarget = null, bool bForceRevive = false)
	{
		if (GC.battleState != GameController.BattleState.BattleBegin)
		{
			return false;
		}

		this.bIsSpawned = true;
		this.gameObject.SetActive(true);
		this.bIsDied = false;
		this.ClearUnitValue();
		GC.AddUnitCurrentArea(this);	//// 현재 area에 추가
		this.AICtrl.nextState = AIController.State.FindTarget;

		// Zero InHp refills to max. Otherwise the given HP is used as is.
		if (InHp == 0)
		{
			this.fHP = GetMaxHP();
		}
		else
		{
			this.fHP = (float)InHp;
		}

		// Without an Owner, the area and wave come from the GameController's current ones.
		if (Owner != null)
		{
			this.FirstSpawnYPos = Owner.transform.position.y;	//// 라인 기준 높이(지형 높이차 계산에 필요)
			this.AreaIndex = Owner.AreaIndex;	//// 현재 있는 라인
			this.Wave = Owner.Wave;
		}
		else
		{
			AreaIndex = GC.CurrentArea;
			Wave = GC.CurrentWave;
		}

		CharacterCtrl.enabled = true;

		this.DiedTime = 0;
		this.CurrentSkill = null;
		Model.animation.CrossFade("Idle");
		CurrentAnimState = Model.animation["Idle"];


		this.MoveStop();
		this.AICtrl.ChangeState(AIController.State.FindTarget);

		// Hud
		Singleton<UnitInfoHUDManager>.instance.Active(this);

		return true;
	}

	public override void Died()
	{
		// The base Died is not called. The copy clears its state and disables its GameObject at
		// once, and DiedTime is still recorded.
		if (this.GC.EffInterface != null)
		{
			this.GC.EffInterface.StopEnemySelect();
		}

		// Any team switch made while alive is undone by restoring RealTeamIndex.
		this.TeamIndex = this.RealTeamIndex;

		this.bIsDied = true;
		this.fHP = 0;
		this.canMove = false;
		CharacterCtrl.enabled = false;
		SetTarget(null);
		this.AICtrl.ChangeState(AIController.State.Died, true);

		DiedTime = Time.time;
		gameObject.SetActive(false);
	}

	protected override void Update()
	{
		if (this.bIsFreeze == false)
		{
			this.UpdateAnimation();
		}

		this.UpdateUnitColor();
	}

	/// <summary>
	/// While the Owner is fascinated, the copy reports the Owner's current team. Otherwise it
	/// reports its own TeamIndex.
	/// </summary>
	public override int GetTeamIndex()
	{
		if (this.Owner != null)
		{
			if (this.Owner.bIsFascinated == true)
			{
				return this.Owner.TeamIndex;
			}
		}

		return this.TeamIndex;
	}

	protected override void wkqdksjgwl()
	{
	}
}
