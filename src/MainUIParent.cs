using UnityEngine;

// 로비의 각 화면(UI)의 기반: 화면을 닫을 때 OnCloseUI 가 불린다.
public class MainUIParent : MonoBehaviour
{
	public virtual void OnCloseUI()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}
}
