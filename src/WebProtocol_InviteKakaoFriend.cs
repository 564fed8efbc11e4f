/*
 * Sends an invitation for a friend identified by friendUserID using packet type 94. On success the
 * handler stores the returned invite counts and game key on the account. It then queues the story
 * quests, opens the quest-complete popup and calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 원정대 맺기 요청하기.
/// </summary>
public class WebProtocol_InviteKakaoFriend : WebProtocol
{
	/// <summary>
	/// Starts empty and can only be written; Request sends it as "friend_auth_seq".
	/// </summary>
	private string FriendUserID = string.Empty;
	public string friendUserID
	{
		set { FriendUserID = value; }
	}
	
	public WebProtocol_InviteKakaoFriend()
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
		// 패킷 송신 전 처리
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		// 보낼 인자 처리
		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("packet_type", "94"));
		parameters.Add(new Parameter("friend_auth_seq", FriendUserID));
		StartCoroutine(httpPost(parameters, AckFriendGetInfo));
		return true;
	}
	
	private void AckFriendGetInfo(bool bError, string result)
	{
		// A nonzero ErrorCode returns without updating the account or calling Succeed.
		Ack(bError, result);
		
		// 에러처리
		if(ErrorCode != 0) 
			return; // fail
		
		// data set
		Singleton<AccountInfo>.instance.Account.InviteFriendStackCount = JsonData_Ack["account_invite_count"].AsInt;
		// Both counters and the game key are overwritten with the server's values.
		Singleton<AccountInfo>.instance.Account.InviteFriendCount = JsonData_Ack["invite_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.Key = JsonData_Ack["game_key"].Value;
		
		// quest
		SimpleJSON.JSONNode _storyquestlist = JsonData_Ack["user_story_quest"];
		// Only "user_story_quest" is read here; each entry is queued as a StoryQuest.
		for (int i = 0; i < _storyquestlist.Count; ++i)
		{
			SimpleJSON.JSONNode _quest = _storyquestlist[i];
			
			PopupMessageBox_QuestComplete.QuestInfo tempQuest = new PopupMessageBox_QuestComplete.QuestInfo();
			tempQuest.QuestIdx = _quest["quest_index"].AsInt;
			tempQuest.QuestAction = _quest["quest_action"].AsInt;
			tempQuest.Qualification = _quest["qualification"].AsInt;
			tempQuest.QuestLevel = _quest["level"].AsInt;
			tempQuest.type = ResQuest.EQuestType.StoryQuest;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(tempQuest);
		}
		
		// Opened after every successful reply, whether or not any quest was queued.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
		
		Succeed(result);
	}
}
