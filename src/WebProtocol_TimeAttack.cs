/*
 * Handles the time attack mode's server exchange. Request posts a start, reward or lobby request,
 * chosen by reqType, and the matching Ack handler parses the JSON reply into the account singleton
 * and into this object. A start reply supplies the stage count, map index, time limit and game
 * key, and clears the reward lists and the soul master map. Each reward reply then advances the
 * stage, applies item, hero, crystal and gold changes, and appends rows for the result UI. Ack
 * maps server codes to Reason, which Completed turns into message boxes. Stage values are kept
 * only as AES-encrypted strings behind the properties.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_TimeAttack : WebProtocol
{
    /// <summary>
    /// The chosen member's number is sent as the "type" parameter, and it also decides which Ack
    /// handler Request attaches to the post.
    /// </summary>
    public enum ReqType
    {
        GameStartInfo = 0,
        GameRewardInfo = 1,
        GameLobbyInfo = 2,
    }

    private static bool bRequestInMainLobby = false;

    public ReqType reqType = ReqType.GameStartInfo;

    /// <summary>
    /// These back the properties below and each holds the AESEncrypt128 output of the value's text.
    /// Every getter decrypts again on each read, so the integer getters need the decrypted text to
    /// be a valid int.
    /// </summary>
    private string encrypted_GameStartLimitTime;
    private string encrypted_LimitTime;
    private string encrypted_StageType;
    private string encrypted_StageCount;
    private string encrypted_PlayTime;
    private string encrypted_MapIndex;
    private string encrypted_GameKey;
    private string encrypted_RewardItemIndex;

    // 받은 히어로, 아이템
    public HeroInfo GainedHero = null;
    public Itemable GainedItem = null;

    /// <summary>
    /// Each item entry of a reward reply overwrites these, so they describe the last entry
    /// processed. Reset puts both back to 0.
    /// </summary>
    public int GainedTakeItemIndex = 0;
    public int GainedTakeAddAmount = 0;
    

    /// <summary>
    /// AckStartInfo fills this with the integer reading of sec_time, or 0 when that text is not a
    /// whole number.
    /// </summary>
    public int GameStartLimitTime
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encrypted_GameStartLimitTime));
        }
        set
        {
            encrypted_GameStartLimitTime = Utility.AES.AESEncrypt128(value.ToString());
        }
    }

    /// <summary>
    /// Holds the raw sec_time text from the latest start or reward reply as a string, without
    /// parsing it.
    /// </summary>
    public string GameLimitTime
    {
        get
        {
            return Utility.AES.AESDecrypt128(encrypted_LimitTime);
        }
        set
        {
            encrypted_LimitTime = Utility.AES.AESEncrypt128(value);
        }
    }

    /// <summary>
    /// Sent as stage_type on every request. The Ack handlers never assign it.
    /// </summary>
    public int StageType
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encrypted_StageType));
        }
        set
        {
            encrypted_StageType = Utility.AES.AESEncrypt128(value.ToString());
        }
    }

    /// <summary>
    /// Set from stage_count on a start reply and from next_stage_count on a reward reply, so after
    /// a reward it already names the next stage. The following request sends it back as
    /// stage_count.
    /// </summary>
    public int StageCount
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encrypted_StageCount));
        }
        set
        {
            encrypted_StageCount = Utility.AES.AESEncrypt128(value.ToString());
        }
    }

    /// <summary>
    /// Sent as play_time with every request. It is empty after construction.
    /// </summary>
    public string PlayTime
    {
        get
        {
            return Utility.AES.AESDecrypt128(encrypted_PlayTime);
        }
        set
        {
            encrypted_PlayTime = Utility.AES.AESEncrypt128(value);
        }
    }

    /// <summary>
    /// Has nothing to decrypt until a start or reward reply has been handled.
    /// </summary>
    public int MapIndex
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encrypted_MapIndex));
        }
        set
        {
            encrypted_MapIndex = Utility.AES.AESEncrypt128(value.ToString());
        }
    }

    /// <summary>
    /// On a start it takes the integer reading of the account's new game key, or 0 if that is not
    /// numeric. On a reward it takes the reply's game_key directly.
    /// </summary>
    public int GameKey
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encrypted_GameKey));
        }
        set
        {
            encrypted_GameKey = Utility.AES.AESEncrypt128(value.ToString());
        }
    }
    


    //획득한 아이템/적립금 정보 - 보상 UI에 표시하기 위해 받은 것을 저장            
    public List<GainedRewardItem> listGainedRewardItem = new List<GainedRewardItem>();

    //매 Stage마다 획득한 보상정보를 담아놓을 셋
    public List<GainedRewardItem> listGainedRewardItemOnStage = new List<GainedRewardItem>();

    public enum EStageType
    {
        HeavenStage = 1,
        HellStage = 2,
    }

    /// <summary>
    /// Ack assigns only None, Failed_GameStart or Failed_OverCount. Completed maps several members
    /// to message boxes and does nothing for the four reward failures.
    /// </summary>
    public enum FailedReason
    {
        None = 0,
        HackCheck = 1,
        Failed_GameStart = 2,
        Failed_OverCount = 3,
        Error_DB = 4,
        Error_InvalidGameKey = 5,
        Error_UseGameKey = 6,
        Error_UpdateGameKey = 7,
        Error_CallReward = 8,
        Error_SaveReward = 9,
        Error_GetReward = 10,
        Error_DeleteReward = 11,
    }

    public GainedRewardItem RewardItem = new GainedRewardItem();

    /// <summary>
    /// One row for the reward UI. Item rows fill every field, while crystal and gold rows set only
    /// stage, type and count and leave index, grade and UID at their defaults.
    /// </summary>
    public class GainedRewardItem
    {
        public int currentStage = 0;
        public ItemRes.EItemType itemType;
        public int itemIndex = 0;
        public string UID;
        public int itemGrade = 0;
        public int gainedCount = 0;
        public bool rewardToMsgBox = false;     // 메시지로 보상된 아이템
    }
    
    private DateTime StartServerTime;
    private DateTime EndServerTime;
    /// <summary>
    /// EndLocalTime is stamped just before a reward request is posted. It is handed, with the
    /// reply's time, to HackChecker_End_Speed, and EndTime keeps that reply time.
    /// </summary>
    private DateTime EndLocalTime;
    private string EndTime;

    /// <summary>
    /// Ack resets this to None on every call, and Completed reads it to pick a message.
    /// </summary>
    FailedReason Reason = FailedReason.None;
    public FailedReason reason { get { return Reason; } }

    // 전직 소울 마스터의 레벨이 업되어서 보상으로 지급해야 할 정보
    public Dictionary<string, int> SoulMasterLevelUp = new Dictionary<string, int>();

    /// <summary>
    /// Assigns through the property setters so that StageType, StageCount, PlayTime and
    /// GameStartLimitTime hold encrypted values from the start.
    /// </summary>
    public WebProtocol_TimeAttack()
    {
        StageType = 0;
        StageCount = 0;
        PlayTime = string.Empty;

        GameStartLimitTime = 0;

        listGainedRewardItem.Clear();
        listGainedRewardItemOnStage.Clear();
    }

    /// <summary>
    /// Clears only the per-reply gain fields. Stage values, reward lists and Reason are kept.
    /// </summary>
    protected override void Reset()
    {
        GainedHero = null;
        GainedItem = null;

        GainedTakeItemIndex = 0;
        GainedTakeAddAmount = 0;
    }

    /// <summary>
    /// If the base Request refuses, nothing is posted and false is returned. Otherwise all three
    /// request types send the same parameter set, including the deck index and the battle totals
    /// read from GameController statics; only the callback differs.
    /// </summary>
    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> lstParam = new List<Parameter>();

        lstParam.Add(new Parameter("packet_type", "188"));

        lstParam.Add(new Parameter("type", ((int)reqType).ToString()));
        lstParam.Add(new Parameter("stage_type", StageType.ToString()));
        lstParam.Add(new Parameter("stage_count", StageCount.ToString()));
        lstParam.Add(new Parameter("party", Singleton<AccountInfo>.instance.currentDeckIndex.ToString()));
        lstParam.Add(new Parameter("play_time", PlayTime));

        // 조력자 코드일때만 추가한다
        if (!string.IsNullOrEmpty(Singleton<AccountInfo>.instance.GetAddBattleMyHeros(0)))
            lstParam.Add(new Parameter("hero_seq_one", Singleton<AccountInfo>.instance.GetAddBattleMyHeros(0)));

        if (!string.IsNullOrEmpty(Singleton<AccountInfo>.instance.GetAddBattleMyHeros(1)))
            lstParam.Add(new Parameter("hero_seq_two", Singleton<AccountInfo>.instance.GetAddBattleMyHeros(1)));

        if (!string.IsNullOrEmpty(Singleton<AccountInfo>.instance.GetAddBattleMyHeros(2)))
            lstParam.Add(new Parameter("hero_seq_three", Singleton<AccountInfo>.instance.GetAddBattleMyHeros(2)));

        // The int casts drop any fractional part before sending, so 1234.9 would go out as "1234".
        lstParam.Add(new Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));		// 단일 최대 데미지
        lstParam.Add(new Parameter("action_count", GameController.TotAttackCount.ToString()));       // 총 공격 횟수
        lstParam.Add(new Parameter("heal_count", GameController.TotHealCount.ToString()));          // 총 힐 횟수
        lstParam.Add(new Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));		// 단일 최대 회복

        // If reqType matches none of the three cases, nothing is posted but true is still
        // returned.
        switch (reqType)
        {
            case ReqType.GameStartInfo:
                {
                    StartCoroutine(httpPost(lstParam, AckStartInfo));
                    break;
                }
            case ReqType.GameRewardInfo:
                {
                    // Stamped before the post so that AckRewardInfo can pass this moment to
                    // HackChecker_End_Speed.
                    EndLocalTime = DateTime.Now;
                    StartCoroutine(httpPost(lstParam, AckRewardInfo));
                    break;
                }
            case ReqType.GameLobbyInfo:
                {
                    StartCoroutine(httpPost(lstParam, AckLobbyInfo));
                    break;
                }
        }

        return true;
    }    

    /// <summary>
    /// A transport error becomes ErrorCode_CannotConnect and calls Failed. Otherwise a server code
    /// of 0 passes, and 1308 or 1321 sets Reason and is rewritten to ErrorCode_HandledException.
    /// Any other code calls Failed and is returned as is, with Reason left at None. Example: 1321
    /// gives Reason Failed_OverCount and returns ErrorCode_HandledException.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        Reason = FailedReason.None;
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        // Fills JsonData_Ack. The handlers read it only when ErrorCode ends up 0.
        ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack);

        switch (ErrorCode)
        {
            case 0:
                Reason = FailedReason.None;
                break;
            case 1308:
                Reason = FailedReason.Failed_GameStart;
                break;
            case 1321:
                Reason = FailedReason.Failed_OverCount;
                break;
            default:
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }

        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    /// <summary>
    /// The base completion runs first, then a message box is chosen from the Reason that Ack left,
    /// and None shows nothing. Error_DB and the three game key errors reuse the game start text.
    /// </summary>
    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        switch (Reason)
        {
            case FailedReason.Failed_GameStart:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    Localization.Get("ErrorTimeAttack_GameStart"), null, null, null, null);
                break;
            case FailedReason.Failed_OverCount:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    Localization.Get("ErrorTimeAttack_OverCount"), null, null, null, null);
                break;
            case FailedReason.Error_DB:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    Localization.Get("ErrorTimeAttack_GameStart"), null, null, null, null);
                break;
            case FailedReason.Error_InvalidGameKey:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    Localization.Get("ErrorTimeAttack_GameStart"), null, null, null, null);
                break;
            case FailedReason.Error_UseGameKey:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    Localization.Get("ErrorTimeAttack_GameStart"), null, null, null, null);
                break;
            case FailedReason.Error_UpdateGameKey:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    Localization.Get("ErrorTimeAttack_GameStart"), null, null, null, null);
                break;
            // 보상 획득 실패
            case FailedReason.Error_CallReward:      // DB에서 보상정보를 가져오지 못했다
                break;
            // 보상 획득 실패
            case FailedReason.Error_SaveReward:      // 얻은 보상정보를 DB에서 저장하지 못했다
                break;
            // 보상 획득 실패
            case FailedReason.Error_GetReward:       // 저장된 보상정보를 가져오지 못했다.
                break;
            // 보상 획득 실패
            case FailedReason.Error_DeleteReward:    // 가져온 보상정보를 DB에서 삭제하지 못했다.
                break;
        }
    }

    /// <summary>
    /// On any nonzero code the account is left untouched, and Succeed is still handed the raw
    /// result. Otherwise it copies the daily count, daily max and minimum key count into the
    /// account.
    /// </summary>
    private void AckLobbyInfo(bool bError, string result)
    {
        Ack(bError, result);
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // 로비에서 현재 게임키 갱신
        Singleton<AccountInfo>.instance.Account.TimeAttackGameKey = JsonData_Ack["daily_timeattack_count"].AsInt;
        Singleton<AccountInfo>.instance.Account.TimeAttackMaxGameCount = JsonData_Ack["daily_max_count"].AsInt;
        Singleton<AccountInfo>.instance.Account.TimeAttackMinMyKey = JsonData_Ack["min_key_count"].AsInt;

        Succeed(result);
    }

    /// <summary>
    /// Records local time just before setting server time from the reply, so both mark the same
    /// moment. It writes the new game key to Account.Key before deriving GameKey from it, and
    /// clears the reward lists and SoulMasterLevelUp so that a run's reward replies start from
    /// empty. It also stores the account level for AckRewardInfo and zeroes every helper cooldown.
    /// </summary>
    private void AckStartInfo(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // 서버 타임을 저장한다
        Singleton<AccountInfo>.instance.startedLocalTime = DateTime.Now;
        string Time = JsonData_Ack["time"].Value;
        Singleton<AccountInfo>.instance.SetServerTime(Time);

        // 핵체크
        HackChecker.HackChecker_Start_Speed(Time);


        // 스테이지에서 가져가야 할 정보들
        GameLimitTime = JsonData_Ack["sec_time"].Value;
        StageCount = JsonData_Ack["stage_count"].AsInt;
        MapIndex = JsonData_Ack["map_index"].AsInt;

        listGainedRewardItem.Clear();
        listGainedRewardItemOnStage.Clear();

        // 소울 마스터 보상 정보들
        SoulMasterLevelUp.Clear();

        // sec_time "90" gives GameStartLimitTime 90. Text such as "abc", or empty text, gives 0
        // because a failed TryParse leaves sec at 0.
        int sec = 0;
        int.TryParse(GameLimitTime, out sec);
        GameStartLimitTime = sec;

        // 사용자 정보의 게임키정보도 수정해 준다
        Singleton<AccountInfo>.instance.Account.Key = JsonData_Ack["game_key"].Value;

        // 사용자 정보에서 현재 타임어택 게임키 번호를 갱신한다
        Singleton<AccountInfo>.instance.Account.TimeAttackGameKey = JsonData_Ack["daily_timeattack_count"].AsInt;
        Singleton<AccountInfo>.instance.Account.TimeAttackMaxGameCount = JsonData_Ack["daily_max_count"].AsInt;
        Singleton<AccountInfo>.instance.Account.TimeAttackMinMyKey = JsonData_Ack["min_key_count"].AsInt;

        // 타임어택 게임 시작했을 때 로컬의 유저 레벨을 저장해둔다 (이벤트 획득에서 소울 마스터 관련으로 레벨이 보상되었을 수 있다.. 보상 연출시에는 예전 레벨인 상태에서 했었음)
        AccountLevelWhenGameStart = Singleton<AccountInfo>.instance.Account.Level;

        // Account.Key "57" gives GameKey 57, and non-numeric key text gives 0.
        int keynumber = 0;
        int.TryParse(Singleton<AccountInfo>.instance.Account.Key, out keynumber);
        GameKey = keynumber;

        // 조력자 쿨타임을 초기화한다
        for( int i = 0; i < Singleton<AccountInfo>.instance.Account.AddHeroRemainCoolTime.Length; ++i )
        {
            Singleton<AccountInfo>.instance.Account.AddHeroRemainCoolTime[i] = 0;
        }

        Succeed(result);
    }

    /// <summary>
    /// Static, so the level stored by AckStartInfo is shared with every instance that handles a
    /// reward reply. The default "0" parses, so without a prior start PrevLevel becomes "0". Only
    /// non-numeric text makes AckRewardInfo fall back to the current level.
    /// </summary>
    private static string AccountLevelWhenGameStart = "0";

    // 획득 보상정보를 파싱해 옴
    private void AckRewardInfo(bool bError, string result)
    {
        // The next stage values are stored first, so every row recorded below gets the next stage
        // number as currentStage. It then runs the end time check, updates level and exp, items,
        // hero updates, max level popups, crystal, gold and story quests, and finally calls
        // Succeed.
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // 스테이지에서 사용할 다음 진행 스테이지 정보 갱신
        GameLimitTime = JsonData_Ack["sec_time"].Value;
        StageCount = JsonData_Ack["next_stage_count"].AsInt;       // 다음 스테이지 번호를 넘긴다
        MapIndex = JsonData_Ack["next_map_index"].AsInt;
        GameKey = JsonData_Ack["game_key"].AsInt;

        // 보상을 받기까지 걸린 시간 (시간 변경 체크)
        EndTime = JsonData_Ack["time"].Value;

        // 핵체크 - 종료 시간
        HackChecker.HackChecker_End_Speed(EndTime, EndLocalTime);

        Singleton<AccountInfo>.instance.SetServerTime(EndTime);

        // 보상 정보를 파악하여 사용자 계정정보 및 아이템 정보에 추가시킨다.
        // 사용자 정보 갱신
        // 1) 캐릭터 레벨 업데이트
        int prevlevel = 0;
        // With a stored level of "15", PrevLevel becomes "15". With unparsable text, PrevLevel
        // copies the current Level, which is then replaced by user_level.
        if (int.TryParse(AccountLevelWhenGameStart, out prevlevel))
        {
            Singleton<AccountInfo>.instance.Account.PrevLevel = AccountLevelWhenGameStart;
        }
        else
        {
            Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
        }

        // Takes the previous exp and key maximum before the reply's level and exp overwrite the
        // account.
        Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
        Singleton<AccountInfo>.instance.Account.PrevKey_Max = Singleton<AccountInfo>.instance.Account.Key_Max;

        Singleton<AccountInfo>.instance.Account.Level = JsonData_Ack["user_level"].Value;
        Singleton<AccountInfo>.instance.CheckAccountLevelUP_SyncKey(JsonData_Ack);
        Singleton<AccountInfo>.instance.Account.Exp = JsonData_Ack["user_exp"].Value;

        // 2) 전투 중 얻은 아이템 획득 정보 갱신
        JSONNode jDataInsertItems = JsonData_Ack["insert_items"];
        for (int i = 0; i < jDataInsertItems.Count; ++i)
        {
            JSONNode jDataInsertItem = jDataInsertItems[i];
            string strItemIndex = jDataInsertItem["item_index"].Value;
            // Any nonzero message_send marks the entry as sent to the message box. Its UID stays
            // empty, its grade comes from the resource table, and the hero, equipment and badge
            // helpers leave it out of the account inventory.
            bool bSendMessage = (jDataInsertItem["message_send"].AsInt == 0 ? false : true);

            // 실제 획득한 아이템
            ItemRes resItemInfo = ResouceManager.instance.GetResItem(int.Parse(strItemIndex));
            // An entry whose item_index has no resource is skipped entirely, with no account
            // change and no reward row.
            if (resItemInfo == null) continue;

            string UID = string.Empty;
            string itemGrade = string.Empty;
            // Stays 1 for heroes, equipment, badges and unlisted types. Medicines and stones
            // replace it with add_amount.
            int gainedCount = 1;


            if (!bSendMessage)      // 임시 보관함에 저장된 보상은 서버에서 item_grade나 item_seq를 안 보낸다.
            {
                switch (resItemInfo.ItemType)
                {
                    case ItemRes.EItemType.MedicineAtk:
                    case ItemRes.EItemType.MedicineDef:
                    case ItemRes.EItemType.MedicineHp:
                        UID = string.Empty;      // 물약의 경우는.. 홀수형이라 UID가 없음.
                        itemGrade = "0";
                        break;

                    default:
                        UID = jDataInsertItem["item_seq"].Value;
                        itemGrade = jDataInsertItem["grade"].Value;
                        break;
                }
            }
            else
                itemGrade = ((int)resItemInfo.ItemGrade).ToString();        // 서버언어로 툴에서 작업했던 값으로 넣어준다

            // Hero, equipment and badge helpers parse the grade text as a float, so those entries
            // need a numeric grade.
            switch (resItemInfo.ItemType)
            {
                case ItemRes.EItemType.Hero:
                    {
                        // 히어로는 이벤트로 주어진 것은 히어로를 직접 얻은 것으로 기록한다.
                        SetGainedHero(UID, itemGrade, resItemInfo.RefID, bSendMessage);
                    }
                    break;

                case ItemRes.EItemType.Weapon:
                case ItemRes.EItemType.Armor:
                case ItemRes.EItemType.Acces:
                    {
                        SetGainedEquipments(UID, itemGrade, resItemInfo.RefID, resItemInfo.ItemType, jDataInsertItem, bSendMessage);
                    }
                    break;

                case ItemRes.EItemType.Badge:
                    {
                        SetGainedBadge(UID, itemGrade, strItemIndex, jDataInsertItem, bSendMessage);
                    }
                    break;

                case ItemRes.EItemType.MedicineAtk:
                case ItemRes.EItemType.MedicineDef:
                case ItemRes.EItemType.MedicineHp:
                    {
                        SetGainedMedicine(UID, itemGrade, strItemIndex, resItemInfo.ItemType, jDataInsertItem, out gainedCount);
                    }
                    break;

                case ItemRes.EItemType.DefStone:
                case ItemRes.EItemType.MeleeStone:
                case ItemRes.EItemType.RangedStone:
                case ItemRes.EItemType.HealStone:
                case ItemRes.EItemType.RelicTicket:
                case ItemRes.EItemType.ExchangeTicket:
                case ItemRes.EItemType.ChooseStone:
                    {
                        SetGainStoneAndTicket(resItemInfo.ItemType, jDataInsertItem, out gainedCount);
                    }
                    break;
                default:
                    break;
            }

            GainedRewardItem newItem = new GainedRewardItem();
            newItem.currentStage = StageCount;
            newItem.itemType = resItemInfo.ItemType;
            // An empty grade or index becomes 0, and any non-empty text must be an integer.
            newItem.itemGrade = (!string.IsNullOrEmpty(itemGrade) ? int.Parse(itemGrade) : 0);
            newItem.itemIndex = (!string.IsNullOrEmpty(strItemIndex) ? int.Parse(strItemIndex) : 0);
            newItem.UID = UID;
            newItem.gainedCount = gainedCount;
            newItem.rewardToMsgBox = bSendMessage;
            // The same object goes into both lists, so a change made through one list shows in the
            // other.
            listGainedRewardItem.Add(newItem);
            listGainedRewardItemOnStage.Add(newItem);

            // 획득 아이템 정보 갱신 (최근 아이템 1개에 대한 것만 유지)
            GainedTakeItemIndex = (!string.IsNullOrEmpty(strItemIndex) ? int.Parse(strItemIndex) : 0);
            GainedTakeAddAmount = gainedCount;
        }

        // 3) 히어로별 강화/전직 정보 갱신
        JSONNode jDataHeroes = JsonData_Ack["user_update_heros"];
        // Updates heroes already owned; see SetUpdateHeros for the level snapshot.
        SetUpdateHeros(jDataHeroes);


        // 히어로들의 레벨업 정보를 체크해서 만렙 알림 UI를 보여줘야 하는 영웅이 있다면
        // Enqueue 시킨다.

        JSONNode jMaxLevelUp = JsonData_Ack["hero_max_level_up"];
        // Inserting at index 0 reverses the reply's order: a reply of [5, 7] places 7 ahead of 5
        // at the front of MasterHeros.
        for (int i = 0; i < jMaxLevelUp.Count; ++i)
        {
            int resIndex = jMaxLevelUp[i].AsInt;

            // 소울 마스터는 계정 레벨이 올랐을 때 나오는 팝업창에 연이어 연출하는 컨셉이므로 제외.
            if (Singleton<AccountInfo>.instance.IsMasterHero(resIndex) == false)
                PopupUI_MaxLevel.MasterHeros.Insert(0, jMaxLevelUp[i].AsInt);
        }

        // 레벨업으로 인한 돈 획득은.... 결과창에 보상으로 간주 하지 않는다
        // 4) 돈 획득 정보 갱신
        // 다이아 획득
        int gameCrystal = JsonData_Ack["user_crystal"].AsInt;
        // The crystal gain is the server total minus the local total, and it is recorded only when
        // no hero reached max level in this reply. Example: local Gem "100" and user_crystal 130
        // give a Crystal row of 30. A zero or negative difference, or a non-numeric local Gem,
        // adds no row.
        if (jMaxLevelUp.Count == 0)
        {
            int account_Crystal = 0;
            if (int.TryParse(Singleton<AccountInfo>.instance.Account.Gem, out account_Crystal))
            {
                int gainedCrystal = gameCrystal - account_Crystal;
                if (gainedCrystal > 0)
                {
                    GainedRewardItem newItem = new GainedRewardItem();
                    newItem.currentStage = StageCount;
                    newItem.itemType = ItemRes.EItemType.Crystal;
                    newItem.gainedCount = gainedCrystal;
                    listGainedRewardItem.Add(newItem);
                    listGainedRewardItemOnStage.Add(newItem);
                }
            }
        }
        // The server total replaces the local Gem whether or not a row was added.
        Singleton<AccountInfo>.instance.Account.Gem = gameCrystal.ToString();

        int gameGold = JsonData_Ack["user_gold"].AsInt;
        int account_Gold = 0;
        // Gold follows the same difference rule without the max level condition. Local "5000" and
        // user_gold 5600 give a Gold row of 600, and the server value then replaces the local one.
        if (int.TryParse(Singleton<AccountInfo>.instance.Account.Gold, out account_Gold))
        {
            int gainedGold = gameGold - account_Gold;
            if (gainedGold > 0)
            {
                GainedRewardItem newItem = new GainedRewardItem();
                newItem.currentStage = StageCount;
                newItem.itemType = ItemRes.EItemType.Gold;
                newItem.gainedCount = gainedGold;
                listGainedRewardItem.Add(newItem);
                listGainedRewardItemOnStage.Add(newItem);
            }
        }
        Singleton<AccountInfo>.instance.Account.Gold = gameGold.ToString();

        // 스토리 퀘스트 완료 정보
        JSONNode jDataStoryQuests = JsonData_Ack["user_story_quest"];
        // Each story quest entry is queued on the quest complete popup as a StoryQuest.
        for (int i = 0; i < jDataStoryQuests.Count; ++i)
        {
            JSONNode jDataStoryQuest = jDataStoryQuests[i];
            PopupMessageBox_QuestComplete.QuestInfo newInfo = new PopupMessageBox_QuestComplete.QuestInfo();
            newInfo.QuestIdx = jDataStoryQuest["quest_index"].AsInt;
            newInfo.QuestAction = jDataStoryQuest["quest_action"].AsInt;
            newInfo.Qualification = jDataStoryQuest["qualification"].AsInt;
            newInfo.QuestLevel = jDataStoryQuest["level"].AsInt;
            newInfo.type = ResQuest.EQuestType.StoryQuest;
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(newInfo);
        }

        Succeed(result);
    }

    /// <summary>
    /// Builds a fresh level-1 HeroInfo with no equipment. Its Type code comes from CharType:
    /// Material "1", EventCharacter "2", EventMaterial "3", TranscendMaterial "4", anything else
    /// "0". It joins the account and the hero book only when not sent by message, but GainedHero is
    /// set either way, so after several heroes only the last remains.
    /// </summary>
    private void SetGainedHero(string strItemSeq, string strItemGrade, int ResID, bool bSendMessage)
    {
        HeroInfo gainedHero = new HeroInfo();

        gainedHero.UID = strItemSeq;
        gainedHero.ResID = ResID;

        gainedHero.Level = 1;
        gainedHero.Grade = float.Parse(strItemGrade);

        gainedHero.WeaponID = string.Empty;
        gainedHero.ArmorID = string.Empty;
        gainedHero.AccessoryID = string.Empty;

        gainedHero.ClearExtraInfo();

        gainedHero.MakeTime = string.Empty;

        // ★ 타입 설정 - 재료인지 아닌지

        ResCreature res = ResouceManager.instance.GetRes(gainedHero.ResID);
        switch (res.CharType)
        {
            case ResCreature.eCharacterType.Material:
                gainedHero.Type = "1";
                break;

            case ResCreature.eCharacterType.EventCharacter:
                gainedHero.Type = "2";
                break;

            case ResCreature.eCharacterType.EventMaterial:
                gainedHero.Type = "3";
                break;
            case ResCreature.eCharacterType.TranscendMaterial:
                gainedHero.Type = "4";
                break;

            default:
                gainedHero.Type = "0";
                break;
        }

        gainedHero.Transcend = 0;
        gainedHero.bIsNew = true;

        // 선물보관함에 일단 보관
        if (!bSendMessage)
        {
            Singleton<AccountInfo>.instance.AddHero(gainedHero);

            //영웅도감에 등록
            Singleton<AccountInfo>.instance.AddHeroBookItem(gainedHero.ResID);
        }

        GainedHero = gainedHero;
    }

    /// <summary>
    /// EquipSlot is "0", "1" or "2" for weapon, armor and accessory, and options come from the
    /// entry's JSON node. Enchant and transcend start at zero. The item is added to the account
    /// only when not sent by message. GainedItem is shared with badges, so the last equipment or
    /// badge wins.
    /// </summary>
    private void SetGainedEquipments(string strItemSeq, string strItemGrade, int ResID, ItemRes.EItemType itemType, JSONNode temp, bool bSendMesage)
    {
        EquipmentInfo gainedEquipment = new EquipmentInfo();

        gainedEquipment.UID = strItemSeq;
        gainedEquipment.ResID = ResID;
        switch (itemType)
        {
            case ItemRes.EItemType.Weapon: gainedEquipment.EquipSlot = "0"; break;
            case ItemRes.EItemType.Armor: gainedEquipment.EquipSlot = "1"; break;
            case ItemRes.EItemType.Acces: gainedEquipment.EquipSlot = "2"; break;
        }

        gainedEquipment.Grade = float.Parse(strItemGrade);
        gainedEquipment.SetOptionList(temp);
        gainedEquipment.Enchant = 0;
        gainedEquipment.Enchant_Point = 0;
        gainedEquipment.bIsNew = true;
        gainedEquipment.TranscendValue = 0;

        // 선물보관함에 일단 보관
        if (!bSendMesage)
        {
            Singleton<AccountInfo>.instance.AddEquipment(gainedEquipment);
        }

        GainedItem = gainedEquipment;
    }

    /// <summary>
    /// Unlike heroes and equipment, ResID here comes from item_index rather than the resource's
    /// RefID. The equip slot comes from badge_type.
    /// </summary>
    private void SetGainedBadge(string strItemSeq, string strItemGrade, string strItemIndex, JSONNode temp, bool bSendMesage)
    {
        BadgeInfo gainedBadge = new BadgeInfo();

        gainedBadge.UID = strItemSeq;
        gainedBadge.ResID = int.Parse(strItemIndex);

        gainedBadge.Grade = float.Parse(strItemGrade);
        gainedBadge.SetEquipSlot(temp["badge_type"].AsInt);

        gainedBadge.bIsNew = true;
        gainedBadge.isEquip = 0;

        // 선물보관함에 일단 보관
        if (!bSendMesage)
        {
            Singleton<AccountInfo>.instance.AddBadge(gainedBadge);
        }


        GainedItem = gainedBadge;
    }

    /// <summary>
    /// addCount, taken from add_amount, becomes the row's gainedCount. The account count is set to
    /// remain_amount rather than incremented: add 3 with remain 12 leaves a count of 12 and a row
    /// count of 3. remain_amount must be integer text.
    /// </summary>
    private void SetGainedMedicine(string strItemSeq, string strItemGrade, string strItemIndex, ItemRes.EItemType itemType, JSONNode temp, out int addCount)
    {
        addCount = temp["add_amount"].AsInt;
        string remainAmount = temp["remain_amount"].Value;

        // 남은 수량으로 사용자의 물약 보유량을 갱신한다.
        switch (itemType)
        {
            case ItemRes.EItemType.MedicineAtk: Singleton<AccountInfo>.instance.Account.MedicineAtkCount = int.Parse(remainAmount); break;
            case ItemRes.EItemType.MedicineDef: Singleton<AccountInfo>.instance.Account.MedicineDefCount = int.Parse(remainAmount); break;
            case ItemRes.EItemType.MedicineHp: Singleton<AccountInfo>.instance.Account.MedicineHPCount = int.Parse(remainAmount); break;
        }
    }

    /// <summary>
    /// An entry whose hero_seq matches no owned hero is skipped. PrevLevel and PrevExp are taken
    /// before the overwrite so that AddHeroesLevelUp can compare old and new levels.
    /// </summary>
    private void SetUpdateHeros(JSONNode jDataHeroes)
    {
        for (int i = 0; i < jDataHeroes.Count; ++i)
        {
            JSONNode temp = jDataHeroes[i];

            HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(temp["hero_seq"].Value);

            if (hero != null)
            {
                hero.ResID = int.Parse(temp["hero_index"].Value);
                hero.Type = temp["type"].Value;

                // 레벨은 보상 연출에서 이전 값을 사용하므로 값을 보존해둔다
                hero.PrevLevel = hero.Level;
                hero.PrevExp = hero.Exp;

                hero.Level = float.Parse(temp["level"].Value);
                hero.Grade = float.Parse(temp["grade"].Value);
                hero.Enchant = float.Parse(temp["enchant"].Value);
                hero.EnchantPoint = temp["enchant_point"].AsInt;
                hero.Exp = float.Parse(temp["exp"].Value);
                hero.Transcend = float.Parse(temp["transcend"].Value);

                hero.WeaponID = temp["weapon_seq"].Value;
                hero.ArmorID = temp["armor_seq"].Value;
                hero.AccessoryID = temp["accessory_seq"].Value;

                hero.MakeTime = temp["make_time"].Value;

                AddHeroesLevelUp(hero);
            }
        }
    }

    /// <summary>
    /// Uses the same split as medicines: add_amount goes back as the gain, and remain_amount
    /// replaces the stored total. RelicTicket takes the integer reading, while the others are
    /// assigned from the node directly.
    /// </summary>
    private void SetGainStoneAndTicket(ItemRes.EItemType itemType, JSONNode temp, out int addCount)
    {
        addCount = temp["add_amount"].AsInt;

        switch (itemType)
        {
            case ItemRes.EItemType.DefStone: Singleton<AccountInfo>.instance.Account.defStone = temp["remain_amount"]; break;
            case ItemRes.EItemType.MeleeStone: Singleton<AccountInfo>.instance.Account.meleeStone = temp["remain_amount"]; break;
            case ItemRes.EItemType.RangedStone: Singleton<AccountInfo>.instance.Account.rangeStone = temp["remain_amount"]; break;
            case ItemRes.EItemType.HealStone: Singleton<AccountInfo>.instance.Account.healStone = temp["remain_amount"]; break;
            case ItemRes.EItemType.RelicTicket: Singleton<AccountInfo>.instance.Account.Relic_TicketCount = temp["remain_amount"].AsInt; break;
            case ItemRes.EItemType.ExchangeTicket: Singleton<AccountInfo>.instance.Account.exchangeTicket = temp["remain_amount"]; break;
            case ItemRes.EItemType.ChooseStone: Singleton<AccountInfo>.instance.Account.chooseTicket = temp["remain_amount"]; break;
        }
    }

    #region 소울마스터 관리
    /// <summary>
    /// Records a hero only if its level rose and IsImmortalWarrior holds, and the first entry per
    /// UID is kept. Because AckStartInfo clears the map, within one run it keeps the level before
    /// the first rise. Example: 10 to 12 records 10, and a later 12 to 14 leaves the entry at 10.
    /// </summary>
    private void AddHeroesLevelUp(HeroInfo hi)
    {
        if (hi == null) return;
        if (hi.PrevLevel >= hi.Level) return;
        if (!hi.IsImmortalWarrior) return;
        if (SoulMasterLevelUp.ContainsKey(hi.UID)) return;

        SoulMasterLevelUp.Add(hi.UID, (int)hi.PrevLevel);
    }

    #endregion
}
