/*
 * Client-side request objects for the antique (relic) mode and the arena end, each a WebProtocol
 * subclass that builds form parameters with a numeric packet_type, posts them through httpPost in
 * a coroutine and parses the JSON reply in a private callback. Each callback runs Ack first, which
 * sets ErrorCode and JsonData_Ack, and reads the reply only when ErrorCode is 0. Replies are
 * written into shared singletons such as AccountInfo, HeavenHellBuffManager, GameRewardItem and
 * the quest-complete popup. The friend-info request fills AccountInfo.battleFriends, and the start
 * request reads those entries back when it builds its own form. Some classes turn chosen server
 * error codes into a handled state, and their Completed override then shows a localized popup.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Utility;

/// <summary>
/// Fetches battle heroes for up to two chosen friends and rebuilds AccountInfo.battleFriends and
/// the heaven/hell buffs from the reply.
/// </summary>
public class WebProtocol_AntiqueFriendInfo : WebProtocol
{
	public enum FailedReason
	{
		None = 0,
		FailedEnterMap = 1,
	}

	/// <summary>
	/// Set during Ack and read in Completed to pick the popup; Ack sets it back to None at the
	/// start of every response.
	/// </summary>
	private FailedReason Reason;

	/// <summary>
	/// Two friend slots; either may be empty, and the reply is paired with the non-empty ones in
	/// order.
	/// </summary>
	public string[] FriendUID = new string[2]
	{
		string.Empty,
		string.Empty
	};

	public WebProtocol_AntiqueFriendInfo()
	{
	}

	/// <summary>
	/// The popup is chosen from Reason, which Ack set for this response; with None no popup is
	/// shown.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		switch (Reason)
		{
		case FailedReason.FailedEnterMap:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorAntiqueFailedMap"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}

	/// <summary>
	/// Error code 1119 becomes a handled case: Reason is recorded and ErrorCode is replaced with
	/// ErrorCode_HandledException. Any other nonzero code goes to Failed and is returned unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		Reason = FailedReason.None;
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		// Parses the body into JsonData_Ack and returns the server result code.
		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
		case 0:
			Reason = FailedReason.None;
			break;
		case 1119:
			Reason = FailedReason.FailedEnterMap;
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		return ErrorCode;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<Parameter> formData = new List<Parameter>
		{
			new Parameter("packet_type", 122.ToString()),
			new Parameter("friend_seq1", FriendUID[0]),
			new Parameter("friend_seq2", FriendUID[1])
		};
		StartCoroutine(httpPost(formData, AckAntiqueFriendInfo));
		return true;
	}

	/// <summary>
	/// A handled error is passed to Succeed without touching account state. Other nonzero codes
	/// return here because Ack has already called Failed.
	/// </summary>
	private void AckAntiqueFriendInfo(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			if (ErrorCode == ErrorCode_HandledException)
			{
				Succeed(result);
			}
			return;
		}
		// Cleared first so the list holds only this reply's friends.
		Singleton<AccountInfo>.instance.battleFriends.Clear();
		JSONNode jsonData = JsonData_Ack["friend_hero_list"];
		int num = 0;
		// Compacts FriendUID so that reply entries pair with filled slots in order. For example,
		// FriendUID {"", "B"} gives array {"B", ""}; hero entry 0 is paired with B and entry 1 is
		// skipped.
		string[] array = new string[2]
		{
			string.Empty,
			string.Empty
		};
		for (int i = 0; i < FriendUID.Length; i++)
		{
			if (!string.IsNullOrEmpty(FriendUID[i]))
			{
				array[num++] = FriendUID[i];
			}
		}
		for (int j = 0; j < jsonData.Count; j++)
		{
			if (string.IsNullOrEmpty(array[j]))
			{
				continue;
			}
			// If the constructor leaves heroInfo null, a fresh HeroInfo is created so the field
			// writes below have a target.
			FriendBattleInfo friendBattleInfo = new FriendBattleInfo(array[j]);
			if (friendBattleInfo.heroInfo == null)
			{
				friendBattleInfo.heroInfo = new HeroInfo();
			}
			JSONNode jsonData2 = jsonData[j];
			friendBattleInfo.heroInfo.UID = jsonData2["hero_seq"].Value;
			friendBattleInfo.heroInfo.ResID = jsonData2["hero_index"].AsInt;
			friendBattleInfo.heroInfo.Type = jsonData2["type"].Value;
			friendBattleInfo.heroInfo.Level = jsonData2["level"].AsFloat;
			friendBattleInfo.heroInfo.Enchant = jsonData2["enchant"].AsFloat;
			friendBattleInfo.heroInfo.Transcend = jsonData2["transcend"].AsFloat;
			friendBattleInfo.heroInfo.WeaponID = jsonData2["weapon_seq"].Value;
			friendBattleInfo.heroInfo.ArmorID = jsonData2["armor_seq"].Value;
			friendBattleInfo.heroInfo.AccessoryID = jsonData2["accessory_seq"].Value;
			friendBattleInfo.heroInfo.MakeTime = jsonData2["make_time"].Value;
			friendBattleInfo.heroInfo.Grade = jsonData2["grade"].AsFloat;
			friendBattleInfo.heroInfo.TreeSkillIndex = jsonData2["skill_index"].AsFloat;
			friendBattleInfo.heroInfo.TreeSkillIndex_Raid = jsonData2["skill_index_2"].AsFloat;
			friendBattleInfo.heroInfo.MedicineUseAtk = jsonData2["medicine_attack_use"].AsFloat;
			friendBattleInfo.heroInfo.MedicineUseDef = jsonData2["medicine_defense_use"].AsFloat;
			friendBattleInfo.heroInfo.MedicineUseHp = jsonData2["medicine_hp_use"].AsFloat;
			friendBattleInfo.heroInfo.SetExtraInfo(jsonData2);
			// Each item is given to the slot whose ID on heroInfo matches its UID; items that
			// match no slot are dropped.
			JSONNode jsonData3 = jsonData2["item_list"];
			for (int k = 0; k < jsonData3.Count; k++)
			{
				JSONNode jsonData4 = jsonData3[k];
				EquipmentInfo equipmentInfo = new EquipmentInfo();
				equipmentInfo.SetProperty(jsonData4);
				equipmentInfo.SetOptionList(jsonData4);
				if (friendBattleInfo.heroInfo.WeaponID == equipmentInfo.UID)
				{
					friendBattleInfo.WeaponInfo = equipmentInfo;
				}
				else if (friendBattleInfo.heroInfo.ArmorID == equipmentInfo.UID)
				{
					friendBattleInfo.ArmorInfo = equipmentInfo;
				}
				else if (friendBattleInfo.heroInfo.AccessoryID == equipmentInfo.UID)
				{
					friendBattleInfo.AccessoryInfo = equipmentInfo;
				}
			}
			// Badges are placed the same way, by comparing the badge UID with each badge ID held
			// on heroInfo. The slot type comes from badge_type.
			JSONNode jsonData5 = jsonData2["badge_list"];
			for (int l = 0; l < jsonData5.Count; l++)
			{
				JSONNode jsonData6 = jsonData5[l];
				BadgeInfo badgeInfo = new BadgeInfo();
				badgeInfo.SetProperty(jsonData6);
				badgeInfo.SetEquipSlot(jsonData6["badge_type"].AsInt);
				badgeInfo.SetOptionList(jsonData6);
				if (friendBattleInfo.heroInfo.GuardianBadgeID == badgeInfo.UID)
				{
					friendBattleInfo.GuardianBadge = badgeInfo;
				}
				else if (friendBattleInfo.heroInfo.ChampionBadgeID == badgeInfo.UID)
				{
					friendBattleInfo.ChampionBadge = badgeInfo;
				}
				else if (friendBattleInfo.heroInfo.MagicalpowersBadgeID == badgeInfo.UID)
				{
					friendBattleInfo.MagicalpowersBadge = badgeInfo;
				}
				else if (friendBattleInfo.heroInfo.CureBadgeID == badgeInfo.UID)
				{
					friendBattleInfo.CureBadge = badgeInfo;
				}
				else if (friendBattleInfo.heroInfo.HeavenBadgeID == badgeInfo.UID)
				{
					friendBattleInfo.HeavenBadge = badgeInfo;
				}
				else if (friendBattleInfo.heroInfo.HellBadgeID == badgeInfo.UID)
				{
					friendBattleInfo.HellBadge = badgeInfo;
				}
			}
			Singleton<AccountInfo>.instance.battleFriends.Add(friendBattleInfo);
		}
		// Buffs are rebuilt from scratch. Each entry's user_seq is matched against a friend UID,
		// and the buff is stored under that friend's hero UID with its slot and buff index.
		HeavenHellBuffManager.Clear();
		JSONNode jsonData7 = JsonData_Ack["target_buff_info"];
		for (int m = 0; m < jsonData7.Count; m++)
		{
			JSONNode jsonData8 = jsonData7[m];
			if (jsonData8 == null)
			{
				continue;
			}
			string value = jsonData8["user_seq"].Value;
			int asInt = jsonData8["buff_index"].AsInt;
			int asInt2 = jsonData8["slot"].AsInt;
			for (int n = 0; n < Singleton<AccountInfo>.instance.battleFriends.Count; n++)
			{
				if (Singleton<AccountInfo>.instance.battleFriends[n] != null && string.Equals(value, Singleton<AccountInfo>.instance.battleFriends[n].FriendUID))
				{
					HeavenHellBuffManager.AddBuff(Singleton<AccountInfo>.instance.battleFriends[n].heroInfo.UID, asInt2, asInt);
				}
			}
		}
		Succeed(result);
	}
}

/// <summary>
/// Sends the revive packet and updates the account gem count from the reply's crystal value.
/// </summary>
public class WebProtocol_AntiqueRevive : WebProtocol
{
	public WebProtocol_AntiqueRevive()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<Parameter> formData = new List<Parameter>
		{
			new Parameter("packet_type", 128.ToString())
		};
		StartCoroutine(httpPost(formData, AckAntiqueRevive));
		return true;
	}

	private void AckAntiqueRevive(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
		Succeed(result);
	}
}

/// <summary>
/// Sends a skill rollback for hInfo and writes the server's returned skill index back into the tree
/// that SkillType selects.
/// </summary>
public class WebProtocol_AntiqueRollbackSkill : WebProtocol
{
	public HeroInfo hInfo;

	public int SkillIndex;

	public int SkillType;

	public WebProtocol_AntiqueRollbackSkill()
	{
	}

	/// <summary>
	/// Clears any reward state left in GameRewardItem before a new request starts.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
		GameRewardItem.instance.Reset();
	}

	/// <summary>
	/// The inputs are cleared after every completion, so callers must set hInfo, SkillIndex and
	/// SkillType again before each Request.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		hInfo = null;
		SkillIndex = 0;
		SkillType = 0;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// Without a hero the request is refused before base.Request is reached, so no request
		// state is set up.
		if (hInfo == null)
		{
			return false;
		}
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<Parameter> formData = new List<Parameter>
		{
			new Parameter("hero_seq", hInfo.UID),
			new Parameter("skill_index", SkillIndex.ToString()),
			new Parameter("skill_type", SkillType.ToString()),
			new Parameter("packet_type", 146.ToString())
		};
		StartCoroutine(httpPost(formData, AckAntiqueRevive));
		return true;
	}

	private void AckAntiqueRevive(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		// World builds receive the charged cost as reward data through GameRewardItem and reset it
		// straight after. Other builds overwrite gem and gold directly.
		if (Launch.LaunchConfig.IsWorldVersion())
		{
			JSONNode jsonData = JsonData_Ack["pay_charge_fee"];
			if (jsonData != null)
			{
				GameRewardItem.instance.RecvRewardItem(jsonData, null);
				GameRewardItem.instance.Reset();
			}
		}
		else
		{
			Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
			Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;
		}
		// The server's skill_index replaces the value that was sent. SkillType 0 targets
		// TreeSkillIndex and any other value targets TreeSkillIndex_Raid.
		SkillIndex = JsonData_Ack["skill_index"].AsInt;
		if (SkillType == 0)
		{
			hInfo.TreeSkillIndex = SkillIndex;
		}
		else
		{
			hInfo.TreeSkillIndex_Raid = SkillIndex;
		}
		Succeed(result);
	}
}

/// <summary>
/// Requests a skill enchant for the hero HeroSeq and copies the resulting skill indices, points and
/// relic counters into account state. It then queues and opens any quest completions.
/// </summary>
public class WebProtocol_AntiqueSkillEnchant : WebProtocol
{
	/// <summary>
	/// True only when the reply's is_success equals 1; any other value, or a missing key, leaves it
	/// false.
	/// </summary>
	public bool bIsSuccess;

	public string SkillIndex;

	public string HeroSeq;

	public string SkillType;

	public WebProtocol_AntiqueSkillEnchant()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	/// <summary>
	/// SkillIndex, HeroSeq and SkillType are sent exactly as the caller set them, with no checks.
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<Parameter> formData = new List<Parameter>
		{
			new Parameter("hero_seq", HeroSeq),
			new Parameter("skill_index", SkillIndex),
			new Parameter("skill_type", SkillType),
			new Parameter("packet_type", 126.ToString())
		};
		StartCoroutine(httpPost(formData, AckSkillEnchant));
		return true;
	}

	private void AckSkillEnchant(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		bIsSuccess = JsonData_Ack["is_success"].AsInt == 1;
		// The hero is looked up by the same HeroSeq that was sent, and both the normal and raid
		// skill trees are updated from one reply.
		HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(HeroSeq);
		hero.TreeSkillIndex = JsonData_Ack["skill_index"].AsFloat;
		hero.TreeSkillPoint = JsonData_Ack["skill_point"].AsInt;
		hero.TreeSkillIndex_Raid = JsonData_Ack["skill_index_2"].AsFloat;
		hero.TreeSkillPoint_Raid = JsonData_Ack["skill_point_2"].AsInt;
		Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num = JsonData_Ack["refresh_relic_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = JsonData_Ack["refresh_powder_count"].AsInt;
		// Quest entries from both lists are queued on the popup, and OpenMessageBox is called once
		// after all of them are added.
		JSONNode jsonData = JsonData_Ack["user_quest"];
		if (jsonData != null)
		{
			for (int i = 0; i < jsonData.Count; i++)
			{
				JSONNode jsonData2 = jsonData[i];
				PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo
				{
					QuestIdx = jsonData2["quest_index"].AsInt,
					Qualification = jsonData2["qualification"].AsInt
				};
				Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
			}
		}
		JSONNode jsonData3 = JsonData_Ack["user_story_quest"];
		for (int j = 0; j < jsonData3.Count; j++)
		{
			JSONNode jsonData4 = jsonData3[j];
			PopupMessageBox_QuestComplete.QuestInfo info2 = new PopupMessageBox_QuestComplete.QuestInfo
			{
				QuestIdx = jsonData4["quest_index"].AsInt,
				QuestAction = jsonData4["quest_action"].AsInt,
				Qualification = jsonData4["qualification"].AsInt,
				QuestLevel = jsonData4["level"].AsInt,
				type = ResQuest.EQuestType.StoryQuest
			};
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info2);
		}
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
		Succeed(result);
	}
}

/// <summary>
/// Starts an antique run on the current map with the selected hero, the current battle friends and
/// two selected skills. On success it records the ticket count and friend use time and resyncs
/// server time.
/// </summary>
public class WebProtocol_AntiqueStart : WebProtocol
{
	private enum FailedReason
	{
		None = 0,
		FriendCool = 1,
		CantOpen = 2,
		LowEnterCount = 3,
	}

	private FailedReason Reason;

	/// <summary>
	/// Holds -1 until Request runs, and Reset sets it back to -1.
	/// </summary>
	public int OldMapStep = -1;

	public WebProtocol_AntiqueStart()
	{
	}

	protected override void Reset()
	{
		base.Reset();
		OldMapStep = -1;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		switch (Reason)
		{
		case FailedReason.FriendCool:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendCool"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		case FailedReason.LowEnterCount:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ArenaLowCount"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}

	/// <summary>
	/// Codes 875, 877 and 869 mean friend cooldown and 1153 means low entry count. 1119 is handled
	/// without a popup, and other nonzero codes fail. Every handled code becomes
	/// ErrorCode_HandledException.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		Reason = FailedReason.None;
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
		case 0:
			Reason = FailedReason.None;
			break;
		case 875:
		case 877:
		case 869:
			Reason = FailedReason.FriendCool;
			break;
		case 1153:
			Reason = FailedReason.LowEnterCount;
			break;
		case 1119:
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		return ErrorCode;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		ResMap mapInfo = SceneController.GetMapInfo();
		// Map index offset from 5001; for example, index 5003 gives 2.
		OldMapStep = mapInfo.Index - 5001;
		List<Parameter> list = new List<Parameter>();
		list.Add(new Parameter("enter_stage", mapInfo.Index.ToString()));
		list.Add(new Parameter("hero_seq", Singleton<AccountInfo>.instance.antiqueSelHeroUID));
		List<Parameter> formData = list;
		// Parameter numbers follow the position in battleFriends. A friend that FindFriend cannot
		// resolve is left out, so the numbers can have a gap; for example, only friend_seq2 may be
		// sent.
		for (int i = 0; i < Singleton<AccountInfo>.instance.battleFriends.Count; i++)
		{
			FriendInfo friendInfo = Singleton<AccountInfo>.instance.FindFriend(Singleton<AccountInfo>.instance.battleFriends[i].FriendUID);
			if (friendInfo != null)
			{
				formData.Add(new Parameter($"friend_seq{i + 1}", friendInfo.UID));
				int num = (int)friendInfo.Type;
				formData.Add(new Parameter($"friend_type{i + 1}", num.ToString()));
				formData.Add(new Parameter($"friend_auth_seq{i + 1}", friendInfo.TypeUserID));
			}
		}
		// The selected skill indices are stored encrypted and are decrypted with AES.AESDecrypt128
		// just before they are sent.
		formData.Add(new Parameter("skill_index1", AES.AESDecrypt128(PopupUI_AntiqueSelectParty.SelectedSkillIndex[0])));
		formData.Add(new Parameter("skill_index2", AES.AESDecrypt128(PopupUI_AntiqueSelectParty.SelectedSkillIndex[1])));
		formData.Add(new Parameter("packet_type", 123.ToString()));
		StartCoroutine(httpPost(formData, AncAntiqueStart));
		return true;
	}

	private void AncAntiqueStart(bool bError, string result)
	{
		// Handled errors go to Succeed, so a success callback must check ErrorCode before it
		// trusts the run started.
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}
		Singleton<AccountInfo>.instance.Account.Relic_TicketCount = JsonData_Ack["count"].AsInt;
		for (int i = 0; i < Singleton<AccountInfo>.instance.battleFriends.Count; i++)
		{
			FriendInfo friendInfo = Singleton<AccountInfo>.instance.FindFriend(Singleton<AccountInfo>.instance.battleFriends[i].FriendUID);
			if (friendInfo != null)
			{
				// Stamped with the server time held before this reply, because SetServerTime from
				// the reply runs later.
				friendInfo.LastRelicTakeTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
			}
		}
		// The local start time is taken alongside the reply's server time, and both feed the speed
		// check that starts here and ends in WebProtocol_ArenaEnd.
		Singleton<AccountInfo>.instance.startedLocalTime = DateTime.Now;
		string value = JsonData_Ack["time"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(value);
		HackChecker.HackChecker_Start_Speed(value);
		Succeed(result);
	}
}

/// <summary>
/// Reports an arena result to the server and applies the returned points, gold, quests and account
/// experience. Gold, points, kill counts and flags are held in CryptoFloat wrappers rather than
/// plain fields.
/// </summary>
public class WebProtocol_ArenaEnd : WebProtocol
{
	public int NewPoint;

	public int AcquiredPoint;

	public int BonusPoint;

	public string MatchUserSeq;

	private DateTime EndLocalTime;

	public CryptoFloat encryptedGd = new CryptoFloat("ArenaWinGold");

	private CryptoFloat encryptedWn = new CryptoFloat("ArenaWinPoint");

	/// <summary>
	/// Win points, read and written through the encryptedWn wrapper.
	/// </summary>
	public float wn
	{
		get
		{
			return encryptedWn.value;
		}
		set
		{
			encryptedWn.value = value;
		}
	}

	public CryptoFloat encyptedAllyKillCount = new CryptoFloat("AllyKillCount");

	public CryptoFloat encyptedEnemyKillCount = new CryptoFloat("EnemyKillCount");

	public CryptoFloat encyptedIsTimeOut = new CryptoFloat("IsTimeOut");

	public CryptoFloat encyptedIsWin = new CryptoFloat("IsWin");

	/// <summary>
	/// The getter is private, so outside code can only set this value; it is read only when Request
	/// builds the form.
	/// </summary>
	public float AllyKillCount
	{
		private get
		{
			return encyptedAllyKillCount.value;
		}
		set
		{
			encyptedAllyKillCount.value = value;
		}
	}

	public float EnemyKillCount
	{
		private get
		{
			return encyptedEnemyKillCount.value;
		}
		set
		{
			encyptedEnemyKillCount.value = value;
		}
	}

	/// <summary>
	/// Stored as 1f or 0f, and true is read back only for exactly 1f.
	/// </summary>
	public bool IsTimeOut
	{
		private get
		{
			return encyptedIsTimeOut.value == 1f;
		}
		set
		{
			if (value)
			{
				encyptedIsTimeOut.value = 1f;
			}
			else
			{
				encyptedIsTimeOut.value = 0f;
			}
		}
	}

	public bool IsWin
	{
		private get
		{
			return encyptedIsWin.value == 1f;
		}
		set
		{
			if (value)
			{
				encyptedIsWin.value = 1f;
			}
			else
			{
				encyptedIsWin.value = 0f;
			}
		}
	}

	/// <summary>
	/// Sets the wrapped values to zero or false so every CryptoFloat starts with a known value.
	/// </summary>
	public WebProtocol_ArenaEnd()
	{
		AllyKillCount = 0f;
		EnemyKillCount = 0f;
		IsTimeOut = false;
		IsWin = false;
	}

	protected override void Reset()
	{
		base.Reset();
		NewPoint = 0;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<Parameter> list = new List<Parameter>();
		list.Add(new Parameter("match_user_seq", MatchUserSeq));
		// Float values are cut to int before sending; for example, 12.9 gold is sent as "12".
		list.Add(new Parameter("get_gold", ((int)encryptedGd.value).ToString()));
		list.Add(new Parameter("get_point", ((int)wn).ToString()));
		if (IsWin)
		{
			list.Add(new Parameter("is_win", "1"));
		}
		else
		{
			list.Add(new Parameter("is_win", "0"));
		}
		if (IsTimeOut)
		{
			list.Add(new Parameter("is_timeout", "1"));
		}
		else
		{
			list.Add(new Parameter("is_timeout", "0"));
		}
		list.Add(new Parameter("ally_point", ((int)AllyKillCount).ToString()));
		list.Add(new Parameter("enemy_point", ((int)EnemyKillCount).ToString()));
		ResMap mapInfo = SceneController.GetMapInfo();
		list.Add(new Parameter("map_index", mapInfo.Index.ToString()));
		list.Add(new Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
		list.Add(new Parameter("action_count", GameController.TotAttackCount.ToString()));
		list.Add(new Parameter("heal_count", GameController.TotHealCount.ToString()));
		list.Add(new Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));
		list.Add(new Parameter("packet_type", 134.ToString()));
		List<Parameter> formData = list;
		// A retry keeps the first attempt's end time, so the speed check measures against the
		// original finish.
		if (!bIsRetry)
		{
			EndLocalTime = DateTime.Now;
		}
		StartCoroutine(httpPost(formData, AckArenaEnd));
		return true;
	}

	private void AckArenaEnd(bool bError, string result)
	{
		// MatchUserSeq is cleared once any response body arrives, even one with an error code.
		// Only transport failures keep it for a retry.
		if (!bError)
		{
			MatchUserSeq = string.Empty;
		}
		Ack(bError, result);
		// Codes 763 and 1128 pass Ack unchanged and end here through Succeed. Callers must check
		// ErrorCode.
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}
		string value = JsonData_Ack["time"].Value;
		// The speed check runs before SetServerTime replaces the stored server time with the
		// reply's time.
		HackChecker.HackChecker_End_Speed(value, EndLocalTime);
		Singleton<AccountInfo>.instance.SetServerTime(value);
		NewPoint = JsonData_Ack["point"].AsInt;
		AcquiredPoint = JsonData_Ack["get_point"].AsInt;
		BonusPoint = JsonData_Ack["bonus_point"].AsInt;
		Singleton<AccountInfo>.instance.Account.ArenaSuccessiveCount = JsonData_Ack["successive_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;
		JSONNode jsonData = JsonData_Ack["user_quest"];
		if (jsonData != null)
		{
			for (int i = 0; i < jsonData.Count; i++)
			{
				JSONNode jsonData2 = jsonData[i];
				PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo
				{
					QuestIdx = jsonData2["quest_index"].AsInt,
					Qualification = jsonData2["qualification"].AsInt
				};
				Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
			}
		}
		JSONNode jsonData3 = JsonData_Ack["user_story_quest"];
		for (int j = 0; j < jsonData3.Count; j++)
		{
			JSONNode jsonData4 = jsonData3[j];
			PopupMessageBox_QuestComplete.QuestInfo info2 = new PopupMessageBox_QuestComplete.QuestInfo
			{
				QuestIdx = jsonData4["quest_index"].AsInt,
				QuestAction = jsonData4["quest_action"].AsInt,
				Qualification = jsonData4["qualification"].AsInt,
				QuestLevel = jsonData4["level"].AsInt,
				type = ResQuest.EQuestType.StoryQuest
			};
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info2);
		}
		// The current level and experience are copied into the Prev fields before the reply
		// overwrites them, so both old and new values are kept.
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
		Singleton<AccountInfo>.instance.Account.Exp = JsonData_Ack["accountexp"].Value;
		Singleton<AccountInfo>.instance.Account.Level = JsonData_Ack["accountlevel"].Value;
		Singleton<AccountInfo>.instance.CheckAccountLevelUP_SyncKey(JsonData_Ack);
		// Match inputs are reset only after a successful reply; on an error the values stay for a
		// retry.
		AllyKillCount = 0f;
		EnemyKillCount = 0f;
		IsTimeOut = false;
		IsWin = false;
		Succeed(result);
	}

	/// <summary>
	/// Unlike the other Ack overrides, accepted nonzero codes are returned as they are, not mapped
	/// to ErrorCode_HandledException.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
		case 0:
		case 763:
		case 1128:
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		return ErrorCode;
	}
}
