/*
 * Sends the tower-mode requests (lobby info, difficulty change, refresh, battle start, battle end,
 * reward) to the server and folds each reply into local and shared game state. Request builds a
 * parameter list from reqType and starts an httpPost coroutine whose callback is one of the Ack*
 * handlers. Each handler first calls Ack, which maps the server error code to a FailedReason and
 * stops the handler early on a nonzero code. Otherwise the handler clears
 * DroiyanAttackGameRuleInfo's enemy and died-hero data and refills it, mostly through
 * JsonParseData. Step, difficulty, refresh count, formation and skill wait time are held only as
 * AES-encrypted strings and decrypted on each read. Completed then shows a popup chosen by Reason,
 * and reqType must be set before Request is called.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Utility;

//////////////////////////////////////////////////////////////////////////
// 무한의 탑 ; Droiyan Attack
//////////////////////////////////////////////////////////////////////////
public class WebProtocol_DroiyanAttackLobbyInfo : WebProtocol
{
	/// <summary>
	/// Client-side reason for a failed reply, set by Ack from the server's error code. The enum
	/// values are not the server codes: server 1371 becomes Failed_PlayerInfo (2). HackCheck is
	/// implicitly 1. Failed_TimeDroiyanAttack follows 17, so it is 18, and the later unnumbered
	/// entries count on from there, up to Failed_CompletedRefresh at 24.
	/// </summary>
	public enum FailedReason
	{
		None = 0,

		HackCheck,

        Failed_PlayerInfo	=	2,
        Failed_BattleClear	=	3,
        Failed_LoadAllyDead	=	4,
        Failed_LoadEnemyInfo	=	5,
        Failed_BattleStartStep	=	6,
        Failed_StageByClient		=	7,
        Failed_AllyHeroCount 	=	8,
        Failed_NoneHero	=	9,
        Failed_Not6Grade	=	10,
        Failed_HeroDied 	=	11,
        Failed_BattleEndStep 	=	12,
        Failed_RewardBox		=	13,
        Failed_RewardBoxItemMax		=	14,
        Failed_RewardBoxHeroMax		=	15,
        Failed_RewardBoxBadgeMax		=	16,
        Failed_LoadEnemyGrade		=	17,
        Failed_TimeDroiyanAttack,
        Failed_InvalidDifficulty,
        Failed_NotInitDifficulty,
        Failed_ParameterDifficulty,
        Failed_MathchingDifficulty,

        Failed_NotEnoughRefresh,
        Failed_CompletedRefresh,
		
	}

	/// <summary>
	/// One entry in the list shown after a reward reply. Gold and runes fill only itemType and
	/// gainedCount. Box items also get grade, index, the server's item_seq as UID (empty for
	/// medicines and potions) and a count.
	/// </summary>
	public class GainedRewardItem
	{
		public int currentStage;
		public ItemRes.EItemType itemType;
		public int itemIndex;
		public string UID;
		public int itemGrade;
		public int gainedCount;
		public bool rewardToMsgBox;
	}

	/// <summary>
	/// Selects which packet Request sends and which Ack handler processes the reply. AckRewardBox
	/// also writes TakeReward back into reqType when the reply carries reward data.
	/// </summary>
	public enum ReqType
	{
		ReqNone = 0,

		LobbyInfo,
		ChangeDifficult,
		DoRefresh,
		BattleEnd,
		BattleStart,

		TakeReward,
		
	}

	/// <summary>
	/// Must be set by the caller before Request. If it is left at ReqNone, neither switch in
	/// Request matches, so no post is started, but Request still returns true once base.Request has
	/// accepted the call.
	/// </summary>
	public ReqType reqType;

	/// <summary>
	/// Reset sets this back to None. Ack overwrites it for every server code it maps; for a code it
	/// does not map, Ack leaves Reason as it was.
	/// </summary>
	FailedReason Reason = FailedReason.None;

	public FailedReason reason { get { return Reason; } }
	
	/// <summary>
	/// These strings hold the AES-128 ciphertext of each value's decimal text. The int properties
	/// below encrypt on set and decrypt and parse on every get, so no plain int copy is kept in a
	/// field. iSkillWaitTime is not set in the constructor, so its string holds a value only after
	/// AckBattleStart stores one.
	/// </summary>
	string encrypted_RefreshCount;
	string encrypted_CurrentStep;
	string encrypted_PreStep;
	string encrypted_Difficult;
	string encrypted_EnemyFormation;
	string encrypted_SkillWaitTime;

	/// <summary>
	/// Filled from playinfo's init_count. A value round-trips through its setter and getter: for
	/// example 3 becomes "3", then ciphertext, then "3" again, then 3.
	/// </summary>
	public int iRefreshCount //남은 구매횟수.
	{
        get { return int.Parse(Utility.AES.AESDecrypt128( encrypted_RefreshCount )); }
        set { encrypted_RefreshCount = AES.AESEncrypt128(value.ToString()); }
	}

	/// <summary>
	/// Sent as play_step with BattleStart, BattleEnd and TakeReward. Replies overwrite it with the
	/// server's cur_step, which the parse code comments as ranging from 1 to 40.
	/// </summary>
	public int iCurrentStep	//현재 단계.
	{
        get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_CurrentStep)); }
        set { encrypted_CurrentStep = AES.AESEncrypt128(value.ToString()); }
	}

	/// <summary>
	/// Copied from iCurrentStep just before BattleStart or TakeReward is posted. It is reset to 0
	/// after successful ChangeDifficult and Refresh replies.
	/// </summary>
	public int iPreStep // 전단계.
	{
        get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_PreStep)); }
        set { encrypted_PreStep = AES.AESEncrypt128(value.ToString()); }
	}

	/// <summary>
	/// Sent as "difficult" by ChangeDifficult, so the caller must store the wanted difficulty here
	/// first. A successful reply then replaces it with the server's value, commented as ranging
	/// from 0 to 4.
	/// </summary>
	public int iCurrentDifficult // 난이도.
	{
        get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_Difficult)); }
        set { encrypted_Difficult = AES.AESEncrypt128(value.ToString()); }
	}

	/// <summary>
	/// Set from the BattleStart reply's formation field. The same value is passed to the rule info
	/// as an ArenaFormationTable.EFormationType.
	/// </summary>
	public int iEnemyFormation
	{
        get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_EnemyFormation)); }
        set { encrypted_EnemyFormation = AES.AESEncrypt128(value.ToString()); }
	}

    public int iSkillWaitTime
	{
        get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_SkillWaitTime)); }
        set { encrypted_SkillWaitTime = AES.AESEncrypt128(value.ToString()); }
	}

    /// Player
	int AllyDeadcount = 0;
    /// <summary>
    /// UIDs of fallen allies. JsonParseData refills this list from the server's deadlist, and it
    /// can be added to before BattleEnd. BattleEnd sends its count together with one ally1..allyN
    /// entry per UID.
    /// </summary>
    public List<string> AllyDeadInfo = new List<string>();

	/// Enemy
	public HeroInfo[] EnemyHerosInfo = new HeroInfo[5];
	/// <summary>
	/// Set from EnemyDeadInfo.Count when BattleEnd is built, and used only to fill the
	/// enemy_deadcount parameter.
	/// </summary>
	int EnemyDeadcount = 0;
    public List<string> EnemyDeadInfo = new List<string>();
	/// <summary>
	/// Keeps its previous value when a reply's enemyinfo has no grade field.
	/// </summary>
	public int EnemyGrade = 0;
    /// <summary>
    /// Holds enemy equipment and badges keyed by UID. When a UID appears more than once, the first
    /// entry wins. The handlers that call JsonParseData clear this dictionary before reparsing.
    /// </summary>
    Dictionary<string, Itemable> EnemyItems = new Dictionary<string, Itemable>();
	/// <summary>
	/// Set to true for each slot that JsonParseData fills with an enemy hero.
	/// </summary>
	public bool[] bExistHeros = new bool[5];

	public Dictionary<string, Itemable> enemyItems { get { return EnemyItems; } }
	/// <summary>
	/// Both flags are stored in a CryptoFloat as 1 or 0, and the getters test for exactly 1. The
	/// getters are private, so outside code can only write these flags.
	/// </summary>
	public bool IsTimeOut { private get { return encyptedIsTimeOut.value == 1; } set { if (value) encyptedIsTimeOut.value = 1; else encyptedIsTimeOut.value = 0; } }
	public bool IsWin { private get { return encyptedIsWin.value == 1; } set { if (value) encyptedIsWin.value = 1; else encyptedIsWin.value = 0; } }

	/// <summary>
	/// Named CryptoFloat holders behind IsTimeOut and IsWin. Each stores 1 for true and 0 for
	/// false.
	/// </summary>
	public CryptoFloat encyptedIsTimeOut = new CryptoFloat("IsTimeOut");	// 시간초과되지는 않았는지.
	public CryptoFloat encyptedIsWin = new CryptoFloat("IsWin");			// 이겼는지.

    /// <summary>
    /// The server_time string from the BattleStart reply. The same string also sets AccountInfo's
    /// server time and starts HackChecker's speed check.
    /// </summary>
    public string startedTime
    {
        get { return StartedTime; }
    }
    string StartedTime;

    /// <summary>
    /// Captured while the BattleEnd request is built, just before the post. AckBattleEnd hands it,
    /// together with the server's EndTime, to HackChecker_End_Speed.
    /// </summary>
    System.DateTime EndLocalTime;
    string EndTime;

    public string endTime
    {
        get { return EndTime; }
    }

	/// <summary>
	/// AckRewardBox appends to this list. This class clears it only in the constructor, so entries
	/// from several reward replies on the same instance add up unless the caller clears the list.
	/// </summary>
	public List<GainedRewardItem> listGainedRewardItem = new List<GainedRewardItem>();

	//////////////////////////////////////////////////////////////////////////

	public WebProtocol_DroiyanAttackLobbyInfo()
		: base()
	{
		// Each property is set through its setter so that every encrypted string holds a valid
		// ciphertext of "0" before the first read.
		iRefreshCount = 0;
		iCurrentStep = 0;
		iPreStep = 0;
		iCurrentDifficult = 0;
        iEnemyFormation = 0;

		AllyDeadcount = 0;
		EnemyDeadcount = 0;
		EnemyGrade = 0;

		EnemyItems.Clear();
		AllyDeadInfo.Clear();
		EnemyDeadInfo.Clear();
		listGainedRewardItem.Clear();

		// All five enemy slots start empty, so GetEnemyCount returns 0 until a reply fills them.
		for (int i = 0; i < EnemyHerosInfo.Length; i++)
		{
			EnemyHerosInfo[i] = null;
		}
	}

	//////////////////////////////////////////////////////////////////////////


	protected override void Reset()
	{
		// Besides the base state, this clears the previous request's failure reason.
		base.Reset();

		Reason = FailedReason.None;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// When the base refuses the request, nothing is sent and false is returned.
		if (base.Request(InOnSucceed, InOnFailed) == false)
		{
			return false;
		}

		List<WebProtocol.Parameter> Parameters = new List<Parameter>();

		// This switch builds the parameters. LobbyInfo, ChangeDifficult, DoRefresh and BattleEnd
		// are posted here. BattleStart and TakeReward only add their parameters here and are
		// posted in the second switch, after iPreStep is recorded.
		switch (reqType)
		{
		
			case ReqType.LobbyInfo:
				Parameters.Add(new Parameter("packet_type", "203"));	// Droiyan Attack Lobby Info
				StartCoroutine(httpPost(Parameters, AckLobbyInfo));
				break;
			case ReqType.ChangeDifficult:
				Parameters.Add(new Parameter("packet_type", "204"));	// Droiyan Attack Change Difficult
				// Reads the difficulty the caller stored beforehand.
				Parameters.Add(new Parameter("difficult", iCurrentDifficult.ToString()));
				StartCoroutine(httpPost(Parameters, AckChangeDifficult));
				break;
			case ReqType.DoRefresh:
				Parameters.Add(new Parameter("packet_type", "205"));	// Droiyan Attack Do Refresh
				StartCoroutine(httpPost(Parameters, AckRefresh));
				break;
			case ReqType.BattleEnd:
				Parameters.Add(new Parameter("packet_type", "207"));	// Droiyan Attack Battle End
				Parameters.Add(new Parameter("play_step", iCurrentStep.ToString()));

				/// 아군 사망정보
				AllyDeadcount = AllyDeadInfo.Count;
				// The count goes first, then 1-based keys. For example, two dead allies give
				// ally_deadcount=2, ally1=AllyDeadInfo[0] and ally2=AllyDeadInfo[1].
				Parameters.Add(new Parameter("ally_deadcount", AllyDeadcount.ToString()));
				for (int i = 1; i <= AllyDeadInfo.Count; i++)
				{
					// The shared Game.stringBuilder is emptied before each key and again after the
					// loop, so the next user starts with empty text.
					Game.stringBuilder.Length = 0;
					Game.stringBuilder.AppendFormat("ally{0}", i);
					string keyString = Game.stringBuilder.ToString();

					Parameters.Add(new Parameter(keyString, AllyDeadInfo[i - 1]));
				}
				Game.stringBuilder.Length = 0;

				/// 적 사망정보
				EnemyDeadcount = EnemyDeadInfo.Count;
				// Enemy deaths follow the same pattern, using enemy_deadcount and enemy1..enemyN.
				Parameters.Add(new Parameter("enemy_deadcount", EnemyDeadcount.ToString()));
				
				for (int i = 1; i <= EnemyDeadInfo.Count; i++)
				{
					Game.stringBuilder.Length = 0;
					Game.stringBuilder.AppendFormat("enemy{0}", i);
					string keyString = Game.stringBuilder.ToString();

					Parameters.Add(new Parameter(keyString, EnemyDeadInfo[i - 1]));
				}
				Game.stringBuilder.Length = 0;

				// Play time is measured from the startedLocalTime that AckBattleStart set. The int
				// cast truncates, so 75.9 s is sent as 75, and Max clamps a negative span, such as
				// one from a clock moved backwards, to 0.
				TimeSpan playTime = System.DateTime.Now - Singleton<AccountInfo>.instance.startedLocalTime;
				int seconds = Mathf.Max(0, (int)playTime.TotalSeconds);
				Parameters.Add(new Parameter("play_time", seconds.ToString()));

				// Battle statistics are read from GameController's static totals. The float values
				// are truncated by the int cast.
				Parameters.Add(new Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
				Parameters.Add(new Parameter("action_count", GameController.TotAttackCount.ToString()));
				Parameters.Add(new Parameter("heal_count", GameController.TotHealCount.ToString()));
				Parameters.Add(new Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));

				EndLocalTime = System.DateTime.Now;
				StartCoroutine(httpPost(Parameters, AckBattleEnd));
				break;
			case ReqType.BattleStart:
				Parameters.Add(new Parameter("packet_type", "206"));	// Droiyan Attack Battle Start
				Parameters.Add(new Parameter("play_step", iCurrentStep.ToString()));

				// Deck slots 0 to 4 are scanned, and empty slots are skipped while the keys are
				// numbered densely. For example, heroes in slots 1 and 3 are sent as hero1 (slot
				// 1) and hero2 (slot 3).
				int totHeroCount = 0;
				for (int i = 0; i < 5; i++)
				{
					string heroUID = DroiyanAttackGameRuleInfo.GetHeroUIDInDeck(i);

					if (string.IsNullOrEmpty(heroUID))
					{
						continue;
					}

					++totHeroCount;

					Game.stringBuilder.Length = 0;
					Game.stringBuilder.AppendFormat("hero{0}", totHeroCount);
					string keyString = Game.stringBuilder.ToString();

					Parameters.Add(new Parameter(keyString, heroUID));
				}
				Game.stringBuilder.Length = 0;

				break;

			case ReqType.TakeReward:
				// Adds the same packet_type value and play_step as BattleStart. The two requests
				// differ only in which handler processes the reply.
				Parameters.Add(new Parameter("packet_type", "206"));	// Droiyan Attack Take Reward
				Parameters.Add(new Parameter("play_step", iCurrentStep.ToString()));
				
				break;
		}

		// For these two request types, the current step is saved as iPreStep before the post
		// starts.
		switch (reqType)
		{
			case ReqType.BattleStart:
				iPreStep = iCurrentStep;
				StartCoroutine(httpPost(Parameters, AckBattleStart));
				break;

			case ReqType.TakeReward:
				iPreStep = iCurrentStep;
				StartCoroutine(httpPost(Parameters, AckRewardBox));
				break;
		}

		// True means the base accepted the call. A post was started for every reqType except
		// ReqNone.
		return true;
	}

	/// <summary>
	/// Every path through this handler ends in Succeed. On a nonzero ErrorCode (a connection
	/// failure, an unmapped code already passed to Failed, or a mapped code turned into
	/// ErrorCode_HandledException), no state is touched.
	/// </summary>
	void AckLobbyInfo(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		// Rule-info data and the local enemy slots are cleared before JsonParseData refills them,
		// so any slot absent from the new reply stays null.
		DroiyanAttackGameRuleInfo.ClearDiedHeroListData();		
		DroiyanAttackGameRuleInfo.ClearEnemyData();

        EnemyItems.Clear();
        for (int i = 0; i < EnemyHerosInfo.Length; i++)
        {
            EnemyHerosInfo[i] = null;
        }

		JsonParseData();

		Succeed(result);
	}

	void AckChangeDifficult(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		DroiyanAttackGameRuleInfo.ClearDiedHeroListData();

		DroiyanAttackGameRuleInfo.ClearEnemyData();

        EnemyItems.Clear();
        for (int i = 0; i < EnemyHerosInfo.Length; i++)
        {
            EnemyHerosInfo[i] = null;
        }

		// After a difficulty change, the previous step is reset to 0.
		iPreStep = 0;

		JsonParseData();

		Succeed(result);
	}

	/// <summary>
	/// Reads playinfo here instead of calling JsonParseData. The enemy slots and the rule info are
	/// cleared, while EnemyItems, the dead lists and EnemyGrade keep their previous contents.
	/// </summary>
	void AckRefresh(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		DroiyanAttackGameRuleInfo.ClearDiedHeroListData();

		DroiyanAttackGameRuleInfo.ClearEnemyData();

        for (int i = 0; i < EnemyHerosInfo.Length; i++)
        {
            EnemyHerosInfo[i] = null;
        }

		JSONNode playData = JsonData_Ack["playinfo"];
		// When playinfo is absent or empty, its Count is 0 and the three values keep their
		// previous ones.
		if (playData.Count > 0)
		{
			iCurrentDifficult = playData["difficult"].AsInt;		// 0 ~ 4.
			iCurrentStep = playData["cur_step"].AsInt;				// 1 ~ 40.
			iRefreshCount = playData["init_count"].AsInt;
		}

		iPreStep = 0;

		Succeed(result);
	}

	/// <summary>
	/// Sets the local start time first, because BattleEnd's play_time is measured from it. The
	/// server time that follows starts the speed check and resets AccountInfo's server clock.
	/// </summary>
	private void AckBattleStart(bool bError, string result)
	{
        Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

        Singleton<AccountInfo>.instance.startedLocalTime = System.DateTime.Now;
		StartedTime = JsonData_Ack["server_time"].Value;

		Singleton<AccountInfo>.instance.SetServerTime(StartedTime);

		HackChecker.HackChecker_Start_Speed(StartedTime);

		// The formation and skill wait time are stored encrypted, and the formation is also pushed
		// into the rule info for the battle.
		iEnemyFormation = JsonData_Ack["formation"].AsInt;
        iSkillWaitTime = JsonData_Ack["skill_wait_time"].AsInt;

		DroiyanAttackGameRuleInfo.SetCurrentEnemyFormation((ArenaFormationTable.EFormationType)iEnemyFormation);

		Succeed(result);
	}

	/// <summary>
	/// Unlike the other reparsing handlers, this one does not null the EnemyHerosInfo slots first,
	/// so slots absent from the reply keep their earlier heroes. After the parse, quest completions
	/// from the reply are queued into the quest-complete popup.
	/// </summary>
	private void AckBattleEnd(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		EndTime = JsonData_Ack["server_time"].Value;

		HackChecker.HackChecker_End_Speed(EndTime, EndLocalTime);

        Singleton<AccountInfo>.instance.SetServerTime(EndTime);

		DroiyanAttackGameRuleInfo.ClearDiedHeroListData();		
		DroiyanAttackGameRuleInfo.ClearEnemyData();

        EnemyItems.Clear();

		JsonParseData();

		// 랭크 Stage Quest 달성여부는 아래에서 확인.

		// Quest Actions Completed.
		JSONNode questData = JsonData_Ack["user_quest"];
		// Each user_quest entry queues a popup item with its index and qualification. An empty or
		// missing array adds nothing.
		for (int i = 0; i < questData.Count; i++)
		{
			JSONNode data = questData[i];
			
			PopupMessageBox_QuestComplete.QuestInfo Info;
			Info = new PopupMessageBox_QuestComplete.QuestInfo();
			Info.QuestIdx = data["quest_index"].AsInt;
			Info.Qualification = data["qualification"].AsInt;

			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(Info);
		}

		// Story Quest.
		JSONNode storyQuestData = JsonData_Ack["user_story_quest"];
		// Story quests also carry an action and a level, and are tagged StoryQuest so the popup
		// can tell them apart.
		for (int i = 0; i < storyQuestData.Count; i++)
		{
			JSONNode data = storyQuestData[i];

			PopupMessageBox_QuestComplete.QuestInfo Info;
			Info = new PopupMessageBox_QuestComplete.QuestInfo();
			Info.QuestIdx = data["quest_index"].AsInt;
			Info.QuestAction = data["quest_action"].AsInt;
			Info.Qualification = data["qualification"].AsInt;
			Info.QuestLevel = data["level"].AsInt;
			Info.type = ResQuest.EQuestType.StoryQuest;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(Info);
		}

		Succeed(result);
	}

	/// <summary>
	/// Refreshes the enemy data like the lobby handler, then turns the reply's reward block into
	/// account updates and GainedRewardItem entries.
	/// </summary>
	void AckRewardBox(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		DroiyanAttackGameRuleInfo.ClearDiedHeroListData();

		DroiyanAttackGameRuleInfo.ClearEnemyData();

        EnemyItems.Clear();
        for (int i = 0; i < EnemyHerosInfo.Length; i++)
        {
            EnemyHerosInfo[i] = null;
        }

		JsonParseData();

		JSONNode rewardData = JsonData_Ack["reward"];
		if (rewardData.Count > 0)
		{
			reqType = ReqType.TakeReward;

			// Gold is added to the account's gold string only when that string parses: for example
			// "1200" plus 300 becomes "1500". If it does not parse, the balance is left unchanged,
			// but the reward entry is still listed. Runes follow the same rule below.
			int rewardGold = rewardData["gold"].AsInt;
			if (rewardGold > 0)
			{
				GainedRewardItem NewItem = new GainedRewardItem();
				NewItem.itemType = ItemRes.EItemType.Gold;
				NewItem.gainedCount = rewardGold;
				listGainedRewardItem.Add(NewItem);

				int currentGold = 0;
				if (int.TryParse(Singleton<AccountInfo>.instance.Account.Gold, out currentGold))
				{
					int addedGold = currentGold + rewardGold;
					Singleton<AccountInfo>.instance.Account.Gold = addedGold.ToString();
				}
			}

			int rewardRunes = rewardData["rune"].AsInt;
			if (rewardRunes > 0)
			{
				GainedRewardItem NewItem = new GainedRewardItem();
				NewItem.itemType = ItemRes.EItemType.Runes;
				NewItem.gainedCount = rewardRunes;
				listGainedRewardItem.Add(NewItem);

				int currentRunes = 0;
				if (int.TryParse(Singleton<AccountInfo>.instance.Account.Runes, out currentRunes))
				{
					int addedRunes = currentRunes + rewardRunes;
					Singleton<AccountInfo>.instance.Account.Runes = addedRunes.ToString();
				}
			}

			// A box item whose item_index has no resource entry is skipped completely and does not
			// appear in the list.
			JSONNode boxItemData = rewardData["box_item"];
			for (int boxItemDataIndex = 0; boxItemDataIndex < boxItemData.Count; boxItemDataIndex++)
			{
				JSONNode data = boxItemData[boxItemDataIndex];

				ItemRes pItem = ResouceManager.instance.GetResItem(data["item_index"].AsInt);
				if (pItem == null)
				{
					continue;
				}

				// bSendDataMessage stays false throughout this loop, so every SetGained* call adds
				// the item to the account and rewardToMsgBox is recorded as false. addCount stays
				// 1 unless a medicine or stone handler replaces it with add_amount.
				bool bSendDataMessage = false;
				string strItemSeq = string.Empty;
				string strItemGrade = string.Empty;
				string strItemIndex = data["item_index"].Value;
				int addCount = 1;

				// Medicines and potions carry no sequence, and their grade is forced to "0". All
				// other types take item_seq and grade from the reply.
				switch (pItem.ItemType)
				{
					case ItemRes.EItemType.MedicineAtk:
					case ItemRes.EItemType.MedicineDef:
					case ItemRes.EItemType.MedicineHp:
					case ItemRes.EItemType.ExpUpSmallPotion:
					case ItemRes.EItemType.ExpUpMiddlePotion:
					case ItemRes.EItemType.ExpUpBigPotion:
						strItemSeq = string.Empty;
						strItemGrade = "0";
						break;
					default:
						strItemSeq = data["item_seq"].Value;
						strItemGrade = data["grade"].Value;
						break;
				}

				// Types not named in this switch get no account update, but they are still listed
				// below with a count of 1.
				switch (pItem.ItemType)
				{
					case ItemRes.EItemType.Hero:
						SetGainedHero(strItemSeq, strItemGrade, pItem.RefID, bSendDataMessage);
						break;
					case ItemRes.EItemType.Weapon:
					case ItemRes.EItemType.Armor:
					case ItemRes.EItemType.Acces:
						SetGainedEquipments(strItemSeq, strItemGrade, pItem.RefID, pItem.ItemType, data, bSendDataMessage);
						break;
					case ItemRes.EItemType.Badge:
						SetGainedBadge(strItemSeq, strItemGrade, strItemIndex, data, bSendDataMessage);
						break;
				
					case ItemRes.EItemType.MedicineAtk:
					case ItemRes.EItemType.MedicineDef:
					case ItemRes.EItemType.MedicineHp:
					case ItemRes.EItemType.ExpUpSmallPotion:
					case ItemRes.EItemType.ExpUpMiddlePotion:
					case ItemRes.EItemType.ExpUpBigPotion:
						SetGainedMedicine(strItemSeq, strItemGrade, strItemIndex, pItem.ItemType, data, out addCount);
						break;
					case ItemRes.EItemType.DefStone:
					case ItemRes.EItemType.MeleeStone:
					case ItemRes.EItemType.RangedStone:
					case ItemRes.EItemType.HealStone:
					case ItemRes.EItemType.RelicTicket:
					case ItemRes.EItemType.ExchangeTicket:
					case ItemRes.EItemType.ChooseStone:
						SetGainStoneAndTicket(pItem.ItemType, data, out addCount);
						break;
				}

				GainedRewardItem NewItem = new GainedRewardItem();
				NewItem.itemType = pItem.ItemType;
				// An empty grade or index gives 0. A non-empty value must be numeric, because
				// int.Parse throws otherwise.
				NewItem.itemGrade = !string.IsNullOrEmpty(strItemGrade) ? int.Parse(strItemGrade) : 0;
				NewItem.itemIndex = !string.IsNullOrEmpty(strItemIndex) ? int.Parse(strItemIndex) : 0;
				NewItem.UID = strItemSeq;
				NewItem.gainedCount = addCount;
				NewItem.rewardToMsgBox = bSendDataMessage;
				listGainedRewardItem.Add(NewItem);
			}
		}

		Succeed(result);
	}

	/// <summary>
	/// A transport error sets ErrorCode_CannotConnect and calls Failed. Otherwise the reply is
	/// parsed into JsonData_Ack, and each known code sets Reason. For example, 1378 sets
	/// Failed_NotEnoughRefresh, and ErrorCode is then replaced by ErrorCode_HandledException. An
	/// unknown code such as 1234 calls Failed("1234") and is returned raw, with Reason unchanged.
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
			case 0:		Reason = FailedReason.None;							break;

            case 1371:	Reason = FailedReason.Failed_PlayerInfo;	break;
            case 1380:	Reason = FailedReason.Failed_BattleClear;		break;
            case 1372:	Reason = FailedReason.Failed_LoadAllyDead;	break;
            case 1373:	Reason = FailedReason.Failed_LoadEnemyInfo;	break;
            case 1384:	Reason = FailedReason.Failed_BattleStartStep;		break;
            case 1385:	Reason = FailedReason.Failed_StageByClient;			break;
            case 1381:	Reason = FailedReason.Failed_AllyHeroCount;	break;
            case 992:		Reason = FailedReason.Failed_NoneHero;				break;
            case 1383:	Reason = FailedReason.Failed_Not6Grade;		break;
            case 1382:	Reason = FailedReason.Failed_HeroDied;		break;
            case 1388:	Reason = FailedReason.Failed_BattleEndStep;			break;
            case 1386:	Reason = FailedReason.Failed_RewardBox;				break;
            case 1389:	Reason = FailedReason.Failed_RewardBoxHeroMax;				break;
            case 1390:	Reason = FailedReason.Failed_RewardBoxItemMax;				break;
            case 1391:	Reason = FailedReason.Failed_RewardBoxBadgeMax;				break;
            case 1392:	Reason = FailedReason.Failed_LoadEnemyGrade;				break;
            case 1395:	Reason = FailedReason.Failed_TimeDroiyanAttack;				break;
			

			case 1375:	Reason = FailedReason.Failed_InvalidDifficulty;				break;
			case 1374:	Reason = FailedReason.Failed_NotInitDifficulty;				break;
			case 1376:	Reason = FailedReason.Failed_ParameterDifficulty;				break;
			case 1377:	Reason = FailedReason.Failed_MathchingDifficulty;				break;
            
			case 1378:	Reason = FailedReason.Failed_NotEnoughRefresh;				break;
			case 1379:	Reason = FailedReason.Failed_CompletedRefresh;				break;

			default:
				Failed(ErrorCode.ToString());
				return ErrorCode;
		}
		
		// Mapped failures all collapse to one handled value, so the Ack* handlers only need to
		// test for nonzero.
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}

		return ErrorCode;
	}

	/// <summary>
	/// Rebuilds play info, dead lists, enemy heroes and enemy items from JsonData_Ack. The order
	/// matters: enemy dead UIDs are collected first, then each enemy hero is added with
	/// AddEnemydHero, and only then are the dead ones flagged with SetEnemydHero.
	/// </summary>
	void JsonParseData()
	{
		//////////////////////////////////////////////////////////////////////////
		// Play Info.
		JSONNode playData = JsonData_Ack["playinfo"];
		if (playData.Count > 0)
		{
			iCurrentDifficult = playData["difficult"].AsInt;		// 0 ~ 4.
			iCurrentStep = playData["cur_step"].AsInt;				// 1 ~ 40.
			iRefreshCount = playData["init_count"].AsInt;
		}

		//////////////////////////////////////////////////////////////////////////
		// Player Info.
		AllyDeadInfo.Clear();
		EnemyDeadInfo.Clear();
		JSONNode deadListInfo = JsonData_Ack["deadlist"];
		if (deadListInfo.Count > 0)
		{
			JSONNode allyDataInfo = deadListInfo["ally"];
			for (int i = 0; i < allyDataInfo.Count; i++)
			{
				JSONNode data = allyDataInfo[i];
				string heroUID = data["hero_seq"].Value;
                // GetHero can return null for an unknown UID. The null is still passed to the
                // rule-info calls, but it is not added to AllyDeadInfo.
                HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(heroUID);

				DroiyanAttackGameRuleInfo.SetDiedHeroInDeck(hero);
				DroiyanAttackGameRuleInfo.AddDiedHeroList(hero);

                if (hero != null)
                {
					AllyDeadInfo.Add(hero.UID);
                }
			}

			JSONNode enemyDataInfo = deadListInfo["enemy"];
			for (int i = 0; i < enemyDataInfo.Count; i++)
			{
				JSONNode data = enemyDataInfo[i];

				string enemyUID = data["hero_seq"].Value;
				// Enemy entries with an empty hero_seq are not recorded.
				if (!string.IsNullOrEmpty(enemyUID))
				{
					EnemyDeadInfo.Add(enemyUID);
				}
			}		
		}

		//////////////////////////////////////////////////////////////////////////
		// Enemy Info.

		JSONNode eInfo = JsonData_Ack["enemyinfo"];

		// SimpleJSON's missing-key node compares equal to null, so a reply without a grade keeps
		// the previous EnemyGrade.
		if (null != eInfo["grade"])
		{
			EnemyGrade = eInfo["grade"].AsInt;
		}

		JSONNode eHeroInfo = eInfo["hero_infos"];
		for (int i = 0; i < eHeroInfo.Count; i++)
		{
			JSONNode data = eHeroInfo[i];
			int slotIndex = data["slot"].AsInt;

			// Slot indices of 5 or higher are skipped, because the enemy array has five entries.
			if (EnemyHerosInfo.Length <= slotIndex)
			{
				continue;
			}

			HeroInfo newHeroInfo = new HeroInfo();

			newHeroInfo.UID = data["hero_seq"].Value;
			newHeroInfo.ResID = data["hero_index"].AsInt;
			newHeroInfo.Level = data["level"].AsFloat;
			newHeroInfo.Grade = data["grade"].AsFloat;
			newHeroInfo.Enchant = data["enchant"].AsFloat;
			newHeroInfo.Transcend = data["transcend"].AsFloat;

			newHeroInfo.WeaponID = data["weapon_seq"].Value;
			newHeroInfo.ArmorID = data["armor_seq"].Value;
			newHeroInfo.AccessoryID = data["accessory_seq"].Value;		

			newHeroInfo.TreeSkillIndex = data["skill_index"].AsFloat;
            newHeroInfo.TreeSkillIndex_Raid = data["skill_index_2"].AsFloat;
			newHeroInfo.MedicineUseAtk = data["medicine_attack_use"].AsFloat;
			newHeroInfo.MedicineUseDef = data["medicine_defense_use"].AsFloat;
			newHeroInfo.MedicineUseHp = data["medicine_hp_use"].AsFloat;

			// SetExtraInfo reads the remaining hero fields from the same node.
			newHeroInfo.SetExtraInfo(data);

			EnemyHerosInfo[slotIndex] = newHeroInfo;
			bExistHeros[slotIndex] = true;

			DroiyanAttackGameRuleInfo.AddEnemydHero(slotIndex, newHeroInfo);
		}

		for (int i = 0; i < EnemyDeadInfo.Count; i++)
		{
			string enemyUID = EnemyDeadInfo[i];
			
			DroiyanAttackGameRuleInfo.SetEnemydHero(enemyUID, true);
		}

		//--------------------------
		// 장비
		JSONNode eItemInfo = eInfo["item_infos"];
		for (int i = 0; i < eItemInfo.Count; i++)
		{
			JSONNode data = eItemInfo[i];

			EquipmentInfo newItem = new EquipmentInfo();

			newItem.SetProperty(data);
			newItem.SetOptionList(data);

			// Equipment is parsed before badges, so if a badge shares a UID with a piece of
			// equipment, the equipment entry is kept.
			if (!EnemyItems.ContainsKey(newItem.UID))
				EnemyItems.Add(newItem.UID, newItem);
		}

		//--------------------------
		// 뱃지
		JSONNode eBadgeInfo = eInfo["badge_infos"];
		for (int i = 0; i < eBadgeInfo.Count; i++)
		{
			JSONNode data = eBadgeInfo[i];

			BadgeInfo newItem = new BadgeInfo();

			newItem.isEquip = data["is_equip"].AsInt;
			newItem.SetProperty(data);
			newItem.SetEquipSlot(data["badge_type"].AsInt);
			newItem.SetOptionList(data);

			if (!EnemyItems.ContainsKey(newItem.UID))
				EnemyItems.Add(newItem.UID, newItem);
		}
	}

	/// <summary>
	/// Runs after the base completion and shows a popup chosen by Reason. Failed_AllyHeroCount and
	/// None show nothing here.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch (Reason)
		{
            case FailedReason.Failed_PlayerInfo:
            case FailedReason.Failed_BattleClear:
            case FailedReason.Failed_LoadAllyDead:
            case FailedReason.Failed_LoadEnemyInfo:
            case FailedReason.Failed_BattleStartStep:
            case FailedReason.Failed_StageByClient:
            case FailedReason.Failed_NoneHero:
            case FailedReason.Failed_Not6Grade:
            case FailedReason.Failed_HeroDied:
            case FailedReason.Failed_BattleEndStep:
            case FailedReason.Failed_RewardBox:
            case FailedReason.Failed_LoadEnemyGrade:

			case FailedReason.Failed_InvalidDifficulty:
			case FailedReason.Failed_NotInitDifficulty:
			case FailedReason.Failed_ParameterDifficulty:
			case FailedReason.Failed_MathchingDifficulty:
				{
					// The number shown is the current ErrorCode, which after Ack's mapping is
					// ErrorCode_HandledException rather than the server code. Confirming the popup
					// returns to the lobby.
					if (ErrorCode != 0)
					{
                        string text = Localization.Get("ErrorLoadInfo");
                        Game.stringBuilder.Length = 0;
                        Game.stringBuilder.AppendFormat("{0}({1})", text, ErrorCode);
                        text = Game.stringBuilder.ToString();

                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, text, MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                        Game.stringBuilder.Length = 0;
					}
				}
				break;

			case FailedReason.Failed_NotEnoughRefresh:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotEnoughRefresh"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.Failed_CompletedRefresh:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorCompletedRefresh"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.Failed_RewardBoxHeroMax:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFullHeroInventory"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.Failed_RewardBoxItemMax:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFullItemInventory"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.Failed_RewardBoxBadgeMax:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFullBadgeInventory"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;

			case FailedReason.Failed_TimeDroiyanAttack:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DroiyanNotice09"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
		}
	}

	/// <summary>
	/// Builds a level-1 hero with no equipment and grade parsed as a float. Its Type string comes
	/// from the resource's character type: Material gives "1", EventCharacter "2", EventMaterial
	/// "3", TranscendMaterial "4", and any other type "0". The hero and its book entry are added to
	/// the account only when bSendMessage is false.
	/// </summary>
	void SetGainedHero(string strItemSeq, string strItemGrade, int ResID, bool bSendMessage)
	{
		HeroInfo NewHero = new HeroInfo();

		NewHero.UID = strItemSeq;
		NewHero.ResID = ResID;
		NewHero.Level = 1;
		NewHero.Grade = float.Parse(strItemGrade);

		NewHero.WeaponID = string.Empty;
		NewHero.ArmorID = string.Empty;
		NewHero.AccessoryID = string.Empty;
		NewHero.ClearExtraInfo();
		NewHero.MakeTime = string.Empty;

		ResCreature ResChar = ResouceManager.instance.GetRes(NewHero.ResID);

		switch (ResChar.CharType)
		{
			case ResCreature.eCharacterType.Material:
				NewHero.Type = "1";
				break;

			case ResCreature.eCharacterType.EventCharacter:
				NewHero.Type = "2";
				break;

			case ResCreature.eCharacterType.EventMaterial:
				NewHero.Type = "3";
				break;

			case ResCreature.eCharacterType.TranscendMaterial:
				NewHero.Type = "4";
				break;

			default:
				NewHero.Type = "0";
				break;
		}

		NewHero.Transcend = 0;
		NewHero.bIsNew = true;

		if (!bSendMessage)
		{
			Singleton<AccountInfo>.instance.AddHero(NewHero);

			Singleton<AccountInfo>.instance.AddHeroBookItem(NewHero.ResID);
		}
	}

	/// <summary>
	/// The equipment slot is the slot enum's integer, written as a string. Options come from the
	/// reply node, while enchant and transcend start at 0. The item is added to the account only
	/// when bSendMesage is false.
	/// </summary>
	void SetGainedEquipments(string strItemSeq, string strItemGrade, int ResID, ItemRes.EItemType itemType, JSONNode temp, bool bSendMesage)
	{
		EquipmentInfo NewEquip = new EquipmentInfo();

		NewEquip.UID = strItemSeq;
		NewEquip.ResID = ResID;
		
		switch (itemType)
		{
			case ItemRes.EItemType.Weapon:
				NewEquip.EquipSlot = ((int)ItemRes.EEquipmentSlotType.Weapon).ToString();
				break;
			case ItemRes.EItemType.Armor:
				NewEquip.EquipSlot = ((int)ItemRes.EEquipmentSlotType.Armor).ToString();
				break;
			case ItemRes.EItemType.Acces:
				NewEquip.EquipSlot = ((int)ItemRes.EEquipmentSlotType.Accessory).ToString();
				break;
		}

		NewEquip.Grade = float.Parse(strItemGrade);

		NewEquip.SetOptionList(temp);

		NewEquip.Enchant = 0;
		NewEquip.Enchant_Point = 0;
		NewEquip.bIsNew = true;

		NewEquip.TranscendValue = 0;

		if (!bSendMesage)
		{
			Singleton<AccountInfo>.instance.AddEquipment(NewEquip);
		}
	}

	/// <summary>
	/// Every badge property comes from the reply node itself. The new badge is marked as new and
	/// unequipped.
	/// </summary>
	void SetGainedBadge(string strItemSeq, string strItemGrade, string strItemIndex, JSONNode temp, bool bSendMesage)
	{
		BadgeInfo NewBadge = new BadgeInfo();

		NewBadge.SetProperty(temp);
		NewBadge.SetOptionList(temp);
		NewBadge.SetEquipSlot(temp["badge_type"].AsInt);
		NewBadge.bIsNew = true;
		NewBadge.isEquip = 0;
		
		if (!bSendMesage)
		{
			Singleton<AccountInfo>.instance.AddBadge(NewBadge);
		}
	}

	/// <summary>
	/// The account count is replaced with the server's remain_amount, not increased; addCount
	/// carries add_amount for the reward list. Int32.Parse requires remain_amount to be numeric.
	/// </summary>
	void SetGainedMedicine(string strItemSeq, string strItemGrade, string strItemIndex, ItemRes.EItemType itemType, JSONNode temp, out int addCount)
	{
		addCount = temp["add_amount"].AsInt;
		string remainCount = temp["remain_amount"].Value;
		switch (itemType)
		{
			case ItemRes.EItemType.MedicineAtk:
				Singleton<AccountInfo>.instance.Account.MedicineAtkCount = System.Int32.Parse(remainCount);
				break;
			case ItemRes.EItemType.MedicineDef:
				Singleton<AccountInfo>.instance.Account.MedicineDefCount = System.Int32.Parse(remainCount);
				break;
			case ItemRes.EItemType.MedicineHp:
				Singleton<AccountInfo>.instance.Account.MedicineHPCount = System.Int32.Parse(remainCount);
				break;
			case ItemRes.EItemType.ExpUpSmallPotion:
				Singleton<AccountInfo>.instance.Account.SmallExpPotionCount= System.Int32.Parse(remainCount);
				break;
			case ItemRes.EItemType.ExpUpMiddlePotion:
				Singleton<AccountInfo>.instance.Account.MiddleExpPotionCount = System.Int32.Parse(remainCount);
				break;
			case ItemRes.EItemType.ExpUpBigPotion:
				Singleton<AccountInfo>.instance.Account.BigExpPotionCount = System.Int32.Parse(remainCount);
				break;
		}
	}

	/// <summary>
	/// Relic tickets take remain_amount through AsInt. The other kinds assign the JSON node
	/// directly, using SimpleJSON's implicit conversion to the field's type.
	/// </summary>
	void SetGainStoneAndTicket(ItemRes.EItemType itemType, JSONNode temp, out int addCount)
	{
		addCount = temp["add_amount"].AsInt;
		switch (itemType)
		{
			case ItemRes.EItemType.DefStone:
				Singleton<AccountInfo>.instance.Account.defStone = temp["remain_amount"];
				break;
			case ItemRes.EItemType.MeleeStone:
				Singleton<AccountInfo>.instance.Account.meleeStone = temp["remain_amount"];
				break;
			case ItemRes.EItemType.RangedStone:
				Singleton<AccountInfo>.instance.Account.rangeStone = temp["remain_amount"];
				break;
			case ItemRes.EItemType.HealStone:
				Singleton<AccountInfo>.instance.Account.healStone = temp["remain_amount"];
				break;

			case ItemRes.EItemType.RelicTicket:
				Singleton<AccountInfo>.instance.Account.Relic_TicketCount = temp["remain_amount"].AsInt;
				break;

			case ItemRes.EItemType.ExchangeTicket:
				Singleton<AccountInfo>.instance.Account.exchangeTicket = temp["remain_amount"];
				break;
			case ItemRes.EItemType.ChooseStone:
				Singleton<AccountInfo>.instance.Account.chooseTicket = temp["remain_amount"];
				break;
		}
	}

	/// <summary>
	/// Popup callback. It ignores the button result and always returns to the lobby.
	/// </summary>
	void MessageBoxCallback_ReturnLobby(bool bResult)
	{
		ReturnLobby();
	}

	/// <summary>
	/// In tower battle mode, this pops screen states off the stack until the top is BattleMode,
	/// MainLobby or DroiyanAttackUI; one of those must be somewhere on the stack. When the top ends
	/// up as DroiyanAttackUI, it finds the MainLobbyController in the scene and calls its
	/// ReturnLobby.
	/// </summary>
	void ReturnLobby()
	{
		if (SceneController.Mode == SceneController.EBattleMode.DroiyanAttack &&
		        ScreenChanger.StackFunc.Count > 0)
		{
			while (ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.BattleMode &&
				       ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.MainLobby &&
				       ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.DroiyanAttackUI)
			{
				ScreenChanger.StackFunc.Pop();
			}
		}		

		if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.DroiyanAttackUI)
		{
			GameObject MainLobbyControllerObject = GameObject.Find("MainLobbyController");
			if (MainLobbyControllerObject != null)
			{
				MainLobbyController main_ctrl = MainLobbyControllerObject.GetComponent<MainLobbyController>();
				
                main_ctrl.ReturnLobby();
			}
		}
	}

	/// <summary>
	/// Counts the filled enemy slots. For example, heroes in slots 0, 2 and 4 give 3.
	/// </summary>
	public int GetEnemyCount()
	{
		int Count = 0;
		for (int i = 0; i < EnemyHerosInfo.Length; ++i)
		{
			if (EnemyHerosInfo[i] != null)
			{
				++Count;
			}
		}

		return Count;
	}

	/// <summary>
	/// Reloads the first scene in the build list.
	/// </summary>
	void HackCallback(bool bResult)
	{
		Application.LoadLevel(0);
	}
}
