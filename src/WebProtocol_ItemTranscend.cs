/*
 * Transcends one equipment item. Request posts packet 202 with targetItemSeq, and on success the
 * old item is deleted and replaced by the one in item_info. The overridden Ack maps code 1366 to
 * NoEnoughRunes, and Completed shows the matching message. After success targetItemSeq holds the
 * new item's UID, so a caller can read it from the same object.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class WebProtocol_ItemTranscend : WebProtocol
{
    private enum FailedReason : int
    {
        None = 0,
        NoEnoughRunes = 1,
    }

    private FailedReason Reason;

    public string targetItemSeq;

    protected override void Reset()
    {
        base.Reset();
        // Cleared here so Completed does not repeat a rune message from an earlier request.
        Reason = FailedReason.None;
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed)) return false;

        List<WebProtocol.Parameter> lst = new List<WebProtocol.Parameter>();
        lst.Add(new WebProtocol.Parameter("packet_type", "202"));
        lst.Add(new WebProtocol.Parameter("item_seq", targetItemSeq));

        StartCoroutine(httpPost(lst, AckTranscend_Item));

        return true;
    }

    private void AckTranscend_Item(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // Deleted before the new item is read, so the old item is removed even when no item_info
        // node is applied.
        Singleton<AccountInfo>.instance.DeleteEquipment(targetItemSeq);

        JSONNode equipmentInfo = JsonData_Ack["item_info"];
        if (equipmentInfo != null)
        {
            EquipmentInfo equip = new EquipmentInfo();
            equip.SetProperty(equipmentInfo);
            equip.SetOptionList(equipmentInfo);
            equip.bIsNew = true;
            // Overwrites the request field with the new UID, so a second Request on this object
            // would target the new item.
            targetItemSeq = equip.GetUID();

            Singleton<AccountInfo>.instance.AddEquipment(equip);
        }

        JSONNode paymentInfo = JsonData_Ack["payment"];
        if (paymentInfo != null)
        {
            // The rune count comes from the payment block's remain_amount whenever that node is
            // present.
            Singleton<AccountInfo>.instance.Account.Runes = paymentInfo["remain_amount"].Value;
        }

        Succeed(result);
    }

    /// <summary>
    /// Reason is cleared by Reset and on code 0, not at entry.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack);
        switch (ErrorCode)
        {
            case 0:
                Reason = FailedReason.None;
                break; // 성공

            case 1366:
                Reason = FailedReason.NoEnoughRunes;
                break; // 룬이 부족합니다

            default:
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }

        // Only 1366 reaches here with a non-zero value; it becomes ErrorCode_HandledException
        // without a Failed call.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
        switch (Reason)
        {
            case FailedReason.NoEnoughRunes:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemTranscendDesc2"));
                break;
        }
    }
}
