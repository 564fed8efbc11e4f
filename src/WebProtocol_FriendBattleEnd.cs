/*
 * Reports the result of a battle against a friend. Request posts the friend, the result text and
 * the friend type. On a zero error code, Ack_FriendBattleEnd clears the taken friend, adds a
 * friend-battle key up to a cap of 50 and syncs the account level. It also stamps the friend's
 * last heart time with the server clock and queues both general and story quest progress into the
 * quest-complete popup before calling Succeed.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using Utility;
//---------------------------------------------------------------------//
// 친구 대전 끝 요청
//---------------------------------------------------------------------//
public class WebProtocol_FriendBattleEnd : WebProtocol
{
	//---------------------------------------------------------------------//
	string BattleResult;
	string FriendUID;
	public FriendInfo.FriendType type;

	public string battleResult
	{
		get { return BattleResult; }
		set { BattleResult = value; }
	}

	public string friendUID
	{
		get { return FriendUID; }
		set { FriendUID = value; }
	}

	//---------------------------------------------------------------------//
	// Web Connect 초기화
	//---------------------------------------------------------------------//
	protected override void Reset()
	{
		base.Reset();
	}

	//---------------------------------------------------------------------//
	// 네트워크 쓰기 완료
	//---------------------------------------------------------------------//
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
		list.Add(new WebProtocol.Parameter("friend_seq", FriendUID));
		list.Add(new WebProtocol.Parameter("battle_result", BattleResult));
		list.Add(new WebProtocol.Parameter("friend_type", ((int)type).ToString()));
		list.Add(new WebProtocol.Parameter("packet_type", 64.ToString()));
		base.StartCoroutine(base.httpPost(list, new WebProtocol.OnResultDelegate(this.Ack_FriendBattleEnd)));
		return true;
	}

	private void Ack_FriendBattleEnd(bool bError, string result)
	{
		// This uses the base Ack, since this class does not override it.
		base.Ack(bError, result);
		if (this.ErrorCode != 0)
		{
			return;
		}

		Singleton<AccountInfo>.instance.ClearTakeFriend();

		// The key count is capped at 50: a count of 49 becomes 50, while 50 stays 50.
		if (Singleton<AccountInfo>.instance.Account.FriendBattleKey < 50)
			++Singleton<AccountInfo>.instance.Account.FriendBattleKey;

		Singleton<AccountInfo>.instance.CheckAccountLevelUP_SyncKey(this.JsonData_Ack);

		FriendInfo f = Singleton<AccountInfo>.instance.FindFriend(this.FriendUID);
		if (f != null)
		{
			// The time is stored as text in yyyy-MM-dd HH:mm:ss form; a friend UID that is not
			// found changes nothing.
			f.LastHeartGiveTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
		}

		// Quest Progress
		JSONNode userQ = this.JsonData_Ack["user_quest"];
		// General quests carry only index and qualification; the story loop below also fills
		// action, level and type.
		for (int i = 0; i < userQ.Count; ++i)
		{
			JSONNode q = userQ[i];
			PopupMessageBox_QuestComplete.QuestInfo questInfo;
			questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			questInfo.QuestIdx = q["quest_index"].AsInt;
			questInfo.Qualification = q["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questInfo);
		}

		// Map Quest Progress - Story
		JSONNode mapQ = this.JsonData_Ack["user_story_quest"];
		for (int i = 0; i < mapQ.Count; ++i)
		{
			JSONNode q = mapQ[i];
			PopupMessageBox_QuestComplete.QuestInfo questInfo;
			questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			questInfo.QuestIdx = q["quest_index"].AsInt;
			questInfo.QuestAction = q["quest_action"].AsInt;
			questInfo.Qualification = q["qualification"].AsInt;
			questInfo.QuestLevel = q["level"].AsInt;
			questInfo.type = ResQuest.EQuestType.StoryQuest;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questInfo);
		}

		Succeed(result);
	}
}
