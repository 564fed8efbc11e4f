/*
 * Starts a hero battle against either a server-matched opponent or a chosen friend, then builds
 * the enemy side. That side holds up to four heroes by slot, their equipment and badges in one
 * UID-keyed dictionary, and buffs registered in HeavenHellBuffManager. Request picks the packet
 * from bIsFriendBattle. The matching handler runs Ack to turn the server code into a FailedReason
 * and parses the reply only on a zero code. Completed then shows a message for handled reasons,
 * and Reset empties the enemy slots, the item dictionary and the account's battleFriends list.
 */
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_HeroBattleStart : WebProtocol
{
    public enum FailedReason
    {
        None,
        NotTimeHeroMode,
        NotTimeTowerDefence,
        FailedMatch,
        HaveNotFriend,
        NotParty,
        Error,
    }

    /// <summary>
    /// Chooses the request path; when true, fInfo must be set or Request returns false without
    /// sending.
    /// </summary>
    public bool bIsFriendBattle = false;

    public FriendInfo fInfo = null;

    /// <summary>
    /// Sent only for a matched battle; the friend request does not include it.
    /// </summary>
    string          MapIndex;
    public int      StartPoint;

    string          EnemyUserUID;
    public string   EnemyNickName;
    /// <summary>
    /// Filled from match_user_hero_index. The friend handler leaves this, EnemyRank, EnemyRankPer
    /// and StartPoint unassigned.
    /// </summary>
    public int      EnemyURL;
    public int      EnemyLevel;
    // Arena info;

    public int          EnemyRank;
    public int          EnemyRankPer;

    public int[]        spawnPoint = { 7, 6, 5, 8 };
    /// <summary>
    /// Indexed by the slot field in the reply; bExistHeros marks which of the four slots a reply
    /// filled.
    /// </summary>
    public HeroInfo[]   EnemyHerosInfo = new HeroInfo[4];
    public bool[]       bExistHeros =   new bool[4];

    /// <summary>
    /// Holds both equipment and badges keyed by UID; on a duplicate UID, the first entry read is
    /// kept.
    /// </summary>
    Dictionary<string, Itemable> EnemyItems = new Dictionary<string, Itemable>();

    private FailedReason Reason;

    public WebProtocol_HeroBattleStart()
    {
    }

    public string mapIndex
    {
        get
        {
            return MapIndex;
        }
        set
        {
            MapIndex = value;
        }
    }

    public string enemyUserUID
    {
        get
        {
            return EnemyUserUID;
        }
        set
        {
            EnemyUserUID = value;
        }
    }

    public Dictionary<string, Itemable> enemyItems
    {
        get
        {
            return EnemyItems;
        }
        set
        {
            EnemyItems = value;
        }
    }

    public FailedReason reason
    {
        get
        {
            return Reason;
        }
    }

    /// <summary>
    /// HaveNotFriend also removes fInfo.UID from the account's friends before its message. It reads
    /// fInfo, which only the friend request path requires to be non-null.
    /// </summary>
    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        switch (Reason)
        {
            case FailedReason.NotTimeHeroMode:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeHeroMode"));
                break;
            case FailedReason.NotTimeTowerDefence:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeTowerDefence"));
                break;
            case FailedReason.FailedMatch:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FailedMatchHeroBattle"));
                break;
            case FailedReason.NotParty:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FriendVSHasNotParty"));
                break;
            case FailedReason.HaveNotFriend:
                Singleton<AccountInfo>.instance.RemoveFriend(fInfo.UID);
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendCall"));
                return;
            
            default:
                break;
        }
    }

    /// <summary>
    /// Same flow as the enter protocol's Ack but with no tutorial override. 948 and 949 both map to
    /// FailedMatch, and any code not listed goes through Failed.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

        switch (ErrorCode)
        {
            case 0:
                Reason = FailedReason.None;
                break;
            case 1087:
                Reason = FailedReason.NotTimeHeroMode;
                break;
            case 1091:
                Reason = FailedReason.NotTimeTowerDefence;
                break;
            case 948:
            case 949:
                Reason = FailedReason.FailedMatch;
                break;
            case 1080:
                Reason = FailedReason.HaveNotFriend;
                break;
            case 1130:
                Reason = FailedReason.NotParty;
                break;
            default:
                Reason = FailedReason.Error;
                break;
        }

        if (Reason == FailedReason.Error)
        {
            Failed(ErrorCode.ToString());
            return ErrorCode;
        }

        // Handled reasons become ErrorCode_HandledException, which the handlers treat as an early
        // Succeed.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    /// <summary>
    /// Clears this protocol's state before base.Reset, including the battleFriends list shared on
    /// AccountInfo.
    /// </summary>
    protected override void Reset()
    {
        for( int i = 0; i < EnemyHerosInfo.Length; ++i )
        {
            bExistHeros[i] = false;
            EnemyHerosInfo[i] = null;
        }
        EnemyItems.Clear();

        Reason = FailedReason.None;
        Singleton<AccountInfo>.instance.battleFriends.Clear();

        base.Reset();
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (false == base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> Params = new List<Parameter>();
        if (false == bIsFriendBattle)
        {
            Params.Add(new Parameter("map_index", MapIndex));
            Params.Add(new Parameter("packet_type", "50"));

            StartCoroutine(httpPost(Params, Ack_HeroBattleStart));
        }
        else
        {
            // Nothing is posted and no handler runs, so neither Succeed nor Failed is called for
            // this attempt.
            if (fInfo == null)
            {
                bIsRequesting = false;
                return false;
            }

            Params.Add(new Parameter("packet_type", "63"));
            Params.Add(new Parameter("battle_type", "0"));
            Params.Add(new Parameter("friend_seq", fInfo.UID));
            // friend_auth_seq is added only for a type above 0: type 0 sends four parameters and
            // type 1 sends five.
            int friendType = (int)fInfo.Type;
            Params.Add(new Parameter("friend_type", friendType.ToString()));
            if( friendType > 0 )
            {
                Params.Add(new Parameter("friend_auth_seq", fInfo.TypeUserID));
            }
            StartCoroutine(httpPost(Params, Ack_FriendBattleStart));
        }

        return true;
    }

    /// <summary>
    /// Matched-battle handler: it records the server time and starts the speed check with the same
    /// string, then reads the opponent, heroes, items, badges and buffs.
    /// </summary>
    private void Ack_HeroBattleStart(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        {// Time
            string serverTime = (string)JsonData_Ack["time"];
            Singleton<AccountInfo>.instance.SetServerTime(serverTime);
            HackChecker.HackChecker_Start_Speed(serverTime);
        }

        StartPoint = JsonData_Ack["point"].AsInt;
        {// Enemy Info
            EnemyUserUID = (string)JsonData_Ack["match_user_seq"];
            EnemyNickName = (string)JsonData_Ack["match_user_nickname"];
            EnemyLevel = JsonData_Ack["match_user_level"].AsInt;

            EnemyRank = JsonData_Ack["match_user_rank"].AsInt;
            EnemyRankPer = JsonData_Ack["match_user_per"].AsInt;

            EnemyURL = JsonData_Ack["match_user_hero_index"].AsInt;

            // Buffs from any earlier battle are cleared before this reply's buffs are added.
            HeavenHellBuffManager.Clear();

            JSONNode enemyHeros = JsonData_Ack["match_user_heros_info"];
            for (int i = 0; i < enemyHeros.Count; ++i)
            {
                JSONNode enemyHero = enemyHeros[i];
                int slot = enemyHero["slot"].AsInt;

                // Slots 0 to 3 fit the array; for example, a hero with slot 4 is dropped without
                // notice.
                if (EnemyHerosInfo.Length <= slot)
                    continue;

                HeroInfo tempInfo = new HeroInfo();
                tempInfo.UID = (string)enemyHero["hero_seq"];
                tempInfo.ResID = enemyHero["hero_index"].AsInt;
                tempInfo.Level = enemyHero["level"].AsFloat;
                tempInfo.Grade = enemyHero["grade"].AsFloat;
                tempInfo.Enchant = enemyHero["enchant"].AsFloat;
                tempInfo.Transcend = enemyHero["transcend"].AsFloat;

                tempInfo.WeaponID = (string)enemyHero["weapon_seq"];
                tempInfo.ArmorID = (string)enemyHero["armor_seq"];
                tempInfo.AccessoryID = (string)enemyHero["accessory_seq"];

                tempInfo.TreeSkillIndex = enemyHero["skill_index"].AsFloat;
                tempInfo.TreeSkillIndex_Raid = enemyHero["skill_index_2"].AsFloat;
                tempInfo.MedicineUseAtk = enemyHero["medicine_attack_use"].AsFloat;
                tempInfo.MedicineUseDef = enemyHero["medicine_defense_use"].AsFloat;
                tempInfo.MedicineUseHp = enemyHero["medicine_hp_use"].AsFloat;

                // The remaining hero fields come from the same JSON node.
                tempInfo.SetExtraInfo(enemyHero);

                EnemyHerosInfo[slot] = tempInfo;
                bExistHeros[slot] = true;
            }
                
            JSONNode enemyItems = JsonData_Ack["match_user_items_info"];
            for (int i = 0; i < enemyItems.Count; ++i)
            {
                JSONNode enemyItem = enemyItems[i];
                EquipmentInfo tempInfo = new EquipmentInfo();
                tempInfo.SetProperty(enemyItem);
                tempInfo.SetOptionList(enemyItem);

                // The first item with a given UID wins; later duplicates are ignored, including a
                // badge that carries the same UID.
                if (false == this.enemyItems.ContainsKey(tempInfo.UID))
                    this.enemyItems.Add(tempInfo.UID, (Itemable)tempInfo);
            }

            JSONNode enemyBadges = JsonData_Ack["match_user_badges_info"];
            for (int i = 0; i < enemyBadges.Count; ++i)
            {
                JSONNode enemyBadge = enemyBadges[i];
                BadgeInfo tempInfo = new BadgeInfo();
                tempInfo.SetProperty(enemyBadge);
                tempInfo.SetEquipSlot(enemyBadge["badge_type"].AsInt);
                tempInfo.SetOptionList(enemyBadge);

                if (false == this.enemyItems.ContainsKey(tempInfo.UID))
                    this.enemyItems.Add(tempInfo.UID, (Itemable)tempInfo);
            }


            JSONNode target_buff_Info = JsonData_Ack["target_buff_info"];
            for( int i = 0; i < target_buff_Info.Count; ++i )
            {
                JSONNode BuffData = target_buff_Info[i];
                if( BuffData == null )
                    continue;

                string userSeq = BuffData["user_seq"].Value;
                int buffIndex = BuffData["buff_index"].AsInt;
                int slot = BuffData["slot"].AsInt;

                // Only buff entries for the matched opponent apply. Each one is added to every
                // filled enemy slot, with the entry's slot value passed as the second argument.
                if( false == string.Equals(userSeq, EnemyUserUID) )
                    continue;

                for( int j = 0; j < EnemyHerosInfo.Length; ++j )
                {
                    if( EnemyHerosInfo[j] == null )
                        continue;

                    HeavenHellBuffManager.AddBuff(EnemyHerosInfo[j].UID, (int)slot, (int)buffIndex);
                }
            }
        }

        Succeed(result);
    }

    /// <summary>
    /// Friend handler: the enemy's identity comes from fInfo rather than the reply, and heroes come
    /// from friend_enter_battle with their items and badges nested under each hero.
    /// </summary>
    private void Ack_FriendBattleStart(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }
		
		EnemyUserUID = fInfo.UID;
		EnemyNickName = fInfo.NickName;
        EnemyLevel = fInfo.Level;
        HeavenHellBuffManager.Clear();
        JSONNode enemyHeros = JsonData_Ack["friend_enter_battle"];
        for (int i = 0; i < enemyHeros.Count; ++i)
        {
            JSONNode enemyHero = enemyHeros[i];
            
            int slot = enemyHero["slot"].AsInt;
        
            // This check comes before item parsing, so a hero whose slot is out of range
            // contributes no items or buffs.
            if (EnemyHerosInfo.Length <= slot)
                continue;

            HeroInfo tempInfo = new HeroInfo();
            tempInfo.UID = (string)enemyHero["hero_seq"];
            tempInfo.ResID = enemyHero["hero_index"].AsInt;
            tempInfo.Level = enemyHero["level"].AsFloat;
            tempInfo.Grade = enemyHero["grade"].AsFloat;
            tempInfo.Enchant = enemyHero["enchant"].AsFloat;
            tempInfo.TreeSkillIndex = enemyHero["skill_index"].AsFloat;
            tempInfo.TreeSkillIndex_Raid = enemyHero["skill_index_2"].AsFloat;

            tempInfo.WeaponID = (string)enemyHero["weapon_seq"];
            tempInfo.ArmorID = (string)enemyHero["armor_seq"];
            tempInfo.AccessoryID = (string)enemyHero["accessory_seq"];
            tempInfo.Transcend = enemyHero["transcend"].AsFloat;

            tempInfo.MedicineUseAtk = enemyHero["medicine_attack_use"].AsFloat;
            tempInfo.MedicineUseDef = enemyHero["medicine_defense_use"].AsFloat;
            tempInfo.MedicineUseHp = enemyHero["medicine_hp_use"].AsFloat;

            tempInfo.SetExtraInfo(enemyHero);

            JSONNode itemData = enemyHero["item"];
            for (int j = 0; j < itemData.Count; ++j)
            {
                JSONNode enemyItem = itemData[j];
                EquipmentInfo eTempInfo = new EquipmentInfo();
                eTempInfo.SetProperty(enemyItem);
                eTempInfo.SetOptionList(enemyItem);

                if (false == enemyItems.ContainsKey(eTempInfo.UID))
                    enemyItems.Add(eTempInfo.UID, (Itemable)eTempInfo);
            }

            JSONNode badgeData = enemyHero["badge"];
            for( int j = 0; j < badgeData.Count; ++j )
            {
                JSONNode enemyBadge = badgeData[j];
                BadgeInfo eTempInfo = new BadgeInfo();
                eTempInfo.SetProperty(enemyBadge);
                eTempInfo.SetEquipSlot(enemyBadge["badge_type"].AsInt);
                eTempInfo.SetOptionList(enemyBadge);
				
                if (false == enemyItems.ContainsKey(eTempInfo.UID))
                    enemyItems.Add(eTempInfo.UID, (Itemable)eTempInfo);
            }


            // target_buff_info is rescanned for each hero, and each matching entry is added for
            // the current hero only. For example, a friend with three heroes and two matching
            // entries gets six AddBuff calls.
            JSONNode target_buff_Info = JsonData_Ack["target_buff_info"];
            for( int j = 0; j < target_buff_Info.Count; ++j )
            {
                JSONNode BuffData = target_buff_Info[j];
                if( BuffData == null )
                    continue;

                string userSeq = BuffData["user_seq"].Value;
                int buffIndex = BuffData["buff_index"].AsInt;
                // Named buffLevel but read from slot, and passed in the same position as slot in
                // the matched-battle handler.
                int buffLevel = BuffData["slot"].AsInt;

                if( false == string.Equals(userSeq, EnemyUserUID) )
                    continue;

                HeavenHellBuffManager.AddBuff(tempInfo.UID, buffLevel, buffIndex);
            }

            EnemyHerosInfo[slot] = tempInfo;
            bExistHeros[slot] = true;
        }

        Succeed(result);
    }
}
