/*
 * Requests that a hero be divided (packet 16) and applies the reply to AccountInfo. The source
 * hero, its weapon, armor and accessory, and four badges are deleted, and every hero in
 * insert_heros is created and added. The UIDs of the added heroes are kept in GainedHeroUID, in
 * reply order, for callers to read after the reply. Daily and story quest completions are then
 * queued and the quest popup is opened.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_HeroDivide : WebProtocol
{
	private string			HeroUID;
	/// <summary>
	/// Null until a successful reply. Each success replaces it with a new array sized to
	/// insert_heros, so an empty list gives a zero-length array.
	/// </summary>
	private string []		GainedHeroUID;
	
	public WebProtocol_HeroDivide ()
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
	
	public string[] gainedHeroUID
	{
		get
		{
			return GainedHeroUID;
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
		paramList.Add(new WebProtocol.Parameter("packet_type", "16"));
		
		StartCoroutine (httpPost (paramList, Ack_Req));

		return true;	
	}

    void Ack_Req(bool bError, string result)
    {
		Ack (bError, result);
		
		// On error nothing is deleted or added and Succeed is not called.
		if (ErrorCode != 0)
			return;
		
		Singleton<AccountInfo>.instance.DeleteHero(JsonData_Ack["remove_hero_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_weapon_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_armor_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_accessory_seq"].Value);
        Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_1"].Value);
        Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_2"].Value);
        Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_3"].Value);
        Singleton<AccountInfo>.instance.DeleteBadge(JsonData_Ack["remove_badge_index_4"].Value);

        SimpleJSON.JSONNode heroes = JsonData_Ack["insert_heros"];
        // The array is sized from the reply before the loop so index i lines up with heroes[i];
        // for example, two inserted heroes fill GainedHeroUID[0] and [1].
        GainedHeroUID = new string[heroes.Count];
        for (int i = 0; i < heroes.Count; i++)
        {
            SimpleJSON.JSONNode	data = heroes[i];

            HeroInfo	hero = new HeroInfo();
            hero.UID        = data["hero_seq"].Value;
            // int.Parse and float.Parse throw on non-numeric fields, which stops the loop partway
            // after the earlier heroes were already added.
            hero.ResID      = int.Parse(data["hero_index"].Value);
            hero.Type       = data["type"].Value;
            hero.Level      = float.Parse(data["level"].Value);
            hero.Grade      = float.Parse(data["grade"].Value);
            hero.Enchant    = float.Parse(data["enchant"].Value);
            hero.MakeTime   = data["make_time"].Value;

            Singleton<AccountInfo>.instance.AddHero(hero);
            GainedHeroUID[i] = hero.UID;
        }									

		SimpleJSON.JSONNode quests = JsonData_Ack["user_quest"];
		for (int i = 0; i < quests.Count; i++)
		{
			SimpleJSON.JSONNode	questData = quests[i];
			
			PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = questData["quest_index"].AsInt;		
			info.Qualification = questData["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest (info);
		}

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
		
		// The popup is opened whether or not this reply queued any quest.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox (null);
	
		Succeed (result);
	}	

}
