/*
 * Runs a tab with two drag panels, one for the account's mentees (Infos) and one for pending
 * applicants (Applicants). Each list is copied from AccountInfo and addressed by row index. Both
 * panels are found on the first OpenUI, so OpenUI must run before any other call. Removing an
 * applicant rebuilds the mentee panel from the account's current mentees.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 멘티 탭: 내 멘티 목록과, 나를 스승으로 신청한 사람(수락/거절) 목록.
public class FriendMng_RecomendUI : MonoBehaviour
{
	private UIDraggablePanelEx DragPanel;
	private UIDraggablePanelEx ApplicantPanel;
	private List<MenteeInfo> Infos = new List<MenteeInfo>();
	private List<MenteeInfo> Applicants = new List<MenteeInfo>();

	public void OpenUI()
	{
		if (DragPanel == null)
		{
			// Both panels are cached together, keyed on DragPanel alone.
			DragPanel = transform.FindChild("PN_FriendList").GetComponent<UIDraggablePanelEx>();
			ApplicantPanel = transform.FindChild("PN_ApplicantList").GetComponent<UIDraggablePanelEx>();
		}
		FillMentees();
		// Copied on every open so the list matches the account at that moment.
		Applicants.Clear();
		Applicants.AddRange(Singleton<AccountInfo>.instance.applicants.Values);
		ApplicantPanel.Init(Applicants.Count, NotifyUpdateApplicant, NotifyCreateApplicant, null);
	}

	private void FillMentees()
	{
		Infos.Clear();
		Infos.AddRange(Singleton<AccountInfo>.instance.mentees.Values);
		DragPanel.Init(Infos.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
	}

	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		UIFriendInfo sc = item.Target.GetComponent<UIFriendInfo>();
		sc.SetData(Infos[index]);
		DateTime last;
		// The cooldown is on only when the last send time parses and is under 24 hours old;
		// unparseable times give no cooldown. No remaining time is shown on this tab.
		sc.SetHeartCool(DateTime.TryParse(Infos[index].LastHeartGiveTime, out last) && Singleton<AccountInfo>.instance.serverTime.Subtract(last).TotalHours < 24, string.Empty);
	}

	private void NotifyCreateFriend(UIListItem item)
	{
		item.Target.GetComponent<UIFriendInfo>().InitUI(UIFriendInfo.UIType.MenteeList, gameObject);
	}

	private void NotifyUpdateApplicant(UIListItem item, int index)
	{
		item.Target.GetComponent<UIFriendInfo>().SetData(Applicants[index]);
	}

	private void NotifyCreateApplicant(UIListItem item)
	{
		item.Target.GetComponent<UIFriendInfo>().InitUI(UIFriendInfo.UIType.ApplicantList, gameObject);
	}

	public void NotifyUpdateCoolTime(GameObject gm)
	{
		UIScrollListItem sc = gm.GetComponent<UIScrollListItem>();
		if (sc != null)
			NotifyUpdateFriend(sc.ListItem, sc.ListItem.nIndex);
	}

	public void OnClickVisitFriend(MenteeInfo mInfo)
	{
		GameObject.Find("UICamera").transform.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>().ActiveFriendVisitUI(mInfo.UID, mInfo.NickName, null);
	}

	public void RemovedFriend(GameObject gm)
	{
		UIScrollListItem sc = gm.GetComponent<UIScrollListItem>();
		if (sc == null)
			return;
		// Same index on the list and on the panel, so later rows stay aligned.
		Infos.RemoveAt(sc.ListItem.nIndex);
		DragPanel.RemoveItem(sc.ListItem.nIndex);
	}

	// 수락하면 멘티 목록에 들어간다.
	public void RemoveApplicant(GameObject gm)
	{
		UIScrollListItem sc = gm.GetComponent<UIScrollListItem>();
		if (sc == null)
			return;
		// Removes the applicant row at the same index from the list and the panel.
		Applicants.RemoveAt(sc.ListItem.nIndex);
		ApplicantPanel.RemoveItem(sc.ListItem.nIndex);
		// The mentee panel is rebuilt from AccountInfo instead of adding the row locally.
		FillMentees();
	}
}
