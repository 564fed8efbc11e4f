/*
 * Starts an arena fight, either against a matched opponent or against a friend, depending on
 * bIsFriendBattle. Before calling Request, the caller sets mapIndex and enemyUserUID, or sets
 * fInfo for a friend fight. Ack maps server codes to Reason, and Completed turns that Reason into
 * a popup. A successful reply fills the enemy profile, EnemyHerosInfo and bExistHeros by slot, and
 * the merged enemyItems dictionary. It also registers the enemy's buffs in HeavenHellBuffManager.
 * The matched path keeps WebProtocol_ArenaEnter's opponent queue in step by removing or swapping
 * UIDs.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ArenaStart : WebProtocol
{
	/// <summary>
	/// Chooses between the matched request (packet 133) and the friend request (packet 63 with
	/// battle_type 1).
	/// </summary>
	public bool bIsFriendBattle = false;
	/// <summary>
	/// Required for a friend fight. Request returns false when it is null, and
	/// Ack_FriendBattleStart copies the enemy profile from it.
	/// </summary>
	public FriendInfo fInfo = null;
	string			MapIndex;		// 싸울 맵
	string			EnemyUserUID;	// 상대 UID
	/// <summary>
	/// Only the matched path writes this value.
	/// </summary>
	public int			StartPoint;		// 시작시 포인트

	public string		EnemyNickName;
	/// <summary>
	/// Holds a hero index, taken from match_user_hero_index or from fInfo.HeroResIdx.
	/// </summary>
	public int			EnemyURL		= 0;
	public int			EnemyLevel;		// Level
	public int			EnemyRank;		// 랭킹
	public int			EnemyRankPer;	// 상위% 랭킹
	public byte			EnemyGrade;		// 유저 등급,,,
	public ArenaFormationTable.EFormationType EnemyFormation;		// 전투 포메이션
	
	/// <summary>
	/// Indexed by the server's slot number. Nodes with a slot of 7 or more are skipped.
	/// </summary>
	public HeroInfo[]						EnemyHerosInfo = new HeroInfo[7];

	/// <summary>
	/// Parallel to EnemyHerosInfo; an entry is true when that slot was filled by the last reply.
	/// </summary>
	public bool[]							bExistHeros = new bool[7];
	
	/// <summary>
	/// Equipment and badges share this map, keyed by UID, and the first entry wins on a duplicate.
	/// </summary>
	Dictionary<string, Itemable>	EnemyItems = new Dictionary<string, Itemable>();
	
	public enum FailedReason : int 
	{
		None,
		NotTimeArena,	// 아레나 전투 가능한 시간이 아님
		FailedMatch,	// 매치가 잘못됨
		HaveNotFriend,	// 친구에 친구가없음,,
		NotParty,		// 대표 파티가 등록되어있지 않음
		AlreadyFight,	// 이미 아레나 싸움
		TakeNewFigher,  // 상대가 재수없어서 새로운 상대를 잡아줬다.
		Error,
	}
	/// <summary>
	/// Set by Ack. AckArenaStart changes it to TakeNewFigher when the server substitutes the
	/// opponent. Completed has no case for that value, or for Error, so neither shows a popup
	/// there.
	/// </summary>
	FailedReason Reason;
	
	public string mapIndex
	{
		get {
			return MapIndex;
		}
		set {
			MapIndex = value;
		}
	}
	
	public string enemyUserUID
	{
		get {
			return EnemyUserUID;
		}

		set {
			EnemyUserUID = value;
		}
	}
	
	public Dictionary<string, Itemable> enemyItems
	{
		get {
			return EnemyItems;
		}
		
		set {
			EnemyItems = value;
		}
	}

	
	public FailedReason reason { get { return Reason; } }
	
	public WebProtocol_ArenaStart()
	{
		fWaitingIndicatorDelayTime = 0f;
	}
	
	/// <summary>
	/// Codes 1128 and 1087 both end up as NotTimeArena. FailedMatch and AlreadyFight share one
	/// message.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch (Reason)
		{
		case FailedReason.NotTimeArena:	// 아레나 전투 가능한 시간이 아님
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
			                                                        Localization.Get("NotTimeArenaMode"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.FailedMatch:	// 매치가 잘못됨
		case FailedReason.AlreadyFight:	// 이미 아레나 싸움
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
			                                                        Localization.Get("FailedMatchHeroBattle"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.NotParty:		// 대표 파티가 등록되어있지 않음
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
			                                                        Localization.Get("FriendVSHasNotParty"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.HaveNotFriend:	// 친구가 없음
			// 혹시 모를 에러로 친구데이타 삭제한다.
			Singleton<AccountInfo>.instance.RemoveFriend(fInfo.UID);
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
			                                                        Localization.Get("ErrorFriendCall"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}
	
	/// <summary>
	/// Unlike WebProtocol_ArenaEnter, there is no tutorial override here. For example, code 949
	/// gives FailedMatch, Failed is not called, and ErrorCode becomes ErrorCode_HandledException,
	/// so the handler skips parsing.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if(bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			
			Failed(result);

			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		
		switch(ErrorCode)
		{
		case 0:
			Reason = FailedReason.None;	// 성공
			break;
			
		case 1128:		// 아레나 가능한 시간이 아님
		case 1087:		// 매치중 최종 검증실패
			Reason = FailedReason.NotTimeArena;
			break;
			
		case 946:		// 매치중이 아닌경우
		case 948:		// 파일타입 오류
		case 949:		// 상대 개체정보 없음
			Reason = FailedReason.FailedMatch;
			break;
			
		case 1080:		// 친구목록이 없다.
			Reason = FailedReason.HaveNotFriend;
			break;
			
		case 1130:		// 대표 파티가 등록되어있지 않음
			Reason = FailedReason.NotParty;
			break;
			
		case 1352:		// 이미 아레나 싸움
			Reason = FailedReason.AlreadyFight;
			break;
			
		default:
			Reason = FailedReason.Error;
			break;			
		}
		
		if(Reason == FailedReason.Error)
		{
			Failed(ErrorCode.ToString());
			
			return ErrorCode;
		}

		if(ErrorCode != ErrorCode_Succeed)
			ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}
	
	/// <summary>
	/// Clears the slot arrays, the items, Reason and the account's battleFriends before the base
	/// reset. One loop over EnemyHerosInfo.Length covers both arrays because both hold seven
	/// entries.
	/// </summary>
	protected override void Reset()
	{
		for( int i=0; i < EnemyHerosInfo.Length; i++ )
		{
			bExistHeros[i] = false;
			EnemyHerosInfo[i] = null;
		}

		EnemyItems.Clear();

		Reason = FailedReason.None;
		
		Singleton<AccountInfo>.instance.battleFriends.Clear();
		
		base.Reset();
	}
	
	/// <summary>
	/// Formation values of 6 or more are sent as 0. Together with the cap of 5 on replies, this
	/// keeps the formation between 0 and 5.
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;

		// 포메이션이 이상하게 넘어 온다. ( 업데이트 안해주는 데가 있는 듯 )
		if( Singleton<AccountInfo>.instance.Account.ArenaPartyFormation >= 6 )
			Singleton<AccountInfo>.instance.Account.ArenaPartyFormation = 0;

		
		// 서버로 보내는 파라미터 세팅
        List<Parameter> ParamDataList = new List<Parameter>();
		if( !bIsFriendBattle )
		{
	        ParamDataList.Add(new Parameter("map_index", MapIndex));
	        ParamDataList.Add(new Parameter("match_user_seq", EnemyUserUID));
	        ParamDataList.Add(new Parameter("formation", Singleton<AccountInfo>.instance.Account.ArenaPartyFormation.ToString()));
	        ParamDataList.Add(new Parameter("packet_type", "133"));
	
	        StartCoroutine(httpPost(ParamDataList, AckArenaStart));
		}
		else
		{
			// With no friend set, bIsRequesting is cleared and false is returned, and nothing is
			// posted.
			if( fInfo == null )
			{
				bIsRequesting = false;
				return false;
			}
			
			// 패킷 추가...하고
			ParamDataList.Add(new Parameter("packet_type", "63"));
			// 1:아레나
			ParamDataList.Add(new Parameter("battle_type", "1"));
			ParamDataList.Add(new Parameter("friend_seq", fInfo.UID));
			int fType = (int)fInfo.Type;
			ParamDataList.Add(new Parameter("friend_type", fType.ToString()));
			// friend_auth_seq is added only for a positive friend type. Type 0 sends four
			// parameters; any higher type sends five.
			if( fType > 0 )
				ParamDataList.Add(new Parameter("friend_auth_seq", fInfo.TypeUserID));
			
			StartCoroutine(httpPost(ParamDataList, Ack_FriendBattleStart));
		}
		
		return true;
	}
	
	// 정상처리되었음
	private void AckArenaStart(bool bError, string result)
	{
		Ack(bError, result);
		
		if(ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}

		WebProtocol_ArenaEnter	ArenaProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter)) as WebProtocol_ArenaEnter;
		// When the reply carries both before and new opponent keys, the server has chosen a
		// different opponent. The old UID leaves the arena queue, and the new one is pushed on its
		// end, so it is the next returned. The handler then returns without loading any hero data.
		if(JsonData_Ack["before_match_user_seq"] != null && JsonData_Ack["new_match_user_seq"] != null)
		{
			ArenaProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter)) as WebProtocol_ArenaEnter;
			ArenaProtocol.RemoveNextBattleUserInfo( enemyUserUID );
			
			// 랭킹을 다시잡아 준다.
			EnemyUserUID = JsonData_Ack["new_match_user_seq"].Value;
			ArenaProtocol.AddNextBattleUserInfo( enemyUserUID );
			
			Reason = FailedReason.TakeNewFigher;

			Succeed(result);

			return;
		}

		
		// On a normal start, the fought opponent is taken out of the arena queue.
		ArenaProtocol.RemoveNextBattleUserInfo( enemyUserUID );

        // The reply's time string updates the account's server time and is also passed to
        // HackChecker_Start_Speed.
        string strTimeUpdated = JsonData_Ack["time"].Value;
        Singleton<AccountInfo>.instance.SetServerTime(strTimeUpdated);
        HackChecker.HackChecker_Start_Speed(strTimeUpdated);

        Singleton<AccountInfo>.instance.Account.ArenaCount = JsonData_Ack["count"].AsInt;	// 시작시간 갱신
		Singleton<AccountInfo>.instance.Account.Arena_PassedTimeAfterUpdated = JsonData_Ack["key_time"].AsFloat;	// 시작시간 갱신
		
		// The server's match_user_seq replaces the UID that was sent, and the buff filter below
		// compares against this value.
		EnemyUserUID = JsonData_Ack["match_user_seq"].Value;
		EnemyNickName = JsonData_Ack["match_user_nickname"].Value;
		EnemyLevel = JsonData_Ack["match_user_level"].AsInt;
		EnemyRank = JsonData_Ack["match_user_rank"].AsInt;
		EnemyRankPer = JsonData_Ack["match_user_per"].AsInt;
		EnemyGrade = (byte)JsonData_Ack["match_user_grade"].AsInt;
		EnemyFormation = (ArenaFormationTable.EFormationType)JsonData_Ack["match_user_formation"].AsInt;
		
		StartPoint = JsonData_Ack["point"].AsInt;
		
		if(string.IsNullOrEmpty(EnemyNickName))
		{
			// 닉네임이 없다는 건 봇이라는 소리임
			if( Localization.Exists("test_instructor") )
			{
				// The nickname is built in the same way as the test names in
				// WebProtocol_ArenaEnter: the template is filled with EnemyGrade, using the shared
				// stringBuilder, which is emptied before and after.
				Utility.Game.stringBuilder.Length = 0;
				
				Utility.Game.stringBuilder.AppendFormat( Localization.Get("test_instructor"), EnemyGrade );
				EnemyNickName = Utility.Game.stringBuilder.ToString();
				
				Utility.Game.stringBuilder.Length = 0;
			}
		}
				
		EnemyURL = JsonData_Ack["match_user_hero_index"].AsInt;

		JSONNode aNode = JsonData_Ack["match_user_heros_info"];
		for(int i=0; i<aNode.Count; i++)
		{
			JSONNode bNode = aNode[i];
			int slot	= bNode["slot"].AsInt;

			// Slots beyond the array are ignored; for example, slot 7 is dropped.
			if(EnemyHerosInfo.Length <= slot)
				continue;

			HeroInfo	info		= new HeroInfo();
			
			info.UID				= bNode["hero_seq"].Value;
			info.ResID				= bNode["hero_index"].AsInt;
			info.Level				= bNode["level"].AsFloat;
			info.Grade				= bNode["grade"].AsFloat;
			info.Enchant			= bNode["enchant"].AsFloat;
			info.Transcend			= bNode["transcend"].AsFloat;
			info.WeaponID			= bNode["weapon_seq"].Value;
			info.ArmorID			= bNode["armor_seq"].Value;
			info.AccessoryID		= bNode["accessory_seq"].Value;
			info.TreeSkillIndex		= bNode["skill_index"].AsFloat;
			info.TreeSkillIndex_Raid= bNode["skill_index_2"].AsFloat;
			info.MedicineUseAtk		= bNode["medicine_attack_use"].AsFloat;
			info.MedicineUseDef		= bNode["medicine_defense_use"].AsFloat;
			info.MedicineUseHp		= bNode["medicine_hp_use"].AsFloat;
			info.SetExtraInfo(bNode);
			EnemyHerosInfo[slot] = info;
			
			bExistHeros[slot] = true;
		}

		JSONNode cNode = JsonData_Ack["match_user_items_info"];
		for(int i=0; i<cNode.Count; i++)
		{
			JSONNode dNode = cNode[i];
			EquipmentInfo itemdata = new EquipmentInfo();
			itemdata.SetProperty(dNode);
			itemdata.SetOptionList(dNode);

			// On a duplicate UID the first item is kept, and badges later go into the same map.
			if( !enemyItems.ContainsKey(itemdata.UID) )
			{
				enemyItems.Add(itemdata.UID, itemdata);
			}
		}

		//데이터 리프레쉬 (뱃지 정보 등록 )
		JSONNode eNode = JsonData_Ack["match_user_badges_info"];
		for (int i = 0; i < eNode.Count; i++)
		{
			JSONNode fNode = eNode[i];
			BadgeInfo badge = new BadgeInfo();
			badge.SetProperty(fNode);
			badge.SetEquipSlot(fNode["badge_type"].AsInt);
			badge.SetOptionList(fNode);
			if (!enemyItems.ContainsKey(badge.UID))
			{
				enemyItems.Add(badge.UID, badge);
			}
		}

		// The manager is cleared, then only buffs whose user_seq equals EnemyUserUID are applied,
		// each one to every filled enemy slot. Three heroes and one matching buff give three
		// AddBuff calls.
		HeavenHellBuffManager.Clear();
        JSONNode gNode = JsonData_Ack["target_buff_info"];
        for (int i = 0; i < gNode.Count; i++)
        {
            JSONNode hNode = gNode[i];
            if (hNode != null)
            {
                string UID = hNode["user_seq"].Value;
                int buffIndex = hNode["buff_index"].AsInt;
                int slot = hNode["slot"].AsInt;

				if (!string.Equals(UID, EnemyUserUID))
				{
					continue;
				}
				for (int j = 0; j < EnemyHerosInfo.Length; j++ )
				{
					if (EnemyHerosInfo[j] != null)
					{
						HeavenHellBuffManager.AddBuff(EnemyHerosInfo[j].UID, slot, buffIndex);
					}
				}
            }
        }

		Succeed(result);
	}
	
	// 정상처리되었음
	private void Ack_FriendBattleStart(bool bError, string result)
	{
		Ack(bError, result);
		
		if(ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}
		
		// 포메이션 업데이트
		Singleton<AccountInfo>.instance.Account.ArenaPartyFormation = Mathf.Min(JsonData_Ack["my_formation"].AsInt, 5);
		
		EnemyUserUID = fInfo.UID;
		EnemyNickName = fInfo.NickName;
		EnemyLevel = fInfo.Level;
		EnemyGrade = fInfo.ArenaRank;
		EnemyFormation = (ArenaFormationTable.EFormationType)JsonData_Ack["formation"].AsInt;
		EnemyURL = fInfo.HeroResIdx;
		
		JSONNode nFriendParty = JsonData_Ack["friend_enter_battle"];
		for(int i=0; i<nFriendParty.Count; i++)
		{
			JSONNode node = nFriendParty[i];
			int slot = node["slot"].AsInt;
			
			if(EnemyHerosInfo.Length <= slot)
				continue;
			
			HeroInfo	info		= new HeroInfo();
			
			info.UID				= node["hero_seq"].Value;
			info.ResID				= node["hero_index"].AsInt;
			info.Level				= node["level"].AsFloat;
			info.Grade				= node["grade"].AsFloat;
			info.Enchant			= node["enchant"].AsFloat;
			info.TreeSkillIndex		= node["skill_index"].AsFloat;
			info.TreeSkillIndex_Raid= node["skill_index_2"].AsFloat;
			info.WeaponID			= node["weapon_seq"].Value;
			info.ArmorID			= node["armor_seq"].Value;
			info.AccessoryID		= node["accessory_seq"].Value;
			info.Transcend			= node["transcend"].AsFloat;
			info.MedicineUseAtk		= node["medicine_attack_use"].AsFloat;
			info.MedicineUseDef		= node["medicine_defense_use"].AsFloat;
			info.MedicineUseHp		= node["medicine_hp_use"].AsFloat;
			info.SetExtraInfo(node);
			
			// Each hero node carries its own item and badge arrays, and all of them are merged
			// into enemyItems. A node whose slot is skipped contributes no items.
			JSONNode itemNode = node["item"];
			for( int j = 0; j < itemNode.Count; j++ )
			{
				JSONNode tempNode = itemNode[j];
				EquipmentInfo itemdata = new EquipmentInfo();
				itemdata.SetProperty(tempNode);
				itemdata.SetOptionList(tempNode);

				if( !enemyItems.ContainsKey(itemdata.UID) )
				{
					enemyItems.Add(itemdata.UID, itemdata);
				}
			}

			//데이터 리프레쉬 (뱃지 정보 등록 )
			JSONNode badgeNode = node["badge"];
			for (int j = 0; j < badgeNode.Count; j++)
			{
				JSONNode tempNode = badgeNode[j];
				BadgeInfo badge = new BadgeInfo();
				badge.SetProperty(tempNode);
				badge.SetEquipSlot(tempNode["badge_type"].AsInt);
				badge.SetOptionList(tempNode);
				if (!enemyItems.ContainsKey(badge.UID))
				{
					enemyItems.Add(badge.UID, badge);
				}
			}

			// The slot is filled only after its items and badges have been read.
			EnemyHerosInfo[slot] = info;
			bExistHeros[slot] = true;

		}
		// The same buff registration as the matched path: the manager is cleared, and only entries
		// whose user_seq matches EnemyUserUID are applied, to every filled slot.
		HeavenHellBuffManager.Clear();
		JSONNode builAray = JsonData_Ack["target_buff_info"];
		for (int i = 0; i < builAray.Count; i++)
		{
			JSONNode buffNode = builAray[i];
			if (buffNode != null)
			{
				string UID = buffNode["user_seq"].Value;
				int buffIndex = buffNode["buff_index"].AsInt;
				int slot = buffNode["slot"].AsInt;

				if (!string.Equals(UID, EnemyUserUID))
				{
					continue;
				}
				for (int j = 0; j < EnemyHerosInfo.Length; j++)
				{
					if (EnemyHerosInfo[j] != null)
					{
						HeavenHellBuffManager.AddBuff(EnemyHerosInfo[j].UID, slot, buffIndex);
					}
				}
			}
		}

		// 정상 성공
		Succeed(result);
	}
}
