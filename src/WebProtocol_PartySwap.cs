/*
 * Moves a hero between two slots of one party on the server and copies the resulting placements
 * into the local deck. Request posts the hero, party, from_slot and to_slot values taken from the
 * write-only properties. Ack_PartySwap applies each load_hero_deck entry through SetDeckInfo.
 * Nothing is cleared first, so slots the reply does not list keep their old contents.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 파티교체(스왑)
/// </summary>
public class WebProtocol_PartySwap : WebProtocol
{
	public WebProtocol_PartySwap()
	{
	}
	
	private string HeroUID;
	public string heroUID
	{
		set
		{
			HeroUID = value;
		}
	}

	private int PartyIndex;
	public int partyIndex
	{
		set
		{
			PartyIndex = value;
		}
	}

	private int FromSlotIndex;
	public int fromSlotIndex
	{
		set
		{
			FromSlotIndex = value;
		}
	}

	private int ToSlotIndex;
	public int toSlotIndex
	{
		set
		{
			ToSlotIndex = value;
		}
	}
	
	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request(OnAckDelegate InOnSucceed=null, OnAckDelegate InOnFailed=null)
    {
		// 부모 호출.
		if( !base.Request(InOnSucceed, InOnFailed) )
			return false;

		List<Parameter> listParameter = new List<Parameter>();
		listParameter.Add(new Parameter("hero_seq", HeroUID));
		listParameter.Add(new Parameter("party", PartyIndex.ToString()));
		listParameter.Add(new Parameter("from_slot", FromSlotIndex.ToString()));
		listParameter.Add(new Parameter("to_slot", ToSlotIndex.ToString()));
		listParameter.Add(new Parameter("packet_type", "44"));
		StartCoroutine(httpPost(listParameter, Ack_PartySwap));
		
		return true;
	}

	void Ack_PartySwap(bool bError, string result)
	{
		Ack(bError, result);
		
		// Non-OK replies return before any deck change and without Succeed.
		if (ErrorCode != ErrorCode_Ok)
		{
			return;
		}

		JSONNode nodeJData = JsonData_Ack["load_hero_deck"];
		for (int iJson = 0; iJson < nodeJData.Count; iJson++)
		{
			JSONNode node = nodeJData[iJson];
			
			string sUID = node["hero_seq"].Value;
			int iP = node["party"].AsInt;
			int iS = node["slot"].AsInt;
			Singleton<AccountInfo>.instance.SetDeckInfo(iP, iS, sUID);
		}
		
		Succeed(result);
	}
}
