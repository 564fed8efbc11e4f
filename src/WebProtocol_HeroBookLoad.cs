/*
 * Loads the hero book. Reset empties the account's heroBooks, Request posts packet type 56, and
 * the handler adds one entry per load_pictorialbook element and stores the immortal master counts.
 */
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_HeroBookLoad : WebProtocol
{
    public WebProtocol_HeroBookLoad()
    {
    }

    protected override void Reset()
    {
        base.Reset();
        Singleton<AccountInfo>.instance.heroBooks.Clear();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (false == base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> Params = new List<Parameter>();
        Params.Add(new Parameter("packet_type", "56"));

        StartCoroutine(httpPost(Params, Ack_LoadHeroBookInfo));

        return true;
    }
    private void Ack_LoadHeroBookInfo(bool bError, string result)
    {
        base.Ack(bError, result);

        // On a nonzero code it returns without calling Succeed.
        if (ErrorCode != 0)
        {
            return;
        }

        JSONNode OldGet = JsonData_Ack["load_pictorialbook"];
        for(int i = 0; i < OldGet.Count; ++i)
        {
            JSONNode Temp = OldGet[i];
            // A master value above 0 counts as mastered: 2 gives true, and 0 gives false.
            Singleton<AccountInfo>.instance.AddHeroBookItem(Temp["hero_index"].AsInt, (Temp["master"].AsInt > 0) ? true : false);
        }


		Singleton<AccountInfo>.instance.ImmortalMasterCount = JsonData_Ack["cur_immortal_count"].AsInt;
		Singleton<AccountInfo>.instance.ImmortalMasterMaxCount = JsonData_Ack["max_immortal_count"].AsInt;
        Succeed(result);
    }
}
