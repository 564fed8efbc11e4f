/*
 * Sends one of three enter requests, picked by UIType, and stores the returned ranking data in
 * BattleInfo, WinPoint and the shared AccountInfo singleton. Request posts the parameters and
 * hands the reply to the handler for that mode. Each handler first runs Ack, which maps the server
 * code to a FailedReason and rewrites handled codes to ErrorCode_HandledException. The handler
 * then either parses the JSON or stops early through Succeed. Completed reacts to the stored
 * Reason with a message box and a return to the lobby. While the tutorial popup is starting, Ack
 * treats every code as no failure, and the hero and guild handlers fill in fixed values instead of
 * parsing.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_HeroBattleEnter : WebProtocol
{
    /// <summary>
    /// Outcome of the last Ack; Completed switches on it to decide which message, if any, to show
    /// and whether to leave for the lobby.
    /// </summary>
    public enum FailedReason
    {
        None,
        NotTimeHeroMode,
        RankCalcTime,
        NotTimeTowerDefence,
        Error,
    }

    /// <summary>
    /// Filled from arena_spare_point for the hero mode but from map_index for both tower modes, so
    /// what it holds depends on UIType.
    /// </summary>
    public int               WinPoint;
    /// <summary>
    /// A struct stored by value; the handlers write its fields in place, which works because this
    /// is a field and not the battleInfo property.
    /// </summary>
    protected SHeroBattleInfo   BattleInfo =   new SHeroBattleInfo();

    /// <summary>
    /// Must be set before Request. PlayBallController and TowerDefence each pick their own packet,
    /// and any other value falls through to the guild tower request.
    /// </summary>
    public ModeHeroUI.EModeUIType UIType;

    private FailedReason Reason;
	/// <summary>
	/// Only decides whether the NotTimeTowerDefence message box appears; the lobby return in
	/// Completed happens either way.
	/// </summary>
	public bool bTowerDefenceEnterCheck = false;

    public WebProtocol_HeroBattleEnter()
    {
        fWaitingIndicatorDelayTime = 0;
    }

    /// <summary>
    /// Ranking snapshot filled by whichever handler ran; the guild tower handler always leaves the
    /// three Last fields at zero.
    /// </summary>
    public struct SHeroBattleInfo
    {
        public long Point;
        public int Rank;
        public int RankPer;
        public int WinCount;
        public int BattleCount;

        public int LastRank;
        public int LastPoint;
        public int LastRankPer;
    }

    /// <summary>
    /// Returns a copy of the struct, so assigning to the fields of the returned value changes
    /// nothing stored here.
    /// </summary>
    public SHeroBattleInfo battleInfo
    {
        get
        {
            return BattleInfo;
        }
    }

    public FailedReason reason
    {
        get
        {
            return Reason;
        }
    }

    /// <summary>
    /// Runs after the base completion and acts only on handled reasons; None and Error reach the
    /// default case and do nothing here.
    /// </summary>
    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        switch (Reason)
        {
            case FailedReason.RankCalcTime:
                Utility.Game.MessageBoxDominionModeAccountTime();
                ReturnLobby();
                break;
            case FailedReason.NotTimeHeroMode:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeHeroMode"));
                ReturnLobby();
                break;
            case FailedReason.NotTimeTowerDefence:
				// ReturnLobby on the next step runs right away whether or not the box is shown;
				// when the box is shown, closing it calls ReturnLobby a second time through the
				// callback.
				if(bTowerDefenceEnterCheck == true)
                	Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeTowerDefence"), MessageBoxCallback_ReturnLobby);
				ReturnLobby();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Message box callback for the tower defence notice; the button result is ignored.
    /// </summary>
    void MessageBoxCallback_ReturnLobby(bool bResult)
    {
        ReturnLobby();
    }


    /// <summary>
    /// Peeks the top of the screen stack and does nothing while it is VSMode; otherwise it finds
    /// the scene object named MainLobbyController and, if that object exists, delegates to its
    /// ReturnLobby.
    /// </summary>
    void ReturnLobby()
    {
        if (ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.VSMode)
        {

            UnityEngine.GameObject mainlobbyController = UnityEngine.GameObject.Find("MainLobbyController");
            if (mainlobbyController != null)
            {
                MainLobbyController mlc = mainlobbyController.GetComponent<MainLobbyController>();
                mlc.ReturnLobby();
            }
        }
    }

    /// <summary>
    /// A network error sets ErrorCode_CannotConnect and calls Failed. Otherwise the reply is parsed
    /// into JsonData_Ack and its code chooses Reason. Unknown codes go to Failed, and known nonzero
    /// codes become ErrorCode_HandledException so the handler stops while Completed shows a
    /// message. For example, 1087 gives NotTimeHeroMode and a nonzero return.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

        // During the tutorial any code, even an unlisted one, counts as None, so Failed is
        // skipped. A nonzero code is still turned into ErrorCode_HandledException below, and that
        // is what makes the handlers build tutorial data.
        if (PopupUI_Tutorial2.bStartingNow)
        {
            Reason = FailedReason.None;
        }
        else
        {
            switch (ErrorCode)
            {
                case 0:
                    Reason = FailedReason.None;
                    break;
                case 893:
                    Reason = FailedReason.RankCalcTime;
                    break;
                case 1087:
                    Reason = FailedReason.NotTimeHeroMode;
                    break;
                case 1091:
                    Reason = FailedReason.NotTimeTowerDefence;
                    break;
                default:
                    Reason = FailedReason.Error;
                    break;
            }
        }

        if (Reason == FailedReason.Error)
        {
            Failed(ErrorCode.ToString());
            return ErrorCode;
        }

        // Zero stays zero; every nonzero code that gets this far collapses to one handled value,
        // so callers only compare against zero.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    /// <summary>
    /// Clears the reason so Completed does not act on one left over from an earlier reply.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        Reason = FailedReason.None;
    }

    /// <summary>
    /// Returns false without sending when the base refuses the request. Otherwise it starts the
    /// POST coroutine and returns true at once; the reply is handled later by the chosen Ack_
    /// method.
    /// </summary>
    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (false == base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> Params = new List<Parameter>();
        if (UIType == ModeHeroUI.EModeUIType.PlayBallController)
        {
            Params.Add(new Parameter("packet_type", "49"));

            StartCoroutine(httpPost(Params, Ack_HeroBattleEnter));
        }
        else if (UIType == ModeHeroUI.EModeUIType.TowerDefence)
        {
            Params.Add(new Parameter("packet_type", "57"));

            StartCoroutine(httpPost(Params, Ack_TowerDefEnter));
        }
        else
        {
            // Reached for every UIType other than the two above.
            Params.Add(new Parameter("packet_type", "72"));

            StartCoroutine(httpPost(Params, Ack_GuildTowerDefEnter));
        }

        return true;
    }

    /// <summary>
    /// Used only in the tutorial when the server returned a nonzero code. It zeroes BattleInfo,
    /// mirrors it into the account strings and sets both fixed counts to 10, while WinPoint is
    /// still read from the reply.
    /// </summary>
    private void MakeHeroBattleDummy()
    {
        Singleton<AccountInfo>.instance.Account.HeroBattleMax = 10;

        BattleInfo.Point = 0;
        BattleInfo.Rank = 0;
        BattleInfo.RankPer = 0;
        BattleInfo.WinCount = 0;
        BattleInfo.BattleCount = 0;

        BattleInfo.LastRank = 0;
        BattleInfo.LastPoint = 0;
        BattleInfo.LastRankPer = 0;

        Singleton<AccountInfo>.instance.Account.HeroMatchPoint = BattleInfo.Point.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchNum = BattleInfo.BattleCount.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchWinNum = BattleInfo.WinCount.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchRanking = BattleInfo.Rank.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchLastRanking = BattleInfo.LastRank.ToString();

        WinPoint = JsonData_Ack["arena_spare_point"].AsInt;

        Singleton<AccountInfo>.instance.Account.HeroBattleCount = 10;
        Singleton<AccountInfo>.instance.Account.HeroBattle_PassedTimeAfterUpdated = 0f;
    }

    private void Ack_HeroBattleEnter(bool bError, string result)
    {
        Ack(bError, result);

        // A nonzero value here means Ack did not leave a clean result; the handler finishes
        // through Succeed without parsing, after building tutorial data if the tutorial is
        // starting.
        if (ErrorCode != 0)
        {
            if( PopupUI_Tutorial2.bStartingNow )
            {
                MakeHeroBattleDummy();
            }
            Succeed(result);
            return;
        }

        // Read as a double and cast to long, so points above the int range are kept; the cast
        // drops any fraction, for example 1523.9 becomes 1523.
        BattleInfo.Point = (long)JsonData_Ack["arena_point"].AsDouble;
        BattleInfo.Rank = JsonData_Ack["arena_rank"].AsInt;
        BattleInfo.RankPer = JsonData_Ack["arena_per"].AsInt;
        BattleInfo.WinCount = JsonData_Ack["arena_win"].AsInt;
        BattleInfo.BattleCount = JsonData_Ack["arena_count"].AsInt;

        BattleInfo.LastRank = JsonData_Ack["arena_last_rank"].AsInt;
        BattleInfo.LastPoint = JsonData_Ack["arena_last_point"].AsInt;
        BattleInfo.LastRankPer = JsonData_Ack["arena_last_per"].AsInt;

        // The account keeps these values as strings built from the parsed numbers.
        Singleton<AccountInfo>.instance.Account.HeroMatchPoint = BattleInfo.Point.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchNum = BattleInfo.BattleCount.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchWinNum = BattleInfo.WinCount.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchRanking = BattleInfo.Rank.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchLastRanking = BattleInfo.LastRank.ToString();

        WinPoint = JsonData_Ack["arena_spare_point"].AsInt;

        // stamina and stamina_time refresh the account's battle count and its elapsed-time field
        // from the reply.
        Singleton<AccountInfo>.instance.Account.HeroBattleCount = JsonData_Ack["stamina"].AsInt;
        Singleton<AccountInfo>.instance.Account.HeroBattle_PassedTimeAfterUpdated = JsonData_Ack["stamina_time"].AsFloat;

        Succeed(result);
    }

    /// <summary>
    /// Tower defence handler: it stores the ranking, boss HP and event dates in the account, then
    /// updates the boss status.
    /// </summary>
    private void Ack_TowerDefEnter(bool bError, string result)
    {
        // 예외 사항입니다...
        Singleton<AccountInfo>.instance.RefreshWorldBossCheckTime = Singleton<AccountInfo>.instance.serverTime;

        // The check time above is stamped before Ack, so it changes even when the reply carries an
        // error.
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        BattleInfo.Point = (long)JsonData_Ack["defence_point"].AsDouble;
        BattleInfo.Rank = JsonData_Ack["defence_rank"].AsInt;
        BattleInfo.RankPer = JsonData_Ack["defence_per"].AsInt;
        BattleInfo.WinCount = JsonData_Ack["defence_win"].AsInt;
        BattleInfo.BattleCount = JsonData_Ack["defence_count"].AsInt;

        BattleInfo.LastRank = JsonData_Ack["defence_last_rank"].AsInt;
        // Goes through float and is truncated to int; float holds whole numbers exactly only up to
        // 16777216, so larger points may be rounded before the truncation.
        BattleInfo.LastPoint = (int)JsonData_Ack["defence_last_point"].AsFloat;
        BattleInfo.LastRankPer = JsonData_Ack["defence_last_per"].AsInt;

        Singleton<AccountInfo>.instance.Account.TowerDefense_Point = BattleInfo.Point.ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_Ranking = BattleInfo.Rank.ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_RankingRate = BattleInfo.RankPer.ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_PlayNum_Day = BattleInfo.BattleCount.ToString();

        Singleton<AccountInfo>.instance.Account.TowerDefense_LastRanking = BattleInfo.LastRank.ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_LastPoint = BattleInfo.LastPoint.ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_LastRankingRate = BattleInfo.LastRankPer.ToString();

        // boss_index is stored as its raw string value.
        Singleton<AccountInfo>.instance.Account.TowerDefense_BossIndex = JsonData_Ack["boss_index"].Value;
        {
            double tmp;
            // An unparsable or missing value stores 0.0 rather than keeping the previous HP.
            if (double.TryParse(JsonData_Ack["boss_hp"].Value, out tmp) == false)
                Singleton<AccountInfo>.instance.Account.TowerDefense_BossHP = 0.0d;
            else
                Singleton<AccountInfo>.instance.Account.TowerDefense_BossHP = tmp;

            if (double.TryParse(JsonData_Ack["boss_max_hp"].Value, out tmp) == false)
                Singleton<AccountInfo>.instance.Account.TowerDefense_BossMaxHP = 0.0d;
            else
                Singleton<AccountInfo>.instance.Account.TowerDefense_BossMaxHP = tmp;
        }
        {
            // TryParse writes straight into the account field and sets it to default(DateTime) on
            // failure, so the fallback then replaces that with DEFAULT_DATE_TIME.
            if (DateTime.TryParse(JsonData_Ack["start_date"].Value, out Singleton<AccountInfo>.instance.Account.TowerDefense_StartDate) == false)
                Singleton<AccountInfo>.instance.Account.TowerDefense_StartDate = Utility.Game.DEFAULT_DATE_TIME;

            if (DateTime.TryParse(JsonData_Ack["end_date"].Value, out Singleton<AccountInfo>.instance.Account.TowerDefense_EndDate) == false)
                Singleton<AccountInfo>.instance.Account.TowerDefense_EndDate = Utility.Game.DEFAULT_DATE_TIME;

            // The entry cooldown end is derived from the last start; for example, a last start at
            // 12:00 gives 12:00 plus BOSS_DEF_ENTER_COOLTIME_MAX minutes. Without a parsable last
            // start, both dates fall back to DEFAULT_DATE_TIME.
            if (DateTime.TryParse(JsonData_Ack["defence_last_start_date"].Value, out Singleton<AccountInfo>.instance.Account.TowerDefense_LastStartDate) == false)
            {
                Singleton<AccountInfo>.instance.Account.TowerDefense_LastStartDate = Utility.Game.DEFAULT_DATE_TIME;
                Singleton<AccountInfo>.instance.Account.TowerDefense_EnterCoolTimeEndDate = Utility.Game.DEFAULT_DATE_TIME;
            }
            else
                Singleton<AccountInfo>.instance.Account.TowerDefense_EnterCoolTimeEndDate = Singleton<AccountInfo>.instance.Account.TowerDefense_LastStartDate.AddMinutes(Utility.Game.BOSS_DEF_ENTER_COOLTIME_MAX);
        }

        // WinPoint carries the map index in this mode.
        WinPoint = JsonData_Ack["map_index"].AsInt;
        // Called only after every boss field and date above has been stored.
        Singleton<AccountInfo>.instance.Account.UpdateBossStatus();

        Succeed(result);
    }

    /// <summary>
    /// Tutorial data for the guild tower: zeroes BattleInfo and the play count and gives the guild
    /// boss equal current and maximum HP.
    /// </summary>
    private void MakeGuildTowerDummy()
    {
        BattleInfo.Point = 0;
        BattleInfo.Rank = 0;
        BattleInfo.RankPer = 0;
        Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = "0";
        BattleInfo.BattleCount = 0;
        BattleInfo.LastRank = 0;
        BattleInfo.LastPoint = 0;
        BattleInfo.LastRankPer = 0;

        Singleton<AccountInfo>.instance.Guild.GuildBossHP = 50000000;
        Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP = 50000000;

        WinPoint = 0;
    }

    /// <summary>
    /// Guild tower handler, with the same early exit as the hero handler and tutorial data from
    /// MakeGuildTowerDummy.
    /// </summary>
    private void Ack_GuildTowerDefEnter(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            if (PopupUI_Tutorial2.bStartingNow)
            {
                MakeGuildTowerDummy();
            }
            Succeed(result);
            return;
        }

        BattleInfo.Point = (long)JsonData_Ack["guild_tower_point"].AsDouble;
        BattleInfo.Rank = JsonData_Ack["guild_tower_rank"].AsInt;
        BattleInfo.RankPer = JsonData_Ack["guild_tower_per"].AsInt;
        // guild_tower_join_count is read twice: once as the raw string for the account and once as
        // an int for BattleCount.
        Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = (string)JsonData_Ack["guild_tower_join_count"];
        BattleInfo.BattleCount = JsonData_Ack["guild_tower_join_count"].AsInt;
        // The reply supplies no previous-ranking fields here, so the Last values are always zero
        // after this handler.
        BattleInfo.LastRank = 0;
        BattleInfo.LastPoint = 0;
        BattleInfo.LastRankPer = 0;

        Singleton<AccountInfo>.instance.Guild.GuildBossHP = JsonData_Ack["guild_tower_boss_hp"].AsDouble;
        Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP = JsonData_Ack["guild_tower_boss_max_hp"].AsDouble;

        WinPoint = JsonData_Ack["map_index"].AsInt;

        Succeed(result);
    }
}
