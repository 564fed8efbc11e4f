/*
 * Flies a pooled projectile toward a target unit's body centre, one fixed step at a time, and
 * attacks when it gets close enough. Init must run first because SetTargetAndPlay reads Res_Proj.
 * SetTargetAndPlay resets the state, places the object and activates it. FixedUpdate moves the
 * projectile only while bStart is set. When a delay or a flight effect is configured, the
 * UpdateDelayTime coroutine sets bStart later. DisableProj ends the flight and clears bExistOwner
 * so ProjectilePool can hand the object out again.
 */
using UnityEngine;
using System.Collections;

//// 원거리 공격 발사체 (기본 : 목표를 향해 곧게 날아감)
public class Projectile : MonoBehaviour
{
	public int ProjID;
	public ResProj Res_Proj;
	[System.NonSerialized] public Unit Owner;
	[System.NonSerialized] public Unit Target;
	[System.NonSerialized] public Skill OwnerSkill;
	[System.NonSerialized] public GameController GC;
	[System.NonSerialized] public Transform tr;
	[System.NonSerialized] public Effect EffProjectile;
	[System.NonSerialized] public Effect EffLight;
	public Vector3 StartPos;
	public Vector3 TargetPoint;
	public Vector3 TargetNormalVect;
	public Vector3 LightPos;
	public float Speed;
	public float fFrequency = 1f;
	public bool bStart;
	public bool bNoneAttack;
	public bool bExistOwner;

	public virtual void Init(int ProjInfoID)
	{
		ProjID = ProjInfoID;
		Res_Proj = ResouceManager.instance.GetResProj(ProjInfoID);
		Speed = Res_Proj.fProjSpeed;
		tr = transform;
	}

	public virtual void SetTargetAndPlay(Unit InTarget, Unit InOwner, Vector3 InPos, GameController InGC, Skill InOwnerSkill, int InRandDelayTime = 0, bool InNoneAttack = false, float InFrequency = 1f)
	{
		tr = transform;
		Target = InTarget;
		Owner = InOwner;
		GC = InGC;
		OwnerSkill = InOwnerSkill;
		bNoneAttack = InNoneAttack;
		fFrequency = InFrequency;
		bExistOwner = true;
		StartPos = InPos;
		// With no target the aim point is the start itself, so the direction below is a zero
		// vector, and Unity's Normalize leaves it at zero.
		TargetPoint = (InTarget != null) ? InTarget.GetFeetPosition() : InPos;
		TargetNormalVect = TargetPoint - StartPos;
		// Dropping y keeps only the horizontal heading.
		TargetNormalVect.y = 0;
		TargetNormalVect.Normalize();
		tr.position = StartPos;
		// The object must be active before StartCoroutine below, because Unity cannot start a
		// coroutine on an inactive object.
		gameObject.SetActive(true);
		bStart = false;
		if (InRandDelayTime > 0 || Res_Proj.iResourceID > 0)
		{
			// The delay is given in milliseconds, so 250 becomes 0.25 seconds.
			StartCoroutine(UpdateDelayTime(InRandDelayTime / 1000f));
		}
		else
		{
			bStart = true;
		}
	}

	public virtual void SetRainFall(Vector3 InStartPos, Vector3 InDestPos, float InSpeed)
	{
	}

	protected virtual IEnumerator UpdateDelayTime(float RandT)
	{
		if (Res_Proj.iResourceID > 0)
		{
			EffProjectile = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResourceID, gameObject, true);
			if (EffProjectile != null)
			{
				EffProjectile.PlayEffect(tr.position);
			}
		}
		yield return new WaitForSeconds(RandT);
		bStart = true;
	}

	//// 목표에 닿으면 공격
	public virtual void UpdateNormalProj()
	{
		// A target that is gone or dead ends the flight with no attack.
		if (Target == null || Target.bIsDied)
		{
			DisableProj();
			return;
		}
		Vector3 Pos = Target.GetFeetPosition();
		// The projectile aims at half the target's height above its feet rather than at the
		// ground.
		Pos.y += Target.GetHeight() * 0.5f;
		Vector3 Dir = Pos - tr.position;
		float fStep = Speed * Time.fixedDeltaTime;
		// Adding this step's travel to the reach prevents an overshoot. With Speed 10 and a fixed
		// step of 0.02 s, fStep is 0.2; with radius 0.5 and impact radius 0.3, the hit lands at a
		// distance of 1.0 or less.
		if (Dir.magnitude <= Target.GetRadius() + Res_Proj.fImpactRadius + fStep)
		{
			if (!bNoneAttack)
			{
				GC.Attack(Owner, Target, OwnerSkill, fFrequency);
			}
			DisableProj();
			return;
		}
		// The direction is recomputed every step, so the projectile follows a moving target.
		tr.position = tr.position + Dir.normalized * fStep;
	}

	void FixedUpdate()
	{
		if (bStart)
		{
			UpdateNormalProj();
		}
	}

	protected void PlaySoundDestroyed()
	{
		if (Res_Proj != null && !string.IsNullOrEmpty(Res_Proj.Sound_Destroyed))
		{
			Singleton<SoundManager>.instance.Active(null, Res_Proj.Sound_Destroyed);
		}
	}

	protected virtual void DisableProj()
	{
		PlaySoundDestroyed();
		if (Res_Proj.iResExpID > 0)
		{
			Effect ef = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResExpID);
			if (ef != null)
			{
				ef.PlayEffect(tr.position);
			}
		}
		if (EffProjectile != null)
		{
			EffProjectile.TurnOffEffect();
			EffProjectile = null;
		}
		// The object becomes inactive and bExistOwner turns false; both are needed before
		// GetProjectile reuses this object.
		gameObject.SetActive(false);
		bStart = false;
		bExistOwner = false;
	}
}
