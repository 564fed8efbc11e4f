/*
 * Asks the server to make a guild member an elder, sending the account's guild ID and
 * targetUserUID with packet type 31. Ack resets Reason and classifies the reply. Code 1051 means
 * the target is not a member of the guild, and Completed handles it by removing that user from the
 * cached guild user list and showing a message. Other nonzero codes go to the base Failed path.
 * The callback calls Succeed whatever Ack returned, and no cached grade is changed here.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

///
/// 길드원 장로 등급 변경
public class WebProtocol_GuildChangeElder : WebProtocol
{
    private enum FailedReason
    {
        None    = 0,
        HaveNotMemeber                  = 1,
    }

    /// <summary>
    /// Written by Ack and read by Completed, so Ack must run before Completed for the reason to
    /// apply.
    /// </summary>
    FailedReason    Reason;
    string          TargetUserUID;

    public string targetUserUID
    {
        get { return TargetUserUID; }
        set { TargetUserUID = value; }
    }

    protected override void Reset()
    {
        base.Reset();
    }
    /// <summary>
    /// Reason is cleared first so that a 1051 from an earlier call on this object cannot make
    /// Completed act again.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        Reason = FailedReason.None;
        if (bError)
        {
            ErrorCode = WebProtocol.ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
        switch (ErrorCode)
        {
        case 0: Reason = FailedReason.None; break;
            ///*대상 유저가 해당 길드의 멤버가 아닐경우
        case 1051: Reason = FailedReason.HaveNotMemeber; break;
        // 그 외는 기본 시스템 처리 ( 메세지박스-> 재시작 )
        default: Failed(ErrorCode.ToString()); return ErrorCode;
        }

        // Only 1051 arrives here nonzero. It becomes ErrorCode_HandledException to mark it as
        // already reported to the user.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;
        return ErrorCode;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        switch (Reason)
        {
        case FailedReason.HaveNotMemeber:
            // With the ContainsKey check, a user who is already gone from the cached list is
            // simply skipped.
            if (Singleton<AccountInfo>.instance.Guild.userList.ContainsKey(TargetUserUID) == true)
                Singleton<AccountInfo>.instance.Guild.userList.Remove(TargetUserUID);

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotGuildMember"));
            break;
        default:
            break;
        }
    }

    public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request (InOnSucceed, InOnFailed) == false)
			return false;

		List<Parameter>	param = new List<Parameter> ();
		param.Add (new Parameter ("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID));
		// targetUserUID must be set before Request. Completed also uses it to find the user to
		// drop.
		param.Add (new Parameter ("select_user_seq", TargetUserUID));
		param.Add (new Parameter ("packet_type", "31"));				/// 프로토콜별로 바뀜.

		StartCoroutine (httpPost (param, Ack_ChangeElder));
		return true;
	}

	void Ack_ChangeElder(bool bError, string result)
	{
        // Succeed runs after every Ack outcome, including handled and failed codes, so callers
        // must check ErrorCode.
        Ack(bError, result);
        Succeed(result);
    }
}
