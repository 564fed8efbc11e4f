/*
 * Either starts a tower defence boss fight or clears the fight start cooldown, depending on the
 * reqType set before Request is called. Request posts packet 58 or 162 and passes the reply to
 * AckTowerDefenceStart or AckCoolTimeInit. Both callbacks run Ack first, which sorts the server
 * code into Reason, and Completed then turns Reason into a confirm popup. Only a zero code lets
 * the callbacks write account data.
 */
using System.Collections.Generic;

public class WebProtocol_TowerDefenceStart : WebProtocol
{
    public enum EReqType
    {
        GameStart = 0,
        CoolTimeInit = 1,
    }

    public enum FailedReason
    {
        None = 0,
        NotTimeTowerDefence,
        NoGameStartCoolTime,
        WorldBossIsDead,
        Error,
    }
    /// <summary>
    /// Read only by Request, so it must be set before the call.
    /// </summary>
    public EReqType reqType = EReqType.GameStart;

    private string MapIndex;
    public string mapIndex
    {
        get { return MapIndex; }
        set { MapIndex = value; }
    }

    /// <summary>
    /// Set by Ack from the server code and cleared by Reset; Completed reads it to choose the
    /// popup.
    /// </summary>
    private FailedReason Reason = FailedReason.None;
    public FailedReason reason
    {
        get { return Reason; }
    }

    override protected void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
        // None and Error show no popup here; Error has already gone through Failed in Ack.
        switch (Reason)
        {
            case FailedReason.NotTimeTowerDefence:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeTowerDefence"));
                break;
            case FailedReason.NoGameStartCoolTime:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorTowerModeGameStartCoolTime"));
                break;
            case FailedReason.WorldBossIsDead:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerModeAlreadyClear"));
                break;
            default:
                break;
        }
    }

    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);

        // Maps the known codes to reasons, so 1172 becomes NoGameStartCoolTime; any unlisted code
        // becomes Error.
        switch (ErrorCode)
        {
            case 0:
                {
                    Reason = FailedReason.None;
                    break;
                }
            case 1091:      //	ERR_TIME_TOWER_DEFENCE
                {
                    Reason = FailedReason.NotTimeTowerDefence;
                    break;
                }
            case 1172:      //	ERR_GAME_START_COOL_TIME
                {
                    Reason = FailedReason.NoGameStartCoolTime;
                    break;
                }
            case 1180:      //	ERR_WORLDBOSS_ISDEAD
                {
                    Reason = FailedReason.WorldBossIsDead;
                    break;
                }
            default:
                {
                    Reason = FailedReason.Error;
                    break;
                }
        }

        // Only Error calls Failed. For the three known refusals the code is replaced with
        // ErrorCode_HandledException, so the callbacks still see a nonzero code and stop, and the
        // message comes from Completed.
        if (Reason == FailedReason.Error)
        {
            Failed(ErrorCode.ToString());

            return ErrorCode;
        }

        if (0 != ErrorCode)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    protected override void Reset()
    {
        base.Reset();

        Reason = FailedReason.None;
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (false == base.Request(InOnSucceed, InOnFailed))
        {
            return false;
        }

        List<Parameter> param = new List<Parameter>();
        // GameStart sends the boss index and the deck; CoolTimeInit sends only the packet type.
        switch (reqType)
        {
            case EReqType.GameStart:
                {
                    param.Add(new Parameter("index", Singleton<AccountInfo>.instance.Account.TowerDefense_BossIndex));
                    param.Add(new Parameter("party_index", Singleton<AccountInfo>.instance.currentDeckIndex.ToString()));
                    param.Add(new Parameter("packet_type", "58"));
                    StartCoroutine(httpPost(param, AckTowerDefenceStart));
                }
                break;

            case EReqType.CoolTimeInit:
                {
                    param.Add(new Parameter("packet_type", "162"));
                    StartCoroutine(httpPost(param, AckCoolTimeInit));
                }
                break;
        }
        return true;
    }

    private void AckTowerDefenceStart(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // The server time is stored before HackChecker_Start_Speed receives the same string.
        string time = JsonData_Ack["time"].Value;
        Singleton<AccountInfo>.instance.SetServerTime(time);

        HackChecker.HackChecker_Start_Speed(time);

        Singleton<AccountInfo>.instance.Account.TowerDefense_PlayNum_Day =
            JsonData_Ack["defence_count"].Value;

        // The map to load comes from the reply and is exposed through mapIndex.
        mapIndex = JsonData_Ack["map_index"].Value;

        Singleton<AccountInfo>.instance.Account.TowerDefense_BossHP = JsonData_Ack["boss_hp"].AsDouble;

        Succeed(result);
    }

    private void AckCoolTimeInit(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // A successful reset sets both the last start date and the cooldown end date to
        // Utility.Game.DEFAULT_DATE_TIME, and takes the crystal balance from "after_crystal".
        Singleton<AccountInfo>.instance.Account.TowerDefense_LastStartDate = Utility.Game.DEFAULT_DATE_TIME;
        Singleton<AccountInfo>.instance.Account.TowerDefense_EnterCoolTimeEndDate = Utility.Game.DEFAULT_DATE_TIME;
        Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["after_crystal"].Value;

        Succeed(result);
    }

}
