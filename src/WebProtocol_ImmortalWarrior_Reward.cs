/*
 * Claims a reward hero from the 천하불패 mode and records it on the account. Request posts
 * choice_index with packet type 164, and the reply goes to Ack_Immortal_Reward. That handler
 * builds a HeroInfo from the "reward_" fields, then adds it to the inventory and to the hero book.
 * It then queues any returned quests into the shared quest-complete popup and finishes through
 * Succeed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 천하불패 망권 상품 획득
/// </summary>
public class WebProtocol_ImmortalWarrior_Reward : WebProtocol
{
	/// <summary>
	/// Sent verbatim as the "choice_index" parameter, so it has to be set before Request is called.
	/// </summary>
	public string choice_index;

	public WebProtocol_ImmortalWarrior_Reward()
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

	/// <summary>
	/// Returns false without posting when base.Request refuses the call; otherwise the reply
	/// arrives later in Ack_Immortal_Reward.
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// 패킷 송신 전 처리
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		// 보낼 인자 처리
		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("choice_index", choice_index));
		parameters.Add(new Parameter("packet_type", "164"));
		StartCoroutine(httpPost(parameters, Ack_Immortal_Reward));
		return true;
	}
	
	public void Ack_Immortal_Reward(bool bError, string result)
	{
		// base.Ack fills ErrorCode and JsonData_Ack; on any nonzero code the handler returns
		// without calling Succeed.
		base.Ack(bError, result);
		
		// 에러처리
		if(ErrorCode != 0) 
			return; // fail
		
		// 획득 추가
		HeroInfo _info = new HeroInfo();
		// Numeric fields go through int.Parse or float.Parse, which throw on non-numeric text, so
		// a malformed reply stops here before AddHero runs.
		_info.UID = JsonData_Ack["reward_hero_seq"].Value;
		_info.ResID = int.Parse(JsonData_Ack["reward_hero_index"].Value);
		_info.Type = JsonData_Ack["reward_hero_type"].Value;
		_info.Level = float.Parse(JsonData_Ack["reward_hero_level"].Value);
		_info.Grade = float.Parse(JsonData_Ack["reward_hero_grade"].Value);
		_info.Enchant = float.Parse(JsonData_Ack["reward_hero_enchant"].Value);
		_info.MakeTime = JsonData_Ack["reward_hero_make_time"].Value;
		// Flags the hero as newly obtained on the same object that AddHero stores.
		_info.bIsNew = true;
		
		_info.Transcend = 0;		// 만들어진 항목이라 0으로 고정
		
		// 스킬
		_info.TreeSkillIndex = float.Parse(JsonData_Ack["reward_skill_index"].Value);
		_info.TreeSkillPoint = int.Parse(JsonData_Ack["reward_skill_point"].Value);
		_info.TreeSkillIndex_Raid = float.Parse(JsonData_Ack["reward_skill_index2"].Value);
		_info.TreeSkillPoint_Raid = int.Parse(JsonData_Ack["reward_skill_point2"].Value);
		
		// 영단
		_info.MedicineUseAtk = int.Parse(JsonData_Ack["reward_medicine_attack_use"].Value);
		_info.MedicineUseDef = int.Parse(JsonData_Ack["reward_medicine_defense_use"].Value);
		_info.MedicineUseHp = int.Parse(JsonData_Ack["reward_medicine_hp_use"].Value);
		// 특성
		_info.ImmortalSkillIndex1 = float.Parse(JsonData_Ack["reward_feature_skill_1"].Value);
		_info.ImmortalSkillIndex2 = float.Parse(JsonData_Ack["reward_feature_skill_2"].Value);		
		
		// 인벤토리에 획득 항목을 추가한다! (_info가 인벤에 저장된 항목이됨)
		Singleton<AccountInfo>.instance.AddHero(_info);
				
		// 도감 효과 처리-!_!
		Singleton<AccountInfo>.instance.AddHeroBookItem(_info.ResID, false);
		
		//	퀘스트 처리
		SimpleJSON.JSONNode _questlist				= JsonData_Ack["user_quest"];
		// General quests carry only an index and a qualification, while story quests below also
		// carry action, level and the StoryQuest type.
		if(_questlist != null)
		{
            for(int i=0; i<_questlist.Count ; i++)
    		{
    			SimpleJSON.JSONNode _quest = _questlist[i];
    			
    			
    			PopupMessageBox_QuestComplete.QuestInfo tempQuest = new PopupMessageBox_QuestComplete.QuestInfo();
    			tempQuest.QuestIdx = _quest["quest_index"].AsInt;
    			tempQuest.Qualification 	= _quest["qualification"].AsInt;
    			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(tempQuest);
    		}
		}
		
		SimpleJSON.JSONNode _storyquestlist				= JsonData_Ack["user_story_quest"];
		for(int i=0; i<_storyquestlist.Count ; i++)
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
		
		// The popup opens only when the shared quest list is non-empty after both lists have been
		// queued.
		if(Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.GetQeustListNum() > 0)
		{
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
		}
		
		// Reached only when ErrorCode was 0 and every parse succeeded.
		Succeed(result);
	}
}
