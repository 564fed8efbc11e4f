/*
 * Loads the account's global buffs with packet type 75 and writes each one into
 * Singleton<AccountInfo>.gBuffArray at the slot the server names. After the array is updated, it
 * sends three buff-active flags to AdFrescaHandler custom parameters 5, 6 and 7. It then refreshes
 * the current event buff from the server time. A nonzero ErrorCode stops the callback before any
 * state changes.
 */
using SimpleJSON;
using System.Collections.Generic;

public class WebProtocol_GlobalBuffGet : WebProtocol
{
    public WebProtocol_GlobalBuffGet()
    {
    }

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
        if (base.Request(InOnSucceed, InOnFailed) == false)
        {
            return false;
        }

        List<Parameter> param = new List<Parameter>();
        param.Add(new Parameter("packet_type", "75"));
        StartCoroutine(httpPost(param, AckGlobalBuffList));

        return true;
    }

    void AckGlobalBuffList(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            return;
        }

        // Slots missing from load_userbuff keep their previous values, because nothing here clears
        // the array.
        JSONNode gbuffNode = JsonData_Ack["load_userbuff"];

        for (int i = 0; i < gbuffNode.Count; ++i)
        {
            JSONNode gbNode = gbuffNode[i];

            int slot = gbNode["slot"].AsInt;

            // A slot at or past the array length is skipped instead of indexing out of range. For
            // example, with a 3-element array, slot 3 is dropped.
            if (Singleton<AccountInfo>.instance.gBuffArray.Length > slot)
            {
                Singleton<AccountInfo>.instance.gBuffArray[slot].BuffIndex = gbNode["buff_index"].Value;
                Singleton<AccountInfo>.instance.gBuffArray[slot].consumeType = gbNode["consumetype"].AsInt;
                Singleton<AccountInfo>.instance.gBuffArray[slot].count = gbNode["count"].AsInt;
                Singleton<AccountInfo>.instance.gBuffArray[slot].expire = gbNode["expire"].Value;
                // The slot number is also stored inside the entry, so each entry records its own
                // position.
                Singleton<AccountInfo>.instance.gBuffArray[slot].slot = slot;
            }
        }

        // Each parameter is 1 when CheckGlobalBuffCool returns true for buff 1, 2 or 4, and 0
        // otherwise. These run after the array update so they see the new values.
        Singleton<AdFrescaHandler>.instance.SetCustomParameter(5, Singleton<AccountInfo>.instance.CheckGlobalBuffCool(1) ? 1 : 0);
        Singleton<AdFrescaHandler>.instance.SetCustomParameter(6, Singleton<AccountInfo>.instance.CheckGlobalBuffCool(2) ? 1 : 0);
        Singleton<AdFrescaHandler>.instance.SetCustomParameter(7, Singleton<AccountInfo>.instance.CheckGlobalBuffCool(4) ? 1 : 0);
        // The event buff is looked up from the account's server time rather than the device clock.
        Singleton<AccountInfo>.instance.eventBuff = ResouceManager.instance.GetCurrentEventData(Singleton<AccountInfo>.instance.serverTime);

        Succeed(result);
    }
}
