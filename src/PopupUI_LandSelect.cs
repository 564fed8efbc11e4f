/*
 * Lets a guild pick one of DOMINION_MODE_LAND_MAX lands and browse guilds for it. Selecting a land
 * button moves a marker under that button and requests the land's recommended guilds. Each record
 * arrives through SetRecGuildInfo into GuildInfoList, and the acknowledgement builds the draggable
 * list, whose update callback reads GuildInfoList by index. A name search takes the same route
 * through RequestFindGuild and AckFindGuild. Joining is open only to Elder or Master grades: the
 * player confirms in a message box, then the join request goes out for the marked land. The chosen
 * land number is kept in PlayerPrefs across sessions.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_LandSelect : Singleton_PrefabUI<PopupUI_LandSelect>
{
	/// <summary>
	/// One list row holds the UID, icon and name as received, with member counts narrowed to byte.
	/// </summary>
	private struct SGuildInfo
	{
		public string GuildUId;

		public string GuildIconName;

		public string GuildName;

		public byte GuildCurCnt;

		public byte GuildMaxCnt;
	}

	private UIInput FindGuildInputBox;

	private UISprite SpSelectedMark;

	private UIGrid GridGuildList;

	private UIDraggablePanelEx GuildDragPanel;

	/// <summary>
	/// Filled by SetRecGuildInfo and read by index in NotifyUpdateGuildInfo. Each new list or
	/// search request clears it.
	/// </summary>
	private List<SGuildInfo> GuildInfoList = new List<SGuildInfo>();

	private UILabel[] LbLandNameList = new UILabel[Utility.Game.DOMINION_MODE_LAND_MAX];

	private UIButton[] BtLandNameList = new UIButton[Utility.Game.DOMINION_MODE_LAND_MAX];

	private List<GuildInfo> JoinGuildList = new List<GuildInfo>();

	/// <summary>
	/// Land numbers are 1-based. The first read stores 1 as a default. The setter drops values
	/// outside 1..DOMINION_MODE_LAND_MAX, so a value written here minus 1 is a valid index into
	/// BtLandNameList.
	/// </summary>
	public int LastSelectedLandIndex
	{
		get
		{
			if (!PlayerPrefs.HasKey("LastSelectedLandIndex"))
			{
				PlayerPrefs.SetInt("LastSelectedLandIndex", 1);
			}
			return PlayerPrefs.GetInt("LastSelectedLandIndex");
		}
		set
		{
			if (value >= 1 && value <= Utility.Game.DOMINION_MODE_LAND_MAX)
			{
				PlayerPrefs.SetInt("LastSelectedLandIndex", value);
			}
		}
	}

	public override void Init()
	{
		Transform transform = base.transform.FindChild("PnLandMain/LandSelectGroup");
		// Buttons are looked up by land number using the shared builder, then "/Label" is appended
		// for the text child. For example, i = 0 gives "BT_Land1" and then "BT_Land1/Label".
		for (int i = 0; i < LbLandNameList.Length; i++)
		{
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("BT_Land{0}", i + 1);
			BtLandNameList[i] = transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UIButton>();
			Utility.Game.stringBuilder.Append("/Label");
			LbLandNameList[i] = transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>();
			LbLandNameList[i].text = Utility.Game.GetDominionModeLandName(i + 1);
		}
		Utility.Game.stringBuilder.Length = 0;
		SpSelectedMark = transform.FindChild("SelectedMark").GetComponent<UISprite>();
		Transform transform2 = base.transform.FindChild("PnLandMain/JoinGuildListGroup");
		GuildDragPanel = transform2.FindChild("PN_JoinGuild/PN_JoinGuildList").GetComponent<UIDraggablePanelEx>();
		FindGuildInputBox = transform2.FindChild("PN_JoinGuild/Input_FindGuildName").GetComponent<UIInput>();
		base.gameObject.SetActive(false);
	}

	public void OpenWindow(ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		// Subtracts 1 because land numbers start at 1. Selecting the remembered land also fetches
		// its guild list.
		OnClickLandSelect(BtLandNameList[LastSelectedLandIndex - 1].gameObject);
	}

	public void OnClose()
	{
		CloseWindow();
	}

	public void OnClickJoinLand()
	{
		// Players of any other grade get no response from this button.
		if (Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Elder || Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Master)
		{
			// OnClickLandSelect parents the marker to the selected land button, so the button's
			// UIButtonTabIndex gives the land number.
			if (SpSelectedMark.transform.parent != null)
			{
				UIButtonTabIndex component = SpSelectedMark.transform.parent.GetComponent<UIButtonTabIndex>();
				if (component != null)
				{
					// Saved before the confirmation box, because both the join request and the
					// success message read the land from this property.
					LastSelectedLandIndex = component.TabIndex;
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("DominionModeMessageBox_GuildRaidLandJoin"), Utility.Game.GetDominionModeLandName(LastSelectedLandIndex, false), Singleton<AccountInfo>.instance.Guild.Name), MessageBoxJoinLand);
					Utility.Game.stringBuilder.Length = 0;
				}
			}
		}
	}

	private void MessageBoxJoinLand(bool bResult)
	{
		if (bResult)
		{
			// The same handler is passed for both request callbacks, so AckGuildRaidLandJoin
			// branches on the error code and shows a message only when it is 0.
			WebProtocol_GuildRaidLandJoin webProtocol_GuildRaidLandJoin = (WebProtocol_GuildRaidLandJoin)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildRaidLandJoin));
			if (webProtocol_GuildRaidLandJoin != null)
			{
				webProtocol_GuildRaidLandJoin.GuildLandIndex = LastSelectedLandIndex;
				webProtocol_GuildRaidLandJoin.Request(AckGuildRaidLandJoin, AckGuildRaidLandJoin);
			}
		}
	}

	private void AckGuildRaidLandJoin(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("DominionModeMessageBox_GuildRaidLandJoinComplete"), Utility.Game.GetDominionModeLandName(LastSelectedLandIndex, false), Singleton<AccountInfo>.instance.Guild.Name));
			Utility.Game.stringBuilder.Length = 0;
		}
	}

	public void OnClickLandSelect(GameObject go)
	{
		UIButtonTabIndex component = go.GetComponent<UIButtonTabIndex>();
		if (null != component)
		{
			SpSelectedMark.transform.parent = go.transform;
			// Fixed offset to the left of the button, in the button's local space.
			SpSelectedMark.transform.localPosition = new Vector3(-115f, 0f, 0f);
			RequestJoinGuildList(component.TabIndex);
		}
	}

	public void OnClickFindGuild()
	{
		// Names shorter than two characters are rejected with a message box, and no request is
		// sent.
		if (FindGuildInputBox.value.Length < 2)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildFind"));
		}
		else
		{
			RequestFindGuild();
		}
	}

	private void RequestJoinGuildList(int InLandIndex)
	{
		WebProtocol_RecommendedGuildList webProtocol_RecommendedGuildList = (WebProtocol_RecommendedGuildList)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RecommendedGuildList));
		if (webProtocol_RecommendedGuildList != null)
		{
			webProtocol_RecommendedGuildList.GuildLandIndex = InLandIndex;
			webProtocol_RecommendedGuildList.isAutoJoinFlag = false;
			webProtocol_RecommendedGuildList.GuildInfoDele = SetRecGuildInfo;
			webProtocol_RecommendedGuildList.Request(AckJoinGuildList, AckJoinGuildList);
			GuildInfoList.Clear();
		}
	}

	private void SetRecGuildInfo(string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag, string InName, string InIconName, int InRank, long InPoint)
	{
		SGuildInfo item = default(SGuildInfo);
		item.GuildUId = InUID;
		// These are unchecked narrowing casts: a count of 300 would wrap to 44.
		item.GuildCurCnt = (byte)MemberCount;
		item.GuildMaxCnt = (byte)MaxMemberCount;
		item.GuildName = InName;
		item.GuildIconName = InIconName;
		GuildInfoList.Add(item);
	}

	private void AckJoinGuildList(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			if (GuildInfoList.Count > 0)
			{
				// The drag panel receives the row count and two callbacks: one prepares newly
				// created row objects, the other fills a row for a given index. An empty result
				// clears the panel instead.
				GuildDragPanel.Init(GuildInfoList.Count, NotifyUpdateGuildInfo, NotifyCreateGuildInfo, null);
			}
			else
			{
				GuildDragPanel.RemoveAllItem();
			}
			WebProtocol_RecommendedGuildList webProtocol_RecommendedGuildList = (WebProtocol_RecommendedGuildList)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RecommendedGuildList));
			if (webProtocol_RecommendedGuildList != null)
			{
				// The remembered land changes only after the server accepts the request, and the
				// index is read back from the protocol object.
				LastSelectedLandIndex = webProtocol_RecommendedGuildList.GuildLandIndex;
			}
		}
	}

	private void RequestFindGuild()
	{
		WebProtocol_GuildFind webProtocol_GuildFind = (WebProtocol_GuildFind)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildFind));
		if (webProtocol_GuildFind != null)
		{
			// The search uses the remembered land, which AckJoinGuildList updates after each
			// successful list load.
			webProtocol_GuildFind.GuildLandIndex = LastSelectedLandIndex;
			webProtocol_GuildFind.guildName = FindGuildInputBox.value;
			webProtocol_GuildFind.Request(AckFindGuild, AckFindGuild);
			GuildInfoList.Clear();
		}
	}

	private void AckFindGuild(int iErrorCode)
	{
		if (iErrorCode != 0)
		{
			return;
		}
		WebProtocol_GuildFind webProtocol_GuildFind = (WebProtocol_GuildFind)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildFind));
		if (webProtocol_GuildFind == null)
		{
			return;
		}
		// Rebuilds the rows from findGuilds through SetRecGuildInfo, so both request paths produce
		// the same row format.
		GuildInfoList.Clear();
		for (int i = 0; i < webProtocol_GuildFind.findGuilds.Count; i++)
		{
			SetRecGuildInfo(webProtocol_GuildFind.findGuilds[i].UID, webProtocol_GuildFind.findGuilds[i].UserCount, webProtocol_GuildFind.findGuilds[i].MaxUserCount, webProtocol_GuildFind.findGuilds[i].IsAutoJoinFlag, webProtocol_GuildFind.findGuilds[i].Name, webProtocol_GuildFind.findGuilds[i].IconName, webProtocol_GuildFind.findGuilds[i].Rank, webProtocol_GuildFind.findGuilds[i].GtdPoint);
		}
		if (GuildInfoList.Count > 0)
		{
			GuildDragPanel.Init(GuildInfoList.Count, NotifyUpdateGuildInfo, NotifyCreateGuildInfo, null);
		}
		else
		{
			GuildDragPanel.RemoveAllItem();
		}
		// Emptied after copying, so the next search starts from an empty protocol list.
		webProtocol_GuildFind.findGuilds.Clear();
	}

	private void NotifyUpdateGuildInfo(UIListItem item, int index)
	{
		UIGuildInfoItem component = item.Target.GetComponent<UIGuildInfoItem>();
		if (component != null)
		{
			// The index comes from the drag panel and stays below the count passed to its Init.
			component.SetData(GuildInfoList[index].GuildUId, GuildInfoList[index].GuildName, GuildInfoList[index].GuildIconName, GuildInfoList[index].GuildCurCnt, GuildInfoList[index].GuildMaxCnt);
		}
	}

	private void NotifyCreateGuildInfo(UIListItem item)
	{
		UIGuildInfoItem component = item.Target.GetComponent<UIGuildInfoItem>();
		if (component != null)
		{
			component.Init();
		}
	}
}
