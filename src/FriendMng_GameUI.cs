/*
 * Drives the in-game friend list tab. OpenUI copies the account's friends into Infos and rebuilds
 * a drag panel whose rows are set up through create and update callbacks. Row indices are indices
 * into Infos, so Infos and the panel must change together, as RemovedFriend does. Each row's heart
 * button shows a countdown until its 24-hour cooldown ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendMng_GameUI : MonoBehaviour
{
	private UIDraggablePanelEx DragPanel;
	private List<FriendInfo> Infos = new List<FriendInfo>();

	public void OpenUI()
	{
		// The panel is looked up once and then cached.
		if (DragPanel == null)
			DragPanel = transform.FindChild("PN_FriendList").GetComponent<UIDraggablePanelEx>();
		Infos.Clear();
		foreach (var pair in Singleton<AccountInfo>.instance.friends)
			Infos.Add(pair.Value);
		DragPanel.RemoveAllItem();
		// The panel gets only a count; rows are created and filled through the two callbacks,
		// which receive each row's index into Infos.
		DragPanel.Init(Infos.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
	}

	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		UIFriendInfo sc = item.Target.GetComponent<UIFriendInfo>();
		sc.SetData(Infos[index]);
		UpdateCoolTime(sc, Infos[index]);
	}

	private void NotifyCreateFriend(UIListItem item)
	{
		item.Target.GetComponent<UIFriendInfo>().InitUI(UIFriendInfo.UIType.Game, gameObject);
	}

	// 하트는 보낸 뒤 24시간이 지나야 다시 보낼 수 있다.
	private void UpdateCoolTime(UIFriendInfo sc, FriendInfo fInfo)
	{
		DateTime last;
		// When IsAllowSendHeart is false the time has already parsed, so the TryParse here only
		// fills last.
		if (fInfo.IsAllowSendHeart || !DateTime.TryParse(fInfo.LastHeartGiveTime, out last))
		{
			sc.SetHeartCool(false, string.Empty);
			return;
		}
		// Sent at 09:00 with the server at 15:30 the same day: 09:00 + 24 h − 15:30 = 17 h 30 min,
		// shown as 17:30.
		TimeSpan remain = last.AddHours(24).Subtract(Singleton<AccountInfo>.instance.serverTime);
		sc.SetHeartCool(true, string.Format("{0:D2}:{1:D2}", (int)remain.TotalHours, remain.Minutes));
	}

	public void NotifyUpdateCoolTime(GameObject gm)
	{
		UIScrollListItem sc = gm.GetComponent<UIScrollListItem>();
		// Objects without a UIScrollListItem are ignored; the row's index selects its friend.
		if (sc != null)
			UpdateCoolTime(gm.GetComponent<UIFriendInfo>(), Infos[sc.ListItem.nIndex]);
	}

	public void SendHeartOnOff(GameObject gm)
	{
		UIFriendInfo sc = gm.GetComponent<UIFriendInfo>();
		// Flips the row's send-heart check box.
		sc.SetSendHeartCheckBox(!sc.IsChkSendHeart());
	}

	public void OnClickVisitFriend(FriendInfo fInfo)
	{
		GameObject.Find("UICamera").transform.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>().ActiveFriendVisitUI(fInfo.UID, fInfo.NickName, null);
	}

	public void RemovedFriend(GameObject gm)
	{
		UIScrollListItem sc = gm.GetComponent<UIScrollListItem>();
		if (sc == null)
			return;
		// Removing at the same index from both Infos and the panel keeps later rows aligned with
		// their data.
		Infos.RemoveAt(sc.ListItem.nIndex);
		DragPanel.RemoveItem(sc.ListItem.nIndex);
	}
}
