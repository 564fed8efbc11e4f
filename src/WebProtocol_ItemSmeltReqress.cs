/*
 * Sends packet 138 for one item and writes the two stat values from the reply into the local
 * item's first two options. It uses the base Ack, which has no error popups. The item must already
 * be held locally and have at least two options for the values to apply.
 */
using UnityEngine;
using System.Collections.Generic;


public class WebProtocol_ItemSmeltReqress : WebProtocol
{
    private string ItemUID;
    public string itemUID { get { return ItemUID; } set { ItemUID = value; } }

    protected override void Reset()
    {
        base.Reset();
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed)) return false;

        List<WebProtocol.Parameter> lst = new List<WebProtocol.Parameter>();
        lst.Add(new WebProtocol.Parameter("packet_type", "138"));
        lst.Add(new WebProtocol.Parameter("item_seq", ItemUID));
        StartCoroutine(httpPost(lst, Ack_SmeltItemReqress));

        return true;
    }

    private void Ack_SmeltItemReqress(bool bError, string result)
    {
        base.Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        float[] values = new float[2];

        // These reply field names differ from the smelt reply: stat1_value and stat2_value.
        values[0] = JsonData_Ack["stat1_value"].AsFloat;
        values[1] = JsonData_Ack["stat2_value"].AsFloat;

        EquipmentInfo equipment = Singleton<AccountInfo>.instance.GetEquipment(ItemUID);

        if (equipment != null)
        {
            equipment.OptionList[0].Option_Value = values[0];
            equipment.OptionList[1].Option_Value = values[1];
        }

        Succeed(result);
    }
}
