/*
 * Displays one guild member row, reused for the member list, a ranking list and mission results.
 * Init caches the widgets, treats LB_Number, LB_HeartPoint and LB_LoginTime as optional, and hides
 * the grade mark until a grade is known. The first two SetData overloads share SetCommonUserData,
 * which binds the GuildUserInfo and draws name, level, arena rank and guild grade; the mission
 * overload takes raw values instead. ChangeGrade and AddHeartPoint update both the bound model and
 * the row, and OnClick forwards the row to the parent UI.
 */
using System;
using UnityEngine;

public class UIGuildUserInfo : MonoBehaviour
{
	string GuildUID;
	UILabel LbNumber;
	UILabel LbName;
	UILabel LbLevel;
	UILabel LbHeartPoint;
	UILabel LbTowerScore;
	UILabel LbLastLoginTime;
	UISprite SpGradeMark;
	UISprite SpRankMark;
	UILabel LbGuildRaidJoinCount;
	/// <summary>
	/// The bound model; it stays null until a SetData overload that takes a GuildUserInfo has run.
	/// </summary>
	public GuildUserInfo gUserInfo;
	/// <summary>
	/// Receives OnClickGuildUserInfo; when it is null, clicks are not forwarded.
	/// </summary>
	GameObject ParentUI;
	
	public void Init(GameObject InParentUI = null)
	{
		Transform FindTr = transform.FindChild("LB_Number");
		if(FindTr != null)
			LbNumber = FindTr.GetComponent<UILabel>();
		FindTr = transform.FindChild("LB_HeartPoint");
		if(FindTr != null)
			LbHeartPoint = FindTr.GetComponent<UILabel>();
		FindTr = transform.FindChild("LB_LoginTime");
		if(FindTr != null)
			LbLastLoginTime = FindTr.GetComponent<UILabel>();
		LbName = transform.FindChild("LB_UserName").GetComponent<UILabel>();
		LbLevel = transform.FindChild("LB_UserLevel").GetComponent<UILabel>();
		LbTowerScore = transform.FindChild("LB_TowerPoint").GetComponent<UILabel>();
		SpGradeMark = transform.FindChild("SP_Grademark").GetComponent<UISprite>();
		SpRankMark = transform.FindChild("SpRankMark").GetComponent<UISprite>();
		LbGuildRaidJoinCount = transform.FindChild("LB_GuildRaidJoinCount").GetComponent<UILabel>();

		SpGradeMark.cachedGameObject.SetActive(false);
		ParentUI = InParentUI;
	}

	void SetCommonUserData(GuildUserInfo InUserInfo, string InGuildUID)
	{
		GuildUID = InGuildUID;
		gUserInfo = InUserInfo;
		LbName.text = gUserInfo.fInfo.NickName;

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Level"), gUserInfo.fInfo.Level);
		LbLevel.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		// Arena Rank
		SpRankMark.spriteName = Utility.Game.GetSpArenaRankGrade(gUserInfo.fInfo.ArenaRank);
		
		// 길드 계급(길드 그랜드)
		switch(gUserInfo.GuildGrade)
		{
		case GuildUserInfo.EGrade.Master:
			{
				SpGradeMark.cachedGameObject.SetActive(true);
				SpGradeMark.spriteName = "GuildMaster";
			}
			break;
		case GuildUserInfo.EGrade.Elder:
			{
				SpGradeMark.cachedGameObject.SetActive(true);
				SpGradeMark.spriteName = "GuildElder";
			}
			break;
		default:
			{
				SpGradeMark.cachedGameObject.SetActive(false);
			}
			break;
		}
	}

