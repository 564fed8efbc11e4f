/*
 * Runs a floor of the infinite tower on top of the shared GameController battle flow. Init reads
 * the floor identifier from the enter protocol as a string, and that string labels every banner,
 * is sent back in the end request and is parsed as a number for the tower score title. At the end,
 * the cleared area is reported to the server, and on success the reward held by GameRewardItem is
 * shown before the game UI closes. The area-clear hook is overridden with an empty body, so
 * clearing an area runs none of the base class's clear handling.
 */
using UnityEngine;

public class GameController_InfiniteTower : GameController
{
	WebProtocol_InfiniteTowerEnd	EndPtc;
	WebProtocol_InfiniteTowerEnter	StartPtc;
	/// <summary>
	/// Floor identifier from the enter protocol. ClientClearMap and ClientFailedArea parse it with
	/// float.Parse, so it must be numeric text.
	/// </summary>
	string	CurrentStage;
	protected override void Init()
	{
		// base.Init runs before the protocols are fetched, so CurrentStage and EndPtc are unset
		// until it returns.
		base.Init();

		StartPtc	= Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InfiniteTowerEnter)) as WebProtocol_InfiniteTowerEnter;
		CurrentStage= StartPtc.mapIndex;

		EndPtc		= Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InfiniteTowerEnd)) as WebProtocol_InfiniteTowerEnd;
	}

	protected override void InitBattleMessage()
	{
		Transform trCamera			= GameObject.FindGameObjectWithTag("UIMsgCamera").transform;
		Transform UIPanel			= trCamera.transform.FindChild( "BattleMsgNormalAnchor" );
		UIBattleMessage				= UIPanel.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();

		UIBattleMessage.InitUI();
		UIBattleResult				= UIBattleMessage.InitInfiniteTowerMode();

		//스테이지 이름 표시
		UISprite    pcMapNameBG			= GameObject.Find( "SP_BattleMapNameBG" ).GetComponent<UISprite>();
		UILabel		pcMapName			= pcMapNameBG.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();

		ResMap kResMap                  = SceneController.GetMapInfo();
		pcMapName.text					= kResMap.MapName;

		float   PrintMapNameBGWidth		= (pcMapName.printedSize.x * pcMapName.gameObject.transform.localScale.x);
		PrintMapNameBGWidth				+= 12f;
		float   fAdditiveWidth			= PrintMapNameBGWidth - 230f;

		pcMapNameBG.width				= Mathf.CeilToInt( 230f + fAdditiveWidth + 35.0f );
	}

	protected override void RequestStoryModeEnd()
	{
		// Sends the cleared area and the floor as strings. Without an end protocol, the callback
		// is called directly with code 0, but the callback also requires EndPtc, so EndGame is not
		// reached on that path.
		if( EndPtc != null )
		{
			EndPtc.clearArea	= ClearArea.ToString();
			EndPtc.currentStage = CurrentStage;
			
			EndPtc.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
		}
		else
		{
			NetworkCallback_EndStoryMode(0);
		}
	}

	protected override void	NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if( iErrorCode == 0 && EndPtc != null )
		{
			// Shows a single reward, checked in this order: a hero, then equipment or a badge
			// (chosen by IsEquipmentType), then any other item by name. Other items also go to the
			// take-item popup with their amount.
			if (string.IsNullOrEmpty(GameRewardItem.instance.gainedHeroes) == false)
			{
				HeroInfo kHeroInfo = Singleton<AccountInfo>.instance.GetHero(GameRewardItem.instance.gainedHeroes);
				UIBattleResult.SetTakeHero(kHeroInfo);
			}
			else if( string.IsNullOrEmpty( GameRewardItem.instance.gainedEquipments ) == false )
			{
				Itemable kItem = null;
				if( GameRewardItem.instance.IsEquipmentType )
					kItem = Singleton<AccountInfo>.instance.GetEquipment( GameRewardItem.instance.gainedEquipments );
				else
					kItem = Singleton<AccountInfo>.instance.GetBadge( GameRewardItem.instance.gainedEquipments );
				
				UIBattleResult.SetTakeItem( kItem );
			}
			else if( string.IsNullOrEmpty( GameRewardItem.instance.ItemName ) == false )
			{
				UIBattleResult.SetTakeETC(GameRewardItem.instance.IconName, GameRewardItem.instance.iAddAmount);

				Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC( GameRewardItem.instance.ItemName, GameRewardItem.instance.iAddAmount.ToString(), GameRewardItem.instance.IconName);
			}

			UIBattleMessage.EndGame();
		}
	}

	protected override float StartBattleMessage()
	{
		// The start banner appears only while CurrentArea is below 2. The 0.2 second return is the
		// delay before the next step.
		if( CurrentArea < 2)
		{
			UIBattleMessage.WinMesssage(string.Format(Localization.Get("InfiniteBattleStart"), CurrentStage));
		}

		return 0.2f;
	}

	/// <summary>
	/// Clears return BattleEnd and failure returns BattleExit. Each banner shows the floor, and the
	/// area-clear banner also shows the area number. BattleMsg is then reset to None.
	/// </summary>
	protected override BattleState	BattleEndMsg()
	{
		
		BattleState retState = BattleState.BattleEnd;
		switch( BattleMsg )
		{
		case EBattleMsgState.AreaClear:
			ClientClearArea();
			UIBattleMessage.WinMesssage(string.Format(Localization.Get("InfiniteBattleClearArea"), CurrentStage, CurrentArea) );
			retState = BattleState.BattleEnd;
			break;

		case EBattleMsgState.WinMap:
			ClientClearArea();
			ClientClearMap();
			UIBattleMessage.LastWinMesssage(string.Format(Localization.Get("InfiniteBattleEnd"), CurrentStage));
			retState = BattleState.BattleEnd;
			break;

		case EBattleMsgState.Failed:
			ClientFailedArea();
			UIBattleMessage.FailMesssage(string.Format(Localization.Get("InfiniteBattleFail"), CurrentStage));
			retState = BattleState.BattleExit;
			break;
		}

		BattleMsg = EBattleMsgState.None;

		return retState;
	}

	protected override void	ClientClearMap()
	{
		// Clearing the map and failing set the same tower title from the floor number. For "12"
		// the title is 12.
		UIBattleResult.SetTowerPointTitle(float.Parse(CurrentStage));
	}

	protected override void	ClientFailedArea()
	{
		UIBattleResult.SetTowerPointTitle(float.Parse(CurrentStage));
	}
	protected override void ClientClearArea()
	{
	}
}
