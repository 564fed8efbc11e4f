/*
 * Queue of server notices shown one at a time. Each close records the shown notice's id in the
 * first empty "Notice00" to "Notice09" slot, removes it, and shows the next, closing when the
 * queue is empty.
 */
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
		// An empty queue leaves the window closed.
		if (Notices.Count == 0)
			return;
		base.OpenWindow(resultDele);
		LbDesc.text = Notices[0].Value;
	}

	// 본 공지는 빈 Notice00~09 칸에 적어 둔다 (WebProtocol_StartLoadInfo 가 그 번호를 다시 띄우지 않고, 날이 바뀌면 지운다).
	public void OnClose()
	{
		if (Notices.Count > 0)
		{
			// Only ten slots exist; if every slot is taken, the id is not stored, but the notice
			// is still removed.
			for (int i = 0; i < 10; ++i)
			{
				string id = string.Format("Notice{0:D2}", i);
				if (PlayerPrefs.GetInt(id, 0) == 0)
				{
					// For example, with Notice00 and Notice01 already set, the shown id goes into
					// Notice02.
					PlayerPrefs.SetInt(id, Notices[0].Key);
					break;
				}
			}
			Notices.RemoveAt(0);
		}
		if (Notices.Count > 0)
			LbDesc.text = Notices[0].Value;
		else
			CloseWindow(true);
	}
}
