/*
 * Runs the weekly-dungeon pre-battle window, where the player picks one of up to four party decks,
 * sees its formation and the boss lineup and reward for the chosen map and difficulty, then
 * confirms entry. Picking a party writes AccountInfo.currentDeckIndex, which UpdateFormation and
 * OnClick_Enter read back. Entry goes through a confirm box, then a WebProtocol_WeeklyDungeon
 * start request. On a zero error code it switches to the Loading scene with the map index read
 * from that protocol. The item and hero buttons leave for the lobby's editors and raise
 * DeckOption, so the caller can tell the window was left for deck editing.
 */
using System;
using UnityEngine;
using Utility;

public class PopupUI_SelectPartyAndBoss : Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>
{
	private MainLobbyController MainCtrl;
	
	private GameObject Panel_Root;
	private GameObject Panel_Left;
	private GameObject Panel_Right;

	/// <summary>
	/// All three arrays are index-aligned: tab i selects deck i, and Formations[i] and
	/// HeroDeckEffect[i] show slot i of the current deck.
	/// </summary>
	private UIButton[] PartyTabs = new UIButton[4];
	private FormationButton[] Formations = new FormationButton[4];
	private GameObject[] HeroDeckEffect = new GameObject[4];

	private UIMonsterListView BossDeckInfo;
	private UISummonStoneItem RewardSummonStone;

	private UILabel LbBossType;
	private UILabel LbBossListTitle;

	private int iSelectMapIndex;
	
	private ResWeeklyDungeonInfo.EBossType eBossType;
	
	private ResWeeklyDungeonInfo.EDifficulty eDungeonLevel;

	override public void Init()
	{
		// Reparents under the UICamera-tagged object and resets local position and scale.
		GameObject uiRoot = GameObject.FindGameObjectWithTag("UICamera");
		gameObject.transform.parent = uiRoot.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		
		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
		
		Panel_Root = gameObject.transform.FindChild("Anchor_Center/Panel_Root").gameObject;
		Panel_Left = Panel_Root.transform.FindChild("Panel_Left").gameObject;
		Panel_Right = Panel_Root.transform.FindChild("Panel_Right").gameObject;
		for(int i=0; i < Formations.Length; i++)
		{
			Formations[i] = Panel_Left.transform.FindChild("Formation/Panel/Formation_"+(i+1)).gameObject.GetComponent<FormationButton>();
			HeroDeckEffect[i] = Formations[i].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
		}
		for(int i=0; i < PartyTabs.Length; i++)
		{
			// Utility.Game.stringBuilder is shared, so it is cleared before each use and again
			// afterwards.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("PartyTabs/Button_Party{0}", i+1);
			PartyTabs[i] = Panel_Left.transform.FindChild(Utility.Game.stringBuilder.ToString()).gameObject.GetComponent<UIButton>();
		}
		Utility.Game.stringBuilder.Length = 0;

		BossDeckInfo = Panel_Right.transform.FindChild("MonsterViewGroup").GetComponent<UIMonsterListView>();
		RewardSummonStone = Panel_Right.transform.FindChild("UISummonStoneItem").GetComponent<UISummonStoneItem>();

		LbBossType = Panel_Right.transform.FindChild("Label_BossType").GetComponent<UILabel>();
		LbBossListTitle = Panel_Right.transform.FindChild("Label_BossTitle").GetComponent<UILabel>();

		// int.Parse throws if the account level string is not numeric.
		int userLevel = int.Parse(Singleton<AccountInfo>.instance.Account.Level);

		// Hides the parents of the higher tabs by level: level 15 shows tabs 1-2, level 25 shows
		// tabs 1-3, and level 40 or more shows all four.
		if (userLevel < 20)
		{
			PartyTabs[2].transform.parent.gameObject.SetActive(false);
			PartyTabs[3].transform.parent.gameObject.SetActive(false);		
		}			
		else if (userLevel < 40)
		{
			PartyTabs[3].transform.parent.gameObject.SetActive(false);		
		}

			
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		// The back key behaves like the close button.
		OnClick_Close();
	}

