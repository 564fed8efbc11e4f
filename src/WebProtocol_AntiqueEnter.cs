/*
 * Sends packet type 121. On success it stores the skill-reset price and currency, plus the ticket
 * count and key time from the reply.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class WebProtocol_AntiqueEnter : WebProtocol 
{
	public enum PayType
	{
		PT_Gold = 0,
		PT_Crystal,
		PT_Powder,
		PT_Max
	}

	public PayType PayType_SkillReset;
	public int iCost_SkillReset;

	public WebProtocol_AntiqueEnter() 
	{
	}

	protected override void Reset()
	{
		base.Reset();
		// These defaults remain if the world-version item lookup finds nothing.
		PayType_SkillReset = PayType.PT_Gold;
		iCost_SkillReset = 10000;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{	
		if( base.Request (InOnSucceed, InOnFailed) == false )
			return false;
			
		var sendValues = new List <Parameter> ();
		sendValues.Add (new Parameter ("packet_type", "121"));
		
		StartCoroutine (httpPost (sendValues, AckAntiqueEnter));
		
		return true;
	}
		
	void AckAntiqueEnter(bool bError, string result)
	{		
		Ack(bError, result);
		
		if( ErrorCode != 0 )
			return;		
		
		if ( Launch.LaunchConfig.IsWorldVersion() ) {
			// The price comes from an item resource, and the absolute value of its amount is the
			// cost, so -500 gives 500. Any type other than Crystal or Gold counts as powder.
			int itemIndex = JsonData_Ack["item_index_pay_charge_fee"].AsInt;
			ItemRes itemRes = ResouceManager.instance.GetResItem(itemIndex);
			if ( itemRes != null ) {
				iCost_SkillReset = Mathf.Abs(itemRes.Amount);
				if ( itemRes.ItemType == ItemRes.EItemType.Crystal ) {
					PayType_SkillReset = PayType.PT_Crystal;
				}
				else if ( itemRes.ItemType == ItemRes.EItemType.Gold ) {
					PayType_SkillReset = PayType.PT_Gold;
				}
				else {
					PayType_SkillReset = PayType.PT_Powder;
				}
			}
		}
		else {
			// The number is cast straight to PayType, so 1 gives PT_Crystal.
			PayType_SkillReset = (PayType) JsonData_Ack["skill_pay_type"].AsInt;
			iCost_SkillReset = JsonData_Ack["pay_count"].AsInt;
		}
		Singleton<AccountInfo>.instance.Account.Relic_TicketCount = JsonData_Ack["count"].AsInt;
		Singleton<AccountInfo>.instance.Account.Relic_PassedTimeAfterUpdated = JsonData_Ack["key_time"].AsFloat;
		
		Succeed( result );		
	}
}
