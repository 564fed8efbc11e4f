/*
 * Posts packet 114 and applies the lobby reply, then succeeds. It stores the new-message value and
 * the VIP megaphone count, and sets the guild war reservation flag on the account.
 */
using System.Collections.Generic;
using SimpleJSON;
using Utility;

public class WebProtocol_MainLobbyCall : WebProtocol
{	//114

    public int MsgNewValue = 0;
    private int updateMegaphoneCount = 0;
    /// <summary>
    /// Exposes the last megaphone count. Reset clears MsgNewValue but leaves this value as it was.
    /// </summary>
    public int VIPMegaphoneCount { get { return updateMegaphoneCount; } }

    public WebProtocol_MainLobbyCall()
    {
    }

    protected override void Reset()
    {
        base.Reset();
        MsgNewValue = 0;
    }


    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (base.Request(InOnSucceed, InOnFailed) == false)
            return false;

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type",
            "114"));

        StartCoroutine(httpPost(parameters, AckMainLobbyCall));

        return true;
    } // Request

    private void AckMainLobbyCall(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        //Result json 에 들어있는 내용을 받아 옵니다. =========================================
        MsgNewValue = JsonData_Ack["message_new_value"].AsInt;
        updateMegaphoneCount = JsonData_Ack["updated_megaphone_count"].AsInt;
        // A nonzero count is written to buff slot 3 in AccountInfo and a confirmation box is
        // shown. A zero count leaves the buff untouched.
        if (updateMegaphoneCount != 0)
        {
            Singleton<AccountInfo>.instance.gBuffArray[3].count = updateMegaphoneCount;
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoticeVIPMegaPhone"),
                                                                null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }

        // 길드전 예약 확인
        if (JsonData_Ack["b_guildwar_request"] != null)
        {
            // bGuildVSJoin is true only when b_guildwar_request is 1. A missing key or any other
            // value sets it to false.
            if (JsonData_Ack["b_guildwar_request"].AsInt == 1)
                Singleton<AccountInfo>.instance.Account.bGuildVSJoin = true;
            else
                Singleton<AccountInfo>.instance.Account.bGuildVSJoin = false;
        }
        else
        {
            Singleton<AccountInfo>.instance.Account.bGuildVSJoin = false;
        }

        Succeed(result);
    } // AckMainLobbyCall

} // WebProtocol_MainLobbyCall
