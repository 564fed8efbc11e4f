/*
 * Removes a hero from a party on the server and refreshes that party's deck from the reply.
 * Request reads the hero's current slot from AccountInfo before sending, so the local deck must
 * still list the hero at that point. Ack_PartyLeft then clears that party's DeckInfo and reapplies
 * each load_hero_deck entry.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 파티해제(장착해제)
/// </summary>
public class WebProtocol_PartyLeft : WebProtocol
{
	public WebProtocol_PartyLeft()
	{
	}
	
	private string HeroUID;
	public string heroUID
	{
		get { return HeroUID; }
		set { HeroUID = value; }
	}

	private int PartyIndex;
	public int partyIndex
	{
		set { PartyIndex = value; }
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
		
		// The slot comes from the local deck for this party and hero; the caller does not set it.
		int iSlot = Singleton<AccountInfo>.instance.GetSlotInDeck(PartyIndex, HeroUID);

		List<Parameter> listParameter = new List<Parameter>();
		listParameter.Add(new Parameter("hero_seq", HeroUID));
		listParameter.Add(new Parameter("party", PartyIndex.ToString()));
		listParameter.Add(new Parameter("slot", iSlot.ToString()));
		listParameter.Add(new Parameter("packet_type", "26"));
		StartCoroutine(httpPost(listParameter, Ack_PartyLeft));
		
		return true;
	}

	void Ack_PartyLeft(bool bError, string result)
	{
		Ack(bError, result);
		
		// Failures return without Succeed and leave the deck as it was.
		if (ErrorCode != ErrorCode_Ok)
		{
			return;
		}
		
		DeckInfo deckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(PartyIndex);
		deckInfo.Clear();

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
