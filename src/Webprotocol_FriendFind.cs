/*
 * Searches for players by the text the caller puts in SearchName, then rebuilds FindList from the
 * server's search_friend array, leaving out the player's own account, before calling Succeed.
 */
using System.Collections.Generic;
using SimpleJSON;
using Utility;

public class Webprotocol_FriendFind : WebProtocol {
	public string SearchName;
	public List<FriendInfo> FindList;

	public Webprotocol_FriendFind() : base() {

	}

	protected override void Reset() {
		base.Reset();
	}

	protected override void Completed(bool bError, string result) {
		base.Completed(bError, result);
	}

	public bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null) {
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<WebProtocol.Parameter>	protocols = new List<WebProtocol.Parameter>();
		protocols.Add(new WebProtocol.Parameter("search_text", SearchName));
		protocols.Add(new WebProtocol.Parameter("packet_type", "66"));

		StartCoroutine(httpPost(protocols, AckFindFriendInfo));
		return true;
	}

	/// <summary>
	/// On a nonzero ErrorCode it returns without Succeed, and FindList keeps its old entries.
	/// </summary>
	void AckFindFriendInfo(bool bError, string result) {
		base.Ack(bError, result);

		if (ErrorCode != 0) {
			return;
		}

		JSONNode jsonSearchList = JsonData_Ack["search_friend"];

		// The list is cleared in place rather than replaced, so callers holding the same list see
		// the new results.
		if (FindList != null) {
			FindList.Clear();
		}

		for (int i = 0 ; i < jsonSearchList.Count ; ++i) {
			JSONNode jsonFriend = jsonSearchList[i];
			string partnerAccountID = jsonFriend["user_seq"].Value;

			// The player's own account is skipped, so it never appears in its own search results.
			if (partnerAccountID == Singleton<AccountInfo>.instance.Account.UID)
				continue;

			FriendInfo friendInfo = new FriendInfo();
			friendInfo.UID = partnerAccountID;
			// The search result carries no heart-give time or hero UID, so both are set to empty
			// strings.
			friendInfo.LastHeartGiveTime = "";
			friendInfo.NickName = jsonFriend["nickname"].Value;
			friendInfo.Level = jsonFriend["level"].AsInt;
			friendInfo.HeroUID = "";
			friendInfo.LastLoginTime = jsonFriend["last_login_date"].Value;
			friendInfo.HeroResIdx = jsonFriend["hero_index"].AsInt;

			FindList.Add(friendInfo);
		}

		Succeed(result);
	}
}
