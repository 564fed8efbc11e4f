/*
 * Hands guild mastership to targetUserUID by posting the guild ID with packet type 30. Ack maps
 * server codes 1337 to 1341 onto FailedReason values and sends any other nonzero code to Failed.
 * Completed turns the reason into the localization key GuildChangeMaster plus the code, removes
 * the target from the cached user list and shows that text. Succeed is called after Ack in every
 * case, and no local grade is updated on success.
 */
using System.Collections.Generic;

///
/// 길드 마스터 위임 하기
public class WebProtocol_GuildChangeMaster : WebProtocol
{
    /// <summary>
    /// These numbers are local labels only. Ack maps the server codes 1337 to 1341 onto them.
    /// </summary>
    private enum FailedReason
    {
        None                                        = 0,
        ERROR_NOT_EXIST_CHANGE_GUILD_MASTER_AUTH_USER = 1,      /// 길드 마스터 위임권한 보유한 유저가 존재하지 않음
        ERROR_NOT_EXIST_GUILD_MEMBER                = 2,             /// 대상 유저가 해당 길드의 멤버가 아닐경우
        ERROR_NOT_ENOUGH_AUTH_CHANGE_GUILD_MASTER   = 3,    /// 길드 마스터 위임 권한 얻지 못함 (상위 계급은 가진경우에만 가능)
        ERROR_NOT_EXIST_GUILD_MASTER                = 4,             /// 길드 마스터가 존재하지 않은 길드 (금지 경우)
        ERROR_GUILD_MASTER_SAME_TARGET_USER         = 5,      /// 자기 자신에게 마스터 위임 요청 하는 경우에는 실패한다.
    }

    FailedReason Reason;
	string		 TargetUserUID;

	public string targetUserUID
	{
		get{ return TargetUserUID; }
		set{ TargetUserUID = value; }
	}

    protected override void Reset()
    {
        base.Reset();
    }

	/// <summary>
	/// Clears Reason before anything else so that a handled code from an earlier call does not leak
	/// into this one.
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

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
        switch (ErrorCode)
        {
        case 0: Reason = FailedReason.None; break;
        case 1337: Reason = FailedReason.ERROR_NOT_EXIST_CHANGE_GUILD_MASTER_AUTH_USER; break;
        case 1338: Reason = FailedReason.ERROR_NOT_EXIST_GUILD_MEMBER; break;
        case 1339: Reason = FailedReason.ERROR_NOT_ENOUGH_AUTH_CHANGE_GUILD_MASTER; break;
        case 1340: Reason = FailedReason.ERROR_NOT_EXIST_GUILD_MASTER; break;
        case 1341: Reason = FailedReason.ERROR_GUILD_MASTER_SAME_TARGET_USER; break;
        // 그 외는 기본 시스템 처리 ( 메세지박스-> 재시작 )
        default: Failed(ErrorCode.ToString()); return ErrorCode;
        }

        // For example, code 1339 leaves Reason at ERROR_NOT_ENOUGH_AUTH_CHANGE_GUILD_MASTER and
        // returns ErrorCode_HandledException.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        // msg stays empty on success or when the error already went to Failed, and then nothing is
        // shown.
        string msg = string.Empty;

        switch (Reason)
        {
        case FailedReason.ERROR_NOT_EXIST_CHANGE_GUILD_MASTER_AUTH_USER:    msg = "GuildChangeMaster1337";   break;
        case FailedReason.ERROR_NOT_EXIST_GUILD_MEMBER:                 msg = "GuildChangeMaster1338";   break;
        case FailedReason.ERROR_NOT_ENOUGH_AUTH_CHANGE_GUILD_MASTER:    msg = "GuildChangeMaster1339";   break;
        case FailedReason.ERROR_NOT_EXIST_GUILD_MASTER:                 msg = "GuildChangeMaster1340";   break;
        case FailedReason.ERROR_GUILD_MASTER_SAME_TARGET_USER:          msg = "GuildChangeMaster1341";   break;
        default:
            break;
        }

        if (!string.IsNullOrEmpty(msg))
        {
            // The target is removed from the cached user list for each of the five handled
            // reasons, not only for code 1338.
            if (Singleton<AccountInfo>.instance.Guild.userList.ContainsKey(TargetUserUID) == true)
                Singleton<AccountInfo>.instance.Guild.userList.Remove(TargetUserUID);

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get(msg));
        }
    }

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request (InOnSucceed, InOnFailed) == false)
			return false;

		List<Parameter>	param = new List<Parameter> ();
		param.Add (new Parameter ("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID));
		param.Add (new Parameter ("select_user_seq", TargetUserUID));
		param.Add (new Parameter ("packet_type", "30"));				/// 프로토콜별로 바뀜.

		StartCoroutine (httpPost (param, Ack_ChangeMaster));
		return true;
	}

	void Ack_ChangeMaster(bool bError, string result)
	{
		// Succeed follows whatever Ack returned, so the caller must read ErrorCode to tell success
		// from a handled failure.
		Ack (bError, result);

        Succeed(result);
    }
}
