/*
 * Drives one quest row in a list. InitUI finds the child widgets by name and must run before
 * SetData. SetData fills the labels from a ResStoryQuest and chooses which status markers and
 * which reward button state to show. The IsComplete flag that SetData derives gates OnClickTake,
 * which sends a reward request for the stored QuestInfo. AckReward handles the server answer with
 * a popup and, on success, notifies ParentUI by calling FunctionName through SendMessage.
 */
using UnityEngine;


public class UIQuestItem : MonoBehaviour
{
    int                 Index;
    UISprite            HeroIcon;
    UISprite            SpItemIcon;
    UILabel             LBQuestStep;
    UILabel             LBQuestDes;
    UILabel             LBQuestReward;

    GameObject          SPComplete;
    GameObject          SPNew;
    GameObject          SP_Question;
    GameObject          SPDisable;

    UIButton            BTGetReward;

    /// <summary>
    /// Localized prefix for the reward label, fetched once in InitUI and reused by each SetData
    /// call.
    /// </summary>
    string EventReward;
    ItemRes RewardItem = null;

    public ResStoryQuest QuestInfo = null;

    // 새로 등록된 퀘스트인지.
    bool IsNewQuest = false;
    // 목표 달성 여부.
    bool IsComplete = false;

    /// <summary>
    /// ParentUI and FunctionName together form the success callback used by AckReward, which fires
    /// it only when both are set.
    /// </summary>
    public GameObject ParentUI = null;
    public string   FunctionName = null;
    MessageInfo.EObjectType     ObjType;

    /// <summary>
    /// Hides the complete, new, question and disable markers and disables the reward button
    /// component, so the row shows no status until SetData runs. Each child lookup uses a fixed
    /// name and reads GetComponent or gameObject on the result directly.
    /// </summary>
    public void InitUI(GameObject targetUI, string function)
    {
        HeroIcon        = transform.FindChild("SP_HeroPhoto").GetComponent<UISprite>();

        LBQuestStep     = transform.FindChild("LB_QuestStep").GetComponent<UILabel>();
        LBQuestDes      = transform.FindChild("LB_QuestDes").GetComponent<UILabel>();
        LBQuestReward   = transform.FindChild("LB_QuestReward").GetComponent<UILabel>();

        SPDisable = transform.FindChild("SP_Disable").gameObject;
        if (null != SPDisable)
        {
            SPDisable.SetActive(false);
        }

        BTGetReward     = transform.FindChild("BT_MessageTake").GetComponent<UIButton>();
        BTGetReward.enabled = false;

        SPComplete      = transform.FindChild("SP_Complete").gameObject;
        if (null != SPComplete)
			SPComplete.gameObject.SetActive(false);
        
		SPNew           = transform.FindChild("SP_New").gameObject;
        if (null != SPNew)
			SPNew.gameObject.SetActive(false);

        SP_Question     = transform.FindChild("SP_Question").gameObject;
        if (null != SP_Question)
            SP_Question.gameObject.SetActive(false);

        EventReward = Localization.Get("EventReward");
        RewardItem = null;
        QuestInfo = null;

        IsNewQuest = false;

        ParentUI = targetUI;
        FunctionName = function;
    }

