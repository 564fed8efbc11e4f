/*
 * Sets up a friend list like the game tab: the account's friends are copied into Infos and rows
 * are filled by index. Rows are created with their own UIType here and get no heart cooldown
 * display.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendMng_KakaoUI : MonoBehaviour
{
	private UIDraggablePanelEx DragPanel;
	private List<FriendInfo> Infos = new List<FriendInfo>();

	public void OpenUI()
	{
		if (DragPanel == null)
			DragPanel = transform.FindChild("PN_FriendList").GetComponent<UIDraggablePanelEx>();
		Infos.Clear();
		foreach (var pair in Singleton<AccountInfo>.instance.friends)
			Infos.Add(pair.Value);
		DragPanel.RemoveAllItem();
		// The count comes from Infos, so row indices stay valid for NotifyUpdateFriend.
		DragPanel.Init(Infos.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
	}

	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		item.Target.GetComponent<UIFriendInfo>().SetData(Infos[index]);
	}

	private void NotifyCreateFriend(UIListItem item)
	{
		item.Target.GetComponent<UIFriendInfo>().InitUI(UIFriendInfo.UIType.Kakao, gameObject);
	}
}
