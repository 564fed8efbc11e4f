/*
 * Shows a paged list of guild battle log entries held by the shared WebProtocol_GuildVSLobby
 * object. Ten page-number labels and left/right arrows move between blocks of pages. Changing page
 * writes CurPageNum and reqType on the protocol and sends a request. AckUpdatePage serves as both
 * callbacks and rebuilds the list only when the error code is 0. NotifyUpdateLogItem fills each
 * row: it compares the player's guild UID with the entry's attacking and winning guild to pick the
 * log type and to choose which side's names and scores are passed.
 */
using UnityEngine;

public class PopupUI_GuildVSLog:Singleton_PrefabUI<PopupUI_GuildVSLog>
{
	#region Member Variable
	/// <summary>
	/// The array length, ten, sets the block size used by every paging calculation.
	/// </summary>
	private UILabel[] LbPageNum = new UILabel[10];
	private UIDraggablePanelEx DragPanel;
	private UIButton BtLeftPage;
	private UIButton BtRightPage;
	private UIGrid Grid_Page;

	/// <summary>
	/// First page number of the block on screen; label i shows page iStartPageNum + i.
	/// </summary>
	private int iStartPageNum;
	/// <summary>
	/// Page confirmed by the last successful reply; OnClick_PageNum turns its label back to white.
	/// </summary>
	private int iPrevPageNum;
	/// <summary>
	/// Shared protocol object holding the log entries, page numbers and request state.
	/// </summary>
	private WebProtocol_GuildVSLobby guildVSLobby;
	#endregion

	#region Init, OpenWindow
	public override void Init()
	{
		DragPanel = 	this.transform.FindChild("Anchor_Center/BattlePanel/PN_GuildVSLogList").GetComponent<UIDraggablePanelEx>();
		Grid_Page =		this.transform.FindChild("Anchor_Center/BattlePanel/PageGroup").GetComponent<UIGrid>();
		BtLeftPage =	Grid_Page.transform.FindChild("BT_Left").GetComponent<UIButton>();
		BtRightPage =	Grid_Page.transform.FindChild("BT_Right").GetComponent<UIButton>();

		for (int i = 0; i < LbPageNum.Length; ++i)
		{
			Utility.Game.stringBuilder.Length = 0;
			// Label names are 1-based: index 0 is LB_PageNum1.
			Utility.Game.stringBuilder.AppendFormat("LB_PageNum{0}", i + 1);
			LbPageNum[i] = Grid_Page.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>();

			Utility.Game.stringBuilder.Length = 0;
		}

		// Points every UIButtonMessage under the popup at this GameObject so page and close clicks
		// reach this component.
		UIButtonMessage[] objList = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0 ; i < objList.Length ; i++)
		{
			objList[i].target = this.gameObject;
		}

		gameObject.SetActive(false);

