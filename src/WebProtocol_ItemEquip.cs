/*
 * Sends an equip request for either a piece of equipment or a badge to a hero, then mirrors the
 * server's answer into the local AccountInfo. Request picks the packet and the ack handler from
 * reqType. Each handler first runs the overridden Ack, which parses the reply into JsonData_Ack,
 * sets ErrorCode and records a FailedReason. Completed reads that Reason to show a localized
 * popup, so Ack must have run for the message to appear. The heroUID, itemUID and slotIndex
 * setters must be filled before Request.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_ItemEquip : WebProtocol
{
    public enum EReqType : int
    {
        Equipment = 0,
        Badge = 1,
    }

    /// <summary>
    /// Client-side reasons for a handled server error; Completed turns each non-None value into a
    /// message box.
    /// </summary>
    private enum FailedReason : int
    {
        None = 0,
        SameItemEquip = 1,
    }

    public EReqType reqType;

    private string HeroUID;
    /// <summary>
    /// Write-only setters; the values are read only when Request builds the parameters.
    /// </summary>
    public string heroUID { set { HeroUID = value; } }
    private string ItemUID;
    public string itemUID { set { ItemUID = value; } }
    private int SlotIndex;
    public int slotIndex { set { SlotIndex = value; } }

    private FailedReason Reason;

    protected override void Reset()
    {
        base.Reset();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
        switch (Reason)
        {
            case FailedReason.SameItemEquip:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorItemSameEquip"));
                break;
        }
    }


    /// <summary>
    /// Returns 0 on success, ErrorCode_CannotConnect on a transport error, the raw server code for
    /// unknown codes, and ErrorCode_HandledException for 826. Example: the server returns 826,
    /// Reason becomes SameItemEquip, ErrorCode is rewritten to ErrorCode_HandledException and
    /// Failed(result) is called.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        // Cleared first so a reason from an earlier reply cannot carry into this reply's popup.
        Reason = FailedReason.None;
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

            case 826:
                Reason = FailedReason.SameItemEquip;
                break; // 이미 장착한 아이템입니다.

            // Unknown codes fail with the code text and keep the raw code, leaving Reason at None
            // so no popup follows.
            default:
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }

        if (ErrorCode != 0)
        {
            ErrorCode = ErrorCode_HandledException;
            Failed(result);
        }

        return ErrorCode;
    }

    #region Request

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed)) return false;

        List<WebProtocol.Parameter> lst = new List<WebProtocol.Parameter>();

        // Equipment sends hero, item and slot with packet 23; Badge sends hero and the badge
        // index, taken from ItemUID, with packet 171.
        switch (reqType)
        {
            case EReqType.Equipment:
                lst.Add(new WebProtocol.Parameter("hero_seq", HeroUID));
                lst.Add(new WebProtocol.Parameter("item_seq", ItemUID));
                lst.Add(new WebProtocol.Parameter("slot", SlotIndex.ToString()));
                lst.Add(new WebProtocol.Parameter("packet_type", "23"));
                StartCoroutine(httpPost(lst, Ack_EquipEquipment));
                break;

            case EReqType.Badge:
                lst.Add(new WebProtocol.Parameter("hero_seq", HeroUID));
                lst.Add(new WebProtocol.Parameter("badge_index", ItemUID));
                lst.Add(new WebProtocol.Parameter("packet_type", "171"));
                StartCoroutine(httpPost(lst, Ack_EquipBadge));
                break;
        }
        return true;
    }

    private void Ack_EquipEquipment(bool bError, string result)
    {
        Ack(bError, result);
        // Any non-zero ErrorCode, including the handled 826 case, stops here without touching
        // local state.
        if(ErrorCode != 0)
            return;
        
        string heroSeq = JsonData_Ack["hero_seq"].Value;

        // The server reports "0" for an empty slot; it is stored as an empty string, so weapon_seq
        // "0" gives WeaponID "".
        string weaponSeq = JsonData_Ack["weapon_seq"].Value; if (weaponSeq == "0") weaponSeq = string.Empty;
        string armorSeq = JsonData_Ack["armor_seq"].Value; if (armorSeq == "0") armorSeq = string.Empty;
        string accessorySeq = JsonData_Ack["accessory_seq"].Value; if (accessorySeq == "0") accessorySeq = string.Empty;

        // All three slot IDs are overwritten from the reply, not just the slot that was requested.
        HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(heroSeq);
        hero.WeaponID = weaponSeq;
        hero.ArmorID = armorSeq;
        hero.AccessoryID = accessorySeq;

        EquipmentInfo equipment = Singleton<AccountInfo>.instance.GetEquipment(ItemUID);
        if(equipment != null)
            equipment.isEquip = 1;

        Succeed(result);
    }

    private void Ack_EquipBadge(bool bError, string result)
    {
        Ack(bError, result);
        if (ErrorCode != 0)
            return;

        // The hero and badge are looked up from the reply rather than the request fields, and the
        // badge is applied only when both are found.
        HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(JsonData_Ack["hero_seq"].Value);
        if (hero != null)
        {
            BadgeInfo badge = Singleton<AccountInfo>.instance.GetBadge(JsonData_Ack["equip_badge_index"].Value);
            if (badge != null)
                hero.SetEquip(badge);
        }

        Succeed(result);
    }

    #endregion // Request
}
