/*
 * Sets up and runs a weekly event dungeon battle on top of the shared GameController battle flow.
 * It reads the selected difficulty from the event dungeon web protocol and uses it for the revive
 * cost and for every start, clear and fail banner. It spawns the player's heroes from the current
 * deck and decides each wave's outcome from which team has no living units. It also turns the
 * server's end-of-run reply into a reward panel or a return to the lobby. InitBattleMessage and
 * GetCurrentDifficulty both read wdPtc, so Init must have fetched it before they run.
 */
using UnityEngine;
using System.Collections.Generic;


public class GameController_EventDungeon : GameController
{
	UIBattleReviveInAntique		RevivePopup;
	int							ReviveCost;
	/// <summary>
	/// Event dungeon protocol fetched in Init. It supplies iDifficulty for the revive cost and the
	/// difficulty names; GetCurrentDifficulty returns an empty string while it is null.
	/// </summary>
	WebProtocol_EventDungeon	wdPtc;

	public int 					iDifficulty;

	List<Skill> ReviveBuff = new List<Skill>();

	protected override void Init()
	{
		// Fetched before base.Init so that wdPtc is already set when the battle UI and banners
		// read the difficulty.
		wdPtc = Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_EventDungeon) ) as WebProtocol_EventDungeon;

		base.Init();
	}
	protected override void InitBattleMessage()
	{
		Transform trCamera			= GameObject.FindGameObjectWithTag("UIMsgCamera").transform;
		Transform UIPanel			= trCamera.transform.FindChild( "BattleMsgNormalAnchor" );
		UIBattleMessage				= UIPanel.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();

		UIBattleMessage.InitUI();
		// The event dungeon variant of the message panel returns the result panel that the end
		// callback later fills with rewards.
		UIBattleResult				= UIBattleMessage.InitEventDungeon();

		//스테이지 이름 표시
		UISprite    pcMapNameBG			= GameObject.Find( "SP_BattleMapNameBG" ).GetComponent<UISprite>();
		UILabel		pcMapName			= pcMapNameBG.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();

		ResMap kResMap                  = SceneController.GetMapInfo();
		pcMapName.text					= kResMap.MapName;

		// The background width is the label's on-screen width plus margins: 230 + (w + 12 - 230) +
		// 35 = w + 47. A label printed 100 wide at scale 1 gives 230 - 118 + 35 = 147.
		float   PrintMapNameBGWidth		= (pcMapName.printedSize.x * pcMapName.gameObject.transform.localScale.x);
		PrintMapNameBGWidth				+= 12f;
		float   fAdditiveWidth			= PrintMapNameBGWidth - 230f;

		pcMapNameBG.width				= Mathf.CeilToInt( 230f + fAdditiveWidth + 35.0f );

		//Revive UI 나오도록 작업함
		GameObject		PopupPrefab			= Instantiate( Resources.Load("Prefabs/UI/PnAntiqueRevive" ), Vector3.zero, Quaternion.identity ) as GameObject;
		PopupPrefab.transform.parent		= trCamera.transform.FindChild( "BattleMsgNormalAnchor/ResultParent" );
		PopupPrefab.transform.localPosition	= Vector3.zero;
		PopupPrefab.transform.localScale	= Vector3.one;

		RevivePopup						= PopupPrefab.GetComponent<UIBattleReviveInAntique>();
		// The revive cost depends on the difficulty the dungeon was entered with, so wdPtc must
		// not be null here.
		ReviveCost						= ResouceManager.instance.GetWeeklyDungeonReviveCost(0, wdPtc.iDifficulty);
		RevivePopup.InitUI(ReviveCost);
	}

	/// <summary>
	/// Builds the player's team from deck slots 0 to 3 and skips empty slots. UnitIndex advances
	/// only for heroes that are actually spawned.
	/// </summary>
	protected override void InitUnitsByDeck()
	{
		GameObject gameObject;
		Unit unit;

		for(int i = 0; i < 4; ++i)
		{
			HeroInfo kHero = Singleton<AccountInfo>.instance.GetHeroInfoFromCurrentDeckSlot(i);
			if( kHero == null )
				continue;

			gameObject = (GameObject)Instantiate(UnitPrefab);
			gameObject.name = "MyUnit_" + i;
			ResCreature kRes = ResouceManager.instance.GetRes(kHero.ResID);
			// Heal support, summon and mixed support classes get the Unit_Healer component, and
			// every other class gets a plain Unit.
			if( kRes.Class == ResCreature.eClassType.Support_Heal || kRes.Class == ResCreature.eClassType.Summon ||
				kRes.Class == ResCreature.eClassType.Support_Mix )
			{
				unit = gameObject.AddComponent<Unit_Healer>();
			}
			else
			{
				unit = gameObject.AddComponent<Unit>();
			}

			// The start point is chosen by deck slot, with 0 as the second argument to
			// FindPlayerStartPoint.
			SpawnPoint spawnPoint = FindPlayerStartPoint(i, 0);

			unit.PlayerStartSlot = i;

			unit.Init(UnitIndex++,
				kHero.ResID, kHero.Level, kHero.Grade, kHero.Enchant,
				kHero.MedicineUseAtk, kHero.MedicineUseDef, kHero.MedicineUseHp,
				0, spawnPoint.AreaIndex, spawnPoint.Index,
				spawnPoint.gameObject.transform.position,
				spawnPoint.gameObject.transform.rotation, this,
				0, 0, kHero);

			// Each unit goes into both ListUnits (every unit in the battle) and MyUnits (the
			// player's side).
			ListUnits.Add(unit);
			MyUnits.Add(unit);

			unit.Spawn(true);

			unit.SetHeroInfo(kHero);
		}
	}

	/// <summary>
	/// Returns true only for error code 0. The listed codes show a confirm box whose callback
	/// returns the player to the lobby. Any other non-zero code just returns false, with no popup.
	/// </summary>
	bool CheckEndError(int iErrorCode)
	{
		if ( iErrorCode == 0 )
			return true;

		// 종료시간이 지났다던지 하는 경우... 어차피 로비로 쫓아낼 것이니 1 / 2 / 3 구별 안함.
		if ( iErrorCode == 1139 || iErrorCode == 1140 || iErrorCode == 1141 )
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm,
				Localization.Get("NotTimeWeeklyDungeon"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
		else if (iErrorCode == 764 || iErrorCode == 765)
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackHeroBattle"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

		return false;
	}

	void MessageBoxCallback_ReturnLobby(bool bResult)
	{
		ReturnLobby();
	}

	/// <summary>
	/// On success, shows at most one reward, checked in this order: the first gained hero, then the
	/// first equipment, then the first medicine. Tutorial runs then move on to the next tutorial
	/// step, and other runs end the game UI.
	/// </summary>
	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if ( CheckEndError(iErrorCode) )
		{
            WebProtocol_StoryMode_End kStoryModeEnd = (WebProtocol_StoryMode_End)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_End));

			if (kStoryModeEnd != null)
			{
				if (kStoryModeEnd.gainedHeroes.Count > 0)
				{
					HeroInfo kHeroInfo = Singleton<AccountInfo>.instance.GetHero(kStoryModeEnd.gainedHeroes[0]);
					UIBattleResult.SetTakeHero(kHeroInfo);
				}
                else if (kStoryModeEnd.gainedEquipments.Count > 0)
				{
					Itemable kItem = Singleton<AccountInfo>.instance.GetItemByUID( kStoryModeEnd.gainedEquipments[0] );
					UIBattleResult.SetTakeItem( kItem );
				}
                else if (kStoryModeEnd.gainedMedicine.Count > 0)
				{
                    // The medicine entry arrives as text and is parsed as a resource ID. int.Parse
                    // throws if the text is not numeric.
                    int iResID = int.Parse(kStoryModeEnd.gainedMedicine[0]);
					ItemRes kRes       = ResouceManager.instance.GetResItem( iResID );
					if( kRes != null )
					{
						string kMedicineName		= string.Empty;
						string kMedicineIconName	= kRes.ItemIconName;
						// Known medicine types replace the resource icon with a fixed potion
						// sprite. Other types keep ItemIconName.
						switch( kRes.ItemType )
						{
							case ItemRes.EItemType.MedicineAtk:
								kMedicineName		= Localization.Get("MendicineAtk");
								kMedicineIconName	= "power_potion";
								break;
							case ItemRes.EItemType.MedicineDef:
								kMedicineName		= Localization.Get("MendicineDef");
								kMedicineIconName	= "protect_potion";
								break;
							case ItemRes.EItemType.MedicineHp:
								kMedicineName		= Localization.Get("MendicineHp");
								kMedicineIconName	= "stamina_potion";
								break;
						}

						UIBattleResult.SetTakeETC(kMedicineIconName, kStoryModeEnd.iMedicineAddCount);
					}
				}
			}

			if( PopupUI_Tutorial.IsTutorial() )
			{
				RequestTutorialStep();
			}
			else
			{
				UIBattleMessage.EndGame();
			}
		}
	}

	/// <summary>
	/// Shows the start banner only while CurrentArea is below 2, so later areas start silently. The
	/// returned 0.2 seconds is the delay before the next step.
	/// </summary>
	protected override float StartBattleMessage()
	{
		if( CurrentArea < 2)
		{
			UIBattleMessage.WinMesssage(string.Format(Localization.Get("EventDungeonStart"), GetCurrentDifficulty()));
		}

		return 0.2f;
	}

	/// <summary>
	/// The enemy team (1) is checked before the player's team (0), so if both die on the same frame
	/// the wave counts as cleared. It is a full map win only on the last wave of the last area.
	/// </summary>
	protected override bool UpdateAilveUnits()
	{
		if( GetAliveUnitNum(1) == 0 )
		{
			if( (CurrentArea == MaxArea) && (CurrentWave == MaxWave))
			{
				BattleMsg = EBattleMsgState.WinMap;
			}
			else
			{
				BattleMsg = EBattleMsgState.AreaClear;
			}

			ClearArea	= CurrentArea;
			ClearWave   = CurrentWave;

			return true;
		}

		if( GetAliveUnitNum(0) == 0 )
		{
			BattleMsg = EBattleMsgState.Failed;

			return true;
		}

		return false;
	}

	/// <summary>
	/// AreaClear and WinMap return BattleEnd, and Failed returns BattleExit. BattleMsg is reset to
	/// None afterwards so that the same outcome is not handled twice. With None, it returns
	/// BattleEnd and shows no message.
	/// </summary>
	protected override BattleState	BattleEndMsg()
	{
		BattleState retState = BattleState.BattleEnd;
		string strMsg = string.Empty;
		switch( BattleMsg )
		{
		case EBattleMsgState.AreaClear:
			ClientClearArea();
			strMsg = string.Format(Localization.Get("EventMissionSuccess"), GetCurrentDifficulty(), CurrentArea.ToString());
			UIBattleMessage.WinMesssage(strMsg);
			retState = BattleState.BattleEnd;
			break;

		case EBattleMsgState.WinMap:
			ClientClearArea();
			ClientClearMap();
			UIBattleMessage.LastWinMesssage(string.Format(Localization.Get("EventDungeonEnd"), GetCurrentDifficulty()));
			retState = BattleState.BattleEnd;
			break;

		case EBattleMsgState.Failed:
			ClientFailedArea();
			UIBattleMessage.FailMesssage(string.Format(Localization.Get("EventDungeonFailed"), GetCurrentDifficulty()));
			retState = BattleState.BattleExit;
			break;
		}

		BattleMsg = EBattleMsgState.None;

		return retState;
	}

	/// <summary>
	/// Experience is granted for every cleared area, and gold only when the cleared area is the
	/// last one.
	/// </summary>
	protected override void	ClientClearArea()
	{
		ClientGainedExp();

		if( CurrentArea == MaxArea )
			ClientGainedGold();
	}

	/// <summary>
	/// Maps difficulty values 1 to 6 to localized names, from very easy up to diabolic. Any other
	/// value, or a missing protocol, gives an empty string.
	/// </summary>
	public string GetCurrentDifficulty()
	{
		if( wdPtc == null )
		{
			return string.Empty;
		}

		switch(wdPtc.iDifficulty)
		{
		case 6:
			return Localization.Get("DifficultyDiabolic");
		case 5:
			return Localization.Get("DifficultyVeryHard");
		case 4:
			return Localization.Get("DifficultyHard");
		case 3:
			return Localization.Get("DifficultyNormal");
		case 2:
			return Localization.Get("DifficultyEasy");
		case 1:
			return Localization.Get("DifficultyVeryEasy");
		}

		return string.Empty;
	}
}
