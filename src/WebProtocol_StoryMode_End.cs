/*
 * Sends the story-mode end report and applies the server's reply to local account state. Request
 * collects the map, deck index, ClearArea and GameController battle totals, records the local send
 * time on the first attempt, and posts them. On reply, Ack_ReqStoryModeEnd calls Ack to parse the
 * JSON and classify the code. On OK it copies time, progress, granted items, hero updates,
 * max-level heroes, gems and quests into AccountInfo and the popups. Granted IDs collect in the
 * gained lists, which Reset empties together with GameRewardItem. Completed shows a reload prompt
 * when Ack set Reason to HackUser.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;


public class WebProtocol_StoryMode_End : WebProtocol
{
	/// <summary>
	/// Ack sets HackUser for the two reply codes it groups together, and Completed reads it to
	/// decide whether to show the reload prompt.
	/// </summary>
	private enum FailedReason
	{
		None,

		HackUser
	}
	/// <summary>
	/// Filled only by Ack_ReqStoryModeEnd. Heroes are stored by their item_seq UID, and
	/// GainedEquipments receives both equipment and badge UIDs.
	/// </summary>
	private List<string> GainedHeroes = new List<string>();
	private List<string> GainedEquipments = new List<string>();
	/// <summary>
	/// Holds item_index strings rather than UIDs, one per medicine row in the reply, so the same
	/// index can appear more than once.
	/// </summary>
	private List<string> GainedMedicine = new List<string>();

	private FailedReason Reason = FailedReason.None;

    /// <summary>
    /// Clear Is Clear, Fail Is Fail
    /// </summary>
	private string ClearArea;
	/// <summary>
	/// Sent verbatim as end_type by Request, so it must be set before Request is called.
	/// </summary>
	public string clearArea { get { return ClearArea; } set{ ClearArea = value; } }

	/// <summary>
	/// Overwritten, not summed, for each medicine row. With two rows whose add_amount is 2 and 3,
	/// it ends at 3.
	/// </summary>
	public int iMedicineAddCount = 0;
	
	#region output properties
	public List<string> gainedHeroes			{ get { return GainedHeroes;		} }
	public List<string>	gainedEquipments		{ get { return GainedEquipments;	} }
	public List<string>	gainedMedicine			{ get { return GainedMedicine;		} }
	#endregion

	// 서버시각을 얻기 위해, 체크용으로 맨 처음 전송시각을 기록해둔다.
	DateTime EndLocalTime;
	string EndTime;
	public string endTime { get { return EndTime; } }

	/// <summary>
	/// Clears the per-request outputs and the shared GameRewardItem collector so that rewards from
	/// an earlier reply are not reported again. ClearArea and Reason keep their values.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();

		GainedEquipments.Clear();
		GainedHeroes.Clear();
		GainedMedicine.Clear();
		
		iMedicineAddCount = 0;

		GameRewardItem.instance.Reset();
	}

	/// <summary>
	/// Returns false without sending when the base Request refuses. Otherwise it posts the form and
	/// returns true before any reply arrives.
	/// </summary>
	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )
			return false;

		List<WebProtocol.Parameter> parms = new List<WebProtocol.Parameter>();
		parms.Add( new WebProtocol.Parameter( "enter_type", "0" ) );
		ResMap mapRes = SceneController.GetMapInfo();
		// Writes the played map into the shared selection before sending. The reply handler may
		// later replace it with the new stage or with 0.
		NormalModeUI.CurrentSelectedMap = mapRes.Index;
		parms.Add( new WebProtocol.Parameter( "map_index", NormalModeUI.CurrentSelectedMap.ToString() ) );

		int index = AccountInfo.instance.currentDeckIndex;
		parms.Add( new WebProtocol.Parameter( "party_index", index.ToString() ) );
		parms.Add( new WebProtocol.Parameter( "end_type", ClearArea ) );

		// The damage and heal maxima are truncated to int before sending, so 1234.9 is sent as
		// 1234.
		parms.Add( new WebProtocol.Parameter( "max_our_damaged", ((int)GameController.MaxDmgPoint).ToString() ) );
		parms.Add( new WebProtocol.Parameter( "action_count", 	GameController.TotAttackCount.ToString() ) );
		parms.Add( new WebProtocol.Parameter( "heal_count", 	GameController.TotHealCount.ToString() ) );
		parms.Add( new WebProtocol.Parameter( "max_our_healed", ((int)GameController.MaxHealPoint).ToString() ) );

		parms.Add( new WebProtocol.Parameter( "packet_type", "3" ) );

		// A retry keeps the first attempt's timestamp, so the speed check in the reply handler
		// measures from the original send.
		if( !bIsRetry )
			EndLocalTime = DateTime.Now;

		StartCoroutine( httpPost( parms, Ack_ReqStoryModeEnd ) );
		return true;
	}

	void Ack_ReqStoryModeEnd( bool bError, string result)
	{
		Ack( bError, result );

		// brief : Error
		if( ErrorCode != (int)NetworkErrorCodeHandler.ErrorCode.OK )
		{
			// Any non-OK code skips every account update below and exits through Succeed with the
			// raw result. This includes the handled codes that Ack turned into
			// ErrorCode_HandledException.
			Succeed( result );
			return;
		}
		
		// These snapshots must be taken before Exp, Level and Heart_Max are overwritten from the
		// reply, so that the Prev fields hold the pre-battle values.
		AccountInfo.instance.Account.PrevLevel = AccountInfo.instance.Account.Level;
		AccountInfo.instance.Account.PrevExp = AccountInfo.instance.Account.Exp;
		AccountInfo.instance.Account.PrevKey_Max = AccountInfo.instance.Account.Key_Max;
		AccountInfo.instance.Account.PrevHeart_Max = AccountInfo.instance.Account.Heart_Max;
		
		//brief : Time
		AccountInfo.instance.ClearTakeFriend();

		// 서버 진행에 의한 능력치 갱신
		EndTime = JsonData_Ack[ "time" ].Value;
		
		// Needs EndLocalTime from Request and EndTime from this reply, and runs before
		// SetServerTime applies the new time.
		HackChecker.HackChecker_End_Speed( EndTime, EndLocalTime );
		AccountInfo.instance.SetServerTime( EndTime );		
		
		AccountInfo.instance.Account.Exp		= JsonData_Ack["user_exp"].Value;
		AccountInfo.instance.Account.Gold		= JsonData_Ack["user_gold"].Value;
		AccountInfo.instance.Account.Level		= JsonData_Ack["user_level"].Value;
		AccountInfo.instance.Account.Heart_Max	= JsonData_Ack[ "user_heart_max" ].Value;
		
		// Story Clear시 MapIndex의 갱신이 된다.
		int preCurrentMap = AccountInfo.instance.Account.StoryModeCurrentMap;		
		AccountInfo.instance.Account.StoryModeCurrentMap = JsonData_Ack["user_last_stage"].AsInt;
		
		int curretMap = AccountInfo.instance.Account.StoryModeCurrentMap;
		// Only a forward move of user_last_stage selects the new map and updates the custom
		// parameter. For example, if GetChapterIndex gives 1 for the old map and 2 for the new
		// one, the request popup opens with chapter 2.
		if( preCurrentMap < curretMap )
		{
			NormalModeUI.CurrentSelectedMap = curretMap;
			AdFrescaHandler.instance.SetCustomParameter( 2, curretMap );

			int preChapter = Utility.Game.GetChapterIndex( preCurrentMap );
			int chapter = Utility.Game.GetChapterIndex( curretMap );
			if( preChapter < chapter )
				Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.StoryMode, new int[] {chapter} );
		}
		
		// Checked after the progress update, so an event-dungeon selection is cleared to 0
		// whichever step set it.
		if( ResouceManager.instance.IsEventDungeonMap( NormalModeUI.CurrentSelectedMap ) )
			NormalModeUI.CurrentSelectedMap = 0;
		
		AccountInfo.instance.CheckAccountLevelUP_SyncKey( JsonData_Ack );
		
		//brief : Items
		JSONNode itemsNode = JsonData_Ack[ "insert_items" ];
		// Each insert_items row is resolved by item_index. Rows with no resource entry are
		// skipped, and int.Parse throws if the index is not numeric text.
		for( int i = 0; i < itemsNode.Count; i++ )
		{
			JSONNode node = itemsNode[ i ];
			
			string itemIndex = node[ "item_index" ].Value;
			ItemRes res = ResouceManager.instance.GetResItem( int.Parse( itemIndex ) );
			if( res == null )
				continue;
			
			string itemSeq = string.Empty;
			string itemGrade = string.Empty;
			
			// Medicine rows carry no seq, so they get an empty UID and grade "0". Every other type
			// reads item_seq and grade from its row.
			switch( res.ItemType )
			{
			case ItemRes.EItemType.MedicineAtk:
			case ItemRes.EItemType.MedicineDef:
			case ItemRes.EItemType.MedicineHp:
				itemSeq		= string.Empty;
				itemGrade	= "0";
				break;
			default:
				itemSeq		= node[ "item_seq" ].Value;
				itemGrade	= node[ "grade" ].Value;
				break;
			}
			
			if( res.ItemType == ItemRes.EItemType.Hero )
			{
				HeroInfo heroInfo	= new HeroInfo();
				
				heroInfo.UID		= itemSeq;
				heroInfo.ResID		= res.RefID;
				heroInfo.Level		= 1;
				// float.Parse needs grade to be numeric text here, and in the equipment and badge
				// branches as well.
				heroInfo.Grade		= float.Parse( itemGrade );
				heroInfo.WeaponID	= string.Empty;
				heroInfo.ArmorID	= string.Empty;
				heroInfo.AccessoryID = string.Empty;

				heroInfo.ClearExtraInfo();
				
				heroInfo.MakeTime	= string.Empty;
				
				// brief : set Type
				ResCreature row = ResouceManager.instance.GetRes( heroInfo.ResID );
				// Maps the creature's character type to a type-code string. Any type not listed
				// gets "0".
				switch( row.CharType )
				{
				case ResCreature.eCharacterType.Material:			heroInfo.Type = "1";	break;
				case ResCreature.eCharacterType.EventCharacter:		heroInfo.Type = "2";	break;
				case ResCreature.eCharacterType.EventMaterial:		heroInfo.Type = "3";	break;
				case ResCreature.eCharacterType.TranscendMaterial:	heroInfo.Type = "4";	break;
				default:											heroInfo.Type = "0";	break;
				}
				
				heroInfo.Transcend = 0;
				heroInfo.bIsNew = true;
				
				AccountInfo.instance.AddHero( heroInfo );

				// codex : Hero Add to HeroBook.
				AccountInfo.instance.AddHeroBookItem( heroInfo.ResID, false );
				GainedHeroes.Add(heroInfo.UID);
			}
			else if( res.ItemType == ItemRes.EItemType.Weapon ||
			         res.ItemType == ItemRes.EItemType.Armor ||
			         res.ItemType == ItemRes.EItemType.Acces )
			{
				EquipmentInfo equipmentInfo = new EquipmentInfo();
				
				equipmentInfo.UID = itemSeq;
				equipmentInfo.ResID = res.RefID;
				switch( res.ItemType )
				{
				// The slot string follows the item type: weapon "0", armor "1", accessory "2".
				case ItemRes.EItemType.Weapon:			equipmentInfo.EquipSlot = 0.ToString( );	break;
				case ItemRes.EItemType.Armor:			equipmentInfo.EquipSlot = 1.ToString( );	break;
				case ItemRes.EItemType.Acces:			equipmentInfo.EquipSlot = 2.ToString( );	break;
				}
				
				equipmentInfo.Grade = float.Parse( itemGrade );
				equipmentInfo.SetOptionList( node );
				
				equipmentInfo.Enchant = 0;
				equipmentInfo.Enchant_Point = 0;
				equipmentInfo.bIsNew = true;
				
				equipmentInfo.TranscendValue = 0;
				
				AccountInfo.instance.AddEquipment( equipmentInfo );
				GainedEquipments.Add( equipmentInfo.UID );
			}
			else if( res.ItemType == ItemRes.EItemType.Badge )
			{
				BadgeInfo badgeInfo = new BadgeInfo( );
				
				badgeInfo.UID = itemSeq;
				// Badges use the raw item_index as ResID rather than res.RefID, and take their
				// slot from badge_type.
				badgeInfo.ResID = int.Parse( itemIndex );
				badgeInfo.Grade = float.Parse( itemGrade );
				badgeInfo.SetEquipSlot( node["badge_type"].AsInt );
				
				badgeInfo.bIsNew = true;
				badgeInfo.isEquip = 0;
				AccountInfo.instance.AddBadge( badgeInfo );
				// Badge UIDs go into the equipment list, so gainedEquipments mixes equipment and
				// badges.
				GainedEquipments.Add( badgeInfo.UID );
			}
			else if( res.ItemType == ItemRes.EItemType.MedicineDef ||
			         res.ItemType == ItemRes.EItemType.MedicineAtk ||
			         res.ItemType == ItemRes.EItemType.MedicineHp )
			{
				iMedicineAddCount = node[ "add_amount" ].AsInt;
				
				string remainAmount = node[ "remain_amount" ].Value;
				switch( res.ItemType )
				{
				// remain_amount replaces the stored count outright rather than having add_amount
				// added to it.
				case ItemRes.EItemType.MedicineAtk:		AccountInfo.instance.Account.MedicineAtkCount = int.Parse( remainAmount );	break;
				case ItemRes.EItemType.MedicineDef:		AccountInfo.instance.Account.MedicineDefCount = int.Parse( remainAmount );	break;
				case ItemRes.EItemType.MedicineHp:		AccountInfo.instance.Account.MedicineHPCount = int.Parse( remainAmount );	break;
				default:																																				break;
				}
				
				GainedMedicine.Add( itemIndex );
			}
			else
			{
				// Any type that is not a hero, equipment, badge or medicine is passed to
				// GameRewardItem with its index and add_amount.
				GameRewardItem.instance.TakeNormal( res.ItemType, int.Parse( itemIndex ), node[ "add_amount" ].AsInt );
			}
		}

		//brief : Hero
		JSONNode heroNode = JsonData_Ack[ "user_update_heros" ];
		for (int i = 0; i < heroNode.Count; ++i)
		{
			var node = heroNode[ i ];
			
			// Each hero_seq must already be held by the account. The Prev values are copied before
			// the new level and exp overwrite them.
			HeroInfo heroInfo = AccountInfo.instance.GetHero( node[ "hero_seq" ].Value );
			
			heroInfo.ResID		= int.Parse( node[ "hero_index" ].Value );
			heroInfo.Type		= node[ "type" ].Value;
			
			heroInfo.PrevLevel	= heroInfo.Level;
			heroInfo.PrevExp	= heroInfo.Exp;
			
			heroInfo.Level		= node[ "level" ].AsFloat;
			heroInfo.Grade		= node[ "grade" ].AsFloat;
			heroInfo.Enchant	= node[ "enchant" ].AsFloat;
			heroInfo.EnchantPoint = node[ "enchant_point" ].AsInt;
			
			heroInfo.Exp		= node[ "exp" ].AsFloat;
			heroInfo.Transcend	= node[ "transcend" ].AsFloat;
			
			heroInfo.WeaponID	= node[ "weapon_seq" ].Value;
			heroInfo.ArmorID	= node[ "armor_seq" ].Value;
			heroInfo.AccessoryID = node[ "accessory_seq" ].Value;
			
			heroInfo.MakeTime	= node[ "make_time" ].Value;
		}
		
		//brief : Hero MaxLevelUP
		JSONNode heroesNode = JsonData_Ack[ "hero_max_level_up" ];
		// Heroes the account already marks as master are skipped. The rest are inserted at the
		// front, so reply order is reversed: [5, 8] puts 8 before 5.
		for( int i = 0; i < heroesNode.Count; i++ )
		{
			int heroIndex = heroesNode[i].AsInt;
			if( AccountInfo.instance.IsMasterHero( heroIndex ) == false ) {
				PopupUI_MaxLevel.MasterHeros.Insert( 0, heroesNode[ i ].AsInt );
			}
		}

		//brief : Currencies
		// comment : Energy는 Server Increase!
		AccountInfo.instance.Account.Gem = JsonData_Ack[ "user_crystal" ].Value;
		
		//brief : Quest
		JSONNode questsNode = JsonData_Ack[ "user_quest" ];
		// Regular quests carry only an index and a qualification. The story quests below also set
		// action, level and the StoryQuest type, and go to the same popup.
		for( int i = 0; i < questsNode.Count; i++ )
		{
			JSONNode node = questsNode[ i ];
			PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			questInfo.QuestIdx = node[ "quest_index" ].AsInt;
			questInfo.Qualification = node[ "qualification" ].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest( questInfo );
		}
		
		JSONNode questsNode_Story = JsonData_Ack[ "user_story_quest" ];
		for( int i = 0; i < questsNode_Story.Count; i++ )
		{
			JSONNode node = questsNode_Story[ i ];
			PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			questInfo.QuestIdx = node[ "quest_index" ].AsInt;
			questInfo.QuestAction = node[ "quest_action" ].AsInt;
			questInfo.Qualification = node[ "qualification" ].AsInt;
			questInfo.QuestLevel = node[ "level" ].AsInt;
			questInfo.type = ResQuest.EQuestType.StoryQuest;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest( questInfo );
		}
		
		Succeed( result );
	}

	/// <summary>
	/// Connection errors and unknown codes call Failed and return that code. The two grouped codes
	/// set HackUser, and OK leaves Reason at None.
	/// </summary>
	protected override int Ack( bool bError, string result )
	{
		// Cleared first so that a HackUser reason from an earlier reply does not carry over into
		// Completed.
		Reason = FailedReason.None;
		if( bError )
		{
			ErrorCode = ErrorCode_CannotConnect;
			
			Failed( result );
			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData( result, out JsonData_Ack, true );
		switch( ErrorCode )
		{
		case (int)NetworkErrorCodeHandler.ErrorCode.OK:
			Reason = FailedReason.None;
			break;
			
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_InvalidGameKey:		// brief : Hack Client
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_HackUser:			// brief : Hack Server
			Reason = FailedReason.HackUser;
			break;
			
		default:
			Failed( ErrorCode.ToString( ) );
			return ErrorCode;
		}

		// Handled non-OK codes become ErrorCode_HandledException. The reply handler's OK check
		// then fails, while Reason keeps the cause for Completed.
		if( ErrorCode != (int)NetworkErrorCodeHandler.ErrorCode.OK )
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}
	
	/// <summary>
	/// Runs the base completion first, then shows the localized confirm box only for HackUser.
	/// </summary>
	protected override void Completed( bool bError, string result )
	{
		base.Completed( bError, result );
		
		// brief : 처리
		switch( Reason )
		{
		case FailedReason.HackUser:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm,
			                                                        Localization.Get( "ErrorHackNormal" ), HackCallback, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		}
	}

	void HackCallback( bool bResult )
	{
		// The button result is ignored, and the scene at build index 0 is loaded.
		Application.LoadLevel( 0 );
	}
}