		// OpenWindow and every page method read through this reference.
		guildVSLobby		= (WebProtocol_GuildVSLobby)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby));
	}

	public void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);

		// Rebuilds the list with BattleLogCount rows, using the update and create callbacks below.
		DragPanel.Init(guildVSLobby.BattleLogCount, NotifyUpdateLogItem, NotifyCreateLogItem, null);

		int iShowPageCount	= LbPageNum.Length;
		iStartPageNum		= guildVSLobby.CurPageNum;
		iPrevPageNum		= iStartPageNum;

		// Example: with MaxPageCount 4 the end is 4, so labels 1 to 4 show and six are hidden;
		// with 25 pages the end is 10.
		int iEndPageNum		= Mathf.Min(iShowPageCount, guildVSLobby.MaxPageCount);
		ShowPageList(iStartPageNum, iEndPageNum, guildVSLobby.MaxPageCount);
	}

	public void OnClose()
	{
		CloseWindow();
	}
	#endregion

	#region Panel Callback
	private void NotifyUpdateLogItem(UIListItem item, int index)
	{
		UIGuildVSLogItem log = item.Target.GetComponent<UIGuildVSLogItem>();
		if (log != null)
		{
			if (guildVSLobby.battleLogList[index].logType == WebProtocol_GuildVSLobby.BattleLogType.Battle)
			{
				// In all four Battle cases the row gets the attacking guild's name and users, with
				// its score first. For example, if another guild attacked and ours won, the
				// attacker is the loser, so the lose fields come first.
				if (string.Compare(Singleton<AccountInfo>.instance.Guild.UID, guildVSLobby.battleLogList[index].attackGuildSeq) == 0)
				{
					if (Singleton<AccountInfo>.instance.Guild.UID == guildVSLobby.battleLogList[index].winGuildSeq)
					{
						log.SetBattleResult(
							UIGuildVSLogItem.LogType.OurTeamBattleWin,
							guildVSLobby.battleLogList[index].time,
							guildVSLobby.battleLogList[index].winGuildName,
							guildVSLobby.battleLogList[index].winUserName1,
							guildVSLobby.battleLogList[index].winUserName2,
							guildVSLobby.battleLogList[index].battleFortressNum,
							guildVSLobby.battleLogList[index].winBattleScore,
							guildVSLobby.battleLogList[index].loseBattleScore,
							guildVSLobby.battleLogList[index].AcquiredPoint
							);	
					}
					else
					{
						log.SetBattleResult(
							UIGuildVSLogItem.LogType.OurTeamBattleLose,
							guildVSLobby.battleLogList[index].time,
							guildVSLobby.battleLogList[index].loseGuildName,
							guildVSLobby.battleLogList[index].loseUserName1,
							guildVSLobby.battleLogList[index].loseUserName2,
							guildVSLobby.battleLogList[index].battleFortressNum,
							guildVSLobby.battleLogList[index].loseBattleScore,
							guildVSLobby.battleLogList[index].winBattleScore,
							guildVSLobby.battleLogList[index].AcquiredPoint
							);	
					}
				}
				else
				{
					if (Singleton<AccountInfo>.instance.Guild.UID == guildVSLobby.battleLogList[index].winGuildSeq)
					{
						log.SetBattleResult(
							UIGuildVSLogItem.LogType.TheirTeamBattleLose,
							guildVSLobby.battleLogList[index].time,
							guildVSLobby.battleLogList[index].loseGuildName,
							guildVSLobby.battleLogList[index].loseUserName1,
							guildVSLobby.battleLogList[index].loseUserName2,
							guildVSLobby.battleLogList[index].battleFortressNum,
							guildVSLobby.battleLogList[index].loseBattleScore,
							guildVSLobby.battleLogList[index].winBattleScore,
							guildVSLobby.battleLogList[index].AcquiredPoint
							);	
					}
					else
					{
						log.SetBattleResult(
							UIGuildVSLogItem.LogType.TheirTeamBattleWin,
							guildVSLobby.battleLogList[index].time,
							guildVSLobby.battleLogList[index].winGuildName,
							guildVSLobby.battleLogList[index].winUserName1,
							guildVSLobby.battleLogList[index].winUserName2,
							guildVSLobby.battleLogList[index].battleFortressNum,
							guildVSLobby.battleLogList[index].winBattleScore,
							guildVSLobby.battleLogList[index].loseBattleScore,
							guildVSLobby.battleLogList[index].AcquiredPoint
							);	
					}
				}
			}
			else if (guildVSLobby.battleLogList[index].logType == WebProtocol_GuildVSLobby.BattleLogType.Destroy)
			{
				// Destroy rows follow the same rule. The type depends only on who attacked, and
				// the winner check only picks which fields hold the attacker's names.
				if (string.Compare(Singleton<AccountInfo>.instance.Guild.UID, guildVSLobby.battleLogList[index].attackGuildSeq) == 0)
				{
					if (string.Compare(Singleton<AccountInfo>.instance.Guild.UID, guildVSLobby.battleLogList[index].winGuildSeq) == 0)
					{
						log.SetFortressResult(
							UIGuildVSLogItem.LogType.DestroyTheirForess,
							guildVSLobby.battleLogList[index].time,
							guildVSLobby.battleLogList[index].winGuildName,
							guildVSLobby.battleLogList[index].winUserName1,
							guildVSLobby.battleLogList[index].winUserName2,
							guildVSLobby.battleLogList[index].battleFortressNum,
							guildVSLobby.battleLogList[index].AcquiredPoint
							);	
					}
					else
					{
						log.SetFortressResult(
							UIGuildVSLogItem.LogType.DestroyTheirForess,
							guildVSLobby.battleLogList[index].time,
							guildVSLobby.battleLogList[index].loseGuildName,
							guildVSLobby.battleLogList[index].loseUserName1,
							guildVSLobby.battleLogList[index].loseUserName2,
							guildVSLobby.battleLogList[index].battleFortressNum,
							guildVSLobby.battleLogList[index].AcquiredPoint
							);	
					}
				}
				else
				{
					if (string.Compare(Singleton<AccountInfo>.instance.Guild.UID, guildVSLobby.battleLogList[index].winGuildSeq) == 0)
					{
						log.SetFortressResult(
							UIGuildVSLogItem.LogType.DestroyOurFortress,
							guildVSLobby.battleLogList[index].time,
							guildVSLobby.battleLogList[index].loseGuildName,
							guildVSLobby.battleLogList[index].loseUserName1,
							guildVSLobby.battleLogList[index].loseUserName2,
							guildVSLobby.battleLogList[index].battleFortressNum,
							guildVSLobby.battleLogList[index].AcquiredPoint
							);	
					}
					else
					{
						log.SetFortressResult(
							UIGuildVSLogItem.LogType.DestroyOurFortress,
							guildVSLobby.battleLogList[index].time,
							guildVSLobby.battleLogList[index].winGuildName,
							guildVSLobby.battleLogList[index].winUserName1,
							guildVSLobby.battleLogList[index].winUserName2,
							guildVSLobby.battleLogList[index].battleFortressNum,
							guildVSLobby.battleLogList[index].AcquiredPoint
							);	
					}
				}
			}
			else if (guildVSLobby.battleLogList[index].winBattleScore == 0 && guildVSLobby.battleLogList[index].loseBattleScore == 0)
			{
				// Entries of any other type with both scores 0 are shown as the game-start notice.
				log.SetNotice(UIGuildVSLogItem.LogType.GameStart, Singleton<AccountInfo>.instance.Guild.Name, guildVSLobby.TheirGuildName);
			}
			else
			{
				// Remaining entries use the lobby's current team point totals, not values from the
				// entry, to show a win, loss or draw.
				if (guildVSLobby.OurTeamPoint > guildVSLobby.TheirTeamPoint)
				{
					log.SetNotice(UIGuildVSLogItem.LogType.GameWin, Singleton<AccountInfo>.instance.Guild.Name, guildVSLobby.TheirGuildName);
				}
				else if (guildVSLobby.OurTeamPoint < guildVSLobby.TheirTeamPoint)
				{
					log.SetNotice(UIGuildVSLogItem.LogType.GameLose, Singleton<AccountInfo>.instance.Guild.Name, guildVSLobby.TheirGuildName);
				}
				else
				{
					log.SetNotice(UIGuildVSLogItem.LogType.GameDraw, Singleton<AccountInfo>.instance.Guild.Name, guildVSLobby.TheirGuildName);
				}
			}
		}
	}

	private void NotifyCreateLogItem(UIListItem item)
	{
		UIGuildVSLogItem log = item.Target.GetComponent<UIGuildVSLogItem>();
		if (log != null)
		{
			// The create callback only initializes the row; its content comes from
			// NotifyUpdateLogItem.
			log.Init();
		}
	}

	private void PrevPageList()
	{
		// Skipped while bIsRequesting is set.
		if (guildVSLobby.bIsRequesting == false)
		{
			int iShowPageCount	= LbPageNum.Length;
			// Moves one block back, clamped at page 1. Example: start 21 gives start 11 and end
			// min(20, MaxPageCount).
			int iStartPageNum	= Mathf.Max(1, this.iStartPageNum - iShowPageCount);
			int iEndPageNum		= Mathf.Min(iStartPageNum + iShowPageCount - 1, guildVSLobby.MaxPageCount);
			// The first page of the new block becomes the current page and is requested.
			guildVSLobby.CurPageNum = iStartPageNum;
			ShowPageList(iStartPageNum, iEndPageNum, guildVSLobby.MaxPageCount);

			guildVSLobby.reqType = WebProtocol_GuildVSLobby.ReqType.BattleLog;
			guildVSLobby.Request(AckUpdatePage, AckUpdatePage);
		}
	}

	private void NextPageList()
	{
		if (guildVSLobby.bIsRequesting == false)
		{
			int iShowPageCount	= LbPageNum.Length;
			// Example: start 1 with MaxPageCount 25 gives start 11 and end 20.
			int iStartPageNum	= Mathf.Min(this.iStartPageNum + iShowPageCount, guildVSLobby.MaxPageCount);
			int iEndPageNum		= Mathf.Min(iStartPageNum + iShowPageCount - 1, guildVSLobby.MaxPageCount);
			guildVSLobby.CurPageNum = iStartPageNum;
			ShowPageList(iStartPageNum, iEndPageNum, guildVSLobby.MaxPageCount);

			guildVSLobby.reqType = WebProtocol_GuildVSLobby.ReqType.BattleLog;
			guildVSLobby.Request(AckUpdatePage, AckUpdatePage);
		}
	}

	private void ShowPageList(int InStartPageNum, int InEndPageNum, int InMaxPageCount)
	{
		int iShowPageCount	= 0;
		// Stores the block start that OnClick_PageNum uses to turn a label index into a page
		// number.
		this.iStartPageNum	= InStartPageNum;
		
		for (int i = InStartPageNum; i <= InEndPageNum; i++)
		{
			if (LbPageNum[iShowPageCount].cachedGameObject.activeSelf == false)
			{
				LbPageNum[iShowPageCount].cachedGameObject.SetActive(true);
			}

			Utility.Game.stringBuilder.Length = 0;
			// The current page is tinted green with an NGUI color tag; the others are white.
			if (guildVSLobby.CurPageNum == i)
			{
				Utility.Game.stringBuilder.AppendFormat("[00FF00]{0}", i);
			}
			else
			{
				Utility.Game.stringBuilder.AppendFormat("[FFFFFF]{0}", i);
			}

			LbPageNum[iShowPageCount].text = Utility.Game.stringBuilder.ToString();
			iShowPageCount++;
		}

		Utility.Game.stringBuilder.Length = 0;

		// Labels past the last page of the block are hidden.
		for (int i = iShowPageCount; i < LbPageNum.Length; ++i)
		{
			if (LbPageNum[i].cachedGameObject.activeSelf == true)
			{
				LbPageNum[i].cachedGameObject.SetActive(false);
			}
		}

		// 다음 리스트의 활성 여부 
		if (InEndPageNum < InMaxPageCount)
		{
			// Example: block 11 to 20 of 25 pages keeps the right arrow, while block 21 to 25
			// hides it.
			if (BtRightPage.gameObject.activeSelf == false)
			{
				BtRightPage.gameObject.SetActive(true);
			}
		}
		else
		{
			if (BtRightPage.gameObject.activeSelf == true)
			{
				BtRightPage.gameObject.SetActive(false);
			}
		}

		// 이전 리스트의 활성 여부 
		if (InStartPageNum - LbPageNum.Length >= 1)
		{
			// The left arrow needs the block to start at least ten pages in, for example at 11.
			if (BtLeftPage.gameObject.activeSelf == false)
			{
				BtLeftPage.gameObject.SetActive(true);
			}
		}
		else
		{
			if (BtLeftPage.gameObject.activeSelf == true)
			{
				BtLeftPage.gameObject.SetActive(false);
			}
		}

		// Asks the grid to lay out its children again after labels were shown or hidden.
		Grid_Page.repositionNow = true;
	}

	private void OnClick_PageNum(GameObject target)
	{
		for (int i = 0; i < LbPageNum.Length; ++i)
		{
			if (LbPageNum[i].cachedGameObject == target)
			{
				int iSelectPageNum = iStartPageNum + i;
				// Clicking the page that is already current does nothing.
				if (guildVSLobby.CurPageNum == iSelectPageNum)
				{
					return;
				}

				Utility.Game.stringBuilder.Length = 0;
				Utility.Game.stringBuilder.AppendFormat("[00FF00]{0}", iSelectPageNum);
				LbPageNum[i].text = Utility.Game.stringBuilder.ToString();

				Utility.Game.stringBuilder.Length = 0;
				Utility.Game.stringBuilder.AppendFormat("[FFFFFF]{0}", iPrevPageNum);
				// Finds the label that shows iPrevPageNum. For example, 13 % 10 = 3, minus one
				// gives label 2; 20 % 10 = 0 is taken as 10, giving label 9.
				int index = iPrevPageNum % LbPageNum.Length;
				if (index <= 0)
				{
					index = LbPageNum.Length;
				}
				--index;
				LbPageNum[index].text = Utility.Game.stringBuilder.ToString();

				Utility.Game.stringBuilder.Length = 0;

				// CurPageNum changes now, but iPrevPageNum only changes when the reply succeeds.
				guildVSLobby.reqType = WebProtocol_GuildVSLobby.ReqType.BattleLog;
				guildVSLobby.CurPageNum = iSelectPageNum;
				guildVSLobby.Request(AckUpdatePage, AckUpdatePage);
				break;
			}
		}
	}

	public void OnClick_PagePrev()
	{
		PrevPageList();
	}

	public void OnClick_PageNext()
	{
		NextPageList();
	}
	#endregion

	#region command
	/// <summary>
	/// Registered as both the success and the failure callback; on a non-zero code this method
	/// changes nothing.
	/// </summary>
	private void AckUpdatePage(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			iPrevPageNum = guildVSLobby.CurPageNum;
			DragPanel.Init(guildVSLobby.BattleLogCount, NotifyUpdateLogItem, NotifyCreateLogItem, null);
		}
	}
	#endregion
}
