/*
 * Sends a heart to either a friend or a mentee with packet type 242; the last AddData call decides
 * which. Each AddData overload sets its own target and nulls the other, so AddData must be called
 * before Request. On success, the reply's lastgive time is written onto that target and the
 * account's heart value is replaced.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 친구(또는 멘티)에게 하트 보내기: 하루에 한 번. 보낸 시각을 그 정보에 적는다.
//---------------------------------------------------------------------//
public class WebProtocol_FriendSendHeart : WebProtocol
{
	FriendInfo TargetFriend;
	MenteeInfo TargetMentee;

	public void AddData(FriendInfo info)
	{
		TargetFriend = info;
		TargetMentee = null;
	}

	public void AddData(MenteeInfo info)
	{
		TargetMentee = info;
		TargetFriend = null;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("friend_seq", TargetMentee != null ? TargetMentee.UID : TargetFriend.UID));
		// friend_type tells the server what kind of target friend_seq names: 1 for a mentee, 0 for
		// a friend.
		parameters.Add(new Parameter("friend_type", TargetMentee != null ? "1" : "0"));
		parameters.Add(new Parameter("packet_type", "242"));

		StartCoroutine(httpPost(parameters, Ack_SendHeart));
		return true;
	}

	void Ack_SendHeart(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		string giveTime = JsonData_Ack["lastgive"].Value;
		if (TargetMentee != null)
			TargetMentee.LastHeartGiveTime = giveTime;
		else
			TargetFriend.LastHeartGiveTime = giveTime;

		Singleton<AccountInfo>.instance.Account.Heart = JsonData_Ack["heart"].Value;

		Succeed(result);
	}
}
