/*
 * Replaces the game-type friends held in the AccountInfo singleton with the list the server
 * returns for packet type 238. Request sends only the packet type. When ErrorCode is zero,
 * Ack_FriendGetInfo first removes every friend whose Type is Game. It then adds one FriendInfo per
 * friends_info entry and stores friend_delete_count on the account before calling Succeed.
 * SetFriendInfo is public and static, so other replies carrying the same fields can fill a
 * FriendInfo with it.
 */
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
// 게임 친구 목록: AccountInfo 의 게임 친구를 서버 목록으로 바꾼다.
//---------------------------------------------------------------------//
public class WebProtocol_FriendGetInfo : WebProtocol
{
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("packet_type", "238"));

		StartCoroutine(httpPost(parameters, Ack_FriendGetInfo));
		return true;
	}

	void Ack_FriendGetInfo(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		// Keys are gathered first and removed in a second loop, because RemoveFriend may change
		// the collection that the foreach is enumerating.
		List<string> oldFriends = new List<string>();
		foreach (KeyValuePair<string, FriendInfo> pair in Singleton<AccountInfo>.instance.friends)
		{
			if (pair.Value.Type == FriendInfo.FriendType.Game)
				oldFriends.Add(pair.Key);
		}
		for (int i = 0; i < oldFriends.Count; ++i)
			Singleton<AccountInfo>.instance.RemoveFriend(oldFriends[i]);

		JSONNode friends = JsonData_Ack["friends_info"];
		for (int i = 0; i < friends.Count; ++i)
		{
			FriendInfo info = new FriendInfo();
			SetFriendInfo(info, friends[i]);
			// Type is set after SetFriendInfo, which does not touch it, so every added entry is
			// marked Game and the next refresh removes it again.
			info.Type = FriendInfo.FriendType.Game;
			Singleton<AccountInfo>.instance.AddFriend(info.UID, info);
		}

		Singleton<AccountInfo>.instance.Account.FriendDeleteCount = JsonData_Ack["friend_delete_count"].AsInt;

		Succeed(result);
	}

	// 친구 한 명의 정보 (친구 추천도 같은 모양으로 온다)
	public static void SetFriendInfo(FriendInfo info, JSONNode one)
	{
		info.UID = one["friendid"].Value;
		info.NickName = one["nickname"].Value;
		info.Level = one["level"].AsInt;
		info.LastHeartGiveTime = one["lastgive"].Value;
		info.HeroUID = one["hero_share_seq"].Value;
		info.HeroResIdx = one["hero_index"].AsInt;
		info.HeroGrade = one["grade"].AsInt;
		info.HeroLevel = one["hero_level"].AsInt;
		info.HeroTranscend = one["transcend"].AsInt;
		info.LastLoginTime = one["last_login_date"].Value;
		info.LastStoryTakeTime = one["laststory"].Value;
		info.LastRelicTakeTime = one["lastrelic"].Value;
		info.ArenaRank = (byte)one["champions_grade"].AsInt;

		// An empty or missing heart_recv_time becomes the string of
		// Utility.Game.DEFAULT_DATE_TIME, so LastHeartToSendTime is never left empty.
		if (string.IsNullOrEmpty(one["heart_recv_time"].Value))
			info.LastHeartToSendTime = Utility.Game.DEFAULT_DATE_TIME.ToString();
		else
			info.LastHeartToSendTime = one["heart_recv_time"].Value;

		info.HeroMedicineUseAtk = one["medicine_attack_use"].AsInt;
		info.HeroMedicineUseDef = one["medicine_defense_use"].AsInt;
		info.HeroMedicineUseHp = one["medicine_hp_use"].AsInt;
	}
}
