/*
 * Fetches recommended friends for packet type 239 and writes them into FindList, which the caller
 * may hand in beforehand. When ErrorCode is zero, the list is created if null and then cleared. It
 * is filled through WebProtocol_FriendGetInfo.SetFriendInfo, and nothing is written to
 * AccountInfo.
 */
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
// 추천 친구 목록: 호출한 쪽이 넘겨 준 FindList 를 채운다.
//---------------------------------------------------------------------//
public class WebProtocol_FriendRecomend : WebProtocol
{
	public List<FriendInfo> FindList;

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("packet_type", "239"));

		StartCoroutine(httpPost(parameters, Ack_FriendRecomend));
		return true;
	}

	void Ack_FriendRecomend(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		if (FindList == null)
			FindList = new List<FriendInfo>();
		FindList.Clear();

		JSONNode friends = JsonData_Ack["friends_info"];
		for (int i = 0; i < friends.Count; ++i)
		{
			FriendInfo info = new FriendInfo();
			WebProtocol_FriendGetInfo.SetFriendInfo(info, friends[i]);
			// An entry whose UID equals the player's own account UID is skipped, so the player
			// never appears in their own recommendations.
			if (info.UID == Singleton<AccountInfo>.instance.Account.UID)
				continue;

			FindList.Add(info);
		}

		Succeed(result);
	}
}
