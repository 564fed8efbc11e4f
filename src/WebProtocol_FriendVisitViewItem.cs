/*
 * Loads the equipment of one hero owned by a friend. Request posts the friend sequence and the
 * hero's UID with packet type 92. AckHeroItemInfo then writes equip slots, skill indexes and
 * medicine use into the given HeroInfo, and fills itemDic with equipment and badges keyed by UID.
 * The overridden Ack splits errors: code 880 becomes a handled case that Completed reports with a
 * message box, and any other nonzero code goes to Failed. Both heroInfo and friendSeq must be set
 * before Request.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

///
/// 친구 자료실 장비보기
public class WebProtocol_FriendVisitViewItem : WebProtocol
{
    public enum FailedReason
    {                            
        None        = 0,
        HaveNotHeroInfo             = 1,
        Error                       = 2,
    }

    /// <summary>
    /// Set by Ack and read by Completed. Reset puts it back to None.
    /// </summary>
    FailedReason        Reason;

	string				FriendSeq;
	HeroInfo			hInfo;

	/// <summary>
	/// Holds equipment and badges together as Itemable. It is emptied by Reset and filled only on a
	/// successful reply.
	/// </summary>
	public Dictionary<string, Itemable>	itemDic = new Dictionary<string, Itemable> ();

	public string friendSeq		{ set { FriendSeq = value; } }
	public HeroInfo heroInfo	{ get { return hInfo; } set { hInfo = value; } }
	/// <summary>
	/// Clears the results and the failure reason so that a reused object does not carry items or a
	/// message over from an earlier call.
	/// </summary>
	protected override void Reset ()
	{
        base.Reset();

        itemDic.Clear();
        Reason = FailedReason.None;
	}
    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        // Only HaveNotHeroInfo shows a message here. Error was already sent to Failed inside Ack.
        switch (Reason)
        {
        case FailedReason.HaveNotHeroInfo:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("ErrorFriendHeroView")));
            break;
        default:
            break;
        }
    }
    /// <summary>
    /// Returns ErrorCode_CannotConnect on a transport error and 0 on success. An unknown code is
    /// returned as is after Failed. Code 880 returns ErrorCode_HandledException, so the caller sees
    /// nonzero without Failed having run.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = WebProtocol.ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
        switch (ErrorCode)
        {
        case 0: break;
        case 880:
            Reason = FailedReason.HaveNotHeroInfo;
            break;
        default:
            Reason = FailedReason.Error;
            break;
        }

        // 이 페이지에서만 사용하는 에러코드는 알아서 처리 해야하는데.. ㅡㅠㅡ
        if (Reason == FailedReason.Error)
        {
            Failed(ErrorCode.ToString());
            return ErrorCode;
        }

        // Only 880 reaches this point with a nonzero code. Replacing it marks it as already
        // reported.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
		if (base.Request (InOnSucceed, InOnFailed) == false)
			return false;

		List<Parameter>	param = new List<Parameter> ();
		param.Add (new Parameter ("friend_seq", FriendSeq));
		// hInfo must be assigned through heroInfo before Request, because its UID selects the
		// hero.
		param.Add (new Parameter ("hero_seq", hInfo.UID));
		param.Add (new Parameter ("packet_type", "92"));				/// 프로토콜별로 바뀜.

		StartCoroutine (httpPost (param, AckHeroItemInfo));
		return true;
	}

	void AckHeroItemInfo(bool bError, string result)
	{
		Ack (bError, result);
		// Succeed is called even on a nonzero code, without filling itemDic or hInfo. Callers must
		// check ErrorCode.
		if (ErrorCode != 0) {
			Succeed (result);
			return;
		}

		JSONNode	hNode = JsonData_Ack ["hero_info"];
		// Only the first hero_info entry is read. If the array is empty, hInfo keeps its earlier
		// equipment values.
		if (hNode.Count > 0) {
			//1. 히어로 장착정보 얻기
			var heroNode = hNode[0];
			hInfo.WeaponID                       = heroNode["weapon_seq"].Value;
			hInfo.ArmorID                        = heroNode["armor_seq"].Value;
			hInfo.AccessoryID                    = heroNode["accessory_seq"].Value;
			hInfo.TreeSkillIndex                 = heroNode["skill_index"].AsFloat;
			hInfo.TreeSkillIndex_Raid            = heroNode["skill_index_2"].AsFloat;

			hInfo.MedicineUseAtk                 = heroNode["medicine_attack_use"].AsFloat;
			hInfo.MedicineUseDef                 = heroNode["medicine_defense_use"].AsFloat;
			hInfo.MedicineUseHp                  = heroNode["medicine_hp_use"].AsFloat;
			hInfo.SetExtraInfo(heroNode);
		}

		//2. 히어로가 착용하는 장비 데이터 기입

		JSONNode	iNode = JsonData_Ack ["item_info"];
		for (int i = 0; i < iNode.Count; ++i) {
			JSONNode	aArNode = iNode [i];
			EquipmentInfo	eInfo = new EquipmentInfo ();
			eInfo.SetProperty (aArNode);
			eInfo.SetOptionList (aArNode);
			// Dictionary.Add throws on a repeated key. Equipment UIDs and badge UIDs in one reply
			// must therefore all differ.
			itemDic.Add (eInfo.UID, eInfo as Itemable);
		}

		JSONNode	bNode = JsonData_Ack ["badge_info"];
		for (int i = 0; i < bNode.Count; ++i) {
			JSONNode	aBadge = bNode [i];
			BadgeInfo	badge = new BadgeInfo ();
			badge.SetProperty (aBadge);
			// The badge's equip slot comes from its badge_type number.
			badge.SetEquipSlot (aBadge["badge_type"].AsInt);
			badge.SetOptionList (aBadge);
			itemDic.Add (badge.UID, badge as Itemable);
		}

		Succeed(result);
    }
}
