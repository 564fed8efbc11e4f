/*
 * Builds and sends the tower attack requests for lobby info, game start and game end, and applies
 * each server reply to the shared account state. Request adds the common packet_type, type and
 * camp_type parameters plus the ones for the current reqType, then starts an httpPost coroutine
 * whose callback is AckLobbyInfo, AckGameStart or AckGameEnd. Each handler first runs Ack, which
 * parses the reply into JsonData_Ack and turns the server code into Reason. On success the handler
 * copies reply fields into Singleton<AccountInfo> and this object's result members, then calls
 * Succeed. Completed shows a message box chosen by Reason. Request values and run counters are
 * held as AES-encrypted strings behind properties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

//=============================================================================
// Class :: WebProtocol_TowerAttack
// Extends :: WebProtocol
//=============================================================================
public class WebProtocol_TowerAttack : WebProtocol
{
	/// <summary>
	/// Sent as the numeric "type" parameter. Members run 1, 2, 3, and Request picks the reply
	/// handler from this value.
	/// </summary>
	public enum ReqType
	{
		RGameLobbyInfo = 1,
		RGameStart,
		RGameEnd,
	};

    /// <summary>
    /// Compared with CampType in AckLobbyInfo. Only 1 writes the Heaven stage field; every other
    /// value, including the constructor's 0, writes the Hell field.
    /// </summary>
    public enum ECampType
    {
        TowerAttack_Heaven = 1,
        TowerAttack_Hell,
    };

	/// <summary>
	/// Set by Ack from the server result code. Members are numbered from 0 in order, and HackCheck
	/// is not among the values Ack assigns.
	/// </summary>
	public enum FailedReason
	{
		None = 0,   //!< 성공
		HackCheck,	//!< Hack Check
		Failed_CampType,	//< 진행중인 캠페인이 다름
		Failed_LowLevel,	//< 레벨 부족으로 실패
		Failed_OverStage,   //< 도달 한 스테이지 낮음.
		Failed_OverCount,   //< 최대 도전 횟수 초과.
		Error_SaveReward,	//< 아이템 저장 에러
        Error_CallChampDeckHero,    //< 소환 중인 챔피언은 타임어택에서 사용 불가능
        Error_InvalidHero,//< 타임어택 사용 불가능 캐릭터 포함
		Error_LowGold,
	};

    /// <summary>
    /// Must be set to a defined member before Request. At its initial 0 no switch case matches, so
    /// no post starts while Request still returns true.
    /// </summary>
    public ReqType reqType = 0;            

    #region Request Value

    /// <summary>
    /// Each backing string holds AES-encrypted decimal text. The matching property encrypts on set
    /// and decrypts then int.Parse on get, so the plain number is not kept in a field.
    /// </summary>
    private string encrypted_CampType		= "";
	private string encrypted_Stage			= "";
	private string encrypted_mapIndex		= "";
	private string encrypted_isClear		= "";
	private string encrypted_CampLevel		= "";
	private string encrypted_PlayTime		= "";
	private string encrypted_SendPlayTime	= "";
	private string encrypted_maxClearCount	= "";
	private string encrypted_GameKey		= "";

	#endregion

	/// <summary>
	/// Assigns most encrypted properties so their getters have a stored value to parse. Stage,
	/// MapIndex and GameKey are not assigned here and should be set before they are read.
	/// </summary>
	public WebProtocol_TowerAttack(): base()
	{
		maxClearCount	= 0;
		SendPlayTime	= 0;
		PlayTime		= 0;
		FeeIndex        = 0;
		RewardIndex     = 0;
		IsClear			= "0";
		CampLevel       = 0;
		CampType        = 0;

		NextStage       = 0;
		NextMapIndex    = 0;
        IsNewRecode     = 0;
	}

    /// <summary>
    /// Read by Request for camp_type and by AckLobbyInfo to pick the Heaven or Hell field; set it
    /// before calling Request.
    /// </summary>
    public int CampType
    {
        get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_CampType)); }
        set	{ encrypted_CampType = Utility.AES.AESEncrypt128(value.ToString()); }
    }

	public int Stage
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_Stage)); }
		set	{ encrypted_Stage = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	public int MapIndex
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_mapIndex)); }
		set	{ encrypted_mapIndex = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	/// <summary>
	/// Unlike the other encrypted properties, this one returns the decrypted text unparsed, and
	/// Request sends it directly as is_clear. The constructor starts it at "0".
	/// </summary>
	public string IsClear
	{
		get	{ return Utility.AES.AESDecrypt128(encrypted_isClear); }
		set	{ encrypted_isClear = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	public int CampLevel
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_CampLevel)); }
		set	{ encrypted_CampLevel = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	/// <summary>
	/// Reset to 0 by AckGameStart and overwritten from the end reply's play_time. Request does not
	/// send this value.
	/// </summary>
	public int PlayTime
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_PlayTime)); }
		set	{ encrypted_PlayTime = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	/// <summary>
	/// The value Request sends as play_time for RGameEnd. It is kept separate from PlayTime, which
	/// holds the server's reply.
	/// </summary>
	public int SendPlayTime
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_SendPlayTime)); }
		set	{ encrypted_SendPlayTime = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	/// <summary>
	/// Filled from max_clear_count in AckLobbyInfo and mirrored into the account's
	/// SCModeTowerAttackGameCount.
	/// </summary>
	public int maxClearCount
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_maxClearCount)); }
		set	{ encrypted_maxClearCount = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	public int GameKey
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_GameKey)); }
		set	{ encrypted_GameKey = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	//--------------------------------------------------------------------------------------
	#region Game Start Response
	//--------------------------------------------------------------------------------------
	//! 획득한 캐릭터 uid
	private List<string>    GainedHeroes    = new List<string>();
	/// <summary>
	/// Returns the same list the handlers append to, so callers see every UID added on this
	/// instance.
	/// </summary>
	public List<string> gainedHeroes{ get{ return GainedHeroes; } }

	//! 획득한 장비 uid
	private List<string>    GainedEquipments    = new List<string>();
	/// <summary>
	/// Collects the UIDs of both equipment and badges inserted by AckGameEnd.
	/// </summary>
	public List<string> gainedEquipments{ get{ return GainedEquipments; } }

	//! 획득한 비약 uid
	private List<string>    GainedMedicine  = new List<string>();
	/// <summary>
	/// Holds item index text rather than a sequence, because medicine entries are given an empty
	/// sequence in AckGameEnd.
	/// </summary>
	public List<string> gainedMedicine{ get{ return GainedMedicine; } }

	//! 획득한 젬 수 
	private List<int>    GainedGemAmmount    = new List<int>();
	public List<int> gainedGemAmmount{ get{ return GainedGemAmmount; } }

	//! 획득한 골드 수 
	private List<int>    GainedGoldAmmount    = new List<int>();
	public List<int> gainedGoldAmmount{ get{ return GainedGoldAmmount; } }

	//! 게임 시작시간
	private string StartedTime;
	private DateTime StartServerTime;
	/// <summary>
	/// Server time string from the start reply. It is also passed to SetServerTime and
	/// HackChecker_Start_Speed.
	/// </summary>
	public string startedTime{ get{ return StartedTime; } }

	//! 게임 종료시간
	private DateTime EndServerTime;
	/// <summary>
	/// Captured in Request just before the end post, then handed to HackChecker_End_Speed together
	/// with the reply's time.
	/// </summary>
	private DateTime EndLocalTime;
	private string EndTime;

	private string RemainGold;

	/// <summary>
	/// Each of these arrays has one slot per area: index 0 to 2 matches the area1 to area3 keys.
	/// They are filled in AckGameStart and refreshed in AckGameEnd only when NextStage is above 0.
	/// </summary>
	public int[] OriginalGold               = new int[3];                                       //원래의 소지금
	public int[] GaiedBuffGold              = new int[3];                                       //획득한 합계 버프 소지금
	public int[] GaiedCharBuffGold            = new int[3];                                       //획득한 캐릭타 버프 소지금
	public int[] GaiedDominionBuffGold              = new int[3];                                       //획득한 영지 버프 소지금
	public string[] GainedExp               = new string[3];                                    //획득 경험치
	private string[] GainedGold             = new string[3];                                    //총 획득 골드
	
	/// <summary>
	/// Values are the raw strings from area1_gold to area3_gold, not parsed numbers.
	/// </summary>
	public string[] gainedGold{ get{ return GainedGold; } }

	//! 시작 스테이지
	private string encryptedNextStage;
	/// <summary>
	/// Set to 1 by AckGameStart and replaced by start_stage in AckGameEnd, where a value above 0
	/// gates the reward refresh.
	/// </summary>
	public int NextStage
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encryptedNextStage)); }
		set	{ encryptedNextStage = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	//! 무한 던전의 스테이지 시작지점(마지막 클리어 스테이지, 기본 1)으로 부터 현재 위치한 맵 인덱스
	private string encrypted_nextmapindex;
	/// <summary>
	/// Filled from start_map_index in AckGameEnd.
	/// </summary>
	public int NextMapIndex
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_nextmapindex)); }
		set	{ encrypted_nextmapindex = Utility.AES.AESEncrypt128(value.ToString()); }
	}
	
	/*!
	* 받은 보상
	*/
	public List<int> rewardItemList = new List<int>();

	/*!
	* 받은 보상
	*/
	public List<int> rewardBufferList = new List<int>();

	// 일단 비약인지 아닌지만 재나가서 로컬에서 유니크한 식별자 만들어준다
	public int iMedicineAddCount;

	// 클리어 레벨
	public int lastClearLevel;

	// 신기록 달성 여부
	public int IsNewRecode;
	
	//--------------------------------------------------------------------------------------
	#endregion
	//--------------------------------------------------------------------------------------




	//--------------------------------------------------------------------------------------
	#region Fail Reason Index
	//--------------------------------------------------------------------------------------
	//! 게임 시작 실패 사유
	/*!
	* 서버 응답 코드에 따른 사전 정의된 실패 사유
	*/
	private FailedReason Reason = FailedReason.None;
	/// <summary>
	/// Reflects only the most recent Ack, since Ack resets it to None before mapping the code.
	/// </summary>
	public FailedReason reason{ get{ return Reason; } }

	private int CurrentMap;	
	
	//--------------------------------------------------------------------------------------
	#endregion
	//--------------------------------------------------------------------------------------


	
	//--------------------------------------------------------------------------------------
	#region Game End Values
	//--------------------------------------------------------------------------------------
	//! 입장 수수료 아이템 인덱스
	private string encrypted_FeeIndex		= "";
	/// <summary>
	/// Filled from item_index_pay_charge_fee in AckLobbyInfo.
	/// </summary>
	public int FeeIndex
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_FeeIndex)); }
		set	{ encrypted_FeeIndex = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	//! 클리어 보상 아이템 인덱스(배열 인덱스 아님)
	private string encrypted_RewardItemIndex	= "";
	public int RewardIndex
	{
		get	{ return int.Parse(Utility.AES.AESDecrypt128(encrypted_RewardItemIndex)); }
		set	{ encrypted_RewardItemIndex = Utility.AES.AESEncrypt128(value.ToString()); }
	}
	
	//--------------------------------------------------------------------------------------
	#endregion
	//--------------------------------------------------------------------------------------
	
	

	//--------------------------------------------------------------------------------------
	#region Public functions
	//--------------------------------------------------------------------------------------
    private static bool bRequestInMainLobby = false;
	/// <summary>
	/// Returns false without sending when base.Request refuses. Otherwise it queues one coroutine
	/// post for reqType and returns true at once, before any reply arrives.
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null , OnAckDelegate InOnFailed = null )
	{
		if(!base.Request(InOnSucceed , InOnFailed) )
			return false;

		List<WebProtocol.Parameter> paramList = new List<WebProtocol.Parameter>();
		// packet_type, type and camp_type go with every request type; the switch below adds the
		// rest.
		paramList.Add(new WebProtocol.Parameter("packet_type", "190"));
		paramList.Add(new WebProtocol.Parameter("type", ((int)reqType).ToString()));
		paramList.Add(new WebProtocol.Parameter("camp_type", CampType.ToString()));

		switch(reqType)
		{
			case ReqType.RGameLobbyInfo:
			StartCoroutine(httpPost(paramList , AckLobbyInfo));
			break;

			case ReqType.RGameStart:
			paramList.Add(new WebProtocol.Parameter("camp_level", CampLevel.ToString()));
			// The deck index comes from the account's current selection, not from a field of this
			// object.
			paramList.Add(new WebProtocol.Parameter("party_index", Singleton<AccountInfo>.instance.currentDeckIndex.ToString()));
			paramList.Add(new WebProtocol.Parameter("map_index", MapIndex.ToString()));
			// 추가 캐릭터 정보를 위해서 3개의 인덱스를 추가로 넣는다.
			if(!string.IsNullOrEmpty(Singleton<AccountInfo>.instance.GetAddBattleMyHeros(0)))
				paramList.Add(new WebProtocol.Parameter("hero_seq1", Singleton<AccountInfo>.instance.GetAddBattleMyHeros(0)));
			// Each extra hero slot is sent only when non-empty. With slots 0 and 2 filled, the
			// request carries hero_seq1 and hero_seq3 but no hero_seq2.
			if(!string.IsNullOrEmpty(Singleton<AccountInfo>.instance.GetAddBattleMyHeros(1)))
				paramList.Add(new WebProtocol.Parameter("hero_seq2", Singleton<AccountInfo>.instance.GetAddBattleMyHeros(1)));
			if(!string.IsNullOrEmpty(Singleton<AccountInfo>.instance.GetAddBattleMyHeros(2)))
				paramList.Add(new WebProtocol.Parameter("hero_seq3", Singleton<AccountInfo>.instance.GetAddBattleMyHeros(2)));
			StartCoroutine(httpPost(paramList, AckGameStart));
			break;

			case ReqType.RGameEnd:
			// play_time comes from SendPlayTime. is_clear is the decrypted text itself, not a
			// parsed number.
			paramList.Add(new WebProtocol.Parameter("play_time", SendPlayTime.ToString()));
			paramList.Add(new WebProtocol.Parameter("is_clear", IsClear));
			paramList.Add(new WebProtocol.Parameter("map_index", MapIndex.ToString()));

	    	// Battle stats are read from static GameController totals. The cast truncates the
	    	// damage and heal maxima to int.
	    	paramList.Add(new WebProtocol.Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
	    	paramList.Add(new WebProtocol.Parameter("action_count", GameController.TotAttackCount.ToString()));
	    	paramList.Add(new WebProtocol.Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));
	    	paramList.Add(new WebProtocol.Parameter("heal_count", GameController.TotHealCount.ToString()));

			// Taken just before the post so it pairs with the server time in the reply for the
			// speed check in AckGameEnd.
			EndLocalTime = System.DateTime.Now;
			StartCoroutine(httpPost(paramList, AckGameEnd));
			break;
		}
		
		return true;
	}
	
	/// <summary>
	/// Shared first step of every reply handler: sets ErrorCode and Reason and returns the code. It
	/// calls Failed itself for connection errors and for codes with no mapped reason.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		// Cleared first so a reason from an earlier reply on this instance cannot reach Completed.
		Reason = FailedReason.None;
		if( bError )
		{
			// Connection failures leave Reason at None, so Completed shows no popup for them.
			ErrorCode = WebProtocol.ErrorCode_CannotConnect;
			Failed(result);
			
			return WebProtocol.ErrorCode_CannotConnect;
		}

		// Parses the body into JsonData_Ack, which the Ack handlers then read. The returned server
		// code drives the switch below.
		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch( ErrorCode )
		{
		case 0:	Reason = FailedReason.None; break;
		case 1324:	Reason = FailedReason.Failed_CampType;			break;
		case 1322:	Reason = FailedReason.Failed_LowLevel;			break;
		case 1325:	Reason = FailedReason.Failed_OverStage;			break;
		case 1323:	Reason = FailedReason.Failed_OverCount;			break;
		case 1038:	Reason = FailedReason.Error_SaveReward;			break;
            case 1327: Reason = FailedReason.Error_CallChampDeckHero; break;
            case 1328: Reason = FailedReason.Error_InvalidHero; break;
		case 1329:	Reason = FailedReason.Error_LowGold;			break;
		// Any unmapped code goes to Failed and is returned raw, leaving Reason at None.
		default:	Failed(ErrorCode.ToString()); return ErrorCode;
		}

		// Mapped failures collapse to ErrorCode_HandledException while Reason keeps the detail.
		// For example, 1329 yields Reason Error_LowGold and this code, and Completed later shows
		// the NotEnoughGold popup.
		if (ErrorCode != 0)
			ErrorCode = WebProtocol.ErrorCode_HandledException;

		return ErrorCode;
	}
	
	/// <summary>
	/// Runs base.Completed first, then shows at most one confirm popup for the stored Reason. None,
	/// Error_SaveReward and HackCheck show nothing.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch (Reason)
		{
		case FailedReason.Failed_CampType:
            // CampType, LowLevel and OverStage failures all share the ErrorTimeAttack_GameStart
            // text; only OverCount has its own key.
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorTimeAttack_GameStart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.Failed_OverCount:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorTimeAttack_OverCount"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.Failed_LowLevel:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorTimeAttack_GameStart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.Failed_OverStage:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorTimeAttack_GameStart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.Error_SaveReward:
			break;
            case FailedReason.Error_CallChampDeckHero:
                // Both hero-related failures share the SCModeNotice07 text.
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "SCModeNotice07" ), null, null, null, null , TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
            case FailedReason.Error_InvalidHero:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("SCModeNotice07"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.Error_LowGold:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughGold"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}
	//--------------------------------------------------------------------------------------
	#endregion
	//--------------------------------------------------------------------------------------


	
	//--------------------------------------------------------------------------------------
	#region Ack functions
	//--------------------------------------------------------------------------------------
	/* !
	 * @brief Time Attack 게임 정보
	 */
	private void AckLobbyInfo(bool bError, string result)
	{
		// 평상시 처럼 패킷 처리
		Ack(bError, result);
		
		// 실패시 웹루틴 콜백
		if( ErrorCode != 0 )
		{
			// Any nonzero ErrorCode ends here with Succeed and no field updates, whether it is a
			// handled reason or an unmapped code Ack already passed to Failed. The success
			// callback must therefore check ErrorCode or reason.
			Succeed(result);
			return;
		}
		// Only CampType 1 takes the Heaven branch. last_camp_level is stored as a float on the
		// account and truncated for lastClearLevel, so 7.0 gives 7.
		if (CampType == (int)ECampType.TowerAttack_Heaven)
		{
			Singleton<AccountInfo>.instance.Account.SCModeTowerStageHeaven = JsonData_Ack["last_camp_level"].AsFloat;
			lastClearLevel = (int)Singleton<AccountInfo>.instance.Account.SCModeTowerStageHeaven;
		}
		else
		{
			Singleton<AccountInfo>.instance.Account.SCModeTowerStageHell = JsonData_Ack["last_camp_level"].AsFloat;
			lastClearLevel = (int)Singleton<AccountInfo>.instance.Account.SCModeTowerStageHell;
		}

		// The count is written through the encrypted property and read back through its getter for
		// the account copy.
		maxClearCount  			= JsonData_Ack["max_clear_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.SCModeTowerAttackGameCount = maxClearCount;
		FeeIndex				= JsonData_Ack["item_index_pay_charge_fee"].AsInt;
		
		Succeed(result);
	}

	/* !
	 * @brief 게임 시작 정보 획득
	 */
	private void AckGameStart(bool bError, string result)
	{
		// 평상시 처럼 패킷 처리
		Ack(bError, result);

		// 실패시 웹루틴 콜백
		if( ErrorCode != 0 )
		{
			// Same early exit as in AckLobbyInfo: on a nonzero code no state changes, but Succeed
			// is still called.
			Succeed(result);
			return;
		}

		// Per-run values are reset before the reply is read. NextStage is 1, and PlayTime and
		// IsNewRecode are 0, until AckGameEnd overwrites them.
		NextStage = 1;
		PlayTime = 0;
		IsNewRecode = 0;
		// The local start time is stamped before the server time is applied. StartedTime then
		// feeds both SetServerTime and the speed check start.
		Singleton<AccountInfo>.instance.startedLocalTime = System.DateTime.Now;
		StartedTime = JsonData_Ack["time"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(StartedTime);
		
		//----------------------------------------------------------
		// 핵킹 검증기
		HackChecker.HackChecker_Start_Speed(StartedTime);
		//----------------------------------------------------------

		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;
		// MapIndex is overwritten with the server's start_map_index, replacing the value the
		// request sent.
		Stage = JsonData_Ack["start_stage"].AsInt;
		MapIndex = JsonData_Ack["start_map_index"].AsInt;

		// Slot i receives the keys for area i+1, so area2_exp lands in GainedExp[1].
		GainedExp[0]  = JsonData_Ack["area1_exp"].Value;
		GainedExp[1]  = JsonData_Ack["area2_exp"].Value;
		GainedExp[2]  = JsonData_Ack["area3_exp"].Value;

		OriginalGold[0] = JsonData_Ack["original_area1_gold"].AsInt;
		OriginalGold[1] = JsonData_Ack["original_area2_gold"].AsInt;
		OriginalGold[2] = JsonData_Ack["original_area3_gold"].AsInt;
		GaiedBuffGold[0] = JsonData_Ack["buff_area1_gold"].AsInt;
		GaiedBuffGold[1] = JsonData_Ack["buff_area2_gold"].AsInt;
		GaiedBuffGold[2] = JsonData_Ack["buff_area3_gold"].AsInt;
		GaiedCharBuffGold[0] = JsonData_Ack["limited_area1_gold"].AsInt;
		GaiedCharBuffGold[1] = JsonData_Ack["limited_area2_gold"].AsInt;
		GaiedCharBuffGold[2] = JsonData_Ack["limited_area3_gold"].AsInt;

		GainedGold[0]  = JsonData_Ack["area1_gold"].Value;
		GainedGold[1]  = JsonData_Ack["area2_gold"].Value;
		GainedGold[2]  = JsonData_Ack["area3_gold"].Value;

		//---------------------------------
		// 보상을 얻은 내역을 리스트에 담는다
		//---------------------------------
		JSONNode jAcks = JsonData_Ack["reward_item_info"];
		// Entries with item_index 0 are skipped, so for indices 0 and 501 only 501 is added. The
		// list is appended to, not cleared, so items from earlier replies on this instance stay.
		for( int i = 0; i < jAcks.Count; i++  )
		{
			if ( jAcks[i]["item_index"].AsInt == 0 )
				continue;
			
			rewardItemList.Add( jAcks[i]["item_index"].AsInt);			
		}

		// Same filter for buffs, keyed on buff_index.
		JSONNode jAcks2 = JsonData_Ack["reward_buff_info"];
		for( int i = 0; i < jAcks2.Count; i++  )
		{
			if ( jAcks2[i]["buff_index"].AsInt == 0 )
				continue;
			
			rewardBufferList.Add( jAcks2[i]["buff_index"].AsInt);			
		}

		// Zeroes every hero cooldown slot on the account for the new run.
		for (int i = 0; i < Singleton<AccountInfo>.instance.Account.AddHeroRemainCoolTime.Length; i++)
		{
			Singleton<AccountInfo>.instance.Account.AddHeroRemainCoolTime[i] = 0;
		}
		
		// 콜백
		Succeed(result);
	}

	/* !
	 * @brief 게임 종료 결과
	 */
	private void AckGameEnd(bool bError, string result)
	{
		// 평상시 처럼 패킷 처리
		Ack(bError, result);

		// 실패시 웹루틴 콜백
		if( ErrorCode != 0 )
		{
			// Same early exit as the other handlers; nothing below runs on a nonzero code.
			Succeed(result);
			return;
		}

		// Level, Exp, Key_Max and Heart_Max are copied to the Prev fields before the reply
		// overwrites them, so later comparisons see both before and after values.
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
		Singleton<AccountInfo>.instance.Account.PrevKey_Max = Singleton<AccountInfo>.instance.Account.Key_Max;
		Singleton<AccountInfo>.instance.Account.PrevHeart_Max = Singleton<AccountInfo>.instance.Account.Heart_Max;
		
		// The end time string goes to the speed check with EndLocalTime before it becomes the
		// account's server time.
		EndTime = JsonData_Ack["time"].Value;

		//----------------------------------------------------------
		// 핵킹 검증기
		HackChecker.HackChecker_End_Speed(EndTime, EndLocalTime);
		//----------------------------------------------------------

		Singleton<AccountInfo>.instance.SetServerTime(EndTime);

		// Account totals are replaced with the reply's absolute values as strings, not added to.
		Singleton<AccountInfo>.instance.Account.Exp 		= JsonData_Ack["user_exp"].Value;
		Singleton<AccountInfo>.instance.Account.Gold 		= JsonData_Ack["user_gold"].Value;
		Singleton<AccountInfo>.instance.Account.Level 		= JsonData_Ack["user_level"].Value;
		Singleton<AccountInfo>.instance.Account.Heart_Max 	= JsonData_Ack["user_heart_max"].Value;

		
		int last = 0;
		int cur = 0;
		if ( last < cur )
			CurrentMap = cur;

		//---------------------------------
		// 레벨 업 처리
		//---------------------------------
		Singleton<AccountInfo>.instance.CheckAccountLevelUP_SyncKey(JsonData_Ack);

		//---------------------------------
		// 서버에서 인벤토리로 입력된 아이템 저장
		//---------------------------------
		JSONNode jInsertItems = JsonData_Ack["insert_items"];
		// Each inserted item is looked up by item_index, which int.Parse requires to be numeric.
		// Items with no resource are skipped, and a type outside the hero, equipment, badge and
		// medicine branches is looked up but not stored.
		for ( int i = 0; i < jInsertItems.Count; i++ )
		{
			JSONNode temp = jInsertItems[i];
			string itemIndex = temp["item_index"].Value;
			ItemRes itemRes = ResouceManager.instance.GetResItem(int.Parse(itemIndex));
			if ( itemRes == null ) continue;

			// Medicine entries get an empty sequence and grade "0". Other types read item_seq and
			// grade from the entry, and their grade text must parse as a float below.
			string itemSeq = string.Empty;
			string itemGrade = string.Empty;
			switch ( itemRes.ItemType )
			{
			case ItemRes.EItemType.MedicineAtk:
			case ItemRes.EItemType.MedicineDef:
			case ItemRes.EItemType.MedicineHp:
				itemSeq = string.Empty;
				itemGrade = "0";
				break;

			default:
				itemSeq = temp["item_seq"].Value;
				itemGrade = temp["grade"].Value;
				break;
			}

			if ( itemRes.ItemType == ItemRes.EItemType.Hero )
			{
				// New heroes start at level 1 with no gear, Transcend 0 and marked new. The
				// creature's CharType maps to Type text: Material "1", EventCharacter "2",
				// EventMaterial "3", TranscendMaterial "4", anything else "0".
				HeroInfo info = new HeroInfo();
				info.UID = itemSeq;
				info.ResID = itemRes.RefID;
				info.Level = 1;
				info.Grade = float.Parse(itemGrade);
				info.WeaponID = string.Empty;
				info.ArmorID = string.Empty;
				info.AccessoryID = string.Empty;
				info.ClearExtraInfo();
				info.MakeTime = string.Empty;

				ResCreature res = ResouceManager.instance.GetRes(info.ResID);
				switch ( res.CharType )
				{
				case ResCreature.eCharacterType.Material:
					info.Type = "1";
					break;
				case ResCreature.eCharacterType.EventCharacter:
					info.Type = "2";
					break;
				case ResCreature.eCharacterType.EventMaterial:
					info.Type = "3";
					break;
				case ResCreature.eCharacterType.TranscendMaterial:
					info.Type = "4";
					break;
				default:
					info.Type = "0";
					break;
				}

				info.Transcend = 0f;
				info.bIsNew = true;

				// Adds the hero to both the hero list and the hero book, then records the UID in
				// GainedHeroes.
				Singleton<AccountInfo>.instance.AddHero(info);
				Singleton<AccountInfo>.instance.AddHeroBookItem(info.ResID, false);
				GainedHeroes.Add(info.UID);
			}
			else if ( itemRes.ItemType == ItemRes.EItemType.Weapon
				|| itemRes.ItemType == ItemRes.EItemType.Armor 
				|| itemRes.ItemType == ItemRes.EItemType.Acces )
			{
				EquipmentInfo info = new EquipmentInfo();
				info.UID = itemSeq;
				info.ResID = itemRes.RefID;
				// Slot text follows the item type: Weapon "0", Armor "1", Acces "2".
				switch ( itemRes.ItemType )
				{
				case ItemRes.EItemType.Weapon: info.EquipSlot = 0.ToString(); break;
				case ItemRes.EItemType.Armor: info.EquipSlot = 1.ToString(); break;
				case ItemRes.EItemType.Acces: info.EquipSlot = 2.ToString(); break;
				}
				info.Grade = float.Parse(itemGrade);
				// Options are read from the whole inserted-item node; enchant, enchant point and
				// transcend start at 0.
				info.SetOptionList(temp);
				info.Enchant = 0f;
				info.Enchant_Point = 0;
				info.bIsNew = true;
				info.TranscendValue = 0;
				
				Singleton<AccountInfo>.instance.AddEquipment(info);
				GainedEquipments.Add(info.UID);
			}
			else if (itemRes.ItemType == ItemRes.EItemType.Badge )
			{
				// Badges take ResID from item_index itself, while heroes and equipment use the
				// resource's RefID. The badge slot comes from badge_type, and the badge starts
				// unequipped.
				BadgeInfo badge = new BadgeInfo();
				badge.UID = itemSeq;
				badge.ResID = int.Parse(itemIndex);
				badge.Grade = float.Parse(itemGrade);
				badge.SetEquipSlot(temp["badge_type"].AsInt);
				badge.bIsNew = true;
				badge.isEquip = 0;

				Singleton<AccountInfo>.instance.AddBadge(badge);
				// Badge UIDs share GainedEquipments with equipment.
				GainedEquipments.Add(badge.UID);
			}
			else if ( itemRes.ItemType == ItemRes.EItemType.MedicineDef
				|| itemRes.ItemType == ItemRes.EItemType.MedicineAtk
				|| itemRes.ItemType == ItemRes.EItemType.MedicineHp )
			{
				// Overwritten for each medicine entry, so after the loop it holds the last one's
				// add_amount. remain_amount replaces the matching account count rather than adding
				// to it.
				iMedicineAddCount = temp["add_amount"].AsInt;
				string remainAmount = temp["remain_amount"].Value;
				switch ( itemRes.ItemType )
				{
				case ItemRes.EItemType.MedicineAtk:
					Singleton<AccountInfo>.instance.Account.MedicineAtkCount = int.Parse(remainAmount);
					break;
				case ItemRes.EItemType.MedicineDef:
					Singleton<AccountInfo>.instance.Account.MedicineDefCount = int.Parse(remainAmount);
					break;
				case ItemRes.EItemType.MedicineHp:
					Singleton<AccountInfo>.instance.Account.MedicineHPCount = int.Parse(remainAmount);
					break;
				}
				
				GainedMedicine.Add(itemIndex);
			}
		}


		//---------------------------------
		// 캐릭터 갱신 처리
		//---------------------------------
		JSONNode jUpdateHeros = JsonData_Ack["user_update_heros"];
		for( int i = 0; i < jUpdateHeros.Count; i++  )
		{
			JSONNode temp = jUpdateHeros[i];						

			// Fetches the hero by hero_seq and writes into it directly. PrevLevel and PrevExp are
			// copied before Level and Exp are replaced, so the old values stay available.
			HeroInfo target = Singleton<AccountInfo>.instance.GetHero( temp["hero_seq"].Value );
			target.ResID 		        = int.Parse(temp["hero_index"].Value);					
			target.Type 		        = temp["type"].Value;					
			target.PrevLevel 	        = target.Level;					
			target.PrevExp 	            = target.Exp;					

			target.Level 		        = float.Parse(temp["level"].Value);					
			target.Grade 		        = float.Parse(temp["grade"].Value);					
			target.Enchant 		        = float.Parse(temp["enchant"].Value);					
			target.EnchantPoint         = temp["enchant_point"].AsInt;
			target.Exp 			        = float.Parse(temp["exp"].Value);					
			target.Transcend 	        = float.Parse(temp["transcend"].Value);					
			target.WeaponID 	        = temp["weapon_seq"].Value;					
			target.ArmorID 		        = temp["armor_seq"].Value;					
			target.AccessoryID 	        = temp["accessory_seq"].Value;					
			target.MakeTime 	        = temp["make_time"].Value;					
		}

		JSONNode jMaxUPHeros = JsonData_Ack["hero_max_level_up"];
		for (int i=0 ; i<jMaxUPHeros.Count; ++i)
		{
			// Heroes not yet master are inserted at the front of MasterHeros, so the newest comes
			// first. For a reply [11, 12] with neither a master, the list begins 12, 11.
			int tempHeroID = jMaxUPHeros[i].AsInt;
			if (Singleton<AccountInfo>.instance.IsMasterHero(tempHeroID) == false)
			{
				PopupUI_MaxLevel.MasterHeros.Insert(0, jMaxUPHeros[i].AsInt);
			}
		}
		
		// The gem total comes from user_crystal and replaces the account value.
		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["user_crystal"].Value;

		//---------------------------------
		// 미션 달성 리스트 얻는 처리
		//---------------------------------
		JSONNode jUserQuests = JsonData_Ack["user_quest"];
		// Regular quests carry only index and qualification into the completion popup queue.
		for( int i = 0; i < jUserQuests.Count; i++  )
		{
			JSONNode temp = jUserQuests[i];						

			PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			questInfo.QuestIdx 	        = temp["quest_index"].AsInt;					
			questInfo.Qualification     = temp["qualification"].AsInt;					
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questInfo);
		}


		// Stored as the account's tower clear time, taken from org_new_recode_time.
		Singleton<AccountInfo>.instance.Account.SCModeTowerClearTime = JsonData_Ack["org_new_recode_time"].Value;


		// Run results from the reply. IsNewRecode holds the server's flag as given.
		PlayTime		    = JsonData_Ack["play_time"].AsInt;	
		IsNewRecode     = JsonData_Ack["is_new_recode"].AsInt;			

		NextStage		    = JsonData_Ack["start_stage"].AsInt;
		NextMapIndex	    = JsonData_Ack["start_map_index"].AsInt;

		// Area exp, gold and reward lists are refreshed only when start_stage is above 0; with 0
		// they keep the values from AckGameStart. The reward lists again append without clearing.
		if ( NextStage > 0 )
		{
			GainedExp[0]		= JsonData_Ack["area1_exp"].Value;
			GainedExp[1]		= JsonData_Ack["area2_exp"].Value;
			GainedExp[2]		= JsonData_Ack["area3_exp"].Value;

			OriginalGold[0] = JsonData_Ack["original_area1_gold"].AsInt;
			OriginalGold[1] = JsonData_Ack["original_area2_gold"].AsInt;
			OriginalGold[2] = JsonData_Ack["original_area3_gold"].AsInt;
			GaiedBuffGold[0] = JsonData_Ack["buff_area1_gold"].AsInt;
			GaiedBuffGold[1] = JsonData_Ack["buff_area2_gold"].AsInt;
			GaiedBuffGold[2] = JsonData_Ack["buff_area3_gold"].AsInt;
			GaiedCharBuffGold[0] = JsonData_Ack["limited_area1_gold"].AsInt;
			GaiedCharBuffGold[1] = JsonData_Ack["limited_area2_gold"].AsInt;
			GaiedCharBuffGold[2] = JsonData_Ack["limited_area3_gold"].AsInt;

			GainedGold[0]		= JsonData_Ack["area1_gold"].Value;
			GainedGold[1]		= JsonData_Ack["area2_gold"].Value;
			GainedGold[2]		= JsonData_Ack["area3_gold"].Value;
		
			//---------------------------------
			// 보상을 얻은 내역을 리스트에 담는다
			//---------------------------------		
			JSONNode jAccka = JsonData_Ack["reward_item_info"];
			for( int i = 0; i < jAccka.Count; i++  )
			{
				if ( jAccka[i]["item_index"].AsInt == 0 )
					continue;
				
				rewardItemList.Add( jAccka[i]["item_index"].AsInt);			
			}
			
			JSONNode jAccka2 = JsonData_Ack["reward_buff_info"];
			for( int i = 0; i < jAccka2.Count; i++  )
			{
				if ( jAccka2[i]["buff_index"].AsInt == 0 )
					continue;
				
				rewardBufferList.Add( jAccka2[i]["buff_index"].AsInt);			
			}
		}

		//---------------------------------
		// 메인 스토리 미션 달성 리스트 얻는 처리
		//---------------------------------
		JSONNode jUserStoryQuests = JsonData_Ack["user_story_quest"];
		// Story quests also record action and level, and are tagged StoryQuest before being
		// queued.
		for( int i = 0; i < jUserStoryQuests.Count; i++  )
		{
			JSONNode temp = jUserStoryQuests[i];						

			PopupMessageBox_QuestComplete.QuestInfo storyQuestInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			storyQuestInfo.QuestIdx 	    = temp["quest_index"].AsInt;					
			storyQuestInfo.QuestAction 	= temp["quest_action"].AsInt;					
			storyQuestInfo.Qualification 	= temp["qualification"].AsInt;					
			storyQuestInfo.QuestLevel 	= temp["level"].AsInt;					
			storyQuestInfo.type 	= ResQuest.EQuestType.StoryQuest;					
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(storyQuestInfo);
		}

		// 콜백
		Succeed(result);
	}
	#endregion
	//--------------------------------------------------------------------------------------



	//--------------------------------------------------------------------------------------
	#region Internal Functions
	//--------------------------------------------------------------------------------------
	private void SetGainedHero(string strItemSeq, string strItemGrade, int ResID)
	{
		// Builds the same new-hero record as the hero branch in AckGameEnd from a sequence, grade
		// text and resource id. It then adds the hero to the account, the hero book and
		// GainedHeroes.
		HeroInfo info = new HeroInfo();
		info.UID = strItemSeq;
		info.ResID = ResID;
		info.Level = 1;
		info.Grade = float.Parse(strItemGrade);
		info.WeaponID = string.Empty;
		info.ArmorID = string.Empty;
		info.AccessoryID = string.Empty;
		info.ClearExtraInfo();
		info.MakeTime = string.Empty;

		ResCreature res = ResouceManager.instance.GetRes(info.ResID);
		switch ( res.CharType )
		{
		case ResCreature.eCharacterType.Material:
			info.Type = "1";
			break;
		case ResCreature.eCharacterType.EventCharacter:
			info.Type = "2";
			break;
		case ResCreature.eCharacterType.EventMaterial:
			info.Type = "3";
			break;
		case ResCreature.eCharacterType.TranscendMaterial:
			info.Type = "4";
			break;
		default:
			info.Type = "0";
			break;
		}

		info.Transcend = 0f;
		info.bIsNew = true;

		Singleton<AccountInfo>.instance.AddHero(info);
		Singleton<AccountInfo>.instance.AddHeroBookItem(info.ResID, false);
		GainedHeroes.Add(info.UID);
	}

	/// <summary>
	/// Equipment counterpart: slot text comes from itemType as in AckGameEnd, options are read from
	/// temp and enchant is reset. An itemType outside the three cases leaves EquipSlot unassigned.
	/// </summary>
	private void SetGainedEquipments(string strItemSeq, string strItemGrade, int ResID, ItemRes.EItemType itemType, JSONNode temp)
	{
		EquipmentInfo info = new EquipmentInfo();
		info.UID = strItemSeq;
		info.ResID = ResID;

		switch (itemType)
		{
		case ItemRes.EItemType.Weapon:
			info.EquipSlot = 0.ToString(); break;
		case ItemRes.EItemType.Armor:
			info.EquipSlot = 1.ToString(); break;
		case ItemRes.EItemType.Acces:
			info.EquipSlot = 2.ToString(); break;
		}

		info.Grade = float.Parse(strItemGrade);
		info.SetOptionList(temp);
		info.Enchant = 0f;
		info.Enchant_Point = 0;
		info.bIsNew = true;

		Singleton<AccountInfo>.instance.AddEquipment(info);

		GainedEquipments.Add(info.UID);

	}

	/// <summary>
	/// Badge counterpart: ResID is parsed from strItemIndex and the slot from temp's badge_type.
	/// The UID goes into GainedEquipments.
	/// </summary>
	private void SetGainedBadge(string strItemSeq, string strItemGrade, string strItemIndex, JSONNode temp)
	{
		BadgeInfo badge = new BadgeInfo();
		badge.UID = strItemSeq;
		badge.ResID = int.Parse(strItemIndex);
		badge.Grade = float.Parse(strItemGrade);
		badge.SetEquipSlot(temp["badge_type"].AsInt);
		badge.bIsNew = true;
		badge.isEquip = 0;

		Singleton<AccountInfo>.instance.AddBadge(badge);
		GainedEquipments.Add(badge.UID);
	}

	/// <summary>
	/// Returns add_amount through addCount and replaces the account count matching itemType with
	/// remain_amount. It records the item index text in GainedMedicine.
	/// </summary>
	private void SetGainedMedicine(string strItemSeq, string strItemGrade, string strItemIndex, ItemRes.EItemType itemType, JSONNode temp, out int addCount)
	{
		addCount = temp["add_amount"].AsInt;
		string remainAmount = temp["remain_amount"].Value;
		switch (itemType)
		{
		case ItemRes.EItemType.MedicineAtk:
			Singleton<AccountInfo>.instance.Account.MedicineAtkCount = int.Parse(remainAmount);
			break;
		case ItemRes.EItemType.MedicineDef:
			Singleton<AccountInfo>.instance.Account.MedicineDefCount = int.Parse(remainAmount);
			break;
		case ItemRes.EItemType.MedicineHp:
			Singleton<AccountInfo>.instance.Account.MedicineHPCount = int.Parse(remainAmount);
			break;
		}

		GainedMedicine.Add(strItemIndex);
	}

	/// <summary>
	/// Applies the same per-hero overwrite as the update loop in AckGameEnd to any hero array node.
	/// PrevLevel and PrevExp are kept before the values are replaced.
	/// </summary>
	private void SetUpdateHeros(JSONNode jDataHeroes)
	{
		//---------------------------------
		// 캐릭터 갱신 처리
		//---------------------------------
		for( int i = 0; i < jDataHeroes.Count; i++  )
		{
			JSONNode temp = jDataHeroes[i];						

			HeroInfo target = Singleton<AccountInfo>.instance.GetHero( temp["hero_seq"].Value );
			target.ResID 		        = int.Parse(temp["hero_index"].Value);					
			target.Type 		        = temp["type"].Value;					
			target.PrevLevel 	        = target.Level;					
			target.PrevExp 	            = target.Exp;					

			target.Level 		        = float.Parse(temp["level"].Value);					
			target.Grade 		        = float.Parse(temp["grade"].Value);					
			target.Enchant 		        = float.Parse(temp["enchant"].Value);					
			target.EnchantPoint         = temp["enchant_point"].AsInt;
			target.Exp 			        = float.Parse(temp["exp"].Value);					
			target.Transcend 	        = float.Parse(temp["transcend"].Value);					
			target.WeaponID 	        = temp["weapon_seq"].Value;					
			target.ArmorID 		        = temp["armor_seq"].Value;					
			target.AccessoryID 	        = temp["accessory_seq"].Value;					
			target.MakeTime 	        = temp["make_time"].Value;					
		}
	}

	/// <summary>
	/// Returns add_amount through addCount and replaces the account's stored amount for the stone
	/// or ticket type. Every type stores remain_amount as a string except RelicTicket, which stores
	/// it as an int; other types change nothing.
	/// </summary>
	private void SetGainStoneAndTicket(ItemRes.EItemType itemType, JSONNode temp, out int addCount)
	{
		addCount = temp["add_amount"].AsInt;
		switch (itemType)
		{
		case ItemRes.EItemType.DefStone:
			Singleton<AccountInfo>.instance.Account.defStone = (string)temp["remain_amount"];
			break;
		case ItemRes.EItemType.MeleeStone:
			Singleton<AccountInfo>.instance.Account.meleeStone = (string)temp["remain_amount"];
			break;
		case ItemRes.EItemType.RangedStone:
			Singleton<AccountInfo>.instance.Account.rangeStone = (string)temp["remain_amount"];
			break;
		case ItemRes.EItemType.HealStone:
			Singleton<AccountInfo>.instance.Account.healStone = (string)temp["remain_amount"];
			break;
		case ItemRes.EItemType.RelicTicket:
			Singleton<AccountInfo>.instance.Account.Relic_TicketCount = temp["remain_amount"].AsInt;
			break;
		case ItemRes.EItemType.ExchangeTicket:
			Singleton<AccountInfo>.instance.Account.exchangeTicket = (string)temp["remain_amount"];
			break;
		case ItemRes.EItemType.ChooseStone:
			Singleton<AccountInfo>.instance.Account.chooseTicket = (string)temp["remain_amount"];
			break;
		}
	}
	#endregion
	//--------------------------------------------------------------------------------------
}
