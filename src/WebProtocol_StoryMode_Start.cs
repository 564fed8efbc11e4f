/*
 * Sends the story-mode start request and prepares local state for the battle from the server's
 * reply. Request posts the map, the deck and the chosen friend, and Ack maps the reply code to a
 * FailedReason. On OK, Ack_ReqStoryModeStart stores the start time and game key, snapshots the
 * account Prev values, reads per-area gold and exp, builds the battle friend with its equipment
 * and badges, and runs SimulateLevelUP. The simulation walks areas 1 to 3 in order, carrying each
 * deck hero's projected exp and level through HeroesExp and HeroesLevel, and records gains in
 * DicLevelUP for GetLevelUPHeroes. Completed shows the message for any failure reason.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;


/// <summary>
/// One hero's projected level gain in one area: the UID plus the number of levels gained. Going
/// from level 5 to 7 stores 2.
/// </summary>
public struct LevelUPElement
{
	public string UID;
	public int LevelUP;
	
	public LevelUPElement( string uID, int levelUP )
	{
		UID = uID;
		LevelUP = levelUP;
	}
}

public class WebProtocol_StoryMode_Start : WebProtocol
{
	/// <summary>
	/// Keyed by area 1 to 3. An area has a list only when at least one hero levels up there, so
	/// GetLevelUPHeroes returns null for the other areas.
	/// </summary>
	Dictionary<int, List<LevelUPElement>> DicLevelUP = new Dictionary<int, List<LevelUPElement>>();
	
	// key : UID, value : Exp
	Dictionary <string, int> HeroesExp = new Dictionary<string, int>();
	// key : UID, value : Level
	Dictionary <string, int> HeroesLevel = new Dictionary<string, int>();
	
	private enum FailedReason
	{
		None,
		HaveNotFriend,
		KeyFailed,
		FriendCool,
		NotEnterEventMap,
		OverCountEventMap,
		NotEventPeriod,
		PauseEvent,
	}

	/// <summary>
	/// Ack does not clear this field, so it keeps its value until Reset runs. Completed picks its
	/// message from it.
	/// </summary>
	private FailedReason Reason = FailedReason.None;

	/// <summary>
	/// in Seconds
	/// </summary>
	string StartedTime;
	public string startedTime { get { return StartedTime;} }

	string GainedItem;

	// 최초 3챕터까지의 클리어 기준 골드 보상
	public int[] OriginalGold = new int[ GameController.HandledAreaCount ];
	// 보상범위 보너스 발동으로 증가된 골드
	public int[] GaiedBuffGold = new int[ GameController.HandledAreaCount ];
	// 캐릭터 한정 직업 보너스 발동으로 증가된 골드
	public int[] GaiedCharBuffGold = new int[ GameController.HandledAreaCount ];
	// 지배던전 보너스 발동으로 증가된 골드
	public int[] GaiedDominionBuffGold = new int[ GameController.HandledAreaCount ];
	
	/// <summary>
	/// Raw gold strings from the reply, with index i holding area i+1, exposed as-is through
	/// gainedGold.
	/// </summary>
	string[] GainedGold = new string[ 3 ];
	public string[] gainedGold	{ get { return GainedGold; } }

	/// <summary>
	/// Request looks this UID up to fill the friend fields. The reply handler uses it for the
	/// battle friend and for the last-use stamp.
	/// </summary>
	string FriendUID = string.Empty;
	public string friendUID	
	{ 
		get { return FriendUID; } 
		set{ FriendUID = value; }
	}

	/// <summary>
	/// Per-area exp as text. SimulateLevelUP int.Parses all three entries, so each must be integer
	/// text.
	/// </summary>
	string[] GainedExp = new string[ 3 ];
	
	/// <summary>
	/// Clears the reason and the simulation state. HeroesExp and HeroesLevel must be empty before
	/// SetHeroesExpAndLevel adds to them.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
		Reason = FailedReason.None;
		DicLevelUP.Clear();
		HeroesExp.Clear();
		HeroesLevel.Clear();
	}

	/// <summary>
	/// Runs the base completion, then shows one localized confirm box for the failure reason. For
	/// HaveNotFriend it first removes the friend from the local list.
	/// </summary>
	protected override void Completed( bool bError, string result )
	{
		base.Completed( bError, result );
		
		switch( Reason )
		{
		case FailedReason.HaveNotFriend:
			AccountInfo.instance.RemoveFriend( FriendUID );
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm, Localization.Get( "ErrorFriendCall" ),
				null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
			
		case FailedReason.KeyFailed:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm, Localization.Get( "ErrorKeyFailed" ),
				null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
			
		case FailedReason.FriendCool:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm, Localization.Get( "ErrorFriendCool" ),
				null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;

		case FailedReason.NotEnterEventMap:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "EventDungeonNotice07" ),
			                                                        null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;

		case FailedReason.OverCountEventMap:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "EventDungeonNotice04" ),
			                                                        null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;

		case FailedReason.NotEventPeriod:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "EventDungeonNotice05" ),
			                                                        null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
			
		case FailedReason.PauseEvent:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "EventDungeonNotice06" ),
			                                                        null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;

		default:
			for( int index = 1; index <= GameController.HandledAreaCount; ++index )
			{
				if( DicLevelUP.ContainsKey( index ) == false )
					continue;

				string argument = "Area " + index + " LevelUP Heroes : ";
				for( int heroIndex = 0; heroIndex < DicLevelUP[ index ].Count; heroIndex++ )
				{
					argument = argument + DicLevelUP[ index ][ heroIndex ].UID;
					argument = argument + " LevelUP : ";
					argument = argument + DicLevelUP[ index ][ heroIndex ].LevelUP;
					argument = argument + " ";
				}
			}
			break;
		}
	}

	/// <summary>
	/// Connection errors and unrecognised codes call Failed and return that code. Each listed code
	/// sets a FailedReason and is returned as ErrorCode_HandledException, so the reply handler's OK
	/// check fails.
	/// </summary>
	protected override int Ack( bool bError, string result )
	{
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
			break;
			
		// The three codes for a missing or invalid friend share HaveNotFriend.
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_NotExitFriend_Character:		// brief : 존재하지 않음
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_NotExitFriend_Party:
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_InvalidFriendInfo:
			Reason = FailedReason.HaveNotFriend;
			break;
			
		// These three codes share FriendCool and show the same message.
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_NoEnoughFriendTime:			// brief : 쿨타임
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_FriendCall_NotMutual:
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_FriendCall_NotifyOnly:
			Reason = FailedReason.FriendCool;
			break;
			
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_CryptoVerifyFailed:
			Reason = FailedReason.KeyFailed;
			break;
			
		case (int)NetworkErrorCodeHandler.ErrorCode.FB_NotDiscoverEventMap:
			Reason = FailedReason.NotEnterEventMap;
			break;

		case (int)NetworkErrorCodeHandler.ErrorCode.FB_OverCountEventMap:
			Reason = FailedReason.OverCountEventMap;
			break;

		case (int)NetworkErrorCodeHandler.ErrorCode.FB_NotEventPeriod:
			Reason = FailedReason.NotEventPeriod;
			break;

		case (int)NetworkErrorCodeHandler.ErrorCode.FB_InvalidEventMapStatus:
			Reason = FailedReason.PauseEvent;
			break;

		default:
			Failed( ErrorCode.ToString( ) );
			return ErrorCode;
		}
		
		if( ErrorCode != (int)NetworkErrorCodeHandler.ErrorCode.OK )
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}
	
	/// <summary>
	/// Returns false without sending when the base Request refuses. The map is read from the scene
	/// but not written to the UI selection.
	/// </summary>
	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )
			return false;
	
		List<WebProtocol.Parameter> parms = new List<WebProtocol.Parameter>();
		parms.Add( new WebProtocol.Parameter( "enter_type", "0" ) );
		ResMap mapRes = SceneController.GetMapInfo();
		parms.Add( new WebProtocol.Parameter( "map_index", mapRes.Index.ToString() ) );
		int index = AccountInfo.instance.currentDeckIndex;
		parms.Add( new WebProtocol.Parameter( "party_index", index.ToString() ) );
		
		//brief : Set Friend! -
		FriendInfo friendInfo = AccountInfo.instance.FindFriend( FriendUID );
		// With no matching friend, only an empty friend_nickname is sent. friend_type and
		// friend_auth_seq are added only when the friend is found.
		if( friendInfo == null )
			parms.Add( new WebProtocol.Parameter( "friend_nickname", string.Empty ) );
		else
		{
			parms.Add( new WebProtocol.Parameter( "friend_nickname", friendInfo.NickName ) );
			int friendType = (int)friendInfo.Type;
			parms.Add( new WebProtocol.Parameter( "friend_type", friendType.ToString() ) );
			parms.Add( new WebProtocol.Parameter( "friend_auth_seq", friendInfo.TypeUserID ) );
		}
		
		parms.Add( new WebProtocol.Parameter( "packet_type", "2" ) );
		
		StartCoroutine( httpPost( parms, Ack_ReqStoryModeStart) );
		return true;
	}

	/// <summary>
	/// Non-OK replies exit through Succeed without touching any state. On OK the steps below run in
	/// order, and SimulateLevelUP must come after GainedExp is filled.
	/// </summary>
	void	Ack_ReqStoryModeStart( bool bError, string result)
	{
		Ack( bError, result );

		// brief : Error
		if( ErrorCode != (int)NetworkErrorCodeHandler.ErrorCode.OK )
		{
			Succeed( result );
			return;
		}
		
		//brief : Time
		AccountInfo.instance.startedLocalTime = DateTime.Now;
		// Parsed after the local clock is recorded, then passed to SetServerTime and to the speed
		// check.
		StartedTime = JsonData_Ack["time"].Value;
		AccountInfo.instance.SetServerTime( StartedTime );
		
		HackChecker.HackChecker_Start_Speed( StartedTime );

		//brief : Security
		AccountInfo.instance.Account.Key = JsonData_Ack[ "game_key" ].Value;
		AccountInfo.instance.Account.Key_PassedTimeAfterUpdated = JsonData_Ack[ "key_time" ].AsFloat;
		
		// Account values are snapshotted before the battle so that later gains can be measured
		// against them.
		AccountInfo.instance.Account.PrevLevel = AccountInfo.instance.Account.Level;
		AccountInfo.instance.Account.PrevExp = AccountInfo.instance.Account.Exp;
		AccountInfo.instance.Account.PrevKey_Max = AccountInfo.instance.Account.Key_Max;
		AccountInfo.instance.Account.PrevHeart_Max = AccountInfo.instance.Account.Heart_Max;
		
		// 지배던전 Gold 보상던전 정보를 비워준다.
		HeavenHellBuffManager.Clear();

		//brief : Acquired
		// ROUND 2 : Gold 만을 우선적으로 보냄. (Sync하지 않아도 됨)
		GainedGold[0] = JsonData_Ack[ "area1_gold" ].Value;
		GainedGold[1] = JsonData_Ack[ "area2_gold" ].Value;
		GainedGold[2] = JsonData_Ack[ "area3_gold" ].Value;

		// 전체 구역이 아닌 개별 Buff를 받아온다.
		// Round 3
		GaiedBuffGold[0] = JsonData_Ack[ "buff_area1_gold" ].AsInt;
		GaiedBuffGold[1] = JsonData_Ack[ "buff_area2_gold" ].AsInt;
		GaiedBuffGold[2] = JsonData_Ack[ "buff_area3_gold" ].AsInt;
		
		GaiedCharBuffGold[0]   = JsonData_Ack[ "limited_area1_gold" ].AsInt;
		GaiedCharBuffGold[1]   = JsonData_Ack[ "limited_area2_gold" ].AsInt;
		GaiedCharBuffGold[2]   = JsonData_Ack[ "limited_area3_gold" ].AsInt;
		
		OriginalGold[ 0 ] = JsonData_Ack[ "original_area1_gold" ].AsInt;
		OriginalGold[ 1 ] = JsonData_Ack[ "original_area2_gold" ].AsInt;
		OriginalGold[ 2 ] = JsonData_Ack[ "original_area3_gold" ].AsInt;

		// Round 7
		GaiedDominionBuffGold[ 0 ] = JsonData_Ack[ "domination_area1_gold" ].AsInt;
		GaiedDominionBuffGold[ 1 ] = JsonData_Ack[ "domination_area2_gold" ].AsInt;
		GaiedDominionBuffGold[ 2 ] = JsonData_Ack[ "domination_area3_gold" ].AsInt;
		
		GainedExp[ 0 ] = JsonData_Ack[ "area1_exp" ].Value;
		GainedExp[ 1 ] = JsonData_Ack[ "area2_exp" ].Value;
		GainedExp[ 2 ] = JsonData_Ack[ "area3_exp" ].Value;
		
		//brief : Battle Friend
		AccountInfo.instance.battleFriends.Clear();
		
		JSONNode tempHeroNode = JsonData_Ack[ "friend_hero_info" ];
		// Both checks must pass. Otherwise no battle friend is built, and battleFriends stays
		// empty after the Clear above.
		if( tempHeroNode != null && tempHeroNode.AsObject != null)
		{
			FriendBattleInfo battleFriend = new FriendBattleInfo(FriendUID);
			if (battleFriend.heroInfo == null)
				battleFriend.heroInfo = new HeroInfo();
			
			battleFriend.heroInfo.Grade			= tempHeroNode[ "grade" ].AsFloat;
			battleFriend.heroInfo.UID			= tempHeroNode[ "hero_seq" ].Value;
			// int.Parse and float.Parse on this line and the next three require those fields to be
			// numeric text.
			battleFriend.heroInfo.ResID			= int.Parse( tempHeroNode[ "hero_index" ].Value );
			battleFriend.heroInfo.Type			= tempHeroNode[ "type" ].Value;
			battleFriend.heroInfo.Level			= float.Parse( tempHeroNode[ "level" ].Value );
			battleFriend.heroInfo.Enchant		= float.Parse( tempHeroNode[ "enchant" ].Value );
			battleFriend.heroInfo.Transcend		= float.Parse( tempHeroNode[ "transcend" ].Value );
			
			battleFriend.heroInfo.WeaponID		= tempHeroNode[ "weapon_seq" ].Value;
			battleFriend.heroInfo.ArmorID		= tempHeroNode[ "armor_seq" ].Value;
			battleFriend.heroInfo.AccessoryID	= tempHeroNode[ "accessory_seq" ].Value;
			battleFriend.heroInfo.MakeTime		= tempHeroNode[ "make_time" ].Value;
			
			battleFriend.heroInfo.TreeSkillIndex		= tempHeroNode[ "skill_index" ].AsFloat;
			battleFriend.heroInfo.TreeSkillIndex_Raid	= tempHeroNode[ "skill_index_2" ].AsFloat;
			
			battleFriend.heroInfo.MedicineUseAtk	= tempHeroNode[ "medicine_attack_use" ].AsFloat;
			battleFriend.heroInfo.MedicineUseDef	= tempHeroNode[ "medicine_defense_use" ].AsFloat;
			battleFriend.heroInfo.MedicineUseHp		= tempHeroNode[ "medicine_hp_use" ].AsFloat;
			
			// The badge IDs matched further down are not assigned directly anywhere in this
			// method.
			battleFriend.heroInfo.SetExtraInfo( tempHeroNode );
			
			JSONNode tempItemNode = JsonData_Ack[ "friend_item_info" ];
			// Each friend item is matched by item_seq against the hero's weapon, armor and
			// accessory IDs. An item matching none is dropped, and a later match overwrites an
			// earlier one in the same slot.
			for( int i = 0; i < tempItemNode.Count; ++i )
			{
				JSONNode node = tempItemNode[ i ];
				string mouse = node[ "item_seq" ].Value;
				var equipmentInfo = new EquipmentInfo();
				equipmentInfo.SetProperty( node );
				equipmentInfo.SetOptionList( node );
				
				if( battleFriend.heroInfo.WeaponID == mouse )
					battleFriend.WeaponInfo = equipmentInfo;
				else if( battleFriend.heroInfo.ArmorID == mouse )
					battleFriend.ArmorInfo = equipmentInfo;
				else if( battleFriend.heroInfo.AccessoryID == mouse )
					battleFriend.AccessoryInfo = equipmentInfo;
			}
			
			JSONNode tempBadgeNode = JsonData_Ack[ "friend_badge_info" ];
			// Each badge is matched by badge_index against six badge IDs, and the first match
			// wins. Unmatched badges are dropped.
			for( int i = 0; i < tempBadgeNode.Count; ++i )
			{
				JSONNode node = tempBadgeNode[ i ];
				string badgeUID = node[ "badge_index" ].Value;
				var badgeInfo = new BadgeInfo();
				badgeInfo.SetProperty( node );
				badgeInfo.SetEquipSlot( node["badge_type"].AsInt );
				badgeInfo.SetOptionList( node );
				
				if( battleFriend.heroInfo.GuardianBadgeID == badgeUID )
					battleFriend.GuardianBadge = badgeInfo;
				else if( battleFriend.heroInfo.ChampionBadgeID == badgeUID )
					battleFriend.ChampionBadge = badgeInfo;
				else if( battleFriend.heroInfo.MagicalpowersBadgeID == badgeUID )
					battleFriend.MagicalpowersBadge = badgeInfo;
				else if( battleFriend.heroInfo.CureBadgeID == badgeUID )
					battleFriend.CureBadge = badgeInfo;
				else if( battleFriend.heroInfo.HeavenBadgeID == badgeUID )
					battleFriend.HeavenBadge = badgeInfo;
				else if( battleFriend.heroInfo.HellBadgeID == badgeUID )
					battleFriend.HellBadge = badgeInfo;
			}
			
			AccountInfo.instance.battleFriends.Add(battleFriend);
		}
		
		// Stamps the friend's last use with the server time, formatted as yyyy-MM-dd HH:mm:ss. A
		// UID not found in the friend list is skipped.
		var friend = AccountInfo.instance.FindFriend(FriendUID);
		if( friend != null )
			friend.LastStoryTakeTime = AccountInfo.instance.serverTime.ToString( "yyyy-MM-dd HH:mm:ss" );
		
		SimulateLevelUP( );
		PopupUI_RetrySelectParty.SelectedFriendUID = string.Empty;
		
		Succeed( result );
	}
	
	/// <summary>
	/// Returns the stored list itself rather than a copy, or null when no hero levels up in that
	/// area.
	/// </summary>
	public List<LevelUPElement> GetLevelUPHeroes( int area )
	{
		if (DicLevelUP.ContainsKey(area) == false)
			return null;
		
		return DicLevelUP[area];	
	}


	/// <summary>
	/// Projects areas 1, 2 and 3 in that order. Each area starts from the exp and level left by the
	/// previous one.
	/// </summary>
	void SimulateLevelUP()
	{
		SetHeroesExpAndLevel();
		
		// brief : Area1
		int ExpUP = int.Parse(GainedExp[0]);
		AddHeroPossibleLevelUP(1, ExpUP);
		
		// brief : Area2
		ExpUP = int.Parse(GainedExp[1]);
		AddHeroPossibleLevelUP(2, ExpUP);

		// brief : Area3
		ExpUP = int.Parse(GainedExp[2]);
		AddHeroPossibleLevelUP(3, ExpUP);
	}
	
	/// <summary>
	/// Seeds the simulation from the current deck and sets each real hero's Prev exp and level.
	/// Dictionary.Add throws if a UID is already present, for example the same hero in two slots or
	/// a second run without Reset.
	/// </summary>
	void SetHeroesExpAndLevel()
	{
		// brief : 동료 캐릭터를 포함한 4명 모두에 대해!
		for (int i = 0; i < GameDefine.HERO_COUNT_AT_TEAM; i++)
		{
			HeroInfo hero = AccountInfo.instance.GetHeroInfoFromCurrentDeckSlot(i);
			if (hero == null)
				continue;
			
			hero.PrevExp	= hero.Exp;
			hero.PrevLevel	= hero.Level;
			
			HeroesExp.Add(hero.UID, (int)hero.Exp);
			HeroesLevel.Add(hero.UID, (int)hero.Level);
		}
	}

	/// <summary>
	/// For each deck hero, adds ExpUP to the carried exp and raises the level while the total
	/// reaches GetExp for the next level. Example: level 5, exp 100, ExpUP 60, GetExp(6)=120 and
	/// GetExp(7)=200 give exp 160, level 6, and an entry with gain 1.
	/// </summary>
	void AddHeroPossibleLevelUP(int AreaIndex, int ExpUP)
	{
		// brief : 동료 캐릭터를 포함한 4명 모두에 대해!
		for (int i = 0; i < GameDefine.HERO_COUNT_AT_TEAM; i++)
		{
			HeroInfo hero = AccountInfo.instance.GetHeroInfoFromCurrentDeckSlot(i);
			if (hero == null)
				continue;
				
			// brief : Max Lv.
			int maxLevel = ( hero.IsImmortalWarrior == true ) ? 35 : 30;
			// The cap compares the hero's stored Level, not the simulated one. Within the
			// simulation, only a negative GetExp stops the climb.
			if( hero.Level >= maxLevel )
				continue;
			
			int Exp			= HeroesExp[hero.UID];
			int CurrentLevel= HeroesLevel[hero.UID];
			
			// A negative GetExp means no next level is defined, so the hero is skipped without
			// adding exp.
			int NextExpNeeded = ResouceManager.instance.GetExp(CurrentLevel + 1, hero.IsImmortalWarrior);
			if( NextExpNeeded < 0 )
				continue;
			
			Exp += ExpUP;
			// The list is created only when the first threshold is met. That same condition makes
			// the loop raise at least one level, so every created list receives an entry.
			if( Exp >= NextExpNeeded && !DicLevelUP.ContainsKey( AreaIndex ) )
				DicLevelUP.Add( AreaIndex, new List<LevelUPElement>() );
			
			while( true )
			{
				NextExpNeeded = ResouceManager.instance.GetExp( CurrentLevel + 1, hero.IsImmortalWarrior );
				if( NextExpNeeded < 0 )
					break;
				
				// Exp is never reduced on a level-up, so each GetExp value is compared against the
				// running total.
				if( Exp < NextExpNeeded )
					break;
				
				CurrentLevel++;
			}
			
			// brief : Up Lv.
			if( CurrentLevel > HeroesLevel[hero.UID] )
				DicLevelUP[AreaIndex].Add( new LevelUPElement( hero.UID, CurrentLevel - HeroesLevel[hero.UID] ) );
			
			// brief : Store
			HeroesExp[hero.UID]		= Exp;
			// Carries the projected exp and level to the next area's call. The gain recorded just
			// above is measured from the level carried in, so it counts levels for this area only.
			HeroesLevel[hero.UID]	= CurrentLevel;
		}
	}
}
