/*
 * Fetches pending friend requests with packet type 86 and appends each one as a FriendInfo to
 * WaitList. On a nonzero ErrorCode the callback returns before touching the list or calling
 * Succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_FriendWaitList : WebProtocol
{
	/// <summary>
	/// Nothing in this class creates this list. The caller must assign it before the reply arrives,
	/// and entries are appended to whatever it already holds.
	/// </summary>
	public List<FriendInfo> WaitList;

	protected override void Reset ()
	{
		base.Reset ();
	}
	protected override void Completed (bool bError, string result)
	{
		base.Completed (bError, result);
	}

	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request (InOnSucceed, InOnFailed) == false)
			return false;

		List<Parameter>	param = new List<Parameter> ();
		param.Add (new Parameter ("packet_type", "86"));				/// 프로토콜별로 바뀜.

		StartCoroutine (httpPost (param, AckGetFriendWaitList));
		return true;
	}

	void AckGetFriendWaitList(bool bError, string result)
	{
		Ack (bError, result);
		if (ErrorCode != 0)
			return;

		var aNode = JsonData_Ack ["friend_request"];
		for (int i = 0; i < aNode.Count; ++i) {
			JSONNode	fNode = aNode [i];

			FriendInfo	fInfo = new FriendInfo ();
			fInfo.UID					= fNode ["accountid"].Value;
			// The request reply carries no heart time or hero UID, so both stay empty. Only
			// hero_index identifies the hero.
			fInfo.LastHeartGiveTime 	= string.Empty;				//! 하트 준시간
			fInfo.NickName 				= fNode ["nickname"].Value;
			fInfo.Level 				= fNode ["level"].AsInt;
			fInfo.HeroUID 				= string.Empty;				//! 히어로 번호
			fInfo.LastLoginTime			= fNode ["last_login_date"].Value;
			fInfo.HeroResIdx			= fNode ["hero_index"].AsInt;

			WaitList.Add (fInfo);
		}

		Succeed (result);
	}
}
