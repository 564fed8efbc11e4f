/*
 * A waiting overlay. Open shows the window at once but keeps its centre anchor hidden until fDelay
 * seconds pass, and Close hides the whole window.
 */
using UnityEngine;
using System.Collections;

// 서버 응답을 기다리는 동안의 표시: Open 뒤 fDelay 초가 지나도 닫히지 않았으면 보인다.
public class WaitingIndicator : Singleton_PrefabUI<WaitingIndicator>
{
	private GameObject m_Indicator;
	private bool m_bWaiting;

	public override void Init()
	{
		// Open and ShowAfter toggle only this child, so it must exist under that name before Open
		// is called.
		m_Indicator = transform.FindChild("Anchor_Center").gameObject;
	}

	public override void PressBackKey()
	{
	}

	public void Open(float fDelay)
	{
		m_bWaiting = true;
		OpenWindow(null);
		// A delay of 0 or less shows the indicator immediately and starts no coroutine.
		m_Indicator.SetActive(fDelay <= 0.0f);
		if (fDelay > 0.0f)
		{
			StartCoroutine(ShowAfter(fDelay));
		}
	}

	public void Close()
	{
		m_bWaiting = false;
		// When the window is already inactive there is nothing to stop or hide, so only the flag
		// is cleared.
		if (gameObject.activeSelf)
		{
			StopAllCoroutines();
			gameObject.SetActive(false);
		}
	}

	private IEnumerator ShowAfter(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		// Checked again so the indicator appears only if no Close has come in the meantime.
		if (m_bWaiting)
		{
			m_Indicator.SetActive(true);
		}
	}
}
