/*
 * Transfers a skill from a material hero onto a base hero. Request posts the two hero sequences
 * and the skill slot with packet type 165. Ack_Transfer removes the material hero from the account
 * and writes the base hero's two post-transfer skill indexes. It also queues any general quests
 * and then calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 천하불패 망권 스킬 전수하기
/// </summary>
public class WebProtocol_ImmortalWarrior_SkillTransfer : WebProtocol
{
	/// <summary>
	/// These three public strings are sent unchanged, so the caller sets them before Request.
	/// </summary>
	public string base_hero_seq;
	public string base_hero_skill_slot;
	public string material_hero_seq;
	
	private string ack_base_hero_seq;
	private string ack_base_feature_skill_1;
	private string ack_base_feature_skill_2;
	private string ack_material_hero_seq;
	
	private int ImmortalSkillIndex1;
	private int ImmortalSkillIndex2;
		
	public WebProtocol_ImmortalWarrior_SkillTransfer()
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
		parameters.Add(new Parameter("base_hero_seq", base_hero_seq));
		parameters.Add(new Parameter("base_hero_skill_slot", base_hero_skill_slot));
		parameters.Add(new Parameter("material_hero_seq", material_hero_seq));
		parameters.Add(new Parameter("packet_type", "165"));
		StartCoroutine(httpPost(parameters, Ack_Transfer));
		return true;
	}
	
	public void Ack_Transfer(bool bError, string result)
	{
		// A nonzero ErrorCode returns early, leaving the account untouched and Succeed uncalled.
		base.Ack(bError, result);
		
		// 에러처리
		if(ErrorCode != 0) 
			return; // fail
		
		// The server's returned sequences drive the update, not the request fields.
		ack_base_hero_seq = JsonData_Ack["base_seq"].Value;
		ack_material_hero_seq = JsonData_Ack["material_seq"].Value;
		Singleton<AccountInfo>.instance.DeleteHero(ack_material_hero_seq);
		
		// int.Parse throws on non-numeric text, which would happen after the material hero was
		// already deleted.
		ImmortalSkillIndex1 = int.Parse(JsonData_Ack["base_feature_skill_1_after"].Value);
		ImmortalSkillIndex2 = int.Parse(JsonData_Ack["base_feature_skill_2_after"].Value);

		Singleton<AccountInfo>.instance.SetHeroSkillPassed(ack_base_hero_seq, ImmortalSkillIndex1, ImmortalSkillIndex2);
		
		//	퀘스트 처리
		SimpleJSON.JSONNode _questlist				= JsonData_Ack["user_quest"];
		// Quests are queued here but the popup is not opened by this handler.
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
		
		// Runs only after the delete and the skill update both completed.
		Succeed(result);
	}
}
