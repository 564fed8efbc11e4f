/*
 * Fetches quest progress with packet type 248. For each quest_list entry, one QuestInfo holding
 * the quest's index, qualification value and type is appended to QuestList. Reset clears
 * QuestList; without it, a second call adds to the entries left by the first.
 */
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
// 업적/일일/주간/이벤트 퀘스트 진행 정보
//---------------------------------------------------------------------//
public class WebProtocol_QuestGetInfo : WebProtocol
{
	public List<PopupMessageBox_QuestComplete.QuestInfo> QuestList = new List<PopupMessageBox_QuestComplete.QuestInfo>();

	protected override void Reset()
	{
		base.Reset();
		QuestList.Clear();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("packet_type", "248"));

		StartCoroutine(httpPost(parameters, Ack_QuestGetInfo));
		return true;
	}

	void Ack_QuestGetInfo(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		JSONNode quests = JsonData_Ack["quest_list"];
		for (int i = 0; i < quests.Count; ++i)
		{
			JSONNode q = quests[i];

			PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
			info.QuestIdx = q["quest_index"].AsInt;
			info.Qualification = q["qualification"].AsInt;
			// The integer is cast straight to ResQuest.EQuestType, so a number with no named
			// member still becomes an enum value.
			info.type = (ResQuest.EQuestType)q["quest_type"].AsInt;
			QuestList.Add(info);
		}

		Succeed(result);
	}
}
