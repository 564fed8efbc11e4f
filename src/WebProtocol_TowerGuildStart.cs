/*
 * Starts a guild tower defence fight with up to three guild members and loads their heroes and
 * equipment for the battle. Callers fill FriendUID, using "0" for an empty slot, and then call
 * Request, which posts packet 73 and passes the reply to Ack_TowerDefenceStart. Ack sorts the
 * server code into Reason, which Completed turns into a popup. Only a zero code lets the callback
 * rebuild battleFriends, stamp each member's last tower take time and store the guild boss HP.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_TowerGuildStart : WebProtocol
{
    public enum FailedReason
    {
        None = 0,
        NotTimeHeroMode = 1,
        NotTimeGuildTowerDefence = 2,
        NotTimeTowerDefence = 3,
        HaveNotFriend = 4,
        LowGuildHeart = 5,
        Error,
    }

    /// <summary>
    /// Set by Ack, cleared by Reset and read by Completed to pick the message.
    /// </summary>
    private FailedReason Reason = FailedReason.None;
    public FailedReason reason
    {
        get { return Reason; }
    }

    override protected void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
        switch (Reason)
        {
            case FailedReason.NotTimeGuildTowerDefence:
                {
                    // The string builder is shared through Utility.Game, so it is emptied before
                    // formatting and again after use. The format receives, in this order, the
                    // weekday name of the end date, the start hour and the end hour.
                    Utility.Game.stringBuilder.Length = 0;
                    Utility.Game.stringBuilder.AppendFormat(Localization.Get("NotTimeGuildTowerDefence"),
                        Utility.Game.GetDayOfWeekString(Singleton<AccountInfo>.instance.dominionModePlayEndDate.DayOfWeek),
                        Singleton<AccountInfo>.instance.dominionModePlayStartDate.Hour,
                        Singleton<AccountInfo>.instance.dominionModePlayEndDate.Hour);
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString());
                    Utility.Game.stringBuilder.Length = 0;
                }
                break;
            case FailedReason.NotTimeHeroMode:
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeHeroMode"));
                }
                break;
            case FailedReason.NotTimeTowerDefence:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeTowerDefence"));
                break;
            case FailedReason.HaveNotFriend:
                {
                    // The refresh time is set to DateTime.MinValue before the error popup, making
                    // the stored value the earliest a DateTime can hold.
                    Singleton<AccountInfo>.instance.RefreshGuildInfoTime = DateTime.MinValue;
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendCall"));
                }
                break;
            case FailedReason.LowGuildHeart:
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildRaidStartLowHeart2"));
                }
                break;
            default:
                break;
        }
    }

    protected override int Ack(bool bError, string result)
    {
        // A transport error sets ErrorCode_CannotConnect and calls Failed before any parsing.
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);

        // Some server codes share a reason: 1111 and 893 both give NotTimeGuildTowerDefence, and
        // 869 and 907 both give HaveNotFriend. Unlisted codes give Error.
        switch (ErrorCode)
        {
            case 0:
                Reason = FailedReason.None;
                break;
            case 1097:          //	ERR_TIME_HERO_MODE 히어로의 전당의 영웅의 시험이 진행되고 있을 때. 길드 영웅방 플레이 불가
                Reason = FailedReason.NotTimeHeroMode;
                break;
            case 1091:          //	ERR_TIME_TOWER_DEFENCE 영웅의 시련 진행 시간이 아닌 경우
                Reason = FailedReason.NotTimeTowerDefence;
                break;
            case 1111:          //	ERR_TIME_GUILD_TOWER_DEFENCE 길드 레이드 시간이 아닌 경우
            case 893: //ERR_TIME_PVP
                Reason = FailedReason.NotTimeGuildTowerDefence;
                break;
            case 869: //OLD_GUILD_ERR_NO_FRIEND_CALL
            case 907: //ERR_GUILD_TOWERDEFENCE_REQUEST_FRIEND
                Reason = FailedReason.HaveNotFriend;
                break;
            case 1113: //ERR_GUILD_RAID_ENTER_HEART
                Reason = FailedReason.LowGuildHeart;
                break;
            default:
                Reason = FailedReason.Error;
                break;
        }

        // Only Error calls Failed here. Known refusals become ErrorCode_HandledException, so the
        // callback stops at its nonzero check and Completed shows the message.
        if (Reason == FailedReason.Error)
        {
            Failed(ErrorCode.ToString());
            return ErrorCode;
        }

        if (0 != ErrorCode)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    protected override void Reset()
    {
        base.Reset();

        Reason = FailedReason.None;
    }

    /// <summary>
    /// wd is read and written through encWeekDay; the callback fills it from the reply's
    /// "map_index".
    /// </summary>
    CryptoFloat encWeekDay = new CryptoFloat("WeekDay");
    public float wd { get { return encWeekDay.value; } set { encWeekDay.value = value; } }
    /// <summary>
    /// Three slots, sent as member1 to member3 in order; the callback treats "0" as an empty slot.
    /// </summary>
    public string[] FriendUID = new string[3];

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (false == base.Request(InOnSucceed, InOnFailed))
        {
            return false;
        }

        List<Parameter> param = new List<Parameter>();

        // Entries are sent exactly as stored, so FriendUID must be filled before Request.
        param.Add(new Parameter("member1", FriendUID[0]));
        param.Add(new Parameter("member2", FriendUID[1]));
        param.Add(new Parameter("member3", FriendUID[2]));
        param.Add(new Parameter("party_index", Singleton<AccountInfo>.instance.currentDeckIndex.ToString()));

        param.Add(new Parameter("packet_type", "73"));

        StartCoroutine(httpPost(param, Ack_TowerDefenceStart));
        return true;
    }


    private void Ack_TowerDefenceStart(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        string time = JsonData_Ack["time"].Value;
        Singleton<AccountInfo>.instance.SetServerTime(time);
        HackChecker.HackChecker_Start_Speed(time);
        Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = JsonData_Ack["defence_count"].Value;
        // The guild's heart count is replaced with the value left after entering, as given by the
        // reply.
        Singleton<AccountInfo>.instance.Guild.HeartCount = JsonData_Ack["guild_heart"].AsInt;
        wd = JsonData_Ack["map_index"].AsFloat;

        // Cleared first, so battleFriends holds only the members from this reply.
        Singleton<AccountInfo>.instance.battleFriends.Clear();

        JSONNode heros = JsonData_Ack["member_heros"];

        int memberCount = 0;
        // Non-"0" UIDs move to the front in their original order, so {"0","A","B"} becomes
        // {"A","B","0"}. Hero i in "member_heros" is then paired with slot i of this array.
        string[] tempFriendUIDs = new string[] { "0", "0", "0" };
        for (int i = 0; i < FriendUID.Length; ++i)
        {
            if (string.Compare(FriendUID[i], "0") != 0)
            {
                tempFriendUIDs[memberCount++] = FriendUID[i];
            }
        }

        for (int i = 0; i < heros.Count; ++i)
        {
            // A "0" slot has no member, so its hero entry is skipped.
            if (string.Compare(tempFriendUIDs[i], "0") == 0)
                continue;

            FriendBattleInfo fInfo = new FriendBattleInfo(tempFriendUIDs[i]);

            // A new HeroInfo is created when the FriendBattleInfo constructor leaves heroInfo
            // null.
            if (fInfo.heroInfo == null)
            {
                fInfo.heroInfo = new HeroInfo();
            }

            JSONNode hero = heros[i];
            fInfo.heroInfo.UID = hero["hero_seq"].Value;
            fInfo.heroInfo.ResID = hero["hero_index"].AsInt;
            fInfo.heroInfo.Type = hero["type"].Value;
            fInfo.heroInfo.Level = hero["level"].AsFloat;
            fInfo.heroInfo.Enchant = hero["enchant"].AsFloat;
            fInfo.heroInfo.Transcend = hero["transcend"].AsFloat;
            fInfo.heroInfo.Grade = hero["grade"].AsFloat;
            fInfo.heroInfo.WeaponID = hero["weapon_seq"].Value;
            fInfo.heroInfo.ArmorID = hero["armor_seq"].Value;
            fInfo.heroInfo.AccessoryID = hero["accessory_seq"].Value;
            fInfo.heroInfo.MakeTime = hero["make_time"].Value;
            fInfo.heroInfo.TreeSkillIndex = hero["skill_index"].AsFloat;
            fInfo.heroInfo.TreeSkillIndex_Raid = hero["skill_index_2"].AsFloat;

            //  영웅에 따른 장비 아이템 세팅
            JSONNode itemArray = hero["items"];
            // Each item is matched by UID against the hero's weapon, armor and accessory seq, in
            // that order; the first match wins, and an item matching none is dropped.
            for (int j = 0; j < itemArray.Count; j++)
            {
                JSONNode item = itemArray[j];
                EquipmentInfo info = new EquipmentInfo();
                info.SetProperty(item);
                info.SetOptionList(item);

                if (fInfo.heroInfo.WeaponID == info.UID)
                    fInfo.WeaponInfo = info;
                else if (fInfo.heroInfo.ArmorID == info.UID)
                    fInfo.ArmorInfo = info;
                else if (fInfo.heroInfo.AccessoryID == info.UID)
                    fInfo.AccessoryInfo = info;
            }

            Singleton<AccountInfo>.instance.battleFriends.Add(fInfo);
        }

        GuildInfo gInfo = Singleton<AccountInfo>.instance.Guild;

        // Each chosen member found in the guild's user list gets serverTime, formatted as
        // "yyyy-MM-dd HH:mm:ss", as its last tower take time; UIDs not in the list are skipped.
        if (gInfo.userList.ContainsKey(FriendUID[0]))
            gInfo.userList[FriendUID[0]].fInfo.LastTowerTakeTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");

        if (gInfo.userList.ContainsKey(FriendUID[1]))
            gInfo.userList[FriendUID[1]].fInfo.LastTowerTakeTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");

        if (gInfo.userList.ContainsKey(FriendUID[2]))
            gInfo.userList[FriendUID[2]].fInfo.LastTowerTakeTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");


        // The boss HP and max HP from the reply are read as doubles and stored on the guild info.
        gInfo.GuildBossHP = JsonData_Ack["guild_tower_boss_hp"].AsDouble;
        gInfo.GuildBossMaxHP = JsonData_Ack["guild_tower_boss_max_hp"].AsDouble;

        Succeed(result);
    }
}
