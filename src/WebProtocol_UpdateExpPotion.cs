/*
 * Sends packet 191 to spend small, middle and big experience potions on one hero. It then applies
 * the reply: the hero's new level and experience, the account's potion counts, heroes reaching
 * maximum level, and completed quests. Request stores the hero UID so the reply handler can find
 * the same hero in the account. Ack maps error 1331 to a handled failure and passes unknown codes
 * to Failed. The reply handler still calls Succeed on any non-zero code and stops there, so
 * success callbacks must check ErrorCode.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class WebProtocol_UpdateExpPotion : WebProtocol
{
	/// <summary>
	/// Set by Request and read only inside this class when the reply arrives.
	/// </summary>
	public string HeroUID
	{
		private get; set;
	}	
	public byte HeroLevel
	{
		get; private set;
	}
	public float HeroExp
	{
		get; private set;
	}

	private FailedReason Reason;

	public enum FailedReason
	{
		None,					
		NoEnough,		// 보유중이지 않음
	}

#region Method: Public
	public WebProtocol_UpdateExpPotion()
	{
	}	
	protected override void Reset()
	{
		base.Reset();
	}

	public bool Request(string InHeroSeq, int InSmallPotionCount, int InMiddlePotionCount, int InBigPotionCount, 
		OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( false == base.Request(InOnSucceed, InOnFailed) )
			return false;

		HeroUID = InHeroSeq;

		List<Parameter> param = new List<Parameter>();
		param.Add(new WebProtocol.Parameter("packet_type", "191"));
		param.Add(new WebProtocol.Parameter("hero_seq", InHeroSeq));

		// The shared string builder is emptied before each count is formatted and again at the
		// end, because other protocols reuse the same builder.
		Utility.Game.stringBuilder.Length = 0; Utility.Game.stringBuilder.AppendFormat("{0}", InBigPotionCount);
		param.Add(new Parameter("big_potion", Utility.Game.stringBuilder.ToString()));
		Utility.Game.stringBuilder.Length = 0; Utility.Game.stringBuilder.AppendFormat("{0}", InMiddlePotionCount);
		param.Add(new Parameter("mid_potion", Utility.Game.stringBuilder.ToString()));
		Utility.Game.stringBuilder.Length = 0; Utility.Game.stringBuilder.AppendFormat("{0}", InSmallPotionCount);
		param.Add(new Parameter("sml_potion", Utility.Game.stringBuilder.ToString()));		
		Utility.Game.stringBuilder.Length = 0;

		StartCoroutine(base.httpPost(param, new OnResultDelegate(AckUpdateExpPotion)));
		return true;
	}
#endregion

#region CallBack: Ack
	private void AckUpdateExpPotion(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != 0)
		{
			Succeed(result);
			return ;
		}

		// 1. 레벨
		HeroLevel							= (byte)JsonData_Ack["hero_level"].AsInt;
		HeroExp								= JsonData_Ack["hero_exp"].AsFloat;

		// Potion counts are replaced with the server's totals rather than reduced by the amounts
		// sent.
		Singleton<AccountInfo>.instance.Account.BigExpPotionCount		= JsonData_Ack["potion_b"].AsFloat;
		Singleton<AccountInfo>.instance.Account.MiddleExpPotionCount	= JsonData_Ack["potion_m"].AsFloat;
		Singleton<AccountInfo>.instance.Account.SmallExpPotionCount		= JsonData_Ack["potion_s"].AsFloat;

		HeroInfo info = Singleton<AccountInfo>.instance.GetHero(HeroUID);
		if(info != null)
		{
			// The previous level and experience are kept before being overwritten so the immortal
			// level-up check below can compare them; a hero not found in the account skips both.
			info.PrevLevel	= info.Level;
			info.Level		= HeroLevel;
			info.PrevExp	= info.Exp;
			info.Exp		= HeroExp;
		}

		SimpleJSON.JSONNode hero_max_level_up	= JsonData_Ack["hero_max_level_up"];
		for (int i = 0; i < hero_max_level_up.Count; ++i)
		{
			int nMasterHero = hero_max_level_up[i].AsInt;
            if(Singleton<AccountInfo>.instance.IsMasterHero(nMasterHero) == false)
            {
				// Inserting at index 0 keeps the oldest entry last. For example, with an empty
				// list and a reply of [5, 7], the list becomes [7, 5] and the popup below names
				// hero 5. Heroes the account already counts as master are skipped.
				PopupUI_MaxLevel.MasterHeros.Insert(0, hero_max_level_up[i].AsInt);
            }
		}
		
		// MasterHeros is static and not cleared here, so the popup opens whenever entries remain
		// from this or any earlier reply; the third argument is true only for grade 11.
		if( PopupUI_MaxLevel.MasterHeros.Count > 0 )
		{
			ResCreature res = ResouceManager.instance.GetRes(PopupUI_MaxLevel.MasterHeros[PopupUI_MaxLevel.MasterHeros.Count-1]);
			if( null != res )
			{		
				Singleton_PrefabUI<PopupUI_MaxLevel>.instance.OpenWindow(res.GetHeroName(), null, res.Grade == 11);
			}
		}

		SimpleJSON.JSONNode user_quest = JsonData_Ack["user_quest"];
		for(int i =0 ;i<user_quest.Count;i++)
		{
			SimpleJSON.JSONNode temp = user_quest[i];
			PopupMessageBox_QuestComplete.QuestInfo quest;

			quest = new PopupMessageBox_QuestComplete.QuestInfo();
			{
				// General quests carry only index and qualification; story quests below also carry
				// action, level and the StoryQuest type.
				quest.QuestIdx = temp["quest_index"].AsInt;
				quest.Qualification = temp["qualification"].AsInt;
			}
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(quest);
		}

		if( info != null && info.IsImmortalWarrior && info.PrevLevel < info.Level )
		{
			Singleton_PrefabUI<PopupUI_ImmortalLevelUp>.instance.AddHeroInfo(info);
			Singleton_PrefabUI<PopupUI_ImmortalLevelUp>.instance.OpenMessageBox(null);
		}

		SimpleJSON.JSONNode user_story_quest = JsonData_Ack["user_story_quest"];
		for(int i =0 ;i<user_story_quest.Count;i++)
		{
			SimpleJSON.JSONNode temp = user_story_quest[i];
			PopupMessageBox_QuestComplete.QuestInfo quest;

			quest = new PopupMessageBox_QuestComplete.QuestInfo();
			{
				quest.QuestIdx = temp["quest_index"].AsInt;
				quest.QuestAction = temp["quest_action"].AsInt;
				quest.Qualification = temp["qualification"].AsInt;
				quest.QuestLevel = temp["level"].AsInt;
				quest.type = ResQuest.EQuestType.StoryQuest;
			}
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(quest);
		}

		// Called once after both quest lists are queued, even when neither list had entries.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
		Succeed(result); 
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			// A transport failure takes a locally derived code instead of parsing JSON, and Reason
			// is left unchanged.
			ErrorCode = GetLocalErrorCode(result);
			Failed(result);
			return ErrorCode;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

		// 실패했을 때 errorCode값이 따로 온다.
		switch( ErrorCode )
		{
		case 0: // 정상.
			Reason = FailedReason.None;
			break;

		case 1331: // 강화재료가 부족하여 강화를 진행할 수 없습니다.
			Reason = FailedReason.NoEnough;
			break;
				
		default: // 알려지지 않은 에러다.
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}

		// Code 1331 becomes ErrorCode_HandledException here; unknown codes returned above keep
		// their raw server value.
		if (ErrorCode != 0)
			ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}

#endregion
}
