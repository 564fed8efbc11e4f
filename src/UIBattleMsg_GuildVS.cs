/*
 * Drives the guild-versus-guild result screen, one implementation of the battle result interface.
 * InitUI must run first: it caches the labels and sprites for four member slots and the score
 * labels, then hides the screen. BattleEnd reads the in-game guild protocol, fills the member
 * slots, the win/loss/draw banner, the fortress comment and the contribution points, then shows
 * the screen. All text is built in the shared Utility.Game.stringBuilder, which each method clears
 * before and after use. OnClickOK and the back key hide the screen and return to the lobby through
 * the stored GameController.
 */
using UnityEngine;
using System;

public class UIBattleMsg_GuildVS : MonoBehaviour, IUIBattleResult
{
	/// <summary>
	/// Set only by InitUI; while it is null, OnClickOK does nothing.
	/// </summary>
	private GameController GC;
	private UILabel LbGuildScore;
	private UILabel LbFortressLevelWeight;
	private UILabel LbGuildTotalScore;
	private UILabel LbGuildBonusPoint;
	private UILabel LbOurTeamKillCount;
	private UILabel LbTheirTeamKillCount;
	private UILabel LbResultComment;
	private UILabel LbResultBattle;

	/// <summary>
	/// Cached widgets for one member slot, filled once in InitUI so later updates need no child
	/// lookups.
	/// </summary>
	struct BattleGuildVSUserInfo
	{
		public GameObject   root;

		public UILabel      LbStartOrder;
		public UILabel      LbUserName;
		public UILabel      LbUserLevel;
		public UISprite     SpArenaRank;
		public UILabel      LbUserRank;

		public UISprite     SpPhoto;
	}

	/// <summary>
	/// Four slots, two per team; BattleEnd maps each slot index to a team and a start order.
	/// </summary>
	private BattleGuildVSUserInfo[] guildVSUserInfo = new BattleGuildVSUserInfo[4];
	
