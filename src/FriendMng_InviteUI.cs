/*
 * Fills the invite tab's drag panel with one row per entry in the FBInvitableFriends list. Each
 * row gets this manager through InitUI and its index through SetData.
 */
using UnityEngine;

public class FriendMng_InviteUI : MonoBehaviour
{
	private UIDraggablePanelEx DragPanel;

	public void OpenUI()
	{
		if (DragPanel == null)
			DragPanel = transform.FindChild("PN_InviteList").GetComponent<UIDraggablePanelEx>();
		// Old rows are cleared before the count is set again.
		DragPanel.RemoveAllItem();
		DragPanel.Init(Singleton<FacebookHandler>.instance.FBInvitableFriends.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
	}

	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		item.Target.GetComponent<UIInviteFriendInfo>().SetData(index);
	}

	private void NotifyCreateFriend(UIListItem item)
	{
		item.Target.GetComponent<UIInviteFriendInfo>().InitUI(this);
	}
}
