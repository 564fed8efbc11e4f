/*
 * Sends a smelt request for one equipment item or badge and writes the changed stats and hammer
 * count back into AccountInfo. Request picks packet 137 or 170 and the matching handler from
 * reqType. Both handlers call the overridden Ack, which maps three known server codes to a
 * FailedReason; Completed then shows the matching message box. Successful equipment replies update
 * two option values and queue quest progress. Badge replies refresh the badge's properties, slot
 * and options.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class WebProtocol_ItemSmelt : WebProtocol
{
    public enum EReqType : int
    {
        Equipment = 0,
        Badge = 1,
    }

    /// <summary>
    /// Each non-None value has its own localized message in Completed.
    /// </summary>
    private enum FailedReason : int
    {
        None = 0,
        NoEnoughSmeltMaterial = 1,
        NoExistItem = 2,
        AlreadySmeltedBadge = 3,
    }

    public EReqType reqType;

    private FailedReason Reason = FailedReason.None;

    private string ItemUID;
    public string itemUID { get { return ItemUID; } set { ItemUID = value; } }

    protected override void Reset()
    {
        base.Reset();
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed)) return false;

        List<WebProtocol.Parameter> lst = new List<WebProtocol.Parameter>();

        switch(reqType)
        {
            case EReqType.Equipment:
                lst.Add(new WebProtocol.Parameter("packet_type", "137"));
                lst.Add(new WebProtocol.Parameter("item_seq", ItemUID));
                StartCoroutine(httpPost(lst, Ack_SmeltEquipment));
                break;

            case EReqType.Badge:
                lst.Add(new WebProtocol.Parameter("packet_type", "170"));
                lst.Add(new WebProtocol.Parameter("badge_index", ItemUID));
                StartCoroutine(httpPost(lst, Ack_SmeltBadge));
                break;
        }
        return true;
    }

    /// <summary>
    /// Known codes 1129, 961 and 1248 set a Reason and become ErrorCode_HandledException without
    /// calling Failed here, because the popup comes from Completed. Unknown codes call Failed with
    /// the code text and are returned unchanged.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        // Cleared before parsing so the Reason always belongs to this reply.
        Reason = FailedReason.None;
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack);
        switch (ErrorCode)
        {
            case 0:
                Reason = FailedReason.None;
                break; // 성공

            case 1129:
                Reason = FailedReason.NoEnoughSmeltMaterial;
                break; // 정련 재료가 부족합니다

            case 961:
                Reason = FailedReason.NoExistItem;
                break; // 재료가 없습니다

            case 1248:
                Reason = FailedReason.AlreadySmeltedBadge;
                break;	// 종마 최대 단계에 도달한 종장입니다

            default:
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }

        // Only the three known error codes reach this point with a non-zero value.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    /// <summary>
    /// A Reason of None shows nothing.
    /// </summary>
    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
        switch (Reason)
        {
            case FailedReason.NoEnoughSmeltMaterial:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotEnoughSmeltMaterial"));
                break;

            case FailedReason.NoExistItem:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotExistItem"));
                break;

            case FailedReason.AlreadySmeltedBadge:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorAleadySmeltedBadge"));
                break;
        }

    }

    private void Ack_SmeltEquipment(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // The reply carries two stat values that replace OptionList[0] and [1], so the item must
        // have at least two options.
        float[] values = new float[2];

        // The hammer count is stored as the raw string value from the reply.
        Singleton<AccountInfo>.instance.Account.Hammer = JsonData_Ack["hammer"].Value;
        values[0] = JsonData_Ack["stat1"].AsFloat;
        values[1] = JsonData_Ack["stat2"].AsFloat;

        // The item is looked up by the requested ItemUID; if it is not held locally, the stats are
        // dropped but quests are still processed.
        EquipmentInfo equipment = Singleton<AccountInfo>.instance.GetEquipment(ItemUID);

        if (equipment != null)
        {
            equipment.OptionList[0].Option_Value = values[0];
            equipment.OptionList[1].Option_Value = values[1];
        }

        // 장비 장착에 의한 퀘스트 강화 체크 리스트
        JSONNode questMgmt = JsonData_Ack["user_quest"];
        for (int i = 0; i < questMgmt.Count; i++)
        {
            JSONNode item = questMgmt[i];

            PopupMessageBox_QuestComplete.QuestInfo qi = new PopupMessageBox_QuestComplete.QuestInfo();

            qi.QuestIdx = item["quest_index"].AsInt;
            qi.Qualification = item["qualification"].AsInt;

            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(qi);
        }

        // 스토리 퀘스트 강화 체크 리스트
        JSONNode story = JsonData_Ack["user_story_quest"];
        // Story entries are tagged StoryQuest and also carry action and level.
        for (int i = 0; i < story.Count; i++)
        {
            JSONNode item = story[i];

            PopupMessageBox_QuestComplete.QuestInfo qi = new PopupMessageBox_QuestComplete.QuestInfo();
            qi.QuestIdx = item["quest_index"].AsInt;
            qi.QuestAction = item["quest_action"].AsInt;
            qi.Qualification = item["qualification"].AsInt;
            qi.QuestLevel = item["level"].AsInt;

            qi.type = ResQuest.EQuestType.StoryQuest;

            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(qi);
        }

        Succeed(result);
    }

    private void Ack_SmeltBadge(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // All badge fields, including the new hammer count, are read from the nested badge_info
        // node.
        JSONNode badgeInfo = JsonData_Ack["badge_info"];

        BadgeInfo badge = Singleton<AccountInfo>.instance.GetBadge(badgeInfo["badge_index"].Value);
        if(badge != null)
        {
            badge.SetProperty(badgeInfo);
            // The equip slot is set from badge_type in addition to the SetProperty call.
            badge.SetEquipSlot(badgeInfo["badge_type"].AsInt);
            badge.SetOptionList(badgeInfo);
        }

        Singleton<AccountInfo>.instance.Account.Hammer = badgeInfo["updated_hammer_count"].Value;

        // Only user_quest is read here; story quests are not processed for badges.
        JSONNode questMgmt = JsonData_Ack["user_quest"];
        for (int i = 0; i < questMgmt.Count; i++)
        {
            JSONNode item = questMgmt[i];

            PopupMessageBox_QuestComplete.QuestInfo qi = new PopupMessageBox_QuestComplete.QuestInfo();

            qi.QuestIdx = item["quest_index"].AsInt;
            qi.Qualification = item["qualification"].AsInt;

            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(qi);
        }

        Succeed(result);
    }
}
