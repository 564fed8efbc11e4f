/*
 * Posts the player's nickname with packet type 130 and relies on the base Ack, so there is no
 * reason mapping and no message box.
 */
using System.Collections.Generic;

public class WebProtocol_HeroBattleGetPoint : WebProtocol
{
    protected override void Reset()
    {
        base.Reset();
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (false == base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> Params = new List<Parameter>();
        Params.Add(new Parameter("nickname", Singleton<AccountInfo>.instance.Account.NickName));
        Params.Add(new Parameter("packet_type", "130"));

        StartCoroutine(httpPost(Params, Ack_GuildOut));

        return true;
    }
    /// <summary>
    /// Both branches call Succeed, so the reply is checked only by base.Ack and never parsed.
    /// </summary>
    private void Ack_GuildOut(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        Succeed(result);
    }
}
