/*
 * Sends the guild territory-mode requests to the server and applies each reply to the shared
 * account state. A caller sets reqType, and for some kinds LandIndex, FriendUID, damage, gold and
 * point, then calls Request. Request posts packet 161 with the numeric request kind and starts a
 * coroutine whose callback is the matching Ack handler. Every handler first runs Ack, which turns
 * the server result code into ErrorCode and a FailedReason, and parses the JSON body only when
 * that code is success. After the base class finishes, Completed reads the stored FailedReason to
 * show a message for the three recognised server refusals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


using SimpleJSON;

/// <summary>
/// Fields set before Request and values parsed by the handlers stay on the instance between calls,
/// and most parsed results are written into Singleton&lt;AccountInfo&gt; rather than kept here.
/// </summary>
public class WebProtocol_DominionMode : WebProtocol
{
	/// <summary>
	/// Numbering starts at 1 and each value is sent as the "type" parameter, so LobbyInfo is 1
	/// through Training 6; inserting or reordering members changes what the server receives.
	/// </summary>
	public enum EReqType
	{
		LobbyInfo = 1,
		LandEnter,
		GameStart,//Normal, Training
		GameEnd,//GameResult and NextUserInfo
		LandState,//Get all guild who dominion this game
		Training,
	}

	/// <summary>
	/// Filled by Ack from the server result code and read by Completed to pick a message; None
	/// shows nothing.
	/// </summary>
	enum FailedReason{
		None = 0,
		NoGameStart,
		AccountTime,
		NotEnoughGuildHeart,
	}

	/// <summary>
	/// Set back to None at the start of every Ack, so a reason from an earlier reply never carries
	/// into the next Completed.
	/// </summary>
	FailedReason	Reason;
	public EReqType reqType;

	//LobbyInfo
	public int BossGiftCrystal;

	string	strLandIndex;
	string	strMapIndex;
	string	strJoinCount;
	string	BossGiveDamage;

	/// <summary>
	/// Sent as is_retry with GameEnd; it is separate from the bIsRetry flag that decides whether
	/// EndLocalTime is refreshed.
	/// </summary>
	public int		IsRetry;

	string GetGold;
	string GetPoint;

	/// <summary>
	/// Local clock time taken when a GameEnd request is sent, later passed with the server's reply
	/// time to HackChecker_End_Speed.
	/// </summary>
	DateTime	EndLocalTime;
	
	/// <summary>
	/// Three party slots sent as member1 to member3; the reply handlers treat "0" as an empty slot.
	/// Entries are null until assigned.
	/// </summary>
	public string[] FriendUID = new string[3];
	

	public WebProtocol_DominionMode()
	{
		fWaitingIndicatorDelayTime = 0f;
	}

	public int LandIndex  
	{ 
		// TryParse makes the getter return 0 when strLandIndex is null or not a number, for
		// example before LandIndex has ever been set.
		get { int val = 0; if(int.TryParse(strLandIndex, out val)) return val; else return 0; }
		set { strLandIndex = value.ToString(); } 
	}

	public int MapIndex  
	{ 
		// strMapIndex is filled by the LandEnter, GameStart or Training replies; int.Parse throws
		// if this is read before any of them or if the server sent a non-number.
		get { return int.Parse(strMapIndex); } 
	}

	public int JoinCount  
	{ 
		// int.Parse throws when strJoinCount is null or not numeric.
		get { return int.Parse(strJoinCount); } 
	}

	public string bossGiveDamage
	{
		set	{ BossGiveDamage = value;	}
		get { return BossGiveDamage; }
	}

	public string getGold
    {
        set { GetGold = value; }
        get { return GetGold; }
    }

    public string getPoint
    {
        set { GetPoint = value; }
        get { return GetPoint; }
    }

	protected override void Reset()
	{
		base.Reset ();
		// BossGiftCrystal is cleared only when resetting for GameEnd, the one reply that sets it;
		// other request kinds leave the last reward readable.
		if(reqType == EReqType.GameEnd)
		{
			BossGiftCrystal = 0;
		}
	}

	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// If the base refuses to start the request, nothing is posted and false is returned.
		if(!base.Request(InOnSucceed, InOnFailed)) return false;

		List<Parameter> pList = new List<Parameter>();
		// Every request kind shares packet 161; the server tells them apart by the "type" value.
		pList.Add(new Parameter("packet_type", (161).ToString()));
		pList.Add(new Parameter("type", ((int)reqType).ToString()));

		switch(reqType)
		{
		case EReqType.LobbyInfo:
			StartCoroutine(httpPost(pList, AckLobbyInfo));
			break;

		case EReqType.LandEnter:
			// The stored string is sent as is, so LandIndex must be set before a LandEnter
			// request.
			pList.Add(new Parameter("no_territory", strLandIndex));
			StartCoroutine(httpPost(pList, AckLandEnter));
			break;

		case EReqType.GameStart:
			{
				// The three slots go out unfiltered, "0" included; the reply handler later packs
				// the non-"0" ones.
				pList.Add(new Parameter("member1", FriendUID[0]));
				pList.Add(new Parameter("member2", FriendUID[1]));
				pList.Add(new Parameter("member3", FriendUID[2]));

				// The account's currently selected deck index is sent as party_index.
				int squadIndex = Singleton<AccountInfo>.instance.currentDeckIndex;

				pList.Add(new Parameter("party_index", (squadIndex).ToString()));

				StartCoroutine(httpPost(pList, AckGameStart));
			}
			break;

		// Training sends exactly the same parameters as GameStart; only the type value and the
		// reply handler differ.
		case EReqType.Training:
			{
				pList.Add(new Parameter("member1", FriendUID[0]));
				pList.Add(new Parameter("member2", FriendUID[1]));
				pList.Add(new Parameter("member3", FriendUID[2]));

				int squadIndex = Singleton<AccountInfo>.instance.currentDeckIndex;

				pList.Add(new Parameter("party_index", (squadIndex).ToString()));

				StartCoroutine(httpPost(pList, AckTraining));
			}
			break;

		case EReqType.GameEnd:
			pList.Add(new Parameter("is_retry", 			IsRetry.ToString()));
			pList.Add(new Parameter("damage", 				BossGiveDamage));
			pList.Add(new Parameter("point", 				GetPoint));
			pList.Add(new Parameter("gold", 				GetGold));
			// The statistics come from static GameController values; the two point values are cast
			// to int, dropping any fraction, so 1234.9 is sent as 1234.
			pList.Add(new Parameter("max_our_damaged", 		((int)GameController.MaxDmgPoint).ToString()));
			pList.Add(new Parameter("action_count", 		GameController.TotAttackCount.ToString()));
			pList.Add(new Parameter("heal_count", 			GameController.TotHealCount.ToString()));
			pList.Add(new Parameter("max_our_healed", 		((int)GameController.MaxHealPoint).ToString()));

			// On a retry the earlier timestamp is kept, so the speed check compares against the
			// first send time instead of the retry time.
			if(!bIsRetry) EndLocalTime = DateTime.Now;
			StartCoroutine(httpPost(pList, AckGameEnd));
			break;

		case EReqType.LandState:
			StartCoroutine(httpPost(pList, AckLandState));
			break;
		}

		// True means the post was started, not that the server accepted it; the outcome arrives
		// later in the Ack handler.
		return true;
	}


	/// <summary>
	/// A transport error becomes ErrorCode_CannotConnect; an unknown server code is passed to
	/// Failed and returned as is; code 0 is returned unchanged; the three known refusals keep their
	/// Reason and are recoded. For example, code 1091 sets Reason to NoGameStart and returns
	/// ErrorCode_HandledException.
	/// </summary>
	protected override int Ack (bool bError, string result)
	{
		Reason = FailedReason.None;
		if(bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode;
		}

		// Parses the body into JsonData_Ack, which every handler reads afterwards, and takes the
		// server's result code.
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

		switch(ErrorCode)
		{
		case 0:  		Reason = FailedReason.None;  						break;
		case 1113:  	Reason = FailedReason.NotEnoughGuildHeart;  		break;
		case 1091:  	Reason = FailedReason.NoGameStart;  				break;
		case 893:  		Reason = FailedReason.AccountTime;  				break;
		default:		Failed(ErrorCode.ToString());   return ErrorCode;
		}

		// Known refusals are recoded here, and their message is shown later by Completed through
		// Reason.
		if(ErrorCode != 0) ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}

	void AckLobbyInfo (bool bError, string result)
	{
		Ack(bError, result);

		// Ack has already reported transport errors and unknown codes through Failed; on any
		// non-success code the body is not parsed and Succeed is still called with the raw result,
		// a pattern every handler here repeats.
		if(ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}

		// The integer from the reply is cast straight to EGrade.
		Singleton<AccountInfo>.instance.Account.Guild_MyGrade = (GuildUserInfo.EGrade)JsonData_Ack["membergrade"].AsInt;
		
		// Guild fields are written only when the account belongs to a guild and Guild is loaded.
		if(Singleton<AccountInfo>.instance.Account.HasGuild() && Singleton<AccountInfo>.instance.Guild != null )
		{
			Singleton<AccountInfo>.instance.Guild.LandNumber  			= (byte)JsonData_Ack["no_territory"].AsInt;
			// TryParse writes into the field itself, and on failure the field is overwritten with
			// DEFAULT_DATE_TIME, so an empty or bad territory_select_time yields the default date.
			Singleton<AccountInfo>.instance.Guild.SelectedLandJoinDate  = DateTime.TryParse(JsonData_Ack["territory_select_time"].Value, out Singleton<AccountInfo>.instance.Guild.SelectedLandJoinDate) ? Singleton<AccountInfo>.instance.Guild.SelectedLandJoinDate : Utility.Game.DEFAULT_DATE_TIME;

			// LastLandNumber follows the current territory only while IsJoinGuildDominionMode
			// returns false; otherwise its previous value is kept.
			if(!Singleton<AccountInfo>.instance.IsJoinGuildDominionMode()) 
				Singleton<AccountInfo>.instance.Guild.LastLandNumber  	= (byte)JsonData_Ack["no_territory"].AsInt;
		}

		Succeed(result);
	}

	void AckLandEnter (bool bError, string result)
	{
		Ack(bError, result);

		if(ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}

		// Stored as a string; MapIndex parses it on read.
		strMapIndex = JsonData_Ack["map_index"].Value;

		var guildNode = JsonData_Ack["guild"];
		// Ranking, rate, score and play count are updated only when the reply carries a guild
		// object.
		if(guildNode != null)
		{
			Singleton<AccountInfo>.instance.Guild.Ranking		  	= guildNode["rank"].AsInt;
			Singleton<AccountInfo>.instance.Guild.RankingRate 	  	= guildNode["rank_per"].AsInt;
			// long.Parse throws on a missing or non-numeric score, unlike the TryParse used for
			// gtdPoint in AckGameEnd.
			Singleton<AccountInfo>.instance.Guild.gtdPoint  		= long.Parse(guildNode["score"].Value);
			Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = guildNode["join_count"].Value;
		}

		// Boss HP is read even when the guild object is absent.
		Singleton<AccountInfo>.instance.Guild.GuildBossHP			  = JsonData_Ack["boss_hp"].AsDouble;
		Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP		  = JsonData_Ack["boss_max_hp"].AsDouble;

		Succeed(result);
	}

	void AckTraining(bool bError, string result)
	{
		Ack(bError, result);

		if(ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}
		
		// Marks the coming battle as training; AckGameStart sets the same static flag to false.
		GameController_DominionMode.bIsTraining = true;


		// The server time is applied to the account and handed to the speed check before the
		// battle; AckGameEnd later calls the matching end check.
		string dateTime		= JsonData_Ack["time"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(dateTime);
		HackChecker.HackChecker_Start_Speed(dateTime);

		Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = JsonData_Ack["join_count"].Value;
		Singleton<AccountInfo>.instance.Guild.HeartCount		= JsonData_Ack["guild_heart"].AsInt;

		strMapIndex  						= JsonData_Ack["map_index"].Value;

		// Set Friends BattleInfo
		Singleton<AccountInfo>.instance.battleFriends.Clear();
		var jsonMemberHeros = JsonData_Ack["member_heros"];
		int friendCnt = 0;
		// Packs the non-"0" slots to the front; FriendUID {"0","A","B"} gives viewFriend
		// {"A","B","0"}.
		string[] viewFriend = {"0" , "0" , "0"};
		for(int i = 0 ; i < FriendUID.Length ; i++)
		{
			if(string.Compare(FriendUID[i] , "0") !=0)
				viewFriend[friendCnt++] = FriendUID[i];
		}

		// The i-th entry of member_heros is paired with the i-th packed friend, so the server's
		// list must follow the same order; positions whose packed slot is "0" are skipped.
		for(int i = 0 ; i < jsonMemberHeros.Count ; i++)
		{
			if(string.Compare(viewFriend[i] , "0") == 0 )
				continue;

			FriendBattleInfo  battleFriend = new FriendBattleInfo(viewFriend[i]);

			if(battleFriend.heroInfo == null) battleFriend.heroInfo = new HeroInfo();

			var jsonHero							= jsonMemberHeros[i];
			battleFriend.heroInfo.UID				= jsonHero["hero_seq"].Value;
			battleFriend.heroInfo.ResID				= jsonHero["hero_index"].AsInt;
			battleFriend.heroInfo.Type				= jsonHero["type"].Value;
			battleFriend.heroInfo.Level				= jsonHero["level"].AsFloat;
			battleFriend.heroInfo.Enchant			= jsonHero["enchant"].AsFloat;
			battleFriend.heroInfo.Transcend			= jsonHero["transcend"].AsFloat;
			battleFriend.heroInfo.Grade				= jsonHero["grade"].AsFloat;
			battleFriend.heroInfo.WeaponID			= jsonHero["weapon_seq"].Value;
			battleFriend.heroInfo.ArmorID			= jsonHero["armor_seq"].Value;
			battleFriend.heroInfo.AccessoryID		= jsonHero["accessory_seq"].Value;
			battleFriend.heroInfo.MakeTime			= jsonHero["make_time"].Value;
			battleFriend.heroInfo.TreeSkillIndex	= jsonHero["skill_index"].AsFloat;
			battleFriend.heroInfo.TreeSkillIndex_Raid	= jsonHero["skill_index_2"].AsFloat;
			battleFriend.heroInfo.MedicineUseAtk 	= jsonHero["medicine_attack_use"].AsFloat;
			battleFriend.heroInfo.MedicineUseDef 	= jsonHero["medicine_defense_use"].AsFloat;
			battleFriend.heroInfo.MedicineUseHp  	= jsonHero["medicine_hp_use"].AsFloat;

			// Further hero data is read from the same node by SetExtraInfo before items and badges
			// are matched.
			battleFriend.heroInfo.SetExtraInfo(jsonHero);

			// Equipment
			var jsonArray = jsonHero["items"];
			for(int k = 0 ; k < jsonArray.Count ; k++)
			{
				var jsonItemNode		= jsonArray[k];
				var save_item			= new EquipmentInfo();
				save_item.SetProperty(jsonItemNode);
				save_item.SetOptionList(jsonItemNode);

				// An item is kept only if its UID equals one of the hero's three equipment IDs;
				// items matching none are dropped, and a later item with the same UID replaces an
				// earlier one.
				if(battleFriend.heroInfo.WeaponID == save_item.UID)
					battleFriend.WeaponInfo = save_item;
				else if(battleFriend.heroInfo.ArmorID == save_item.UID)
					battleFriend.ArmorInfo = save_item;
				else if(battleFriend.heroInfo.AccessoryID == save_item.UID)
					battleFriend.AccessoryInfo = save_item;
			}

			// Badge
			jsonArray = jsonHero["badges"];
			for(int k = 0 ; k < jsonArray.Count ; k++)
			{
				var jsonBadgeNode		= jsonArray[k];
				var badgeItem			= new BadgeInfo();
				badgeItem.SetProperty(jsonBadgeNode);
				badgeItem.SetEquipSlot(jsonBadgeNode["badge_type"].AsInt);
				badgeItem.SetOptionList(jsonBadgeNode);

				// Badges are matched the same way against the hero's six badge IDs; the first
				// matching slot in this order wins.
				if(battleFriend.heroInfo.GuardianBadgeID == badgeItem.UID)
					battleFriend.GuardianBadge = badgeItem;
				else if(battleFriend.heroInfo.ChampionBadgeID == badgeItem.UID)
					battleFriend.ChampionBadge = badgeItem;
				else if(battleFriend.heroInfo.MagicalpowersBadgeID == badgeItem.UID)
					battleFriend.MagicalpowersBadge = badgeItem;
				else if(battleFriend.heroInfo.CureBadgeID == badgeItem.UID)
					battleFriend.CureBadge = badgeItem;
				else if(battleFriend.heroInfo.HeavenBadgeID == badgeItem.UID)
					battleFriend.HeavenBadge = badgeItem;
				else if(battleFriend.heroInfo.HellBadgeID == badgeItem.UID)
					battleFriend.HellBadge = badgeItem;
			}

			Singleton<AccountInfo>.instance.battleFriends.Add(battleFriend);
		}

		//Save users accessPoint to current member_list
		JSONNode memberList = JsonData_Ack["member_list_score"];
		// GtdPoint is updated only for members already in the local userList whose score parses as
		// an int; other entries are ignored.
		for(int i = 0; i <memberList.Count; ++i)
		{
			JSONNode memberInfo = memberList[i];
			GuildUserInfo memberList_member = null;
			int memberListScore = 0;
			if(Singleton<AccountInfo>.instance.Guild.userList.ContainsKey (memberInfo["member_seq"].Value ))
			{
				memberList_member = Singleton<AccountInfo>.instance.Guild.userList[memberInfo["member_seq"].Value];
				if(int.TryParse(memberInfo["score"].Value , out memberListScore))
					memberList_member.GtdPoint = memberListScore;
			}
		}

		var guildInfo = Singleton<AccountInfo>.instance.Guild;

		guildInfo.GuildBossHP			  = JsonData_Ack["boss_hp"].AsDouble;
		guildInfo.GuildBossMaxHP		  = JsonData_Ack["boss_max_hp"].AsDouble;

		Succeed(result);
	}
				
	void AckGameStart (bool bError, string result)
	{
		Ack(bError, result);

		if(ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}

		// Marks the coming battle as a normal game, undoing any training flag left by AckTraining.
		GameController_DominionMode.bIsTraining = false;

		string dateTime		= JsonData_Ack["time"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(dateTime);
		HackChecker.HackChecker_Start_Speed(dateTime);

		Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = JsonData_Ack["join_count"].Value;
		Singleton<AccountInfo>.instance.Guild.HeartCount		= JsonData_Ack["guild_heart"].AsInt;

		strMapIndex  						= JsonData_Ack["map_index"].Value;

		Singleton<AccountInfo>.instance.battleFriends.Clear();
		var jsonMemberHeros = JsonData_Ack["member_heros"];
		HeavenHellBuffManager.Clear();
		int friendCnt = 0;
		string[] viewFriend = {"0" , "0" , "0"};
		for(int i = 0 ; i < FriendUID.Length ; i++)
		{
			if(string.Compare(FriendUID[i] , "0") !=0)
				viewFriend[friendCnt++] = FriendUID[i];
		}
		
		// Same positional pairing of member_heros with the packed friend list as in AckTraining.
		for(int i = 0 ; i < jsonMemberHeros.Count ; i++)
		{
			if(string.Compare(viewFriend[i] , "0") == 0 )
				continue;
			
			FriendBattleInfo  battleFriend = new FriendBattleInfo(viewFriend[i]);
			
			if(battleFriend.heroInfo == null) battleFriend.heroInfo = new HeroInfo();
			
			var jsonHero							= jsonMemberHeros[i];
			battleFriend.heroInfo.UID				= jsonHero["hero_seq"].Value;
			battleFriend.heroInfo.ResID				= jsonHero["hero_index"].AsInt;
			battleFriend.heroInfo.Type				= jsonHero["type"].Value;
			battleFriend.heroInfo.Level				= jsonHero["level"].AsFloat;
			battleFriend.heroInfo.Enchant			= jsonHero["enchant"].AsFloat;
			battleFriend.heroInfo.Transcend			= jsonHero["transcend"].AsFloat;
			battleFriend.heroInfo.Grade				= jsonHero["grade"].AsFloat;
			battleFriend.heroInfo.WeaponID			= jsonHero["weapon_seq"].Value;
			battleFriend.heroInfo.ArmorID			= jsonHero["armor_seq"].Value;
			battleFriend.heroInfo.AccessoryID		= jsonHero["accessory_seq"].Value;
			battleFriend.heroInfo.MakeTime			= jsonHero["make_time"].Value;
			battleFriend.heroInfo.TreeSkillIndex	= jsonHero["skill_index"].AsFloat;
			battleFriend.heroInfo.TreeSkillIndex_Raid	= jsonHero["skill_index_2"].AsFloat;
			battleFriend.heroInfo.MedicineUseAtk 	= jsonHero["medicine_attack_use"].AsFloat;
			battleFriend.heroInfo.MedicineUseDef 	= jsonHero["medicine_defense_use"].AsFloat;
			battleFriend.heroInfo.MedicineUseHp  	= jsonHero["medicine_hp_use"].AsFloat;
			
			battleFriend.heroInfo.SetExtraInfo(jsonHero);
			
			// Equipment
			var jsonArray = jsonHero["items"];
			for(int k = 0 ; k < jsonArray.Count ; k++)
			{
				var jsonItemNode		= jsonArray[k];
				var save_item			= new EquipmentInfo();
				save_item.SetProperty(jsonItemNode);
				save_item.SetOptionList(jsonItemNode);
				
				if(battleFriend.heroInfo.WeaponID == save_item.UID)
					battleFriend.WeaponInfo = save_item;
				else if(battleFriend.heroInfo.ArmorID == save_item.UID)
					battleFriend.ArmorInfo = save_item;
				else if(battleFriend.heroInfo.AccessoryID == save_item.UID)
					battleFriend.AccessoryInfo = save_item;
			}
			
			// Badge
			jsonArray = jsonHero["badges"];
			for(int k = 0 ; k < jsonArray.Count ; k++)
			{
				var jsonBadgeNode		= jsonArray[k];
				var badgeItem			= new BadgeInfo();
				badgeItem.SetProperty(jsonBadgeNode);
				badgeItem.SetEquipSlot(jsonBadgeNode["badge_type"].AsInt);
				badgeItem.SetOptionList(jsonBadgeNode);
				
				if(battleFriend.heroInfo.GuardianBadgeID == badgeItem.UID)
					battleFriend.GuardianBadge = badgeItem;
				else if(battleFriend.heroInfo.ChampionBadgeID == badgeItem.UID)
					battleFriend.ChampionBadge = badgeItem;
				else if(battleFriend.heroInfo.MagicalpowersBadgeID == badgeItem.UID)
					battleFriend.MagicalpowersBadge = badgeItem;
				else if(battleFriend.heroInfo.CureBadgeID == badgeItem.UID)
					battleFriend.CureBadge = badgeItem;
				else if(battleFriend.heroInfo.HeavenBadgeID == badgeItem.UID)
					battleFriend.HeavenBadge = badgeItem;
				else if(battleFriend.heroInfo.HellBadgeID == badgeItem.UID)
					battleFriend.HellBadge = badgeItem;
			}
			
			Singleton<AccountInfo>.instance.battleFriends.Add(battleFriend);
		}
		//Save users accessPoint to current member_list
		JSONNode memberList = JsonData_Ack["member_list_score"];
		// Same score update as in AckTraining: only known members with a parseable score change.
		for(int i = 0; i <memberList.Count; ++i)
		{
			JSONNode memberInfo = memberList[i];
			GuildUserInfo memberList_member = null;
			int memberListScore = 0;
			if(Singleton<AccountInfo>.instance.Guild.userList.ContainsKey (memberInfo["member_seq"].Value ))
			{
				memberList_member = Singleton<AccountInfo>.instance.Guild.userList[memberInfo["member_seq"].Value];
				if(int.TryParse(memberInfo["score"].Value , out memberListScore))
					memberList_member.GtdPoint = memberListScore;
			}
		}
		// Each chosen friend's LastTowerTakeTime is stamped with the server time applied earlier
		// in this handler; slots whose UID is not in userList, such as "0", are skipped.
		var guildInfo = Singleton<AccountInfo>.instance.Guild;
		if(guildInfo.userList.ContainsKey (FriendUID[0])) 
		{
			guildInfo.userList[FriendUID[0]].fInfo.LastTowerTakeTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
		}
		if(guildInfo.userList.ContainsKey (FriendUID[1])) 
		{
			guildInfo.userList[FriendUID[1]].fInfo.LastTowerTakeTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
		}
		if(guildInfo.userList.ContainsKey (FriendUID[2])) 
		{
			guildInfo.userList[FriendUID[2]].fInfo.LastTowerTakeTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
		}
		guildInfo.GuildBossHP			  = JsonData_Ack["boss_hp"].AsDouble;
		guildInfo.GuildBossMaxHP		  = JsonData_Ack["boss_max_hp"].AsDouble;
		
		// Buffs are rebuilt from this reply alone after clearing whatever was registered before.
		HeavenHellBuffManager.Clear();
		
		var targetBuffInfo = JsonData_Ack["target_buff_info"];
		// Each buff entry is attached to the friend whose FriendUID equals user_seq, keyed by that
		// friend's hero UID; entries for users not in battleFriends add nothing.
		for(int i =0; i < targetBuffInfo.Count; ++i)
		{
			JSONNode buffInfo = targetBuffInfo[i];
			if(buffInfo != null)
			{
				string userSeq		= buffInfo["user_seq"].Value;
				int buffIndex		= buffInfo["buff_index"].AsInt;
				int buffSlot		= buffInfo["slot"].AsInt;
				
				for(int j =0; j< Singleton<AccountInfo>.instance.battleFriends.Count; ++j)
				{
					var friendInfo = Singleton<AccountInfo>.instance.battleFriends[j];
					if(friendInfo != null && string.Equals(userSeq, friendInfo.FriendUID))
						HeavenHellBuffManager.AddBuff(friendInfo.heroInfo.UID, 
						                              buffSlot, 
						                              buffIndex);
				}
			}
		}
		
		Succeed(result);
	}

	void AckGameEnd (bool bError, string result)
	{
		Ack(bError, result);

		if(ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}


		string dateTime		= JsonData_Ack["time"].Value;
		// The speed check runs before SetServerTime, using the reply time and the local send time
		// recorded in Request.
		HackChecker.HackChecker_End_Speed(dateTime, EndLocalTime);
		Singleton<AccountInfo>.instance.SetServerTime(dateTime);

		Singleton<AccountInfo>.instance.ClearTakeFriend();
		Singleton<AccountInfo>.instance.Account.Gold			 = JsonData_Ack["gold"].Value;
		BossGiftCrystal											 = JsonData_Ack["guild_tower_raid_clear_crystal"].AsInt;
		// The reward stays on BossGiftCrystal for the UI and is also added to the Gem string; Gem
		// "100" with a reward of 30 gives "130". int.Parse throws if Gem is not numeric.
		Singleton<AccountInfo>.instance.Account.Gem			 = (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) + BossGiftCrystal).ToString();

		// This reads the boss HP still held from before this reply; the new HP values are read
		// only further down.
		if(Singleton<AccountInfo>.instance.Guild.GuildBossHP <= 0)
		{
			ModeHeroUI.bOpenGuildRaidBossKill	= true;
		}

		if(BossGiftCrystal > 0)
		{
			//Additional info for UI
			int stepOf50m = (int)(Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP / (double)50000000);
			Singleton_PrefabUI<PopupUI_Chat>.instance.SendGuildRaidBossKill(stepOf50m);
		}
		
		Singleton<AccountInfo>.instance.Guild.GuildBossHP = JsonData_Ack["guild_tower_boss_hp"].AsDouble;
		Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP = JsonData_Ack["guild_tower_boss_max_hp"].AsDouble;

		long PersonalPoint = 0;
		long PersonalBeforePoint = 0;
		long.TryParse(JsonData_Ack["personal_point"].Value, out PersonalPoint);
		long.TryParse(Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore, out PersonalBeforePoint);

		// The stored personal score only rises: a new 300 against a stored 500 leaves 500. A
		// failed parse leaves that value at 0.
		if(PersonalBeforePoint < PersonalPoint) 
		{
			Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore  = PersonalPoint.ToString();
		}

		// TryParse writes straight into gtdPoint, so a missing or non-numeric value sets it to 0.
		long.TryParse(JsonData_Ack["guild_tower_point"].Value, out Singleton<AccountInfo>.instance.Guild.gtdPoint);

		// The old level and exp are saved before being overwritten, so both old and new values
		// stay available afterwards.
		Singleton<AccountInfo>.instance.Account.PrevLevel		 = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.PrevExp			 = Singleton<AccountInfo>.instance.Account.Exp;
		Singleton<AccountInfo>.instance.Account.Exp				 = JsonData_Ack["accountexp"].Value;
		Singleton<AccountInfo>.instance.Account.Level			 = JsonData_Ack["accountlevel"].Value;
		
		Singleton<AccountInfo>.instance.CheckAccountLevelUP_SyncKey(JsonData_Ack);


		//------------------------------------------ Send quest to next scene ----------------------------------------------------------
		JSONNode jsonQuestObj						= JsonData_Ack["user_quest"];
		// Completed quests are queued on the quest popup rather than shown here.
		for (int i = 0; i < jsonQuestObj.Count; ++i)
		{
			JSONNode jsonQuest						= jsonQuestObj[i];

			PopupMessageBox_QuestComplete.QuestInfo Quest;
			Quest									= new PopupMessageBox_QuestComplete.QuestInfo();
			Quest.QuestIdx							= jsonQuest["quest_index"].AsInt;
			Quest.Qualification						= jsonQuest["qualification"].AsInt;

			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(Quest);
		}

		JSONNode jsonStoryQuestObj					= JsonData_Ack["user_story_quest"];
		for (int i = 0; i < jsonStoryQuestObj.Count; ++i)
		{
			JSONNode jsonQuest						= jsonStoryQuestObj[i];
			
			PopupMessageBox_QuestComplete.QuestInfo Quest;
			Quest									= new PopupMessageBox_QuestComplete.QuestInfo();
			Quest.QuestIdx							= jsonQuest["quest_index"].AsInt;
			Quest.QuestAction					    = jsonQuest["quest_action"].AsInt;
			Quest.Qualification						= jsonQuest["qualification"].AsInt;
		    Quest.QuestLevel				        = jsonQuest["level"].AsInt;	

			// Story quests also carry action and level and are tagged StoryQuest; plain quests
			// keep the QuestInfo default type.
			Quest.type = ResQuest.EQuestType.StoryQuest;
			
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(Quest);
		}
		//------------------------------------------ Send quest to next scene ----------------------------------------------------------
			
		Succeed(result);
	}

	void AckLandState (bool bError, string result)
	{
		// The check time is stamped before Ack, so it advances even when the reply is an error.
		Singleton<AccountInfo>.instance.RefreshDominionModeLandStateCheckTime = Singleton<AccountInfo>.instance.serverTime;

		Ack(bError, result);

		if(ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}

		JSONNode jsonArray							= JsonData_Ack["territory"];
		
		// The territory list is replaced as a whole by this reply's entries.
		Singleton<AccountInfo>.instance.dominionLandInfoList.Clear();

		for (int i = 0; i < jsonArray.Count; ++i)
		{
			JSONNode jsonItemNode					= jsonArray[i];

			var added_dominionLandInfo				= new DominionLandInfo();

			added_dominionLandInfo.number			  = jsonItemNode["no_territory"].AsInt;
			added_dominionLandInfo.guildName		  = jsonItemNode["guild_name"].Value;
			// The point is read as a double and cast to long, dropping any fraction.
			added_dominionLandInfo.point			  = (long)jsonItemNode["point"].AsDouble;
			added_dominionLandInfo.guildMark		  = jsonItemNode["guild_mark"].Value;
			// Same pattern as the lobby date: a failed parse leaves DEFAULT_DATE_TIME.
			added_dominionLandInfo.destoryedDate	  = DateTime.TryParse(jsonItemNode["destoryed_date"], out added_dominionLandInfo.destoryedDate) ? added_dominionLandInfo.destoryedDate : Utility.Game.DEFAULT_DATE_TIME;

			// Entries are keyed by territory number.
			Singleton<AccountInfo>.instance.dominionLandInfoList.Add(added_dominionLandInfo.number, added_dominionLandInfo);
		}

		Succeed(result);
	}


	/// <summary>
	/// Runs after the base completion; the Reason left by the last Ack picks the message, and None
	/// shows nothing.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch(Reason)
		{
		case FailedReason.NoGameStart: 
			{
				// The shared stringBuilder is emptied before and after use, so leftover text never
				// leaks into this message or the next user.
				Utility.Game.stringBuilder.Length = 0;
				// The format receives the day of week of the end date, then the start hour, then
				// the end hour.
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("NotTimeGuildTowerDefence"), Utility.Game.GetDayOfWeekString(Singleton<AccountInfo>.instance.dominionModePlayEndDate.DayOfWeek), 
				                                        Singleton<AccountInfo>.instance.dominionModePlayStartDate.Hour,
				                                        Singleton<AccountInfo>.instance.dominionModePlayEndDate.Hour
				                                        );
				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString());
				Utility.Game.stringBuilder.Length = 0;
			} break;

		case FailedReason.AccountTime: 	 	
			{
				// The account-time refusal shows no message for a GameEnd request.
				if(reqType != EReqType.GameEnd) Utility.Game.MessageBoxDominionModeAccountTime();	
			} break;

		case FailedReason.NotEnoughGuildHeart: 	
			{ 
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildRaidStartLowHeart2")); 
			} break;
		}
	}
}
