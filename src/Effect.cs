using UnityEngine;
using System.Collections;

/// <summary>
/// 이펙트 스크립트
/// 이펙트가 가지고 있는 Particle Emitter 등의 관련 설정을 가져옵니다
/// 실질적으로는 이펙트 Prefab의 제일 위 트랜스폼에 들어갑니다
/// </summary>
public class Effect : MonoBehaviour
{
	private Transform		cachedTransform;
	public float			fDestroyTime{ get; private set;}

	private GameObject		Owner;					// 오너 정보
	private Unit			UnitOwner;
	public Transform		TrBone;					// 이펙트가 붙을 대상의 본 정보	해당 기능은 의도적으로 public 설정해 복잡해지는 관계 정리 전에는 사용 지양해야 함

	private bool			bUpdateLoc = false;		// 위치 업데이트 여부
	private bool			bUpdateRot = false;		// 회전 업데이트 여부
	private float			fUpPos = 0.0f;			// 위치 변화량

	public bool				isActive = false;
	public bool				bExistOwner = false;

	private float			TrailTimer = 0.1f;
	private TrailRenderer	Trail;
	private float			SavedTrailTime;

	private ParticleEmitter	PE;

	private Vector3			vPos;

	/// <summary>
	/// 트레일 렌더러 / 파티클 이미터의 기본적인 설정
	/// </summary>
	public void init()
	{
		cachedTransform = transform;

		transform.parent = cachedTransform;
		Trail = transform.gameObject.GetComponentInChildren<TrailRenderer>();

		if (Trail != null)
		{
			// The trail is reparented under the pool, so it no longer follows this transform.
			// FixedUpdate moves it explicitly when bUpdateLoc is set.
			Trail.transform.parent = EffectPool.instance.transform;
			Trail.transform.localPosition = Vector3.zero;

			// The configured trail time is saved. While time is -1 the trail draws nothing;
			// FixedUpdate restores the saved time once TrailTimer (0.1 s) runs below zero.
			SavedTrailTime = Trail.time;
			Trail.time = -1.0f;
			Trail.gameObject.SetActive(false);
		}

		PE = gameObject.GetComponentInChildren<ParticleEmitter>();

		if (PE != null)
		{
			PE.ClearParticles();
		}

		// Effect Destroy Timming
		DestroyDTime _DestroyTime = gameObject.GetComponent<DestroyDTime>();

		if (_DestroyTime != null)
		{
			// DestroyDTime takes priority over ParticleDisableTime. If neither is present,
			// fDestroyTime stays 0.
			fDestroyTime = _DestroyTime.DTime;
		}
		else
		{
			ParticleDisableTime _particleDisableTime = gameObject.GetComponent<ParticleDisableTime>();

			if (_particleDisableTime != null)
			{
				fDestroyTime = _particleDisableTime.DTime;
			}
		}

		// A pooled effect starts inactive; PlayEffect activates it.
		gameObject.SetActive(false);
		isActive = false;
	}

	/// <summary>
	/// Any deactivation, including one from a parent, frees this effect for reuse by the pool.
	/// </summary>
	void OnDisable()
	{
		bExistOwner = false;
		isActive = false;
	}

	/// <summary>
	/// 이펙트를 업데이트합니다
	///
	/// bUpdateLoc은 위치 업데이트 여부, fUpPos는 업데이트 할 포지션변화량입니다.
	/// </summary>
	/// <param name="InOwner">The in owner.</param>
	/// <param name="InUpdateLoc">if set to <c>true</c> [in update loc].</param>
	/// <param name="InUpPos">The in up position.</param>
	public void SetEffectInfo(int iEffIndex, GameObject InOwner, bool InUpdateLoc = false, float InUpPos = 0.0f, bool InUpdateRot = false, bool bUpdateScale = true)
	{
		// The bone is looked up again only when the owner changes. Reusing the same owner keeps
		// the previous TrBone.
		bool bTargetChanged = (Owner != InOwner);

		Owner = InOwner;
		UnitOwner = (Owner != null) ? Owner.GetComponent<Unit>() : null;
		// Scale falls back to one unless the owner's scale is copied.
		cachedTransform.localScale = Vector3.one;

		if (Owner != null && bUpdateScale)
		{
			cachedTransform.localScale = Owner.transform.localScale;
			UnitOwner	= Owner.GetComponent<Unit>();
		}

		bUpdateLoc = InUpdateLoc;
		bUpdateRot = InUpdateRot;
		fUpPos = InUpPos;

		if (bTargetChanged)
		{
			UpdateAttachBone(iEffIndex);
		}
	}

