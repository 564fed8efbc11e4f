/*
 * Sends the end-of-battle report for a tower defence boss fight and applies the server's reply to
 * the shared account state. Request gathers three kinds of values: those stored through the
 * setters, battle totals from GameController, and the selected deck. It posts them and passes the
 * reply to Ack_TowerDefenceEnd. That callback first runs Ack, which fills ErrorCode and
 * JsonData_Ack. Only a zero ErrorCode lets it update gold, points, level, the reward, the clear
 * state, boss HP and quests. Reset returns a reused instance to NoClear with no crystals and
 * clears GameRewardItem.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_TowerDefenceEnd : WebProtocol
{
    public enum EGameClearState
    {
        NoClear = 0,
        Clear = 1,
        AlreadyClear = 2,
    }

    /// <summary>
    /// Local clock reading taken at the first send; the callback passes it, together with the
    /// reply's server "time", to HackChecker_End_Speed.
    /// </summary>
    private DateTime EndLocalTime;

    private string GetGold;
    public string getGold
    {
        get { return GetGold; }
        set { GetGold = value; }
    }
    
    private string GetPoint;
    public string getPoint
    {
        get { return GetPoint; }
        set { GetPoint = value; }
    }

    private string BossGiveDamage = null;
    public string bossGiveDamage
    {
        get { return BossGiveDamage; }
        set { BossGiveDamage = value; }
    }
    
    public int BossGiftCrystal = 0;

    /// <summary>
    /// Stays NoClear until a successful reply sets it from "is_clear".
    /// </summary>
    public EGameClearState eGameClearState;

    override protected void Reset()
    {
        base.Reset();

        BossGiftCrystal = 0;
        eGameClearState = EGameClearState.NoClear;
        // GameRewardItem is reached through its shared instance, so Reset also clears rewards
        // stored by earlier replies.
        GameRewardItem.instance.Reset();
    }

    override protected void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }


    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        // When the base check refuses, nothing is posted and the caller gets false.
        if (false == base.Request(InOnSucceed, InOnFailed))
        {
            return false;
        }

        List<Parameter> param = new List<Parameter>();

        param.Add(new Parameter("point", GetPoint));
        param.Add(new Parameter("gold", GetGold));
        ResMap map = SceneController.GetMapInfo();
        param.Add(new Parameter("map_index", map.Index.ToString()));

        // 남긴 데미지
        param.Add(new Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
        param.Add(new Parameter("action_count", GameController.TotAttackCount.ToString()));
        param.Add(new Parameter("heal_count", GameController.TotHealCount.ToString()));
        // Both maximum values are cast to int before sending, which truncates toward zero: 1234.9
        // is sent as "1234".
        param.Add(new Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));
        int currentDeckIndex = Singleton<AccountInfo>.instance.currentDeckIndex;
        param.Add(new Parameter("party_index", currentDeckIndex.ToString()));
        param.Add(new Parameter("index", Singleton<AccountInfo>.instance.Account.TowerDefense_BossIndex));
        param.Add(new Parameter("damage", BossGiveDamage));
        param.Add(new Parameter("packet_type", "59"));

        // A retry keeps the time of the first attempt, so the local time paired with the reply is
        // the first send, not the last resend.
        if (false == bIsRetry)
        {
            EndLocalTime = DateTime.Now;
        }

        // The post runs as a coroutine, so Request returns true before any reply arrives; results
        // come only through Ack_TowerDefenceEnd.
        StartCoroutine(httpPost(param, Ack_TowerDefenceEnd));
        return true;
    }

    private void Ack_TowerDefenceEnd(bool bError, string result)
    {
        Ack(bError, result);

        // Any nonzero code, including the codes that Ack lets through without Failed, ends here
        // through Succeed with no account change; callers tell the outcomes apart by ErrorCode.
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // The same server time feeds both HackChecker and the account's server time.
        string time = JsonData_Ack["time"].Value;

        HackChecker.HackChecker_End_Speed(time, EndLocalTime);
        Singleton<AccountInfo>.instance.SetServerTime(time);

        Singleton<AccountInfo>.instance.ClearTakeFriend();
        Singleton<AccountInfo>.instance.Account.Gold =
            JsonData_Ack["gold"].Value;
        Singleton<AccountInfo>.instance.Account.TowerDefense_Point =
            JsonData_Ack["defence_point"].Value;

        //	계정레벨, 경험치
        Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
        // The old level and experience are copied before the reply's values overwrite them, so
        // both old and new stay readable after this reply.
        Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
        Singleton<AccountInfo>.instance.Account.Exp = JsonData_Ack["accountexp"].Value;
        Singleton<AccountInfo>.instance.Account.Level = JsonData_Ack["accountlevel"].Value;
        Singleton<AccountInfo>.instance.Account.Heart_Max =
            JsonData_Ack["user_heart_max"].Value;


        //	리워드
        JSONNode itemArray = JsonData_Ack["recv_item"];
        // Only the first element of "recv_item" is used. Its type in the resource table picks the
        // handler: Hero, Badge, or Weapon/Armor/Acces. Any other type goes to RecvRewardItem along
        // with the whole reply. An index missing from the table gives no reward.
        if (itemArray != null && itemArray.Count > 0)
        {
            JSONNode itemWrapNode = itemArray[0];
            ItemRes itemRes = ResouceManager.instance.GetResItem(itemWrapNode["item_index"].AsInt);
            if (null != itemRes)
            {
                if (itemRes.ItemType == ItemRes.EItemType.Hero)
                    GameRewardItem.instance.TakeHeroEx(itemWrapNode);
                else if (itemRes.ItemType == ItemRes.EItemType.Badge)
                    GameRewardItem.instance.TakeBadge(itemWrapNode);
                else if (itemRes.ItemType == ItemRes.EItemType.Weapon || itemRes.ItemType == ItemRes.EItemType.Armor || itemRes.ItemType == ItemRes.EItemType.Acces)
                    GameRewardItem.instance.TakeItem(itemWrapNode);
                else
                    GameRewardItem.instance.RecvRewardItem(itemWrapNode, JsonData_Ack);
            }
        }

        //	게임 클리어 여부
        eGameClearState = (EGameClearState)(int.Parse(JsonData_Ack["is_clear"].Value));
        if (eGameClearState == EGameClearState.Clear)
        {
            Singleton_PrefabUI<PopupUI_Chat>.instance.SendWorldBossKill();
        }

        double hp = 0;
        // A missing or non-numeric "hp" stores 0: "" becomes 0, and "35000.5" stays 35000.5.
        if (!double.TryParse(JsonData_Ack["hp"].Value, out hp))
        {
            Singleton<AccountInfo>.instance.Account.TowerDefense_BossHP = 0;
        }
        else
        {
            Singleton<AccountInfo>.instance.Account.TowerDefense_BossHP = hp;
        }

        // Runs after Level and Exp were replaced above and receives the full reply.
        Singleton<AccountInfo>.instance.CheckAccountLevelUP_SyncKey(JsonData_Ack);

        JSONNode quest_array = JsonData_Ack["user_quest"];
        // Each entry is queued to the quest-complete popup; normal quests carry only the index and
        // the qualification.
        for (int i = 0; i < quest_array.Count; ++i)
        {
            JSONNode q_node = quest_array[i];
            PopupMessageBox_QuestComplete.QuestInfo kInfo;
            kInfo = new PopupMessageBox_QuestComplete.QuestInfo();
            kInfo.QuestIdx = q_node["quest_index"].AsInt;
            kInfo.Qualification = q_node["qualification"].AsInt;
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(kInfo);
        }

        JSONNode storyquest_array = JsonData_Ack["user_story_quest"];
        for (int i = 0; i < storyquest_array.Count; ++i)
        {
            JSONNode q_node = storyquest_array[i];
            PopupMessageBox_QuestComplete.QuestInfo kInfo;
            kInfo = new PopupMessageBox_QuestComplete.QuestInfo();
            kInfo.QuestIdx = q_node["quest_index"].AsInt;
            kInfo.QuestAction = q_node["quest_action"].AsInt;
            kInfo.Qualification = q_node["qualification"].AsInt;
            kInfo.QuestLevel = q_node["level"].AsInt;
            // Story quests also carry an action and a level, and are tagged StoryQuest.
            kInfo.type = ResQuest.EQuestType.StoryQuest;
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(kInfo);
        }

        // Reached only after every update above has been applied.
        Succeed(result);
    }


    /// <summary>
    /// A transport error sets ErrorCode_CannotConnect and calls Failed. Otherwise the parsed code
    /// is kept: 0 and the listed codes return without Failed, and any other code calls Failed with
    /// the code as text. The listed codes are not turned into ErrorCode_HandledException here, so
    /// the callback sees the raw value.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);

        switch (ErrorCode)
        {
            case 0:
                {
                    break;
                }
            case 893:
                {
                    break;
                }
            case 1091:
                {
                    break;
                }
            case 765:
                {
                    break;
                }
            case 764:
                {
                    break;
                }
            case 913:
                {
                    break;
                }

            default:
                {
                    Failed(ErrorCode.ToString());
                    return ErrorCode;
                }
        }

        return ErrorCode;
    }
}
