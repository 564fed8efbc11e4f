/*
 * Shows a popup that lists friend entries for a given floor number. Callers queue UIDs with
 * AddFriendUID before calling OpenWindow, because OpenWindow sizes the draggable list from the
 * queued entries. Each UID is looked up in the account's friends first and then in the guild
 * member list. Closing the popup, directly or after a successful visit, empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_SimpleFriendList : Singleton_PrefabUI<PopupUI_SimpleFriendList>
{
	#region DECLARE
	UIGrid GridList;
	UIDraggablePanelEx PnDrag;
	UILabel LbFloor;
	
	FriendVisitUI VisitUI;
	
	List<FriendInfo> fInfos = new List<FriendInfo>();
	#endregion
	
	#region INITIALIZE
	public override void Init()
	{	
 		GameObject Canvas = GameObject.Find("UICamera");
		
		VisitUI = Canvas.transform.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();
			
		PnDrag = transform.FindChild("Anchor_Center/Panel/PnDragList").GetComponent<UIDraggablePanelEx>();
		GridList = PnDrag.transform.FindChild("GridList").GetComponent<UIGrid>();
		
		LbFloor = transform.FindChild("Anchor_Center/Panel/LbFloor").GetComponent<UILabel>();
	}
	#endregion
	
	#region CALLBACK
	public override void PressBackKey()
	{
		OnClose();
	}
	
	public void AddFriendUID(string UID)
	{
		// A friend match returns early, so a UID found in both lookups is added only once. A UID
		// found in neither lookup is dropped.
		if (AccountInfo.instance.friends.ContainsKey(UID) == true)
		{
			fInfos.Add(AccountInfo.instance.friends[UID]);
			return;
		}
		
		if (AccountInfo.instance.Guild.userList.ContainsKey(UID) == true)
		{
			fInfos.Add(AccountInfo.instance.Guild.userList[UID].fInfo);
		}
	}
	
	public void OpenWindow(int Floor, ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		
		LbFloor.text = string.Format(Localization.Get("LayerCount"), Floor);
		
		// Reset reads the entry count at this point, so every AddFriendUID call must come before
		// OpenWindow.
		Reset();
	}
	
	public void OnClose()
	{
		// Without this clear, entries would carry over into the next OpenWindow.
		fInfos.Clear();
		CloseWindow(false);
	}
	
	#region CALLBACK - FRIEND
	public void OnClickVisitFriend(FriendInfo fInfo)
	{
		VisitUI.ActiveFriendVisitUI(fInfo.UID, fInfo.NickName, CallbackVisit);
	}
	
	void CallbackVisit(bool bResult)
	{
		// On a false result the popup stays open.
		if (bResult == true)
		{
			OnClose();
		}
	}
	#endregion
	#endregion
	
	#region UNKNOWN
	void Reset()
	{
		PnDrag.RestrictWithinBounds(false);
		// The list gets one item per queued entry. Each item's index maps straight into fInfos in
		// NotifyUpdateFriend.
		PnDrag.Init(fInfos.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
		// Scrolls back to the start of the list.
		PnDrag.SetDragAmount(0f, 0f, false);
	}
	
	void NotifyUpdateFriend(UIListItem item, int index)
	{
		UISimpleFriendItem script = item.Target.GetComponent<UISimpleFriendItem>();
		if (script != null)
		{
			script.SetData(fInfos[index]);
		}
	}
	
	void NotifyCreateFriend(UIListItem item)
	{
		UISimpleFriendItem script = item.Target.GetComponent<UISimpleFriendItem>();
		if (script != null)
		{
			script.InitUI();
		}
	}
	#endregion
}
