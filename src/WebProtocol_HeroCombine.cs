/*
 * Requests a combine of two heroes and applies the server's reply to the account. The two consumed
 * heroes and six equipment entries named in the reply are deleted, the combine point total is
 * replaced, and daily and story quest completions are queued on the quest popup. The two reward
 * hero resource IDs are kept in Reward_HeroResID, and callers read them through rewards after the
 * reply. heroUID and materialUID must be set before Request, which reads them when it builds the
 * post.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_HeroCombine : WebProtocol
{
	private string		        HeroUID;
	private string		        MaterialUID;
	/// <summary>
	/// This array always has two slots: index 0 gets reward_hero_index1 and index 1 gets
	/// reward_hero_index2. rewards returns this same array instance, so a later reply overwrites
	/// what an earlier caller read.
	/// </summary>
	private string []	        Reward_HeroResID = new string[2];
	
	public WebProtocol_HeroCombine ()
	{
	}
	
	public string heroUID
	{
		get 
		{
			return HeroUID;
		}
		set
		{
			HeroUID = value;
		}
	}
	
	public string materialUID
	{
		get 
		{
			return MaterialUID;
		}
		set
		{
			MaterialUID = value;
		}
	}
	
	public string[] rewards 
	{
		get
		{
			return Reward_HeroResID;
		}
	}
	
	protected override void Reset ()
	{
		base.Reset ();		
	}

	protected override void Completed (bool bError, string result)
	{
		base.Completed (bError, result);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		List<WebProtocol.Parameter>	paramList = new List<WebProtocol.Parameter>();
		paramList.Add(new WebProtocol.Parameter("hero_seq", HeroUID));
		paramList.Add(new WebProtocol.Parameter("material_seq", MaterialUID));
		paramList.Add(new WebProtocol.Parameter("packet_type", "45"));
		
		StartCoroutine (httpPost (paramList, Ack_ReqHeroCombine));
		
		return true;	
	}
	
	void Ack_ReqHeroCombine(bool bError, string result)
	{
		Ack (bError, result);
		
		// On a nonzero ErrorCode nothing is applied and Succeed is not called, so rewards keeps
		// its previous contents.
		if (ErrorCode != 0)
			return;
		
		Reward_HeroResID[0] = JsonData_Ack["reward_hero_index1"].Value;
		Reward_HeroResID[1] = JsonData_Ack["reward_hero_index2"].Value;

		// The two hero deletions and six equipment deletions run before the combine point and
		// quest updates, using whatever sequence strings the reply holds under these keys.
		Singleton<AccountInfo>.instance.DeleteHero(JsonData_Ack["remove_hero_seq1"].Value);
		Singleton<AccountInfo>.instance.DeleteHero(JsonData_Ack["remove_hero_seq2"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_hero_weapon1"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_hero_armor1"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_hero_accessory1"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_hero_weapon2"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_hero_armor2"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_hero_accessory2"].Value);

        // int.Parse throws if evolution_point is not an integer string, and that exception skips
        // both quest loops and Succeed below.
        Singleton<AccountInfo>.instance.Account.CombinePoint = int.Parse( JsonData_Ack["evolution_point"].Value );

        SimpleJSON.JSONNode quests = JsonData_Ack["user_quest"];
        for (int i = 0; i < quests.Count; i++)
        {
            SimpleJSON.JSONNode questData = quests[i];

            PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
            info.QuestIdx = questData["quest_index"].AsInt;
            info.Qualification = questData["qualification"].AsInt;
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
        }

		// Story quests also carry the action and level fields and are tagged StoryQuest, unlike
		// the entries queued in the loop above.
		SimpleJSON.JSONNode story_quests = JsonData_Ack["user_story_quest"];
		for (int i = 0; i < story_quests.Count; i++)
		{
			SimpleJSON.JSONNode	questData = story_quests[i];
			
			PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = questData["quest_index"].AsInt;		
			info.QuestAction = questData["quest_action"].AsInt;				
			info.Qualification = questData["qualification"].AsInt;		
			info.QuestLevel = questData["level"].AsInt;		
			info.type = ResQuest.EQuestType.StoryQuest;
			
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest (info);
		}
		
		Succeed (result);
	}	

}