	public void OpenPopupWindow(int iMapIndex, System.DayOfWeek InDayOfWeek, ResWeeklyDungeonInfo.EBossType InBossType, ResWeeklyDungeonInfo.EDifficulty InDugeonLevel, ResultDelegate rd)
	{
		iSelectMapIndex = iMapIndex;
		eBossType       = InBossType;
		eDungeonLevel   = InDugeonLevel;
		// Cleared on every open so a deck-editing flag from an earlier visit does not carry over.
		bDeckOption     = false;
		
		// Reselects the account's current deck, which also refreshes the formation.
		SelectedPartyTab(Singleton<AccountInfo>.instance.currentDeckIndex);
		
		UpdateFormation();
		
		UpdateBossDeck();
		
		delegateFunc = rd;
		if(gameObject.activeSelf == false){ gameObject.SetActive(true); }

		// The reward is looked up by boss type and difficulty cast to int. The reward item is left
		// as it was when no item is found.
		ItemRes itemRes = ResouceManager.instance.GetWeeklyRewardItem((int)eBossType, (int)eDungeonLevel);
		if(itemRes != null)
		{
			RewardSummonStone.SetData(itemRes, itemRes.Amount);			
		}
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("BossMonsterListTitle"), Utility.Game.GetDayOfWeekString(InDayOfWeek));
		LbBossListTitle.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}

	public void OnClick_Enter()
	{
		DeckInfo deckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		// Entry is refused while the current deck is not valid.
		if(deckInfo.IsValid() == false)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"), null
			                                                        , null, null, null, TextAlignment.Center ,"Sound_Ui_lobby_button_click");
			return;
		}

		Utility.Game.stringBuilder.Length = 0;

		// Picks the localized difficulty name to insert into the start confirmation message.
		switch(eDungeonLevel)
		{
		case ResWeeklyDungeonInfo.EDifficulty.Easy:
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"), Localization.Get("BossLevel_Easy"));			break;
		case ResWeeklyDungeonInfo.EDifficulty.VeryEasy:
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"), Localization.Get("BossLevel_VeryEasy"));			break;
		case ResWeeklyDungeonInfo.EDifficulty.Hard:
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"), Localization.Get("BossLevel_Hard"));			break;
		case ResWeeklyDungeonInfo.EDifficulty.VeryHard:
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"), Localization.Get("BossLevel_VeryHard"));			break;
		case ResWeeklyDungeonInfo.EDifficulty.Normal:
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"), Localization.Get("BossLevel_Normal"));			break;
		case ResWeeklyDungeonInfo.EDifficulty.Diabolic:
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"), Localization.Get("BossLevel_Diabolic"));			break;
		}
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(), new ResultDelegate(PopupMessageBox_Enter), 
		                                null, null, null ,TextAlignment.Center ,"Sound_Ui_lobby_button_click");
		Utility.Game.stringBuilder.Length = 0;

	}

	private void PopupMessageBox_Enter(bool bResult)
	{	
		if(true == bResult)
		{
			WebProtocol_WeeklyDungeon ptc = (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon));
			if(null != ptc)
			{
				ptc.reqType = WebProtocol_WeeklyDungeon.ReqType.DungeonStart;
				ptc.iDifficulty = (int) eDungeonLevel;
				// Boss types map to request codes 0, 5, 10 and 15. A type not listed leaves
				// iBossType as it was.
				switch(eBossType)
				{
				case ResWeeklyDungeonInfo.EBossType.Defence:
					ptc.iBossType = 0;
					break;
				case ResWeeklyDungeonInfo.EBossType.Melee:
					ptc.iBossType = 5;
					break;
				case ResWeeklyDungeonInfo.EBossType.Ranged:
					ptc.iBossType = 10;
					break;
				case ResWeeklyDungeonInfo.EBossType.Heal:
					ptc.iBossType = 15;
					break;
				}

				// The same handler serves both delegates. It acts only on error code 0, so any
				// other code ends the attempt there.
				ptc.Request(new OnAckDelegate(AckWeeklyDungeonStart), new OnAckDelegate(AckWeeklyDungeonStart));
			}
		}
	}

	public void AckWeeklyDungeonStart(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");			
			// Falls back to map 0 if the protocol is missing, and a map absent from resources
			// stops the start.
			int iMapIndex = 0;
			WebProtocol_WeeklyDungeon ptc = (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon));
			if(ptc != null)
			{				
				iMapIndex = ptc.iMapIndex;							
			}
				
			ResMap resMap = ResouceManager.instance.GetResMap(iMapIndex);
			if(resMap == null)
			{
				return;
			}

			// Spawn data, scene map info and loading info are all set before Application.LoadLevel
			// leaves the lobby.
			Singleton<SpawnManager>.instance.SetSpawnData(resMap.SpawnIndex);

			SceneController.SetMapInfo(resMap, SceneController.EBattleMode.WeeklyDungeon);
			LoadingController.SetLoadSceneInfo(resMap);
			Application.LoadLevel("Loading");
		}

	}

	public void OnClick_Close()
	{
		CloseWindow();
		// The flag is cleared after closing.
		bDeckOption = false;
	}

	private bool bDeckOption = false;
	public bool DeckOption
	{
		get { return bDeckOption; }
	}

	public void OnClickChangeItem()
	{
		if(this.MainCtrl != null)
		{
			this.MainCtrl.OnClickItemMng();
			OnClick_Close();
			// Set after OnClick_Close, because that call clears the flag; reversing the order
			// would lose it.
			bDeckOption = true;
		}

	}

	public void OnClickChangeHero()
	{
		if(this.MainCtrl != null)
		{
			this.MainCtrl.ButtonClick_Hero();
			OnClick_Close();
			bDeckOption = true;
		}
	}
	
	private void SelectedPartyTab(int Index)
	{			
		// Writes the shared account deck index, so the choice carries over to OnClick_Enter and
		// later opens.
		Singleton<AccountInfo>.instance.currentDeckIndex = Index;
		UpdateFormation();

		for(int i=0; i < PartyTabs.Length; ++i)
		{
			// The chosen tab shows the "HeroTabOn" sprite and every other tab shows "HeroTabOff".
			if(i == Index){ PartyTabs[i].normalSprite = "HeroTabOn"; }
			else			{ PartyTabs[i].normalSprite = "HeroTabOff"; }
		}			
	}
	
	public void OnClick_Party1()
	{
		SelectedPartyTab(0);
		
	}
	public void OnClick_Party2()
	{
		SelectedPartyTab(1);
	}
	public void OnClick_Party3()
	{
		SelectedPartyTab(2);
	}
	public void OnClick_Party4()
	{
		SelectedPartyTab(3);
	}

	/// <summary>
	/// Write-only, and it only sets the boss type label text.
	/// </summary>
	public string BossTypeInfo
	{

		set 
		{ 
			LbBossType.text = value;
		}
	}

	
	
	private void UpdateFormation()
	{
		// Synergy is recomputed first so that GetHeroPartySynergy reads current values for this
		// deck.
		Singleton<AccountInfo>.instance.UpdatePartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex);
		for(int i=0; i<4; i++)
		{
			HeroInfo hi = Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.currentDeckIndex, i);			
			Formations[i].SetHeroInfo(hi);
			// The effect is shown only for slots with party synergy.
			if(Singleton<AccountInfo>.instance.GetHeroPartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex, i) == true)
				HeroDeckEffect[i].SetActive(true);
			else if(HeroDeckEffect[i].activeSelf == true)
				HeroDeckEffect[i].SetActive(false);
		}
	}
	private void UpdateBossDeck()
	{		
		// Skips the lineup when there is no boss type or the difficulty value is 0, and
		// BossDeckInfo then keeps its last map.
		if(eBossType == ResWeeklyDungeonInfo.EBossType.None || 
		   (System.Int32)eDungeonLevel == 0)
		{
			return;
		}

		BossDeckInfo.SetMap(iSelectMapIndex);
	}
}