    public void SetData(ResStoryQuest questInfo, bool IsNew = false)
    {
        if (null != questInfo)
        {
            HeroIcon.spriteName = questInfo.IconName;

            // Utility.Game.stringBuilder is shared, so its Length is reset to zero before each
            // label is built.
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("QuestStep"), questInfo.Level);
            LBQuestStep.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.Append(questInfo.Desc);
            // Progress follows the description directly, e.g. Desc "Win" with 3 of 5 gives
            // "Win(3/5)".
            Utility.Game.stringBuilder.AppendFormat("({0}/{1})", questInfo.CurrentQualification, questInfo.Qualification);
            LBQuestDes.text = Utility.Game.stringBuilder.ToString();

            // Reward List
            int iEventType = questInfo.Category;
            int iEventCount = questInfo.Type;
            // The reward message is looked up by the quest's Category and Type; if it or its item
            // is missing, the label ends with just the prefix and ": ".
            ResMessage resMessage = ResouceManager.instance.GetResMessage(iEventType, iEventCount);
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.Append(EventReward);
            Utility.Game.stringBuilder.Append(": ");
            if (null != resMessage)
            {
                RewardItem = ResouceManager.instance.GetResItem(resMessage.ItemIndex);
                if (null != RewardItem)
                {
                    Utility.Game.stringBuilder.Append(RewardItem.ItemName);
                }
            }
            LBQuestReward.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;


            // for button event.
            bool bEnableQuestion = ((questInfo.bComplete && false == questInfo.bGainedReward) ? true : false);
            SP_Question.gameObject.SetActive(bEnableQuestion);
            bool bEnableNew = (IsNew ? true : false);
            SPNew.gameObject.SetActive(bEnableNew);
            bool bEnable = ((questInfo.bComplete && false == questInfo.bGainedReward) ? true : false);
            BTGetReward.enabled = bEnable;
            if (false == bEnable)
            {
                BTGetReward.SetState(UIButtonColor.State.Disabled, true);
            }
            else
            {
                BTGetReward.SetState(UIButtonColor.State.Normal, true);
            }

            // Claimed quests show the complete and disable overlays and force the new and question
            // markers off, overriding IsNew.
            bool bEnableComplete = ((questInfo.bComplete && questInfo.bGainedReward) ? true : false);
            SPComplete.gameObject.SetActive(bEnableComplete);
            SPDisable.gameObject.SetActive(bEnableComplete);
            if (bEnableComplete)
            {
                SPNew.gameObject.SetActive(false);
                SP_Question.gameObject.SetActive(false);
            }

            // IsComplete mirrors bEnable, so OnClickTake acts only for a completed quest whose
            // reward has not been gained.
            IsComplete = (bEnable ? true : false);
            QuestInfo = questInfo;

        }
        else
        {
            // A null quest blanks every label and marker and clears the stored quest, reward and
            // IsComplete, which makes OnClickTake return at once.
            HeroIcon.spriteName = string.Empty;
            LBQuestStep.text = string.Empty;
            LBQuestDes.text = string.Empty;
            LBQuestReward.text = string.Empty;

            SPComplete.gameObject.SetActive(false);
            SPNew.gameObject.SetActive(false);
            SP_Question.gameObject.SetActive(false);
            SPDisable.gameObject.SetActive(false);

            if (BTGetReward.enabled)
            {
                BTGetReward.enabled = false;
            }
            IsComplete = false;
            RewardItem = null;
            QuestInfo = null;
        }
    }

    public void OnClickTake()
    {
        if (false == IsComplete)
            return;

        // The protocol object is fetched by type, filled with this row's quest index and action,
        // and sent with AckReward as both callbacks, so success and failure are told apart only by
        // the error code.
        WebProtocol_StoryQuestReward ProtocolAck    = (WebProtocol_StoryQuestReward)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryQuestReward));
        if (null != ProtocolAck)
        {
            ProtocolAck.QuestIndex = QuestInfo.Index;
            ProtocolAck.QuestAction = QuestInfo.ActionIndex;
            ProtocolAck.Request(AckReward, AckReward);
        }
    }

    void AckReward(int iErrorCode)
    {
        // Zero is treated as success; any other code shows the StoryQuestError02 popup and skips
        // the parent notification.
        if (0 == iErrorCode)
        {
            string message = Localization.Get("QuestNotice01");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, message, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

            if((null != ParentUI) && (string.IsNullOrEmpty(FunctionName) == false))
            {
                ParentUI.SendMessage(FunctionName, this.gameObject);
            }
        }
        else
        {
            string message = Localization.Get("StoryQuestError02");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, message, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
    }
}
