using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_Notice : Singleton_PrefabUI<PopupUI_Notice>
{
	private List<KeyValuePair<int, string>> Notices = new List<KeyValuePair<int, string>>();
	private UILabel LbDesc;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/LB_Desc").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void AddNotice(int Index, string Content)
	{
		Notices.Add(new KeyValuePair<int, string>(Index, Content));
	}

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		if (Notices.Count == 0)
			return;
		base.OpenWindow(resultDele);
		LbDesc.text = Notices[0].Value;
	}

	public void OnClose()
	{
		if (Notices.Count > 0)
			Notices.RemoveAt(0);
		if (Notices.Count > 0)
			LbDesc.text = Notices[0].Value;
		else
			CloseWindow(true);
	}
}
