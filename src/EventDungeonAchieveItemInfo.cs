/*
 * List row for one event dungeon quest that shows its description, reward, and a progress line
 * built from the localized "RewardCount" format. Init must run before SetData or UpdateInfo,
 * because it looks up the labels and the completion marker.
 */
using UnityEngine;

public class EventDungeonAchieveItemInfo : MonoBehaviour 
{
    public GameObject Target;

    UILabel LBAchieveDesc;
    UILabel LBReward;
    UILabel LBState;

    GameObject MissionComplete;

    public int   QuestIndex;

    int iCount;
    int iRewardCount;
    // Use this for initialization
    void Start () 
    {
	
	}

    public void Init(GameObject parent)
    {
        Target = parent;

        LBAchieveDesc = transform.FindChild("LB_AchieveDesc").GetComponent<UILabel>();
        LBReward      = transform.FindChild("LB_Reward").GetComponent<UILabel>();
        LBState       = transform.FindChild("LB_State").GetComponent<UILabel>();

        MissionComplete = transform.FindChild("MissionComplete").gameObject;
        MissionComplete.SetActive(false);
    }

    public void SetData(int index, string quest, string reward, int RewardCount, bool bComplete)
    {
        QuestIndex = index;

        LBAchieveDesc.text = quest;
        LBReward.text = reward;

		// The shared StringBuilder is emptied before it is used and again afterwards, so this row
		// neither reads nor leaves behind text from other users.
		Utility.Game.stringBuilder.Length = 0;
        // Progress always starts at "0". For example, with RewardCount 5 the format gets "0" and
        // "5".
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("RewardCount"), "0", RewardCount.ToString());
        LBState.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
        iCount = 0;
        iRewardCount = RewardCount;

        // Here the completion marker follows the caller's flag, while UpdateInfo instead compares
        // the count against iRewardCount.
        if (bComplete)
        {
            MissionComplete.SetActive(true);
        }
        else
        {
            MissionComplete.SetActive(false);
        }
    }

    public void UpdateInfo(int Count)
    {
        iCount = Count;
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("RewardCount"), iCount.ToString(), iRewardCount.ToString());
        LBState.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        // For example, an update with Count 5 against a reward count of 5 shows the completion
        // marker, and Count 4 hides it.
        if (iCount >= iRewardCount)
        {
            MissionComplete.SetActive(true);
        }
        else
        {
            MissionComplete.SetActive(false);
        }
    }

	// Update is called once per frame
	void Update () 
    {
	
	}
}
