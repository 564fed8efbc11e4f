/*
 * Handles every weekly dungeon request (lobby info, start, end, revival, summoning and stone
 * exchange) through one Request call that picks parameters and an ack handler by reqType.
 * Sensitive numbers live only as AES-encrypted strings behind int properties, so each read
 * decrypts and parses. Ack turns known server error codes into a FailedReason and a handled error,
 * and Completed shows a localized popup for some of those reasons. The handlers write results into
 * the AccountInfo singleton and into this object's properties, which later requests read back,
 * such as the gained stone counts that the Summon request sends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class WebProtocol_WeeklyDungeon : WebProtocol {
#region Enumeration
	/// <summary>
	/// The int value of each member is sent as the type parameter, so LobbyInfo goes as 0 and
	/// ExchangeStone as 7; reordering or inserting members changes what the server receives.
	/// </summary>
	public enum ReqType {
		LobbyInfo = 0,
		DungeonStart,
		DungeonEnd,
		Revival,
		Summon,
		ReSummon,
		SummoComplete,
		ExchangeStone
	};

	public enum ESendBossType {
		Defence = 0,
		Melee = 5,
		Ranged = 10,
		Heal = 15
	};

	/// <summary>
	/// Ack sets Reason from the server error code and Completed picks a popup by it; None means
	/// success or a code with no mapped reason.
	/// </summary>
	public enum FailedReason {
		None = 0,
		HackCheck,
		InvalidDiffculity,
		InvalidBoss,
		AlreadyGameClear,
		InvalidDungeonInfo,
		FullHeroInventory,
		NoEnoughSummonStone,
		FailedSummon,
		NoExistSummonHero,
		NoReSummon,
		CloseDiabolic,
		NoExchangeInfo,
		NeedExchangeTicket,
		NeedStone,
		NeedChooseTicket,
		NoExchangeStone,
		NeedGem
	};
#endregion
#region private member variable
	/// <summary>
	/// Chooses which fields Request sends and which ack handler gets the reply; set it before
	/// calling Request.
	/// </summary>
	public ReqType	reqType;
	/// <summary>
	/// Each encrypted_ field holds an AES-encrypted decimal string and is read and written only
	/// through its matching property below.
	/// </summary>
	private string  encrypted_LastClearTime;
	private string encrypted_DayOfWeek;
	private string encrypted_Difficulty;
	private string encrypted_BossType;
	private string encrypted_MapIndex;
	private string encrypted_HeroResId;
	private string encrypted_HeroGrade;
	private string encrypted_GainGold;
	private string encrypted_GainDefence;
	private string encrypted_GainMelee;
	private string encrypted_GainRange;
	private string encrypted_GainHeal;

	private string encrypted_DefenceStone_Minus;
	private string encrypted_MeleeStone_Minus;
	private string encrypted_RangedStone_Minus;
	private string encrypted_HealStone_Minus;

	private string encrypted_DefenceStone_Plus;
	private string encrypted_MeleeStone_Plus;
	private string encrypted_RangedStone_Plus;
	private string encrypted_HealStone_Plus;

	private string encrypted_GainExchangeTicket;

	/// <summary>
	/// Local clock at the first DungeonEnd send, passed with the server's end time to
	/// HackChecker_End_Speed.
	/// </summary>
	private DateTime EndLocalTime;
	private string EndTime;

	private FailedReason Reason;
#endregion
#region A private functions
	/// <summary>
	/// Only gold, boss type, difficulty, the four gained stone counts and the exchange ticket count
	/// start at 0; the other encrypted values get a value only through their setters, so they must
	/// be assigned before Request or a getter reads them.
	/// </summary>
	public WebProtocol_WeeklyDungeon() : base() {
		iGainGold = 0;

		iBossType = 0;

		iDifficulty = 0;

		iGainDefenceStone = 0;
		iGainMeleeStone = 0;
		iGainRangedStone = 0;
		iGainHealStone = 0;

		iGainExchangeTicket = 0;
	}
#endregion
#region B property
	/// <summary>
	/// Holds the server time string of the last clear, from last_time in the lobby reply or time in
	/// the dungeon end reply, kept encrypted.
	/// </summary>
	public string lastClearTime {
		get {
			return Utility.AES.AESDecrypt128(encrypted_LastClearTime);
		}
		set {
			encrypted_LastClearTime = Utility.AES.AESEncrypt128(value.ToString());
		}
	}
	/// <summary>
	/// Each int property encrypts value.ToString() on set and decrypts then int.Parse on get, e.g.
	/// setting 3 stores the encryption of "3" and reading it back parses "3" to 3.
	/// </summary>
	public int iDayOfWeek {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_DayOfWeek));
		}
		set {
			encrypted_DayOfWeek = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iDifficulty {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_Difficulty));
		}
		set {
			encrypted_Difficulty = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iBossType {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_BossType));
		}
		set {
			encrypted_BossType = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iMapIndex {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_MapIndex));
		}
		set {
			encrypted_MapIndex = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iHeroResId {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_HeroResId));
		}
		set {
			encrypted_HeroResId = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	/// <summary>
	/// byte.Parse on read cannot overflow, because the setter only ever stores a byte's text, 0 to
	/// 255.
	/// </summary>
	public byte byHeroGrade {
		get {
			return byte.Parse(Utility.AES.AESDecrypt128(encrypted_HeroGrade));
		}
		set {
			encrypted_HeroGrade = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iGainGold {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainGold));
		}
		set {
			encrypted_GainGold = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	/// <summary>
	/// AckDungeonEnd fills these four from the reward reply, and the Summon request sends the same
	/// four as its stone counts.
	/// </summary>
	public int iGainDefenceStone {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainDefence));
		}
		set {
			encrypted_GainDefence = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iGainMeleeStone {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainMelee));
		}
		set {
			encrypted_GainMelee = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iGainRangedStone {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainRange));
		}
		set {
			encrypted_GainRange = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iGainHealStone {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainHeal));
		}
		set {
			encrypted_GainHeal = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	/// <summary>
	/// The _Minus and _Plus values are sent only by the ExchangeStone request, as the del_ and add_
	/// count for each stone type.
	/// </summary>
	public int iDefenceStone_Minus {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_DefenceStone_Minus));
		}
		set {
			encrypted_DefenceStone_Minus = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iMeleeStone_Minus {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_MeleeStone_Minus));
		}
		set {
			encrypted_MeleeStone_Minus = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iRangedStone_Minus {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_RangedStone_Minus));
		}
		set {
			encrypted_RangedStone_Minus = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iHealStone_Minus {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_HealStone_Minus));
		}
		set {
			encrypted_HealStone_Minus = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iDefenceStone_Plus {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_DefenceStone_Plus));
		}
		set {
			encrypted_DefenceStone_Plus = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iMeleeStone_Plus {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_MeleeStone_Plus));
		}
		set {
			encrypted_MeleeStone_Plus = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iRangedStone_Plus {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_RangedStone_Plus));
		}
		set {
			encrypted_RangedStone_Plus = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	public int iHealStone_Plus {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_HealStone_Plus));
		}
		set {
			encrypted_HealStone_Plus = Utility.AES.AESEncrypt128(value.ToString());
		}
	}
	public int iGainExchangeTicket {
		get {
			return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainExchangeTicket));
		}
		set {
			encrypted_GainExchangeTicket = Utility.AES.AESEncrypt128(value.ToString());
		}
	}

	/// <summary>
	/// Read-only to callers; Ack rewrites it on every reply.
	/// </summary>
	public FailedReason reason {
		get {
			return Reason;
		}
	}
#endregion

#region C protected override function

	/// <summary>
	/// A false base.Request stops here with nothing sent. Every request starts with the fixed
	/// packet_type and the type number, and each case adds its own fields and posts with its own
	/// ack handler.
	/// </summary>
	override public bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null) {
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<WebProtocol.Parameter>	protocols = new List<WebProtocol.Parameter>();
		protocols.Add(new WebProtocol.Parameter("packet_type", "152"));
		protocols.Add(new WebProtocol.Parameter("type", ((int)reqType).ToString()));

		switch (reqType) {
			case ReqType.LobbyInfo:
				StartCoroutine(httpPost(protocols, AckLobbyInfo));
			  break;
			case ReqType.DungeonStart:
			  	// Party is the account's current deck index; difficulty and boss type come from
			  	// this object's encrypted properties.
			  	protocols.Add(new WebProtocol.Parameter("party", Singleton<AccountInfo>.instance.currentDeckIndex.ToString()));
			  	protocols.Add(new WebProtocol.Parameter("difficulty", iDifficulty.ToString()));
			  	protocols.Add(new WebProtocol.Parameter("boss_type", iBossType.ToString()));

				StartCoroutine(httpPost(protocols, AckDungeonStart));
			  break;
			case ReqType.DungeonEnd:
				protocols.Add(new WebProtocol.Parameter("party", Singleton<AccountInfo>.instance.currentDeckIndex.ToString()));
				// Battle stats come from GameController statics; the damage and heal maxima are
				// cast to int, so a fractional value such as 152.7 would be sent as 152.
				protocols.Add(new WebProtocol.Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
				protocols.Add(new WebProtocol.Parameter("action_count", GameController.TotAttackCount.ToString()));
				protocols.Add(new WebProtocol.Parameter("heal_count", GameController.TotHealCount.ToString()));
				protocols.Add(new WebProtocol.Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));

				StartCoroutine(httpPost(protocols, AckDungeonEnd));

				// Set only on the first attempt, so a retry keeps the original end moment for the
				// speed check in AckDungeonEnd.
				if(!bIsRetry)
					EndLocalTime = System.DateTime.Now;
			  break;
			case ReqType.Revival:
			  	StartCoroutine(httpPost(protocols, AckRevival));
			  break;
			case ReqType.Summon:
			  	// Sends the chosen grade and the counts held in the iGain stone properties, which
			  	// AckDungeonEnd last filled unless the caller changed them.
			  	protocols.Add(new WebProtocol.Parameter("recallgrade", byHeroGrade.ToString()));
			  	protocols.Add(new WebProtocol.Parameter("defence_count", iGainDefenceStone.ToString()));
				protocols.Add(new WebProtocol.Parameter("melee_count", iGainMeleeStone.ToString()));
				protocols.Add(new WebProtocol.Parameter("ranged_count", iGainRangedStone.ToString()));
				protocols.Add(new WebProtocol.Parameter("heal_count", iGainHealStone.ToString()));

				StartCoroutine(httpPost(protocols, AckSummon));
			  break;
			case ReqType.ReSummon:
			  	StartCoroutine(httpPost(protocols, AckReSummon));
			  break;
			case ReqType.SummoComplete:
			  	StartCoroutine(httpPost(protocols, AckSummonComplete));
			  break;
			case ReqType.ExchangeStone:
			  	protocols.Add(new WebProtocol.Parameter("del_defence_count", iDefenceStone_Minus.ToString()));
				protocols.Add(new WebProtocol.Parameter("del_melee_count", iMeleeStone_Minus.ToString()));
				protocols.Add(new WebProtocol.Parameter("del_ranged_count", iRangedStone_Minus.ToString()));
				protocols.Add(new WebProtocol.Parameter("del_heal_count", iHealStone_Minus.ToString()));

			  	protocols.Add(new WebProtocol.Parameter("add_defence_count", iDefenceStone_Plus.ToString()));
				protocols.Add(new WebProtocol.Parameter("add_melee_count", iMeleeStone_Plus.ToString()));
				protocols.Add(new WebProtocol.Parameter("add_ranged_count", iRangedStone_Plus.ToString()));
				protocols.Add(new WebProtocol.Parameter("add_heal_count", iHealStone_Plus.ToString()));

				StartCoroutine(httpPost(protocols, AckExchangeStone));
			  break;
		}

		return true;


	}

	/// <summary>
	/// Reason is cleared first, so no value from an earlier reply survives a new one. A transport
	/// error sets ErrorCode_CannotConnect and calls Failed. Otherwise the body is parsed into
	/// JsonData_Ack and the code is matched: 0 stays 0, a listed code sets Reason and becomes
	/// ErrorCode_HandledException without calling Failed, and an unlisted code calls Failed and is
	/// returned as is. For example, 1158 sets NeedExchangeTicket and returns
	/// ErrorCode_HandledException.
	/// </summary>
	override protected int Ack(bool bError, string result) {
		Reason = FailedReason.None;
		if (bError) {
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);

		switch (ErrorCode) {
			case 0:
				Reason = FailedReason.None;
				break;
			case 1132:
				Reason = FailedReason.NoEnoughSummonStone;
				break;
			case 1133:
				Reason = FailedReason.FailedSummon;
				break;
			case 1136:
				Reason = FailedReason.FullHeroInventory;
				break;
			case 1134:
				Reason = FailedReason.NoExistSummonHero;
				break;
			case 1143:
				Reason = FailedReason.NoReSummon;
				break;
			case 1150:
				Reason = FailedReason.NeedGem;
				break;
			case 1157:
				Reason = FailedReason.NoExchangeInfo;
				break;
			case 1158:
				Reason = FailedReason.NeedExchangeTicket;
				break;
			case 1159:
				Reason = FailedReason.NeedStone;
				break;
			case 1160:
				Reason = FailedReason.NeedChooseTicket;
				break;
			case 1161:
				Reason = FailedReason.NoExchangeStone;
				break;
			case 1162:
				Reason = FailedReason.CloseDiabolic;
				break;
			default:
				Failed(ErrorCode.ToString());
				return ErrorCode;
		}

		if(ErrorCode != 0)
			ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}

	/// <summary>
	/// After base.Completed, shows a confirm popup with localized text for the listed reasons;
	/// FailedSummon and NoExistSummonHero share one text, while the exchange reasons and NeedGem
	/// show nothing here.
	/// </summary>
	protected override void Completed(bool bError, string result) {
		base.Completed(bError, result);

		switch(Reason) {
			case FailedReason.AlreadyGameClear:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
					Localization.Get("ErrorWeeklyDungeonAlreadyGameClear"));
				break;
			case FailedReason.NoEnoughSummonStone:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
					Localization.Get("ErrorWeeklyDungeonNoEnoughsummonStone"));
				break;
			case FailedReason.FailedSummon:
			case FailedReason.NoExistSummonHero:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
					Localization.Get("ErrorWeeklyDungeonFailedSummon"));
				break;
			case FailedReason.FullHeroInventory:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
					Localization.Get("ErrorWeeklyDungeonFullHeroInventory"));
				break;
			case FailedReason.NoReSummon:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
					Localization.Get("ErrorWeeklyDungeonNoResumon"));
				break;
			case FailedReason.CloseDiabolic:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
					Localization.Get("ErrorWeeklyDungeonCloseDiabolic"));
				break;
			case FailedReason.NoExchangeInfo:
				break;
			case FailedReason.NeedExchangeTicket:
				break;
			case FailedReason.NeedStone:
				break;
			case FailedReason.NeedChooseTicket:
				break;
			case FailedReason.NoExchangeStone:
				break;
		}
	}
#endregion

	/// <summary>
	/// A nonzero ErrorCode still ends in Succeed with nothing stored, leaving the outcome in
	/// reason; the other handlers below follow the same pattern.
	/// </summary>
	void AckLobbyInfo(bool bError, string result) {
		Ack(bError, result);
		if (ErrorCode != 0) {
			Succeed(result);
			return;
		}

		JSONNode jsonUserInfo = JsonData_Ack["user_info"];

		// Stone and ticket counts are taken from user_info through SimpleJSON's string conversion
		// and replace the account values.
		Singleton<AccountInfo>.instance.Account.defStone = jsonUserInfo["defence_stone"];
		Singleton<AccountInfo>.instance.Account.rangeStone = jsonUserInfo["ranged_stone"];
		Singleton<AccountInfo>.instance.Account.meleeStone = jsonUserInfo["melee_stone"];
		Singleton<AccountInfo>.instance.Account.healStone = jsonUserInfo["heal_stone"];

		Singleton<AccountInfo>.instance.Account.lastDifficulty = jsonUserInfo["last_difficulty"].AsInt;

		Singleton<AccountInfo>.instance.Account.exchangeTicket = jsonUserInfo["exchange_ticket"];
		Singleton<AccountInfo>.instance.Account.chooseTicket = jsonUserInfo["choose_ticket"];

		Singleton<AccountInfo>.instance.RefreshWeeklyDungeonTime = System.DateTime.Now;

		string n_time = JsonData_Ack["time"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(n_time);


		lastClearTime = jsonUserInfo["last_time"];
		// Read after SetServerTime has been given this reply's time; System.DayOfWeek numbers
		// Sunday as 0 through Saturday as 6.
		iDayOfWeek = (int)Singleton<AccountInfo>.instance.serverTime.DayOfWeek;

		Succeed(result);
	}

	/// <summary>
	/// battleFriends is cleared on every reply, failed or not, because this runs before the error
	/// check.
	/// </summary>
	void AckDungeonStart(bool bError, string result) {
		Ack(bError, result);
		Singleton<AccountInfo>.instance.battleFriends.Clear();

		if (ErrorCode != 0) {
			Succeed(result);
			return;
		}

		// The local start moment and the server time are both recorded, and the same server time
		// string is passed to HackChecker_Start_Speed.
		Singleton<AccountInfo>.instance.startedLocalTime = System.DateTime.Now;

		string n_time = JsonData_Ack["time"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(n_time);
		HackChecker.HackChecker_Start_Speed(n_time);

		// map_index must be an integer string, since int.Parse throws on anything else.
		iMapIndex = int.Parse(JsonData_Ack["map_index"].Value);
		Singleton<AccountInfo>.instance.SetServerTime(JsonData_Ack["time"].Value);

		Succeed(result);
	}

	void AckDungeonEnd(bool bError, string result) {
		Ack(bError, result);
		if (ErrorCode != 0) {
			Succeed(result);
			return;
		}

		// Gains are stored encrypted for later reads and for the Summon request; each key must
		// hold an integer string or int.Parse throws.
		iGainGold = int.Parse(JsonData_Ack["gold"].Value);
		iGainDefenceStone = int.Parse(JsonData_Ack["adddefence"].Value);
		iGainMeleeStone = int.Parse(JsonData_Ack["addmelee"].Value);
		iGainRangedStone = int.Parse(JsonData_Ack["addranged"].Value);
		iGainHealStone = int.Parse(JsonData_Ack["addheal"].Value);
		iGainExchangeTicket = int.Parse(JsonData_Ack["addexchange_ticket"].Value);

		// Account.Gold is kept as text, so it is parsed, increased by the gain and written back,
		// e.g. "1200" plus 300 gives "1500".
		Singleton<AccountInfo>.instance.Account.Gold = (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) + iGainGold).ToString();

		// Stone and ticket counts are replaced by the server's now totals rather than having the
		// gains added, so they match the server after each clear.
		Singleton<AccountInfo>.instance.Account.defStone = JsonData_Ack["nowdefence"].Value;
		Singleton<AccountInfo>.instance.Account.rangeStone = JsonData_Ack["nowranged"].Value;
		Singleton<AccountInfo>.instance.Account.meleeStone = JsonData_Ack["nowmelee"].Value;
		Singleton<AccountInfo>.instance.Account.healStone = JsonData_Ack["nowheal"].Value;
		Singleton<AccountInfo>.instance.Account.exchangeTicket = JsonData_Ack["nowexchange_ticket"].Value;

		// The same reply time becomes the last clear time and, with EndLocalTime, is passed to
		// HackChecker_End_Speed before the account's server time is updated.
		EndTime = JsonData_Ack["time"].Value;
		lastClearTime = JsonData_Ack["time"].Value;
		HackChecker.HackChecker_End_Speed(EndTime, EndLocalTime);

		Singleton<AccountInfo>.instance.SetServerTime(EndTime);
		Singleton<AccountInfo>.instance.RefreshWeeklyDungeonTime = System.DateTime.Now;
		// Stores whatever iDifficulty this object holds, which is the value sent with DungeonStart
		// if it was not changed since.
		Singleton<AccountInfo>.instance.Account.lastDifficulty = iDifficulty;

		// Each regular quest is queued on the quest-complete popup with its index and
		// qualification only; this handler queues quests but does not open the popup.
		JSONNode jsonQuestArr = JsonData_Ack["user_quest"];
		if (jsonQuestArr != null) {
			for (int i = 0 ; i < jsonQuestArr.Count ; ++i) {
				JSONNode jsonQuest = jsonQuestArr[i];
				PopupMessageBox_QuestComplete.QuestInfo qInfo = new PopupMessageBox_QuestComplete.QuestInfo();
				qInfo.QuestIdx = jsonQuest["quest_index"].AsInt;
				qInfo.Qualification = jsonQuest["qualification"].AsInt;

				Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(qInfo);
			}
		}

		// Story quests also carry action and level and are marked as StoryQuest.
		JSONNode jsonStoryQuestArr = JsonData_Ack["user_story_quest"];
		for (int i = 0 ; i < jsonStoryQuestArr.Count ; ++i) {
			JSONNode jsonQuest = jsonStoryQuestArr[i];
			PopupMessageBox_QuestComplete.QuestInfo qInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			qInfo.QuestIdx = jsonQuest["quest_index"].AsInt;

			qInfo.QuestAction = jsonQuest["quest_action"].AsInt;
			qInfo.Qualification = jsonQuest["qualification"].AsInt;
			qInfo.QuestLevel = jsonQuest["level"].AsInt;
			qInfo.type = ResQuest.EQuestType.StoryQuest;

			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(qInfo);
		}



		Succeed(result);
	}

	/// <summary>
	/// Revival only updates the gem count from the crystal field of the reply.
	/// </summary>
	void AckRevival(bool bError, string result) {
		Ack(bError, result);
		if (ErrorCode != 0) {
			Succeed(result);
			return;
		}

		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;

		Succeed(result);
	}


	/// <summary>
	/// Only the summoned hero's id and grade are kept here, encrypted; no hero is added to the
	/// account, which happens in AckSummonComplete through AddHero.
	/// </summary>
	void AckSummon(bool bError, string result) {
		Ack(bError, result);
		if (ErrorCode != 0) {
			Succeed(result);
			return;
		}

		iHeroResId = JsonData_Ack["hero_index"].AsInt;
		// The int is cast to byte, which in the default unchecked context keeps the low 8 bits,
		// e.g. 300 becomes 44.
		byHeroGrade = (byte)JsonData_Ack["hero_grade"].AsInt;

		Succeed(result);
	}

	/// <summary>
	/// Differs from AckSummon only in also updating the gem count from crystal.
	/// </summary>
	void AckReSummon(bool bError, string result) {
		Ack(bError, result);
		if (ErrorCode != 0) {
			Succeed(result);
			return;
		}

		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
		iHeroResId = JsonData_Ack["hero_index"].AsInt;
		byHeroGrade = (byte)JsonData_Ack["hero_grade"].AsInt;

		Succeed(result);
	}

	/// <summary>
	/// Stones are replaced with the server's totals, the returned hero is built from hero_info and
	/// added as new, and any quests are queued before the popup opens.
	/// </summary>
	void AckSummonComplete(bool bError, string result) {
		Ack(bError, result);
		if (ErrorCode != 0) {
			Succeed(result);
			return;
		}
		
		Singleton<AccountInfo>.instance.Account.defStone = JsonData_Ack["defence_stone"].Value;
		Singleton<AccountInfo>.instance.Account.meleeStone = JsonData_Ack["melee_stone"].Value;
		Singleton<AccountInfo>.instance.Account.rangeStone = JsonData_Ack["ranged_stone"].Value;
		Singleton<AccountInfo>.instance.Account.healStone = JsonData_Ack["heal_stone"].Value;

		JSONNode jsonHeroInfo = JsonData_Ack["hero_info"];
		HeroInfo heroInfo = new HeroInfo();
		if (heroInfo != null) {
			// Numeric hero fields are read with AsInt or AsFloat and seq values as strings;
			// OwnerAccountID comes from the current account, not from the reply.
			heroInfo.UID = (string)jsonHeroInfo["hero_seq"];
			heroInfo.ResID = jsonHeroInfo["hero_index"].AsInt;
			heroInfo.Type = jsonHeroInfo["type"].Value;
			heroInfo.OwnerAccountID = Singleton<AccountInfo>.instance.Account.UID;
			heroInfo.Level = jsonHeroInfo["level"].AsFloat;
			heroInfo.Grade = jsonHeroInfo["grade"].AsFloat;
			heroInfo.Enchant = jsonHeroInfo["enchant"].AsFloat;
			heroInfo.EnchantPoint = jsonHeroInfo["enchant_point"].AsInt;
			heroInfo.Exp = jsonHeroInfo["exp"].AsFloat;
			heroInfo.Transcend = jsonHeroInfo["transcend"].AsFloat;
			heroInfo.WeaponID = jsonHeroInfo["weapon_seq"].Value;
			heroInfo.ArmorID = jsonHeroInfo["armor_seq"].Value;
			heroInfo.AccessoryID = jsonHeroInfo["accessory_seq"].Value;
			heroInfo.MakeTime = jsonHeroInfo["make_time"].Value.ToString();

			// 트리 스킬 정보
			heroInfo.TreeSkillIndex = jsonHeroInfo["skill_index"].AsFloat;
			heroInfo.TreeSkillPoint = jsonHeroInfo["skill_point"].AsInt;
			heroInfo.TreeSkillIndex_Raid = jsonHeroInfo["skill_index_2"].AsFloat;
			heroInfo.TreeSkillPoint_Raid = jsonHeroInfo["skill_point_2"].AsInt;

			heroInfo.RebirthCount = jsonHeroInfo["rebirth_count"].AsInt;




			// Marked new before AddHero, so the hero is added already flagged; AddHeroBookItem
			// then records its ResID.
			heroInfo.bIsNew = true;

			Singleton<AccountInfo>.instance.AddHero(heroInfo);

			Singleton<AccountInfo>.instance.AddHeroBookItem(heroInfo.ResID, false);

			// Grade above 4 opens the FBRequest popup with the hero id, and above 5 also sends a
			// system chat message, e.g. grade 5 gives only the popup and grade 6 gives both.
			if (heroInfo.Grade > 4) {
				Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.HeroSummon, new int[]{heroInfo.ResID});

				if(heroInfo.Grade > 5)
					Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(UITextListChat.EMsgSystem.Summon, heroInfo.ResID.ToString());
			}
		}

		JSONNode jsonQuestArr = JsonData_Ack["user_quest"];

		if (jsonQuestArr != null) {
			for (int i = 0 ; i < jsonQuestArr.Count ; ++i) {
				JSONNode jsonQuest = jsonQuestArr[i];
				PopupMessageBox_QuestComplete.QuestInfo qInfo = new PopupMessageBox_QuestComplete.QuestInfo();
				qInfo.QuestIdx = jsonQuest["quest_index"].AsInt;
				qInfo.Qualification = jsonQuest["qualification"].AsInt;

				Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(qInfo);
			}
		}

		// The popup is opened even when this reply queued no quest.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);

		Succeed(result);
	}

	/// <summary>
	/// Exchange results replace all four stone counts and both ticket counts with the server's
	/// values.
	/// </summary>
	void AckExchangeStone(bool bError, string result) {
		Ack(bError, result);
		if (ErrorCode != 0) {
			Succeed(result);
			return;
		}

		Singleton<AccountInfo>.instance.Account.defStone = JsonData_Ack["defence_stone"].Value;
		Singleton<AccountInfo>.instance.Account.meleeStone = JsonData_Ack["melee_stone"].Value;
		Singleton<AccountInfo>.instance.Account.rangeStone = JsonData_Ack["ranged_stone"].Value;
		Singleton<AccountInfo>.instance.Account.healStone = JsonData_Ack["heal_stone"].Value;

		Singleton<AccountInfo>.instance.Account.exchangeTicket = JsonData_Ack["exchange_ticket"].Value;
		Singleton<AccountInfo>.instance.Account.chooseTicket = JsonData_Ack["choose_ticket"].Value;

		Succeed(result);
	}

	void HackCallback(bool bResult) {
		Application.LoadLevel(0);
	}
}
