/*
 * Asks the server for a generated nickname and stores it in Nickname. Request posts only the
 * packet type. AckAutoNickname runs the base Ack and, if the code is OK, copies the reply's name
 * field before calling Succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
/// <summary>
/// 자동 닉네임
/// </summary>
public class WebProtocol_NicknameAuto : WebProtocol
{
    public string Nickname;

    public WebProtocol_NicknameAuto()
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
        // 부모 호출.
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> listParameter = new List<Parameter>();
        listParameter.Add(new Parameter("packet_type", "160"));

        StartCoroutine(httpPost(listParameter, AckAutoNickname));

        return true;
    }

    void AckAutoNickname(bool bError, string result)
    {
        // This class does not override Ack, so the base version classifies the reply. On a non-OK
        // code, Nickname keeps its earlier value.
        base.Ack(bError, result);

        if (ErrorCode != ErrorCode_Ok)
        {
            Succeed(result);
            return;
        }

        Nickname = JsonData_Ack["name"].Value;
        
        Succeed(result);
    }
}
