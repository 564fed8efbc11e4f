/*
 * Sends the start-of-session request and, on a good reply, fills the shared account, deck, guild,
 * pictorial-book, map-exp, promotion and notice state in a fixed order. Each step reads its own
 * section of the reply. If a step returns false, Failed is called and the rest are skipped, but
 * every step used here currently returns true. MyGuildInfo must run after GetAccountInfo because
 * it overwrites the Guild_ID that GetAccountInfo sets. Only after all steps finish are
 * MATHandler.Login, the AdFresca start and Succeed called.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;

/// <summary>
/// Holds one promotion's image URL and link URL, both exposed through read/write properties.
/// </summary>
public class PromotionInfo
{
	string ImageURL;
	string LinkURL;
	
	public PromotionInfo( string InImageURL, string InLinkURL )
	{
		this.ImageURL = InImageURL;
		this.LinkURL = InLinkURL;
	}
	
	public string imageURL
	{
		get { return ImageURL;}
		set { ImageURL = value;}
	}
	
	public string linkURL
	{
		get { return LinkURL;}
		set { LinkURL = value;}
	}
}

public class WebProtocol_StartLoadInfo : WebProtocol 
{
	/// <summary>
	/// Filled from the reply's "enter_guild" entries, using user_seq in the world version and
	/// memberaccountid otherwise.
	/// </summary>
	public List<string> GuildMembers = new List<string>();
	public List<PromotionInfo> URLs = new List<PromotionInfo>();
	/// <summary>
	/// Maps a notice idx to its content. Reset does not clear it, so entries build up across
	/// replies and any repeated idx is overwritten.
	/// </summary>
	public Dictionary<int, string> Notices = new Dictionary<int, string>();

	public WebProtocol_StartLoadInfo() : base() { }

	protected override void Reset() 
	{
		base.Reset();

		GuildMembers.Clear();
		URLs.Clear();
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )	
			return false;

		List<WebProtocol.Parameter> postParams = new List<WebProtocol.Parameter>();
		// Both parameters are fixed for every request.
		postParams.Add( new WebProtocol.Parameter( "os", "2" ) );
		postParams.Add( new WebProtocol.Parameter( "packet_type", "9" ) ); 
		StartCoroutine( httpPost( postParams, Ack_StartLoadInfo ) );

		return true;
	}

	void Ack_StartLoadInfo( bool bError, string result )
	{
		Ack( bError, result );

		if( ErrorCode != 0 )
			return;

		// Each step gets its own sub-node of the reply, and the steps run in this order.
		if (!GetAccountInfo(JsonData_Ack["user_info"]))
		{
			Failed(result);
			return;
		}
		
		if (!GetDeckInfo(JsonData_Ack["hero_deck_info"]))
		{
			Failed(result);
			return;
		}

		if( !LoadStoryModeExp(JsonData_Ack["rankinfo"]) )
		{
			Failed(result);
			return;
		}

		if( !MyGuildInfo(JsonData_Ack["guild"]) )
		{
			Failed(result);
			return;
		}

		if( !LoadHeroBook(JsonData_Ack["picktorialbook"]) )
		{
			Failed(result);
			return;
		}

		if( !PromotionInfo(JsonData_Ack["notice_event"]) )
		{
			Failed(result);
			return;
		}

		MATHandler.Login();

		Singleton<AdFrescaHandler>.instance.AdFrescaStart();

		Succeed( result );
	}

	bool GetAccountInfo( JSONNode data )
	{
		// The UID is saved before ResetAccount and restored afterwards, because every other
		// account field is reloaded from the reply.
		string UID = Singleton<AccountInfo>.instance.Account.UID;

		// 계정 정보 재설정
		Singleton<AccountInfo>.instance.ResetAccount();
		Singleton<AccountInfo>.instance.Account.UID = UID;

		Singleton<AccountInfo>.instance.Account.NickName = data["nickname"].Value;
		Singleton<AccountInfo>.instance.Account.Level = data["level"].Value;
		// PrevLevel starts out equal to the level just loaded.
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.Exp = data["exp"].Value;
		Singleton<AccountInfo>.instance.Account.Gem = data["crystal"].Value;

		Singleton<AccountInfo>.instance.Account.Key = data["game_key"].Value;
		Singleton<AccountInfo>.instance.Account.Key_Max = data["game_key_max"].Value;
		Singleton<AccountInfo>.instance.Account.Heart = data["heart"].Value;
		Singleton<AccountInfo>.instance.Account.Heart_Max = data["heart_max"].Value;
		Singleton<AccountInfo>.instance.Account.Gold = data["gold"].Value;
		Singleton<AccountInfo>.instance.Account.Hammer = data["hammer"].Value;
		Singleton<AccountInfo>.instance.Account.DeckIndex = data["deck"].Value;
		Singleton<AccountInfo>.instance.Account.Guild_ID = data["guild_seq"].Value;
		Singleton<AccountInfo>.instance.Account.GuildPresentGrade = data["guild_present_grade"].AsInt;

		Singleton<AccountInfo>.instance.Account.Runes = (string)data["rune"];
		
		// If the time is empty or cannot be parsed, it falls back to DateTime.MinValue.
		if( !DateTime.TryParse(data["guild_present_valid_time"].Value, out Singleton<AccountInfo>.instance.Account.GuildPresentValidTime) )
			Singleton<AccountInfo>.instance.Account.GuildPresentValidTime = DateTime.MinValue;
		
		Singleton<AccountInfo>.instance.Account.RemainedSpeedUP = data["two_rate_battle_rest_time"].Value;
		Singleton<AccountInfo>.instance.Account.RemainedExpUP = data["exp_up_rest_time"].Value;
		
		Singleton<AccountInfo>.instance.Account.RemainedMegaphone = data["loudspeaker_rest_time"].Value;
		
		// 구매 포인트
		Singleton<AccountInfo>.instance.Account.PurchasePointMonth = data["use_crystal_this_month"].Value;  // 이달 구매 포인트
		Singleton<AccountInfo>.instance.Account.PurchasePointAllTime = data["acc_use_crystal"].Value;       // 누적 구매 포인트

		// 스토리 모드 도달 맵 위치
		Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap = data["last_stage"].AsInt;
		
		// 무한의 탑 현재 도달 층수
		Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor = data["infinite_tower"].AsInt;
        
		Singleton<AccountInfo>.instance.Account.Friend_InviteNum = data["katok_friend_count"].Value;
		Singleton<AccountInfo>.instance.Account.Friend_CommendedNum = data["friend_recommand_count"].Value;

		Singleton<AccountInfo>.instance.Account.TowerDefense_PlayNum_Day = data["tower_defense_join_day"].Value;
		
		Singleton<AccountInfo>.instance.Account.Relic_CurrentStep = data["relic_explore_progress_stage"].AsInt;
		Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num = data["relic_explore_anc_relic_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = data["relic_explore_magic_meal_count"].AsInt;
		
		Singleton<AccountInfo>.instance.Account.SharedHeroUID = data["hero_share_seq"].Value;
		// The numeric step from the reply is cast straight to the enum, with no range check.
		Singleton<AccountInfo>.instance.Account.tutorialStep = (PopupUI_Tutorial.eTutorialStep)data["tutorial_step"].AsInt;
		Singleton<AccountInfo>.instance.Account.TutorialStep2 = data["tutorial_re_step"].AsInt;
		
		Singleton<AccountInfo>.instance.Account.AccountSanction = data["account_deter"].Value;
		Singleton<AccountInfo>.instance.Account.GuildCoin = data["honor_point"].Value;
		
		Singleton<AccountInfo>.instance.Account.MaxItemInvenCount = data["item_inventory_count"].AsFloat;
		Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount = data["hero_inventory_count"].AsFloat;
		Singleton<AccountInfo>.instance.Account.MaxBadgeInvenCount = data["badge_inventory_count"].AsFloat;
		Singleton<AccountInfo>.instance.Account.AddItemInvenCount = data["item_ext_inventory_count"].AsFloat;
		Singleton<AccountInfo>.instance.Account.AddHeroInvenCount = data["hero_ext_inventory_count"].AsFloat;
		Singleton<AccountInfo>.instance.Account.AddBadgeInvenCount = data["badge_ext_inventory_count"].AsFloat;
		Singleton<AccountInfo>.instance.Account.MaxExpandInvenCount = data["max_ext_inventory_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.MedicineAtkCount = data["medicine_attack"].AsFloat;
		Singleton<AccountInfo>.instance.Account.MedicineDefCount = data["medicine_defense"].AsFloat;
		Singleton<AccountInfo>.instance.Account.MedicineHPCount = data["medicine_hp"].AsFloat;  
		Singleton<AccountInfo>.instance.Account.Key_PassedTimeAfterUpdated = data["key_time"].AsFloat;
		// Only the exact value 1 turns message receiving on. Any other number, or a missing field,
		// turns it off.
		Singleton<AccountInfo>.instance.Account.AllowRecvMsg = ( data["msg_recv"].AsInt == 1 ) ? true : false;
		Singleton<AccountInfo>.instance.Account.FriendDeleteCount = data["friend_daily_delete_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.FriendBattleKey = data["friend_battle_get_key_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.bFristRecharge = ( data["first_buy_cash"].AsInt > 0 ) ? true : false;
		// Arena grade is cast from int to byte.
		Singleton<AccountInfo>.instance.Account.ArenaRankGrade = ( byte )data["champions_grade"].AsInt;

		Singleton<AccountInfo>.instance.Account.Arena_LastRanking = data["champions_rank"].Value;

		Singleton<AccountInfo>.instance.Account.Arena_LastRankingRate = data["champions_per"].Value;

		// 지배자 모드 날짜 세팅
		Singleton<AccountInfo>.instance.SetDominonModeDate( data["domination_apply_start_time"].Value, 
		                                                    data["domination_apply_end_time"].Value,
		                                                    (DayOfWeek)data["domination_apply_week"].AsInt,
		                                                    data["domination_battle_start_time"].Value,
		                                                    data["domination_battle_end_time"].Value,
		                                                    (DayOfWeek)data["domination_battle_week"].AsInt );

		// 세력전 날짜 세팅
		Singleton<AccountInfo>.instance.SetGuildVSJoinDate( data["guild_war_request_time_start"].Value,
		                                                    data["guild_war_request_time_end"].Value,
		                                                    (DayOfWeek)data["guild_war_request_week_start"].AsInt,
		                                                    (DayOfWeek)data["guild_war_request_week_end"].AsInt );

		Singleton<AccountInfo>.instance.SetGuildVSMatchDate( data["guild_war_matching_time_start"].Value,
		                                                     data["guild_war_matching_time_end"].Value,
		                                                     (DayOfWeek)data["guild_war_matching_week_start"].AsInt,
		                                                     (DayOfWeek)data["guild_war_matching_week_end"].AsInt );

		Singleton<AccountInfo>.instance.SetGuildVSPlayDate( data["guild_war_battle_time_start"].Value,
		                                                    data["guild_war_battle_time_end"].Value,
		                                                    (DayOfWeek)data["guild_war_battle_week_start"].AsInt,
		                                                    (DayOfWeek)data["guild_war_battle_week_end"].AsInt );

		Singleton<AccountInfo>.instance.SetGuildVSKeepDate( data["guild_war_keep_time_start"].Value,
		                                                    data["guild_war_keep_time_end"].Value,
		                                                    (DayOfWeek)data["guild_war_keep_week_start"].AsInt,
		                                                    (DayOfWeek)data["guild_war_keep_week_end"].AsInt );

		// 타임 어택
		Singleton<AccountInfo>.instance.Account.TimeAttackGameKey = data["daily_timeattack_cnt"].AsInt;       // 일일 타임어택 입장 횟수
		Singleton<AccountInfo>.instance.Account.TimeAttackMaxGameCount = data["daily_max_count"].AsInt;       // 일일 타임어택 최대 입장 횟수
		Singleton<AccountInfo>.instance.Account.TimeAttackMinMyKey = data["min_key_count"].AsInt;             // 타임 어택 시작 하기 위한 최소 게임키
		
		// 신규 유저 보상
		Singleton<AccountInfo>.instance.Account.NewbieRewardIndex = data["levelup_reward"].AsInt;

		// VIP
		Singleton<AccountInfo>.instance.Account.VIPExp = data["vip_point"].AsInt;
		Singleton<AccountInfo>.instance.Account.VIPLevel = data["vip_level"].AsInt;

		// 보유 경험치 물약
		Singleton<AccountInfo>.instance.Account.BigExpPotionCount = data["potion_b"].AsInt;
		Singleton<AccountInfo>.instance.Account.MiddleExpPotionCount = data["potion_m"].AsInt;
		Singleton<AccountInfo>.instance.Account.SmallExpPotionCount = data["potion_s"].AsInt;
		
		// 경험치 물약 스택 카운트 저장
		Utility.Game.SetExpPotionTable( data["potion_b_stack"].AsInt, data["potion_m_stack"].AsInt, data["potion_s_stack"].AsInt );

		// 무료 상점 정보 체크
		JSONNode freeShopCool = data["free_shop_cooltime"];
		
		int nFreeShopItemIndex;
		for (int index = 0; index < freeShopCool.Count; index++) 
		{
			JSONNode item = freeShopCool[index];

			nFreeShopItemIndex = item["item_index"].AsInt;

			// This adds or overwrites cooldowns the same way as the shop-list handler, so either
			// reply can refresh them.
			if (!Singleton<AccountInfo>.instance.FreeShopCool.ContainsKey(nFreeShopItemIndex)) {
				Singleton<AccountInfo>.instance.FreeShopCool.Add(nFreeShopItemIndex, item["cooltime"].Value);
				continue;
			}
			
			Singleton<AccountInfo>.instance.FreeShopCool[nFreeShopItemIndex] = item["cooltime"].Value;
		}

		ResouceManager.instance.ImmortalChangeGold = data["immortal_change_gold"].AsInt;
		ResouceManager.instance.ImmortalChangeCoolTimeDay = data["immortal_change_cool"].AsInt;
		
		// 각종 컨텐츠 횟수 제한 초기화
		ResVipExp resVipExp = ResouceManager.instance.GetVIPExp(Singleton<AccountInfo>.instance.Account.VIPLevel);
		if (resVipExp != null) {
			Singleton<AccountInfo>.instance.Account.HeroBattleMax = resVipExp.arenaMax;
			Singleton<AccountInfo>.instance.Account.ArenaMax = resVipExp.champsMax;
			Singleton<AccountInfo>.instance.Account.Relic_TicketMax = resVipExp.relicMax;
		}
        
		return true;
	}
	
	bool GetDeckInfo( JSONNode data )
	{
		// The deck state is cleared first, so slots missing from the reply do not keep old heroes.
		Singleton<AccountInfo>.instance.ResetDeckInfo();
		
		JSONNode deckdata = data["load_hero_deck"];
		for (int index = 0; index < deckdata.Count; index++) {
			JSONNode item = deckdata[index];
			
			string UID;
			int deck, slot;
			
			UID = item["hero_seq"].Value;
			deck = item["party"].AsInt;
			slot= item["slot"].AsInt;
			
			// Each entry puts one hero_seq into the given party and slot.
			Singleton<AccountInfo>.instance.SetDeckInfo( deck, slot, UID );
		}
		
		return true;
	}
	
	bool LoadStoryModeExp( JSONNode data )
	{
		// Entries whose map_index has no ResMap are skipped. Their maps keep their current MapEXP.
		for (int index = 0, icount = data.Count; index < icount; index++) {
			JSONNode item = data[index];
			
			ResMap map = ResouceManager.instance.GetResMap( item["map_index"].AsInt );
			if( map != null )
			{
				map.MapEXP = item["exp"].AsInt;
			}
		}

		return true;
	}
	
	bool LoadHeroBook( JSONNode data )
	{
		JSONNode books = data["load_pictorialbook"];
		for( int i = 0, icount = books.Count; i < icount; i++ )
		{
			JSONNode book = books[i];

			// A master value greater than 0 marks the hero's book entry as mastered.
			Singleton<AccountInfo>.instance.AddHeroBookItem( book["hero_index"].AsInt , book["master"].AsInt > 0 ? true : false );
		}

		return true;
	}

	/// <summary>
	/// Copies balance and limit values into static settings. It then checks that five damage
	/// multipliers and the speed multiplier are all at least 0.1. If any is lower, including a
	/// value of 0 from a missing field, it sets ErrorCode_CannotConnect, calls Failed and returns
	/// false before the limit values are read.
	/// </summary>
	bool GetValueState( JSONNode data )
	{
		Launch.LaunchConfig.ContentVersion = data["client_ver"].AsFloat;

		Utility.Game.DefenceGold = data["boss_defence_gold"].AsInt;

		Utility.Game.BattleHeroMeleeRate = data["battle_hero_melee_rate"].AsInt;
		Utility.Game.BattleHeroRangeRate = data["battle_hero_range_rate"].AsInt;
		Utility.Game.BattleHeroMeleeSeconds = data["melee_changed_seconds"].AsInt;
		Utility.Game.BattleHeroRangeSeconds = data["range_changed_seconds"].AsInt;
		
		Utility.Game.ArenaHeroMeleeRate = data["arena_melee_rate"].AsInt;
		Utility.Game.ArenaHeroRangeRate = data["arena_range_rate"].AsInt;
		Utility.Game.ArenaHeroMeleeSeconds = data["arena_melee_changed_seconds"].AsInt;
		Utility.Game.ArenaHeroRangeSeconds = data["arena_range_changed_seconds"].AsInt;

		// This value and the hack_unit values below come from the top-level reply, not from the
		// node passed in.
		Utility.Game.EnchantDelayTime = JsonData_Ack["reinforce_daily"].AsFloat;

		Unit.checkMinMulti.value = data["mindmg_multiply"].AsFloat;
		Unit.checkMaxLevel10.value = data["lv_10_maxdmg"].AsFloat;
		Unit.checkMaxLevel20.value = data["lv_20_maxdmg"].AsFloat;
		Unit.checkMaxLevel33.value = data["lv_33_maxdmg"].AsFloat;
		Unit.checkCriticalMulti.value = data["cri_thing_multiply"].AsFloat;

		Utility.Game.AutoRestartLevel = data["auto_restart_level"].AsInt;

		HackChecker.strExtraMulti = data["speed_hack_multiply"].Value;
		// float.Parse throws if the string is not a number.
		float fHackMul = float.Parse(HackChecker.strExtraMulti);
        
		// check value
		if( Unit.checkMinMulti.value < 0.1f || Unit.checkMaxLevel10.value < 0.1f || 
			Unit.checkMaxLevel20.value < 0.1f || Unit.checkMaxLevel33.value < 0.1f || 
			Unit.checkCriticalMulti.value < 0.1f || fHackMul < 0.1f )
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed( "Not Receive" );
			return false;
		}

		Utility.Math.HAtk = JsonData_Ack["hack_unit_atk"].Value;
		Utility.Math.HDef = JsonData_Ack["hack_unit_def"].Value;
		Utility.Math.HHP = JsonData_Ack["hack_unit_hp"].Value;
		Utility.Math.HMaxHP = JsonData_Ack["hack_unit_max_hp"].Value;
		Utility.Math.HAtkS = JsonData_Ack["hack_unit_atk_speed"].Value;
		Utility.Math.HCriD = JsonData_Ack["hack_unit_cri_damage"].Value;
		Utility.Math.HCriR = JsonData_Ack["hack_unit_cri_rate"].Value;
		Utility.Math.HDodR = JsonData_Ack["hack_unit_dodge"].Value;
		Utility.Math.HLevel = JsonData_Ack["hack_unit_level"].Value;
		Utility.Math.HEnchant = JsonData_Ack["hack_unit_Enchant"].Value;

		// This raises each limit string read above to its floor value.
		AdjustValue();

		return true;
	}

	/// <summary>
	/// Adds promotions that have both a url and an image; an entry missing either one is dropped.
	/// It then adds each notice whose idx does not match any of the ten stored PlayerPrefs ints
	/// Notice00 to Notice09.
	/// </summary>
	bool PromotionInfo(JSONNode data)
	{
		JSONNode eventData = data["url_event_list"];
		for( int i = 0; i < eventData.Count; i++ )
		{
			JSONNode item = eventData[i];
			
			if( string.IsNullOrEmpty(item["url"].Value) || string.IsNullOrEmpty(item["image"].Value) )
				continue;

			PromotionInfo info = new PromotionInfo( item["image"].Value, item["url"].Value );
			URLs.Add( info );
		}

		JSONNode noticeData = data["notice_list"];
		for( int i = 0; i < noticeData.Count; i++ )
		{
			JSONNode item = noticeData[i];

			bool isInsert = true;
			int nIndex = item["idx"].AsInt;
			
			// A missing key counts as 0, so a notice with idx 0 always matches and is never added.
			for( int j=0; j<10; j++ ) {

				// "D2" pads the counter to two digits, giving keys such as Notice00 and Notice09.
				string id = string.Format("Notice{0:D2}", j);
				int nValue = PlayerPrefs.HasKey(id)? PlayerPrefs.GetInt(id) : 0;

				if( nValue == nIndex ) {
					isInsert = false;
					break;
				}
			}	

			if(isInsert)
				Notices[nIndex] = item["content"].Value;
		}

		return true;
	} 

	/// <summary>
	/// The guild member list is cleared before anything else. If guild_info has entries, the guild
	/// is filled from the first one and GuildMembers is added to. Otherwise InitGuildInfo blanks
	/// the guild.
	/// </summary>
	bool MyGuildInfo( JSONNode data )
	{
		GuildInfo guild = Singleton<AccountInfo>.instance.Guild;

		guild.userList.Clear();

		JSONNode guildData = data["guild_info"];
		if (guildData.Count > 0)
		{
			Singleton<AccountInfo>.instance.RefreshGuildInfoTime = DateTime.Now;

			JSONNode guildOnlyInfo = guildData[0];

			// The world version reads the guild ID from guild_seq, and other versions read it from
			// uid.
			if (Launch.LaunchConfig.IsWorldVersion())
			{
				guild.UID = guildOnlyInfo["guild_seq"].Value;
			}
			else
			{
				guild.UID = guildOnlyInfo["uid"].Value;
			}

			guild.Name = guildOnlyInfo["guildname"].Value;
			guild.MarkIcon = guildOnlyInfo["guildmark"].Value;
			guild.HeartCount = guildOnlyInfo["guildheart"].AsInt;
			guild.Notice = guildOnlyInfo["guildmessage"].Value;

			// gtdPoint is always reset to 0 here, not read from the reply.
			guild.gtdPoint = 0;

			guild.trophy1 = guildOnlyInfo["trophy1"].AsInt;
			guild.trophy2 = guildOnlyInfo["trophy2"].AsInt;
			guild.trophy3 = guildOnlyInfo["trophy3"].AsInt;
			guild.trophy4 = guildOnlyInfo["trophy4"].AsInt;
			guild.trophy5 = guildOnlyInfo["trophy5"].AsInt;
			guild.trophy6 = guildOnlyInfo["trophy6"].AsInt;

			guild.Grade = guildOnlyInfo["guildgrade"].AsInt;
			guild.Ranking = guildOnlyInfo["guildranking"].AsInt;
			
			guild.GuildMaxUserCount = guildOnlyInfo["max_member"].AsInt;
			guild.GuildRaidMaxJoinCount = guildOnlyInfo["max_guild_raid_count"].AsInt;
			guild.AutoJoinFlag = (guildOnlyInfo["is_auto"].AsInt == 1) ? true : false;

			guild.LandNumber = (byte)guildOnlyInfo["no_territory"].AsInt;
			guild.LastLandNumber = (byte)guildOnlyInfo["last_no_territory"].AsInt;

			// If the time cannot be parsed, it falls back to Utility.Game.DEFAULT_DATE_TIME.
			if (!DateTime.TryParse(guildOnlyInfo["territory_select_time"].Value, out guild.SelectedLandJoinDate))
				guild.SelectedLandJoinDate = Utility.Game.DEFAULT_DATE_TIME;

			guild.BoardNotice = guildOnlyInfo["board_message"].Value;

			// This replaces the Guild_ID that GetAccountInfo set from the user_info section.
			Singleton<AccountInfo>.instance.Account.Guild_ID = guild.UID;

			JSONNode newGuildMembermaData = data["enter_guild"];
			for (int index = 0; index < newGuildMembermaData.Count; index++)
			{
				if (Launch.LaunchConfig.IsWorldVersion())
				{
					GuildMembers.Add(newGuildMembermaData[index]["user_seq"].Value);
				}
				else
				{
					GuildMembers.Add(newGuildMembermaData[index]["memberaccountid"].Value);
				}
			}
		}
		else
		{
			InitGuildInfo();
		}

		return true;
	}
	
	/// <summary>
	/// Marks the account as having no guild by setting Guild_ID to "0" and the grade to Normal. It
	/// empties the guild-related account strings and clears the guild's members, text fields,
	/// trophies, grade and ranking. Land numbers, limits and dates are left unchanged.
	/// </summary>
	void InitGuildInfo()
	{
		Singleton<AccountInfo>.instance.Account.Guild_ID = "0";
		Singleton<AccountInfo>.instance.Account.Guild_MyGrade = GuildUserInfo.EGrade.Normal;
		Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore = string.Empty;

		GuildInfo guild = Singleton<AccountInfo>.instance.Guild;
		guild.userList.Clear();

		guild.UID = string.Empty;
		guild.Name = string.Empty;
		guild.MarkIcon = string.Empty;
		guild.HeartCount = 0;
		guild.Notice = string.Empty;
		
		guild.gtdPoint = 0;
		guild.trophy1 = 0;
		guild.trophy2 = 0;
		guild.trophy3 = 0;
		guild.trophy4 = 0;
		guild.trophy5 = 0;
		guild.trophy6 = 0;
		guild.Grade = 0;
		guild.Ranking = 0;
	}
	
	/// <summary>
	/// Raises each limit string to at least a fixed floor and writes it back as a string. An
	/// unparseable value becomes the floor itself. For example, HAtk "5000" becomes "10000",
	/// "12000" stays "12000", and "abc" becomes "10000". The other limits work the same way with
	/// their own floors.
	/// </summary>
	void AdjustValue()
	{
		float outAtk;
		if( float.TryParse( Utility.Math.HAtk, out outAtk ) )
		{
			Utility.Math.HAtk = Mathf.Max( 10000f, outAtk ).ToString();
		}
		else
		{
			Utility.Math.HAtk = "10000";
		}
		
		float outDef;
		if( float.TryParse( Utility.Math.HDef, out outDef ) )
		{
			Utility.Math.HDef = Mathf.Max( 7000f, outDef ).ToString();
		}
		else
		{
			Utility.Math.HDef = "7000";
		}

		float outHP;
		if( float.TryParse( Utility.Math.HHP, out outHP ) )
		{
			Utility.Math.HHP = Mathf.Max( 60000f, outHP ).ToString();
		}
		else
		{
			Utility.Math.HHP = "60000";
		}

		float outMaxHP;
		if( float.TryParse( Utility.Math.HMaxHP, out outMaxHP ) )
		{
			Utility.Math.HMaxHP = Mathf.Max( 60000f, outMaxHP ).ToString();
		}
		else
		{
			Utility.Math.HMaxHP = "60000";
		}

		float outAtkS;
		if( float.TryParse( Utility.Math.HAtkS, out outAtkS ) )
		{
			Utility.Math.HAtkS = Mathf.Max( 100f, outAtkS ).ToString();
		}
		else
		{
			Utility.Math.HAtkS = "100";
		}

		float outCriD;
		if( float.TryParse( Utility.Math.HCriD, out outCriD ) )
		{
			Utility.Math.HCriD = Mathf.Max( 8f, outCriD ).ToString();
		}
		else
		{
			Utility.Math.HCriD = "8";
		}

		float outCriR;
		if( float.TryParse( Utility.Math.HCriR, out outCriR ) )
		{
			Utility.Math.HCriR = Mathf.Max( 1000f, outCriR ).ToString();
		}
		else
		{
			Utility.Math.HCriR = "1000";
		}

		float outDodR;
		if( float.TryParse( Utility.Math.HDodR, out outDodR ) )
		{
			Utility.Math.HDodR = Mathf.Max( 1000f, outDodR ).ToString();
		}
		else
		{
			Utility.Math.HDodR = "1000";
		}

		float outLevel;
		if( float.TryParse( Utility.Math.HLevel, out outLevel ) )
		{
			Utility.Math.HLevel = Mathf.Max( 40f, outLevel ).ToString();
		}
		else
		{
			Utility.Math.HLevel = "40";
		}

		float outEnchant;
		if( float.TryParse( Utility.Math.HEnchant, out outEnchant ) )
		{
			Utility.Math.HEnchant = Mathf.Max( 15f, outEnchant ).ToString();
		}
		else
		{
			Utility.Math.HEnchant = "15";
		}
	}
}
