/*
 * Loads another user's arena party for display: their heroes, equipment, badges and special buffs.
 * The caller sets getUserSeq and then calls Request. The reply handler fills heroList in slot
 * order, merges equipment and badges into one itemDic keyed by UID, and stores buffs in
 * SpecialBuff. Reset empties all three so that one reply's data never mixes with the next.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ArenaGetUserInfo : WebProtocol
{
	/// <summary>
	/// Must be set before Request, since it is sent as the get_user_seq parameter.
	/// </summary>
	public string getUserSeq;
	public List<HeroInfo>			heroList = new List<HeroInfo>();
	public Dictionary<string, Itemable>	itemDic = new Dictionary<string, Itemable>();
	/// <summary>
	/// Two entries, filled by position from target_buff_info.
	/// </summary>
	public GlobalBuff[] SpecialBuff = new GlobalBuff[2]; //천계, 지옥

	public WebProtocol_ArenaGetUserInfo()
	{
	}

	protected override void Reset()
	{
		base.Reset();

		heroList.Clear();
		itemDic.Clear();

		Array.Clear(SpecialBuff, 0, SpecialBuff.Length);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> ParamDataList = new List<Parameter>();
		
		ParamDataList.Add(new Parameter("get_user_seq", getUserSeq));
		ParamDataList.Add(new Parameter("packet_type", "185"));
		
		StartCoroutine(httpPost(ParamDataList, AckGetUserInfo));

		return true;
	}

	private void AckGetUserInfo(bool bError, string result)
	{
		Ack(bError, result);
		
		if(ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}

		// get hero
		JSONNode aNode = JsonData_Ack["get_user_hero"];
		
		// Seven null placeholders are added so each hero can be stored directly at its server slot
		// number.
		for( int i = 0; i < 7; i++ )
		{
			heroList.Add( (HeroInfo)null );
		}
		
		for(int i=0; i<aNode.Count; i++)
		{
			JSONNode bNode = aNode[i];
			int slot	= bNode["slot"].AsInt;
			
			HeroInfo	info		= new HeroInfo();
			
			info.UID				= bNode["hero_seq"].Value;
			info.ResID				= bNode["hero_index"].AsInt;
			info.Level				= bNode["level"].AsFloat;
			info.Grade				= bNode["grade"].AsFloat;
			info.Enchant			= bNode["enchant"].AsFloat;
			info.Transcend			= bNode["transcend"].AsFloat;
			info.WeaponID			= bNode["weapon_seq"].Value;
			info.ArmorID			= bNode["armor_seq"].Value;
			info.AccessoryID		= bNode["accessory_seq"].Value;
			info.TreeSkillIndex		= bNode["skill_index"].AsFloat;
			info.TreeSkillIndex_Raid= bNode["skill_index_2"].AsFloat;
			info.MedicineUseAtk		= bNode["medicine_attack_use"].AsFloat;
			info.MedicineUseDef		= bNode["medicine_defense_use"].AsFloat;
			info.MedicineUseHp		= bNode["medicine_hp_use"].AsFloat;
			info.SetExtraInfo(bNode);
			
			heroList[slot] = info;
		}
		
		// delete index protection
		int index = 0;
		// Removes the empty slots while keeping slot order. Heroes in slots 0 and 3 give a list of
		// two, with the slot-0 hero first.
		while( index < heroList.Count )
		{
			if( heroList[index] == null )
				heroList.RemoveAt(index);
			else
				index++;
		}

		// get item
		JSONNode cNode = JsonData_Ack["get_user_item"];
		for(int i=0; i<cNode.Count; i++)
		{
			JSONNode dNode = cNode[i];
			EquipmentInfo Equip = new EquipmentInfo();
			Equip.SetProperty(dNode);
			Equip.SetOptionList(dNode);
			// On a duplicate UID the first entry is kept. Badges below are added to the same
			// dictionary, so a badge whose UID matches an equipment item is skipped.
			if( !itemDic.ContainsKey(Equip.UID) )
			{
				itemDic.Add(Equip.UID, Equip);
			}
		} // item

		//데이터 리프레쉬 (뱃지 정보 등록 )
		JSONNode eNode = JsonData_Ack["get_user_badge"];
		for (int i = 0; i < eNode.Count; i++)
		{
			JSONNode fNode = eNode[i];
			BadgeInfo badge = new BadgeInfo();
			badge.SetProperty(fNode);
			badge.SetEquipSlot(fNode["badge_type"].AsInt);
			badge.SetOptionList(fNode);
			if (!itemDic.ContainsKey(badge.UID))
			{
				itemDic.Add(badge.UID, badge);
			}
		}
		//특수 버프 
		JSONNode gNode = JsonData_Ack["target_buff_info"];
		// The entry at position i of the reply goes into SpecialBuff[i]; null nodes leave that
		// position cleared.
		for( int i = 0; i < gNode.Count; i++)
		{
			JSONNode hNode = gNode[i];
			if( hNode != null  )
			{
				SpecialBuff[i] = new GlobalBuff();

				SpecialBuff[i].BuffIndex = hNode["buff_index"].Value;
				SpecialBuff[i].consumeType = hNode["consumetype"].AsInt;
				SpecialBuff[i].count = hNode["count"].AsInt;
				SpecialBuff[i].expire = hNode["expire"].Value;
				SpecialBuff[i].slot = hNode["slot"].AsInt;
			}
		}
		Succeed(result);
	}
}
