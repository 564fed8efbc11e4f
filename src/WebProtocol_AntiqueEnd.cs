/*
 * Reports the end of a battle. Request records the map and sends the selected hero, battle
 * friends, clear flag and combat totals as packet 124, and the reply callback applies the results.
 * Ack maps code 750 to HackCheck, whose popup reloads scene 0 when closed. A cleared battle
 * updates the relic step, the account level, experience and heart maximum, magic powder, the
 * selected hero's stats, the first reward, new master heroes and quests.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Utility;

public class WebProtocol_AntiqueEnd : WebProtocol
{
	#region Const
	private enum FailedReason
	{
		None = 0,
		
		HackCheck,
	};
	#endregion
	
	#region Variables
	FailedReason	Reason;
	
	int				EndMapIndex;
	public	int		GetType;	
	/// <summary>
	/// Backed by a CryptoFloat rather than a plain float field. A value of zero means not cleared
	/// and skips reward processing.
	/// </summary>
	public	float	fClear
	{
		get{ return encrypted_fClear.value; }
		set{ encrypted_fClear.value = value; }
	}	

	public	float	IncMagicPowder;
	System.DateTime	EndLocalTime;
	string			EndTime;
	public string	endTime
	{
		get{ return EndTime; }
	}

	string encrypted_HeroPreLevel, encrypted_Level;
	/// <summary>
	/// Stored as AES-encrypted text: the setter encrypts the number's string form, and the getter
	/// decrypts and parses it.
	/// </summary>
	public	int	PreLevel
	{
		get{ return int.Parse( AES.AESDecrypt128(encrypted_HeroPreLevel));  }
		set{ encrypted_HeroPreLevel = AES.AESEncrypt128(value.ToString() ); }
	}

	public	int	Level
	{
		get{ return int.Parse( AES.AESDecrypt128(encrypted_Level));  }
		set{ encrypted_Level = AES.AESEncrypt128(value.ToString() ); }
	}

	string encrypted_PlayTime;
	CryptoFloat encrypted_fClear	= new CryptoFloat("AntiqueEndClear");
	#endregion

	public WebProtocol_AntiqueEnd()
	{
	}
	
	protected override void Reset()
	{
		// Clears GameRewardItem so rewards from an earlier run are gone before the next reply adds
		// one.
		base.Reset();		
		GetType = 0;
		IncMagicPowder = 0;		
		GameRewardItem.instance.Reset();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed (bError, result);
		
		switch(Reason)
		{
		case FailedReason.HackCheck:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"), HackCallback, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}
	
	void HackCallback(bool bResult)
	{
		Application.LoadLevel(0);
	}
		
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{	
		if( base.Request (InOnSucceed, InOnFailed) == false )
			return false;
		

		// Captured at request time because the reply handler needs this map index to advance the
		// relic step.
		EndMapIndex = SceneController.GetMapInfo().Index;

		var sendValues = new List <Parameter> ();
		sendValues.Add (new Parameter ("hero_seq", Singleton< AccountInfo >.instance.antiqueSelHeroUID));

		//현재 대기 중인 사용 친구.
		for( int i = 0 ; i < Singleton<AccountInfo>.instance.battleFriends.Count ; ++i )
		{
			// Parameter names follow the battleFriends index, not a count of found friends. If the
			// friend at index 0 is not found, the first name sent is friend_seq2.
			FriendInfo friend = Singleton<AccountInfo>.instance.FindFriend(Singleton<AccountInfo>.instance.battleFriends[i].FriendUID);
	
			if( friend != null )
			{
				sendValues.Add (new Parameter ( string.Format("friend_seq{0}", i + 1) , friend.UID));
			}
		}

		// The float is truncated, so 0.9 is sent as 0.
		sendValues.Add (new Parameter ("is_clear", ((int)fClear).ToString ()));

		sendValues.Add (new Parameter ("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString ()));
		sendValues.Add (new Parameter ("action_count", GameController.TotAttackCount.ToString()));		

		sendValues.Add (new Parameter ("heal_count", GameController.TotHealCount.ToString()));		
		sendValues.Add (new Parameter ("max_our_healed", ((int)GameController.MaxHealPoint).ToString ()));
		
		sendValues.Add (new Parameter ("packet_type", "124"));

		// Only the first attempt records the local time, so a retry keeps the original send time
		// for the speed check.
		if( bIsRetry == false )
			EndLocalTime = System.DateTime.Now;	// for ping조정.

		StartCoroutine (httpPost (sendValues, AncAntiqueEnd));
		
		return true;
	}

	protected override int Ack(bool bError, string result)
	{
		Reason = FailedReason.None;
		if(bError == true)
		{
			ErrorCode = ErrorCode_CannotConnect;
			
			Failed( result );
			
			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

		switch(ErrorCode)
		{
		case 0:
			Reason = FailedReason.None;
			break;
		case 750:
			Reason = FailedReason.HackCheck;
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		// Code 750 becomes ErrorCode_HandledException, and Completed shows its popup.
		if( ErrorCode != 0 )
		{
			// 익셉션 처리 했음을 리턴.
			ErrorCode = ErrorCode_HandledException;
		}
		
		return ErrorCode;
	}
		
	void AncAntiqueEnd(bool bError, string result)
	{		
		Ack(bError, result);
		
		// Any nonzero code, handled or not, still calls Succeed and skips every state update.
		if( ErrorCode != 0 )
		{
			Succeed( result );
			return;
		}

		// The reply's server time is checked against EndLocalTime before it is stored.
		Singleton<AccountInfo>.instance.ClearTakeFriend();	// 사용 친구 정보 지우기.
		EndTime = JsonData_Ack["time"].Value;
		HackChecker.HackChecker_End_Speed(EndTime, EndLocalTime);	// 속도 체크.
		Singleton<AccountInfo>.instance.SetServerTime(EndTime);
		
		// A battle that was not cleared stops after the time sync, with no level, reward or quest
		// changes.
		if( fClear == 0 )
		{
			Succeed( result );
			return;
		}


		// Maps 5001 to 5021 match step indices 0 to 20, and the step advances only when this map
		// is the current one. Example: map 5003 with step 2 becomes 3, while step 1 stays 1.
		for (int i = 0; i < 21; i++) {
			if (EndMapIndex == 5001 + i) {
				if (Singleton<AccountInfo>.instance.Account.Relic_CurrentStep == i)
				{
					Singleton<AccountInfo>.instance.Account.Relic_CurrentStep++;
				}
				break;
			}
		}

		// Previous values are copied before the reply overwrites them, so both old and new are
		// kept.
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
		Singleton<AccountInfo>.instance.Account.PrevKey_Max = Singleton<AccountInfo>.instance.Account.Key_Max;
		Singleton<AccountInfo>.instance.Account.PrevHeart_Max = Singleton<AccountInfo>.instance.Account.Heart_Max;

		Singleton<AccountInfo>.instance.Account.Exp = JsonData_Ack["user_exp"].Value;
		Singleton<AccountInfo>.instance.Account.Level = JsonData_Ack["user_level"].Value;
		Singleton<AccountInfo>.instance.Account.Heart_Max = JsonData_Ack["user_heart_max"].Value;

		Singleton<AccountInfo>.instance.CheckAccountLevelUP_SyncKey(JsonData_Ack);

		// Computed before the stored total is replaced: a reply of 150 with 120 stored gives 30.
		IncMagicPowder = JsonData_Ack["user_magic_pouder"].AsInt - Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num;
		Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = JsonData_Ack["user_magic_pouder"].AsInt;

		JSONNode nodeHeroes = JsonData_Ack["user_update_heros"];
		// Only the first updated hero entry is read, and it is applied to the selected hero's
		// record.
		if( nodeHeroes.Count > 0 )
		{
			JSONNode node = nodeHeroes[0];
			
			HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.antiqueSelHeroUID);
			if( hero != null )
			{
				hero.Type  = node["type"].Value;
				hero.PrevLevel = hero.Level;
				hero.PrevExp = hero.Exp;
				hero.Level = node["level"].AsFloat;
				hero.Grade = node["grade"].AsFloat;
				hero.Enchant = node["enchant"].AsFloat;
				hero.EnchantPoint = node["enchant_point"].AsInt;
				hero.Exp = node["exp"].AsFloat;
				hero.Transcend = node["transcend"].AsFloat;
				hero.MakeTime = node["make_time"].Value;
				
				hero.MedicineUseAtk = node["medicine_attack_use"].AsFloat;
				hero.MedicineUseDef = node["medicine_defense_use"].AsFloat;
				hero.MedicineUseHp = node["medicine_hp_use"].AsFloat;		
				
				// These encrypted copies hold the hero's old and new levels for reading after
				// success.
				PreLevel = (int)hero.PrevLevel;
				Level = (int)hero.Level;
			}
		}
		
		JSONNode nodeReward = JsonData_Ack["reward_info"];
		if( nodeReward != null )
		{
			if( nodeReward.Count > 0 )
			{	
				GameRewardItem.instance.RecvRewardItem(nodeReward[0], null);		
			}
		}

		//마스터 점령.
		JSONNode nodeMaster = JsonData_Ack["master_new"];

		for(int i = 0 ; i < nodeMaster.Count ; ++i)
		{
			int iHeroUID = nodeMaster[i].AsInt;

			if( Singleton<AccountInfo>.instance.IsMasterHero(iHeroUID) == false)
			{
				// Each new master hero not already known is inserted at the front, so the last one
				// in the reply ends up first.
				PopupUI_MaxLevel.MasterHeros.Insert(0, nodeMaster[i].AsInt);
			}
		}


		//////////////////////
		//  일반 퀘스트  //
		/////////////////////
		JSONNode nodeQuests = JsonData_Ack["user_quest"];

		if( nodeQuests != null )
		{			
			for( int i = 0 ; i < nodeQuests.Count ; ++i)
			{
				JSONNode node = nodeQuests[i];
						
				PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
				
				// General quests carry only index and qualification. Story quests below also set
				// action, level and the StoryQuest type.
				questInfo.QuestIdx = node["quest_index"].AsInt;
				questInfo.Qualification = node["qualification"].AsInt;
				Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questInfo);
			}
		}

		//////////////////////
		//  메인 퀘스트  //
		/////////////////////
		JSONNode nodeSQuests = JsonData_Ack["user_story_quest"];

		for( int i = 0 ; i < nodeSQuests.Count ; ++i)
		{
			JSONNode node = nodeSQuests[i];
			
			PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo();

			questInfo.QuestIdx = node["quest_index"].AsInt;
			questInfo.QuestAction = node["quest_action"].AsInt;
			questInfo.Qualification = node["qualification"].AsInt;
			questInfo.QuestLevel = node["level"].AsInt;

			questInfo.type = ResQuest.EQuestType.StoryQuest;
			
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questInfo);
		}
		
		Succeed( result );
	}

}
