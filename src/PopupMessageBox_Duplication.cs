using UnityEngine;

// 메시지 박스의 콜백에서 한 번 더 띄우는 두 번째 메시지 박스: PopupMessageBox 와 같은 창을 따로 하나 더 둔다.
public class PopupMessageBox_Duplication : PopupMessageBox
{
	static PopupMessageBox_Duplication s_Duplication;

	public static new PopupMessageBox_Duplication instance
	{
		get
		{
			if (s_Duplication == null)
			{
				Object prefab = Resources.Load("Prefabs/UI/PopupMessageBox_Duplication");
				GameObject obj = (prefab != null) ? (Instantiate(prefab) as GameObject) : new GameObject();
				obj.name = "PopupMessageBox_Duplication";

				GameObject uiRoot = GameObject.Find("UICamera");
				if (uiRoot != null)
				{
					obj.transform.parent = uiRoot.transform;
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localScale = Vector3.one;
				}

				s_Duplication = obj.GetComponent<PopupMessageBox_Duplication>();
				if (s_Duplication == null)
					s_Duplication = obj.AddComponent<PopupMessageBox_Duplication>();
				s_Duplication.Init();
			}
			return s_Duplication;
		}
	}

	// PopupMessageBox 의 싱글톤 자리를 차지하지 않는다.
	protected override void Awake()
	{
	}
}
