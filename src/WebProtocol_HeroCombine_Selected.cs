/*
 * Requests a hero by resource index (packet 46). On success it builds a new HeroInfo from the
 * reply, adds it to AccountInfo with a hero book entry, and records its UID for gainedHeroUID. It
 * then queues daily and story quest completions and opens the quest popup if any are queued. Above
 * grade 4 it opens the FBRequest popup, and above grade 5 it also sends a system chat message.
 * heroResID must be set before Request.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_HeroCombine_Selected : WebProtocol
{
	private string		        HeroResID;
    /// <summary>
    /// Null until the first successful reply; an error reply leaves the previous value in place.
    /// </summary>
    private string              GainedHeroUID;
	
	public WebProtocol_HeroCombine_Selected ()
	{
	}

    public string heroResID
    {
        get 
		{
			return HeroResID;
		}
		set
		{
			HeroResID = value;
		}
    }

    public string gainedHeroUID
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
		paramList.Add(new WebProtocol.Parameter("hero_index", HeroResID));
		paramList.Add(new WebProtocol.Parameter("packet_type", "46"));

        StartCoroutine(httpPost(paramList, Ack_ReqHeroCombine_Selected));

		return true;	
	}

    void Ack_ReqHeroCombine_Selected(bool bError, string result)
    {
		Ack (bError, result);
		
		// On error no hero is added and Succeed is not called.
		if (ErrorCode != 0)
			return;

        HeroInfo	hero = new HeroInfo();
        hero.UID        = JsonData_Ack["reward_hero_seq"].Value;
        // int.Parse and float.Parse throw on non-numeric strings here, which aborts the handler
        // before AddHero. Transcend is read with AsFloat instead.
        hero.ResID      = int.Parse(JsonData_Ack["reward_hero_index"].Value);
        hero.Type       = JsonData_Ack["reward_hero_type"].Value;
        hero.Transcend  = JsonData_Ack["reward_hero_transcend"].AsFloat;
        hero.Level      = float.Parse(JsonData_Ack["reward_hero_level"].Value);
        hero.Grade      = float.Parse(JsonData_Ack["reward_hero_grade"].Value);
        hero.Enchant    = float.Parse(JsonData_Ack["reward_hero_enchant"].Value);
        hero.MakeTime   = JsonData_Ack["reward_hero_make_time"].Value;
        hero.bIsNew     = true;
        
        Singleton<AccountInfo>.instance.AddHero(hero);
        Singleton<AccountInfo>.instance.AddHeroBookItem(hero.ResID, false);
        GainedHeroUID = hero.UID;

        {
            SimpleJSON.JSONNode quests = JsonData_Ack["user_quest"];
            // The user_quest node is checked for null before its entries are counted and iterated.
            if (quests != null)
            {
                for (int i = 0; i < quests.Count; i++)
                {
                    SimpleJSON.JSONNode questData = quests[i];

                    PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
                    info.QuestIdx = questData["quest_index"].AsInt;
                    info.Qualification = questData["qualification"].AsInt;
                    Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
                }
            }
        }

        SimpleJSON.JSONNode story_quests = JsonData_Ack["user_story_quest"];
        for (int i = 0; i < story_quests.Count; i++)
        {
            SimpleJSON.JSONNode questData = story_quests[i];

            PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
            info.QuestIdx = questData["quest_index"].AsInt;
            info.QuestAction = questData["quest_action"].AsInt;
            info.Qualification = questData["qualification"].AsInt;
            info.QuestLevel = questData["level"].AsInt;
            info.type = ResQuest.EQuestType.StoryQuest;
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
        }

        // The count is checked after both loops, so queued daily or story entries open the popup;
        // with none queued, nothing opens.
        if (Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.GetQeustListNum() > 0)
        {
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
        }

        // Both thresholds are strict. Grade 5 opens only the FBRequest popup, grade 6 also sends
        // the system chat message, and grade 4 does neither.
        if (hero.Grade > 4.0f)
        {
            // 친구 소환 몬스터 획득 메시지
            Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.HeroEvolve, new int[]{hero.ResID});

            if (hero.Grade > 5.0f)
            {
                // 전체공지
                Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(UITextListChat.EMsgSystem.PlusItem, hero.ResID.ToString());
            }
        }

        Succeed(result);
    }	
}