	public void InitUI(GameController InGC)
	{
		GC = InGC;

		var ArenaResult = transform.FindChild("ArenaResultInfo");

		LbFortressLevelWeight = ArenaResult.FindChild("LB_FortressLevelWeight").GetComponent<UILabel>();
		LbGuildScore		= ArenaResult.FindChild("LB_GuildScore").GetComponent<UILabel>();
		LbGuildTotalScore	= ArenaResult.FindChild("LB_TotalGuildScore").GetComponent<UILabel>();
		LbResultComment     = ArenaResult.FindChild("LB_ResultComment").GetComponent<UILabel>();
		LbResultBattle      = ArenaResult.FindChild("LB_ResultBattle").GetComponent<UILabel>();

		var LeftWindow			= transform.FindChild("LeftWindow");
		for (int index = 0; index < 4; index++)
		{
			guildVSUserInfo[index] = new BattleGuildVSUserInfo();

			Utility.Game.stringBuilder.Length = 0;
			// Slot children are named from one, so index 0 finds "TeamMember1" and index 3 finds
			// "TeamMember4".
			Utility.Game.stringBuilder.AppendFormat("TeamMember{0}", index + 1);

			var Guardian					= LeftWindow.FindChild(Utility.Game.stringBuilder.ToString());
			guildVSUserInfo[index].root		= Guardian.gameObject;

			guildVSUserInfo[index].SpPhoto			= Guardian.FindChild("SP_Photo").GetComponent<UISprite>();

			guildVSUserInfo[index].LbStartOrder		= Guardian.FindChild("LB_StartOrder").GetComponent<UILabel>();
			guildVSUserInfo[index].LbUserName		= Guardian.FindChild("LB_UserName").GetComponent<UILabel>();
			guildVSUserInfo[index].LbUserLevel      = Guardian.FindChild("LB_UserLevel").GetComponent<UILabel>();
			guildVSUserInfo[index].LbUserRank       = Guardian.FindChild("LB_Rank").GetComponent<UILabel>();
			guildVSUserInfo[index].SpArenaRank      = Guardian.FindChild("SP_ArenaRank").GetComponent<UISprite>();
		}

		// Clears the shared builder so text from the loop does not carry into later callers.
		Utility.Game.stringBuilder.Length = 0;

		var GuildVSInfo         = LeftWindow.FindChild("GuildPointnfo");
		LbGuildBonusPoint		= GuildVSInfo.FindChild("LB_PointValue").GetComponent<UILabel>();
		LbOurTeamKillCount		= LeftWindow.FindChild("OurTeamKillCount").GetComponent<UILabel>();
		LbTheirTeamKillCount	= LeftWindow.FindChild("TheirTeamKillCount").GetComponent<UILabel>();

		// The screen starts hidden, and BattleEnd makes it visible.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// An iIndex of 0 updates our team's count, and any other value updates the opposing team's
	/// count.
	/// </summary>
	public void SetArenaKillCount(int iIndex, int KillCount)
	{
		Utility.Game.stringBuilder.Length = 0;
		if( iIndex == 0 )
		{
			Utility.Game.stringBuilder.AppendFormat("{0}", KillCount);
			LbOurTeamKillCount.text = Utility.Game.stringBuilder.ToString();
		}
		else
		{
			Utility.Game.stringBuilder.AppendFormat("{0}", KillCount);
			LbTheirTeamKillCount.text = Utility.Game.stringBuilder.ToString();
		}
		Utility.Game.stringBuilder.Length = 0;
	}
	public void BattleEnd(bool bInWin,
		float GetGold = 0f,
		int   OrigGold = 0,
		int   BuffGold = 0,
		int   CharGold = 0,
		int   DominionGold = 0)
	{
		var pNetProtocol = (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));

		for (int Index = 0; Index < guildVSUserInfo.Length; Index++)
		{
			// Slots 0 and 1 map to team 0 with orders 1 and 2. Slots 2 and 3 map to team 1 with
			// orders 1 and 2.
			int iTeamIndex = Index / 2;
			int iOrderNumber = (Index % 2) + 1;
			UpdateGuardianInfo(Index,
				(Index % 2) + 1,
				pNetProtocol.GetUserName(iTeamIndex, iOrderNumber),
				pNetProtocol.GetProfileURL(iTeamIndex, iOrderNumber),
				pNetProtocol.GetArenaRankGrade(iTeamIndex, iOrderNumber),
				pNetProtocol.GetUserLevel(iTeamIndex, iOrderNumber),
				pNetProtocol.GetRank(iTeamIndex, iOrderNumber),
				pNetProtocol.GetRankPer(iTeamIndex, iOrderNumber));
		}

		Utility.Game.stringBuilder.Length = 0;
		// A higher score wins and a lower one loses, and equal scores give a draw. The leading
		// [RRGGBB] tag colours the label text green, red or white.
		if (pNetProtocol.byOurTeamScore > pNetProtocol.byTheirTeamScore)
		{
			Utility.Game.stringBuilder.AppendFormat("[00FF00]");
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSModeWin"));
		}
		else if(pNetProtocol.byOurTeamScore < pNetProtocol.byTheirTeamScore)
		{
            Utility.Game.stringBuilder.AppendFormat("[FF0000]");
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSModeFail"));
		}
		else
		{
            Utility.Game.stringBuilder.AppendFormat("[FFFFFF]");
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSModeDraw"));
		}
		LbResultBattle.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;

		// The branches are checked in order. A destroy point wins first; otherwise, if the
		// fortress HP was above zero both before and after, the comment shows the before and after
		// HP; otherwise a positive fortress bonus chooses between a missed and an
		// already-destroyed message.
		if (pNetProtocol.resultInfo.FortressDestroyPoint > 0)
		{
			LbResultComment.text = Localization.Get("GuildVSResultComment_DestroyFortress");
		}
		else if (pNetProtocol.resultInfo.AfterTheirFortressHP > 0 && pNetProtocol.resultInfo.BeforeTheirFortressHP > 0)
		{
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSResultComment_DecreaseHPFortress"),
				pNetProtocol.resultInfo.BeforeTheirFortressHP,
				pNetProtocol.resultInfo.AfterTheirFortressHP);
			LbResultComment.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}
		else if (pNetProtocol.resultInfo.fortressBonus > 0)
		{
			// The value tested here is the one written back to the protocol by the previous
			// BattleEnd call.
			if (pNetProtocol.resultInfo.TheirFortressHPByGameStart > 0)
				LbResultComment.text = Localization.Get("GuildVSResultComment_MissDestroyFortress");
			else
				LbResultComment.text = Localization.Get("GuildVSResultComment_AlreadyDestroyedFortress");
		}
		else
		{
			LbResultComment.text = Localization.Get("GuildVSResultComment_AlreadyDestroyedFortress");
		}

