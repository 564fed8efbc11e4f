/*
 * Lets the player pick up to three guild members as helpers before a guild dominion/tower battle,
 * then sends the chosen UIDs to the server. OpenWindow builds a filtered, sorted member list into
 * a recycling draggable panel whose items call OnClick_Friend to toggle selections.
 * UpdatePartyWindow mirrors the SelectedFriend slots onto the three formation buttons and the list
 * highlights. OnClick_Confirm and OnClick_Training run the same deck, play-count and heart checks
 * and send a WebProtocol_DominionMode request with the stored ack delegate; they differ in request
 * type, and training first goes through a confirmation box. OnClickClose resets the selections and
 * the heart counter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PopupUI_GuildTowerSelectParty : Singleton_PrefabUI<PopupUI_GuildTowerSelectParty> 
{
	/// <summary>
	/// Hearts charged per selected helper. ConsumeHeart accumulates this as a negative total.
	/// </summary>
	private const int ConsumeHeartCount = 20;
	/// <summary>
	/// Hours a member stays on tower cooldown after LastTowerTakeTime. Used both for sorting and
	/// for the remaining-time display.
	/// </summary>
	private const int GuildTowerCoolTime = 24;
	
	/// <summary>
	/// The filtered, sorted members that back the list panel by index. Friends is only a scratch
	/// list during a rebuild and is emptied afterwards.
	/// </summary>
	private List<FriendInfo> ViewFriends = new List<FriendInfo>();
	private List<FriendInfo> Friends = new List<FriendInfo>();
	
	StringBuilder sb = new StringBuilder();
	
	/// <summary>
	/// Three helper slots. A null entry means the slot is empty and is sent to the server as UID
	/// "0".
	/// </summary>
	public FriendInfo[] SelectedFriend = new FriendInfo[3];
	private FormationButton[] FB = new FormationButton[3];
	
	UILabel LB_ConsumeHeartCount = null;
	/// <summary>
	/// Zero or negative. Each selection subtracts 20, so two helpers give -40, which is shown as is
	/// and requires a guild heart count of at least 40.
	/// </summary>
	int ConsumeHeart = 0;

	private OnAckDelegate AckDele = null;
	
	private Transform Panel_Left;
	private UIDraggablePanelEx Panel_FriendList;
	private UIGrid FriendsGrid;
	
	/// <summary>
	/// Parents the popup under the UI camera with a reset transform and looks up Formation_1 to
	/// Formation_3 as the slot buttons. The popup starts hidden with all slots empty.
	/// </summary>
	public override void Init()
	{
		GameObject UICamera = GameObject.FindGameObjectWithTag("UICamera");

		gameObject.transform.parent = UICamera.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		
		Panel_Left = transform.FindChild("Anchor_Center/Panel_Root/Panel_Left");
		
		for(int i = 0; i < FB.Length; ++i)
		{
			sb.AppendFormat("Formation/Panel/Formation_{0}", (i+1));
			FB[i] = Panel_Left.FindChild(sb.ToString()).GetComponent<FormationButton>();
			sb.Length = 0;
		}
		
		LB_ConsumeHeartCount = Panel_Left.transform.FindChild("LB_ConsumeHeartCount").GetComponent<UILabel>();
		LB_ConsumeHeartCount.text = ConsumeHeart.ToString();

		GameObject Panel_Right = transform.FindChild("Anchor_Center/Panel_Root/Panel_Right").gameObject;
		
		Panel_FriendList = Panel_Right.transform.FindChild("Panel_FriendList").GetComponent<UIDraggablePanelEx>();
		FriendsGrid = Panel_Right.transform.FindChild("Panel_FriendList/Grid").GetComponent<UIGrid>();
		
		for(int i = 0; i < SelectedFriend.Length; i++)
		{
			SelectedFriend[i] = null;
		}

		gameObject.SetActive(false);
	}
	
	public override void PressBackKey ()
	{
		OnClickClose();
	}
	
	/// <summary>
	/// Friends is cleared before the rebuild because GetGuildFriend only appends to it.
	/// </summary>
	public void OpenWindow(OnAckDelegate InAckDele, ResultDelegate InResultDelegate = null)
	{
		AckDele = InAckDele;

		Friends.Clear();
		UpdateFriendList();
		
		if(gameObject.activeSelf != true)
		{
			gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Adds every guild member except the player, matched by UID.
	/// </summary>
	void GetGuildFriend()
	{
		foreach(var i in Singleton<AccountInfo>.instance.Guild.userList)
		{
			FriendInfo info = i.Value.fInfo;
			
			if(info.UID == Singleton<AccountInfo>.instance.Account.UID)
			{
				continue;
			}
			
			Friends.Add(info);
		}
	}
	
	/// <summary>
	/// Runs the request only when the player accepts the training box. The loop reads
	/// SelectedFriend at each FriendUID index, so it relies on FriendUID having at most three
	/// entries.
	/// </summary>
	public void CallBack_AskTraining(bool bResult)
	{
		if( true == bResult)
		{
			WebProtocol_DominionMode p		= Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode)) as WebProtocol_DominionMode;
			
			if(null != p)
			{
				Utility.Game.stringBuilder.Length = 0;
				Utility.Game.stringBuilder.Append("0");
				for(int i = 0; i < p.FriendUID.Length; i++)
				{
					p.FriendUID[i]		= (SelectedFriend[i] != null) ? SelectedFriend[i].UID : Utility.Game.stringBuilder.ToString();
				}
				Utility.Game.stringBuilder.Length = 0;
				p.reqType 		= WebProtocol_DominionMode.EReqType.Training;
				p.Request(AckDele, AckDele);
			}
			// Hiding with SetActive instead of OnClickClose keeps the current selections and heart
			// counter.
			if(gameObject.activeSelf == true)
			{
				gameObject.SetActive(false);
			}
		}
	}
	
	public void OnClick_Training()
	{
		DeckInfo Dinfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		if(Dinfo.IsValid() == false)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,  Localization.Get("NeedParty1"),
				null, null, null, null,
				TextAlignment.Center,
				"Sound_Ui_lobby_button_click");
			return;
		}
		
		// Guild_TowerDefensePlayNum is a string, and int.Parse throws if it is not numeric.
		// Reaching the guild's max join count blocks the start.
		if(int.Parse(Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum) >= Singleton<AccountInfo>.instance.Guild.GuildRaidMaxJoinCount)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,  Localization.Get("TowerDefenceStartError"),
				null, null, null, null,
				TextAlignment.Center,
				"Sound_Ui_lobby_button_click");
			return;
		}
		
		// -ConsumeHeart is what the chosen helpers cost, so three helpers need a HeartCount of at
		// least 60.
		if(Singleton<AccountInfo>.instance.Guild.HeartCount < (-1*ConsumeHeart))
		{			
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,  string.Format(Localization.Get("ErrorGuildRaidStartLowHeart"), Singleton<AccountInfo>.instance.Guild.HeartCount),
				null, null, null, null,
				TextAlignment.Center,
				"Sound_Ui_lobby_button_click");
			return;
		}
		
		// Training goes ahead only through CallBack_AskTraining, after the player accepts this
		// box.
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("TrainingDesc"), new ResultDelegate(CallBack_AskTraining), Localization.Get("DoTraining"), Localization.Get("DoTraining"), Localization.Get("Close"),
			TextAlignment.Center,
			"Sound_Ui_lobby_button_click");
	}
	
	
	/// <summary>
	/// Runs the same three checks as OnClick_Training, but sends a GameStart request right away
	/// with no confirmation box.
	/// </summary>
	public void OnClick_Confirm()
	{
		DeckInfo Dinfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		if(Dinfo.IsValid() == false)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,  Localization.Get("NeedParty1"),
				null, null, null, null,
				TextAlignment.Center,
				"Sound_Ui_lobby_button_click");
			return;
		}
		
		if(int.Parse(Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum) >= Singleton<AccountInfo>.instance.Guild.GuildRaidMaxJoinCount)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,  Localization.Get("TowerDefenceStartError"),
				null, null, null, null,
				TextAlignment.Center,
				"Sound_Ui_lobby_button_click");
			return;
		}
		
		if(Singleton<AccountInfo>.instance.Guild.HeartCount < (-1*ConsumeHeart))
		{			
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,  string.Format(Localization.Get("ErrorGuildRaidStartLowHeart"), Singleton<AccountInfo>.instance.Guild.HeartCount),
				null, null, null, null,
				TextAlignment.Center,
				"Sound_Ui_lobby_button_click");
			return;
		}
		
		WebProtocol_DominionMode p		= Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode)) as WebProtocol_DominionMode;
		
		if(null != p)
		{
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.Append("0");
			for(int i = 0; i < p.FriendUID.Length; i++)
			{
				p.FriendUID[i]		= (SelectedFriend[i] != null) ? SelectedFriend[i].UID : Utility.Game.stringBuilder.ToString();
			}
			Utility.Game.stringBuilder.Length = 0;
			p.reqType 		= WebProtocol_DominionMode.EReqType.GameStart;
			p.Request(AckDele, AckDele);
		}
		if(gameObject.activeSelf == true)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Resets all selection state so the next OpenWindow starts with empty slots and a heart cost
	/// of zero.
	/// </summary>
	public void OnClickClose()
	{
		CloseWindow(true);
		
		ViewFriends.Clear();
		Friends.Clear();
		for(int i = 0; i < SelectedFriend.Length; i++)
		{
			SelectedFriend[i] = null;
		}
		
		for(int i = 0; i < FB.Length; ++i)
		{
			FB[i].SetHeroInfo(null);
		}
		
		ConsumeHeart = 0;
		LB_ConsumeHeartCount.text = ConsumeHeart.ToString();
	}

	/// <summary>
	/// Rebuilds the visible list. Members already selected stay even when the view-option filter
	/// would hide them; other members are dropped when FilterFriend returns true. The list is then
	/// sorted and the panel is re-initialised with the new count.
	/// </summary>
	private void UpdateFriendList()
	{
		GetGuildFriend();
		
		ViewFriends.Clear();
		foreach(FriendInfo tIndex in Friends)
		{
			bool bSelected = false;
			for(int i = 0; i < SelectedFriend.Length; i++)
			{
				if(SelectedFriend[i] == tIndex)
				{
					bSelected = true;
					break;
				}
			}
			
			if(false == bSelected &&
				true == Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.FilterFriend(tIndex) )
			{
				continue;
			}
			
			ViewFriends.Add(tIndex);
		}
		
		Friends.Clear();
		
		ViewFriends.Sort(FriendSortDelegate);
		
		Panel_FriendList.Init(ViewFriends.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
	}
	
	/// <summary>
	/// Remaining cooldown is LastTowerTakeTime plus 24 hours minus server time; an unparseable time
	/// counts as the full 24 hours. If both members are cooling, the one with more time left sorts
	/// later, so 4 hours left comes before 10 hours left. A member still on cooldown sorts after
	/// one whose cooldown has ended.
	/// </summary>
	private int FriendSortDelegate(FriendInfo h1, FriendInfo h2)
	{
		if( h1.UID == h2.UID )
		{
			return 0;
		}
		
		TimeSpan h1RemainTime = TimeSpan.Zero;
		TimeSpan h2RemainTime = TimeSpan.Zero;

		DateTime dayLastTowerTakeTime;
		if( DateTime.TryParse(h1.LastTowerTakeTime, out dayLastTowerTakeTime) == true)
		{
			h1RemainTime = dayLastTowerTakeTime.AddHours(GuildTowerCoolTime) - Singleton<AccountInfo>.instance.serverTime;
		}
		else
		{
			h1RemainTime = new TimeSpan(GuildTowerCoolTime, 0, 0);
		}
		
		if( DateTime.TryParse(h2.LastTowerTakeTime, out dayLastTowerTakeTime) == true)
		{
			h2RemainTime = dayLastTowerTakeTime.AddHours(GuildTowerCoolTime) - Singleton<AccountInfo>.instance.serverTime;
		}
		else
		{
			h2RemainTime = new TimeSpan(GuildTowerCoolTime, 0, 0);
		}
		
		if(h1RemainTime.TotalHours > 0 && h2RemainTime.TotalHours > 0)
		{
			if(h1RemainTime.TotalHours > h2RemainTime.TotalHours)
			{
				return 1;
			}
			
			return -1;
		}
		else if(h1RemainTime.TotalHours > 0)
		{
			return 1;
		}
		else if(h2RemainTime.TotalHours > 0)
		{
			return -1;
		}
		
		// When neither member is on cooldown, the one found in an earlier slot sorts first.
		// Unselected pairs fall through to hero grade, transcend, level and enchant, each compared
		// descending.
		for(int i = 0; i < SelectedFriend.Length; i++)
		{
			if( SelectedFriend[i] == h1)
			{
				return -1;
			}
			else if(SelectedFriend[i] == h2)
			{
				return 1;
			}
		}
		
		if(h1.HeroGrade > h2.HeroGrade)
		{
			return -1;
		}
		else if(h1.HeroGrade < h2.HeroGrade)
		{
			return 1;
		}
		
		if(h1.HeroTranscend > h2.HeroTranscend)
		{
			return -1;
		}
		else if(h1.HeroTranscend < h2.HeroTranscend)
		{
			return 1;
		}
		
		if(h1.HeroLevel > h2.HeroLevel)
		{
			return -1;
		}
		else if(h1.HeroLevel < h2.HeroLevel)
		{
			return 1;
		}
		
		if(h1.HeroEnchant > h2.HeroEnchant)
		{
			return -1;
		}
		else if(h1.HeroEnchant < h2.HeroEnchant)
		{
			return 1;
		}

		return 0;
	}
	/// <summary>
	/// Toggles a member. Clicking a selected member frees its slot and refunds 20; otherwise the
	/// first empty slot takes the member for 20 more. With all three slots full, the slots shift
	/// down and drop slot 0, the newcomer goes into slot 2, and the heart cost stays the same.
	/// </summary>
	public void OnClick_Friend(GameObject Selected)
	{
		if(Selected == null)
		{
			return;
		}
		
		FriendInfo info = Selected.GetComponent<FriendElement_SelectPartyAndFriend>().friendInfo;

		for(int i = 0; i < SelectedFriend.Length; i++)
		{
			if(SelectedFriend[i] == info)
			{
				ConsumeHeart += ConsumeHeartCount;
				LB_ConsumeHeartCount.text = ConsumeHeart.ToString();
				
				SelectedFriend[i] = null;
				
				UpdatePartyWindow();
				return;
			}
		}

		for(int i = 0; i < SelectedFriend.Length; i++)
		{
			if(SelectedFriend[i] == null)
			{
				ConsumeHeart -= ConsumeHeartCount;
				LB_ConsumeHeartCount.text = ConsumeHeart.ToString();
				
				SelectedFriend[i] = info;
				UpdatePartyWindow();
				return;
			}
		}

		//friend limite 
		SelectedFriend[0] = SelectedFriend[1];
		SelectedFriend[1] = SelectedFriend[2];
		SelectedFriend[2] = info;
		UpdatePartyWindow();
	}
	
	/// <summary>
	/// Copies each selected member's hero fields into a temporary HeroInfo for that slot's
	/// formation button. It then re-highlights active list entries by reference match against the
	/// slots, skipping inactive recycled entries.
	/// </summary>
	public void UpdatePartyWindow()
	{
		for(int i = 0; i < FB.Length; ++i)
		{
			if(SelectedFriend[i] != null)
			{
				HeroInfo TempFinfo	= new HeroInfo();
				TempFinfo.ResID		= SelectedFriend[i].HeroResIdx;
				TempFinfo.Grade		= SelectedFriend[i].HeroGrade;
				TempFinfo.Level		= SelectedFriend[i].HeroLevel;
				TempFinfo.Enchant	= SelectedFriend[i].HeroEnchant;
				TempFinfo.Transcend	= SelectedFriend[i].HeroTranscend;
				TempFinfo.UID		= SelectedFriend[i].UID;
				FB[i].SetHeroInfo(TempFinfo);
			}
			else
			{
				FB[i].SetHeroInfo(null);
			}
		}
		
		for(int i = 0; i < FriendsGrid.transform.childCount; ++i)
		{
			FriendElement_SelectPartyAndFriend fe = FriendsGrid.transform.GetChild(i).GetComponent<FriendElement_SelectPartyAndFriend>();
			if(fe.gameObject.activeSelf == false)
			{
				continue;
			}
			
			bool bSelected = false;
			for(int j = 0; j < SelectedFriend.Length; j++)
			{
				if(SelectedFriend[j] == fe.friendInfo)
				{
					fe.SelectFriend(true);
					bSelected = true;
					break;
				}
			}
			if(bSelected == false)
			{
				fe.SelectFriend(false);
			}
		}
	}

	public void OnClick_ViewOption()
	{
		if(Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.gameObject.activeSelf == false)
		{
			Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.OpenPopupWindow(ResultViewOption);
		}
	}
	
	/// <summary>
	/// Rebuilds the list only when the option popup reports true.
	/// </summary>
	private void ResultViewOption(bool bResult)
	{
		if(bResult == true)
		{
			UpdateFriendList();
		}
	}
	
	/// <summary>
	/// Opens the boss view through its map-index overload, passing the battle protocol's WinPoint
	/// as the map index.
	/// </summary>
	public void OnClickMonsterInfo()
	{
		WebProtocol_HeroBattleEnter		     p	= Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnter)) as WebProtocol_HeroBattleEnter;
		Singleton_PrefabUI<PopupUI_GuildRaidBossView>.instance.OpenWindow(p.WinPoint);
	}
	
	/// <summary>
	/// Called by the panel when an item is reused for an index. The remaining cooldown is set only
	/// if LastTowerTakeTime parses. The highlight is reset to false first so a reused item does not
	/// keep an earlier member's selection.
	/// </summary>
	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		FriendElement_SelectPartyAndFriend fe = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();

		if(fe != null)
		{
			fe.SetFriendInfo(ViewFriends[index]);
			
			DateTime dayLastTowerTakeTime;
			if( DateTime.TryParse(ViewFriends[index].LastTowerTakeTime, out dayLastTowerTakeTime) == true)
			{
				dayLastTowerTakeTime = dayLastTowerTakeTime.AddHours(GuildTowerCoolTime);
				TimeSpan remainTime = dayLastTowerTakeTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
				fe.SetRemainTime(remainTime);
			}
			
			fe.SelectFriend(false);
			for(int i = 0; i < SelectedFriend.Length; i++)
			{
				if(SelectedFriend[i] == ViewFriends[index])
				{
					fe.SelectFriend(true);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Gives each newly created list element this popup's GameObject as its ParentUI.
	/// </summary>
	private void NotifyCreateFriend(UIListItem item)
	{
		FriendElement_SelectPartyAndFriend fe = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();

		if(fe != null)
		{
			fe.ParentUI = this.gameObject;
		}
	}
}
