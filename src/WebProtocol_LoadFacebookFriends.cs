/*
 * Loads the player's app friends from the FacebookHandler singleton in two stages. Request posts
 * packet 116 with every id from FBAppFriends as friend1..friendN, and its reply goes to
 * AckLoadFacebookFriend, which starts RecursiveRequest. RecursiveRequest walks userIds in windows
 * of RequestBlockSize and posts packet 117 for each window. Each reply reaches AckFriendGetInfo,
 * which updates or creates FriendInfo entries in AccountInfo and then asks for the next window.
 * iStart and iEnd carry the window between these callbacks, and Succeed is called once the window
 * runs past the end of userIds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using Utility;

public class WebProtocol_LoadFacebookFriends : WebProtocol
{

    private const int RequestBlockSize = 10;
    /// <summary>
    /// Half-open window [iStart, iEnd) into userIds for the block being fetched. Reset returns both
    /// to zero, so the first window starts at index 0.
    /// </summary>
    private int iStart;
    private int iEnd;

    public List<string> userIds = new List<string>();

	public WebProtocol_LoadFacebookFriends()
    {
        fWaitingIndicatorDelayTime = 0.0f;
    }


    protected override void Reset()
    {
        base.Reset();
        iStart = 0;
        iEnd = 0;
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
            "116"));

        // The list is rebuilt from the FBAppFriends keys on every request, so the 116 packet and
        // the later 117 blocks use the same ids in the same order.
        userIds.Clear();
        foreach (var pair in Singleton<FacebookHandler>.instance.FBAppFriends)
        {
            userIds.Add(pair.Key);
        }

        for (int i = 0; i < userIds.Count; ++i)
        {
            string key = "friend"+(i+1);
            parameters.Add(new Parameter(key,
                userIds[i]));

        }

	    StartCoroutine(httpPost(parameters, AckLoadFacebookFriend));

        return true;
    } // Request

    private void AckLoadFacebookFriend(bool bError, string result)
    {
        Ack(bError, result);

        // A nonzero ErrorCode ends the chain here: no block request is sent and Succeed is not
        // called.
        if (ErrorCode != 0)
            return;

        // With an empty userIds, RecursiveRequest returns false at once and the protocol succeeds
        // with a fixed message instead of the server reply.
        if (!RecursiveRequest())
        {
            Succeed("No Facebook Friends");
        }
    }

    public bool RecursiveRequest()
    {
        // Example with 23 ids: the windows are [0,10), [10,20) and [20,23). The next call sets
        // iStart to 23, which is not below 23, so it returns false.
        iStart = iEnd;
        iEnd = iStart + RequestBlockSize;

        if (iStart >= userIds.Count)
            return false;

        if (iEnd > userIds.Count)
            iEnd = userIds.Count;

        List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();
        parameters.Add(new WebProtocol.Parameter("packet_type",
            "117"));		//117

        int j = 1;
        for (int i = iStart; i < iEnd; ++i)
        {
            // Keys restart at friend1 in each block, so j counts inside the window while i indexes
            // userIds.
            string key_friendid = "friend" + j;
            j++;

            parameters.Add(new WebProtocol.Parameter(key_friendid,
                userIds[i]));

        }

        StartCoroutine(httpPost(parameters, AckFriendGetInfo));

        return true;
    }

    private void AckFriendGetInfo(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        JSONNode jsonArray = JsonData_Ack["friends_info"];


        for (int i = 0; i < jsonArray.Count; ++i)
        {
            JSONNode data = jsonArray[i];
            string userID = data["friendid"].Value;
            FriendInfo friend = Singleton<AccountInfo>.instance.FindFriend(userID);
            bool newbie = false; // 새로 생성된 친구인지
            // Friends already known to AccountInfo are updated in place. Only unknown ids get a
            // new FriendInfo, which is added at the end of the loop body.
            if (friend == null)
            {
                newbie = true;
                friend = new FriendInfo();
            }

            // A friend stored with the Guild type is overwritten as KakaoOrBand and is also passed
            // to AddFriend.
            if (friend.Type == FriendInfo.FriendType.Guild) //길드친구 덮어씌어지는 문제로 임시로 추가
                newbie = true;

            friend.Type = FriendInfo.FriendType.KakaoOrBand; //페이스북
            friend.TypeUserID = data["auth_seq"].Value;
            friend.UID = userID;
            friend.NickName = data["nickname"].Value;
            friend.Level = data["level"].AsInt;
            friend.LastLoginTime = data["last_login_date"].Value;

            friend.HeroResIdx = data["hero_index"].AsInt;
            friend.HeroUID = data["hero_seq"].Value;
            friend.HeroLevel = data["hero_level"].AsInt;
            friend.HeroGrade = data["grade"].AsInt;
            friend.HeroEnchant = data["enchant"].AsInt;
            friend.HeroTranscend = data["transcend"].AsInt;

            // An empty heart_recv_time falls back to the string form of DEFAULT_DATE_TIME, so
            // LastHeartToSendTime is not left empty.
            if (string.IsNullOrEmpty(data["heart_recv_time"].Value))
                friend.LastHeartToSendTime = Utility.Game.DEFAULT_DATE_TIME.ToString();
            else
                friend.LastHeartToSendTime = data["heart_recv_time"].Value;

            friend.LastHeartGiveTime = data["heart_use_time"].Value;
            friend.LastStoryTakeTime = data["story_use_time"].Value;
            friend.LastRelicTakeTime = data["relic_use_time"].Value;

            friend.ArenaRank = (byte)data["champions_grade"].AsInt;   
            if (newbie)
                Singleton<AccountInfo>.instance.AddFriend(userID, friend);
        }

        // Each reply triggers the next block. Only the reply to the last block reaches Succeed,
        // with that block's raw result.
        if (!RecursiveRequest())
        {
            Succeed(result);
        }
    }
}
