/*
 * Asks the server to move experience from a material hero into a target hero. It then copies the
 * server's resulting level and experience for both heroes into the shared AccountInfo singleton,
 * and queues any completed quests on the quest popup. HeroUID and MaterialUID must be set before
 * Request, because Request reads them when it builds the post; AckHeroChangeExp handles the reply.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_HeroChangeExp : WebProtocol
{
	public string	HeroUID;
	public string	MaterialUID;
	
	public WebProtocol_HeroChangeExp ()
	{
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
		paramList.Add(new WebProtocol.Parameter("packet_type", "5003"));
		
		StartCoroutine (httpPost (paramList, AckHeroChangeExp));
		
		return true;
	}

	void AckHeroChangeExp(bool bError, string result)
	{
		Ack (bError, result);
		
		// A nonzero ErrorCode from Ack ends the handler here, so neither hero is changed and
		// Succeed is not called.
		if (ErrorCode != 0)
			return;
		
		HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(HeroUID);
		hero.Level = JsonData_Ack["target_level"].AsFloat;
		// PrevLevel is set equal to the new Level, so the two values match after every successful
		// reply.
		hero.PrevLevel = hero.Level;
		hero.Exp = JsonData_Ack["target_exp"].AsFloat;		
		
		HeroInfo hero_m = Singleton<AccountInfo>.instance.GetHero(MaterialUID);
		// The material hero's values come from hero_level and hero_exp, while the target hero's
		// values above come from the target_ keys.
		hero_m.Level = JsonData_Ack["hero_level"].AsFloat;
		hero_m.PrevLevel = hero_m.Level;		
		hero_m.Exp = JsonData_Ack["hero_exp"].AsFloat;
		
		
		SimpleJSON.JSONNode quests = JsonData_Ack["user_quest"];
		for (int i = 0; i < quests.Count; i++)
		{
			SimpleJSON.JSONNode	questData = quests[i];
			
			PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = questData["quest_index"].AsInt;		
			info.Qualification = questData["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest (info);
		}
		
		Succeed (result);
	}
}
