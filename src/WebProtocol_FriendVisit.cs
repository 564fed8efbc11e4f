/*
 * Loads another player's profile for a visit with packet type 243. The data goes into objects the
 * caller supplies (fVisitInfo and the hInfos array) and into this protocol's own EXP, guild and
 * buff fields. fVisitInfo and hInfos must be assigned before Request, because the reply handler
 * writes into them without creating them. Reset clears the EXP value, the guild strings and both
 * buff slots, but leaves fVisitInfo and hInfos alone.
 */
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
// 친구 찾아가기: 상대의 계정 정보, 대표 파티 영웅(4), 길드, 특수 버프를 호출한 쪽의 객체에 채운다.
//---------------------------------------------------------------------//
public class WebProtocol_FriendVisit : WebProtocol
{
	public string friendSeq = string.Empty;
	public FriendInfo fVisitInfo;
	/// <summary>
	/// Its length sets how many party slots are accepted; any reply slot outside 0 to Length-1 is
	/// dropped.
	/// </summary>
	public HeroInfo[] hInfos;

	public float FriendEXP;
	public string FriendGuildUID = string.Empty;
	public string FriendGuildName = string.Empty;
	public GlobalBuff[] FriendBuff = new GlobalBuff[2];		// 천계, 지옥

	protected override void Reset()
	{
		base.Reset();

		FriendEXP = 0;
		FriendGuildUID = string.Empty;
		FriendGuildName = string.Empty;
		System.Array.Clear(FriendBuff, 0, FriendBuff.Length);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("friend_seq", friendSeq));
		parameters.Add(new Parameter("packet_type", "243"));

		StartCoroutine(httpPost(parameters, Ack_FriendVisit));
		return true;
	}

	void Ack_FriendVisit(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		JSONNode user = JsonData_Ack["user_info"];
		fVisitInfo.UID = friendSeq;
		fVisitInfo.NickName = user["nickname"].Value;
		fVisitInfo.Level = user["level"].AsInt;
		fVisitInfo.HeroResIdx = user["hero_index"].AsInt;
		fVisitInfo.ArenaRank = (byte)user["champions_grade"].AsInt;
		FriendEXP = user["exp"].AsFloat;
		FriendGuildUID = user["guild_seq"].Value;
		FriendGuildName = user["guild_name"].Value;

		// Every slot is nulled first, so slots missing from this reply do not keep heroes from an
		// earlier visit.
		for (int i = 0; i < hInfos.Length; ++i)
			hInfos[i] = null;

		JSONNode heroes = JsonData_Ack["heroes"];
		for (int i = 0; i < heroes.Count; ++i)
		{
			JSONNode node = heroes[i];
			int slot = node["slot"].AsInt;
			// For example, with a four-element array, slots 0 to 3 are filled and a slot of 4 or
			// -1 is skipped.
			if (slot < 0 || slot >= hInfos.Length)
				continue;

			HeroInfo info = new HeroInfo();
			info.UID = node["hero_seq"].Value;
			info.ResID = node["hero_index"].AsInt;
			info.Level = node["level"].AsFloat;
			info.Grade = node["grade"].AsFloat;
			info.Enchant = node["enchant"].AsFloat;
			info.Transcend = node["transcend"].AsFloat;
			info.WeaponID = node["weapon_seq"].Value;
			info.ArmorID = node["armor_seq"].Value;
			info.AccessoryID = node["accessory_seq"].Value;
			info.TreeSkillIndex = node["skill_index"].AsFloat;
			info.TreeSkillIndex_Raid = node["skill_index_2"].AsFloat;
			info.MedicineUseAtk = node["medicine_attack_use"].AsFloat;
			info.MedicineUseDef = node["medicine_defense_use"].AsFloat;
			info.MedicineUseHp = node["medicine_hp_use"].AsFloat;
			info.SetExtraInfo(node);
			hInfos[slot] = info;
		}

		JSONNode buffs = JsonData_Ack["buff_info"];
		// At most FriendBuff.Length entries are read, two by default, so a third buff in the reply
		// is ignored. Slots beyond the reply's count keep whatever they held before.
		for (int i = 0; i < buffs.Count && i < FriendBuff.Length; ++i)
		{
			JSONNode node = buffs[i];
			FriendBuff[i] = new GlobalBuff();
			FriendBuff[i].BuffIndex = node["buff_index"].Value;
			FriendBuff[i].consumeType = node["consumetype"].AsInt;
			FriendBuff[i].count = node["count"].AsInt;
			FriendBuff[i].expire = node["expire"].Value;
			FriendBuff[i].slot = node["slot"].AsInt;
		}

		Succeed(result);
	}
}
