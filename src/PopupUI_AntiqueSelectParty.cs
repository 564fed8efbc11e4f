/*
 * Drives a lobby popup where the player picks one of their own heroes, up to two friend or guild
 * heroes, and two of the hero's special skills before entering a battle map. Tab 0 rebuilds the
 * filtered, sorted list of the player's eligible heroes, and tab 1 rebuilds the list of eligible
 * friends; the scrolling lists fill rows through the Notify callbacks. Selections are kept in
 * SelectedHeroUID, SelectedFriend and the static SelectedSkillIndex/SkillArrayIdx, and
 * AccountInfo.antiqueSelHeroUID remembers the hero between openings. Viewing the party first asks
 * the server for friend data, and entering sets up the scene data before asking the server to
 * start and then loading the "Loading" level.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PopupUI_AntiqueSelectParty : Singleton_PrefabUI<PopupUI_AntiqueSelectParty> {
	/// <summary>
	/// Friend cooldown length in hours, added to a friend's LastRelicTakeTime to get when that
	/// friend becomes usable again.
	/// </summary>
	private const		int		ANTIQUE_COOL		= 2;
	private	MainLobbyController		MainCtrl;
	
	public	int					SelectedMapIndex;

	private	UIButton_Tab		ButtonTabs;
	private	int					SelTabIdx;
	
	private Transform			Panel_Left;
	private FormationButton		FB;
	
	private UIDraggablePanelEx	Panel_FriendList = null;
	private	UIGrid				FriendsGrid;
	private UIDraggablePanelEx	Panel_HeroList = null;
	private	UIGrid				HeroGrid;
	
	private	GameObject			Panel_Right;
	
	public string				SelectedHeroUID;
	private	GameObject			BtHeroInfo;

	private Vector3				vTest = new Vector3(0, 800, 0);

	private	List<HeroInfo>		ViewHeros = new List<HeroInfo>();
	
	private Dictionary<string, FriendInfo>		Friends = new Dictionary<string, FriendInfo>();
	private List<FriendInfo>	ViewFriends = new List<FriendInfo>();

	private UISprite[]			SpFriendHero = new UISprite[2];
	/// <summary>
	/// UIDs of the two chosen friends; an empty string marks a free slot.
	/// </summary>
	public	string[]			SelectedFriend = new string[2];
	
	private GameObject			PnPartyView;
	private FormationButton[]	PartyFB = new FormationButton[3];
	
	private	UISprite[]			SkillSet = new UISprite[6];
	private	TooltipWithTitle	ToolTip;
	private	GameObject			SkillParent;
	private	GameObject[]		SkillSelect = new GameObject[2];
	/// <summary>
	/// Toggled on each new skill pick; as a bool, its GetHashCode is 0 for false and 1 for true, so
	/// it chooses which of the two selection slots is replaced.
	/// </summary>
	private	bool				SelCount;
	
	/// <summary>
	/// Encrypted skill ids for the six slots of the selected hero's special skill set, in table
	/// order.
	/// </summary>
	private	string[]			SkillIndex = new string[6];
	
	/// <summary>
	/// Static, so the two chosen skills stay set across openings of the popup.
	/// </summary>
	public	static string[]		SelectedSkillIndex = new string[2];
	
	/// <summary>
	/// Slot positions (0–5) of the two chosen skills in SkillIndex; static like SelectedSkillIndex.
	/// </summary>
	private	static int[]		SkillArrayIdx = new int[2];

	private	StringBuilder		sb = new StringBuilder();
	
	/// <summary>
	/// Attaches the popup under the UI camera at the origin with unit scale, caches its child
	/// widgets by path, and hides the skill set and the party confirm view until they are filled.
	/// </summary>
	public override void Init() {
		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
		
		GameObject mainCameraGO = GameObject.FindGameObjectWithTag("UICamera");
		gameObject.transform.parent = mainCameraGO.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		
		Transform anchorCenter = transform.FindChild("Anchor_Center/PnRoot");
		
		Panel_Left = anchorCenter.FindChild("Panel_Left");
		BtHeroInfo = Panel_Left.FindChild("BtHeroInfo").gameObject;
		FB = Panel_Left.FindChild("Formation/Panel/Formation").GetComponent<FormationButton>();
		SpFriendHero[0] = Panel_Left.FindChild("Formation/Panel/FriendFormation/SP_HeroItem01").GetComponent<UISprite>();
		SpFriendHero[0].spriteName = string.Empty;
		SpFriendHero[1] = Panel_Left.FindChild("Formation/Panel/FriendFormation/SP_HeroItem02").GetComponent<UISprite>();
		SpFriendHero[1].spriteName = string.Empty;
		
		Panel_Right = anchorCenter.FindChild("Panel_Right").gameObject;
		ButtonTabs = Panel_Right.transform.FindChild("ButtonTabs").GetComponent<UIButton_Tab>();
		ButtonTabs.Init(0, false);
		
		Panel_FriendList = Panel_Right.transform.FindChild("Panel_FriendList").GetComponent<UIDraggablePanelEx>();
		FriendsGrid = Panel_FriendList.transform.FindChild("Grid").GetComponent<UIGrid>();
		
		Panel_HeroList = Panel_Right.transform.FindChild("Panel_HeroList").GetComponent<UIDraggablePanelEx>();
		HeroGrid = Panel_HeroList.transform.FindChild("Grid").GetComponent<UIGrid>();
		
		ToolTip = anchorCenter.FindChild("Panel_ToolTip").GetComponent<TooltipWithTitle>();
		SkillParent = Panel_Left.FindChild("Formation/Panel/SkillSet").gameObject;
		SkillSet[0] = SkillParent.transform.FindChild("Skill01").GetComponent<UISprite>();
		SkillSet[1] = SkillParent.transform.FindChild("Skill02").GetComponent<UISprite>();
		SkillSet[2] = SkillParent.transform.FindChild("Skill03").GetComponent<UISprite>();
		SkillSet[3] = SkillParent.transform.FindChild("Skill04").GetComponent<UISprite>();
		SkillSet[4] = SkillParent.transform.FindChild("Skill05").GetComponent<UISprite>();
		SkillSet[5] = SkillParent.transform.FindChild("Skill06").GetComponent<UISprite>();
		
		SkillSelect[0] = SkillParent.transform.FindChild("SpLine1").gameObject;
		SkillSelect[1] = SkillParent.transform.FindChild("SpLine2").gameObject;
		
		SkillParent.SetActive(false);
		
		PnPartyView = anchorCenter.FindChild("PnPartyConfirmView").gameObject;
		for (int i=0; i<PartyFB.Length; ++i) {
			// Builds "Formation_1" to "Formation_3"; the builder is cleared after each use so the
			// paths do not run together.
			sb.AppendFormat("BattleResultParty/Formation/Formation_{0}", i + 1);
			PartyFB[i] = PnPartyView.transform.FindChild( sb.ToString() ).GetComponent<FormationButton>();
			sb.Length = 0;
		}
		
		// Both static slot indices start at 0, so the second one is moved to slot 1 to keep the
		// two selection marks on different skills.
		if (SkillArrayIdx[0] == SkillArrayIdx[1]) {
			SkillArrayIdx[1] = 1;
		}
		
		PnPartyView.SetActive(false);
	}
	
	/// <summary>
	/// The back key closes the party confirm view first if it is open, and only otherwise closes
	/// the whole popup.
	/// </summary>
	public override void PressBackKey()
	{
		if (PnPartyView.activeSelf) {
			OnCloseViewParty();
		} else {
			OnClickClose();
		}
	}

	/// <summary>
	/// Clears the hero and friend choices, shows the popup and forces the first tab.
	/// </summary>
	public void	OpenPopupWindow(ResultDelegate rd = null)
	{
		SelectedHeroUID = string.Empty;
		for (int i=0; i<SelectedFriend.Length; ++i) {
			SelectedFriend[i] = string.Empty;
		}

		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		ButtonTabs.ForceClickTab(0);
	}
	
	/// <summary>
	/// Remembers the active tab so ResultViewOption can rebuild the same list after the filter
	/// options change.
	/// </summary>
	public void OnClickTabAntique(int TabIdx, int OldTabIdx)
	{
		SelTabIdx = TabIdx;
		switch (TabIdx) {
		case 0:
			UpdateMyUnitList();
			
			break;
		case 1:
			UpdateFriendList();
			
			break;
		}
	}
	
	/// <summary>
	/// Resets every selection, including the static chosen skills, to an empty or "0" state, hides
	/// the skill set and drops the cached lists before closing.
	/// </summary>
	public void OnClickClose()
	{
		SpFriendHero[0].spriteName = string.Empty;
		SpFriendHero[1].spriteName = string.Empty;
		SelectedHeroUID = string.Empty;
		for (int i=0; i<SelectedFriend.Length; ++i) {
			SelectedFriend[i] = string.Empty;
		}
		
		FB.SetHeroInfo(null);
		for (int i=0; i<SkillIndex.Length; ++i) {
			SkillIndex[i] = "0";
		}
		for (int i=0; i < SelectedSkillIndex.Length; ++i) {
			SelectedSkillIndex[i] = "0";
		}
		
		SkillParent.SetActive(false);
		
		ViewFriends.Clear();
		ViewHeros.Clear();
		
		CloseWindow();
	}
	
	public void OnClickEnter()
	{
		// Integer division takes the thousands part of the map index; for example 5003 / 1000 = 5
		// passes, while 4003 gives 4 and returns without doing anything.
		int mode = SelectedMapIndex / 1000;
		if (mode != 5)
			return;
		
		ResMap data = ResouceManager.instance.GetResMap(SelectedMapIndex);
		if (data == null) {
			return;
		}
		
		Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");// 입장 버튼
		
		// Spawn, map and loading data are set before the request, so the loading scene can use
		// them once the server accepts.
		Singleton<SpawnManager>.instance.SetSpawnData(data.SpawnIndex);
		SceneController.SetMapInfo(data, SceneController.EBattleMode.Antique);
		LoadingController.SetLoadSceneInfo(data);
		
		WebProtocol_AntiqueStart proto = (WebProtocol_AntiqueStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueStart));
		if (proto != null) {
			// The same callback handles success and failure; only error code 0 goes on to load the
			// scene.
			proto.Request(AckAntiqueStart, AckAntiqueStart);
		}
	}
	
	private void AckAntiqueStart(int iErrorCode)
	{
		if (iErrorCode == 0) {
			CompletedFadeOut();
		}
	}

	private void CompletedFadeOut()
	{
		Application.LoadLevel("Loading");
	}
	
	/// <summary>
	/// Decrypts and parses the slot's skill id, and shows its name, cooldown and description in a
	/// tooltip parented to that slot's sprite and raised by half the sprite's height.
	/// </summary>
	private void ShowSkillTooltip(int SkillSlot)
	{
		int SkillID = int.Parse(Utility.AES.AESDecrypt128(SkillIndex[SkillSlot]));
		if (SkillID <= 0)
			return;
		
		ResSkill sData = ResouceManager.instance.GetResSkill(SkillID);
		
		if (sData == null)
			return;
		
		string strTitle = string.Format(Localization.Get("TooltipTitleSkill"), sData.Name, sData.CoolTime);
		
		string strInfo = sData.Desc;
		
		Vector3 localPos = Vector3.zero;
		localPos.y = SkillSet[SkillSlot].height / 2;
		
		ToolTip.gameObject.transform.parent = SkillSet[SkillSlot].transform;
		ToolTip.gameObject.transform.localPosition = localPos;
		ToolTip.gameObject.transform.localRotation = Quaternion.identity;
		ToolTip.gameObject.transform.localScale = Vector3.one;

		ToolTip.ShowTooltip(strTitle, strInfo, 3.0f, 4.0F);
	}
	
	/// <summary>
	/// Always shows the tooltip; if this skill is already one of the two chosen, nothing else
	/// changes.
	/// </summary>
	public void OnClickSkill(GameObject go)
	{
		UIButtonTabIndex uit = go.GetComponent<UIButtonTabIndex>();
		
		ShowSkillTooltip(uit.TabIndex);
		
		for (int i=0; i < SelectedSkillIndex.Length; ++i) {
			if (SelectedSkillIndex[i] == SkillIndex[uit.TabIndex]) {
				return;
			}
		}
		
		// After UpdateMyWindow sets SelCount to true, the first new pick flips it to false and
		// fills slot 0, the next fills slot 1, and further picks keep alternating.
		SelCount = !SelCount;
		
		SelectedSkillIndex[SelCount.GetHashCode()] = SkillIndex[uit.TabIndex];
		SkillArrayIdx[SelCount.GetHashCode()] = uit.TabIndex;
		
		SkillSelect[ SelCount.GetHashCode() ].transform.localPosition = go.transform.localPosition; 
	}
	
	/// <summary>
	/// A hero qualifies if it is not enchant-only and is either an immortal warrior, or has level
	/// 30+ and grade 4+; for example level 30 grade 4 passes, level 29 grade 5 does not.
	/// </summary>
	private void		UpdateMyUnitList()
	{
		ViewHeros.Clear();
		foreach (var pair in Singleton<AccountInfo>.instance.heroes)
		{
			bool isAntiqueHero = false;
			if (pair.Value.IsImmortalWarrior && pair.Value.IsOnlyEnchant == false) {
				isAntiqueHero = true;
			}
			if (pair.Value.Level > 29 && pair.Value.Grade > 3 && pair.Value.IsOnlyEnchant == false) {
				isAntiqueHero = true;
			}
			
			if (isAntiqueHero) {
				ViewHeros.Add(pair.Value);
			}
		}
		
		if (ViewHeros.Count > 0) {
			Panel_FriendList.gameObject.SetActive(false);
			Panel_HeroList.gameObject.SetActive(true);
			
			ViewHeros.Sort(HeroSortDelegate);

			Panel_HeroList.DisableSpring();
			Panel_HeroList.Init(ViewHeros.Count, NotifyUpdateHero, NotifyCreateHero);

			// With no remembered hero, the first hero after sorting becomes the default choice.
			if (string.IsNullOrEmpty(Singleton<AccountInfo>.instance.antiqueSelHeroUID)) {
				Singleton<AccountInfo>.instance.antiqueSelHeroUID = ViewHeros[0].UID;
			}

			SelectedHeroUID = Singleton<AccountInfo>.instance.antiqueSelHeroUID;
			UpdateMyWindow();
		} else {
			// With no eligible hero the popup closes and a message box explains why.
			CloseWindow();
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				Localization.Get("ErrorEmptyAntiqueHero"),
				null,
				null,
				null,
				null
			);
		}
	}
	
	/// <summary>
	/// Orders the remembered hero first, then higher grade, transcend, level and enchant, and
	/// finally hero name ascending.
	/// </summary>
	private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		if (h1.UID == h2.UID) {
			return 0;
		}
		
		if (h1.UID == Singleton<AccountInfo>.instance.antiqueSelHeroUID) {
			return -1;
		}
		if (h2.UID == Singleton<AccountInfo>.instance.antiqueSelHeroUID) {
			return 1;
		}
		
		if (h1.Grade > h2.Grade) {
			return -1;
		} else if (h1.Grade < h2.Grade) {
			return 1;
		}

		if (h1.Transcend > h2.Transcend) {
			return -1;
		} else if (h1.Transcend < h2.Transcend) {
			return 1;
		}
		
		if (h1.Level > h2.Level) {
			return -1;
		} else if (h1.Level < h2.Level) {
			return 1;
		}
		
		if (h1.Enchant > h2.Enchant) {
			return -1;
		} else if (h1.Enchant < h2.Enchant) {
			return 1;
		}
		
		ResCreature hData1 = ResouceManager.instance.GetRes( h1.ResID );
		ResCreature hData2 = ResouceManager.instance.GetRes( h2.ResID );
		return string.Compare(hData1.GetHeroName(h1.Transcend), hData2.GetHeroName(h2.Transcend));
	}
	
	/// <summary>
	/// Merges guild members into Friends, skipping the player's own account and any UID already
	/// added from the friend list.
	/// </summary>
	private void		GetGuildFriend()
	{
		foreach (var pair in Singleton<AccountInfo>.instance.Guild.userList)
		{
			FriendInfo friend = pair.Value.fInfo;
			if (friend.UID == Singleton<AccountInfo>.instance.Account.UID) {
				continue;
			}
			
			if (!Friends.ContainsKey(friend.UID))
			{
				Friends.Add(friend.UID, friend);
			}
		}
	}
	
	/// <summary>
	/// Gathers friends and guild members into Friends without duplicates, filters and sorts them
	/// into ViewFriends, and clears Friends so each rebuild starts fresh.
	/// </summary>
	private void UpdateFriendList()
	{
		Panel_HeroList.gameObject.SetActive(false);
		Panel_FriendList.gameObject.SetActive(true);
		
		foreach (var pair in Singleton<AccountInfo>.instance.friends)
		{
			if (!Friends.ContainsKey(pair.Value.UID))
			{
				Friends.Add(pair.Value.UID, pair.Value);
			}
		}
		
		GetGuildFriend();
		
		ViewFriends.Clear();
		foreach (var pair in Friends)
		{
			// Filtering
			bool bInclude = false;
			// Grade 11 and above always passes; below it a friend needs hero level 30+ and grade
			// 4+.
			if (pair.Value.HeroGrade >= 11) {	// Immortal Warrior
				bInclude = true;
			} else {
				if (pair.Value.HeroLevel <= 29 || pair.Value.HeroGrade <= 3)
					continue;
				
				bInclude = true;
			}
			
			if (bInclude) {
				// Already chosen friends stay in the list even when the view options would hide
				// them, so they can still be seen and deselected.
				if (SelectedFriend[0] == pair.Value.UID
					|| SelectedFriend[1] == pair.Value.UID
					||	!Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.FilterFriend(pair.Value)
				) {
					ViewFriends.Add(pair.Value);
				}
			}
		}
		
		Friends.Clear();
		ViewFriends.Sort(FriendSortDelegate);
		
		Panel_FriendList.DisableSpring();
		Panel_FriendList.Init(ViewFriends.Count, NotifyUpdateFriend, NotifyCreateFriend);
	}
	
	/// <summary>
	/// Friends whose cooldown has run out come before those still cooling; among those still
	/// cooling, less remaining time comes first. Ties then favour the chosen friends, then higher
	/// grade, transcend, level and enchant.
	/// </summary>
	private int FriendSortDelegate(FriendInfo h1, FriendInfo h2)
	{
		if (h1.UID == h2.UID) {
			return 0;
		}
		
		System.TimeSpan tHero1 = System.TimeSpan.Zero;
		System.TimeSpan tHero2 = System.TimeSpan.Zero;
		System.DateTime dt;
		// Remaining time = take time + 2 hours − server time; for example, taken at 10:00 with the
		// server at 11:30 leaves 0.5 hours.
		if (System.DateTime.TryParse(h1.LastRelicTakeTime, out dt)) {
			tHero1 = dt.AddHours(ANTIQUE_COOL) - Singleton<AccountInfo>.instance.serverTime;
		} else {
			// An unparsable take time counts as a full 2-hour cooldown, so such friends sort with
			// those still cooling.
			tHero1 = new System.TimeSpan(ANTIQUE_COOL, 0, 0);
		}
		if (System.DateTime.TryParse(h2.LastRelicTakeTime, out dt)) {
			tHero2 = dt.AddHours(ANTIQUE_COOL) - Singleton<AccountInfo>.instance.serverTime;
		} else {
			tHero2 = new System.TimeSpan(ANTIQUE_COOL, 0, 0);
		}
		
		if (tHero1.TotalHours > 0 && tHero2.TotalHours > 0) {
			if (tHero1.TotalHours > tHero2.TotalHours) {
				return 1;
			} else {
				return -1;
			}
		} else if (tHero1.TotalHours > 0 && tHero2.TotalHours <= 0) {
			return 1;
		} else if (tHero1.TotalHours <= 0 && tHero2.TotalHours > 0) {
			return -1;
		}
		
		if (SelectedFriend[0] == h1.UID) {
			return -1;
		}
		if (SelectedFriend[0] == h2.UID) {
			return 1;
		}
		if (SelectedFriend[1] == h1.UID) {
			return -1;
		}
		if (SelectedFriend[1] == h2.UID) {
			return 1;
		}

		if (h1.HeroGrade > h2.HeroGrade) {
			return -1;
		} else if (h1.HeroGrade < h2.HeroGrade) {
			return 1;
		}
		
		if (h1.HeroTranscend > h2.HeroTranscend) {
			return -1;
		} else if (h1.HeroTranscend < h2.HeroTranscend) {
			return 1;
		}
		
		if (h1.HeroLevel > h2.HeroLevel) {
			return -1;
		} else if (h1.HeroLevel < h2.HeroLevel) {
			return 1;
		}
		
		if (h1.HeroEnchant > h2.HeroEnchant) {
			return -1;
		} else if (h1.HeroEnchant < h2.HeroEnchant) {
			return 1;
		}

		return 0;
	}
	
	/// <summary>
	/// A click on a chosen friend frees that slot; otherwise the friend fills the first empty slot;
	/// with both slots full the oldest is dropped, so [A, B] plus C becomes [B, C].
	/// </summary>
	private		void	SetSelectedFriend(GameObject Selected)
	{
		if (Selected == null)
			return;
		
		FriendElement_SelectPartyAndFriend uiFri = Selected.GetComponent<FriendElement_SelectPartyAndFriend>();
		string SelectedFriendUID = uiFri.UID;

		for (int i=0; i < SelectedFriend.Length; ++i) {
			if (SelectedFriend[i] == SelectedFriendUID) {
				SelectedFriend[i] = string.Empty;
				UpdatePartyWindow();
				return;
			}
		}

		for (int i=0; i < SelectedFriend.Length; ++i) {
			if (string.IsNullOrEmpty(SelectedFriend[i])) {
				SelectedFriend[i] = SelectedFriendUID;
				UpdatePartyWindow();
				return;
			}
		}
		
		SelectedFriend[0] = SelectedFriend[1];
		SelectedFriend[1] = SelectedFriendUID;
		UpdatePartyWindow();
	}
	
	/// <summary>
	/// Clicking the current hero deselects it and hides the hero info button; clicking another hero
	/// selects it.
	/// </summary>
	private		void	SetSelectedMyUnit(GameObject Selected)
	{
		string szSelectedHeroUID = Selected.GetComponent<HeroElement_Select>().UID;
		if (SelectedHeroUID == szSelectedHeroUID) {
			SelectedHeroUID = string.Empty;
			BtHeroInfo.SetActive(false);
		} else {
			SelectedHeroUID = szSelectedHeroUID;
			BtHeroInfo.SetActive(true);
		}

		UpdateMyWindow();
	}
	
	public void OnClick_Friend(GameObject Selected)
	{
		if (Selected == null)
			return;
		
		SetSelectedFriend(Selected);
	}
	
	public void OnClick_Hero(GameObject Selected)
	{
		if (Selected == null)
			return;
		
		SetSelectedMyUnit(Selected);
	}
	
	/// <summary>
	/// Marks the selected row in the visible list, shows the hero in the formation, and loads the
	/// special skill set for that hero's class.
	/// </summary>
	private void		UpdateMyWindow()
	{
		for (int i=0; i < HeroGrid.transform.childCount; ++i) {
			HeroElement_Select uiFri = HeroGrid.transform.GetChild(i).GetComponent<HeroElement_Select>();
			
			if (!uiFri.gameObject.activeSelf) {
				continue;
			}
			
			if (SelectedHeroUID == uiFri.UID) {
				uiFri.SelectFriend(true);
			} else {
				uiFri.SelectFriend(false);
			}
		}
		
		HeroInfo info = Singleton<AccountInfo>.instance.GetHero(SelectedHeroUID);
		FB.SetHeroInfo(info);
		
		// With no hero, the remembered choice is cleared and the skill set is hidden.
		if (info == null) {
			Singleton<AccountInfo>.instance.antiqueSelHeroUID = string.Empty;
			SkillParent.SetActive(false);
			return;
		}
		
		Singleton<AccountInfo>.instance.antiqueSelHeroUID = info.UID;
		ResCreature data = ResouceManager.instance.GetRes(info.ResID);
		
		ResAntiqueSkill aData = null;
		// Immortal warriors use the SoulMaster table and other heroes the Normal table, both
		// looked up by the hero's class.
		if (info.IsImmortalWarrior) {
			aData = ResouceManager.instance.GetResAntiqueSkill(ResAntiqueSkill.ETag.SoulMaster, data.Class);
		} else {
			aData = ResouceManager.instance.GetResAntiqueSkill(ResAntiqueSkill.ETag.Normal, data.Class);
		}
		
		if (aData != null) {
			SkillIndex[0] = aData.encryptedSkillIndex01;
			SkillIndex[1] = aData.encryptedSkillIndex02;
			SkillIndex[2] = aData.encryptedSkillIndex03;
			SkillIndex[3] = aData.encryptedSkillIndex04;
			SkillIndex[4] = aData.encryptedSkillIndex05;
			SkillIndex[5] = aData.encryptedSkillIndex06;
		} else {
			// With no skill table every entry becomes null, so the loop below skips all slots.
			System.Array.Clear(SkillIndex, 0, SkillIndex.Length);
		}
		
		SkillParent.SetActive(true);
		
		int num = 0;
		for (int i=0; i < SkillIndex.Length; ++i) {
			if (string.IsNullOrEmpty(SkillIndex[i])) {
				continue;
			}
			
			ResSkill skillData = ResouceManager.instance.GetResSkill(int.Parse(Utility.AES.AESDecrypt128(SkillIndex[i])));
			if (skillData == null) {
				continue;
			}
			
			if (!SkillSet[i].gameObject.activeSelf) {
				SkillSet[i].gameObject.SetActive(true);
			}
			
			// Icons are packed into the leading sprites using num, so skipped entries leave no
			// gaps, and the sprites from num onward are hidden below.
			SkillSet[num].spriteName = skillData.IconName;
			
			num++;
		}
		
		for (int i=num; i < SkillSet.Length; ++i)
		{
			SkillSet[i].gameObject.SetActive(false);
		}
		
		// Set to true so the next new skill pick flips it to false and replaces slot 0 first.
		SelCount = true;
		
		// Restores the two chosen skills from the static slot indices kept from earlier picks.
		SelectedSkillIndex[0] = SkillIndex[SkillArrayIdx[0]];
		SelectedSkillIndex[1] = SkillIndex[SkillArrayIdx[1]];
		
		SkillSelect[0].transform.localPosition = SkillSet[SkillArrayIdx[0]].transform.localPosition;
		SkillSelect[1].transform.localPosition = SkillSet[SkillArrayIdx[1]].transform.localPosition;
	}
	
	/// <summary>
	/// Shows each chosen friend's hero icon, looked up in ViewFriends; a chosen friend not in the
	/// current list gets an empty icon. Then marks the matching visible rows.
	/// </summary>
	private void		UpdatePartyWindow()
	{
		for (int i=0; i < SpFriendHero.Length; ++i) {
			FriendInfo info = null;
			for (int j=0; j < ViewFriends.Count; ++j) {
				if (SelectedFriend[i] == ViewFriends[j].UID) {
					info = ViewFriends[j];
					break;
				}
			}
			
			if (info != null) {
				ResCreature data = ResouceManager.instance.GetRes(info.HeroResIdx);
				SpFriendHero[i].spriteName = data.IconName;
			}else {
				SpFriendHero[i].spriteName = string.Empty;
			}
		}
		
		for (int i=0; i < FriendsGrid.transform.childCount; ++i) {
			FriendElement_SelectPartyAndFriend uiFri = FriendsGrid.transform.GetChild(i).GetComponent<FriendElement_SelectPartyAndFriend>();
			
			if (!uiFri.gameObject.activeSelf) {
				continue;
			}
			
			bool bFind = false;
			for (int j=0; j < SelectedFriend.Length; ++j) {
				if (SelectedFriend[j] == uiFri.UID) {
					uiFri.SelectFriend(true);
					bFind = true;
					break;
				}
			}
			
			if (!bFind) {
				uiFri.SelectFriend(false);
			}
		}
	}
	
	public void OnClickMonsterInfo()
	{
		ResMap data = ResouceManager.instance.GetResMap(SelectedMapIndex);
		if (data == null) {
			return;
		}

		Singleton_PrefabUI<PopupUI_MonsterInfoView>.instance.OpenWindow(data.MapName, data.SpawnIndex, null);
	}
	
	public void OnClick_ViewOption()
	{
		if (!Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.gameObject.activeSelf) {
			Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.OpenPopupWindow(ResultViewOption);
		}
	}
	
	/// <summary>
	/// Rebuilds the current tab only when the view option popup reports true.
	/// </summary>
	void ResultViewOption(bool bResult)
	{
		if (bResult) {
			OnClickTabAntique(SelTabIdx, SelTabIdx);
		}
	}
	
	public void OnClickViewInfoHero()
	{
		HeroInfo info = Singleton<AccountInfo>.instance.GetHero(SelectedHeroUID);
		
		if (info != null)
			Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.OpenWindow(info);
	}
	
	public void OnClickViewParty()
	{
		// A hero must be chosen before the party can be viewed.
		if (Singleton<AccountInfo>.instance.antiqueSelHeroUID == string.Empty) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				Localization.Get("AntiqueStartErrorNotHero"),
				null,
				null,
				null,
				null
				);
			return;
		}

		// When hero or equipment storage is not full, the request goes out at once; otherwise the
		// message box callbacks decide.
		if (Utility.Game.CheckFullHeroAndItem(MessageBoxCallBack_FullHero, MesssageBoxCallBack_FullEquipment)) {
			RequestGetFriendInfo();
		}
	}

	private void RequestGetFriendInfo()
	{
		WebProtocol_AntiqueFriendInfo reqProto = (WebProtocol_AntiqueFriendInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueFriendInfo));
		
		if (reqProto != null) {
			// Both friend slots are sent as they are, including empty ones.
			reqProto.FriendUID[0] = SelectedFriend[0];
			reqProto.FriendUID[1] = SelectedFriend[1];
			
			reqProto.Request(AckPartyView, AckPartyView);
		}
	}
	
	/// <summary>
	/// On success shows the confirm view: slot 0 gets the player's hero and slots 1–2 get
	/// battleFriends in order, and any leftover slot is cleared. With one battle friend, slot 1 is
	/// filled and slot 2 is cleared.
	/// </summary>
	private void AckPartyView(int iErrorCode)
	{
		if (iErrorCode == 0) {
			PnPartyView.SetActive(true);
			
			HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(SelectedHeroUID);
			PartyFB[0].SetHeroInfo(hInfo);
			
			int i=1;
			for (; i < PartyFB.Length; ++i) {
				if (Singleton<AccountInfo>.instance.battleFriends.Count <= i-1) {
					break;
				}
				PartyFB[i].SetHeroInfo(Singleton<AccountInfo>.instance.battleFriends[i-1].heroInfo);
			}
			
			for (; i < PartyFB.Length; ++i) {
				PartyFB[i].SetHeroInfo(null);
			}
		}
	}
	
	public void OnCloseViewParty()
	{
		PnPartyView.SetActive(false);
	}

	/// <summary>
	/// Confirming continues with the party request; declining closes this popup and opens hero
	/// management.
	/// </summary>
	private void	MessageBoxCallBack_FullHero(bool bResult)
	{
		if (bResult) {
			RequestGetFriendInfo();
		} else {
			if (MainCtrl != null) {
				OnClickClose();
				MainCtrl.ButtonClick_Hero();
			}
		}
	}
	
	/// <summary>
	/// Confirming continues with the party request; declining closes this popup and opens item
	/// management.
	/// </summary>
	private void	MesssageBoxCallBack_FullEquipment(bool bResult)
	{
		if (bResult) {
			RequestGetFriendInfo();
		} else {
			if (MainCtrl != null) {
				OnClickClose();
				MainCtrl.OnClickItemMng();
			}
		}
	}
	
	/// <summary>
	/// Fills a recycled hero row for the given list index and sets its highlight to match the
	/// current selection.
	/// </summary>
	private void NotifyUpdateHero(UIListItem item, int index)
	{
		HeroElement_Select hero = item.Target.GetComponent<HeroElement_Select>();
		if(hero != null)
		{
			hero.SetHeroInfo(ViewHeros[index]);

			if (SelectedHeroUID == ViewHeros[index].UID) {
				hero.SelectFriend(true);
			} else {
				hero.SelectFriend(false);
			}
		}
	}
	
	/// <summary>
	/// Points new hero rows at this popup as their parent UI.
	/// </summary>
	private void NotifyCreateHero(UIListItem item)
	{
		HeroElement_Select hero = item.Target.GetComponent<HeroElement_Select>();
		if(hero != null)
			hero.ParentUI = gameObject;
	}
	
	/// <summary>
	/// Fills a recycled friend row; the remaining cooldown is set only when the take time parses,
	/// and the highlight is reset before checking both selection slots.
	/// </summary>
	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		FriendElement_SelectPartyAndFriend friend = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();
		if (friend != null) {
			friend.SetFriendInfo(ViewFriends[index]);
			
			System.DateTime dt;
			if (System.DateTime.TryParse(ViewFriends[index].LastRelicTakeTime, out dt))
			{
				dt = dt.AddHours(ANTIQUE_COOL);
				System.TimeSpan remainTime = dt.Subtract(Singleton<AccountInfo>.instance.serverTime);
				friend.SetRemainTime(remainTime);
			}
			
			friend.SelectFriend(false);
			for (int i=0; i < SelectedFriend.Length; ++i) {
				if (SelectedFriend[i] == ViewFriends[index].UID) {
					friend.SelectFriend(true);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Points new friend rows at this popup as their parent UI.
	/// </summary>
	private void NotifyCreateFriend(UIListItem item)
	{
		FriendElement_SelectPartyAndFriend friend = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();
		if (friend != null)
			friend.ParentUI = gameObject;
	}
}
