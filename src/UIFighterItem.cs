/*
 * Fills one row of a ranked opponent list and passes its button clicks upward. Init looks up the
 * row's labels, sprites and battle button by child name and caches them. It has to run before
 * SetData, which writes the rank, name, points, arena grade and battle state into those cached
 * references. The click handlers read the row index from a UIScrollListItem and pass it to the
 * static NotifyVisit or NotifyBattle delegates, which are shared by every row.
 */
using UnityEngine;

public class UIFighterItem : MonoBehaviour
{
	/// <summary>
	/// 방문하기의 델리게이트
	/// </summary>
	/// <param name="index"></param>
	public delegate void deleNotifyVisit(int index);

	/// <summary>
	/// 전투하기의 델리게이트
	/// </summary>
	/// <param name="index"></param>
	public delegate void deleNotifyBattle(int index);
	
	/// <summary>
	/// Cached by Init; SetData writes into these and cannot run until Init has filled them.
	/// </summary>
	UILabel LbRank;
	UISprite SpProfile;
	UISprite SpArenaRank;
	UILabel LbUserName;
	UILabel LbPoint;

	UIButton BtBattle;
	UILabel LbBattleMsg;
	/// <summary>
	/// Kept so SetData can check activeSelf and call SetActive only when the visibility actually
	/// changes.
	/// </summary>
	GameObject GmCachedGameObjectBattle;
	
	/// <summary>
	/// 방문하기의 델리게이트
	/// </summary>
	public static deleNotifyVisit NotifyVisit;

	/// <summary>
	/// 전투하기의 델리게이트
	/// </summary>
	public static deleNotifyBattle NotifyBattle;
	
	/// <summary>
	/// Children are found by fixed names, and LbBattleMsg is found under the button rather than
	/// under the row.
	/// </summary>
	public void Init()
	{
		Transform mForm = this.transform;
		LbRank = mForm.FindChild("LB_Rank").GetComponent<UILabel>();
		SpProfile = mForm.FindChild("SP_ProfilePhoto").GetComponent<UISprite>();
		SpArenaRank = mForm.FindChild("SP_ArenaRank").GetComponent<UISprite>();
		LbUserName = mForm.FindChild("LB_UserName").GetComponent<UILabel>();
		LbPoint = mForm.FindChild("LB_TowerPoint").GetComponent<UILabel>();

		BtBattle = mForm.FindChild("BT_Battle").GetComponent<UIButton>();
		LbBattleMsg = BtBattle.transform.FindChild("Label").GetComponent<UILabel>();
		
		GmCachedGameObjectBattle = BtBattle.gameObject;
	}
	
	/// <summary>
	/// 데이터를 설정
	/// </summary>
	/// <param name="InState"></param>
	/// <param name="InProfileURL"></param>
	/// <param name="InRank"></param>
	/// <param name="InRankPer"></param>
	/// <param name="InArenaRank"></param>
	/// <param name="InLevel"></param>
	/// <param name="InUserName"></param>
	/// <param name="InPoint"></param>
	public void SetData(UserBattleInfo.EState InState, string InProfileURL, int InRank, int InRankPer, int InArenaRank, int InLevel, string InUserName, int InPoint,
						byte InAllyTeamScore = 0, byte InEnemyTeamScore = 0)
	{
		// EState.None hides the battle button; any other state shows it, and the switch then picks
		// its text and whether it can be pressed.
		if (InState == UserBattleInfo.EState.None)
		{
			if( GmCachedGameObjectBattle.activeSelf == true )
				GmCachedGameObjectBattle.SetActive(false);
		}
		else
		{
			if (GmCachedGameObjectBattle.activeSelf == false)
				GmCachedGameObjectBattle.SetActive(true);

			// Utility.Game.stringBuilder is shared, so it is emptied before each use to drop text
			// that another caller left in it.
			Utility.Game.stringBuilder.Length = 0;
			
			switch (InState)
			{
				// A finished fight disables the button and shows a coloured result followed by the
				// scores; ally 3 and enemy 1 append " 3 : 1".
				case UserBattleInfo.EState.Win:
					BtBattle.isEnabled = false;
					Utility.Game.stringBuilder.Append("[00BFFF]");
					Utility.Game.stringBuilder.Append(Localization.Get("WinMsg"));
					Utility.Game.stringBuilder.AppendFormat(" {0} : {1}", InAllyTeamScore, InEnemyTeamScore);
					LbBattleMsg.text = Utility.Game.stringBuilder.ToString();
					break;
				case UserBattleInfo.EState.Lose:
					BtBattle.isEnabled = false;
					Utility.Game.stringBuilder.Append("[DC143C]");
					Utility.Game.stringBuilder.Append(Localization.Get("LoseMsg"));
					Utility.Game.stringBuilder.AppendFormat(" {0} : {1}", InAllyTeamScore, InEnemyTeamScore);
					LbBattleMsg.text = Utility.Game.stringBuilder.ToString();
					break;
				// Ready is the only state that enables the button; a state the switch does not
				// match leaves the label and enabled flag unchanged.
				case UserBattleInfo.EState.Ready:
					BtBattle.isEnabled = true;
					Utility.Game.stringBuilder.Append("[FFFFFF]");
					Utility.Game.stringBuilder.Append(Localization.Get("Battle"));
					LbBattleMsg.text = Utility.Game.stringBuilder.ToString();
					break;
			}

			Utility.Game.stringBuilder.Length = 0;
		}

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemRank"), InRank);
		// The percentile goes on a second line, so 5 is shown as (5%).
		Utility.Game.stringBuilder.AppendFormat("\n({0}%)", InRankPer);
		LbRank.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Level"), InLevel);
		Utility.Game.stringBuilder.AppendFormat(" [FFFFFF]{0}", InUserName);
		LbUserName.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
		// N0 adds group separators and drops decimals, so 12345 becomes 12,345 under a culture
		// that groups with commas.
		Utility.Game.stringBuilder.AppendFormat("{0:N0}", InPoint);
		LbPoint.text = Utility.Game.stringBuilder.ToString();

		SpArenaRank.spriteName = Utility.Game.GetSpArenaRankGrade(InArenaRank);
		SpProfile.spriteName = InProfileURL;
	}

	/// <summary>
	/// 방문하기 버튼 클릭 되었을 때 자동 호출
	/// </summary>
	/// NGUI에서 버튼 클릭 되었을 때 자동 호출됨
	public void OnClickVisit()
	{
		// Without this component or a subscriber the click does nothing.
		UIScrollListItem item = base.GetComponent<UIScrollListItem>();

		if( item != null && NotifyVisit != null )
			NotifyVisit(item.ListItem.nIndex);
	}

	/// <summary>
	/// 전투하기 버튼 클릭 되었을 때 자동 호출
	/// </summary>
	/// NGUI에서 버튼 클릭 되었을 때 자동 호출됨
	public void OnClickBattle()
	{
		UIScrollListItem item = base.GetComponent<UIScrollListItem>();

		if( item != null && NotifyBattle != null )
			NotifyBattle(item.ListItem.nIndex);
	}
}