    public void SetData(GuildUserInfo InUserInfo, string InGuildUID, int Index, int GuildRaidMaxJoinCount)
    {
		SetCommonUserData(InUserInfo, InGuildUID);

		if(LbNumber != null)
			LbNumber.text = (Index + 1).ToString();
		LbName.text = gUserInfo.fInfo.NickName;
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Level"), gUserInfo.fInfo.Level);
		LbLevel.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		// 누적 하트
		if(LbHeartPoint != null)
			LbHeartPoint.text = gUserInfo.GiveHeartCount.ToString();
		
		// Score
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Score"), gUserInfo.GtdPoint);
		LbTowerScore.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;

		// 최근 접속
		if(LbLastLoginTime != null)
		{
			// If LastConnectTime does not parse, the span stays zero and the label shows 0 days
			// and 0 hours. A last login 3 days 5 hours before serverTime passes 3 and 5.
			TimeSpan diff = new TimeSpan(0);
			DateTime temp;
			if( System.DateTime.TryParse(gUserInfo.LastConnectTime, out temp) == true )
			{
				diff = Singleton<AccountInfo>.instance.serverTime.Subtract(temp);
			}
			
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("LastLoginTimeValue"), diff.Days, diff.Hours);
			LbLastLoginTime.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}

		// 참여 정보 표시
		Utility.Game.stringBuilder.Length = 0;
		// The join count is shown against the guild raid limit passed in by the caller.
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildRaidJoinCount"), InUserInfo.GuildRaidJoinCount, GuildRaidMaxJoinCount);
		LbGuildRaidJoinCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}
	
	public void SetData(int InRank, GuildUserInfo InUserInfo, string InGuildUID)
	{
		SetCommonUserData(InUserInfo, InGuildUID);
		
		// Rank
		Utility.Game.stringBuilder.Length = 0;
		// Pads ranks to two digits: 7 shows as 07, and 123 stays 123.
		Utility.Game.stringBuilder.AppendFormat("{0:D2}", InRank);
		LbNumber.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}

	
	// 미션 결과
	public void SetData(int InRank, GuildUserInfo.EGrade InGuildGrade, string InUserName, int InUserLevel, int InArenaGrade, int InScore, int InPlayedCount)
	{
		// Fills the row from raw values without binding gUserInfo, and measures the join count
		// against GUILD_VS_TOTAL_BATTLE_COUNT.
		LbName.text = InUserName;
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Level"), InUserLevel);
		LbLevel.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		// Score
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Score"), InScore);
		LbTowerScore.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		// Rank
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat("{0}", InRank);
		LbNumber.text = Utility.Game.stringBuilder.ToString();
		
		SpRankMark.spriteName = Utility.Game.GetSpArenaRankGrade(InArenaGrade);
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildRaidJoinCount"), InPlayedCount, Utility.Game.GUILD_VS_TOTAL_BATTLE_COUNT);
		LbGuildRaidJoinCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		// 길드 계급(길드 그랜드)
		ChangeGrade(InGuildGrade);
	}

	public void ChangeGrade(GuildUserInfo.EGrade grade)
	{
		// Writes the grade into gUserInfo only when a model is bound; for mission rows with no
		// earlier binding, only the mark changes.
		if(gUserInfo != null)
			gUserInfo.GuildGrade = grade;
		
		switch(grade)
		{
		case GuildUserInfo.EGrade.Master:
			{
				SpGradeMark.cachedGameObject.SetActive(true);
				SpGradeMark.spriteName = "GuildMaster";
			}
			break;
		case GuildUserInfo.EGrade.Elder:
			{
				SpGradeMark.cachedGameObject.SetActive(true);
				SpGradeMark.spriteName = "GuildElder";
			}
			break;
		default:
			{
				SpGradeMark.cachedGameObject.SetActive(false);
			}
			break;
		}
	}
	
	public void AddHeartPoint(int Point)
	{
		// Needs a bound gUserInfo and the LB_HeartPoint label; the total is kept in the model, so
		// later SetData calls show it.
		gUserInfo.GiveHeartCount += Point;
		LbHeartPoint.text = gUserInfo.GiveHeartCount.ToString();
	}
	
	void OnClick()
	{
		// The global UIButton.DisableAll flag blocks the click.
		if(UIButton.DisableAll == true)
			return;

		// Forwards the click only when the viewer belongs to this row's guild, passing the row's
		// GameObject.
		if(ParentUI != null && Singleton<AccountInfo>.instance.Account.Guild_ID == GuildUID)
		{
			ParentUI.SendMessage("OnClickGuildUserInfo", gameObject);
		}
	}
}
