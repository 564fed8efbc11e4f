/*
 * Queues completed quests and shows them one at a time: AddQuest appends, OpenMessageBox shows the
 * head, and each close drops the head and shows the next. When the queue empties, the popup closes
 * and calls the stored callback once with true.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupMessageBox_QuestComplete : Singleton_PrefabUI<PopupMessageBox_QuestComplete>
{
	public class QuestInfo
	{
		public int QuestIdx;
		public int QuestAction;
		public int Qualification;
		public int QuestLevel;
		public ResQuest.EQuestType type;
		public bool IsQuestComplete;
		public bool IsQuestRewarded;
		public bool IsNew;
	}

	private List<QuestInfo> QuestList = new List<QuestInfo>();
	private ResultDelegate AfterAll;
	private UILabel LbDesc;
	private UILabel LbReward;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		LbReward = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Reward").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void AddQuest(QuestInfo Info)
	{
		QuestList.Add(Info);
	}

	public int GetQeustListNum()
	{
		return QuestList.Count;
	}

	public void OpenMessageBox(ResultDelegate result = null)
	{
		// An empty queue opens nothing and reports true to the callback right away.
		if (QuestList.Count == 0)
		{
			if (result != null)
				result(true);
			return;
		}
		AfterAll = result;
		// The base window gets no callback; the final callback waits in AfterAll until the last
		// quest is closed.
		OpenWindow(null);
		ShowQuest(QuestList[0]);
	}

	private void ShowQuest(QuestInfo Info)
	{
		// Story quests and other quests come from separate tables; a missing entry shows empty
		// text.
		ResQuest quest = Info.type == ResQuest.EQuestType.StoryQuest ? ResouceManager.instance.GetResStoryQuest(Info.QuestIdx, Info.Qualification) : ResouceManager.instance.GetResQuest(Info.QuestIdx, Info.Qualification);
		LbDesc.text = quest != null ? quest.Desc : string.Empty;
		LbReward.text = quest != null ? string.Format(Localization.Get("QuestReward"), quest.RewardCount) : string.Empty;
	}

	public void OnClose()
	{
		QuestList.RemoveAt(0);
		if (QuestList.Count > 0)
		{
			ShowQuest(QuestList[0]);
			return;
		}
		CloseWindow(true);
		if (AfterAll != null)
			AfterAll(true);
		AfterAll = null;
	}
}
