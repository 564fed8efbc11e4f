/*
 * Pools UI effect instances by effect index. GetEffect reuses an idle instance, or instantiates
 * the table's prefab under this manager. The Play methods switch an instance on, place it, and run
 * a coroutine that moves it, calls a callback or switches it off. An instance moved under another
 * parent returns under the manager through DisableEffect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// UI 위에 띄우는 이펙트: 이펙트 테이블(ResouceManager.GetResEffect)의 프리팹을 만들어 두고 다시 쓴다.
public class UIEffectManager : Singleton<UIEffectManager>
{
	private const int LIGHT_EFFECT_INDEX = 7000;	// 화면 번쩍임.
	private const float LIGHT_TIME = 0.5f;

	/// <summary>
	/// Every instance made for each index, active or idle.
	/// </summary>
	private Dictionary<int, List<GameObject>> m_Effects = new Dictionary<int, List<GameObject>>();

	public void AttachCamera()
	{
		// Without a UICamera object the manager stays where it is.
		GameObject uiCamera = GameObject.Find("UICamera");
		if (uiCamera != null)
		{
			transform.parent = uiCamera.transform;
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
		}
	}

	// 쉬고 있는 이펙트를 돌려주고, 없거나 bNew 이면 새로 만든다.
	public GameObject GetEffect(int iIndex, bool bActive = false, bool bNew = false)
	{
		List<GameObject> list;
		if (!m_Effects.TryGetValue(iIndex, out list))
		{
			list = new List<GameObject>();
			m_Effects.Add(iIndex, list);
		}
		// Destroyed instances compare equal to null and are dropped first.
		list.RemoveAll(e => e == null);

		// With bNew a fresh instance is made even when idle ones exist.
		GameObject effect = bNew ? null : list.Find(e => !e.activeSelf);
		if (effect == null)
		{
			EffectResData res = ResouceManager.instance.GetResEffect(iIndex);
			Object prefab = (res != null) ? Resources.Load(res.ResEffectPath) : null;
			// A missing table row or prefab returns null and adds nothing to the pool.
			if (prefab == null)
			{
				return null;
			}

			effect = Instantiate(prefab) as GameObject;
			effect.transform.parent = transform;
			list.Add(effect);
		}

		// With bActive false the instance stays inactive, so the next GetEffect can hand out the
		// same one.
		effect.SetActive(bActive);
		return effect;
	}

	public void PlayLight()
	{
		GameObject effect = GetEffect(LIGHT_EFFECT_INDEX, true);
		if (effect != null)
		{
			// DisableAfter only switches the effect off and leaves its parent as it is.
			StartCoroutine(DisableAfter(effect, LIGHT_TIME));
		}
	}

	// InParent 아래에서 이펙트를 켜고, fTime 뒤에 InCallback 을 부른다 (이펙트는 DisableEffect 까지 켜져 있다).
	public void PlayParentCallBack(int iIndex, Transform InParent, float fTime, ResultDelegate InCallback)
	{
		GameObject effect = GetEffect(iIndex, true);
		if (effect != null)
		{
			effect.transform.parent = InParent;
			effect.transform.localPosition = Vector3.zero;
		}
		// The coroutine runs even with no effect, so the callback still comes; with fMoveTime at
		// 0, CallAfter moves nothing.
		StartCoroutine(CallAfter(effect, Vector3.zero, Vector3.zero, 0.0f, fTime, InCallback));
	}

	public void PlayParentCallBack(EffectType eType, Transform InParent, float fTime, ResultDelegate InCallback)
	{
		PlayParentCallBack((int)eType, InParent, fTime, InCallback);
	}

	// InParent 아래에서 vFrom 에서 vTo 로 fMoveTime 동안 이펙트를 옮기고, fTime 뒤에 InCallback 을 부른다.
	public void PlayMoveCallBack(int iIndex, Transform InParent, Vector3 vFrom, Vector3 vTo, float fMoveTime, float fTime, ResultDelegate InCallback)
	{
		GameObject effect = GetEffect(iIndex, true);
		if (effect != null)
		{
			effect.transform.parent = InParent;
			effect.transform.localPosition = vFrom;
		}
		StartCoroutine(CallAfter(effect, vFrom, vTo, fMoveTime, fTime, InCallback));
	}

	public void DisableEffect(int iIndex)
	{
		List<GameObject> list;
		if (m_Effects.TryGetValue(iIndex, out list))
		{
			foreach (GameObject effect in list)
			{
				// Each active instance of the index is switched off and put back under the
				// manager.
				if (effect != null && effect.activeSelf)
				{
					effect.SetActive(false);
					effect.transform.parent = transform;
				}
			}
		}
	}

	public void DisableEffect(EffectType eType)
	{
		DisableEffect((int)eType);
	}

	private IEnumerator CallAfter(GameObject InEffect, Vector3 vFrom, Vector3 vTo, float fMoveTime, float fTime, ResultDelegate InCallback)
	{
		// With fTime at 0 or less, the callback runs inside the StartCoroutine call itself.
		// Vector3.Lerp clamps its factor, so with fMoveTime 0.5 and fTime 1 the effect reaches vTo
		// at 0.5 s and waits there.
		for (float fElapsed = 0.0f; fElapsed < fTime; fElapsed += Time.deltaTime)
		{
			if (InEffect != null && fMoveTime > 0.0f)
			{
				InEffect.transform.localPosition = Vector3.Lerp(vFrom, vTo, fElapsed / fMoveTime);
			}
			yield return null;
		}

		if (InCallback != null)
		{
			// The callback always receives true.
			InCallback(true);
		}
	}

	private IEnumerator DisableAfter(GameObject InEffect, float fTime)
	{
		yield return new WaitForSeconds(fTime);

		if (InEffect != null)
		{
			InEffect.SetActive(false);
		}
	}
}
