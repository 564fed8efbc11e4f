/*
 * Asks the server to evolve one equipment item and replaces it locally with the item the server
 * returns. Request posts packet 21 with itemUID and FixEvolution. The ack handler uses the base
 * Ack, then updates the gem count, adds the new EquipmentInfo, deletes the old one and exposes the
 * result through evolutionGet. It also queues quest progress from the reply into the
 * quest-complete popup and opens it.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ItemEvolution : WebProtocol
{
    /// <summary>
    /// Sent unchanged as the "fix" parameter; the code never checks or builds it.
    /// </summary>
    public string FixEvolution;

    private EquipmentInfo EvolutionGet;
    public EquipmentInfo evolutionGet { get { return EvolutionGet; } set { EvolutionGet = value; } }

    private string ItemUID;
    public string itemUID { get { return ItemUID; } set { ItemUID = value; } }

    protected override void Reset()
    {
        base.Reset();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    #region Request

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed)) return false;


        List<WebProtocol.Parameter> lst = new List<WebProtocol.Parameter>();
        lst.Add(new WebProtocol.Parameter("item_seq", ItemUID));
        lst.Add(new WebProtocol.Parameter("fix", FixEvolution));
        lst.Add(new WebProtocol.Parameter("packet_type", "21"));
        StartCoroutine(httpPost(lst, Ack_ReqItemEvolution));

        return true;
    }

    private void Ack_ReqItemEvolution(bool bError, string result)
    {
        // The base Ack is used, so this class has no error popup of its own; any non-zero
        // ErrorCode returns with no local change.
        base.Ack(bError, result);

        if (ErrorCode != 0)
            return;

        Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["user_crystal"].Value;

        // The new item is built from the whole reply, marked new, and added before the old UID is
        // deleted.
        EquipmentInfo equipment = new EquipmentInfo();
        equipment.SetProperty(JsonData_Ack);
        equipment.SetOptionList(JsonData_Ack);
        equipment.bIsNew = true;

        Singleton<AccountInfo>.instance.AddEquipment(equipment);
        Singleton<AccountInfo>.instance.DeleteEquipment(ItemUID);

        EvolutionGet = equipment;

        // Grades above 4 open the request window, and grades above 5 also send a system chat
        // message. For example, grade 5 only opens the window, while grade 6 does both.
        if (equipment.Grade > 4f)
        {
            Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.ItemEvolve, equipment.ResID);
            if (equipment.Grade > 5f)
            {
                Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(UITextListChat.EMsgSystem.PlusItem, equipment.ResID.ToString());
            }
        }

        // 장비 장착에 의한 퀘스트 강화 체크 리스트
        JSONNode questMgmt = JsonData_Ack["user_quest"];
        // Each user_quest entry carries only an index and a qualification; the story entries below
        // also carry action and level and are tagged StoryQuest.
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

        // Opened once after both lists are queued, even when both lists are empty.
        Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
        Succeed(result);
    }

    #endregion // Request
}
