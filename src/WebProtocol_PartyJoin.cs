/*
 * Places a hero into a party slot on the server and rebuilds the local deck from the reply. The
 * caller sets the write-only hero, party, slot and hero-resource properties, and Request posts
 * them. Ack_PartyJoin clears the target party's DeckInfo and replays each load_hero_deck entry
 * through SetDeckInfo. On a non-OK code it returns without Succeed and leaves the deck untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 파티지정(장착)
/// </summary>
public class WebProtocol_PartyJoin : WebProtocol
{
	public WebProtocol_PartyJoin()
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

	private int SlotIndex;
	public int slotIndex
	{
		set
		{
			SlotIndex = value;
		}
	}
    private int HeroResIndex;
    public int heroResIndex
    {
        set
        {
            HeroResIndex = value;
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
        // 영웅 타입 추가. 몬스터 착용 가능하게.
        listParameter.Add(new Parameter("hero_index", HeroResIndex.ToString()));
		listParameter.Add(new Parameter("party", PartyIndex.ToString()));
		listParameter.Add(new Parameter("slot", SlotIndex.ToString()));
		listParameter.Add(new Parameter("packet_type", "25"));
		StartCoroutine(httpPost(listParameter, Ack_PartyJoin));
		
		return true;
	}

	void Ack_PartyJoin(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != ErrorCode_Ok)
		{
			return;
		}

		// Only the party that was sent is cleared. Each returned entry is still applied with its
		// own party and slot, so entries for other parties overwrite their slots without a clear.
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
