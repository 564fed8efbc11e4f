/*
 * Client-side request wrappers for hero management actions, each derived from WebProtocol. Each
 * class builds a parameter list of hero seqs plus a packet_type, posts it through the httpPost
 * coroutine, and applies the server's JSON reply to the AccountInfo singleton in its ack handler.
 * Request returns false without posting when base.Request refuses. Ack handlers call Ack first and
 * return early on any ErrorCode other than NONE; otherwise they update gold and hero fields,
 * delete consumed heroes, equipment and badges, queue quest completions on the popup, and call
 * Succeed. Callers set the uid fields or properties before calling Request; the enchant class
 * chains several requests over a queue of materials.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------
// 영웅 강화
//----------------------------------------
public class WebProtocol_HeroEnchant : WebProtocol
{
	/// <summary>
	/// Hero being enchanted. It is sent as hero_seq on every request of a chain and used in the ack
	/// to look the hero up.
	/// </summary>
	string HeroUID;
	/// <summary>
	/// Material seq for the current request, refreshed from the head of MaterialHeros before each
	/// post.
	/// </summary>
	string MaterialUID;
	/// <summary>
	/// is_success flag from the latest ack; Reset sets it back to false.
	/// </summary>
	bool bIsSuccess;

	/// <summary>
	/// One-based position of the material just processed within the chain, computed in the ack.
	/// </summary>
	public int lastSlotIndex = 0;
	/// <summary>
	/// Queue length snapshot taken when Request starts the chain; lastSlotIndex is measured against
	/// it.
	/// </summary>
	public int MaterialSlotCount = 0;
	/// <summary>
	/// Seconds httpPost_Delay waits before each chained follow-up request.
	/// </summary>
	public float fEnchantDelayTime = 0.01f;
	int iFirstCount = 0;

	/// <summary>
	/// Materials to try in order. The head is peeked for each request and dequeued only after its
	/// ack comes back without an error code.
	/// </summary>
	public Queue<string>	MaterialHeros = new Queue<string>();

	public WebProtocol_HeroEnchant() : base()
	{
	}

	public string heroUID {
		set { HeroUID = value; }
		get { return HeroUID; }
	}
	public string materialUID {
		set { MaterialUID = value; }
		get { return MaterialUID; }
	}
	public bool IsSuccess {
		get { return this.bIsSuccess; }
	}
	/// <summary>
	/// Clears only the success flag; the queue, slot counters and UIDs keep their values.
	/// </summary>
	protected override void	Reset()
	{
		base.Reset();

		this.bIsSuccess = false;
	}
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	/// <summary>
	/// Starts an enchant chain. The first request uses the queue head as material, or an empty
	/// material_seq when the queue is empty.
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( base.Request(InOnSucceed, InOnFailed) == false )
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("hero_seq", HeroUID));
		// 강화 큐에 있는 영웅을 재료로 한다.
		if (this.MaterialHeros.Count > 0)
			MaterialUID = this.MaterialHeros.Peek();
		else
			MaterialUID = string.Empty;
		parameters.Add(new Parameter("material_seq", MaterialUID));
		parameters.Add(new Parameter("packet_type", "14"));

		// Taken before any dequeue, so three queued materials give MaterialSlotCount 3 for the
		// whole chain.
		this.MaterialSlotCount = MaterialHeros.Count;

		StartCoroutine(httpPost(parameters, Ack_ReqHeroEnchant));

		iFirstCount = 0;
		return true;
	}

	/// <summary>
	/// Handles the ack for both the first and the chained requests. It applies gold, deleted items
	/// and the new enchant values and queues quest completions, then either sends the next material
	/// or finishes. An error code returns before the dequeue, so the chain stops with the failing
	/// material still at the head of the queue.
	/// </summary>
	void	Ack_ReqHeroEnchant(bool bError, string result)
	{
		base.Ack(bError, result);
		if( ErrorCode != (int)eErrorCode.NONE )
			return;

		// bool.Parse throws if the value is not a true/false string (case-insensitive).
		this.bIsSuccess = bool.Parse(JsonData_Ack["is_success"].Value);

		// 골드
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["user_gold"].Value;

		// 재료로 사라진 영웅 정보
		Singleton< AccountInfo >.instance.DeleteHero(JsonData_Ack["delete_hero_seq"].Value);

		// 재료로 사라진 무기 정보
		Singleton< AccountInfo >.instance.DeleteEquipment(JsonData_Ack["delete_weapon_seq"].Value);

		// 재료로 사라진 방어구 정보
		Singleton< AccountInfo >.instance.DeleteEquipment(JsonData_Ack["delete_armor_seq"].Value);

		// 재료로 사라진 장신구 정보
		Singleton< AccountInfo >.instance.DeleteEquipment(JsonData_Ack["delete_accessory_seq"].Value);

		// PrevEnchant keeps the value from before this step, so old and new enchant can be
		// compared after the update.
		HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(this.HeroUID);
		hero.PrevEnchant = hero.Enchant;
		// 강화수치
		hero.Enchant = JsonData_Ack["hero_enchant"].AsFloat;
		// 강화포인트
		hero.EnchantPoint = JsonData_Ack["hero_enchant_point"].AsInt;
		// 강화도
		hero.EnchantScore = JsonData_Ack["hero_reinforce_count"].AsInt;
		// Quest entries are added to the popup on every ack of the chain, but the popup opens only
		// once, when the chain ends.
		SimpleJSON.JSONNode stemp = JsonData_Ack["user_quest"];
		for( int i = 0; i < stemp.Count; ++i)
		{
			SimpleJSON.JSONNode	temp = stemp[i];

			PopupMessageBox_QuestComplete.QuestInfo	info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = temp["quest_index"].AsInt;
			info.Qualification = temp["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
		}

		// Story quests also carry an action and a level, and are tagged StoryQuest.
		SimpleJSON.JSONNode stempStory = JsonData_Ack["user_story_quest"];
		for (int i = 0; i < stempStory.Count; ++i)
		{
			SimpleJSON.JSONNode temp = stempStory[i];

			PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = temp["quest_index"].AsInt;
			info.QuestAction = temp["quest_action"].AsInt;
			info.Qualification = temp["qualification"].AsInt;
			info.QuestLevel = temp["level"].AsInt;
			info.type = ResQuest.EQuestType.StoryQuest;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
		}


		// Computed before the dequeue. With 3 materials, the first ack gives 3 - 3 + 1 = 1, the
		// second 3 - 2 + 1 = 2 and the third 3 - 1 + 1 = 3.
		lastSlotIndex = MaterialSlotCount - MaterialHeros.Count + 1;

		// 처리한 재료를 큐에서 제거
		if (this.MaterialHeros.Count > 0)
			this.MaterialHeros.Dequeue();

		// 강화 성공했거나 더이상 강화할 영웅이 없으면 처리
		if (this.bIsSuccess || !RecursiveHeroEnchantRequest())
		{
			// Reached when the server reports success, even with materials still queued, or when
			// RecursiveHeroEnchantRequest finds the queue empty. Intermediate acks therefore open
			// no popup and report nothing to the caller.
			Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.OpenMessageBox( null );
			Succeed(result);
		}
	}

	/// <summary>
	/// Posts the next queued material with the same hero and packet type, delayed by
	/// fEnchantDelayTime. It returns false without posting when the queue is empty, which tells the
	/// ack to finish the chain.
	/// </summary>
	private bool RecursiveHeroEnchantRequest()
	{
		if (this.MaterialHeros.Count == 0)
		{
			return false;
		}
		else
		{
			List<Parameter> parameters = new List<Parameter>();
			parameters.Add(new Parameter("hero_seq", HeroUID));
			// 강화 큐에 있는 영웅을 재료로 한다.
			MaterialUID = this.MaterialHeros.Peek();
			parameters.Add(new Parameter("material_seq", MaterialUID));
			parameters.Add(new Parameter("packet_type", "14"));

			// base.Request is not called again, so the request state set up by the first call
			// carries through the whole chain.
			StartCoroutine(httpPost_Delay(parameters, Ack_ReqHeroEnchant));

			return true;
		}
	}
	/// <summary>
	/// Waits fEnchantDelayTime seconds, then launches httpPost as its own coroutine; this coroutine
	/// ends right after starting it.
	/// </summary>
	protected IEnumerator httpPost_Delay(List< Parameter > parameters, OnResultDelegate result)
	{
		yield return new WaitForSeconds(fEnchantDelayTime);
		StartCoroutine(httpPost(parameters, result));
	}
}

//----------------------------------------
// 영웅 부활
//----------------------------------------
public class WebProtocol_HeroResurrect : WebProtocol
{
	string HeroUID;

	/// <summary>
	/// Hero built from the ack; it stays unassigned until an ack arrives without an error code.
	/// </summary>
	public HeroInfo GetHero;

	public WebProtocol_HeroResurrect() : base()
	{
	}

	public string heroUID {
		set { HeroUID = value; }
		get { return HeroUID; }
	}
	protected override void	Reset()
	{
		base.Reset();
	}
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		// HeroUID is cleared after completion, so heroUID must be set again before each Request.
		this.HeroUID = string.Empty;
	}
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( base.Request(InOnSucceed, InOnFailed) == false )
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("hero_seq", HeroUID));
		parameters.Add(new Parameter("packet_type", "136"));

		StartCoroutine(httpPost(parameters, AckResurrect));

		return true;
	}
	/// <summary>
	/// Replaces the resurrected hero. The old seq is removed from the account, and a new HeroInfo
	/// is added with the server's seq, resource id and rebirth count, level 1, grade 6, and
	/// enchant, exp and skill tree values zeroed.
	/// </summary>
	private void AckResurrect(bool bError, string result)
	{
		base.Ack(bError, result);
		if( ErrorCode != (int)eErrorCode.NONE )
			return;

        // Deletes by the HeroUID that was sent, not by a seq taken from the reply.
        Singleton<AccountInfo>.instance.DeleteHero(HeroUID);

        GetHero = new HeroInfo();

		GetHero.UID = JsonData_Ack["hero_seq"].Value;
		GetHero.ResID = JsonData_Ack["hero_index"].AsInt;
		GetHero.RebirthCount = JsonData_Ack["rebirth_count"].AsInt;

		GetHero.EnchantPoint = 0;
		GetHero.Enchant = 0.0f;
		GetHero.Level = 1;
		GetHero.Exp = 0;
		GetHero.Grade = 6;

		GetHero.TreeSkillIndex = 0;
		GetHero.TreeSkillPoint = 0;
		GetHero.EnchantScore = 0;
		GetHero.TreeSkillIndex_Raid = 0;
		GetHero.TreeSkillPoint_Raid = 0;

		// Type string is derived from the creature resource's character type: Material gives "1",
		// EventCharacter "2", EventMaterial "3", TranscendMaterial "4" and any other type "0".
		ResCreature creature = ResouceManager.instance.GetRes( GetHero.ResID );
		switch( creature.CharType )
		{
		case ResCreature.eCharacterType.Material:
			GetHero.Type = "1";
			break;
		case ResCreature.eCharacterType.EventCharacter:
			GetHero.Type = "2";
			break;
		case ResCreature.eCharacterType.EventMaterial:
			GetHero.Type = "3";
			break;
		case ResCreature.eCharacterType.TranscendMaterial:
			GetHero.Type = "4";
			break;
		default:
			GetHero.Type = "0";
			break;
		}

		GetHero.Transcend = JsonData_Ack["transcend"].AsFloat;
		GetHero.bIsNew = true;
		// 영웅 정보 업데이트
		Singleton< AccountInfo >.instance.AddHero(GetHero);

		// 영웅도감에 등록
		Singleton< AccountInfo >.instance.AddHeroBookItem(GetHero.ResID, false);

		// A missing user_quest node is checked for null here, and the popup is opened whether or
		// not quests were added.
		SimpleJSON.JSONNode stemp = JsonData_Ack["user_quest"];
		if (stemp != null)
		{
			for (int i = 0; i < stemp.Count; ++i)
			{
				SimpleJSON.JSONNode	temp = stemp[i];
	
				PopupMessageBox_QuestComplete.QuestInfo	info = new PopupMessageBox_QuestComplete.QuestInfo();
				info.QuestIdx = temp["quest_index"].AsInt;
				info.Qualification = temp["qualification"].AsInt;
				Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.AddQuest(info);
			}
		}
		
		Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.OpenMessageBox( null );

		Succeed(result);
	}
}

//----------------------------------------
// 영웅 판매
//----------------------------------------
public class WebProtocol_HeroSell : WebProtocol
{

	string HeroUID;

	public WebProtocol_HeroSell() : base()
	{
	}

	public string heroUID
	{
		set { HeroUID = value; }
		get { return HeroUID; }
	}

	protected override void	Reset()
	{
		base.Reset();
	}
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request(InOnSucceed, InOnFailed) == false)
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("hero_seq", HeroUID));
		parameters.Add(new Parameter("packet_type", "17"));

		StartCoroutine(httpPost(parameters, Ack_Req));
		return true;
	}

	/// <summary>
	/// Applies a sale. Gold is replaced with the server's value, then the hero and the equipment
	/// and four badge slots named in the reply are removed from the account.
	/// </summary>
	private void Ack_Req(bool bError, string result)
	{
		base.Ack(bError, result);
		if (ErrorCode != (int)eErrorCode.NONE)
			return;

		// 골드
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;

		// 판매된 영웅 삭제
		Singleton<AccountInfo>.instance.DeleteHero(JsonData_Ack["remove_hero_seq"].Value);
		// Each slot value from the reply is passed to DeleteEquipment or DeleteBadge as received,
		// with no empty check.
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_weapon_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_armor_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_accessory_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_1"].Value);
		Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_2"].Value);
		Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_3"].Value);
		Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_4"].Value);
		Succeed(result);
	}
}

/// <summary>
/// Posts a hero and a material hero. The ack applies the new transcend and enchant values and
/// removes the material's hero, equipment and badges.
/// </summary>
public class WebProtocol_HeroTranscend : WebProtocol
{
	string HeroUID;
	string MaterialHeroUID;

	public WebProtocol_HeroTranscend() : base()
	{
	}

	public string heroUID {
		set { HeroUID = value; }
		get { return HeroUID; }
	}

	/// <summary>
	/// Write-only; the value is read only when Request builds material_seq.
	/// </summary>
	public string materialHeroUID {
		set { MaterialHeroUID = value; }
	}

	protected override void	Reset()
	{
		base.Reset();
	}
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( base.Request(InOnSucceed, InOnFailed) == false )
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("hero_seq", HeroUID));
		parameters.Add(new Parameter("material_seq", MaterialHeroUID));
		parameters.Add(new Parameter("packet_type", "15"));

		StartCoroutine(httpPost(parameters, Ack_ReqItems));
		return true;
	}
	
	private void Ack_ReqItems(bool bError, string result)
	{
		base.Ack(bError, result);
		if( ErrorCode != (int)eErrorCode.NONE  )
			return;

		// 초월도
		var hero = Singleton<AccountInfo>.instance.GetHero( JsonData_Ack["transcend_hero_seq"].Value);
		// float.Parse throws on a value that is not a number and parses with the current culture,
		// unlike the AsInt read through the JSON node below.
		hero.Transcend = float.Parse(JsonData_Ack["transcend_value"].Value);
		hero.Enchant = float.Parse(JsonData_Ack["transcend_hero_enchant"].Value);
		hero.EnchantPoint = JsonData_Ack["transcend_hero_enchant_point"].AsInt;
		// Enchant score resets to 0 after a transcend.
		hero.EnchantScore = 0;

		// 재료로 사라진 영웅 정보
		Singleton< AccountInfo >.instance.DeleteHero(JsonData_Ack["remove_hero_seq"].Value);
		// 재료로 사라진 무기 정보
		Singleton< AccountInfo >.instance.DeleteEquipment(JsonData_Ack["remove_weapon_seq"].Value);
		// 재료로 사라진 방어구 정보
		Singleton< AccountInfo >.instance.DeleteEquipment(JsonData_Ack["remove_armor_seq"].Value);
		// 재료로 사라진 장신구 정보
		Singleton< AccountInfo >.instance.DeleteEquipment(JsonData_Ack["remove_accessory_seq"].Value);
		
		// 재료로 사라진 신표 정보
		Singleton< AccountInfo >.instance.DeleteBadge(JsonData_Ack["remove_badge_index_1"].Value);
		Singleton< AccountInfo >.instance.DeleteBadge(JsonData_Ack["remove_badge_index_2"].Value);
		Singleton< AccountInfo >.instance.DeleteBadge(JsonData_Ack["remove_badge_index_3"].Value);
		Singleton< AccountInfo >.instance.DeleteBadge(JsonData_Ack["remove_badge_index_4"].Value);
		
		SimpleJSON.JSONNode stemp = JsonData_Ack["user_quest"];
		for( int i = 0; i < stemp.Count; ++i)
		{
			SimpleJSON.JSONNode	temp = stemp[i];

			PopupMessageBox_QuestComplete.QuestInfo	info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = temp["quest_index"].AsInt;
			info.Qualification = temp["qualification"].AsInt;
			Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.AddQuest(info);
		}

		SimpleJSON.JSONNode stempStory = JsonData_Ack["user_story_quest"];
		for(int i=0;i < stempStory.Count;++i)
		{
			SimpleJSON.JSONNode	temp = stempStory[i];
			
			PopupMessageBox_QuestComplete.QuestInfo	info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = temp["quest_index"].AsInt;
			info.QuestAction = temp["quest_action"].AsInt;
			info.Qualification = temp["qualification"].AsInt;
			info.QuestLevel = temp["level"].AsInt;
			info.type = ResQuest.EQuestType.StoryQuest;
			Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.AddQuest(info);
		}

		Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.OpenMessageBox( null );

		Succeed(result);
	}
}

//----------------------------------------
// 영웅 초월
//----------------------------------------
public class WebProtocol_HeroTranscend2nd : WebProtocol
{
    private string HeroUID;
    private string MaterialHeroUID;

    public WebProtocol_HeroTranscend2nd() : base()
	{
	}

	public string heroUID {
		set { HeroUID = value; }
		get { return HeroUID; }
	}

	public string materialHeroUID {
        set { MaterialHeroUID = value; }
	}

	protected override void	Reset()
	{
		base.Reset();
	}
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( base.Request(InOnSucceed, InOnFailed) == false )
			return false;

		var parameters = new List<Parameter>();
		parameters.Add(new Parameter("hero_seq"    , HeroUID));
		parameters.Add(new Parameter("material_seq", MaterialHeroUID));
		parameters.Add(new Parameter("packet_type" , "140"));

		StartCoroutine(httpPost(parameters, Ack_ReqHeroTranscend2nd));
		return true;
	}

	/// <summary>
	/// Works like WebProtocol_HeroTranscend, but also records the previous enchant, level and exp
	/// and takes the new exp and level from the reply.
	/// </summary>
	private void Ack_ReqHeroTranscend2nd(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != (int)eErrorCode.NONE)
			return;

        // 초월도
		var hero = Singleton<AccountInfo>.instance.GetHero( JsonData_Ack["transcend_hero_seq"].Value);
        // Prev values are captured before any field is overwritten; placed after the assignments
        // below, old and new would be equal.
        hero.PrevEnchant = hero.Enchant;
        hero.PrevLevel   = hero.Level;
        hero.PrevExp     = hero.Exp;
        hero.Exp         = JsonData_Ack["transcend_hero_enchant_exp"].AsFloat;
        hero.Transcend   = JsonData_Ack["transcend_value"].AsFloat;
        hero.Enchant     = JsonData_Ack["transcend_hero_enchant"].AsFloat;
        hero.EnchantPoint= JsonData_Ack["transcend_hero_enchant_point"].AsInt;
        // Level is read from the reply as a float.
        hero.Level       = JsonData_Ack["transcend_hero_enchant_level"].AsFloat;
        hero.EnchantScore= 0;

		// 재료로 사라진 영웅 정보
		Singleton<AccountInfo>.instance.DeleteHero(JsonData_Ack["remove_hero_seq"].Value);
		// 재료로 사라진 무기 정보
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_weapon_seq"].Value);
		// 재료로 사라진 방어구 정보
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_armor_seq"].Value);
		// 재료로 사라진 장신구 정보
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_accessory_seq"].Value);
		
		// 재료로 사라진 신표 정보
		Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_1"].Value);
		Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_2"].Value);
		Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_3"].Value);
		Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_4"].Value);

        SimpleJSON.JSONNode stemp = JsonData_Ack["user_quest"];
        // Count is read once, before the loop starts.
        int questCnt    = stemp.Count;
        for( int i = 0; i < questCnt; ++i)
        {
            SimpleJSON.JSONNode	temp = stemp[i];

            var	info          = new PopupMessageBox_QuestComplete.QuestInfo();
            info.QuestIdx     = temp["quest_index"].AsInt;
            info.Qualification= temp["qualification"].AsInt;
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
        }

        SimpleJSON.JSONNode stempStory = JsonData_Ack["user_story_quest"];
        int j = 0;
        int storyQuestCnt = stempStory.Count;
        for(; j < storyQuestCnt; ++j)
        {
            SimpleJSON.JSONNode	temp = stempStory[j];
            
            var info          = new PopupMessageBox_QuestComplete.QuestInfo();
            info.QuestIdx     = temp["quest_index"].AsInt;
            info.QuestAction  = temp["quest_action"].AsInt;
            info.Qualification= temp["qualification"].AsInt;
            info.QuestLevel   = temp["level"].AsInt;
            info.type         = ResQuest.EQuestType.StoryQuest;
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
        }
        Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox( null );

		Succeed(result);
	}
}

//----------------------------------------
// 불멸의 용사 경험치 올리기
//----------------------------------------
public class WebProtocol_ImmortalWarrior : WebProtocol
{
    public string req_Base_hero_seq;     // 불멸의 희생경험치를 쌓을 불멸의 용사
    public string req_Material_hero_seq; // 경험치로 희생될 불멸의 용사

	/// <summary>
	/// Filled from the seqs in the ack reply; these are the two heroes deleted from the account
	/// further down.
	/// </summary>
	private string del_Base_hero_seq;     // 불멸의 희생경험치를 쌓을 불멸의 용사
	private string del_Material_hero_seq; // 경험치로 희생될 불멸의 용사

	/// <summary>
	/// Skill tree results are copied from the base hero in the ack before that hero is deleted, so
	/// they stay readable after Succeed.
	/// </summary>
	public int TreeSkillLevel;
	public int TreeSkillIndex;
	public int TreeSkillRowIndex;

	public int TreeSkillLevel_Raid;
	public int TreeSkillIndex_Raid;

	public int ImmortalSkillIndex1;
	public int ImmortalSkillIndex2;

	public enum FailedReason {
		FR_None = 0,
		FR_NoTarget,
		FR_NotTranscend2nd,
	};

	private FailedReason Reason;
	public FailedReason reason { get{ return Reason; } }

	/// <summary>
	/// Positive hero indices from immortal_warrior_list; Reset clears the list.
	/// </summary>
	public List< int >	ListrewardHero = new List<int>();

	public WebProtocol_ImmortalWarrior() : base()
	{
	}

	protected override void Reset()
	{
		base.Reset();

		ListrewardHero.Clear();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( base.Request(InOnSucceed, InOnFailed) == false )
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("base_hero_seq"    , req_Base_hero_seq));
		parameters.Add(new Parameter("material_hero_seq", req_Material_hero_seq));
		parameters.Add(new Parameter("packet_type", "163"));

		StartCoroutine(this.httpPost(parameters, Ack_Immortal));
		return true;
	}

	/// <summary>
	/// Order matters here. The base hero is looked up and its skill tree data copied into this
	/// object's fields before both heroes are deleted from the account.
	/// </summary>
	public void Ack_Immortal(bool bError, string result)
	{
		base.Ack(bError, result);
		if( ErrorCode != (int)eErrorCode.NONE )
			return;

		del_Base_hero_seq     = JsonData_Ack["base_hero_seq"].Value;
		del_Material_hero_seq = JsonData_Ack["material_hero_seq"].Value;

		// 불멸의 용사 스킬 처리
		var hero = Singleton<AccountInfo>.instance.GetHero(del_Base_hero_seq);

		// 초월3차 스킬
		this.TreeSkillLevel = ResouceManager.instance.GetSkillTreeLevel(hero.ResID, (int)hero.TreeSkillIndex);
		
		// 초월3차 유니크 스킬번호
		this.TreeSkillLevel_Raid = ResouceManager.instance.GetSkillTreeLevel(hero.ResID, (int)hero.TreeSkillIndex_Raid);
		
		// 초월3차 스킬인덱스
		int wsindex = int.Parse(JsonData_Ack["relic_skill_index"].Value);
		// Skill tree row at the hero's tree level, column 0. A wsindex from 1 to 5 picks
		// SkillIndex01 to SkillIndex05, so 3 gives SkillIndex03. Any other value leaves
		// TreeSkillIndex as it was, and a null row sets it to 0.
		ResSkillTree wtree = ResouceManager.instance.GetResSkillTree(hero.ResID, this.TreeSkillLevel, 0);
		// The raw relic_skill_index is kept even when no row is found.
		this.TreeSkillRowIndex = wsindex;
		if( wtree != null ) {
			switch( wsindex ) {
			case 1: this.TreeSkillIndex = wtree.SkillIndex01; break;
			case 2: this.TreeSkillIndex = wtree.SkillIndex02; break;
			case 3: this.TreeSkillIndex = wtree.SkillIndex03; break;
			case 4: this.TreeSkillIndex = wtree.SkillIndex04; break;
			case 5: this.TreeSkillIndex = wtree.SkillIndex05; break;
			}
		} else {
			this.TreeSkillIndex = 0;
		}
		// The hero's float index is cast to int.
		this.TreeSkillIndex_Raid  = (int)hero.TreeSkillIndex_Raid;
		// 불멸의 용사 초월3차 유니크 스킬인덱스
		this.ImmortalSkillIndex1  = int.Parse(JsonData_Ack["feature_skill_1"].Value);
		// 불멸의 용사 초월3차 유니크 스킬인덱스
		this.ImmortalSkillIndex2  = int.Parse(JsonData_Ack["feature_skill_2"].Value);

		hero = null;

		// 불멸의 희생경험치를 쌓을 불멸의 용사는 삭제 처리한다.
		Singleton< AccountInfo >.instance.DeleteHero(del_Base_hero_seq);
		// 경험치로 희생될 불멸의 용사 삭제
		Singleton< AccountInfo >.instance.DeleteHero(del_Material_hero_seq);

		// 불멸의 용사 리스트 출력
		SimpleJSON.JSONNode itemList = JsonData_Ack["immortal_warrior_list"];
		// Entries that are zero or negative are skipped.
		for( int i = 0; i < itemList.Count; ++i ) {
			int itemIndex = itemList[i].AsInt;
			if( itemIndex <= 0 )
				continue;

			this.ListrewardHero.Add(itemIndex);
		}
		
		Succeed(result);
	}
}

//----------------------------------------
// 불멸의용사 변신
//----------------------------------------

public class WebProtocol_ImmortalWarrior_Change : WebProtocol
{
	/// <summary>
	/// Seq of the hero to change, sent as hero_seq.
	/// </summary>
	public string iHeroUID;
	/// <summary>
	/// Target resource id, sent as text in chang_hero_index.
	/// </summary>
	public int iChangeHeroResID = 0;

	public WebProtocol_ImmortalWarrior_Change() : base() {}

	public override bool	Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(base.Request(InOnSucceed, InOnFailed) == false )
			return false;
		
		List<Parameter> parameters = new List<Parameter>();
		parameters.Add (new Parameter("packet_type", "201"));
		parameters.Add (new Parameter("hero_seq", this.iHeroUID)); // 변신시킬 대상
		parameters.Add (new Parameter("chang_hero_index", this.iChangeHeroResID.ToString())); // 변신할 영웅
		
		StartCoroutine(httpPost(parameters, Ack_Change));

		return true;
	}
	
	/// <summary>
	/// Looks the hero up by the seq the server returns, not by iHeroUID. If the account lacks that
	/// hero, Failed is called and nothing changes. Otherwise the hero gets the new resource id,
	/// both skill indexes, the cooldown and the new flag, and gold is replaced.
	/// </summary>
	public void Ack_Change(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != (int)eErrorCode.NONE) {
			return;
		}
		
		string hero_seq = JsonData_Ack["hero_seq"].Value;
		var hero = Singleton<AccountInfo>.instance.GetHero(hero_seq);
		if (hero == null) {
			Failed("Don't have hero");
			return;
		}
		
		hero.ResID 				 = JsonData_Ack["after_hero_index"].AsInt;
		hero.TreeSkillIndex 	 = JsonData_Ack["after_skill_index"].AsFloat;
		hero.TreeSkillIndex_Raid = JsonData_Ack["after_skill_index_2"].AsFloat;
		// The cooldown string is passed on exactly as received.
		hero.SetImmortalChangeCoolTimeDay(JsonData_Ack["cooltime"].Value);
		hero.bIsNew = true;
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["user_gold"].Value;	// 골드

		Succeed (result);
	}

}


public class WebProtocol_ImmortalWarrior_ChangeList : WebProtocol
{
	/// <summary>
	/// Resource id sent as hero_index.
	/// </summary>
	public int	iSendHeroResID = 0;
	/// <summary>
	/// Positive hero_index values from the reply's hero_list, kept in reply order; Reset clears the
	/// list.
	/// </summary>
	public List<int>	ListHeroList = new List<int>();
	
	public WebProtocol_ImmortalWarrior_ChangeList() : base() {}
	
	protected override void Reset()
	{
		base.Reset();
		
		ListHeroList.Clear();
	}

	public override bool	Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(base.Request(InOnSucceed, InOnFailed) == false )
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add (new Parameter("packet_type", "200"));
		parameters.Add (new Parameter("hero_index", this.iSendHeroResID.ToString()));

		StartCoroutine(httpPost(parameters, Ack_ChangeList));

		return true;
	}

	private void Ack_ChangeList(bool bError, string result)
	{
		base.Ack(bError, result);
		
		if( ErrorCode != (int)eErrorCode.NONE )
			return;

		SimpleJSON.JSONNode itemList = JsonData_Ack["hero_list"];
		for (int i = 0; i < itemList.Count; ++i) {
			SimpleJSON.JSONNode item = itemList[i];
			int nItemIndex  = item["hero_index"].AsInt;
			if( nItemIndex <= 0 )
				continue;
			
			this.ListHeroList.Add(nItemIndex);
		}

		Succeed(result);
	}
}

public class WebProtocol_ImmortalWarrior_Reinforce : WebProtocol
{
    private string hero_seq;
    /// <summary>
    /// Badge seqs named in the reply, read from badge_seq_1 to badge_seq_6. The reply names are
    /// one-based, while the request's names run from 0.
    /// </summary>
    private string ack_badge_seq1;
    private string ack_badge_seq2;
    private string ack_badge_seq3;
    private string ack_badge_seq4;
    private string ack_badge_seq5;
    private string ack_badge_seq6;
    /// <summary>
    /// Six badge seqs, sent as badge_seq_0 to badge_seq_5. The constructor fills every slot with
    /// "0", so slots left unset are sent as "0".
    /// </summary>
    public string[] badge_seq = new string[6];

	public WebProtocol_ImmortalWarrior_Reinforce() : base()
	{
        for (int i = 0; i < badge_seq.Length; i++)
        {
            badge_seq[i] = "0";
        }
        ack_badge_seq1 = "0";
        ack_badge_seq2 = "0";
        ack_badge_seq3 = "0";
        ack_badge_seq4 = "0";
        ack_badge_seq5 = "0";
        ack_badge_seq6 = "0";
	}

	public string heroUID {
        set { hero_seq = value; }
        get { return hero_seq; }
	}

	protected override void	Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request(InOnSucceed, InOnFailed) == false)
			return false;

		List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("hero_seq", hero_seq));
        parameters.Add(new Parameter("badge_seq_0", badge_seq[0]));
        parameters.Add(new Parameter("badge_seq_1", badge_seq[1]));
        parameters.Add(new Parameter("badge_seq_2", badge_seq[2]));
        parameters.Add(new Parameter("badge_seq_3", badge_seq[3]));
        parameters.Add(new Parameter("badge_seq_4", badge_seq[4]));
        parameters.Add(new Parameter("badge_seq_5", badge_seq[5]));
        parameters.Add(new Parameter("packet_type", "174"));

		StartCoroutine(httpPost(parameters, Ack_Immortal_Reinforce));
		return true;
	}

    public void Ack_Immortal_Reinforce(bool bError, string result)
    {
        base.Ack(bError, result);
        if (ErrorCode != (int)eErrorCode.NONE)
        {
			Succeed(result);
            return;
        }

        // hero_seq is overwritten with the reply's value, so heroUID afterwards returns the
        // server's seq.
        hero_seq = JsonData_Ack["hero_seq"].Value;
        var hero = Singleton<AccountInfo>.instance.GetHero(hero_seq);
		hero.Enchant = float.Parse(JsonData_Ack["hero_enchant"].Value);
		hero.EnchantPoint = JsonData_Ack["hero_enchant_point"].AsInt;

        Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;

        // Each value is kept in a field, so the seqs from the last ack stay on the object after it
        // finishes.
        ack_badge_seq1 = JsonData_Ack["badge_seq_1"].Value;
        ack_badge_seq2 = JsonData_Ack["badge_seq_2"].Value;
        ack_badge_seq3 = JsonData_Ack["badge_seq_3"].Value;
        ack_badge_seq4 = JsonData_Ack["badge_seq_4"].Value;
        ack_badge_seq5 = JsonData_Ack["badge_seq_5"].Value;
        ack_badge_seq6 = JsonData_Ack["badge_seq_6"].Value;
        // Empty values are skipped; a "0" is not empty and is passed to DeleteBadge.
        if (!string.IsNullOrEmpty(ack_badge_seq1)) Singleton< AccountInfo >.instance.DeleteBadge(ack_badge_seq1);
        if (!string.IsNullOrEmpty(ack_badge_seq2)) Singleton< AccountInfo >.instance.DeleteBadge(ack_badge_seq2);
        if (!string.IsNullOrEmpty(ack_badge_seq3)) Singleton< AccountInfo >.instance.DeleteBadge(ack_badge_seq3);
        if (!string.IsNullOrEmpty(ack_badge_seq4)) Singleton< AccountInfo >.instance.DeleteBadge(ack_badge_seq4);
        if (!string.IsNullOrEmpty(ack_badge_seq5)) Singleton< AccountInfo >.instance.DeleteBadge(ack_badge_seq5);
        if (!string.IsNullOrEmpty(ack_badge_seq6)) Singleton< AccountInfo >.instance.DeleteBadge(ack_badge_seq6);

        SimpleJSON.JSONNode stemp = JsonData_Ack["user_quest"];
        // Quests are added and the popup opened only when user_quest is present.
        if (stemp != null)
        {
            for (int i = 0; i < stemp.Count; ++i)
            {
                SimpleJSON.JSONNode temp = stemp[i];

                var info = new PopupMessageBox_QuestComplete.QuestInfo();
                info.QuestIdx = temp["quest_index"].AsInt;
                info.Qualification = temp["qualification"].AsInt;
                Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.AddQuest(info);
            }
            
            Singleton_PrefabUI< PopupMessageBox_QuestComplete >.instance.OpenMessageBox( null );
        }

        Succeed(result);
    }
}
