/*
 * Enchants one equipment item by consuming queued material items, one request per material.
 * Request posts the item and the head of MaterialItems with packet type 20, clears the per-slot
 * results and records the starting queue size. Each reply updates gold, the deleted material, the
 * item's enchant and transcend data, runes and quests, and records that slot's success. If the
 * attempt failed and materials remain, it posts the next one after fEnchantDelayTime. The chain
 * ends on the first success or an empty queue, and only then opens the quest popup and calls
 * Succeed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 아이템 강화.
/// </summary>
public class WebProtocol_ItemEnchant : WebProtocol
{
	private string ItemUID;
	public string itemUID
	{
		get { return ItemUID; }
		set { ItemUID = value; }
	}
	
	private string MaterialItemUID;
	public string materialItemUID
	{
		get { return MaterialItemUID; }
		set { MaterialItemUID = value; }
	}
	
	public bool isSuccess;
	/// <summary>
	/// The head is the material used by the request in flight; it is dequeued once that reply is
	/// handled.
	/// </summary>
	public Queue<string> MaterialItems = new Queue<string>();
	/// <summary>
	/// A one-based position in the chain of the slot that last replied.
	/// </summary>
	public int lastSlotIndex = 0;
	/// <summary>
	/// Keyed by lastSlotIndex; Dictionary.Add would throw on a repeated key, which the increasing
	/// index avoids within one chain.
	/// </summary>
	public Dictionary<int, bool> MaterialEnchantResult = new Dictionary<int, bool>();
	/// <summary>
	/// Snapshot of the queue size taken in Request, used to derive lastSlotIndex.
	/// </summary>
	public int MaterialSlotCount;
	/// <summary>
	/// Delay in seconds before each chained request; the constructor sets it to 0.01.
	/// </summary>
	public float fEnchantDelayTime;
	
	public WebProtocol_ItemEnchant()
	{
		fEnchantDelayTime = 0.01f;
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
		parameters.Add(new Parameter("item_seq", ItemUID));
		// With an empty queue an empty "material_seq" is sent and MaterialSlotCount becomes 0.
		if (MaterialItems.Count > 0)
		{
			MaterialItemUID = MaterialItems.Peek();
		}
		else
		{
			MaterialItemUID = string.Empty;
		}
		parameters.Add(new Parameter("material_seq", MaterialItemUID));
		parameters.Add(new Parameter("packet_type", "20"));
		
		// reset material enchant result
		MaterialEnchantResult.Clear();
		
		// 처리할 총 티켓 수
		MaterialSlotCount = MaterialItems.Count;
		
		// The result map is cleared and the count taken only here, so every chained request shares
		// them.
		StartCoroutine(httpPost(parameters, Ack_ReqItemEnchant));
		return true;
	}
	
	private void Ack_ReqItemEnchant(bool bError, string result)
	{
		// A nonzero ErrorCode returns early, ending the chain with no Succeed call.
		base.Ack(bError, result);
		
		// 에러처리
		if(ErrorCode != 0) 
			return; // fail
		
		// 강화 성공/실패 여부.
		isSuccess = bool.Parse(JsonData_Ack["is_success"].Value);
		
		// 골드 갱신.
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["user_gold"].Value;
		
		// 아이템 리스트에서 재료 삭제.
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["delete_item_seq"].Value);

		// 강화결과 갱신
		EquipmentInfo tempInfo = Singleton<AccountInfo>.instance.GetEquipment(ItemUID);
		// Looks up the enchanted item by ItemUID and edits that object directly.
		tempInfo.Enchant = float.Parse(JsonData_Ack["item_enchant"].Value);
		tempInfo.Enchant_Point = JsonData_Ack["item_enchant_point"].AsInt;
		tempInfo.EnchantScore = JsonData_Ack["item_reinforce_count"].AsInt;
		
		// 	초월 정보 갱신
		SimpleJSON.JSONNode transcendInfo = JsonData_Ack["transcend_item_info"];
		// Grade, transcend value and options change only when a non-empty "transcend_item_info"
		// comes back.
		if (transcendInfo != null && transcendInfo.Count > 0)
		{
			tempInfo.Grade = transcendInfo["grade"].AsFloat;
			tempInfo.TranscendValue = (byte)transcendInfo["transcends"].AsInt;
			tempInfo.SetOptionList(transcendInfo);
		}
		
		// 소유 룬 갱신.
		SimpleJSON.JSONNode paymentList = JsonData_Ack["payment"];
		// Runes are updated only when a non-empty "payment" node is present.
		if (paymentList != null && paymentList.Count > 0)
		{
			Singleton<AccountInfo>.instance.Account.Runes = paymentList["remain_amount"].Value;
		}
				
		//	퀘스트 처리
		SimpleJSON.JSONNode _questlist				= JsonData_Ack["user_quest"];
        // General quests are queued after every reply in the chain, and the popup opens only when
        // the chain ends.
        for(int i=0; i<_questlist.Count ; i++)
		{
			SimpleJSON.JSONNode _quest = _questlist[i];
					
			PopupMessageBox_QuestComplete.QuestInfo tempQuest = new PopupMessageBox_QuestComplete.QuestInfo();
			tempQuest.QuestIdx = _quest["quest_index"].AsInt;
			tempQuest.Qualification = _quest["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(tempQuest);
		}
		
		SimpleJSON.JSONNode _storyquestlist = JsonData_Ack["user_story_quest"];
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
        
		// 재룟값 있으면 (리스트에 아이템 있으면) 재귀 호출(다음 아이템 있으면 다시 리퀘)
		// 없으면 종료.
		lastSlotIndex = (MaterialSlotCount - MaterialItems.Count) + 1;
		// Example: with 3 materials the first reply gives 3 - 3 + 1 = 1, then the queue drops to
		// 2, and the next reply gives 2.
		MaterialEnchantResult.Add(lastSlotIndex, isSuccess);
		if ( MaterialItems.Count > 0 )
		{
			MaterialItems.Dequeue();
		}
		// Short-circuit: a success finishes without sending more; a failure tries the next
		// material and finishes only if none remain.
		bool bFinish = (isSuccess == true) || (RecursiveItemEnchantRequest() == false);
		
		if (bFinish == true)
		{
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
			Succeed(result);
		}
	}
	
	/// <summary>
	/// Posts directly instead of through Request, so the result map and MaterialSlotCount set at
	/// the start of the chain stay in place.
	/// </summary>
	private bool RecursiveItemEnchantRequest()
	{
		if (MaterialItems.Count == 0)
		{
			return false;
		}
		
		List<Parameter> parameters = new List<Parameter>();
		materialItemUID= MaterialItems.Peek();
		parameters.Add(new Parameter("item_seq", ItemUID));
		parameters.Add(new Parameter("material_seq", MaterialItemUID));
		parameters.Add(new Parameter("packet_type", "20"));
		StartCoroutine(httpPost_Delay(parameters, Ack_ReqItemEnchant));
		
		return true;
	}
	
	/// <summary>
	/// Waits fEnchantDelayTime seconds, then starts the normal httpPost coroutine with the same
	/// parameters and callback.
	/// </summary>
	protected IEnumerator httpPost_Delay(List<Parameter> parameters, OnResultDelegate result)
	{
		yield return new WaitForSeconds(fEnchantDelayTime);
		
		StartCoroutine(httpPost(parameters, result));
	}
}
