/*
 * Dismantles the equipment whose UIDs are listed in DivideItems, using packet type 251. When
 * ErrorCode is zero, the reply's remove_item_seq list decides which items are deleted from
 * AccountInfo, not DivideItems. The hammers and runes gained are kept in acquireHammer and
 * acquireRunes, and the account's totals are replaced with the reply's values.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

// 장비 분해: 고른 장비들을 없애고 망치(초월 장비는 룬)를 받는다.
public class WebProtocol_ItemDivide : WebProtocol
{
    public List<string> DivideItems = new List<string>();

    public int acquireHammer;
    public int acquireRunes;

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed)) return false;

        List<WebProtocol.Parameter> lst = new List<WebProtocol.Parameter>();
        for (int i = 0; i < DivideItems.Count; i++)
            lst.Add(new WebProtocol.Parameter("item_seq" + (i + 1), DivideItems[i]));
        lst.Add(new WebProtocol.Parameter("packet_type", "251"));
        StartCoroutine(httpPost(lst, Ack_ReqItemDivide));

        return true;
    }

    private void Ack_ReqItemDivide(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
            return;

        JSONNode removed = JsonData_Ack["remove_item_seq"];
        for (int i = 0; i < removed.Count; i++)
            Singleton<AccountInfo>.instance.DeleteEquipment(removed[i].Value);

        acquireHammer = JsonData_Ack["acquire_hammer"].AsInt;
        acquireRunes = JsonData_Ack["acquire_rune"].AsInt;
        Singleton<AccountInfo>.instance.Account.Hammer = JsonData_Ack["hammer"].Value;
        Singleton<AccountInfo>.instance.Account.Runes = JsonData_Ack["rune"].Value;
        Succeed(result);
    }
}
