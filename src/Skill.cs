/*
 * Base behaviour for unit skills. Init stores the resource, owner and controller and lets
 * subclasses read parameters. The first Update or Action calls StartSkill once; after that, each
 * frame calls Tick and, for auto-play owners, tries Use at most once per TickTime_AutoAI. Targets
 * lists the units the skill affects, and AddTarget and RemoveTarget keep each unit's Buffer in
 * step while recycling entries through a static pool. Combat code calls the virtual hooks and stat
 * getters, whose defaults have no effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skill : MonoBehaviour
{
	//// 스킬을 쓸 수 없는 이유 (Localization "CannotReason" + 이름)
	public enum Reason
	{
		None,
		NoSkill,
		CoolTime,
		GlobalCoolTime,
		NoTarget,
		FarTarget,
		CannotAct,
		Died
	}

	//// 스킬의 대상 하나 (버프/디버프가 걸린 유닛)
	public class TargetElement
	{
		public Unit Target;
		public float StartTime;
		public float TickTime;
		public int iOverlapCount;
		public Effect SkillEffect;

		/// <summary>
		/// Resets the timing to now and the stack count to one, so a pooled element carries nothing
		/// over from its previous use.
		/// </summary>
		public TargetElement Set(Unit ut, Effect ef)
		{
			Target = ut;
			StartTime = TickTime = Time.time;
			iOverlapCount = 1;
			SkillEffect = ef;
			return this;
		}
	}

	//// 옵션 스킬들이 쓰는 이펙트 번호 (EffectResData)
	protected enum EIndexEffect
	{
		CaseOptionPoisonDamage = 1186,
		CaseOptionThunderDamage = 1187,
		CaseOptionSeal = 1188,
		CaseOptionResistDistemp = 1189,
		CaseSkillPerfectbalance = 1211,
		CaseSkillPerfectbalanceTarget = 1212,
		CaseSkillPerfectbalanceTick = 1213
	}

	//// 전투마다 재사용하는 TargetElement 풀
	public static class TargetElementPool
	{
		static Stack<TargetElement> Pool = new Stack<TargetElement>();

		public static TargetElement Get()
		{
			return Pool.Count > 0 ? Pool.Pop() : new TargetElement();
		}

		/// <summary>
		/// Only the unit and effect references are cleared; the timing and count fields are
		/// overwritten by Set on the next Get.
		/// </summary>
		public static void Return(TargetElement te)
		{
			te.Target = null;
			te.SkillEffect = null;
			Pool.Push(te);
		}

		public static void Reset()
		{
			Pool.Clear();
		}
	}

	public ResSkill Res_Skill;
	public string AnimName;
	[System.NonSerialized] public Unit Owner;
	[System.NonSerialized] public GameController GC;
	public List<TargetElement> Targets = new List<TargetElement>();
	/// <summary>
	/// Set far in the past so the cooldown check passes before the first use, e.g. -9999 + CoolTime
	/// 10 is below any current time.
	/// </summary>
	public float StartTime = -9999f;
	public Reason Reason_CannotUse = Reason.None;
	public float TickTime_AutoAI = 0.5f;
	public float wx;
	public bool bIsDeactive;
	/// <summary>
	/// Earliest time of the next auto-use attempt; Update advances it by TickTime_AutoAI (0.5 s by
	/// default).
	/// </summary>
	protected float NextTickTime_AutoAI;
	protected bool bStarted;

	public virtual int Priority
	{
		get { return 0; }
	}

	public virtual void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		Res_Skill = rs;
		AnimName = strAnim;
		Owner = InOwner;
		GC = InGC;
		// Clearing this lets StartSkill run again on the next Update or Action after a re-Init.
		bStarted = false;
		InitParam(rs);
	}

	protected virtual void InitParam(ResSkill rs)
	{
	}

	//// 자동 스킬 발동 (부활, 스폰 시)
	public virtual void Action()
	{
		if (!bStarted)
		{
			bStarted = true;
			StartSkill();
		}
	}

	protected virtual void StartSkill()
	{
	}

	//// 액티브 스킬 사용 (쿨타임 시작, 애니매이션)
	public void Use()
	{
		StartTime = Time.time;
		if (GC != null)
		{
			// Starts the team-wide cooldown, which IsUsable checks for every skill of the same
			// team.
			GC.StartGlobalCoolDown(Owner.GetTeamIndex(), Res_Skill.Global_CoolTime);
		}
		if (!string.IsNullOrEmpty(AnimName))
		{
			Owner.PlayAnimation(AnimName, 1f, 0.1f, false);
			// While CurrentSkill stays set, Update's auto-use skips all of this owner's skills.
			Owner.CurrentSkill = this;
		}
		Active();
	}

	public virtual void Active()
	{
		StartTime = Time.time;
	}

	public virtual bool IsUsable()
	{
		// The reason is set before each check, so the first check that fails leaves its reason.
		// The checks run in order: dead or inactive, deactivated, own cooldown, global cooldown.
		Reason_CannotUse = Reason.Died;
		if (Owner == null || Owner.bIsDied || !gameObject.activeSelf)
		{
			return false;
		}
		Reason_CannotUse = Reason.CannotAct;
		if (bIsDeactive)
		{
			return false;
		}
		Reason_CannotUse = Reason.CoolTime;
		// e.g. StartTime 10 with CoolTime 5 blocks use until 15, so at time 12 the reason is
		// CoolTime.
		if (Res_Skill != null && StartTime + Res_Skill.CoolTime > Time.time)
		{
			return false;
		}
		Reason_CannotUse = Reason.GlobalCoolTime;
		if (GC != null && GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) > Time.time)
		{
			return false;
		}
		Reason_CannotUse = Reason.None;
		return true;
	}

	public virtual bool IsUsableAI()
	{
		return IsUsable();
	}

	public TargetElement FindTarget(Unit ut)
	{
		for (int i = 0; i < Targets.Count; ++i)
		{
			if (Targets[i].Target == ut)
			{
				return Targets[i];
			}
		}
		return null;
	}

	public bool AddTarget(Unit ut, Effect ef = null)
	{
		// Null and already-targeted units are rejected, so each unit appears in Targets at most
		// once.
		if (ut == null || FindTarget(ut) != null)
		{
			return false;
		}
		Targets.Add(TargetElementPool.Get().Set(ut, ef));
		if (!ut.Buffer.Contains(this))
		{
			ut.Buffer.Add(this);
			// The unit's Buffer is re-sorted by descending Priority each time a skill joins it, so
			// higher-priority skills come first.
			ut.Buffer.Sort((a, b) => b.Priority.CompareTo(a.Priority));
		}
		EnterUnit(ut);
		return true;
	}

	public bool RemoveTarget(Unit ut)
	{
		TargetElement te = FindTarget(ut);
		if (te == null)
		{
			return false;
		}
		// LeaveUnit runs while the element is still listed, so overrides can still find the
		// target.
		LeaveUnit(ut);
		Targets.Remove(te);
		ut.Buffer.Remove(this);
		if (te.SkillEffect != null)
		{
			te.SkillEffect.TurnOffEffect();
		}
		// Returning the element clears its Target, so te must not be read after this.
		TargetElementPool.Return(te);
		return true;
	}

	public void RemoveAllTargets()
	{
		while (Targets.Count > 0)
		{
			// The first element's target always matches index 0, so each pass removes one element
			// and the loop ends when Targets is empty.
			RemoveTarget(Targets[0].Target);
		}
	}

	public virtual void EnterUnit(Unit ut)
	{
	}

	public virtual void LeaveUnit(Unit ut)
	{
	}

	public virtual bool IsShowBuffIcon(Unit ut)
	{
		return Res_Skill != null && Res_Skill.BuffType != ResSkill.eBuffType.None;
	}

	protected virtual void Tick()
	{
	}

	protected virtual void Update()
	{
		if (Owner == null)
		{
			return;
		}
		if (!bStarted)
		{
			bStarted = true;
			// A skill that Action never triggered still starts here on its first frame with an
			// owner.
			StartSkill();
		}
		Tick();
		//// AI 유닛은 쓸 수 있으면 액티브 스킬을 자동으로 사용
		if (Owner.ActiveSkills.Contains(this) && Owner.IsAutoPlay() && Time.time >= NextTickTime_AutoAI)
		{
			// The next attempt is scheduled even when the skill is not used, limiting the checks
			// to one per interval.
			NextTickTime_AutoAI = Time.time + TickTime_AutoAI;
			if (Owner.AICtrl != null && Owner.AICtrl.IsCanControl() && Owner.CurrentSkill == null && IsUsableAI())
			{
				Use();
			}
		}
	}

	public virtual void PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
	}

	public virtual void PostAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
	}

	//// false를 돌려주면 데미지 무효
	public virtual bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate)
	{
		return true;
	}

	public virtual bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		return false;
	}

	public virtual void PostDied(Unit Attacker, Unit Victim)
	{
		// The owner's own death does not remove it from Targets.
		if (Victim != Owner)
		{
			RemoveTarget(Victim);
		}
	}

	public virtual void Revive(Unit ut)
	{
	}

	public virtual void StartBattleState(GameController.BattleState state)
	{
	}

	public int GetOverlapCount(Unit ut)
	{
		TargetElement te = FindTarget(ut);
		// Returns 0 when the unit is not a target.
		return te != null ? te.iOverlapCount : 0;
	}

	public virtual void PostChangeAIState(Unit ut, AIController.State changedState)
	{
	}

	public virtual float GetAttackLevel(Unit ut) { return 0f; }
	public virtual float GetDefLevel(Unit ut) { return 0f; }
	public virtual float GetAttackSpeed(Unit ut) { return 0f; }
	public virtual float GetMoveSpeed(Unit ut) { return 0f; }
	public virtual float GetCriticalRateDecrease(Unit ut) { return 0f; }
	public virtual float GetCriticalDamageRateDecrease(Unit ut) { return 0f; }
	public virtual int GetDodgeRateDecrease(Unit ut) { return 0; }
	public virtual float GetHealAmountRate(Unit ut) { return 0f; }
	public virtual float GetResistDebuffRate(Unit ut) { return 0f; }
	public virtual float GetResistDistemperatureRate(Unit ut) { return 0f; }
	public virtual float GetResistDistemperatureTime(Unit ut) { return 0f; }
}
