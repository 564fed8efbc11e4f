/*
 * Creates a guild. Request posts name, mark and notice with packet type 28, and Ack_GuildMake
 * rebuilds the cached GuildInfo from the guild_make reply and sets the account up as its master.
 * It clears the cached member list, adds the current account as the only member, resets the
 * per-guild account counters, subtracts 50000 gold locally and stamps the guild refresh time. Ack
 * shows a message for a few known codes and marks them handled. On any nonzero ErrorCode the
 * callback calls Succeed without changing cached state.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

///
/// 길드 생성
public class WebProtocol_GuildCreate : WebProtocol
{
    string GuildName;
    string GuildMark;
    string GuildNotice;
   
   public string guildName
   { 
        get { return GuildName; } 
        set { GuildName = value; }
   }
   public string guildMark
   { 
        get { return GuildMark; } 
        set { GuildMark = value; }
   }
   public string guildNotice
   { 
        get { return GuildNotice; } 
        set { GuildNotice = value; }
   }

	protected override void Reset ()
	{
		base.Reset ();
	}
	protected override void Completed (bool bError, string result)
	{
		base.Completed (bError, result);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request (InOnSucceed, InOnFailed) == false)
			return false;

		List<Parameter>	param = new List<Parameter> ();
		param.Add (new Parameter ("guild_name", GuildName));
		param.Add (new Parameter ("guild_mark", GuildMark));
		// The notice is sent under the guild_message key.
		param.Add (new Parameter ("guild_message", GuildNotice));
		param.Add (new Parameter ("packet_type", "28"));				/// 프로토콜별로 바뀜.

		StartCoroutine (httpPost (param, Ack_GuildMake));
		return true;
	}

	void Ack_GuildMake(bool bError, string result)
	{
		Ack (bError, result);

		// No cached data is touched on a nonzero code, but Succeed still runs, so callers must
		// check ErrorCode.
		if (ErrorCode != 0) {
			Succeed(result);
            return;
        }

        GuildInfo   GI = Singleton<AccountInfo>.instance.Guild;
		// The old member list is cleared before guild_make is read. It stays empty apart from the
		// master added below, even if guild_make has no entries.
		GI.userList.Clear();
		var mNode = JsonData_Ack["guild_make"];
		if (mNode.Count > 0) {
			JSONNode	node				= mNode[0];
			// World builds read the guild ID from guild_seq; other builds read it from uid.
			if (Launch.LaunchConfig.IsWorldVersion() == true)
				GI.UID						= node["guild_seq"].Value;
			else
				GI.UID						= node["uid"].Value;

			GI.Name						= node["guildname"].Value;
			GI.MarkIcon					= node["guildmark"].Value;
			GI.HeartCount				= node["guildheart"].AsInt;
			GI.Notice                   = node["guildmessage"].Value;
			// gtdpoint is read as a double and cast to long, which drops any fraction. For
			// example, 12.7 becomes 12.
			GI.gtdPoint					= (long)node["gtdpoint"].AsDouble;
			GI.trophy1					= node["trophy1"].AsInt;
			GI.trophy2					= node["trophy2"].AsInt;
			GI.trophy3					= node["trophy3"].AsInt;
			GI.trophy4					= node["trophy4"].AsInt;
			GI.trophy5					= node["trophy5"].AsInt;
			GI.trophy6					= node["trophy6"].AsInt;
            GI.Grade                    = node["trophy6"].AsInt;
            GI.Ranking                  = node["guildranking"].AsInt;
            GI.GuildMaxUserCount        = node["max_member"].AsInt;


            // When the string value of max_guild_raid_count is null or empty, the join count is 0;
            // otherwise it is read as an int.
            if (string.IsNullOrEmpty((string)node["max_guild_raid_count"]) == true)
            {
               GI.GuildRaidMaxJoinCount = 0;
            }
            else
            {
                GI.GuildRaidMaxJoinCount    = node["max_guild_raid_count"].AsInt;
            }

            GI.AutoJoinFlag             = false;

        }

        // If guild_make was empty, Guild_ID takes whatever UID GuildInfo already held.
        Singleton<AccountInfo>.instance.Account.Guild_ID            = GI.UID;
        Singleton<AccountInfo>.instance.Account.Guild_MyGrade       = GuildUserInfo.EGrade.Master;
        Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = "0";
        Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart = string.Empty;
        Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = "0";
        Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore = "0";
        Singleton<AccountInfo>.instance.Account.bGuildVSJoin        = false;

        GuildUserInfo    GUI = new GuildUserInfo();
        // This guards against the GuildUserInfo constructor leaving fInfo unset, before the fields
        // below are written.
        if (GUI.fInfo == null)
            GUI.fInfo = new FriendInfo();

        GUI.fInfo.UID               = Singleton<AccountInfo>.instance.Account.UID;
        GUI.fInfo.NickName          = Singleton<AccountInfo>.instance.Account.NickName;
        // Account.Level is held as a string. Int32.Parse throws if it is not an integer.
        GUI.fInfo.Level             = Int32.Parse(Singleton<AccountInfo>.instance.Account.Level);
        GUI.fInfo.ArenaRank         = Singleton<AccountInfo>.instance.Account.ArenaRankGrade;
        GUI.GiveHeartCount          = 0;
        // The master's last connect time uses server time, formatted as yyyy-MM-dd HH:mm:ss.
        GUI.LastConnectTime         = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
        GUI.GtdPoint                = 0;
        GUI.GuildGrade              = GuildUserInfo.EGrade.Master;

        // The list was cleared above, so this Add cannot hit a duplicate key, and the creator is
        // the sole member.
        GI.userList.Add(GUI.fInfo.UID, GUI);

        
		// Gold is stored as a string, so it is parsed, reduced by 50000 and written back. For
		// example, "120000" becomes "70000". Parse throws on a non-numeric value.
		Singleton<AccountInfo> .instance.Account.Gold			= (Int32.Parse (Singleton<AccountInfo> .instance.Account.Gold) - 50000).ToString ();


        // This stamp uses the device clock (DateTime.Now), unlike the connect time above, which
        // uses server time.
        Singleton<AccountInfo>.instance.RefreshGuildInfoTime    = System.DateTime.Now;
		Succeed(result);
    }
    /// <summary>
    /// Codes 1042 to 1044, 1067, 1068, 887 and 997 show a message box here and return
    /// ErrorCode_HandledException. Any other nonzero code goes to Failed and is returned as is.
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
        case 0: break;
        case 1042:
        case 1043:
        case 1044:
        case 1067:
        case 1068:
            // These show SystemError with the numeric code filled in, for example 1043.
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("SystemError"), ErrorCode));
            break;
        case 887:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildSameName"));
            break;
        case 997:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("InvaildString"));
            break;
        // 그 외는 기본 시스템 처리 ( 메세지박스-> 재시작 )
        default: Failed(ErrorCode.ToString()); return ErrorCode;
        }

        // Only the codes with message boxes reach this point nonzero, so they are marked as
        // handled.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }
}
