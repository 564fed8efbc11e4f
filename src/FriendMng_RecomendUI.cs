using System.Collections.Generic;
using UnityEngine;

public class FriendMng_RecomendUI : MonoBehaviour
{
	private UIDraggablePanelEx DragPanel;
	private List<MenteeInfo> Infos = new List<MenteeInfo>();

	public void OpenUI()
	{
		if (DragPanel == null)
			DragPanel = transform.FindChild("PN_FriendList").GetComponent<UIDraggablePanelEx>();
		Infos.Clear();
		foreach (var pair in Singleton<AccountInfo>.instance.mentees)
			Infos.Add(pair.Value);
		DragPanel.RemoveAllItem();
		DragPanel.Init(Infos.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
	}

	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		item.Target.GetComponent<UIFriendInfo>().SetData(Infos[index]);
	}

	private void NotifyCreateFriend(UIListItem item)
	{
		item.Target.GetComponent<UIFriendInfo>().InitUI(UIFriendInfo.UIType.MenteeList, gameObject);
	}
}
