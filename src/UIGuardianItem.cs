/*
 * Renders one selectable user row in a scrolling list, with name, level, arena grade, previous
 * arena rank, portrait and a select button. InitUI caches the child widgets and must run before
 * SetData. Clicks are not resolved here: the static delegates, shared by every row, report the
 * row's list index to whoever subscribed. The row's own selection only changes when SetData is
 * called again.
 */
using UnityEngine;

public class UIGuardianItem : MonoBehaviour
{
	UILabel LbUserName;
	UILabel LbUserLevel;
	UILabel LbBeforeArenaRank;
	UISprite SpArenaGrade;
	UISprite SpPhotoURL;

	// 골목 영웅 내꺼 체크 버튼
	UILabel LbWithHeroBox;
	/// <summary>
	/// BtWithHeroBox and BtWith are both taken from the BT_Check child, so they refer to the same
	/// button.
	/// </summary>
	UIButton BtWithHeroBox;

	UIButton BtInfo;
	UIButton BtWith;
	GameObject GmDisable;

	/// <summary>
	/// Holds the selection last passed to SetData; clicks never change it here.
	/// </summary>
	bool bSelected = false; // 스스로 아이템이 가진 상태(체크의 여부를 갖는다.)
	UISprite SpSelect;

	UIScrollListItem ScrollItemComp = null;

	public delegate void deleNotifyChangeSelectedState(int index);
	public delegate void deleNotifyInfoView(int index);
	public static deleNotifyChangeSelectedState NotifyChangeSelectedState;
	public static deleNotifyInfoView NotifyInfoView;

	public void InitUI()
	{
		Transform FindTr = transform;
		SpArenaGrade = FindTr.FindChild("SP_GradeIcon").GetComponent<UISprite>();
		SpPhotoURL = FindTr.FindChild("SP_ProfilePhoto").GetComponent<UISprite>();
		LbBeforeArenaRank = FindTr.FindChild("LB_BeforeArenaRank").GetComponent<UILabel>();
		LbUserName = FindTr.FindChild("LB_UserName").GetComponent<UILabel>();
		LbUserLevel = FindTr.FindChild("LB_UserLevel").GetComponent<UILabel>();

		LbWithHeroBox = FindTr.FindChild("BT_Check/Label").GetComponent<UILabel>();
		BtWithHeroBox = FindTr.FindChild("BT_Check").GetComponent<UIButton>();

		GmDisable = FindTr.FindChild("Disable").gameObject;
		BtInfo = FindTr.FindChild("BT_Info").GetComponent<UIButton>();
		BtWith = FindTr.FindChild("BT_Check").GetComponent<UIButton>();

		// Supplies ListItem.nIndex, the index that both notify delegates receive.
		ScrollItemComp = this.gameObject.GetComponent<UIScrollListItem>() as UIScrollListItem;

		SpSelect = FindTr.FindChild("SP_Select").GetComponent<UISprite>();
		SpSelect.gameObject.SetActive(false);
	}

	public void SetData(string InUserName, int ResID, int InUserLevel
	                    , byte InArenaGrade, int InBeforeArenaRank, int InBeforeArenaRankPer, bool InSelected, bool InWithCooltime )
	{
		LbUserName.text = InUserName;

		Utility.Game.stringBuilder.Length = 0;
		// The localized Level entry is a format string that takes the level as its first argument.
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Level"), InUserLevel);
		LbUserLevel.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		SpArenaGrade.spriteName = Utility.Game.GetSpArenaRankGrade(InArenaGrade);
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSBeforeArenaRank"), InBeforeArenaRank, InBeforeArenaRankPer);
		LbBeforeArenaRank.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;

		// A missing creature resource leaves the portrait sprite empty.
		ResCreature GRes = ResouceManager.instance.GetRes(ResID);
		if(GRes != null)
			SpPhotoURL.spriteName = GRes.IconName;
		else
			SpPhotoURL.spriteName = string.Empty;

		SpSelect.cachedGameObject.SetActive(InSelected);

		// Rows on cooldown disable the select button and show the Disable overlay; the checks
		// avoid setting state that is already in place.
		if(InWithCooltime == true)
		{
			if(BtWith.isEnabled == true)
				BtWith.enabled = false;

			if(GmDisable.activeSelf == false)
				GmDisable.SetActive(true);
		}
		else
		{
			if(BtWith.isEnabled == false)
				BtWith.enabled = true;

			if(GmDisable.activeSelf == true)
				GmDisable.SetActive(false);
		}

		bSelected = InSelected;
		UpdateCheckBox();
	}
	
	public void OnClick_WithCheck()
	{
		if(BtWith.isEnabled == true)
		{
			// An already selected row cannot be deselected from its own button, so only unselected
			// rows report their index.
			if(bSelected == true)
				return;

			if(NotifyChangeSelectedState != null)
			{
				NotifyChangeSelectedState(ScrollItemComp.ListItem.nIndex);
			}
		}
	}

	// 버튼을 검수하는 함수
	void UpdateCheckBox()
	{
		// Swaps the label text and the button's normal sprite between the selected and unselected
		// looks.
		if(bSelected == true)
		{
			LbWithHeroBox.text = Localization.Get("UnSelect");
			
			Utility.Game.stringBuilder.Length=0;
			Utility.Game.stringBuilder.Append("HeroTabOn");
			BtWithHeroBox.normalSprite = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length=0;
		}
		else
		{
			LbWithHeroBox.text = Localization.Get("Select");
			
			Utility.Game.stringBuilder.Length=0;
			Utility.Game.stringBuilder.Append("HeroTabOff");
			BtWithHeroBox.normalSprite = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length=0;
		}
	}

	public void OnClick_Info()
	{
		if(BtInfo.isEnabled == true)
		{
			if(NotifyInfoView != null)
				NotifyInfoView(ScrollItemComp.ListItem.nIndex);
		}
	}

	/// <summary>
	/// Toggles only the highlight sprite, leaving bSelected and the button as they are.
	/// </summary>
	public void SetSelectImage(bool b)
	{
		SpSelect.gameObject.SetActive(b);
	}
}
