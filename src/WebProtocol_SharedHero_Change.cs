/*
 * Asks the server to make one hero the account's shared hero, posting the hero_seq set through
 * heroUID as packet 47. When the reply has ErrorCode 0, Ack_Req copies the server's share_hero_seq
 * into the account and then calls Succeed. Any other code returns before either step.
 */
using System.Collections.Generic;

public class WebProtocol_SharedHero_Change : WebProtocol
{
    string HeroUID;
	public WebProtocol_SharedHero_Change()
    {
    }

    public string heroUID { set { HeroUID = value; } }

    protected override void Reset()
    {
        base.Reset();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (false == base.Request(InOnSucceed, InOnFailed))
        { return false; }

        List<WebProtocol.Parameter> Params = new List<WebProtocol.Parameter>();

        // HeroUID is sent as set; if heroUID was never assigned, it is null here.
        Params.Add(new WebProtocol.Parameter("hero_seq", HeroUID));
        Params.Add(new WebProtocol.Parameter("packet_type", "47"));

        StartCoroutine(httpPost(Params, Ack_Req));	
        return true;
    }
    void Ack_Req(bool bError, string result)
    {
        Ack(bError, result);
		
		if (ErrorCode != 0)
			return;
		
		// The account takes the server's share_hero_seq rather than the locally sent HeroUID.
		Singleton<AccountInfo>.instance.Account.SharedHeroUID = JsonData_Ack["share_hero_seq"].Value;

        Succeed(result);


    }
}
