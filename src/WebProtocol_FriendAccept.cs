/*
 * Accepts a pending friend request for FriendUID. On success, the first friends_info entry is
 * merged into AccountInfo's friend list as a game friend. Story quest progress from the reply is
 * then queued and the quest-complete popup opened. Four known refusal codes instead set Reason,
 * which Completed turns into a localized message box. Reason is cleared by Reset and again at the
 * start of each Request.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
//친구 요청 수락
//---------------------------------------------------------------------//
public class WebProtocol_FriendAccept : WebProtocol
{
	private enum FailedReason
	{
		None = 0,
		FriendMax,					//  1082 친구 맥스
		HasFriend,					//  1083 
		TargetFriendMax,			//  1084 상대방이 친구 맥스
		TargetFriendWaitMax,		//  1085 상대방이 대기 맥스
	}


	/// <summary>
	/// Set by Ack and read by Completed, this is the only link between the reply code and the
	/// popup.
	/// </summary>
	private FailedReason Reason = FailedReason.None;

	public string FriendUID;

	protected override void Reset()
	{
		base.Reset();
		Reason = FailedReason.None;
	}

	public override bool Request(WebProtocol.OnAckDelegate InOnSucceed = null, WebProtocol.OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		// Cleared here as well as in Reset, so a refusal from an earlier accept is not shown
		// again.
		Reason = FailedReason.None;

		List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
		list.Add(new WebProtocol.Parameter("friend_seq", FriendUID));
		list.Add(new WebProtocol.Parameter("packet_type", 68.ToString()));
		base.StartCoroutine(base.httpPost(list, new WebProtocol.OnResultDelegate(this.AckAcceptFriend)));
		return true;
	}

	private void AckAcceptFriend(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			this.Succeed(result);
			return;
		}

		
		JSONNode owner_data = this.JsonData_Ack["friends_info"];
		// Only the first entry is applied; an empty list skips the friend update but still
		// processes quests.
		if (owner_data.Count > 0)
		{
			JSONNode one = owner_data[0];
			
			string friendUID = one["friendid"].Value;
			FriendInfo inInfo = Singleton<AccountInfo>.instance.FindFriend(friendUID);
			bool bNewFriend = false;
			// An existing entry is updated in place; a missing one is created and marked for
			// adding.
			if( inInfo == null )
			{
				bNewFriend = true;
				inInfo = new FriendInfo();
			}

			// A guild-type entry is also passed to AddFriend, after its type is switched to Game
			// below.
			if (inInfo.Type == FriendInfo.FriendType.Guild)
			{
				bNewFriend = true;
			}
			inInfo.UID = friendUID;
			inInfo.Type = FriendInfo.FriendType.Game;

			if( bNewFriend )
				Singleton<AccountInfo>.instance.AddFriend(friendUID, inInfo);
			
			inInfo.LastHeartGiveTime = one["lastgive"].Value;
			inInfo.NickName = one["nickname"].Value;
			inInfo.Level = one["level"].AsInt;
			inInfo.HeroUID = one["hero_share_seq"].Value;
			inInfo.HeroResIdx = one["hero_index"].AsInt;
			
			inInfo.HeroGrade = one["grade"].AsInt;
			inInfo.HeroLevel = one["hero_level"].AsInt;
			inInfo.HeroTranscend = one["transcend"].AsInt;
			
			inInfo.LastLoginTime = one["last_login_date"].Value;
			inInfo.LastStoryTakeTime = one["laststory"].Value;
			inInfo.LastRelicTakeTime = one["lastrelic"].Value;
			inInfo.ArenaRank = (byte)one["champions_grade"].AsInt;

			// An empty heart time is replaced with the default date string, so this field never
			// takes an empty value from the reply.
			if (string.IsNullOrEmpty(one["heart_recv_time"].Value))
				inInfo.LastHeartToSendTime = Utility.Game.DEFAULT_DATE_TIME.ToString();
			else
				inInfo.LastHeartToSendTime = one["heart_recv_time"].Value;

			inInfo.HeroMedicineUseAtk = one["medicine_attack_use"].AsInt;
			inInfo.HeroMedicineUseDef = one["medicine_defense_use"].AsInt;
			inInfo.HeroMedicineUseHp = one["medicine_hp_use"].AsInt;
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

		// The popup is opened even when no quest was queued here.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
		
		this.Succeed(result);
	}


	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			this.ErrorCode = WebProtocol.ErrorCode_CannotConnect;
			this.Failed(result);
			return WebProtocol.ErrorCode_CannotConnect;
		}

		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
			// Codes 0x43A to 0x43D are 1082 to 1085. Each sets its reason and then becomes
			// ErrorCode_HandledException, so AckAcceptFriend calls Succeed without parsing and
			// Completed shows the matching box; for example, 0x43C shows FriendErrorFull.
			case 0x0:	Reason = FailedReason.None;						break;
			case 0x43A:	Reason = FailedReason.FriendMax;				break;
			case 0x43B:	Reason = FailedReason.HasFriend;				break;
			case 0x43C:	Reason = FailedReason.TargetFriendMax;			break;
			case 0x43D:	Reason = FailedReason.TargetFriendWaitMax;		break;
			// Other codes go to Failed and keep their raw value.
			default:	Failed(this.ErrorCode.ToString());				return this.ErrorCode;
		}

		if (ErrorCode != 0x0)
		{
			ErrorCode = WebProtocol.ErrorCode_HandledException;
		}

		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch (Reason)
		{
			case FailedReason.FriendMax:		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorMyFull"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click"); break;
			case FailedReason.HasFriend:		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorMyFriend"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click"); break;
			case FailedReason.TargetFriendMax:	Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorFull"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click"); break;
			case FailedReason.TargetFriendWaitMax:	Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorFull2"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click"); break;
		}
	}
}
