/*
 * Posts packet 93, copies the invite counts and the invite list from the reply into the account
 * record, then succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Utility;

public class WebProtocol_LoadKakaoInviteFriends : WebProtocol
{	// 93

	public WebProtocol_LoadKakaoInviteFriends()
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
            return false;

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type",
            "93"));

        StartCoroutine(httpPost(parameters, AckFriendGetInfo));

        return true;
    }


    private void AckFriendGetInfo(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        Singleton<AccountInfo>.instance.Account.InviteFriendStackCount = JsonData_Ack["account_invite_count"].AsInt; // 초대하기 보상 지급해야할 친구 수
        Singleton<AccountInfo>.instance.Account.InviteFriendCount = JsonData_Ack["invite_count"].AsInt; // 초대한 친구 수

        JSONNode inviteListArray = JsonData_Ack["invite_list"];

        // invite_list is read as a JSON object. When it is missing, is not an object or is empty,
        // no invite is set, but the counts above still apply.
        var json = inviteListArray.AsObject;
        if (json != null && json.Count > 0)
        {
            foreach (var pair in json.dict)
            {
                // Each key is passed to SetInviteFriend together with its value converted to a
                // string.
                Singleton<AccountInfo>.instance.Account.SetInviteFriend(pair.Key, (string)pair.Value);
            }
        }

        Succeed(result);
    }

} // WebProtocol_LoadKakaoInviteFriends
