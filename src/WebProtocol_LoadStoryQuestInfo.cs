/*
 * Loads the story quest list with packet 195 and marks what changed since the previous load. On
 * each reply, the keys of the old StoryQuestList are copied into PreQuestList and the list is
 * rebuilt from storyquest. Every quest whose index and level pair was absent before gets IsNew.
 * IsNewMark is raised when any quest is complete but not yet rewarded. Ack is overridden to map
 * transport and server errors to ErrorCode and to call Failed.
 */
using System.Collections.Generic;
using SimpleJSON;
using Utility;

public class WebProtocol_LoadStoryQuestInfo : WebProtocol
{	// 195

    public enum ReqType
    {
        None = 0,
    }

    public enum FailedReason
    {
        None = 0,
    }

    public FailedReason Reason;
    public ReqType reqType;
    public bool IsNewMark;
    public int OldQuestIndex;
    public int OldQuestLevel;
    public int CurrentQuestIndex;
    public int CurrentQuestLevel;
    public int Action_ChatNormal = 32;
    public int Action_ChatGuild = 36;
    public int Action_ChatWhisper = 39;
    public List<PopupMessageBox_QuestComplete.QuestInfo> StoryQuestList = new List<PopupMessageBox_QuestComplete.QuestInfo>();
    public Dictionary<int, int> PreQuestList = new Dictionary<int, int>();

    public WebProtocol_LoadStoryQuestInfo()
    {
        this.IsNewMark = false;
    }

    protected override void Reset()
    {
        base.Reset();
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (base.Request(InOnSucceed, InOnFailed) == false)
            return false;

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type",
            "195"));

        StartCoroutine(httpPost(parameters, AckStoryQuestInfo));

        return true;
    } // Request

    /// <summary>
    /// Packs index and level into one int key; for example, index 3 and level 2 give 30000002.
    /// Pairs stay distinct while level is below 10000000, and index times 10000000 fits in an int
    /// only up to index 214.
    /// </summary>
    private int MakeQuestKey(int index, int level)
    {
        return (index * 10000000 + level);
    }

    private void AckStoryQuestInfo(bool bError, string result)
    {
        Ack(bError, result);

        // On error, Ack has already called Failed. Succeed is still called, and the quest list and
        // flags from the last good load are kept.
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // PreQuestList.Add throws on a duplicate key, so the previous list must not hold the same
        // index and level twice.
        PreQuestList.Clear();

        for (int i = 0; i < StoryQuestList.Count; i++)
        {
            int key = MakeQuestKey(StoryQuestList[i].QuestIdx, StoryQuestList[i].QuestLevel);
            int value = StoryQuestList[i].QuestLevel;
            PreQuestList.Add(key, value);
        }

        StoryQuestList.Clear();
        IsNewMark = false;

        JSONNode questArray = JsonData_Ack["storyquest"];

        for (int i = 0; i < questArray.Count; i++)
        {
            JSONNode data = questArray[i];
            PopupMessageBox_QuestComplete.QuestInfo questInfo;
            questInfo = new PopupMessageBox_QuestComplete.QuestInfo();

            questInfo.QuestIdx = data["quest_index"].AsInt;
            questInfo.QuestAction = data["quest_action"].AsInt;
            questInfo.Qualification = data["qualification"].AsInt;
            questInfo.QuestLevel = data["level"].AsInt;
            int complete = data["complate"].AsInt;
            // A quest counts as complete, or as rewarded, only when its field equals 1; any other
            // value means false.
            questInfo.IsQuestComplete = complete == 1 ? true : false;
            int reward = data["reward"].AsInt;
            questInfo.IsQuestRewarded = reward == 1 ? true : false;

            int key = MakeQuestKey(questInfo.QuestIdx, questInfo.QuestLevel);

            // On the first load PreQuestList is empty, so every quest is marked new.
            if (PreQuestList.ContainsKey(key) == false)
            {
                questInfo.IsNew = true;
            }
            else
            {
                questInfo.IsNew = false;
            }

            if ( questInfo.IsQuestComplete && !questInfo.IsQuestRewarded )
                IsNewMark = true;

            StoryQuestList.Add(questInfo);
        }

        Succeed(result);

    } // AckStoryQuestInfo

    protected override int Ack(bool bError, string result)
    {
        Reason = FailedReason.None;
        if (bError)
        {
            // A transport error maps to ErrorCode_CannotConnect and fails without parsing the
            // reply.
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        // GetResultToJsonData fills JsonData_Ack and returns the server code. Any nonzero code
        // calls Failed with that code as text.
        ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
        Utility.Game.stringBuilder.Length = 0;

        switch (ErrorCode)
        {
            case 0:
                {
                    Reason = FailedReason.None;
                }
                break;
            default:
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }

        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        string msg = string.Empty;
        Utility.Game.stringBuilder.Length = 0;

        switch (Reason)
        {
            case FailedReason.None:
                break;

            default:
                break;

        }

        Utility.Game.stringBuilder.Length = 0;
    }

} // WebProtocol_LoadStoryQuestInfo
