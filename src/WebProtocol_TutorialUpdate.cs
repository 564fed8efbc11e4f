/*
 * Reports tutorial progress to the server as packet 43. After a successful reply, it advances the
 * account's stored tutorial step and grants any reward heroes or equipment the reply lists.
 * Request runs in one of two modes chosen by SubStep: a positive SubStep sends a sub-step and
 * advances the main step only at two fixed steps, while zero sends the next main step. The reply
 * handler repeats the same step arithmetic against the account, which Request leaves untouched,
 * and Completed zeroes SubStep, so a caller must set SubStep again before each sub-step request.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[DisallowMultipleComponent]
public class WebProtocol_TutorialUpdate : WebProtocol 
{
	public int SubStep;

	public bool bStartDivide = false;

	/// <summary>
	/// UIDs of the heroes and equipment granted by replies. It is cleared only in Reset, so
	/// otherwise it keeps growing across requests.
	/// </summary>
	public List<string> GetRewardUID = new List<string>();

	protected override void Reset()
	{
		base.Reset();

		GetRewardUID.Clear();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		SubStep = 0;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{		
		if( false == base.Request(InOnSucceed, InOnFailed) )
			return false;

		List<Parameter> param = new List<Parameter>();

		int nStep = (int)Singleton<AccountInfo>.instance.Account.tutorialStep;
		if( SubStep > 0 )
		{
			// Only sub-step 1 at HERO_SELECTSCREEN or sub-step 2 at YET_COMPLETE_BATTLE moves the
			// main step forward; any other sub-step is sent with the current main step.
			if( (SubStep == 1 && nStep == (int)PopupUI_Tutorial.eTutorialStep.HERO_SELECTSCREEN) || 
				(SubStep == 2 && nStep == (int)PopupUI_Tutorial.eTutorialStep.YET_COMPLETE_BATTLE) )
			{
				nStep++;
			}

			param.Add(new WebProtocol.Parameter("step2", SubStep.ToString()));
			param.Add(new WebProtocol.Parameter("step", nStep.ToString()));
			param.Add(new WebProtocol.Parameter("packet_type", "43"));

			StartCoroutine(base.httpPost(param, new OnResultDelegate(Ack_ReqTutorial)));

		}
		else
		{
			// At MAX the step is sent unchanged, so a finished tutorial is not pushed past the
			// last step.
			if(PopupUI_Tutorial.eTutorialStep.MAX != Singleton<AccountInfo>.instance.Account.tutorialStep)
				nStep++;

			// 튜토리얼: 튜토리얼 완료 시점 측정하여 로그에 남기기.
			if(nStep == (int)PopupUI_Tutorial.eTutorialStep.TUTORIAL_END)
			{			
				PartyTrackHandler.SetEvent_PartyTrack((int)PartyTrackHandler.EPartyEvent.Tutorial_Completed);
				// AdFresca: 튜토리얼을 마지막 단계까지 완료여부.
				AdFrescaHandler.bSavedCompleteTutorial = true;
			}

			// In main-step mode, the account's stored sub-step value is sent back as is.
			param.Add(new WebProtocol.Parameter("step2", Singleton<AccountInfo>.instance.Account.TutorialStep2.ToString()));
			param.Add(new WebProtocol.Parameter("step", nStep.ToString()));
			param.Add(new WebProtocol.Parameter("packet_type", "43"));

			StartCoroutine(base.httpPost(param, new OnResultDelegate(Ack_ReqTutorial)));
		}

		return true;
	}

#region CallBack: Ack
	private void Ack_ReqTutorial(bool bError, string result)
	{
		base.Ack(bError, result);

		if (ErrorCode != 0) 
			return;

		int nStep = (int)Singleton<AccountInfo>.instance.Account.tutorialStep;
		if( SubStep > 0 )
		{
			// Same condition as in Request, applied to the account's step, so the account records
			// the step the request sent, provided it has not changed in between.
			if( (SubStep == 1 && nStep == (int)PopupUI_Tutorial.eTutorialStep.HERO_SELECTSCREEN) || 
				(SubStep == 2 && nStep == (int)PopupUI_Tutorial.eTutorialStep.YET_COMPLETE_BATTLE) )
			{
				nStep++;
				Singleton<AccountInfo>.instance.Account.tutorialStep = (PopupUI_Tutorial.eTutorialStep)nStep;
			}

			Singleton<AccountInfo>.instance.Account.TutorialStep2 = SubStep;
		}
		else
		{
			// In main-step mode the account advances one step and the reply's reward_info entries
			// are granted; types other than Hero, Weapon, Armor and Acces are skipped.
			nStep++;
			Singleton<AccountInfo>.instance.Account.tutorialStep = (PopupUI_Tutorial.eTutorialStep)nStep;
			SimpleJSON.JSONNode items = JsonData_Ack["reward_info"];
			for (int nRewards = 0; nRewards < items.Count; ++nRewards)
			{
				SimpleJSON.JSONNode node = items[nRewards];
				ItemRes.EItemType itemType = (ItemRes.EItemType)node["type"].AsInt;
				switch(itemType)
				{
				case ItemRes.EItemType.Hero:
					TakeHero(node);
					break;
	
				case ItemRes.EItemType.Weapon:
				case ItemRes.EItemType.Armor:
				case ItemRes.EItemType.Acces:
					TakeItem(node);
					break;
				}
			}
		}
		
		Succeed(result); 
	}

	private void TakeHero(SimpleJSON.JSONNode temp)
	{
		HeroInfo info = new HeroInfo();
		info.UID	= temp["hero_seq"].Value;
		// int.Parse and float.Parse throw on a non-numeric value here, unlike the AsFloat read of
		// transcend.
		info.ResID	= int.Parse(temp["hero_index"].Value);
		info.Type	= temp["hero_type"].Value;
		info.Transcend	= temp["transcend"].AsFloat;
		info.Level		= float.Parse(temp["level"].Value);
		info.Grade		= float.Parse(temp["grade"].Value);
		info.Enchant	= float.Parse(temp["enchant"].Value);
		info.MakeTime	= temp["make_time"].Value;

		info.bIsNew = true;
		GetRewardUID.Add(info.UID); // 업적 위해서 UID 저장.
		Singleton<AccountInfo>.instance.AddHero(info);
		// bookItem
		Singleton<AccountInfo>.instance.AddHeroBookItem(info.ResID, false);
	}

	private void TakeItem(SimpleJSON.JSONNode temp)
	{
		EquipmentInfo info = new EquipmentInfo();
		info.SetProperty(temp);
		info.SetOptionList(temp);

		// 일단 강화포인트는 필요없는 정보인듯.
		info.Enchant_Point = 0;
		info.isEquip = 0;

		info.bIsNew = true;
		GetRewardUID.Add(info.UID); // 업적 위해서 UID 저장.
		Singleton<AccountInfo>.instance.AddEquipment(info);
	}
#endregion
}
