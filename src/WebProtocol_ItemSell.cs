/*
 * Sells one equipment item or one badge and applies the result locally. Request sends packet 22
 * with item_seq or packet 173 with badge_index, both taken from itemUID. Each ack handler uses the
 * base Ack and stops on any non-zero ErrorCode. Otherwise it sets the account gold from the reply
 * and removes the sold entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_ItemSell : WebProtocol
{
    public enum EReqType : int
    {
        Equipment = 0,
        Badge = 1,
    }

    public EReqType reqType;

    private string ItemUID;
    public string itemUID { get { return ItemUID; } set { ItemUID = value; } }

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
        if (!base.Request(InOnSucceed, InOnFailed)) return false;

        List<WebProtocol.Parameter> lst = new List<WebProtocol.Parameter>();

        switch (reqType)
        {
            case EReqType.Equipment:
                lst.Add(new WebProtocol.Parameter("item_seq", ItemUID));
                lst.Add(new WebProtocol.Parameter("packet_type", "22"));
                StartCoroutine(httpPost(lst, Ack_ReqEquipmentSell));
                break;

            case EReqType.Badge:
                lst.Add(new WebProtocol.Parameter("badge_index", ItemUID));
                lst.Add(new WebProtocol.Parameter("packet_type", "173"));
                StartCoroutine(httpPost(lst, Ack_ReqBadgeSell));
                break;
        }

        return true;
    }

    private void Ack_ReqEquipmentSell(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
            return;

        // The item to delete comes from the reply's remove_item_seq, not from ItemUID.
        Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;
        Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_item_seq"].Value);
        Succeed(result);
    }

    private void Ack_ReqBadgeSell(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
            return;

        // Badge replies use different field names for the same data: updated_gold and
        // sell_badge_index.
        Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["updated_gold"].Value;
        Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["sell_badge_index"].Value);
        Succeed(result);
    }
}