		// Carries the HP left after this battle into the protocol's game-start value. The next
		// BattleEnd reads it in the fortress-bonus branch.
		pNetProtocol.resultInfo.TheirFortressHPByGameStart = pNetProtocol.resultInfo.AfterTheirFortressHP;

		Utility.Game.stringBuilder.Length = 0;
		// The N0 format adds group separators and no decimals, so 12345 becomes "+12,345" under a
		// culture that groups with commas.
		Utility.Game.stringBuilder.AppendFormat("+{0:N0}", pNetProtocol.resultInfo.ContributionPoint);
		LbGuildBonusPoint.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;

		// Restores normal game speed before the result screen is shown.
		Time.timeScale = 1f;
		gameObject.SetActive(true);
	}

	void UpdateGuardianInfo(int index, int InOrder, string InUserName, int ResID, int InArenaGrade, int InUserLevel, int InRank, int InRankPer)
	{
		// If no resource is found for the ID, the portrait sprite name is set to empty rather than
		// to a missing resource's icon.
		ResCreature res = ResouceManager.instance.GetRes(ResID);

		guildVSUserInfo[index].SpPhoto.spriteName = res != null ? res.IconName : string.Empty;
		guildVSUserInfo[index].LbUserName.text = InUserName;

		Utility.Game.stringBuilder.Length = 0;
		// The localized templates take positional arguments. This one takes the start order,
		// "Level" takes the level, and the rank template takes the rank and then its percentage.
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSStartOrder"), InOrder);
		guildVSUserInfo[index].LbStartOrder.text = Utility.Game.stringBuilder.ToString();

		guildVSUserInfo[index].SpArenaRank.spriteName = Utility.Game.GetSpArenaRankGrade(InArenaGrade);

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Level"), InUserLevel);
		guildVSUserInfo[index].LbUserLevel.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;		
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroBattleUserRank"), InRank, InRankPer);
		guildVSUserInfo[index].LbUserRank.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
	}

	public void SetTakeBattlePoint(int InOldPoint, int InNewPoint, int AcquiredPoint, int InBonusPoint)
	{
		var pNetProtocol = (WebProtocol_GuildVSLobby)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby));

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("MissionResultGuildFortressLevelWeight"), InOldPoint);
		LbFortressLevelWeight.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("TowerResultGetlPoint"), InNewPoint);
		LbGuildScore.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
		// The total is the sum of both inputs, so an old point of 120 and a new point of 30 show
		// as 150.
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("MissionResultGuildTotalScore"), InOldPoint + InNewPoint);
		LbGuildTotalScore.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
	}

	/// <summary>
	/// Hides the screen before leaving, so it is not left visible over the lobby.
	/// </summary>
	public void OnClickOK()
	{
		if (GC != null)
		{
			gameObject.SetActive(false);
			GC.ReturnLobby();
		}
	}

	public void SetTakeHero(HeroInfo hInfo)
	{

	}

	public void SetTakeItem(Itemable item)
	{

	}

	public void SetTowerTimeTitle(string time)
	{

	}

	public void SetTowerPointTitle(double point)
	{

	}

	public void SetTakeETC(string IconName, int amount)
	{

	}

	public void SetTakeGold(int InGold)
	{

	}

	public void SetTakePoint(long InPoint)
	{

	}

	public void HideObject()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns false while the screen is hidden, so the caller can pass the back key on. When the
	/// screen is visible, it acts like OK and consumes the key.
	/// </summary>
	public bool PressBackKey()
	{

		if (!gameObject.activeSelf)
		{
			return false;
		}

		OnClickOK();
		return true;
	}
}
