/*
 * Fills one row of the party and friend selection list with the nickname, the level, a hero
 * portrait built from the friend's summary fields, and a remaining-time label. Clicks are
 * forwarded to ParentUI as an OnClick_Friend message that carries this row's GameObject.
 */
using UnityEngine;

public class FriendElement_SelectPartyAndFriend : MonoBehaviour
{
	public FriendInfo friendInfo;
	public GameObject ParentUI;

	/// <summary>
	/// Empty while no friend has been assigned.
	/// </summary>
	public string UID { get { return friendInfo != null ? friendInfo.UID : string.Empty; } }

	public void SetFriendInfo(FriendInfo InInfo)
	{
		friendInfo = InInfo;
		transform.FindChild("LB_NickName").GetComponent<UILabel>().text = InInfo.NickName;
		transform.FindChild("LB_Level").GetComponent<UILabel>().text = string.Format("Lv.{0}", InInfo.Level);
		// The portrait gets a new HeroInfo filled only from the friend's summary fields.
		HeroInfo hInfo = new HeroInfo();
		hInfo.ResID = InInfo.HeroResIdx;
		hInfo.Level = InInfo.HeroLevel;
		hInfo.Grade = InInfo.HeroGrade;
		hInfo.Enchant = InInfo.HeroEnchant;
		hInfo.Transcend = InInfo.HeroTranscend;
		transform.FindChild("Hero").GetComponent<FormationButton>().SetHeroInfo(hInfo);
		// A newly filled row starts with its timer hidden.
		SetRemainTime(System.TimeSpan.Zero);
	}

	public void SetRemainTime(System.TimeSpan Remain)
	{
		UILabel label = transform.FindChild("LB_RemainTime").GetComponent<UILabel>();
		// The label hides at zero or below.
		label.gameObject.SetActive(Remain.TotalSeconds > 0);
		// Shows total hours, then minutes: 26 h 5 min reads 26:05.
		label.text = string.Format("{0:D2}:{1:D2}", (int)Remain.TotalHours, Remain.Minutes);
	}

	public void SelectFriend(bool bSelect)
	{
		transform.FindChild("SP_Select").gameObject.SetActive(bSelect);
	}

	void OnClick()
	{
		if (ParentUI != null)
			ParentUI.SendMessage("OnClick_Friend", gameObject);
	}
}