	void UpdateAttachBone(int iEffIndex)
	{
		TrBone = null;

		if (Owner == null)
			return;

		Unit UnitOwner = Owner.GetComponent<Unit>();
		if (UnitOwner == null)
			return;

		if (UnitOwner.Model == null)
			return;

		EffectResData res = ResouceManager.instance.GetResEffect(iEffIndex);
		if (res == null)
			return;

		if (string.IsNullOrEmpty(res.AttachBoneName))
			return;

		// Transform.Find matches a direct child by name, or follows a '/'-separated path.
		TrBone = UnitOwner.Model.transform.Find(res.AttachBoneName);
	}

	/// <summary>
	/// 이펙트 사용 취소 
	/// </summary>
	public void TurnOffEffect()
	{
		if (Trail != null)
		{
			Trail.time = -1.0f;
			Trail.gameObject.SetActive(false);
		}

		if (PE != null)
		{
			PE.ClearParticles();
		}

		gameObject.SetActive(false);

		isActive = false;
		bExistOwner = false;
	}

	public void ChangeOwner(GameObject mOwner)
	{
		Owner = mOwner;
	}

	public Unit GetUnitOwner()
	{
		return UnitOwner;
	}

	/// <summary>
	/// 이펙트 플레이 처리합니다
	/// </summary>
	/// <param name="mLocation">The m location.</param>
	public bool PlayEffect(Vector3 mLocation)
	{
		// Effects on layer 17 are not played while bIsEffectQuality is off; the caller gets false.
		if (!EffectPool.bIsEffectQuality && gameObject.layer == 17)
			return false;

		// 트랜스폼 처리.
		cachedTransform.localPosition = mLocation;

		if (Trail != null)
		{
			Trail.time = -1.0f;
			TrailTimer = 0.1f;
			Trail.gameObject.SetActive(true);
		}

		if (isActive == false)
		{
			gameObject.SetActive(true);
		}

		isActive = true;

		return true;
	}

	/// <summary>
	/// 이펙트 플레이 처리합니다
	/// </summary>
	/// <param name="mLocation">The m location.</param>
	/// <param name="fSec">Second</param>
	public bool PlayEffect(Vector3 mLocation, float fSec)
	{
		if (PlayEffect(mLocation))
		{
			// Any earlier countdown is stopped, so the latest fSec decides when the effect turns
			// off. The string form is needed for StopCoroutine by name.
			StopCoroutine("EffectContinue");
			StartCoroutine("EffectContinue", fSec);

			return true;
		}

		return false;
	}

	/// <summary>
	/// 해당 코루틴은 이펙트를 비활성화 하면서 다른곳에서 쓸 수 있게 합니다.
	/// </summary>
	/// <returns>The continue.</returns>
	/// <param name="InSec">In sec.</param>
	private IEnumerator EffectContinue(float InSec)
	{
		yield return new WaitForSeconds(InSec);
		TurnOffEffect();
	}

	/// <summary>
	/// 
	/// Update 구문
	/// 
	/// Effect에 새로 추가된 사항 또는 관계 상하가 생길여지가 있는 경우에는 
	/// Effect가 Manager 형식으로 변환되어지는게 명확해 보인다
	/// </summary>
	void FixedUpdate()
	{
		if (Trail != null)
		{
			if (Trail.time == -1.0f)
			{
				TrailTimer -= Time.fixedDeltaTime;

				if (TrailTimer < 0.0f)
					Trail.time = SavedTrailTime;
			}
		}

		// 시전자가 죽으면 Effect도 중단한다
		if (UnitOwner != null)
		{
			// The effect ends as soon as its owner unit dies.
			if (UnitOwner.bIsDied)
				TurnOffEffect();
		}

		//
		//Location
		//
		if (bUpdateLoc)
		{
			vPos = Owner.transform.localPosition;
			vPos.y += fUpPos;

			// BoneInfo의 본이 있으면 그 본의 포지션을 사용
			if (TrBone != null)
			{
				// When a bone is found, its world position replaces the owner position, so fUpPos
				// has no effect.
				vPos = TrBone.position;
			}

			cachedTransform.localPosition = vPos;

			if (Trail != null)
			{
				Trail.transform.position = vPos;
			}
		}

		//
		//RotTation
		//
		if (bUpdateRot)
		{
			cachedTransform.rotation = Owner.transform.rotation;

			// BoneInfo의 본이 있으면 그 본의 회전값을 사용
			if (TrBone != null)
			{
				// Bone rotation overrides the owner rotation set just above.
				transform.rotation = TrBone.rotation;
			}
		}

	}
}
