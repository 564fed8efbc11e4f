/*
 * Updates heart and reward times on friends already stored in AccountInfo. Request runs the base
 * check and returns true without posting anything. AckFriendGetTimeInfo reads friends_info, finds
 * each friend through FindKakaoFriend, overwrites three time strings and then succeeds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;


public class WebProtocol_LoadKakaoFriendsTime : WebProtocol
{

	public WebProtocol_LoadKakaoFriendsTime()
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

        return true;
    } // Request

    /// <summary>
    /// Scans AccountInfo.friends one entry at a time, matching on KakaoOrBand type and TypeUserID
    /// rather than on the dictionary key. Returns null when nothing matches or the dictionary is
    /// empty.
    /// </summary>
    private FriendInfo FindKakaoFriend(string userid)
    {
        if (Singleton<AccountInfo>.instance.friends.Count <= 0)
            return null;


        foreach (KeyValuePair<string, FriendInfo> pair in Singleton<AccountInfo>.instance.friends)
        {
            if (pair.Value.Type == FriendInfo.FriendType.KakaoOrBand && pair.Value.TypeUserID == userid)
                return pair.Value;
        }

        return null;
    }

    private void AckFriendGetTimeInfo(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        JSONNode JsonData_Array = JsonData_Ack["friends_info"];


        for (int i = 0; i < JsonData_Array.Count; ++i)
        {
            JSONNode data = JsonData_Array[i];
            string userID = data["friend_seq"].Value;

            FriendInfo friend = FindKakaoFriend(userID);
            // Entries for friends not stored locally are skipped rather than created.
            if (friend == null)
                continue;

            friend.LastHeartGiveTime = data["heart_use_time"].Value;				//마지막으로 하트를 보낸 시간
            friend.LastStoryTakeTime = data["story_use_time"].Value;		//마지막으로 스토리보상을 받은 시간
            friend.LastRelicTakeTime = data["relic_use_time"].Value;		//마지막으로 유품보상을 받은 시간

        } // for: 

        Succeed(result);
    } // AckFriendGetTimeInfo
} // WebProtocol_LoadKakaoFriendsTime
