/*
 * Lists the guild's own guardians for a fortress level and lets the player pick one or inspect
 * one's heroes. OpenWindow wraps the GuildVS in-game protocol's guardian list, sorts it,
 * preselects the first entry and writes the pick into OurTeamUserInfo2.gInfo. The draggable panel
 * draws rows through the create and update callbacks, while UIGuardianItem's static hooks report
 * row clicks back here. Inspecting a guardian fetches arena user info and opens
 * PopupUI_FriendHeroView in Guardian mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_GuardianList : Singleton_PrefabUI<PopupUI_GuardianList>
{
	/// <summary>
	/// Pairs the server record with a selection flag kept here, since NotifyUpdateGuardList redraws
	/// each row from this flag.
	/// </summary>
	private class GuardianInfo
	{
		public WebProtocol_GuildVSInGame.SGuardianInfo	gInfo	= null;
		public bool										bSelected = false;
	}
	
	UIDraggablePanelEx	DragGuardianPanel = null;
	
	UILabel				LbTitle = null;
	List<GuardianInfo>	guardianInfoList = new List<GuardianInfo>();
	
	/// <summary>
	/// Index of the picked entry in the sorted list, used to clear its flag on the next pick.
	/// </summary>
	int					PrevSelectedIndex = 0;

	WebProtocol_GuildVSInGame	guildVSInGame = null;

	int GuardianInfoSortDelegate(GuardianInfo h1, GuardianInfo h2)
	{
		// Unused guardians first; within each group, nonzero ranks ascend ahead of rank 0, and
		// ties or rank 0 pairs fall back to UserName; e.g. unused ranks 3, 0, 1 sort as 1, 3, 0.
		if(h1.gInfo.UID == h2.gInfo.UID)
			return 0;
		
		if(h1.gInfo.bAlreadyUse == false && h2.gInfo.bAlreadyUse == true)
			return -1;

		if(h1.gInfo.bAlreadyUse == true && h2.gInfo.bAlreadyUse == false)
			return 1;

		if(h1.gInfo.Rank == 0 && h2.gInfo.Rank == 0)
			return string.Compare(h1.gInfo.UserName, h2.gInfo.UserName);
		
		if(h1.gInfo.Rank == 0)
			return 1;
		
		if(h2.gInfo.Rank == 0)
			return -1;
		
		if(h1.gInfo.Rank < h2.gInfo.Rank)
			return -1;
		
		if(h1.gInfo.Rank > h2.gInfo.Rank)
			return 1;
		
		return string.Compare(h1.gInfo.UserName, h2.gInfo.UserName);
	}
	
	public override void Init()
	{
		DragGuardianPanel			= transform.FindChild("Anchor_Center/RootPanel/PnDragList").GetComponent<UIDraggablePanelEx>();
		LbTitle						= transform.FindChild("Anchor_Center/RootPanel/Panel/Label_Title").GetComponent<UILabel>();

		// Fetched once here and reused by every later opening.
		guildVSInGame	= (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));
		
		gameObject.SetActive(false);
	}
	
	public void OpenWindow(int InFortressLevel, ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuardianListTitle"), InFortressLevel);
		LbTitle.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		// 리스트 셋..
		guardianInfoList.Clear();
		for(int i=0; i< guildVSInGame.OurGuardianListCount; i++)
		{
			GuardianInfo gInfo = new GuardianInfo();
			gInfo.gInfo		= guildVSInGame.OurGuardianList[i];
			gInfo.bSelected = false;
			guardianInfoList.Add(gInfo);
		}
		
		guardianInfoList.Sort(GuardianInfoSortDelegate);
		
		// The first sorted entry is preselected and written to OurTeamUserInfo2, so a pick exists
		// even if the player clicks nothing.
		guardianInfoList[0].bSelected	= true;
		PrevSelectedIndex				= 0;
		guildVSInGame.OurTeamUserInfo2.gInfo = guardianInfoList[0].gInfo;
		
		DragGuardianPanel.Init(guardianInfoList.Count, NotifyUpdateGuardList, NotifyCreateGuardList, null);
		// These hooks are static, so every UIGuardianItem reports its clicks to this popup's
		// handlers.
		UIGuardianItem.NotifyChangeSelectedState		= NotifyChangeSelectedState;
		UIGuardianItem.NotifyInfoView					= NotifyInfoView;
	}
	
	public void OnClose()
	{
		// OnClose empties the list before closing, while OnClick_Enter leaves it and the current
		// pick in place.
		guardianInfoList.Clear();
		
		CloseWindow(false);
	}
	
	public void OnClick_Enter()
	{
		CloseWindow();
	}
	
	void NotifyUpdateGuardList(UIListItem item, int index)
	{
		UIGuardianItem	Target = item.Target.GetComponent<UIGuardianItem>();
		
		if(Target != null)
		{
			// The index is a position in the sorted list, matching the order the panel was given.
			GuardianInfo	gInfo = guardianInfoList[index];
			Target.SetData(gInfo.gInfo.UserName, gInfo.gInfo.ResID, gInfo.gInfo.UserLevel, gInfo.gInfo.ArenaGrade, gInfo.gInfo.Rank, gInfo.gInfo.RankPer,
							gInfo.bSelected, gInfo.gInfo.bAlreadyUse);
		}
	}

	void NotifyCreateGuardList(UIListItem item)
	{
		UIGuardianItem Target = item.Target.GetComponent<UIGuardianItem>();
		
		if(Target != null)
		{
			Target.InitUI();
		}
	}
	
	void NotifyChangeSelectedState(int index)
	{
		// Clears and redraws the old row before marking the new one, so exactly one entry shows as
		// picked, and the protocol's chosen guardian follows the pick.
		GuardianInfo prevInfo = guardianInfoList[PrevSelectedIndex];
		prevInfo.bSelected = false;
		DragGuardianPanel.RefreshItem(PrevSelectedIndex);
		
		GuardianInfo	gInfo	= guardianInfoList[index];
		gInfo.bSelected			= true;
		PrevSelectedIndex		= index;
		DragGuardianPanel.RefreshItem(index);
		
		guildVSInGame.OurTeamUserInfo2.gInfo = gInfo.gInfo;
	}
	
	void NotifyInfoView(int index)
	{
		WebProtocol_ArenaGetUserInfo kProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo)) as WebProtocol_ArenaGetUserInfo;
		
		if (kProtocol != null) {
			GuardianInfo	gInfo	= guardianInfoList[index];
			// The guardian's UID becomes the user to fetch; the reply is handled in
			// AckArenaGetUserInfo.
			kProtocol.getUserSeq = gInfo.gInfo.UID;
			kProtocol.Request(AckArenaGetUserInfo, AckArenaGetUserInfo);
		}
	}
	
	void AckArenaGetUserInfo(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			WebProtocol_ArenaGetUserInfo kProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo)) as WebProtocol_ArenaGetUserInfo;
			
			if (kProtocol != null)
			{
				for (int i = 0; i < kProtocol.heroList.Count; i++)
				{
					// Feeds the fetched heroes into PopupUI_FriendHeroView before opening it,
					// since it builds its list from what was added; nothing happens on an error
					// code.
					Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.AddHeroInfo(kProtocol.heroList[i]);
				}
				
				Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.OpenWindow(PopupUI_FriendHeroView.UIType.Guardian, kProtocol.getUserSeq);
			}
		}
	}
};
