/*
 * Shows one guild's details and member list in a popup, and lets the player join or leave it,
 * donate hearts, and manage members. OpenWindow stores the guild through SetGuildData, which fills
 * the header labels, chooses the own-guild or other-guild buttons and starts the heart cooldown
 * countdown. SetGuildUserData, which needs MyGuildInfo set first, copies and sorts the members,
 * creates the first rows and starts Tick, which adds rows in chunks as the list is scrolled toward
 * its end. Member actions go through the PopupVisitUser panel for the clicked row, then a confirm
 * box, a web request and an ack callback that updates local state. CloseWindow runs InitGrid,
 * which empties the member data so the next open starts fresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;


public class PopupUI_GuildInfo : Singleton_PrefabUI<PopupUI_GuildInfo> {
	/// <summary>
	/// Number of rows GenerateChunk adds in one growth step.
	/// </summary>
	const int	GenerateChunkCount		= 5;
	/// <summary>
	/// Used in three ways: the first row count in InitGrid and Reset, the remaining-row threshold
	/// that makes GenerateChunk grow the list, and the heart minimum in OnClickSendHeart2.
	/// </summary>
	const int	GenerateWhenRemainNum	= 10;
	
	/// <summary>
	/// Member data sorted by SortMemberDelegate. Grid child i is always bound to SortMemberList[i],
	/// so this order must match the row order.
	/// </summary>
	List<GuildUserInfo> SortMemberList = new List<GuildUserInfo>();
	/// <summary>
	/// Row components that have been given member data, in grid order. OnClickGuildOut and the ack
	/// handlers search this list, so a member whose row has not been created yet is missing from
	/// it.
	/// </summary>
	List<UIGuildUserInfo> GuildUserList = new List<UIGuildUserInfo>();
	
	/// <summary>
	/// Found under the camera in Init, and left null when no camera was found.
	/// </summary>
	FriendVisitUI	VisitUI;
	/// <summary>
	/// Receives an "InitGuildDisplay" message after this player leaves the guild.
	/// </summary>
	GameObject ParentUI;
    /// <summary>
    /// The guild on display. SetGuildData sets it, SetGuildUserData overwrites its gtdPoint, and a
    /// kick removes the member from its userList.
    /// </summary>
    GuildInfo MyGuildInfo;

	/// <summary>
	/// MaxCount is the total member count. GeneratedCount is the number of rows created so far, and
	/// Reset and GenerateChunk keep it at or below MaxCount.
	/// </summary>
	int MaxCount;
	int GeneratedCount;

    Vector3 DefaultPos_DraggablePanel;
    Vector4 DefaultClipping;

	UIGrid UserListGrid;
	UIScrollView PnUserList;
    Transform TrUserListGrid;
    Transform TrPnUserList;
    UILabel LbGuildName;
    UILabel LbGuildUserCount;
    UILabel LbGuildWeekRank;
    UISprite SpGuildIcon;
    UILabel LbGuildMedalGold;
    UILabel LbGuildMedalSilver;
    UILabel LbGuildMedalBronz;
    UILabel LbGuildMedalCopper;
    UILabel LbGuildMedalWood;
    UILabel LbGuildMedalLeather;
    UILabel LbGuildNotice;
    UILabel LbGuildHeartCount;
    GameObject GuildSendHeart;
    UIButton BtSendHeart2;
    UIButton BtSendHeart10;
    UIButton BtSendHeart20;
    UILabel LbGuildHeartTime;
    UIButton GuildSendJoin;
    UIButton BtGuildOut;
    UIButton BtWindowClose;
    /// <summary>
    /// Taken from the shown guild's UID. It is sent with join requests and passed to every row.
    /// </summary>
    string GuildUID;
    /// <summary>
    /// The row whose member panel is open. Every member action and its ack callback read it, and
    /// only a successful kick sets it back to null.
    /// </summary>
    UIGuildUserInfo SelectedUserInfo;
	GameObject	PopupVisitUser;
	GameObject	BaseButtonSet;
	GameObject	GuildButtonSet;
	UIButton BtGrade01;
	UIButton BtGrade02;
	UIButton BtGrade03;

	UILabel	LbUserLevel;
	UILabel	LbUserName;

    UILabel LbGuildScoreTitle;

    /// <summary>
    /// Time of this account's last heart donation, parsed from the account's cooldown string.
    /// </summary>
    DateTime LastGiveTime = new DateTime();
    /// <summary>
    /// Length of the running donation cooldown. Zero means no cooldown is running, and
    /// UpdateHeartCool returns at once in that case.
    /// </summary>
    TimeSpan MaxCool = new TimeSpan();
    int CoolHour;
    int CoolMinute;

    /// <summary>
    /// Shared scratch builder. Each use sets Length to 0 after reading, so the next AppendFormat
    /// starts empty.
    /// </summary>
    StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Local Y positions that OpenPopupSelectUser gives the two button sets each time the member
	/// panel opens.
	/// </summary>
	float basePosY = 3f;
	float guildPosY = -35f;
	
	/// <summary>
	/// Bound to methods by name in Init, then swapped onto BtGrade02 according to the selected
	/// member's grade.
	/// </summary>
	EventDelegate GradeElderEvent;
	EventDelegate GradeMemberEvent;
    
    
    /// <summary>
    /// These background sprites are shown only in the visitor state used in dominion mode.
    /// </summary>
    UISprite        GuildInfoBG;
    UISprite        GuildInfoFrame;
    public PopupUI_GuildInfo() { }

	public override void OnEnable() { }
	public override void OnDisable() { }

    /// <summary>
    /// Finds every widget by a fixed hierarchy path, so if the prefab layout changes, the missing
    /// path throws here.
    /// </summary>
    public override void Init() {
        PnUserList = transform.FindChild("Anchor_Center/PN_GuildInfo/PN_GuildUserList").GetComponent<UIScrollView>();
        TrPnUserList = PnUserList.transform;
        DefaultPos_DraggablePanel = PnUserList.transform.localPosition;
        DefaultClipping = PnUserList.panel.clipRange;
        UserListGrid = PnUserList.transform.FindChild("GuildUserListGrid").GetComponent<UIGrid>();
        TrUserListGrid = UserListGrid.transform;

        Transform trGuildInfo = transform.FindChild("Anchor_Center/PN_GuildInfo/GuildInfo");
        SpGuildIcon = trGuildInfo.FindChild("GuildInfoBase/SP_GuildIcon").GetComponent<UISprite>();
        LbGuildName = trGuildInfo.FindChild("GuildInfoBase/LB_GuildName").GetComponent<UILabel>();
        LbGuildUserCount = trGuildInfo.FindChild("GuildInfoBase/LB_GuildUserCount").GetComponent<UILabel>();
        LbGuildWeekRank = trGuildInfo.FindChild("GuildInfoBase/LB_GuildWeekRank").GetComponent<UILabel>();
        LbGuildMedalGold = trGuildInfo.FindChild("GuildInfoMedal/LB_GuildMedalGold").GetComponent<UILabel>();
        LbGuildMedalSilver = trGuildInfo.FindChild("GuildInfoMedal/LB_GuildMedalSilver").GetComponent<UILabel>();
        LbGuildMedalBronz = trGuildInfo.FindChild("GuildInfoMedal/LB_GuildMedalBronz").GetComponent<UILabel>();
        LbGuildMedalCopper = trGuildInfo.FindChild("GuildInfoMedal/LB_GuildMedalCopper").GetComponent<UILabel>();
        LbGuildMedalWood = trGuildInfo.FindChild("GuildInfoMedal/LB_GuildMedalWood").GetComponent<UILabel>();
        LbGuildMedalLeather = trGuildInfo.FindChild("GuildInfoMedal/LB_GuildMedalLeather").GetComponent<UILabel>();
        LbGuildNotice = trGuildInfo.FindChild("GuildNotice/LB_GuildNotice").GetComponent<UILabel>();
        LbGuildHeartCount = trGuildInfo.FindChild("GuildHeart/LB_GuildHeartCount").GetComponent<UILabel>();
        GuildSendHeart = trGuildInfo.FindChild("GuildSendHeart").gameObject;
        BtSendHeart2 = GuildSendHeart.transform.FindChild("BT_SendHeart2").GetComponent<UIButton>();
        BtSendHeart10 = GuildSendHeart.transform.FindChild("BT_SendHeart10").GetComponent<UIButton>();
        BtSendHeart20 = GuildSendHeart.transform.FindChild("BT_SendHeart20").GetComponent<UIButton>();
        LbGuildHeartTime = GuildSendHeart.transform.FindChild("LB_GuildHeartTime").GetComponent<UILabel>();
        GuildSendJoin = trGuildInfo.FindChild("BT_SendJoinGuild").GetComponent<UIButton>();

        LbGuildScoreTitle = transform.FindChild("Anchor_Center/PN_GuildInfo/SP_ListTitle/LB_TowerPoint").GetComponent<UILabel>();
        
        BtGuildOut = transform.FindChild("Anchor_Center/PN_GuildInfo/BT_GuildOut").GetComponent<UIButton>();

		PopupVisitUser = transform.FindChild("Anchor_Center/Popup_VisitUser").gameObject;
		LbUserLevel = PopupVisitUser.transform.FindChild("Foreground/LbLevel").GetComponent<UILabel>();
		LbUserName = PopupVisitUser.transform.FindChild("Foreground/LbName").GetComponent<UILabel>();
		
		BaseButtonSet = PopupVisitUser.transform.FindChild("BaseButtonSet").gameObject;
		GuildButtonSet = PopupVisitUser.transform.FindChild("GuildButtonSet").gameObject;
		// The guild button set is switched on once here. OpenPopupSelectUser then shows or hides
		// each button inside it.
		GuildButtonSet.SetActive(true);

		BtGrade01 = GuildButtonSet.transform.FindChild("BtChangeGrade01").GetComponent<UIButton>();
		BtGrade02 = GuildButtonSet.transform.FindChild("BtChangeGrade02").GetComponent<UIButton>();
		BtGrade03 = GuildButtonSet.transform.FindChild("BtChangeGrade03").GetComponent<UIButton>();
		
		GradeElderEvent = new EventDelegate(this, "OnChangeGrade_Elder");
		GradeMemberEvent = new EventDelegate(this, "OnChangeGrade_Member");
		
		BtWindowClose = transform.FindChild("Anchor_Center/PN_GuildInfo/BT_Close").GetComponent<UIButton>();
		// Hidden by default. OpenWindow shows it only when the top screen state is ModeDominion.
		BtWindowClose.gameObject.SetActive(false);

		PopupVisitUser.SetActive(false);
        GuildUID = string.Empty;

        
        UIAnchor anchor = base.gameObject.GetComponentInChildren<UIAnchor>();

        GameObject target = null;
        // Prefers the message camera and falls back to the general UI camera. If neither is found,
        // the popup stays where it is, and VisitUI and the anchor camera are not set.
        target = GameObject.FindGameObjectWithTag("UIMsgCamera");
        if(target == null) {
            target = GameObject.FindGameObjectWithTag("UICamera");
        }
        
        if(target != null) {            
            base.gameObject.transform.parent = target.transform;
            // The popup is moved under the camera and put on the camera's layer, so that camera
            // renders it. Its transform is reset so it sits at the camera's origin.
            NGUITools.SetLayer(base.gameObject, target.layer);
            base.gameObject.transform.localPosition = Vector3.zero;
            base.gameObject.transform.localRotation = Quaternion.identity;
            base.gameObject.transform.localScale = Vector3.one;
            anchor.uiCamera = target.GetComponent<Camera>();

            VisitUI = target.transform.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();
        }

        GuildInfoBG = transform.FindChild("Anchor_Center/PN_GuildInfo/SP_Background").GetComponent<UISprite>();
        GuildInfoFrame = transform.FindChild("Anchor_Center/PN_GuildInfo/SP_BackgroundFrame").GetComponent<UISprite>();
    }

    public override void PressBackKey() {
    }

    /// <summary>
    /// The order matters. The visitor background is reset first, the data is filled in, and only
    /// then can dominion mode turn the background and close button back on. The member list is not
    /// built here; SetGuildUserData does that afterwards.
    /// </summary>
    public void OpenWindow(GuildInfo gInfo, GameObject InParetUI = null, ResultDelegate InResultDelegate = null) {
        base.OpenWindow(InResultDelegate);
        SetGuildVisiterState(false);
        ParentUI = InParetUI;
        
        
        SetGuildData(gInfo);
        
        // Peek is guarded by the Count check, because Peek on an empty stack throws.
        if(ScreenChanger.StackFunc.Count != 0) {
            if(ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.ModeDominion) {
                BtWindowClose.gameObject.SetActive(true); 
                SetGuildVisiterState(true);
            }
        }
        

        byte bSelectedLastLandNumber = gInfo.SelectedLastLandNumber;
        // With no land selected, the column shows the generic tower score title. Otherwise the
        // localized title is formatted with the land number.
        if(bSelectedLastLandNumber == Utility.Game.DOMINION_MODE_LAND_NONE) {
            LbGuildScoreTitle.text = Localization.Get("GuildTowerScore");
        } else {
            // Utility.Game.stringBuilder is shared across the game, so it is cleared both before
            // and after use.
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("DominionModeLandScoreTitle"),  bSelectedLastLandNumber);
            LbGuildScoreTitle.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
    }

    public void SetGuildVisiterState(bool bValue) {
        if(bValue == true) {
            GuildInfoBG.cachedGameObject.SetActive(true);
            GuildInfoFrame.cachedGameObject.SetActive(true);
        } else {
            GuildInfoBG.cachedGameObject.SetActive(false);
            GuildInfoFrame.cachedGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Click handler for a member row. It takes the row component from the clicked object and
    /// ignores a null sender.
    /// </summary>
    public void OnClickGuildUserInfo(GameObject Selected) {
        if(Selected == null) {
            return;
        }
        OpenPopupSelectUser(Selected.GetComponent<UIGuildUserInfo>());
    }

    /// <summary>
    /// The checks run in order: account level below 5, already in a guild, then a full auto-join
    /// guild. Account.Level is a string, and int.Parse throws if it is not numeric.
    /// </summary>
    public void OnClickSendJoin() {
        if(int.Parse(Singleton<AccountInfo>.instance.Account.Level) < 5) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildRequest"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if(Singleton<AccountInfo>.instance.Account.HasGuild()) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildIn"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // Only auto-join guilds are refused when full. For example, with max 30 and 30 members, an
        // auto-join guild shows the error with 30, while any other guild still receives the
        // request.
        if(MyGuildInfo.AutoJoinFlag && MyGuildInfo.GuildMaxUserCount <= MyGuildInfo.GuildUserCount) {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("ErrorGuildFullNoJoin"), MyGuildInfo.GuildMaxUserCount);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            Utility.Game.stringBuilder.Length = 0;
            return;
        }

        WebProtocol_GuildJoinSend proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildJoinSend)) as WebProtocol_GuildJoinSend;
        if(proto != null) {
            proto.guildUID = GuildUID;
            proto.GuildMaxCount = MyGuildInfo.GuildMaxUserCount;
            proto.GuildAutoJoinFlag = MyGuildInfo.AutoJoinFlag;

            // The same method is passed for success and failure, and it tells them apart only by
            // the error code.
            proto.Request(this.AckSendJoinGuild, this.AckSendJoinGuild);
        }
    }

    /// <summary>
    /// Does nothing on a nonzero code. On success, a guild without auto-join gets a "request sent"
    /// message. An auto-join guild gets a completion box whose callback opens the player's new
    /// guild.
    /// </summary>
    void AckSendJoinGuild(int iErrorCode) {
        if(iErrorCode == 0) {
            if(MyGuildInfo.AutoJoinFlag == false) {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildSnedJoinMsg"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            } else {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildJoinCompleteMsg"), MessageBox_GuildJoinComplete, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
        }
    }

    /// <summary>
    /// CloseWindow runs first, which clears the grid, and then the parent screen is told to rebuild
    /// its guild display.
    /// </summary>
    void AckGuildOut(int iErrorCode) {
        if(iErrorCode == 0) {
            CloseWindow();
            if(ParentUI != null) {
                ParentUI.SendMessage("InitGuildDisplay");
            }
        }
    }

    /// <summary>
    /// For a master, GuildUserList.Count counts rows created so far, not the full member data.
    /// </summary>
    public void OnClickGuildOut() {
        //길드장인데 길드원도 많이 남아 있으면 탈퇴 못한다는 메시지
        if(Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Master && GuildUserList.Count > 1) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildMasterOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
		
        //공성전이 벌어지는 시간에는 탈퇴 불가.
        if(Singleton<AccountInfo>.instance.IsDominionModeDay() == true) {                        
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorRaidTimeNotOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // Leaving happens only after the player confirms this two-button box.
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("GuildOutMessage"), OnConfirmGuildOut, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    void OnConfirmGuildOut(bool bResult) {
        if(bResult == true) {
            WebProtocol_GuildOut proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildOut)) as WebProtocol_GuildOut;
            if(proto != null) {
                proto.Request(this.AckGuildOut, this.AckGuildOut);
            }
        }
    }

    public void OnClickSendHeart2() {
        // The heart count is a string parsed with int.Parse. This button asks for the HeartNew10
        // donation and needs at least GenerateWhenRemainNum (10) hearts.
        if(int.Parse(Singleton<AccountInfo>.instance.Account.Heart) < GenerateWhenRemainNum /*10*/) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowHeart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        WebProtocol_GuildGiveHeart proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGiveHeart)) as WebProtocol_GuildGiveHeart;
        if(proto != null) {
            proto.giveHeartType = WebProtocol_GuildGiveHeart.EDonationType.HeartNew10;
            proto.Request(this.AckSendHeart, this.AckSendHeart);
        }
    }
    public void OnClickSendHeart10() {
        // Same flow as OnClickSendHeart2, but it needs 50 hearts and sends HeartNew50.
        if(int.Parse(Singleton<AccountInfo>.instance.Account.Heart) < 50) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowHeart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        WebProtocol_GuildGiveHeart proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGiveHeart)) as WebProtocol_GuildGiveHeart;
        if(proto != null) {
            proto.giveHeartType = WebProtocol_GuildGiveHeart.EDonationType.HeartNew50;
            proto.Request(this.AckSendHeart, this.AckSendHeart);
        }
    }
    public void OnClickSendHeart20() {
        // Same flow again, needing 100 hearts and sending HeartNew100.
        if(int.Parse(Singleton<AccountInfo>.instance.Account.Heart) < 100) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowHeart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        WebProtocol_GuildGiveHeart proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGiveHeart)) as WebProtocol_GuildGiveHeart;
        if(proto != null) {
            proto.giveHeartType = WebProtocol_GuildGiveHeart.EDonationType.HeartNew100;
            proto.Request(this.AckSendHeart, this.AckSendHeart);
        }
    }

    /// <summary>
    /// On success it restarts the cooldown from the account's cooldown time, or from the server
    /// time if that string does not parse. The donation type is read from the account data, not
    /// from the request. For example, HeartNew50 gives 50 points and a one-hour cooldown. An
    /// unknown type gives 0 points, and MaxCool keeps its earlier value.
    /// </summary>
    public void AckSendHeart(int iErrorCode) {
        if(iErrorCode == 0) {
            if(DateTime.TryParse(Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart, out LastGiveTime) == false) {
                LastGiveTime = Singleton<AccountInfo>.instance.serverTime;
            }

            int addHeart = 0;
            switch((WebProtocol_GuildGiveHeart.EDonationType) Singleton<AccountInfo>.instance.Account.Guild_GiveHeartType) {
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew10: addHeart = 10; MaxCool = new TimeSpan(0, 1, 0); break;
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew50: addHeart = 50; MaxCool = new TimeSpan(1, 0, 0); break;
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew100: addHeart = 100; MaxCool = new TimeSpan(6, 0, 0); break;
            }
            // All three buttons are disabled at once. UpdateHeartCool enables them again when the
            // countdown ends.
            ActiveHeartButton(false);

            bool bFindClientUserInfo = false;
            // The player's own row is updated first, through AddHeartPoint. If that row has not
            // been created yet, the sorted data is edited instead, and MatchChildCount will pass
            // it to the row when the row is created.
            for(int i = 0; i < GuildUserList.Count; i++) {
                if(GuildUserList[i].gUserInfo.fInfo.UID == Singleton<AccountInfo>.instance.Account.UID) {
                    GuildUserList[i].AddHeartPoint(addHeart);
                    
                    bFindClientUserInfo = true;
                    break;
                }
            }

            if(bFindClientUserInfo == false) {
                for(int i = 0; i < SortMemberList.Count; i++) {
                    if(SortMemberList[i].fInfo.UID == Singleton<AccountInfo>.instance.Account.UID) {
                        SortMemberList[i].GiveHeartCount += addHeart;
                        break;
                    }
                }
            }

            // The total comes from the account's own guild data, not from MyGuildInfo.
            LbGuildHeartCount.text = Singleton<AccountInfo>.instance.Guild.HeartCount.ToString();

            // Starts a one-second countdown using the MaxCool value set above.
            StartCoroutine(UpdateHeartCool());
        }
    }
	
    /// <summary>
    /// MaxCool is reset first, so it stays zero and the buttons stay enabled when no recent
    /// donation is found.
    /// </summary>
    void SetGuildData(GuildInfo gInfo) {
        MaxCool = TimeSpan.Zero;

        MyGuildInfo = gInfo;

        // The guild counts as the player's own only when the account has a nonempty guild ID equal
        // to this guild's UID. That choice decides whether the join button or the heart and leave
        // controls are shown.
        bool isMyGuild = !string.IsNullOrEmpty(Singleton<AccountInfo>.instance.Account.Guild_ID) && gInfo.UID == Singleton<AccountInfo>.instance.Account.Guild_ID;
        GuildSendJoin.gameObject.SetActive(!isMyGuild);

        GuildSendHeart.SetActive(isMyGuild);
        BtGuildOut.gameObject.SetActive(isMyGuild);

        GuildUID = gInfo.UID;

        UpdateGuildInfo(gInfo);

        LbGuildHeartTime.gameObject.SetActive(false);
        // The cooldown is worked out even for another guild's page, where the heart panel is
        // hidden. Older donation types share the windows of the new ones. For example, HeartNew50
        // given 20 minutes ago is under one hour, so MaxCool becomes one hour and the countdown
        // shows the 40 minutes left.
        if(DateTime.TryParse(Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart, out LastGiveTime)) {
            TimeSpan timeSpan = Singleton<AccountInfo>.instance.serverTime.Subtract(LastGiveTime);
            switch((WebProtocol_GuildGiveHeart.EDonationType) Singleton<AccountInfo>.instance.Account.Guild_GiveHeartType) {
                case WebProtocol_GuildGiveHeart.EDonationType.Heart1:
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew10:
                    TimeSpan Cool = new TimeSpan(0, 1, 0);
                    if(timeSpan < Cool) {
                        MaxCool = Cool;
                        StartCoroutine(UpdateHeartCool());
                    }
                    break;
                case WebProtocol_GuildGiveHeart.EDonationType.Heart10:
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew50:
                    TimeSpan Cool2 = new TimeSpan(1, 0, 0);
                    if(timeSpan < Cool2) {
                        MaxCool = Cool2;
                        StartCoroutine(UpdateHeartCool());
                    }
                    break;
                case WebProtocol_GuildGiveHeart.EDonationType.Heart20:
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew100:
                    TimeSpan Cool3 = new TimeSpan(6, 0, 0);
                    if(timeSpan < Cool3) {
                        MaxCool = Cool3;
                        StartCoroutine(UpdateHeartCool());
                    }
                    break;
            }
        }
        // Buttons are enabled only when no cooldown window is still open.
        if(MaxCool <= TimeSpan.Zero) {
            ActiveHeartButton(true);
        } else {
            ActiveHeartButton(false);
        }
    }

    /// <summary>
    /// Fills the header from the guild record. The six medal labels take trophy1 to trophy6 in the
    /// order gold, silver, bronze, copper, wood, leather. SetGuildUserData later rewrites the rank
    /// label with a recomputed point total.
    /// </summary>
    void UpdateGuildInfo(GuildInfo gInfo) {
        LbGuildName.text = gInfo.Name;
        SpGuildIcon.spriteName = gInfo.MarkIcon;

        LbGuildHeartCount.text = gInfo.HeartCount.ToString();
        LbGuildNotice.text = gInfo.Notice;

        sb.AppendFormat(Localization.Get("GuildInfoMedalGold"), gInfo.trophy1); LbGuildMedalGold.text = sb.ToString(); sb.Length = 0;
        sb.AppendFormat(Localization.Get("GuildInfoMedalSilver"), gInfo.trophy2); LbGuildMedalSilver.text = sb.ToString(); sb.Length = 0;
        sb.AppendFormat(Localization.Get("GuildInfoMedalBronz"), gInfo.trophy3); LbGuildMedalBronz.text = sb.ToString(); sb.Length = 0;
        sb.AppendFormat(Localization.Get("GuildInfoMedalCopper"), gInfo.trophy4); LbGuildMedalCopper.text = sb.ToString(); sb.Length = 0;
        sb.AppendFormat(Localization.Get("GuildInfoMedalWood"), gInfo.trophy5); LbGuildMedalWood.text = sb.ToString(); sb.Length = 0;
        sb.AppendFormat(Localization.Get("GuildInfoMedalLeather"), gInfo.trophy6); LbGuildMedalLeather.text = sb.ToString(); sb.Length = 0;
        sb.AppendFormat(Localization.Get("GuildInfoWeekRank"), gInfo.Ranking, gInfo.gtdPoint); LbGuildWeekRank.text = sb.ToString(); sb.Length = 0;
    }

    /// <summary>
    /// Does nothing until SetGuildData has stored a guild. It adds entries without clearing
    /// SortMemberList first, so it relies on InitGrid having emptied the list at the last close.
    /// Calling it twice without a close would add every member twice.
    /// </summary>
    public void SetGuildUserData() {
        if(MyGuildInfo == null) {
            return;
        }
        
        foreach(KeyValuePair<string, GuildUserInfo> pair in MyGuildInfo.userList) {
            SortMemberList.Add(pair.Value);
        }
        SortMemberList.Sort(this.SortMemberDelegate);
        sb.AppendFormat(Localization.Get("GuildInfoCount"), SortMemberList.Count, MyGuildInfo.GuildMaxUserCount);
        LbGuildUserCount.text = sb.ToString(); sb.Length = 0;

        // The guild point total is recomputed from the members. Because the list is sorted by
        // GtdPoint descending, this sums the top scorers up to the game's cap. For example, points
        // 50, 40 and 30 with a cap of two give 90.
        MyGuildInfo.gtdPoint = 0;
        int end = Mathf.Min(SortMemberList.Count, Utility.Game.GUILD_RAID_SCORE_CAL_COUNT_MAX);
        
        Utility.Game.stringBuilder.Length = 0;
        for(int i = 0; i < end; i ++) {            
            MyGuildInfo.gtdPoint += SortMemberList[i].GtdPoint;                     
        }
        
        sb.AppendFormat(Localization.Get("GuildInfoWeekRank"), MyGuildInfo.Ranking, MyGuildInfo.gtdPoint); LbGuildWeekRank.text = sb.ToString(); sb.Length = 0;

        // Reset creates and binds the first rows. Tick then keeps adding rows as the user scrolls.
        Reset();
        gameObject.SetActive(true);
        StartCoroutine(Tick());
    }

    /// <summary>
    /// Sorts by GtdPoint, then GiveHeartCount, then GuildGrade, then Level, larger values first,
    /// and finally by nickname ascending. Master and Elder compare below Normal, so a Normal member
    /// comes first on a grade tie.
    /// </summary>
    int SortMemberDelegate(GuildUserInfo g1, GuildUserInfo g2) {
        if(g1.GtdPoint > g2.GtdPoint) { return -1; }
        if(g1.GtdPoint < g2.GtdPoint) { return 1; }
        if(g1.GiveHeartCount > g2.GiveHeartCount) { return -1; }
        if(g1.GiveHeartCount < g2.GiveHeartCount) { return 1; }
        if(g1.GuildGrade > g2.GuildGrade) { return -1; }
        if(g1.GuildGrade < g2.GuildGrade) { return 1; }
        if(g1.fInfo.Level > g2.fInfo.Level) { return -1; }
        if(g1.fInfo.Level < g2.fInfo.Level) { return 1; }
        return string.Compare(g1.fInfo.NickName, g2.fInfo.NickName);
    }

	/// <summary>
	/// Fills the member panel for the clicked row and shows it. All three grade buttons are hidden
	/// first, and each rule below switches on only the ones that apply.
	/// </summary>
	public void OpenPopupSelectUser(UIGuildUserInfo gUserInfoItem) {
		SelectedUserInfo = gUserInfoItem;

		sb.AppendFormat("LV {0}", SelectedUserInfo.gUserInfo.fInfo.Level); LbUserLevel.text = sb.ToString(); sb.Length = 0;
		LbUserName.text = SelectedUserInfo.gUserInfo.fInfo.NickName;
		
		PopupVisitUser.SetActive(true);
		
		
		GuildUserInfo.EGrade myGrade = Singleton<AccountInfo>.instance.Account.Guild_MyGrade;
		
		BtGrade01.gameObject.SetActive(false);
		BtGrade02.gameObject.SetActive(false);
		BtGrade03.gameObject.SetActive(false);

		// The master-transfer button never appears for a member who is already master, and
		// otherwise depends on IsShowChageGuildMaster.
		if(SelectedUserInfo.gUserInfo.GuildGrade != GuildUserInfo.EGrade.Master) {
			if(IsShowChageGuildMaster() == true) {
				BtGrade01.gameObject.SetActive(true);
				BtGrade01.GetComponentInChildren<UILabel>().text = Localization.Get("GuildGradeMasterBt");
			}
		}


		// Grades that compare below Normal are officers. A master gets a promote or demote button
		// plus a ban button, according to the target's grade. Any other officer gets only ban. For
		// example, an Elder viewing a Normal member sees just ban.
		if(myGrade < GuildUserInfo.EGrade.Normal) {
			if(myGrade == GuildUserInfo.EGrade.Master) {
				BtGrade02.gameObject.SetActive(true);
				BtGrade03.gameObject.SetActive(true);
				
				switch(gUserInfoItem.gUserInfo.GuildGrade) {
					case GuildUserInfo.EGrade.Elder:
						BtGrade02.GetComponentInChildren<UILabel>().text = Localization.Get("GuildGradeMember");
						// Clearing the handlers before adding one stops both grade delegates from
						// firing after the panel has been reused.
						BtGrade02.onClick.Clear();
						BtGrade02.onClick.Add(GradeMemberEvent);
						
						BtGrade03.GetComponentInChildren<UILabel>().text = Localization.Get("GuildBanBt");
						break;
					case GuildUserInfo.EGrade.Normal:
						BtGrade02.GetComponentInChildren<UILabel>().text = Localization.Get("GuildGradeElderBt");
						BtGrade02.onClick.Clear();
						BtGrade02.onClick.Add(GradeElderEvent);
						
						BtGrade03.GetComponentInChildren<UILabel>().text = Localization.Get("GuildBanBt");
						break;
					default:
						BtGrade02.gameObject.SetActive(false);
						BtGrade03.gameObject.SetActive(false);
						break;
				}	
			} else {
				BtGrade03.gameObject.SetActive(true);
				BtGrade03.GetComponentInChildren<UILabel>().text = Localization.Get("GuildBanBt");
			}
		}

		// A master can never be banned, whoever is viewing.
		if(SelectedUserInfo.gUserInfo.GuildGrade == GuildUserInfo.EGrade.Master) {
			BtGrade03.gameObject.SetActive(false);
		}

		Vector3 pos;
		
		// Both button sets are moved back to their fixed heights each time the panel opens.
		pos = BaseButtonSet.transform.localPosition;
		pos.y = basePosY;
		BaseButtonSet.transform.localPosition = pos;
		
		pos = GuildButtonSet.transform.localPosition;
		pos.y = guildPosY;
		GuildButtonSet.transform.localPosition = pos;
	}


    /// <summary>
    /// A selected member must have connected within 7 whole days; an unparseable time leaves sub at
    /// zero, so it counts as recent. A master viewer is always allowed. Otherwise transfer is
    /// refused while any recently active master exists, or an active Elder exists and the viewer is
    /// Normal.
    /// </summary>
    public bool IsShowChageGuildMaster() {
        List<GuildUserInfo> SortGuildMemberLogin = new List<GuildUserInfo>();

        DateTime now = Singleton<AccountInfo>.instance.serverTime;
        TimeSpan sub = TimeSpan.Zero;
		if(SelectedUserInfo != null) {
            DateTime lastTime = DateTime.Now;
            if(DateTime.TryParse(SelectedUserInfo.gUserInfo.LastConnectTime, out lastTime) == true) {
                sub = Singleton<AccountInfo>.instance.serverTime.Subtract(lastTime);
            }
            //소속된 유저가 일주일 내에 접속한 사람이어야함
            if(sub.Days > 7) {
                return false;
            }
		}

        if(Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Master) {
            return true;
        }

        for(int i = 0; i < SortMemberList.Count; i++) {
            DateTime itemTime = DateTime.Now;
            // When a member's time does not parse, sub keeps the previous member's value, or the
            // selected user's value.
            if(DateTime.TryParse(SortMemberList[i].LastConnectTime, out itemTime) == true) {
                sub = Singleton<AccountInfo>.instance.serverTime.Subtract(itemTime);
            }

            if(sub.Days <= 7) {
                SortGuildMemberLogin.Add(SortMemberList[i]);
            }
        }
        
        for(int i = 0; i < SortGuildMemberLogin.Count; i++) {
            if(SortGuildMemberLogin[i].GuildGrade == GuildUserInfo.EGrade.Master) {
                return false;
            } else if(SortGuildMemberLogin[i].GuildGrade == GuildUserInfo.EGrade.Elder) {
                if(Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Normal) {
                    return false;
                }
            }
        }

        return true;
    }


    public void OnClickClosePopup() {
		PopupVisitUser.SetActive(false);
	}
	


	//친구신청 관련
	public void OnClickSendReqFriend() {
		// Sending a request to oneself is refused by comparing UIDs.
		if(Singleton<AccountInfo>.instance.Account.UID == SelectedUserInfo.gUserInfo.fInfo.UID) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoCanTaketoSelf"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		
		string strMessage = string.Format(Localization.Get("FriendRecMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName);
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, strMessage, CallbackReqFriend, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}
	
	/// <summary>
	/// The request is sent without ack callbacks. The panel closes after confirmation even if no
	/// protocol object is returned.
	/// </summary>
	void CallbackReqFriend(bool bResult)	{
		if(bResult == true) {
			WebProtocol_FriendRequest proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendRequest)) as WebProtocol_FriendRequest;
			if(proto != null) {
				proto.FriendUID = SelectedUserInfo.gUserInfo.fInfo.UID;
				proto.Request(null, null);
			}
			PopupVisitUser.SetActive(false);
		}
	}
	
	//찾아가기 관련
	public void OnClickVisitUser() {
		if(Singleton<AccountInfo>.instance.Account.UID == SelectedUserInfo.gUserInfo.fInfo.UID) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoCanTaketoSelf"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
				
		// VisitUI is null when Init found no camera, and then the click does nothing.
		if(VisitUI != null) {
			VisitUI.ActiveFriendVisitUI(SelectedUserInfo.gUserInfo.fInfo.UID, SelectedUserInfo.gUserInfo.fInfo.NickName);
		}
	}
	
	
	//마스터변경
	public void OnChangeGrade_Master() {
		sb.AppendFormat(Localization.Get("GuildSetGradeMessage2"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeMasterBt")); 
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnConfirmChangeMaster, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		sb.Length = 0;
		PopupVisitUser.SetActive(false);
	}
	
	
	void OnConfirmChangeMaster(bool bResult) {
		if(bResult == true) {
			WebProtocol_GuildChangeMaster proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildChangeMaster)) as WebProtocol_GuildChangeMaster;
			if(proto != null) {
				proto.targetUserUID = SelectedUserInfo.gUserInfo.fInfo.UID;
				proto.Request(this.AckChangeMaster, this.AckChangeMaster);
			}
		}
	}
	
	/// <summary>
	/// Rows are updated first: the current master row becomes Normal and the selected row becomes
	/// Master, and the account's own grade follows if either row is the player. Data entries
	/// without rows are then corrected. Last, the player's own grade is demoted if it still says
	/// Master and the player was not the target.
	/// </summary>
	void AckChangeMaster(int iErrorCode) {
		if(iErrorCode == 0) {
			for(int i = 0; i < GuildUserList.Count; i++) {
				if(GuildUserList[i].gUserInfo.GuildGrade == GuildUserInfo.EGrade.Master) {
					if(GuildUserList[i].gUserInfo.fInfo.UID == Singleton<AccountInfo>.instance.Account.UID) {
						Singleton<AccountInfo>.instance.Account.Guild_MyGrade = GuildUserInfo.EGrade.Normal;
					}
					GuildUserList[i].ChangeGrade(GuildUserInfo.EGrade.Normal);
				}
				
				if(GuildUserList[i].gUserInfo.fInfo.UID == SelectedUserInfo.gUserInfo.fInfo.UID) {
					if(GuildUserList[i].gUserInfo.fInfo.UID == Singleton<AccountInfo>.instance.Account.UID) {
						Singleton<AccountInfo>.instance.Account.Guild_MyGrade = GuildUserInfo.EGrade.Master;
					}
					GuildUserList[i].ChangeGrade(GuildUserInfo.EGrade.Master);
				}
			}

			for(int i = 0; i < SortMemberList.Count; i++) {
				if(SortMemberList[i].GuildGrade == GuildUserInfo.EGrade.Master && SortMemberList[i].fInfo.UID != SelectedUserInfo.gUserInfo.fInfo.UID) {
					SortMemberList[i].GuildGrade = GuildUserInfo.EGrade.Normal;
				}
			}

			if(Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Master && Singleton<AccountInfo>.instance.Account.UID != SelectedUserInfo.gUserInfo.fInfo.UID) {
				Singleton<AccountInfo>.instance.Account.Guild_MyGrade = GuildUserInfo.EGrade.Normal;
			}
			
			sb.AppendFormat(Localization.Get("GuildSetGradeMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeMasterBt")); 
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			sb.Length = 0;
		}
	}
	
	
	//고위임원
	public void OnChangeGrade_Elder() {
		if(SelectedUserInfo.gUserInfo.GuildGrade == GuildUserInfo.EGrade.Elder) { return; }

		int elderCount = 0;
		for(int i = 0; i < SortMemberList.Count; i++) {
			if(SortMemberList[i].GuildGrade == GuildUserInfo.EGrade.Elder) {
				elderCount ++;
			}
		}

		if(elderCount >= 10) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildElderMax"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		sb.AppendFormat(Localization.Get("GuildSetGradeMessage2"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeElderBt")); 
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnConfirmChangeElder, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		sb.Length = 0;
		PopupVisitUser.SetActive(false);
	}
	
	void OnConfirmChangeElder(bool bResult) {
		if(bResult == true) {
			WebProtocol_GuildChangeElder proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildChangeElder)) as WebProtocol_GuildChangeElder;
			if(proto != null) {
				proto.targetUserUID = SelectedUserInfo.gUserInfo.fInfo.UID;
				proto.Request(this.AckChangeElder, this.AckChangeElder);
			}
		}
	}
	
	/// <summary>
	/// Only the selected row is updated, and the account grade is left as it is.
	/// </summary>
	void AckChangeElder(int iErrorCode) {
		if(iErrorCode == 0) {
			SelectedUserInfo.ChangeGrade(GuildUserInfo.EGrade.Elder);
			sb.AppendFormat(Localization.Get("GuildSetGradeMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeElderBt")); 
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			sb.Length = 0;
		}
	}
	
	//원단원
	public void OnChangeGrade_Member() {
		if(SelectedUserInfo.gUserInfo.GuildGrade == GuildUserInfo.EGrade.Normal) { return; }
		
		sb.AppendFormat(Localization.Get("GuildSetGradeMessage2"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeMember")); 
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnConfirmChangeMember, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		sb.Length = 0;
		PopupVisitUser.SetActive(false);
	}
	
	void OnConfirmChangeMember(bool bResult) {
		if(bResult == true) {
			WebProtocol_GuildChangeMember proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildChangeMember)) as WebProtocol_GuildChangeMember;
			if(proto != null) {
				proto.targetUserUID = SelectedUserInfo.gUserInfo.fInfo.UID;
				proto.Request(this.AckChangeMember, this.AckChangeMember);
			}
		}
	}
	
	void AckChangeMember(int iErrorCode) {
		if(iErrorCode == 0) {
			SelectedUserInfo.ChangeGrade(GuildUserInfo.EGrade.Normal);
			sb.AppendFormat(Localization.Get("GuildSetGradeMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeMember")); 
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			sb.Length = 0;
		}
	}
	
	//강퇴!!
	public void OnClickBanGuild() {
		if(string.Compare(Singleton<AccountInfo>.instance.Account.NickName, SelectedUserInfo.gUserInfo.fInfo.NickName) == 0) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoCanTaketoSelf"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

        //공성전이 벌어지는 시간에는 탈퇴 불가.
        if(Singleton<AccountInfo>.instance.IsDominionModeDay() == true) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorRaidTimeNotOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        sb.AppendFormat(Localization.Get("GuildBanMessage2"), SelectedUserInfo.gUserInfo.fInfo.NickName); 
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnConfirmBan, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		sb.Length = 0;
		PopupVisitUser.SetActive(false);
	}
	
	void OnConfirmBan(bool bResult) {
		if(bResult == true) {
			WebProtocol_GuildKickUser proto = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildKickUser)) as WebProtocol_GuildKickUser;
			if(proto != null) {
				proto.targetUserUID = SelectedUserInfo.gUserInfo.fInfo.UID;
				proto.Request(this.AckGuildKickUser, this.AckGuildKickUser);
			}
		}
	}
	
	/// <summary>
	/// On success the member is removed from both the guild record and the sorted data. The rows
	/// are then rebound from index 0, so every row below the removed member shifts up by one.
	/// </summary>
	void AckGuildKickUser(int iErrorCode) {
		if(iErrorCode == 0) {
			sb.AppendFormat(Localization.Get("GuildBanMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName); 
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			sb.Length = 0;
			
			foreach(KeyValuePair<string, GuildUserInfo> pair in MyGuildInfo.userList) {
				if(pair.Value.fInfo.UID == SelectedUserInfo.gUserInfo.fInfo.UID) {
					// The loop breaks right after Remove, so the dictionary's enumerator is never
					// advanced after the change.
					MyGuildInfo.userList.Remove(pair.Key);
					break;
				}
			}
			
			for(int i = 0; i < SortMemberList.Count; i++) {
				if(SortMemberList[i].fInfo.UID == SelectedUserInfo.gUserInfo.fInfo.UID) {
					SortMemberList.RemoveAt(i);
					break;
				}
			}
			
            // For example, with 12 members and 10 rows, a kick leaves MaxCount at 11 and 10 rows,
            // and those rows are rebound to the first 10 remaining members.
            RefreshUserList();
            
			
			UserListGrid.Reposition();
			// Repositioning and clamping stop the scroll view from resting past the shortened
			// list.
			PnUserList.RestrictWithinBounds(false);
			SelectedUserInfo = null;
		}
	}
	
	/// <summary>
	/// Each second it computes remaining = MaxCool − (serverTime − LastGiveTime). For example, a
	/// one-hour cooldown with 20 min 10 s elapsed shows 0, 39, 50. Hours leaves out days, which is
	/// fine because the longest window is six hours. At zero or below it hides the label and
	/// enables the buttons.
	/// </summary>
	IEnumerator UpdateHeartCool() {
        if(MaxCool == TimeSpan.Zero) {
            yield break;
        }
        
        TimeSpan span = TimeSpan.Zero;
        LbGuildHeartTime.gameObject.SetActive(true);
        while(true) {            
            span = Singleton<AccountInfo>.instance.serverTime.Subtract(LastGiveTime);
            span = MaxCool.Subtract(span);
            if(span <= TimeSpan.Zero) {
                LbGuildHeartTime.gameObject.SetActive(false);
                ActiveHeartButton(true);
                yield break;
            }

            ActiveHeartButton(false);
            sb.AppendFormat(Localization.Get("GuildHeartTime"), span.Hours, span.Minutes, span.Seconds);
            LbGuildHeartTime.text = sb.ToString();
            sb.Length = 0;
            yield return new WaitForSeconds(1);
        }
    }
    
    /// <summary>
    /// Runs on close. It returns early if Init has not run yet. Otherwise it resets the scroll,
    /// trims or creates children down or up to min(10, member count), deactivates them all and
    /// empties the member data. Reset keeps the resulting GeneratedCount when it is nonzero.
    /// </summary>
    void InitGrid() {
        GuildUserList.Clear();

        if(TrUserListGrid == null || TrPnUserList == null) {
            return;
        }

        PnUserList.ResetPosition();
        GeneratedCount = Mathf.Min(GenerateWhenRemainNum, SortMemberList.Count);

        if(TrUserListGrid.childCount != GeneratedCount) {
            if(TrUserListGrid.childCount > GeneratedCount) {
                while(TrUserListGrid.childCount != GeneratedCount) {
                    DestroyImmediate(TrUserListGrid.GetChild(TrUserListGrid.childCount - 1).gameObject);
                }
            } else {
                while(TrUserListGrid.childCount != GeneratedCount) {
                    GameObject tempObject = Instantiate(Resources.Load("Prefabs/UI/UIGuildUserItem"), Vector3.zero, Quaternion.identity) as GameObject;
                    Transform tr = tempObject.transform;

                    tr.parent = TrUserListGrid;

                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    // Each new row's Init receives this popup's GameObject.
                    tempObject.SendMessage("Init", base.gameObject);
                }
            }
        }
        
        for(int i = 0; i < TrUserListGrid.childCount; i++) {
            TrUserListGrid.GetChild(i).gameObject.SetActive(false);
        }

        UserListGrid.repositionNow = true;

        
        // Cleared last, because the row count above still needed the old member count.
        SortMemberList.Clear();
    }

    /// <summary>
    /// Adds or destroys children until there are iNeedCount. Only the newly created children, at
    /// indices from prevChild up, are bound to SortMemberList[i] and added to GuildUserList.
    /// iNeedCount must not exceed SortMemberList.Count, or the binding indexes past the end.
    /// </summary>
    void MatchChildCount(int iNeedCount) {
        int prevChild = UserListGrid.transform.childCount;


        if(UserListGrid.transform.childCount != iNeedCount) {
            if(UserListGrid.transform.childCount > iNeedCount) {
                while(UserListGrid.transform.childCount != iNeedCount) {
                    DestroyImmediate(UserListGrid.transform.GetChild(UserListGrid.transform.childCount - 1).gameObject);
                }
            } else {
                while(UserListGrid.transform.childCount != iNeedCount) {
                    GameObject tempObject = Instantiate(Resources.Load("Prefabs/UI/UIGuildUserItem"), Vector3.zero, Quaternion.identity) as GameObject;
                    Transform tr = tempObject.transform;

                    tr.parent = UserListGrid.transform;

                    tr.localPosition = Vector3.zero;
                    tr.localRotation = Quaternion.identity;
                    tr.localScale = Vector3.one;
                    tempObject.SendMessage("Init", base.gameObject);                    
                }
            }
        }

        //이전 로드된 값보다 이전 개수가 많으면 재정렬 할것이 없다.
        if(prevChild >= UserListGrid.transform.childCount) {
            return;
        }

        for(int i = prevChild; i < UserListGrid.transform.childCount; i++) {
            UIGuildUserInfo gUserInfoItem = UserListGrid.transform.GetChild(i).gameObject.GetComponent<UIGuildUserInfo>();
            gUserInfoItem.SetData(SortMemberList[i], GuildUID, i, MyGuildInfo.GuildRaidMaxJoinCount);
            GuildUserList.Add(gUserInfoItem);
        }

        UserListGrid.repositionNow = true;
    }

    /// <summary>
    /// Adds rows when fewer than 10 remain below the view and some members have no row yet. For
    /// example, with MaxCount 23, 20 rows and 4 remaining, the count becomes 25, is capped to 23,
    /// and 3 rows are created.
    /// </summary>
    void GenerateChunk() {
        if(GetRemainObjectCount() < GenerateWhenRemainNum && GeneratedCount < MaxCount) {            
            GeneratedCount += GenerateChunkCount;
            if(MaxCount < GeneratedCount) {
                GeneratedCount = MaxCount;
            }            
            MatchChildCount(GeneratedCount);
        }
    }

    /// <summary>
    /// Checks every 0.1 seconds whether more rows are needed, for as long as the coroutine runs.
    /// </summary>
    IEnumerator Tick() {
        while(true) {
            GenerateChunk();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Sets MaxCount and starts at 10 rows when GeneratedCount is zero, capped at the member count.
    /// When no rows are listed yet, every child is reactivated and bound in order, which restores
    /// rows that InitGrid deactivated.
    /// </summary>
    void Reset() {
        MaxCount = SortMemberList.Count;
        if(GeneratedCount == 0) {
            GeneratedCount = GenerateWhenRemainNum;
        }
        if(GeneratedCount > MaxCount) {
            GeneratedCount = MaxCount;
        }        
        MatchChildCount(GeneratedCount);

        if(GuildUserList.Count == 0) {
            for(int i = 0; i < UserListGrid.transform.childCount; i++) {
                UIGuildUserInfo gUserInfoItem = UserListGrid.transform.GetChild(i).gameObject.GetComponent<UIGuildUserInfo>();
                if(gUserInfoItem.gameObject.activeSelf == false) {
                    gUserInfoItem.gameObject.SetActive(true);
                }
                
                gUserInfoItem.SetData(SortMemberList[i], GuildUID, i, MyGuildInfo.GuildRaidMaxJoinCount);
                GuildUserList.Add(gUserInfoItem);
            }
        }
    }

    /// <summary>
    /// Rebinding in Reset happens only when GuildUserList is empty, so it is cleared first.
    /// </summary>
    void RefreshUserList() {
        GuildUserList.Clear();
        Reset();
    }

	/// <summary>
	/// Returns how far through the hidden content the view has scrolled: 0 at the top and 1 at the
	/// end. Despite their names, "size" holds the content's lower corner and "min" its upper
	/// corner. Soft clipping widens both by the softness.
	/// </summary>
	float CalcScrollPercent() {
        Bounds b = PnUserList.bounds;
        Vector2 size = b.min;
        Vector2 min = b.max;

        if(PnUserList.panel.clipping == UIDrawCall.Clipping.SoftClip) {
            Vector2 soft = PnUserList.panel.clipSoftness;
            size -= soft;
            min += soft;
        }

        Vector4 clip = PnUserList.panel.finalClipRegion;
        float hExt = clip.w * 0.5f;
        // "top" is the content below the clip's lower edge and "bottom" the content above its
        // upper edge, both divided by content height. For example, 300 hidden above and 500 below
        // give 0.3 / 0.8 = 0.375. When nothing is hidden, the result is 0.
        float top = (clip.y - hExt) - size.y;
        float bottom = min.y - hExt - clip.y;
        float totalSize = min.y - size.y;

        top = Mathf.Clamp01(top / totalSize);
        bottom = Mathf.Clamp01(bottom / totalSize);

        float sum = top + bottom;
        float val = sum > 0.001f ? 1f - top / sum : 0f;
        return val;
    }

	int GetRemainObjectCount() {
        float Percent = CalcScrollPercent();
        // Rows still below the current scroll position. For example, 20 rows at 0.6 give 20 − 12 =
        // 8, which is below the threshold of 10, so GenerateChunk grows the list.
        int remainObjectCount = GeneratedCount - Mathf.FloorToInt(GeneratedCount * Percent);
        return remainObjectCount;
    }

    /// <summary>
    /// The grid and member data are cleared before the base close runs.
    /// </summary>
    public override void CloseWindow(bool bConfirm = true) {
        InitGrid();
        base.CloseWindow(bConfirm);
    }

    /// <summary>
    /// Each button's isEnabled is written only when it changes, since UpdateHeartCool calls this
    /// every second.
    /// </summary>
    void ActiveHeartButton(bool bActive) {
        if(BtSendHeart2.isEnabled != bActive) {
            BtSendHeart2.isEnabled = bActive;
        }

        if(BtSendHeart10.isEnabled != bActive) {
            BtSendHeart10.isEnabled = bActive;
        }

        if(BtSendHeart20.isEnabled != bActive) {
            BtSendHeart20.isEnabled = bActive;
        }
    }

	/// <summary>
	/// Runs when the join-complete box closes, whatever the result. It closes this popup and opens
	/// the player's own guild info through the lobby controller.
	/// </summary>
	void MessageBox_GuildJoinComplete(bool bResult) {
		CloseWindow();

        MainLobbyController MainLobbyCtrl =  GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
        if(MainLobbyCtrl != null) {
            MainLobbyCtrl.guild.OnClickMyGuildInfo();
        }
    }

    public void OnClickClose() {
        CloseWindow();
		// The dominion-mode close button is hidden again for the next open.
		BtWindowClose.gameObject.SetActive(false);
    }

    /// <summary>
    /// Updates only the header labels, from the account's own guild and only if the account has
    /// one. It does not rebuild the member list.
    /// </summary>
    public void RefreshGuildData() {
        if(Singleton<AccountInfo>.instance.Account.HasGuild()) {
            UpdateGuildInfo(Singleton<AccountInfo>.instance.Guild);
        }
    }
}
