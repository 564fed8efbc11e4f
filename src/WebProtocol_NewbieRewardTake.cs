/*
 * Requests the new-user reward state or claims one of its reward boxes. Request sends
 * StartTimeCount and iCompleteIndex, and AckRewardInfo runs Ack on the reply. If the reply is OK
 * and StartTimeCount is not 1, it advances NewbieRewardIndex, loads insert_items into the shared
 * GameRewardItem, opens the reward box and queues completed quests. Ack maps the already-taken and
 * too-early codes to a Reason. Completed shows the matching box, or zeroes both request fields for
 * any other outcome.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 신규 유저 보상 패킷
/// </summary>
public class WebProtocol_NewbieRewardTake : WebProtocol
{
    /// <summary>
    /// Sent as start. A value of 1 makes AckRewardInfo finish right after a successful reply,
    /// without touching the account or the rewards.
    /// </summary>
    public int StartTimeCount;
    public int iCompleteIndex;   // 0 이면 전체 정보 요청, 나머지 index 는 해당 보물상자 받기 처리.

    private enum FailedReason
    {   // 실패원인
        None = 0,
        HasTakeReward = 1,
        LowTime = 2,
    }
    private FailedReason Reason;
    
    public WebProtocol_NewbieRewardTake()
    {
    }

    protected override void Reset()
    {
        base.Reset();
        // Clears the shared reward record so that only this reply's insert_items reach the reward
        // box.
        GameRewardItem.instance.Reset();
    }

    protected override int Ack(bool bError, string result)
    {
        // Cleared first, so a stale Reason from an earlier reply cannot reach Completed.
        Reason = FailedReason.None;
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
        switch (ErrorCode)
        {
        case ErrorCode_Ok:
            {
                Reason = FailedReason.None;
            }break;
        // 1148 maps to HasTakeReward, and both 1147 and 1201 map to LowTime. These codes are
        // returned as they are, without calling Failed.
        case 1148:
            {
                Reason = FailedReason.HasTakeReward;
            }break;
        case 1147:
        case 1201:
            {
                Reason = FailedReason.LowTime;
            }break;
        default:
            {
                Failed(ErrorCode.ToString());
                return ErrorCode;
            }
        }

        return ErrorCode;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        // The default case covers success and unmapped failures alike, and both zero the two
        // request fields. After a failure box, the fields keep the values used in the request.
        switch (Reason)
        {
        case FailedReason.HasTakeReward:
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FailedNewbieReward1"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            } break;
        case FailedReason.LowTime:
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FailedNewbieReward0"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            } break;
        default:
            {
                // 신규 보상 스크롤에서 보상 재요청에 대한 타이머를 시간이 될 때마다 작동시키기 위해 구조체에 넣어둔 값들을 초기화한다.
                StartTimeCount = 0;
                iCompleteIndex = 0;
            } break;
        }
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        // 부모 호출.
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> listParameter = new List<Parameter>();
        listParameter.Add(new Parameter("packet_type", "166"));
        // Both values are sent as decimal text; the comment on iCompleteIndex gives its meaning.
        listParameter.Add(new Parameter("start", StartTimeCount.ToString()));
        listParameter.Add(new Parameter("complete", iCompleteIndex.ToString()));

        StartCoroutine(httpPost(listParameter, AckRewardInfo));
        
        return true;
    }

    // 보물 종류 선택 완료. 성공/실패 여부가 판단된 다음에 수행됨.
    void AckRewardInfo(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != ErrorCode_Ok)
        {
            Succeed(result);
            return;
        }

        // A start value of 1 ends here on success, so the index below is not advanced and no
        // reward is shown.
        if (StartTimeCount == 1)
        {
            Succeed(result);
            return;
        }
        // Advanced by one for each successful claim, before the reply's items are read.
        Singleton<AccountInfo>.instance.Account.NewbieRewardIndex++;

        // insert_items goes into GameRewardItem and is shown at once through its reward box.
        JSONNode nodeReward = JsonData_Ack["insert_items"];
        if (nodeReward != null)
        {
            GameRewardItem.instance.RecvRewardItem(nodeReward, JsonData_Ack);
            GameRewardItem.instance.OpenRewardMessageBox();
        }
        // user_quest 퀘스트 관련 정보도 체크해 줍니다.
        JSONNode nodeQuest = JsonData_Ack["user_quest"];
        if (nodeQuest != null)
        {
            // Each user_quest entry is queued as a QuestInfo, and the quest popup opens once after
            // the loop.
            for (int iQuest = 0; iQuest < nodeQuest.Count; ++iQuest)
            {
                nodeReward = nodeQuest[iQuest];
                PopupMessageBox_QuestComplete.QuestInfo sCompleteQuest = new PopupMessageBox_QuestComplete.QuestInfo();
                sCompleteQuest.QuestIdx = nodeReward["quest_index"].AsInt;
                sCompleteQuest.Qualification = nodeReward["qualification"].AsInt;
                Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(sCompleteQuest);
            }
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
        }
        Succeed(result);
    }
}
