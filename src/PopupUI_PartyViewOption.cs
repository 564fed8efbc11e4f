/*
 * Friend list filter by minimum hero grade. The grade is loaded from PlayerPrefs once in Init,
 * changed by tab buttons, and saved on close. FilterFriend applies it.
 */
using UnityEngine;

public class PopupUI_PartyViewOption : Singleton_PrefabUI<PopupUI_PartyViewOption>
{
	private int MinGrade;
	private UILabel LbGrade;

	public override void Init()
	{
		LbGrade = transform.FindChild("Anchor_Center/Panel/LB_Grade").GetComponent<UILabel>();
		MinGrade = PlayerPrefs.GetInt("PartyViewMinGrade", 0);
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenPopupWindow(ResultDelegate result)
	{
		OpenWindow(result);
		// A minimum of 0 shows "All"; any other value fills the "GradeOver" template.
		LbGrade.text = MinGrade == 0 ? Localization.Get("All") : string.Format(Localization.Get("GradeOver"), MinGrade);
	}

	// true 이면 목록에서 제외
	public bool FilterFriend(FriendInfo Info)
	{
		// With MinGrade 3, a friend of grade 2 is excluded and one of grade 3 is kept; with 0 no
		// one is excluded.
		return Info.HeroGrade < MinGrade;
	}

	public void OnClickGrade()
	{
		MinGrade = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
		LbGrade.text = MinGrade == 0 ? Localization.Get("All") : string.Format(Localization.Get("GradeOver"), MinGrade);
	}

	public void OnClose()
	{
		// The choice is saved only on close, so a filter changed but not closed is lost on
		// restart.
		PlayerPrefs.SetInt("PartyViewMinGrade", MinGrade);
		CloseWindow(true);
	}
}
