/*
 * Sends the request that takes one mailbox message's reward, then turns the reply into account and
 * popup updates. Request posts the message id and the hero and skill indexes, and httpPost hands
 * the reply to Ack_MessageTake. Ack_MessageTake runs Ack to classify the reply; on success it
 * feeds reward_info into the shared GameRewardItem and queues quest-complete entries. Ack records
 * a FailedReason for known server codes, and Completed reads that Reason to show a matching error
 * box. Completed then pulls any hero or equipment named by GameRewardItem into the take popups.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 우편함 보물 선택.
/// </summary>
public class WebProtocol_MessageTake : WebProtocol
{
	/// <summary>
	/// Mail category set by the caller; Completed maps 2, 3 and 11 to a chat message type and any
	/// other value to None.
	/// </summary>
	public int category;
    /// <summary>
    /// Client-side classes of server failures: Ack records one and Completed turns it into a
    /// localized confirm box.
    /// </summary>
    private enum FailedReason
    {   // 실패원인
        None = 0,
        MaxHero = 1,
        MaxItem = 2,
        MaxBadge = 3,
        MaxHeroNItem = 4,   // 영웅, 아이템 둘 다 최대 보유량을 초과했을 때,
		TodayHeartMax = 5,	// 하루 하트 선물 한계 획득량을 초과했을 때,
        GlobalBuffEXP50 = 6,
        GlobalBuffEXP30 = 7,
        MaxHasRelicTicket = 8,
        MaxHasCombinePoint = 9,
    }
    /// <summary>
    /// Set by Ack and read by Completed. Ack leaves it unchanged for success and for unmapped
    /// codes, so it relies on Reset having set it to None.
    /// </summary>
    private FailedReason Reason;
    
    public WebProtocol_MessageTake()
    {
    }
    
    private string MessageUID;
	public string messageUID
	{
		get { return MessageUID; }
		set { MessageUID = value;  }
	}
    /// <summary>
    /// Sent with every take request as hero_index, skill_index1 and skill_index2 in decimal text;
    /// the caller sets these before Request.
    /// </summary>
    public int iHeroIndex;
    public int iSkillIndex1;
    public int iSkillIndex2;

	protected override void Reset()
	{
		base.Reset();
		
		// Clearing Reason here keeps Completed from showing the previous failure's box again.
		Reason = FailedReason.None;
        // GameRewardItem is a shared singleton. Clearing it drops the last reward, so Completed
        // does not re-add an old hero or equipment to the popups.
        GameRewardItem.instance.Reset();
	}
	
	/// <summary>
	/// Returns false without sending anything when the base Request refuses. Otherwise the POST
	/// runs as a coroutine, and true means only that it was started.
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed=null, OnAckDelegate InOnFailed=null)
    {
		// 부모 호출.
		if( !base.Request(InOnSucceed, InOnFailed) )
			return false;

		List<Parameter> listParameter = new List<Parameter>();
		listParameter.Add(new Parameter("message_id", MessageUID));
		listParameter.Add(new Parameter("packet_type", "71"));

        listParameter.Add(new Parameter("hero_index", iHeroIndex.ToString()));
        listParameter.Add(new Parameter("skill_index1", iSkillIndex1.ToString()));
        listParameter.Add(new Parameter("skill_index2", iSkillIndex2.ToString()));

		// The reply is handled later in Ack_MessageTake, not in this method.
		StartCoroutine(httpPost(listParameter, Ack_MessageTake));
		
		return true;
	}
	
	/// <summary>
	/// Returns ErrorCode_CannotConnect on a transport error and the raw server code for unmapped
	/// failures, calling Failed for both. Mapped failures return ErrorCode_HandledException, and
	/// success returns ErrorCode_Ok.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		// Parses the reply into JsonData_Ack and takes the server result code from it.
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		if (ErrorCode != ErrorCode_Ok)
		{
            switch (ErrorCode)
            {
                // Example: code 921 sets Reason to MaxItem, then falls to the rewrite below, so
                // Ack returns ErrorCode_HandledException and Completed shows the ErrorItemFull
                // box. Codes 919 and 920 both map to MaxHero.
                case 919:
                case 920:
                    Reason = FailedReason.MaxHero;
                    break;
                case 921:
                    Reason = FailedReason.MaxItem;
                    break;
				case 707:
					Reason = FailedReason.MaxBadge;
					break;
		        case 1092:
			        Reason = FailedReason.TodayHeartMax;
			        break;
                case 1103:
                    Reason = FailedReason.GlobalBuffEXP50;
                    break;
                case 1104:
                    Reason = FailedReason.GlobalBuffEXP30;
                    break;
                case 1176:
                    Reason = FailedReason.MaxHasRelicTicket;
                    break;
                case 1278:
                    Reason = FailedReason.MaxHasCombinePoint;
                    break;
                // Any other code goes straight to Failed with the number as text and leaves Reason
                // untouched, so Completed shows no error box for it.
                default:
                    Failed(ErrorCode.ToString());
                    return ErrorCode;
            }
			
			// Mapped failures leave Ack as ErrorCode_HandledException; the server code then
			// survives only in the Reason it was mapped to.
			if(ErrorCode != ErrorCode_Ok)
				ErrorCode = ErrorCode_HandledException;
		}
		
		return ErrorCode;
	}
	// 보물 종류 선택 완료. 성공/실패 여부가 판단된 다음에 수행됨.
    void Ack_MessageTake(bool bError, string result)
	{
		// Ack sets ErrorCode and Reason; its return value is ignored and ErrorCode is read
		// instead.
		Ack(bError, result);
		
		// Any non-OK outcome skips reward and quest parsing and ends through Succeed with the raw
		// reply.
		if (ErrorCode != ErrorCode_Ok)
		{
            Succeed(result);
			return;
		}
        // 서버 패킷: 보물 정보.
        JSONNode nodeReward = JsonData_Ack["reward_info"];
        // When reward_info is absent, nothing is recorded and GameRewardItem keeps its Reset
        // state.
        if (nodeReward != null)
        {
            // Fills GameRewardItem from reward_info, passing the whole reply too; Completed later
            // reads its gainedHeroes and gainedEquipments.
            GameRewardItem.instance.RecvRewardItem(nodeReward, JsonData_Ack);

            // An empty ItemName means no direct item to show. Otherwise the name, amount and icon
            // are queued in the take-item popup, which opens at once.
            if (!string.IsNullOrEmpty(GameRewardItem.instance.ItemName))
            {   // 보물 팩 제외, 진짜 습득아이템,
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(GameRewardItem.instance.ItemName, GameRewardItem.instance.iAddAmount.ToString(), GameRewardItem.instance.IconName);
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.None, false);
            }
        }
        // user_quest 퀘스트 관련 정보도 체크해 줍니다.
        JSONNode nodeQuest = JsonData_Ack["user_quest"];
        if (nodeQuest != null)
        {
            // Each user_quest entry becomes one QuestInfo with its quest_index and qualification.
            // The quest popup opens once, after all entries are queued.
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
	protected override void Completed(bool bError, string result)
	{
		// Base handling runs first, before the Reason box and the reward popups below.
		base.Completed(bError, result);

		// Each mapped Reason shows one confirm box. Most cases return at once and skip the reward
		// popups. The relic-ticket and combine-point cases break instead, so the code below still
		// runs for them.
		switch (Reason)
		{
		case FailedReason.TodayHeartMax:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorTodayHeartCount"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			} return;
        case FailedReason.MaxHero:
        case FailedReason.MaxHeroNItem:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHeroFull"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        case FailedReason.MaxItem:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorItemFull"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        case FailedReason.MaxBadge:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorBadgeFull"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        case FailedReason.GlobalBuffEXP50:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP50"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        case FailedReason.GlobalBuffEXP30:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP20"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        case FailedReason.MaxHasRelicTicket:
            // The static stringBuilder is shared, so it is emptied before formatting and again
            // after use.
            Utility.Game.stringBuilder.Length = 0;
            // Formats the localized text with the account's Relic_TicketMax as its argument.
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("ErrorMaxHasRelicTicket"), Singleton<AccountInfo>.instance.Account.Relic_TicketMax);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            Utility.Game.stringBuilder.Length = 0;
            break;
        case FailedReason.MaxHasCombinePoint:
            Utility.Game.stringBuilder.Length = 0;
            // Same pattern, with the combine-select popup's MaxCombinePoint as the format
            // argument.
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("ErrorMaxHasCombinePoint"), Singleton_PrefabUI<PopupMessageBox_CombineSelect>.instance.MaxCombinePoint);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            Utility.Game.stringBuilder.Length = 0;
            break;
		}

        // gainedHeroes is used as a single key for GetHero; a hero not found in AccountInfo is
        // skipped.
        if (!string.IsNullOrEmpty(GameRewardItem.instance.gainedHeroes))
        {
			HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(GameRewardItem.instance.gainedHeroes);
			if( hInfo != null )
				Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add(hInfo);
        }
        // IsEquipmentType picks the lookup: GetEquipment when true, GetBadge otherwise. A found
        // item's resource entry is added to the take-item popup.
        if (!string.IsNullOrEmpty(GameRewardItem.instance.gainedEquipments))
        {
            Itemable item = null;
            if (GameRewardItem.instance.IsEquipmentType)
            {
                item = Singleton<AccountInfo>.instance.GetEquipment(GameRewardItem.instance.gainedEquipments);
            }
            else 
            {
                item = Singleton<AccountInfo>.instance.GetBadge(GameRewardItem.instance.gainedEquipments);
            }
            if (item != null)
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add(ResouceManager.instance.GetResItem(item.GetResID()));
        }
        // The category picks the chat message type for both popups: 2 gives BossDef, 3 gives Raid,
        // 11 gives DailyCheck, and anything else gives None.
        UITextListChat.EMsgSystem msgTextType = UITextListChat.EMsgSystem.None;
        if (category == 2)
            msgTextType = UITextListChat.EMsgSystem.BossDef;
        if (category == 3)
            msgTextType = UITextListChat.EMsgSystem.Raid;
		if( category == 11 )	// 일일출석.
			msgTextType = UITextListChat.EMsgSystem.DailyCheck;

        // Each popup opens only if something was queued in it, here or earlier, and uses the
        // chosen message type.
        if (Singleton_PrefabUI<PopupMessageBox_Take>.instance.ExistData())
        {
            Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox(null, msgTextType, false);
        }
        if (Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.ExistData()) 
        {
            Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, msgTextType, false);
        }
	}
}
