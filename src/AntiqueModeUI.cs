/*
 * Drives the relic lobby screen. Awake looks up every widget by path and must run before OpenUI,
 * which bInitUI guards. OpenUI fills the resource counters, picks the map page and sends the enter
 * request; its reply sets the rollback cost and the ticket timer. SetActiveHeroList builds a
 * filtered, sorted hero list from pooled items. Selecting a hero resolves the current skill for
 * the active tab and passes the next tree level to SetSkillTreeInfo, which fills up to five pooled
 * skill items or shows the MaxSkill panel. The shared sb builder is emptied after every use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public partial class AntiqueModeUI : MonoBehaviour 
{
	MainLobbyController MainCtrl;

	/// <summary>
	/// Stored through a CryptoFloat and read back as an int by START_MAP_INDEX; the page buttons
	/// add it to a page-relative index when looking up map resources.
	/// </summary>
	private CryptoFloat eSTART_MAP_INDEX = new CryptoFloat("AntiqueStartMapIndex");
	public int START_MAP_INDEX { get { return (int) eSTART_MAP_INDEX.value; } set { eSTART_MAP_INDEX.value = value; } }

	/// <summary>
	/// Shared scratch builder: every user appends, reads ToString and then sets Length to 0, so
	/// text from one label never carries into the next.
	/// </summary>
	StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Set while a hero click is being processed and cleared at the end of AckHeroSelect, so a
	/// second click cannot start before the skill view has been refreshed.
	/// </summary>
	bool bLockClickHero = false;
	/// <summary>
	/// Becomes true only at the end of Awake; before that OpenUI does nothing, because the widget
	/// references are still unset.
	/// </summary>
	bool bInitUI = false;

	WebProtocol_AntiqueEnter EnterPtc;

	void Awake()
	{
		// The map base index is set first, so the page buttons have it as soon as the object is
		// awake.
		START_MAP_INDEX = 5001;

		//-----------------------------------
		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

		// Every lookup below uses a fixed child path; if an object is renamed in the prefab,
		// FindChild returns null and the following GetComponent or gameObject access throws.
		PnMakeSkill = transform.FindChild("Anchor_Center/PnMakeSkill").gameObject;
		HeroSkillUI = PnMakeSkill.transform.FindChild("HeroSkillUI").gameObject;
		PnDrag = HeroSkillUI.transform.FindChild("Panel_HeroTable").GetComponent<UIScrollView>();
		HeroTable = PnDrag.transform.FindChild("HeroTable").GetComponent<UITable>();

		Transform trHeroView = PnMakeSkill.transform.FindChild("HeroView");
		SelectHeroGO = trHeroView.FindChild("Top/HeroItemButton").gameObject;
		SelectHeroItem.Init(SelectHeroGO);

		LbHeroSkillDesc = trHeroView.FindChild("Top/LbHeroSkillDesc").GetComponent<UILabel>();

		SkillListParent = trHeroView.FindChild("Bottom").gameObject;
		PnSkill = SkillListParent.transform.FindChild("PnSkill").GetComponent<UIScrollView>();
		SkillGrid = PnSkill.transform.FindChild("SkillGrid").GetComponent<UIGrid>();
		// The skill panel and both popups start hidden, and later code shows them on demand.
		PnMakeSkill.SetActive(false);

		MaxSkill = trHeroView.FindChild("MaxSkill").gameObject;
		SP_RollbackCostType = MaxSkill.transform.FindChild("BtRollbackSkill/CostSprite").GetComponent<UISprite>();
		LB_RollbackCost = MaxSkill.transform.FindChild("BtRollbackSkill/CostLabel").GetComponent<UILabel>();

		SkillOpenUI = transform.FindChild("Anchor_Center/PnSkillOpenResult").gameObject;
		LbOldSkillDesc = SkillOpenUI.transform.FindChild("SpTopBG/Label").GetComponent<UILabel>();
		LbNewSkillDesc = SkillOpenUI.transform.FindChild("SpBottomBG/Label").GetComponent<UILabel>();

		LbDescription = SkillOpenUI.transform.FindChild("LB_Description").GetComponent<UILabel>();
		LbTitle = SkillOpenUI.transform.FindChild("SpTitle/LB_Title").GetComponent<UILabel>();
		SkillOpenUI.SetActive(false);


		PnSkillEnchantBox = transform.FindChild("Anchor_Center/PnSkillEnchantBox").gameObject;
		EffectParent = PnSkillEnchantBox.transform.FindChild("Foreground/SpSkillCostBG");

		LbPowderCost = EffectParent.FindChild("LBPowderPrice").GetComponent<UILabel>();
		LbRelicCost = EffectParent.FindChild("LBRelicPrice").GetComponent<UILabel>();
		// MixMaterial animates these two cost icons and iterates exactly these slots.
		Consumes[0] = EffectParent.FindChild("SpMagicPowder").gameObject;
		Consumes[1] = EffectParent.FindChild("SpRelicPrice").gameObject;
		
		LbEnchantRate = PnSkillEnchantBox.transform.FindChild("Foreground/LbEnchantRate").GetComponent<UILabel>();
		LbBonusRate = PnSkillEnchantBox.transform.FindChild("Foreground/LbBonusRate").GetComponent<UILabel>();
		LbSkillPopupDesc = PnSkillEnchantBox.transform.FindChild("Foreground/Label_Desc").GetComponent<UILabel>();

		EnchantResultDele = null;
		PnSkillEnchantBox.SetActive(false);

		TrViewParent = transform.FindChild("Anchor_Center/PnMapList");

		{
			// Both views get the same page size; they take turns as the visible page and the
			// parked page during slide animations.
			View[0] = TrViewParent.FindChild("UIAntiqueMapInfo01").GetComponent<UIAntiqueMapInfo>();
			View[0].InitUI((int)PAGE_MAP_NUM, this);
			View[1] = TrViewParent.FindChild("UIAntiqueMapInfo02").GetComponent<UIAntiqueMapInfo>();
			View[1].InitUI((int)PAGE_MAP_NUM, this);
		}

		LbAntiqueCount = transform.FindChild("Anchor_Bottom/BottomPanel/LeftSide/LB_AntiqueCount").GetComponent<UILabel>();
		LbMagicPowderCount = transform.FindChild("Anchor_Bottom/BottomPanel/LeftSide/LB_MagicPowderCount").GetComponent<UILabel>();
		LbTicketCount = transform.FindChild("Anchor_TopLeft/Panel/InitTimer/LbTimerTitleValue").GetComponent<UILabel>();
		LbCountTimer = transform.FindChild("Anchor_TopLeft/Panel/InitTimer/LbTimerValue").GetComponent<UILabel>();

		GameObject TrTabParent = transform.FindChild("Anchor_Left/Panel/BtLeft").gameObject;
		NGUITools.UpdateWidgetCollider(TrTabParent);

		EnterPtc = (WebProtocol_AntiqueEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueEnter));

		bInitUI = true;
	}

	public void OpenUI()
	{
		if(!bInitUI)
			return;

		Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();

		// Counters come from the cached account and are formatted through localized patterns with
		// one argument each.
		sb.AppendFormat(Localization.Get("AntiqueCount"), Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num);
		LbAntiqueCount.text = sb.ToString();
		sb.Length = 0;
		sb.AppendFormat(Localization.Get("AntiqueDustCount"), Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num);
		LbMagicPowderCount.text = sb.ToString();
		sb.Length = 0;

		gameObject.SetActive(true);

		WebProtocol_AntiqueStart start = (WebProtocol_AntiqueStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueStart));
		// A non-negative OldMapStep wins over the account's current step. With PAGE_MAP_NUM 7, a
		// step of 15 gives page 2, whose first map index is 14.
		if(start.OldMapStep >= 0)
			CurrentPage = start.OldMapStep / PAGE_MAP_NUM;
		else
			CurrentPage = Singleton<AccountInfo>.instance.Account.Relic_CurrentStep / PAGE_MAP_NUM;
		
		// Pages run from 0 to 2 because ALL_MAP_NUM 21 divided by 7 gives three pages; without
		// this cap a step of 21 or more would give page 3.
		CurrentPage = Mathf.Min(2, CurrentPage);

		int FirstMapIndex = CurrentPage * (int)PAGE_MAP_NUM;
		ResMap map = ResouceManager.instance.GetResMap(FirstMapIndex);
		// If no map resource exists at the page's first index, the previous page is shown instead.
		if(map == null)
		{
			--CurrentPage;
			FirstMapIndex = CurrentPage * (int)PAGE_MAP_NUM;
		}
		InitPageInfo(FirstMapIndex);

		// Fetched again before the request; the reply handler reads the pay type and cost from
		// this same field.
		EnterPtc = (WebProtocol_AntiqueEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueEnter));
		if(EnterPtc != null)
		{
			// The same handler goes in both callback slots, and it acts only when the error code
			// is 0.
			EnterPtc.Request(AckAntiqueEnter, AckAntiqueEnter);
		}
	}

	//-----------------------------------------------------------
	// 진입
	//-----------------------------------------------------------
	void AckAntiqueEnter(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			// Any pay type other than these three leaves the sprite as it was.
			switch(EnterPtc.PayType_SkillReset)
			{
			case WebProtocol_AntiqueEnter.PayType.PT_Gold:
				SP_RollbackCostType.spriteName = "MenuGold";
				break;

			case WebProtocol_AntiqueEnter.PayType.PT_Crystal:
				SP_RollbackCostType.spriteName = "MenuJewel";
				break;

			case WebProtocol_AntiqueEnter.PayType.PT_Powder:
				SP_RollbackCostType.spriteName = "relic_magicsand";
				break;
			}
			// The 0,0 custom format inserts group separators; for example, 1500 becomes 1,500 in
			// cultures that use a comma.
			LB_RollbackCost.text = string.Format("{0:0,0}", EnterPtc.iCost_SkillReset);

			// D2 pads each number to two digits, so 3 tickets out of 10 show as 03/10.
			sb.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.Relic_TicketCount, Singleton<AccountInfo>.instance.Account.Relic_TicketMax);
			LbTicketCount.text = sb.ToString();
			sb.Length = 0;

			// Stopping first keeps only one timer running when the enter reply arrives again. The
			// string overloads are used so that StopCoroutine can find the timer by name.
			StopCoroutine("TickUpdate");

			// A full ticket count needs no countdown, so the label shows MAX and no timer starts.
			if(Singleton<AccountInfo>.instance.Account.Relic_TicketCount >= Singleton<AccountInfo>.instance.Account.Relic_TicketMax)
			{
				LbCountTimer.text = "MAX";
			}
			else
			{
				StartCoroutine("TickUpdate");
			}

			// During the tutorial, sub-step 2 is reported to the server, and AckTutorial advances
			// the tutorial only after a successful reply.
			if(PopupUI_Tutorial2.bStartingNow)
			{
				WebProtocol_TutorialUpdate webprot = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
				webprot.SubStep = 2;
				webprot.Request(AckTutorial, AckTutorial);
			}
		}
	}

	void AckTutorial(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		}
	}

	//-----------------------------------------------------------
	// UI Control Function
	//-----------------------------------------------------------
	int iTabIndex = 0;
	/// <summary>
	/// Tab 0 shows the TreeSkillIndex tree and tab 1 the TreeSkillIndex_Raid tree; iTabIndex is
	/// also passed as the skill type to tree lookups and to the rollback request. AckHeroSelect(0)
	/// rebuilds the skill view locally, and only when the tab actually changes.
	/// </summary>
	public void OnClick_SkillTab1()
	{
		int OldValue = iTabIndex;

		iTabIndex = 0;
		if(OldValue != iTabIndex)
		{
			AckHeroSelect(0);
		}
	}

	public void OnClick_SkillTab2()
	{
		int OldValue = iTabIndex;

		iTabIndex = 1;
		if(OldValue != iTabIndex)
		{
			AckHeroSelect(0);
		}
	}



	public void OpenHeroList()
	{
		// Pushes the hero skill screen onto the screen changer stack under the AntiqueHeroSkill
		// state, with SetActiveHeroList as its show and hide handler.
		MainCtrl.screenChanger.PushUItack(SetActiveHeroList, ScreenChanger.ECurrentUIState.AntiqueHeroSkill, 0.2f, 0.05f);
	}

	/// <summary>
	/// A true flag builds and shows the hero screen; a false flag hides this object and the skill
	/// panel.
	/// </summary>
	void SetActiveHeroList(bool b)
	{
		if(b)
		{
			// OpenUI runs first, so the counters, the page and the enter request are refreshed
			// each time the screen is shown.
			OpenUI();
			PnMakeSkill.SetActive(true);
			// Clearing also sets SelectedHero to null, so the click on the first item below is not
			// ignored as a repeat selection.
			ClearHeroItemInfo();

			List<HeroInfo> TempHeroList = new List<HeroInfo>();
			foreach(KeyValuePair<string, HeroInfo> pair in Singleton<AccountInfo>.instance.heroes)
			{
				bool bResult = false;

				HeroInfo h = pair.Value;

				// A hero qualifies when it is not only-enchant and is either an immortal warrior
				// or has Grade above 3 and Level 30 or more; a grade 4 hero at level 29 is left
				// out.
				if(h.IsImmortalWarrior && !h.IsOnlyEnchant)
				{
					bResult = true;
				}

				if(!h.IsImmortalWarrior && h.Grade > 3 && h.Level >= 30 && !h.IsOnlyEnchant)
				{
					bResult = true;
				}

				if(bResult)
				{
					TempHeroList.Add(pair.Value);
				}
			}

			TempHeroList.Sort(HeroSortDelegate);

			//-----------------------------------
			PrecacheHeroList(TempHeroList.Count);

			// The pool now holds at least this many items; only the first ones are activated, and
			// ActiveHeroItem counts them.
			for(int i = 0; i < TempHeroList.Count; ++i)
			{
				if(TempHeroList.Count <= i)
					break;
				
				ListHeroes[i].gameObject.SetActive(true);
				ListHeroes[i].SetHeroInfo(TempHeroList[i]);
				++ActiveHeroItem;
			}

			TempHeroList.Clear();

			HeroTable.repositionNow = true;

			// With at least one hero, the first item is selected automatically; with none,
			// AckHeroSelect runs with a null hero and shows the empty state.
			if(ActiveHeroItem > 0)
			{
				OnClick_HeroItem(ListHeroes[0].gameObject);
			}
			else
			{
				SelectedHeroInfo = null;
				AckHeroSelect(0);
			}
		}
		else
		{
			gameObject.SetActive(false);
			PnMakeSkill.SetActive(false);
		}
	}

	#region Hero List
	/// <summary>
	/// Pooled hero buttons, reused across openings; only the first ActiveHeroItem entries are
	/// active and filled.
	/// </summary>
	List<HeroItem> ListHeroes = new List<HeroItem>();
	int ActiveHeroItem = 0;

	void PrecacheHeroList(int Count)
	{
		// Only the shortfall is created: a pool of 4 asked for 6 instantiates 2, and a smaller
		// request creates none.
		int UpCount = Mathf.Max(0, Count - ListHeroes.Count);
		for(int i = 0; i < UpCount; ++i)
		{
			GameObject HeroItem = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;

			Transform tr = HeroItem.transform;
			tr.parent = HeroTable.transform;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;

			HeroItem hi = HeroItem.GetComponent<HeroItem>();
			// Each button calls OnClick_HeroItem on this object by name, passing its own
			// GameObject.
			hi.target = gameObject;
			hi.FunctionName = "OnClick_HeroItem";

			ListHeroes.Add(hi);
			hi.SelectItem(false);

			HeroItem.SetActive(false);
		}
	}

	void ClearHeroItemInfo()
	{
		// Only the active prefix needs resetting, since items past ActiveHeroItem are already
		// inactive.
		for(int i=0; i<ActiveHeroItem; ++i)
		{
			ListHeroes[i].SelectItem(false);
			ListHeroes[i].gameObject.SetActive(false);
		}

		ActiveHeroItem = 0;
		SelectedHero = null;
	}

	/// <summary>
	/// Orders the shared hero first. Heroes in a deck come before heroes in none, ordered by the
	/// lower deck result and then by the second IsExistHeroInDeck result; a negative result counts
	/// as not in a deck. The rest are ordered by higher Grade, Transcend, Level and Enchant in
	/// turn, and finally by hero name ascending.
	/// </summary>
	int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		if(h1.UID == h2.UID) return 0;

		if(h1.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID) return -1;
		if(h2.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID) return  1;
		
		int n1 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1.UID);
		int n2 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2.UID);

		if(n1 >= 0 || n2 >= 0)
		{
			if(n2 < 0)	return -1;		if(n1 < 0)	return 1;
			if(n1 > n2)	return 1;		if(n1 < n2)	return -1;
			n1 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(n1, h1.UID);
			n2 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(n2, h2.UID);
			if(n1 > n2)	return 1;
			return -1;
		}
		
		if(h1.Grade < h2.Grade) return 1; if(h1.Grade > h2.Grade) return -1;
		if(h1.Transcend < h2.Transcend) return 1; if(h1.Transcend > h2.Transcend) return -1;
		if(h1.Level < h2.Level) return 1; if(h1.Level > h2.Level) return -1;
		if(h1.Enchant < h2.Enchant) return 1; if(h1.Enchant > h2.Enchant) return -1;
		
		ResCreature r1 = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature r2 = ResouceManager.instance.GetRes(h2.ResID);
		return string.Compare(r1.GetHeroName(h1.Transcend), r2.GetHeroName(h2.Transcend));
	}

	public void OnClick_HeroItem(GameObject Clicked)
	{
		// Ignores clicks while locked, clicks from a null sender, and clicks on the already
		// selected item.
		if(bLockClickHero || Clicked == null || SelectedHero == Clicked)
			return;
		bLockClickHero = true;

		SelectedHero = Clicked;
		// Highlights the clicked item, deselects the other active items and takes the clicked
		// item's HeroInfo as the selection.
		for(int i = 0; i < ActiveHeroItem; ++i)
		{
			if(ListHeroes[i].gameObject == Clicked)
			{
				ListHeroes[i].SelectItem(true);
				SelectedHeroInfo = ListHeroes[i].GetHeroInfo();
			}
			else
			{
				ListHeroes[i].SelectItem(false);
			}
		}

		if(SelectedHeroInfo != null)
		{
			AckHeroSelect(0);
		}
		else
		{
			// With no hero info, AckHeroSelect is never reached, so the lock is released here
			// instead.
			bLockClickHero = false;
		}
	}

	/// <summary>
	/// Rebuilds the selected hero view; it takes an error code but is called locally with 0.
	/// CurrentSkill is cleared first, so an empty lookup never keeps the previous hero's skill.
	/// </summary>
	void AckHeroSelect(int iErrorCode)
	{
		CurrentSkill = null;

		if(iErrorCode == 0)
		{
			if(SelectedHeroInfo != null)
			{
				SelectHeroGO.SetActive(true);
				SelectHeroItem.SetHeroInfo(SelectedHeroInfo);

				int SelectedSkillIndex = 0;
				if(iTabIndex == 0)
					SelectedSkillIndex = (int)SelectedHeroInfo.TreeSkillIndex;
				else
					SelectedSkillIndex = (int)SelectedHeroInfo.TreeSkillIndex_Raid;

				CurrentSkill = ResouceManager.instance.GetResSkill(SelectedSkillIndex);
				if(CurrentSkill != null)
				{
					// The current skill's tree level plus one is shown, so the list offers the
					// choices for the next level; with no current skill the list starts at level
					// 1.
					int ShowLevel = ResouceManager.instance.GetSkillTreeLevel(SelectedHeroInfo.ResID, SelectedSkillIndex);
					sb.AppendFormat("{0}\n[FFF8CA]{1}", CurrentSkill.Name, CurrentSkill.Desc);
					LbHeroSkillDesc.text = sb.ToString();
					sb.Length = 0;

					SetSkillTreeInfo(ShowLevel + 1);
				}
				else
				{
					LbHeroSkillDesc.text = Localization.Get("NoneText");

					SetSkillTreeInfo(1);
				}
			}
			else
			{
				LbHeroSkillDesc.text = Localization.Get("NoneText");

				SelectHeroGO.SetActive(false);
				SkillListParent.SetActive(false);
				MaxSkill.SetActive(false);
			}
		}

		// Runs for every error code, so a click is never left locked.
		bLockClickHero = false;
	}
	#endregion

	#region Skill List
	/// <summary>
	/// Pooled skill items; SetSkillTreeInfo activates at most five of them.
	/// </summary>
	List<UIAntiqueSkillItem> ListSkills = new List<UIAntiqueSkillItem>();
	int ActiveSkillItem = 0;

	void PrecacheSkillList(int Count)
	{
		int UpCount = Mathf.Max(0, Count - ListSkills.Count);
		for(int i = 0; i < UpCount; ++i)
		{
			GameObject SkillItem = Instantiate(Resources.Load("Prefabs/UI/UIAntiqueSkillItem"), Vector3.zero, Quaternion.identity) as GameObject;

			Transform tr = SkillItem.transform;
			tr.parent = SkillGrid.transform;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;

			UIAntiqueSkillItem item = SkillItem.GetComponent<UIAntiqueSkillItem>();
			// Each new item is given a reference to this screen before it is pooled.
			item.InitUI(this);

			ListSkills.Add(item);

			SkillItem.SetActive(false);
		}
	}

	void ClearSkillItemInfo()
	{
		for(int i=0; i < ActiveSkillItem; ++i)
		{
			ListSkills[i].gameObject.SetActive(false);
		}

		ActiveSkillItem = 0;
	}

	/// <summary>
	/// Shows the tree choices for level InShowSkillLevel and keeps that level in iShowSkillLevel;
	/// enchant pricing and the open and rollback handlers step from this value.
	/// </summary>
	void SetSkillTreeInfo(int InShowSkillLevel)
	{
		ClearSkillItemInfo();
		// Five items are precached because a tree has five skill indices, so
		// ListSkills[ActiveSkillItem] below always exists.
		PrecacheSkillList(5);

		iShowSkillLevel = InShowSkillLevel;
		int SkillType = iTabIndex;

		ResSkillTree SkillTree = ResouceManager.instance.GetResSkillTree(SelectedHeroInfo.ResID, iShowSkillLevel, SkillType);
		if(SkillTree != null)
		{
			MaxSkill.SetActive(false);
			SkillListParent.SetActive(true);

			ResSkill[] TreeSkills = new ResSkill[5];
			TreeSkills[0] = ResouceManager.instance.GetResSkill(SkillTree.SkillIndex01);
			TreeSkills[1] = ResouceManager.instance.GetResSkill(SkillTree.SkillIndex02);
			TreeSkills[2] = ResouceManager.instance.GetResSkill(SkillTree.SkillIndex03);
			TreeSkills[3] = ResouceManager.instance.GetResSkill(SkillTree.SkillIndex04);
			TreeSkills[4] = ResouceManager.instance.GetResSkill(SkillTree.SkillIndex05);

			for(int i = 0; i < TreeSkills.Length; ++i)
			{
				// Missing skills are skipped and the rest are packed from item 0; for example,
				// skills in slots 1, 3 and 5 fill items 0, 1 and 2.
				if(TreeSkills[i] != null)
				{
					ListSkills[ActiveSkillItem].gameObject.SetActive(true);
					ListSkills[ActiveSkillItem].SetData(TreeSkills[i], SelectedHeroInfo.UID, SkillType);
					++ActiveSkillItem;
				}
			}
		}
		else
		{
			// With no tree for the current type, a type 0 tree at this level keeps the list
			// visible but empty. With neither, the MaxSkill panel and its rollback button are
			// shown.
			SkillTree = ResouceManager.instance.GetResSkillTree(SelectedHeroInfo.ResID, iShowSkillLevel, 0);
			if(SkillTree != null)
			{
				ClearSkillItemInfo();
				MaxSkill.SetActive(false);
				SkillListParent.SetActive(true);
			}
			else
			{
				SkillListParent.SetActive(false);
				MaxSkill.SetActive(true);
			}
		}

		// The relayout and scroll reset run in every branch, so positions left over from the
		// previous hero do not remain.
		SkillGrid.repositionNow = true;
		PnSkill.ResetPosition();
	}
	#endregion
}
