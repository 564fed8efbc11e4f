/*
 * Runs one guild-versus match against the game server. Request picks a packet by reqType and posts
 * it, and the matching Ack handler parses the JSON reply into shared fields that the getters below
 * read during play. The ready reply fills both guardian lists and the mode stats. The start reply
 * loads the local raid deck into OurTeam1, then chains one info request per remaining participant
 * through a stack, filling OurTeam2, TheirTeam1, TheirTeam2 and a shared item dictionary. Round
 * and scores are held only as AES-encrypted strings, and Ack maps some server codes to a
 * FailedReason that Completed turns into a popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_GuildVSInGame : WebProtocol
{
	public enum ReqType
	{
		GuildVSReady,
		GuildVSStart,
		GuildVSEnd,
		GuildVSRoundEnd,
	}

	/// <summary>
	/// Selects the branch taken by Reset and Request, so it must be set before Request is called.
	/// </summary>
	public ReqType reqType;
	FailedReason			Reason;
	public FailedReason	reason	{ get { return Reason; } }
	string					MapIndex;
	public string			mapIndex
	{
		get	{ return MapIndex; }
		set	{ MapIndex = value; }
	}

	/// <summary>
	/// Keyed by item UID. It holds the local heroes' equipment and badges plus the items from each
	/// participant info reply, and is cleared by the start and end resets.
	/// </summary>
	Dictionary<string, Itemable>	GuildVsItems = new Dictionary<string, Itemable>();
	public Dictionary<string, Itemable>			guildVsItems
	{
		get	{ return GuildVsItems; }
		set	{ GuildVsItems = value; }
	}
	
	/// <summary>
	/// Four seven-slot rosters indexed by spawn slot. OurTeam1 comes from the local raid deck and
	/// the other three come from server hero lists. Slots that are never filled stay null after a
	/// start reset.
	/// </summary>
	HeroInfo[]				OurTeam1 = new HeroInfo[7];
	HeroInfo[]				OurTeam2 = new HeroInfo[7];
	HeroInfo[]				TheirTeam1 = new HeroInfo[7];
	HeroInfo[]				TheirTeam2 = new HeroInfo[7];
	
	/// <summary>
	/// The round is stored only as encrypted text, so every get decrypts and runs byte.Parse.
	/// Methods that test it several times copy it into a local once, as GetHeroInfo does.
	/// </summary>
	string					encrypted_CurRound;
	public byte				byCurRound
	{
		get	{ return byte.Parse(Utility.AES.AESDecrypt128(encrypted_CurRound)); }
		set	{ encrypted_CurRound = Utility.AES.AESEncrypt128(value.ToString()); }
	}
	
	string					encrypted_OurTeamScore;
	public byte				byOurTeamScore
	{
		get	{ return byte.Parse(Utility.AES.AESDecrypt128(encrypted_OurTeamScore)); }
		set	{ encrypted_OurTeamScore = Utility.AES.AESEncrypt128(value.ToString()); }
	}
	
	string					encrypted_TheirTeamScore;
	public byte				byTheirTeamScore
	{
		get	{ return byte.Parse(Utility.AES.AESDecrypt128(encrypted_TheirTeamScore)); }
		set	{ encrypted_TheirTeamScore = Utility.AES.AESEncrypt128(value.ToString()); }
	}
	
	/// <summary>
	/// One other participant in a match: the guardian entry that identifies them, and the formation
	/// read from their info reply.
	/// </summary>
	public class GuildUserInfo
	{
		public WebProtocol_GuildVSInGame.SGuardianInfo gInfo;
		public ArenaFormationTable.EFormationType	ArenaFormation;
	}
	
	/// <summary>
	/// There is no first-ally entry: the getters take that role's data from the local Account
	/// instead.
	/// </summary>
	public	GuildUserInfo		OurTeamUserInfo2 = new GuildUserInfo();
	public	GuildUserInfo		TheirTeamUserInfo1 = new GuildUserInfo();
	public	GuildUserInfo		TheirTeamUserInfo2 = new GuildUserInfo();
	
	public	SModeInfo			modeInfo = new SModeInfo();
	public	SResultInfo			resultInfo = new SResultInfo();
	
	/// <summary>
	/// Only overwritten when the end reply reports a positive destroy point, and Reset never clears
	/// it, so an earlier value survives matches that report zero.
	/// </summary>
	public int					fortressDestroyScoreByMe = 0;
	
	/// <summary>
	/// Number of valid leading entries in each guardian list. Slots past the count may hold data
	/// left over from an earlier ready reply.
	/// </summary>
	public	int					OurGuardianListCount;
	public	int					TheirGuardianListCount;
	public	SGuardianInfo[]     OurGuardianList		= new SGuardianInfo[(int)Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT];
	public	SGuardianInfo[]		TheirGuardianList	= new SGuardianInfo[(int)Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT];
	
			/// <summary>
			/// Local clock at the first end attempt, later passed with the server time to
			/// HackChecker_End_Speed.
			/// </summary>
			System.DateTime		EndLocalTime;
			string				EndTime;
	public string				endTime
	{
		get	{ return EndTime; }
	}
	
	public bool 				bIsTheirFortress = false;
	public int					FortressNum = 0;
	
	/// <summary>
	/// Pre-allocates every guardian slot, so the ready parser can write fields in place and reuse
	/// the same objects across replies.
	/// </summary>
	public WebProtocol_GuildVSInGame()
	{
		for (int i=0; i<OurGuardianList.Length; ++i)
		{
			OurGuardianList[i] = new SGuardianInfo();
		}
		
		for (int i=0; i<TheirGuardianList.Length; ++i)
		{
			TheirGuardianList[i] = new SGuardianInfo();
		}
	}

	/// <summary>
	/// Participants still waiting for an info request. The top entry is requested next and popped
	/// only when its reply succeeds.
	/// </summary>
	Stack<GuildUserInfo>	reqUserListInArena = new Stack<GuildUserInfo>();

	/// <summary>
	/// A start reset puts round 1 and 0:0 scores in place and empties rosters, items and results.
	/// An end reset only empties the item dictionary. A ready reset keeps everything.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
		
		switch (reqType)
		{
		case ReqType.GuildVSReady:
			break;
		case ReqType.GuildVSStart:
			byCurRound = 1;
			byOurTeamScore = 0;
			byTheirTeamScore = 0;
			
			// The bound 7 matches the length of the four roster arrays.
			for (int i=0; i<7; ++i)
			{
				OurTeam1[i] = null;
				OurTeam2[i] = null;
				TheirTeam1[i] = null;
				TheirTeam2[i] = null;
			}

			GuildVsItems.Clear();
			// resultInfo is a struct field, so Reset changes the stored value in place.
			// TheirFortressHPByGameStart is not cleared by it.
			resultInfo.Reset();
			break;
		case ReqType.GuildVSEnd:
			GuildVsItems.Clear();
			break;
		}
	}
	
	/// <summary>
	/// Returns false without sending if the base refuses the request. Otherwise it posts one packet
	/// with the parameters for reqType and returns true before the reply arrives.
	/// </summary>
	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<WebProtocol.Parameter>	parameters = new List<WebProtocol.Parameter>();

		switch (reqType)
		{
		case ReqType.GuildVSReady:
			// The shared builder is emptied before use and again afterwards, so later users of it
			// start from an empty buffer.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("{0}", FortressNum);
			parameters.Add(new WebProtocol.Parameter("fortress", Utility.Game.stringBuilder.ToString()));
			Utility.Game.stringBuilder.Length = 0;
			
			if (bIsTheirFortress == true)
				parameters.Add(new WebProtocol.Parameter("is_enemy", "1"));
			else
				parameters.Add(new WebProtocol.Parameter("is_enemy", "0"));

			parameters.Add(new WebProtocol.Parameter("packet_type", "181"));
			StartCoroutine(httpPost(parameters, AckArenaReady));
			break;
		case ReqType.GuildVSStart:
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("{0}", FortressNum);
			parameters.Add(new WebProtocol.Parameter("enemy_fortress", Utility.Game.stringBuilder.ToString()));
			Utility.Game.stringBuilder.Length = 0;
			
			// mapIndex must be set by the caller before a start request, since it is sent as-is.
			parameters.Add(new WebProtocol.Parameter("map_index", MapIndex));
			parameters.Add(new WebProtocol.Parameter("formation", Singleton<AccountInfo>.instance.Account.ArenaPartyFormation.ToString()));
			// Each participant seq is sent only when that participant's guardian entry is set.
			if (OurTeamUserInfo2.gInfo != null)
				parameters.Add(new WebProtocol.Parameter("guild_member_seq", OurTeamUserInfo2.gInfo.UID));
			if (TheirTeamUserInfo1.gInfo != null)
				parameters.Add(new WebProtocol.Parameter("enemy_seq_one", TheirTeamUserInfo1.gInfo.UID));
			if (TheirTeamUserInfo2.gInfo != null)
				parameters.Add(new WebProtocol.Parameter("enemy_seq_two", TheirTeamUserInfo2.gInfo.UID));
			parameters.Add(new WebProtocol.Parameter("packet_type", "182"));
			StartCoroutine(httpPost(parameters, AckArenaStart));
			break;
		case ReqType.GuildVSRoundEnd:
			// Sends the decrypted round and both scores as decimal strings, for example round 3
			// with scores 2:0.
			parameters.Add(new WebProtocol.Parameter("round", byCurRound.ToString()));
			parameters.Add(new WebProtocol.Parameter("ally_score", byOurTeamScore.ToString()));
            parameters.Add(new WebProtocol.Parameter("enemy_score", byTheirTeamScore.ToString()));
			parameters.Add(new WebProtocol.Parameter("packet_type", "186"));
			StartCoroutine(httpPost(parameters, AckRoundEnd));
			break;
		case ReqType.GuildVSEnd:
			// On a retry the first attempt's local time is kept, so the speed check spans the
			// whole wait.
			if (bIsRetry == false)
				EndLocalTime = System.DateTime.Now;
			
			parameters.Add(new WebProtocol.Parameter("ally_score", byOurTeamScore.ToString()));
			parameters.Add(new WebProtocol.Parameter("enemy_score", byTheirTeamScore.ToString()));
			parameters.Add(new WebProtocol.Parameter("packet_type", "187"));
			StartCoroutine(httpPost(parameters, AckArenaEnd));
			break;
		}
		
		return true;
	}
	
	/// <summary>
	/// On any non-success code the handler stops early and skips all parsing. Succeed is called
	/// with the raw result on both paths.
	/// </summary>
	void	AckArenaReady(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != ErrorCode_Success)
		{
			Succeed(result);
			return;
        }
  
		modeInfo.Rank = JsonData_Ack["rank"].AsInt;// 랭크
		modeInfo.WinCount = JsonData_Ack["win_count"].AsInt;// 승리수
		modeInfo.Score = JsonData_Ack["contribution"].AsInt;// 길드 기여도
		modeInfo.BattleCount = JsonData_Ack["fight_count"].AsInt;// 경기수

		// The formation in the reply replaces the local one only when the node is present.
		// GetFormation and the next start request read this value.
		if( JsonData_Ack["my_formation"] != null)
		{
			//진형 순서
			Singleton<AccountInfo>.instance.Account.ArenaPartyFormation = JsonData_Ack["my_formation"].AsInt;
		}
		
		
		OurGuardianListCount = 0;
		SimpleJSON.JSONNode ourGuardianList = JsonData_Ack["arrycooltime"];
		for (int i=0; i<ourGuardianList.Count; ++i)
		{
			SimpleJSON.JSONNode guardianDataNode = ourGuardianList[i];
			
			// When the target is the enemy fortress, the local player's own entry is left out of
			// the ally list.
			if (bIsTheirFortress == true)
			{
				if (string.Compare(Singleton<AccountInfo>.instance.Account.UID, guardianDataNode["user_seq"].Value) == 0)
					continue;
			}
			
			// UID and use flag are written before the info check. An entry without info leaves
			// them in slot OurGuardianListCount, where the next kept entry overwrites them. For
			// example, with three entries where the second lacks info, the count ends at 2.
			OurGuardianList[OurGuardianListCount].UID = guardianDataNode["user_seq"].Value;
			if (guardianDataNode["use_cooltime"].AsInt == 0)
				OurGuardianList[OurGuardianListCount].bAlreadyUse = false;
			else
				OurGuardianList[OurGuardianListCount].bAlreadyUse = true;
			
			SimpleJSON.JSONNode userInfoNode = guardianDataNode["info"];
			if (userInfoNode != null)
			{
				OurGuardianList[OurGuardianListCount].UserName = userInfoNode["nickname"].Value;
				OurGuardianList[OurGuardianListCount].UserLevel = userInfoNode["level"].AsInt;
				OurGuardianList[OurGuardianListCount].ResID = 11;	// 베이스 캐릭터로 표시
				OurGuardianList[OurGuardianListCount].ArenaGrade = (byte)userInfoNode["champions_grade"].AsInt;
				OurGuardianList[OurGuardianListCount].Rank = userInfoNode["last_cl_rank"].AsInt;
				OurGuardianList[OurGuardianListCount].RankPer = userInfoNode["last_cl_per"].AsInt;
			}
			else
				continue;
			
			OurGuardianListCount++;
		}
		
		TheirGuardianListCount = 0;
		// Unlike the ally list, the info check comes first here, so a skipped enemy entry writes
		// nothing.
		SimpleJSON.JSONNode theirGuardianList = JsonData_Ack["enemycooltime"];
		for (int i=0; i<theirGuardianList.Count; ++i)
		{
			SimpleJSON.JSONNode guardianDataNode = theirGuardianList[i];
			
			SimpleJSON.JSONNode userInfoNode = guardianDataNode["info"];
			if (userInfoNode != null)
			{
				TheirGuardianList[TheirGuardianListCount].UserName = userInfoNode["nickname"].Value;
				TheirGuardianList[TheirGuardianListCount].UserLevel = userInfoNode["level"].AsInt;
				TheirGuardianList[TheirGuardianListCount].ResID = 11;	// 베이스 캐릭터로 표시
				TheirGuardianList[TheirGuardianListCount].Rank = userInfoNode["last_cl_rank"].AsInt;
				TheirGuardianList[TheirGuardianListCount].RankPer = userInfoNode["last_cl_per"].AsInt;
				TheirGuardianList[TheirGuardianListCount].ArenaGrade = (byte)userInfoNode["champions_grade"].AsInt;
			}
			else
				continue;
			
			TheirGuardianList[TheirGuardianListCount].UID = guardianDataNode["user_seq"].Value;
			if (guardianDataNode["use_enemy_cooltime"].AsInt == 0)
				TheirGuardianList[TheirGuardianListCount].bAlreadyUse = false;
			else
				TheirGuardianList[TheirGuardianListCount].bAlreadyUse = true;
			
			TheirGuardianListCount++;
		}

		// Records when the ready data was fetched. A successful start sets this back to the
		// default date.
		Singleton<AccountInfo>.instance.RefreshGuildVSFortressCheckTime = Singleton<AccountInfo>.instance.serverTime;
		
		Succeed(result);
	}
	
	/// <summary>
	/// After syncing the server time and starting the speed check, the handler clears heaven/hell
	/// buffs before the info replies add new ones.
	/// </summary>
	void	AckArenaStart(bool bError, string result)
	{		
		Ack(bError, result);
		if (ErrorCode != ErrorCode_Success)
		{
			Succeed(result);
			return;
		}

		Singleton<AccountInfo>.instance.RefreshGuildVSFortressCheckTime = Utility.Game.DEFAULT_DATE_TIME;
		string time = JsonData_Ack["time"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(time);
		
		HackChecker.HackChecker_Start_Speed(time);
		
		HeavenHellBuffManager.Clear();
		// The stack pops in reverse push order, so info requests go out for the second enemy, then
		// the first enemy, then the ally.
		reqUserListInArena.Clear();
		reqUserListInArena.Push(OurTeamUserInfo2);
		reqUserListInArena.Push(TheirTeamUserInfo1);
		reqUserListInArena.Push(TheirTeamUserInfo2);
		
		// Roster slots follow deck positions, and a null hero leaves its slot empty.
		DeckInfo deckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(DeckTableData.EDeckType.DeckType_Raid);
		for (int i=0; i<deckInfo.Length; ++i)
		{
			OurTeam1[i] = Singleton<AccountInfo>.instance.GetHero(DeckTableData.EDeckType.DeckType_Raid, i);
			if (OurTeam1[i] != null)
			{
				if (string.IsNullOrEmpty(OurTeam1[i].WeaponID) == false)
				{
					Itemable itemable = Singleton<AccountInfo>.instance.GetEquipment(OurTeam1[i].WeaponID);
					// Add is used without a ContainsKey check, so every equipment and badge UID
					// across these heroes must be distinct.
					if (itemable != null)
						GuildVsItems.Add(itemable.GetUID(), itemable);
				}							
				if (string.IsNullOrEmpty(OurTeam1[i].ArmorID) == false)
				{
					Itemable itemable = Singleton<AccountInfo>.instance.GetEquipment(OurTeam1[i].ArmorID);
					if (itemable != null)
						GuildVsItems.Add(itemable.GetUID(), itemable);
				}							
				if (string.IsNullOrEmpty(OurTeam1[i].AccessoryID) == false)
				{
					Itemable itemable = Singleton<AccountInfo>.instance.GetEquipment(OurTeam1[i].AccessoryID);
					if (itemable != null)
						GuildVsItems.Add(itemable.GetUID(), itemable);
				}							
				if (string.IsNullOrEmpty(OurTeam1[i].ChampionBadgeID) == false)
				{
					Itemable itemable = Singleton<AccountInfo>.instance.GetBadge(OurTeam1[i].ChampionBadgeID);
					if (itemable != null)
						GuildVsItems.Add(itemable.GetUID(), itemable);
				}							
				if (string.IsNullOrEmpty(OurTeam1[i].CureBadgeID) == false)
				{
					Itemable itemable = Singleton<AccountInfo>.instance.GetBadge(OurTeam1[i].CureBadgeID);
					if (itemable != null)
						GuildVsItems.Add(itemable.GetUID(), itemable);
				}								
				if (string.IsNullOrEmpty(OurTeam1[i].GuardianBadgeID) == false)
				{
					Itemable itemable = Singleton<AccountInfo>.instance.GetBadge(OurTeam1[i].GuardianBadgeID);
					if (itemable != null)
						GuildVsItems.Add(itemable.GetUID(), itemable);
				}							
				if (string.IsNullOrEmpty(OurTeam1[i].MagicalpowersBadgeID) == false)
				{
					Itemable itemable = Singleton<AccountInfo>.instance.GetBadge(OurTeam1[i].MagicalpowersBadgeID);
					if (itemable != null)
						GuildVsItems.Add(itemable.GetUID(), itemable);
				}
				if (string.IsNullOrEmpty(OurTeam1[i].HeavenBadgeID) == false)
				{
					Itemable itemable = Singleton<AccountInfo>.instance.GetBadge(OurTeam1[i].HeavenBadgeID);
					if (itemable != null)
						GuildVsItems.Add(itemable.GetUID(), itemable);
				}							
				if (string.IsNullOrEmpty(OurTeam1[i].HellBadgeID) == false)
				{
					Itemable itemable = Singleton<AccountInfo>.instance.GetBadge(OurTeam1[i].HellBadgeID);
					if (itemable != null)
						GuildVsItems.Add(itemable.GetUID(), itemable);
				}
			}
		}

		// With no participants queued, the start completes at once. Otherwise Succeed waits for
		// the last info reply.
		if (RecursiveRequestArenaInfo() == false)
			Succeed(result);
	}
	
	/// <summary>
	/// Not true recursion: it sends one request for the top participant and returns. Its reply
	/// handler calls it again, until the stack is empty and it returns false.
	/// </summary>
	bool	RecursiveRequestArenaInfo()
	{
		if (reqUserListInArena.Count == 0)
			return false;
		
		List<Parameter>	parameters = new List<Parameter>();
		parameters.Add(new Parameter("packet_type", "185"));
		parameters.Add(new Parameter("get_user_seq", reqUserListInArena.Peek().gInfo.UID));
		StartCoroutine(httpPost(parameters, AckArenaInfo));
		
		return true;
	}
	/// <summary>
	/// A failed reply ends the chain and leaves the participant on the stack. Each success pops one
	/// entry and triggers the next request.
	/// </summary>
	void	AckArenaInfo(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != ErrorCode_Success)
		{
			Succeed(result);
			return;
		}
		
		GuildUserInfo	currUserInfo = reqUserListInArena.Pop();
		
		// The popped participant is matched by UID in ally, first enemy, second enemy order, which
		// decides which roster receives the heroes.
		if (currUserInfo.gInfo.UID == OurTeamUserInfo2.gInfo.UID)
		{
			GetHeroList("get_user_hero", ref OurTeam2, currUserInfo.gInfo.UID);
		}
		else if (currUserInfo.gInfo.UID == TheirTeamUserInfo1.gInfo.UID)
		{
			GetHeroList("get_user_hero", ref TheirTeam1, currUserInfo.gInfo.UID);
		}
		else if (currUserInfo.gInfo.UID == TheirTeamUserInfo2.gInfo.UID)
		{
			GetHeroList("get_user_hero", ref TheirTeam2, currUserInfo.gInfo.UID);
		}

		// Items and badges from this reply join the shared dictionary, and UIDs already present
		// are kept as they are.
		GetEquipmentList("get_user_item");
		GetBadgeList("get_user_badge");
		
		// The formation is stored on the popped entry itself, which is the same object held in the
		// participant field.
		currUserInfo.ArenaFormation = (ArenaFormationTable.EFormationType)JsonData_Ack["get_user_formation"].AsInt;
		
		if (RecursiveRequestArenaInfo() == false)
			Succeed(result);
	}

	/// <summary>
	/// Round end has no reply data to parse. Success and handled errors both end in Succeed.
	/// </summary>
	void	AckRoundEnd(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != ErrorCode_Success)
		{
			Succeed(result);
			return;
		}
		
		Succeed(result);
	}
	
	/// <summary>
	/// Failure is handled as in the other ack handlers. On success it runs the speed check, updates
	/// the server time and guild coin, fills resultInfo and queues quest popups.
	/// </summary>
	void	AckArenaEnd(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != ErrorCode_Success)
		{
			Succeed(result);
			return;
		}

		// The end speed check receives the reply time together with EndLocalTime before the
		// account clock is updated.
		string time = JsonData_Ack["time"].Value;
		HackChecker.HackChecker_End_Speed(time, EndLocalTime);
		Singleton<AccountInfo>.instance.SetServerTime(time);
		
		// The stored guild coin value is the reply's string, not a number parsed from it.
		Singleton<AccountInfo>.instance.Account.GuildCoin = JsonData_Ack["after_honor_point"].Value;
		
		// Field names and reply keys cross over: ContributionPoint takes add_honor_point and
		// AcquiredPoint takes contribution_point.
		resultInfo.ContributionPoint = JsonData_Ack["add_honor_point"].AsInt;
		resultInfo.AcquiredPoint = JsonData_Ack["contribution_point"].AsInt;
		resultInfo.fortressBonus = JsonData_Ack["destroyed_fortress_attack_point"].AsInt;
		resultInfo.BeforeTheirFortressHP = JsonData_Ack["before_enemyfortress_hp"].AsInt;
		resultInfo.AfterTheirFortressHP = JsonData_Ack["after_enemyfortress_hp"].AsInt;
		resultInfo.FortressDestroyPoint = JsonData_Ack["fortress_destroy_point"].AsInt;
		
		//퀘스트 체크 노드
		SimpleJSON.JSONNode acountQuest	= JsonData_Ack["user_story_quest"];
		// Each quest entry is queued as a story quest, and the popup is opened afterwards even
		// when the list is empty.
		for( int i = 0; i < acountQuest.Count; ++i )
		{
			SimpleJSON.JSONNode node = acountQuest[i];
			PopupMessageBox_QuestComplete.QuestInfo data = new PopupMessageBox_QuestComplete.QuestInfo();
			data.QuestIdx			= node["quest_index"].AsInt;							//퀘스트 인덱스 정보 (테이블 참조)
			data.QuestAction		= node["quest_action"].AsInt;
			data.Qualification		= node["qualification"].AsInt;							//퀘스트 완료 여부
			data.QuestLevel			= node["level"].AsInt;									//퀘스트 진행 레벨
			data.type				= ResQuest.EQuestType.StoryQuest;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest( data );
		}
		//팝업 띄우기
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
		
		if (resultInfo.FortressDestroyPoint > 0)
			fortressDestroyScoreByMe = resultInfo.FortressDestroyPoint;

		Succeed(result);
	}
	
	/// <summary>
	/// Clears Reason and parses the reply into JsonData_Ack. The mapped hack and same-enemy codes
	/// set a Reason and come back as ErrorCode_HandledException without calling Failed. Any other
	/// failure calls Failed and returns its raw code with Reason left as None.
	/// </summary>
	protected override int Ack (bool bError, string result)
	{
		Reason = FailedReason.None;
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack);
        switch (ErrorCode)
        {
            case ErrorCode_Success:
                Reason = FailedReason.None;
                break;
            // 핵 사용자로 의심
            case 762:
            case 767:
                Reason = FailedReason.HackUser;
                break;
			// 같은 상대와 또 시작하면 에러.
			case 1401:
				Reason = FailedReason.SameEnemyUser;
				break;
            default:
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }
		
        // Folding mapped codes into one handled code lets the ack handlers stop early while
        // Completed shows the specific message.
        if (ErrorCode != ErrorCode_Success)
            ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}
	
	/// <summary>
	/// Runs the base completion first, then shows a popup for the Reason that Ack recorded. With
	/// None, no popup is shown.
	/// </summary>
	protected override void Completed (bool bError, string result)
	{
		base.Completed(bError, result);
		
		switch (Reason)
		{
		case FailedReason.HackUser:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"), HackCallback);
			break;
		case FailedReason.SameEnemyUser:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildVSSameEnemy"));
			break;
		}
	}

	/// <summary>
	/// Confirming the hack popup loads scene 0 whatever the button result.
	/// </summary>
	void HackCallback(bool bResult)
	{
		Application.LoadLevel(0);
	}
	
	/// <summary>
	/// Places each hero at the slot given in its node. The array elements are written in place, so
	/// other slots keep their earlier values, which are null after a start reset.
	/// </summary>
	void GetHeroList(string InNodeName, ref HeroInfo[] InHeroes, string UserSeq)
	{
		SimpleJSON.JSONNode equipmentListData = JsonData_Ack[InNodeName];
		for (int i=0; i<equipmentListData.Count; ++i)
		{
			SimpleJSON.JSONNode node = equipmentListData[i];
			int slot = node["slot"].AsInt;
			// The bound uses OurTeam2's length, which equals the length of every roster (7), so
			// slots 7 and above are dropped.
			if (OurTeam2.Length <= slot)
				continue;
			
			HeroInfo InHeroInfo = new HeroInfo();
			
			InHeroInfo.UID = node["hero_seq"].Value;
			InHeroInfo.ResID = node["hero_index"].AsInt;
			InHeroInfo.Level = node["level"].AsFloat;
			InHeroInfo.Grade = node["grade"].AsFloat;
			InHeroInfo.Enchant = node["enchant"].AsFloat;
			InHeroInfo.Transcend = node["transcend"].AsFloat;
			
			InHeroInfo.WeaponID = node["weapon_seq"].Value;
			InHeroInfo.ArmorID = node["armor_seq"].Value;
			InHeroInfo.AccessoryID = node["accessory_seq"].Value;
			
			InHeroInfo.TreeSkillIndex = node["skill_index"].AsFloat;
			InHeroInfo.TreeSkillIndex_Raid = node["skill_index_2"].AsFloat;
			
			InHeroInfo.MedicineUseAtk = node["medicine_attack_use"].AsFloat;
			InHeroInfo.MedicineUseDef = node["medicine_defense_use"].AsFloat;
			InHeroInfo.MedicineUseHp = node["medicine_hp_use"].AsFloat;
			
			InHeroInfo.SetExtraInfo(node);
			
			InHeroes[slot] = InHeroInfo;
		}
		
		// 천당지옥 체크
		SimpleJSON.JSONNode heroAbilityListData = JsonData_Ack["target_buff_info"];
		// Only buff entries whose user_seq matches this participant are used.
		for (int i=0; i<heroAbilityListData.Count; ++i)
		{
			SimpleJSON.JSONNode node = heroAbilityListData[i];
			
			if( node != null )
			{
				string uid = node["user_seq"].Value;
				int buffIndex = node["buff_index"].AsInt;
				int slot	= node["slot"].AsInt;
				
				if (string.Equals(uid, UserSeq) == false)
					continue;
				
				for (int j=0; j<InHeroes.Length; ++j)
				{
					if (InHeroes[j] == null)
						continue;
					
					// Each matching buff is added for every non-null hero in the roster, and the
					// entry's slot is passed along rather than used to pick a hero. For example, 2
					// entries and 5 heroes give 10 AddBuff calls.
					HeavenHellBuffManager.AddBuff(InHeroes[j].UID, slot, buffIndex);
				}
			}
		}
	}
	/// <summary>
	/// Builds full equipment objects from the reply and skips UIDs already present, so the local
	/// copies added at start take priority.
	/// </summary>
	void GetEquipmentList(string InNodeName)
	{
		SimpleJSON.JSONNode equipmentListData = JsonData_Ack[InNodeName];
		for (int i=0; i<equipmentListData.Count; ++i)
		{
			SimpleJSON.JSONNode node = equipmentListData[i];
			
			EquipmentInfo newData = new EquipmentInfo();
			newData.SetProperty(node);
			newData.SetOptionList(node);
			if (GuildVsItems.ContainsKey(newData.UID) == false)
				GuildVsItems.Add(newData.UID, newData);
		}
	}
	/// <summary>
	/// Works like GetEquipmentList, but also sets the equip slot from badge_type before the options
	/// are read.
	/// </summary>
	void GetBadgeList(string InNodeName)
	{
		SimpleJSON.JSONNode equipmentListData = JsonData_Ack[InNodeName];
		for (int i=0; i<equipmentListData.Count; ++i)
		{
			SimpleJSON.JSONNode node = equipmentListData[i];
			
			BadgeInfo info = new BadgeInfo();
			
			info.SetProperty(node);
			info.SetEquipSlot(node["badge_type"].AsInt);
			info.SetOptionList(node);
			if (GuildVsItems.ContainsKey(info.UID) == false)
				GuildVsItems.Add(info.UID, info);
		}
	}
	
	/// <summary>
	/// InTeam 0 means our team and anything else means theirs. InStartOrder 1 picks the local
	/// player or the first enemy, and any other value picks the second participant. The same rule
	/// applies to the getters below.
	/// </summary>
	public string	GetUserName(int InTeam, int InStartOrder)
	{
		if (InTeam == 0)	// 우리 팀
		{
			if (InStartOrder == 1)
				return Singleton<AccountInfo>.instance.Account.NickName;
			else
				return OurTeamUserInfo2.gInfo.UserName;
		}
		else				// 상대 팀
		{
			if (InStartOrder == 1)
				return TheirTeamUserInfo1.gInfo.UserName;
			else
				return TheirTeamUserInfo2.gInfo.UserName;
		}
	}
	/// <summary>
	/// The local level is read with int.Parse on the account string, while GetRank and GetRankPer
	/// use TryParse and fall back to 0.
	/// </summary>
	public int		GetUserLevel(int InTeam, int InStartOrder)
	{
		if (InTeam == 0)	// 우리 팀
		{
			if (InStartOrder == 1)
				return int.Parse(Singleton<AccountInfo>.instance.Account.Level);
			else
				return OurTeamUserInfo2.gInfo.UserLevel;
		}
		else				// 상대 팀
		{
			if (InStartOrder == 1)
				return TheirTeamUserInfo1.gInfo.UserLevel;
			else
				return TheirTeamUserInfo2.gInfo.UserLevel;
		}
	}
	/// <summary>
	/// The local player's value is the account's shared hero resource index, and the others come
	/// from their guardian entry's ResID.
	/// </summary>
	public int		GetProfileURL(int InTeam, int InStartOrder)
	{
		if (InTeam == 0)	// 우리 팀
		{
			if (InStartOrder == 1)
				return Singleton<AccountInfo>.instance.Account.SharedHeroResIndex;
			else
				return OurTeamUserInfo2.gInfo.ResID;
		}
		else				// 상대 팀
		{
			if (InStartOrder == 1)
				return TheirTeamUserInfo1.gInfo.ResID;
			else
				return TheirTeamUserInfo2.gInfo.ResID;
		}
	}
	public byte		GetArenaRankGrade(int InTeam, int InStartOrder)
	{
		if (InTeam == 0)	// 우리 팀
		{
			if (InStartOrder == 1)
				return Singleton<AccountInfo>.instance.Account.ArenaRankGrade;
			else
				return OurTeamUserInfo2.gInfo.ArenaGrade;
		}
		else				// 상대 팀
		{
			if (InStartOrder == 1)
				return TheirTeamUserInfo1.gInfo.ArenaGrade;
			else
				return TheirTeamUserInfo2.gInfo.ArenaGrade;
		}
	}
	/// <summary>
	/// If the stored ranking text does not parse, the local rank is 0.
	/// </summary>
	public int		GetRank(int InTeam, int InStartOrder)
	{
		if (InTeam == 0)	// 우리 팀
		{
			if (InStartOrder == 1)
			{
				int _ret = 0;
				int.TryParse(Singleton<AccountInfo>.instance.Account.Arena_LastRanking, out _ret);
				return _ret;
			}
			else
				return OurTeamUserInfo2.gInfo.Rank;
		}
		else				// 상대 팀
		{
			if (InStartOrder == 1)
				return TheirTeamUserInfo1.gInfo.Rank;
			else
				return TheirTeamUserInfo2.gInfo.Rank;
		}
	}
	public int		GetRankPer(int InTeam, int InStartOrder)
	{
		if (InTeam == 0)	// 우리 팀
		{
			if (InStartOrder == 1)
			{
				int _ret = 0;
				int.TryParse(Singleton<AccountInfo>.instance.Account.Arena_LastRankingRate, out _ret);
				return _ret;
			}
			else
				return OurTeamUserInfo2.gInfo.RankPer;
		}
		else				// 상대 팀
		{
			if (InStartOrder == 1)
				return TheirTeamUserInfo1.gInfo.RankPer;
			else
				return TheirTeamUserInfo2.gInfo.RankPer;
		}
	}
	
	/// <summary>
	/// Round schedule: we field roster 2 in rounds 2 and 4, and they field roster 2 in rounds 2 and
	/// 3. Rounds therefore pair Our1-Their1, Our2-Their2, Our1-Their2 and Our2-Their1. Any other
	/// round value falls back to roster 1.
	/// </summary>
	public HeroInfo	GetHeroInfo(int InTeam, int InSpawnIndex)
	{
		byte currRound = byCurRound;
		if (InTeam == 0)	// 우리 팀
		{
			if (currRound == 2 || currRound == 4)
				return OurTeam2[InSpawnIndex];
			else
				return OurTeam1[InSpawnIndex];
		}
		else				// 상대 팀
		{
			if (currRound == 2 || currRound == 3)
				return TheirTeam2[InSpawnIndex];
			else
				return TheirTeam1[InSpawnIndex];
		}
	}

	/// <summary>
	/// Follows the same round schedule as GetHeroInfo and returns 1 or 2 to match the roster in
	/// use.
	/// </summary>
	public int	GetStartOrder(int InTeam)
	{
		byte currRound = byCurRound;
		if (InTeam == 0)	// 우리 팀
		{
			if (currRound == 2 || currRound == 4)
				return 2;
			else
				return 1;
		}
		else				// 상대 팀
		{
			if (currRound == 2 || currRound == 3)
				return 2;
			else
				return 1;
		}
	}
	
	/// <summary>
	/// Follows the same schedule, and the local player's formation comes from the account value
	/// that the ready reply may have updated.
	/// </summary>
	public ArenaFormationTable.EFormationType	GetFormation(int InTeam)
	{
		byte currRound = byCurRound;
		if (InTeam == 0)	// 우리 팀
		{
			if (currRound == 2 || currRound == 4)
				return OurTeamUserInfo2.ArenaFormation;
			else
				return (ArenaFormationTable.EFormationType)Singleton<AccountInfo>.instance.Account.ArenaPartyFormation;
		}
		else				// 상대 팀
		{
			if (currRound == 2 || currRound == 3)
				return TheirTeamUserInfo2.ArenaFormation;
			else						  
				return TheirTeamUserInfo1.ArenaFormation;
		}
	}
	
	/// <summary>
	/// Filled by the end reply. TheirFortressHPByGameStart is set nowhere in this class and is left
	/// alone by Reset.
	/// </summary>
	public struct SResultInfo
	{
		public int		ContributionPoint;
		public int		AcquiredPoint;
		public int		fortressBonus;
		public int		BeforeTheirFortressHP;
		public int		AfterTheirFortressHP;
		public int		FortressDestroyPoint;
		
		public int		TheirFortressHPByGameStart;
		
		public void Reset()
		{
			ContributionPoint = AcquiredPoint = 0;
			fortressBonus = 0;
			BeforeTheirFortressHP = AfterTheirFortressHP = 0;
			FortressDestroyPoint = 0;
		}
	}
	
	/// <summary>
	/// A participant row from the ready reply. bAlreadyUse is true when the reply's cooltime flag
	/// is nonzero.
	/// </summary>
	public class SGuardianInfo
	{
		public string UID;
		public string UserName;
		public int UserLevel;
		public int ResID;
		public int Rank;
		public int RankPer;
		public byte ArenaGrade;
		public bool bAlreadyUse;
	}
	
	/// <summary>
	/// Set by Ack and read by Completed to choose a popup.
	/// </summary>
	public enum FailedReason
	{
		None = 0,
		HackUser = 1,
		SameEnemyUser = 2, 
	}
	
	/// <summary>
	/// Filled from the ready reply's rank, win count, contribution and fight count.
	/// </summary>
	public struct SModeInfo
	{
		public int Rank;
		public int WinCount;
		public int Score;
		public int BattleCount;
	}
}
