/*
 * A stationary unit built on Unit. InitStats and RefreshStat derive attack, defense and HP from
 * Res_Creature values scaled by the Owner's level, enchant and grade. Revive, allowed only during
 * BattleBegin, recomputes stats, resets state, places the tower near its Owner's feet or its own,
 * and restarts its skills. Attack either hits directly or fires a pooled projectile, depending on
 * whether a ProjectileID is set. Movement, healing, FixedUpdate and StartSkills are empty here,
 * and Update only drives animation, color and the delayed deactivation after death.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tower : Unit
{
    /// <summary>
    /// After the base setup, the character controller is switched off if present and the unit is
    /// flagged as unable to move and as not a creature.
    /// </summary>
    public override void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, float InMedicineUseAtk, float InMedicineUseDef, float InMedicineUseHp, int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0f, HeroInfo InHeroInfo = null)
    {
        base.Init(idx, iResIndex, InLevel, InGrade, InEnchant, InMedicineUseAtk, InMedicineUseDef, InMedicineUseHp, iTeamIndex, iAreaIndex, iSpawnPointIndex, vPos, qRot, InGC, iWave, fSpawnTime, InHeroInfo);

        if (CharacterCtrl)
        {
            CharacterCtrl.enabled = false;
        }

        canMove = false;
        bCreature = false;
    }

    protected override void StartSkills()
    {

    }

    protected override void InitStats()
    {
        fAttackSpeed = Res_Creature.AtkSpd;
        fHP = Res_Creature.HP;
        fAtkLevel = Res_Creature.Atk;
        fDefLevel = Res_Creature.Def;
        // Critical rate is kept as an integer out of 1000, so a resource rate of 0.15 becomes 150.
        iCriticalRate = Mathf.RoundToInt(Res_Creature.CriticalRate * 1000);
        fCriticalDamageRate = Res_Creature.CritcalMultiple;
        AttackType = Res_Creature.AtkType;
        ArmorType = Res_Creature.ArmorType;
        ClassType = Res_Creature.Class;
        // A positive ProjectileID makes the tower ranged and precaches one projectile of that type
        // in the pool; zero or below makes it melee.
        if (Res_Creature.ProjectileID > 0)
        {
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Creature.ProjectileID, 1);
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

        //등급 성장
        Grade = 0;
        bool bIs2ndTranscend = false;
        // With an Owner, its values replace those passed to Init, and Grade is one below the
        // Owner's, so an Owner grade of 3 gives 2. Without an Owner, Grade stays 0.
        if (Owner != null)
        {
            Level = Owner.Level;
            Enchant = Owner.Enchant;
            Grade = Owner.Grade - 1;
            bIs2ndTranscend = Owner.Is2ndTranscend();
            MedicineUseAtk = Owner.MedicineUseAtk;
            MedicineUseDef = Owner.MedicineUseDef;
            MedicineUseHp = Owner.MedicineUseHp;
        }

        float fGradeCalcVal = Grade;
        // The grade multiplier is 1.3 to the power of Grade, so grade 2 gives 1.69; a Grade of 10
        // or more drops the exponent to 0, giving a multiplier of 1.
        if (fGradeCalcVal > 9.9f)
        {
            fGradeCalcVal = 0;
        }
        // The current fields, just loaded from Res_Creature, serve as the base values for the
        // scaled stats.
        fAtkLevel = Utility.Math.GetCalcStat(Grade, fAtkLevel, Level, Enchant, MedicineUseAtk, bIs2ndTranscend) * Mathf.Pow(1.3f, fGradeCalcVal);
        fDefLevel = Utility.Math.GetCalcStat(Grade, fDefLevel, Level, Enchant, MedicineUseDef, bIs2ndTranscend) * Mathf.Pow(1.3f, fGradeCalcVal);
        fHP = Utility.Math.GetCalcStat(Grade, (float)fHP, Level, Enchant, MedicineUseHp, bIs2ndTranscend) * Mathf.Pow(1.3f, fGradeCalcVal);
        fMaxHP = fHP;
    }

    /// <summary>
    /// Recomputes stats from the Owner and does nothing without one. The raw Res_Creature values
    /// are the base, so repeated calls do not compound. Medicine values are not re-read and keep
    /// what InitStats stored.
    /// </summary>
    public void RefreshStat()
    {
        if (Owner == null)
        {
            return;
        }

        Level = Owner.Level;
        Enchant = Owner.Enchant;
        Grade = Owner.Grade - 1;
        bool bIs2ndTranscend = Owner.Is2ndTranscend();
        float fGradeCalcVal = Grade;
        if (fGradeCalcVal > 9.9f)
        {
            fGradeCalcVal = 0;
        }
        fAtkLevel = Utility.Math.GetCalcStat(Grade, Res_Creature.Atk, Level, Enchant, MedicineUseAtk, bIs2ndTranscend) * Mathf.Pow(1.3f, fGradeCalcVal);
        fDefLevel = Utility.Math.GetCalcStat(Grade, Res_Creature.Def, Level, Enchant, MedicineUseDef, bIs2ndTranscend) * Mathf.Pow(1.3f, fGradeCalcVal);
        fHP = Utility.Math.GetCalcStat(Grade, Res_Creature.HP, Level, Enchant, MedicineUseHp, bIs2ndTranscend) * Mathf.Pow(1.3f, fGradeCalcVal);
        fMaxHP = fHP;
    }

    protected override void InitAIController()
    {
        AICtrl = gameObject.AddComponent(typeof(AIController_Tower)) as AIController;
    }

    //공격
    public override void Attack()
    {
        // With no target the attack does nothing.
        if(TargetUnit == null)
        {
            return;
        }

        if (bIsMeleeType == true)
        {
            GC.Attack(this, TargetUnit, null, 1f);
        }
        else
        {
            // Projectiles start half the unit's height above its position.
            Vector3 vStartPos = tr.position;

            vStartPos.y += (GetHeight() * 0.5f);
            if(Res_Creature.ProjectileID > 0)
            {
                Projectile pInstance = Singleton<ProjectilePool>.instance.GetProjectile(Res_Creature.ProjectileID);
                pInstance.SetTargetAndPlay(TargetUnit, this, vStartPos, this.GC, null, 0, false, 1f);
            }
        }
    }

    /// <summary>
    /// Outside BattleBegin this returns false and changes nothing. Stats are refreshed first, so
    /// the HP refill below uses the Owner's current level, enchant and grade.
    /// </summary>
    public override bool Revive(double InHp = 0, Unit NearTarget = null, bool bForceRevive = false)
    {
        if (GC.battleState != GameController.BattleState.BattleBegin)
        {
            return false;
        }

		RefreshStat();
		
        bIsSpawned = true;
        gameObject.SetActive(true);
        bIsDied = false;
        GC.AddUnitCurrentArea(this);
        AICtrl.nextState = AIController.State.FindTarget;

        bIsDied = false;

        ClearUnitValue();

        // 체력 HP 채워주기
        if (InHp == 0)
        {
            // HP is refilled to the maximum only when InHp is 0.
            fHP = GetMaxHP();
        }

        // Area and wave follow the Owner when there is one, otherwise the controller's current
        // area and wave.
        if (Owner != null)
        {
            FirstSpawnYPos = Owner.transform.position.y;
            AreaIndex = Owner.AreaIndex;
            Wave = Owner.Wave;
        }
        else
        {
            AreaIndex = GC.CurrentArea;
            Wave = GC.CurrentWave;
        }

        DiedTime = 0f;
        CurrentSkill = null;
        Model.animation.CrossFade("Idle");
        CurrentAnimState = Model.animation["Idle"];
        MoveStop();

        AICtrl.ChangeState(AIController.State.FindTarget, false);

        // 유닛 UI 추가.
        Singleton<UnitInfoHUDManager>.instance.Active(this);

        Vector3 vSpawnPos;
        vSpawnPos = new Vector3();
        // 주인 패시브 스킬에 따른 타워 소환 위치 변경.
        if (NearTarget != null)
        {
			// NearTarget is only tested for null. The search starts at the Owner's feet: first
			// within 50, raised by 5 on success, then within 100 unraised; if both fail, the tower
			// stays at the Owner's feet.
			Vector3 vSpawnSearchPos = Owner.GetFeetPosition();
            SetPosition(vSpawnSearchPos);

            if (GetNearestPositionTarget(vSpawnSearchPos, ref vSpawnPos, 50) == true)
            {
                vSpawnPos.y += 5;
				SetPosition(vSpawnPos);
            }
            else
            {
                if (GetNearestPositionTarget(vSpawnSearchPos, ref vSpawnPos, 100) == true)
                {
					SetPosition(vSpawnPos);
                }
            }
        }
        else
        {
            // 일반 위치 소환.
            GetNearestPositionTarget(GetFeetPosition(), ref vSpawnPos, 100);
            // The position found within 100 of the tower's own feet is raised by 3 before
            // placement.
            vSpawnPos.y += 3.0f;
			SetPosition(vSpawnPos);
        }

        ActionSkill();
        return true;
    }

    /// <summary>
    /// Reactivates any inactive skill objects. Only auto skills are triggered through Action;
    /// active skills are just enabled.
    /// </summary>
    void ActionSkill()
    {
        for (int j = 0; j < ActiveSkills.Count; ++j)
        {
            if (ActiveSkills[j].gameObject.activeSelf == false)
            {
                ActiveSkills[j].gameObject.SetActive(true);
            }
        }

        for (int j = 0; j < AutoSkills.Count; ++j)
        {
            if (AutoSkills[j].gameObject.activeSelf == false)
            {
                AutoSkills[j].gameObject.SetActive(true);
            }
            AutoSkills[j].Action();
        }
    }

    public override void PlayAnimation(string szAnim, float fTargetWeight = 1f, float fFadeLength = 0.5f, bool bIsLoop = false)
    {
        if (Model == null)
        {
            return;
        }

        // Towers never play Run. While a skill runs, only Die gets through, and once Die is
        // current, no other clip replaces it.
        if (szAnim == "Run")
        {
            return;
        }

        if (CurrentSkill != null && szAnim != "Die")
        {
            return;
        }

        if (CurrentAnimState != null && CurrentAnimState.name == "Die")
        {
            return;
        }

        //같은 animation이 loop일경우 skip
        if (Model.animation.wrapMode == WrapMode.Loop && bIsLoop == true && CurrentAnimState != null && CurrentAnimState.name == szAnim)
        {
            return;
        }

        SetAnimationCullType(szAnim);

        if (bIsLoop)
        {
            Model.animation.wrapMode = WrapMode.Loop;
        }
        else
        {
            Model.animation.wrapMode = WrapMode.Once;
        }

        Model.animation.CrossFade(szAnim);
        CurrentAnimState = Model.animation[szAnim];
    }

    public override void UpdateAnimation()
    {
        if (CurrentAnimState == null)
        {
            return;
        }

        // Looping clips never end on their own. A Once clip calls AnimEnd once the Animation
        // component stops playing.
        if (Model.animation.wrapMode == WrapMode.Loop)
        {
            return;
        }

        if (Model.animation.wrapMode == WrapMode.Once)
        {
            if (!Model.animation.isPlaying)
            {
                this.AnimEnd();
            }
        }
    }

    public override void UpdateMove()
    {
    }

    public override void Died()
    {
        base.Died();

        // After the base death handling, the AI stops driving state changes until Revive sets a
        // new state.
        AICtrl.bActiveState = false;
    }

    public override void HealHP(Unit Helper, double fAmount, bool bIsCritical, Skill sk)
    {
    }

    protected override System.Collections.IEnumerator HHH()
    {
        yield return null;
    }

    protected override void FixedUpdate()
    {

    }

    protected override void Update()
    {
        if (bIsFreeze == false)
        {
            UpdateAnimation();
        }

        UpdateUnitColor();

        // 사망타임에서 일정 초 이상이 경과하면 비활성 상태로 전환한다.
        if (DiedTime != 0f && Time.time - DiedTime > DisableSecond)
        {
            // A DiedTime of 0 means alive, and Revive resets it to 0; otherwise the object is
            // hidden once DisableSecond has passed since death.
            gameObject.SetActive(false);
        }
    }

    public override int GetTeamIndex()
    {
        // While the Owner is fascinated, the tower reports the Owner's team, so it switches sides
        // with its Owner.
        if (Owner != null && Owner.bIsFascinated)
        {
            return Owner.TeamIndex;
        }        
        
        return TeamIndex;
    }
}
