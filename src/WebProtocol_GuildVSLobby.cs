/*
 * Requests guild siege lobby data from the server in five modes chosen by reqType. Each mode's
 * parsed result is kept in public fields for the caller to read after the callback. Request picks
 * the packet type and the matching Ack handler from reqType. That handler runs Ack to turn the
 * server result into ErrorCode and Reason, then parses the JSON into fields and calls Succeed.
 * Listed server errors are rewritten into a handled code so Succeed callbacks can branch on them,
 * and Completed shows a popup for the Reason. Battle log guild names rely on TheirGuildName from
 * an earlier LobbyInfo response.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
/// <summary>
/// 공성전 로비 정보를 요청한다.
/// </summary>
public class WebProtocol_GuildVSLobby : WebProtocol 
{
	
	/// <summary>
	/// Set from server error codes in Ack; every value except None has its own popup in Completed.
	/// </summary>
	public enum FailedReason
	{
		None,
		NoGuildMasterOrElder,
		NoGuildVSJoinTime,
		NoEnoughReadyPlayerCount,
		AlreadyGuildVSJoin,
		NoLoadBattleLog,
		NoLoadContributionList,
		NoExistBeforeChampLeague,		
	}	
	/// <summary>
	/// Decides which packet Request sends, which fields Reset clears and which Ack handler fills
	/// the result.
	/// </summary>
	public enum ReqType
	{
		GetReadyPlayerCount,	
		JoinGuildVS,
		LobbyInfo,
		ContributionList,
		BattleLog,		
	}

	public enum BattleLogType
	{
		Battle,
		Destroy,
		Notice,
	}
	
	/// <summary>
	/// One row of the contribution list; the name and level come from different JSON keys in world
	/// and other builds.
	/// </summary>
	public class UserContributionInfo
	{
		public string	UserName;
		public int		UserLevel;
		public GuildUserInfo.EGrade	GuildGrade;
		public int		Score;
		public int		PlayedCount;
		public int		ArenaGrade;
		public int		LastRank;		
	}
	
	/// <summary>
	/// One battle log row; notice rows added by AckBattleLog set only time, logType and the two
	/// scores.
	/// </summary>
	public struct BattleLog
	{
		public DateTime		time;
		public BattleLogType		logType;
		public string		attackGuildSeq;
		public string		winGuildSeq;
		public string		winGuildName;
		public string		loseGuildName;
		public string		winUserName1;
		public string		winUserName2;
		public string		loseUserName1;
		public string		loseUserName2;
		public int			AcquiredPoint;
		public byte			winBattleScore;
		public byte			loseBattleScore;
		public byte			battleFortressNum;
	}
	
	public ReqType				reqType;
	/// <summary>
	/// Cleared to None at the start of every Ack, so it reflects only the latest response.
	/// </summary>
	FailedReason				Reason;
	public FailedReason			reason{ get{ return Reason;}}		
	
	public int					ReadyPlayerCount;	
	public List<int>			OurGuildFortressHPList = new List<int>();	/// 현재 포트리스 내구도 (우리기준)
	public List<int>			TheirGuildFortressHPList = new List<int>();	/// 현재 포트리스 내구도 (상대기준)
	/// <summary>
	/// Four slots, one per fortress; AckLobbyInfo fills each from the server or with 10000 when
	/// that key is missing.
	/// </summary>
	public int[]				GuildFortressMaxHPList = new int[4];	///포트리스 최대 내구도

	public byte					MyFortressNum;	///내가 공격해야할 포트리스
	
	/// <summary>
	/// Kept only as AES text; the OurTeamPoint and TheirTeamPoint properties encrypt on set and
	/// decrypt and parse on every get.
	/// </summary>
	private string 				encrypted_OurTeamPoint;	///AES 풀어야 한다.
	private string 				encrypted_TheirTeamPoint;	///AES 풀어야 한다.
	
	/// <summary>
	/// Setting 150 stores the encrypted text of "150"; each read decrypts it and runs Int32.Parse
	/// to return 150.
	/// </summary>
	public int					OurTeamPoint
	{
		get{return Int32.Parse(Utility.AES.AESDecrypt128(encrypted_OurTeamPoint));}
		set{encrypted_OurTeamPoint = Utility.AES.AESEncrypt128(value.ToString());}
	}
	public int					TheirTeamPoint
	{
		get{return Int32.Parse(Utility.AES.AESDecrypt128(encrypted_TheirTeamPoint));}
		set{encrypted_TheirTeamPoint = Utility.AES.AESEncrypt128(value.ToString());}
	}
	public string				TheirGuildName;
	public string				TheirGuildMark;
			
	public List<UserContributionInfo>	UserContriInfoList = new List<UserContributionInfo>();
	
	
	private static readonly int	BattleLogCountInPage = 20; /// 응답받을 BattleLog의 갯수 (서버와 맞춰야 함)
	/// <summary>
	/// 22 slots: one leading notice, up to 20 server rows and one trailing notice.
	/// </summary>
	public BattleLog[]			battleLogList = new BattleLog[BattleLogCountInPage + 2];   /// 0번은 최대점수 보여주는, 마지막 번호는 기여도 보여주는 로그
	public int					BattleLogCount;
	/// <summary>
	/// Sent as req_page for BattleLog requests, then overwritten by show_page from the response.
	/// </summary>
	public int					CurPageNum;
	public int					MaxPageCount;
	
	public float				OurTeamPlayingRate;
	public float				TheirTeamPlayingRate;
	
	/// <summary>
	/// Counts the fortress HP values in our list, so it stays zero until a JoinGuildVS or LobbyInfo
	/// response adds entries.
	/// </summary>
	public int	GuildFortressLevel	{ get { return OurGuildFortressHPList.Count; } }

	public WebProtocol_GuildVSLobby() :	
	base()
	{
		// Gives every slot a default BattleLog, so AckBattleLog can write into any index up to the
		// array length.
		for( int i=0;i<battleLogList.Length;++i)
			battleLogList[i] = new BattleLog();
	}
	
	/// <summary>
	/// Clears only the results for the current reqType, so the value of reqType at reset time
	/// decides which fields are wiped. ReadyPlayerCount -1 marks that no answer has arrived yet.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
		
		switch(reqType)
		{
			case ReqType.GetReadyPlayerCount:
				ReadyPlayerCount = -1;
			break;
			
			case ReqType.JoinGuildVS:
			case ReqType.LobbyInfo:
				OurGuildFortressHPList.Clear();
				TheirGuildFortressHPList.Clear();
		
				TheirGuildName = String.Empty;
			break;
			
			case ReqType.ContributionList:
				UserContriInfoList.Clear();
			break;
			
			case ReqType.BattleLog:
				BattleLogCount = 0;
			break;
		}
		
	}

	/// <summary>
	/// Returns false without sending when the base Request refuses. Otherwise it builds the
	/// parameters for reqType, starts the post coroutine and returns true before any response
	/// arrives.
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<WebProtocol.Parameter>		parameters = new List<WebProtocol.Parameter>();		
		
		switch(reqType)
		{
			case ReqType.GetReadyPlayerCount:
				parameters.Add(new WebProtocol.Parameter("packet_type",	"177"));

				StartCoroutine( httpPost(parameters, AckGetReadyPlayerCount) );		
			break;
			
			case ReqType.JoinGuildVS:
				parameters.Add(new WebProtocol.Parameter("packet_type",	"178"));

				StartCoroutine( httpPost(parameters, AckJoinGuildVS) );		
			break;
			
			case ReqType.LobbyInfo:
				parameters.Add(new WebProtocol.Parameter("packet_type",	"179"));
				
				StartCoroutine( httpPost(parameters, AckLobbyInfo) );		
				break;
			
			case ReqType.ContributionList:
				parameters.Add(new WebProtocol.Parameter("packet_type",		"183"));
				
				StartCoroutine( httpPost(parameters, AckContributionList) );		
			break;
			
			case ReqType.BattleLog:
				parameters.Add(new WebProtocol.Parameter("packet_type",		"184"));					
				// Page to fetch, counted from 1, because AckBattleLog treats page 1 as the one
				// that gets the leading notice.
				parameters.Add(new WebProtocol.Parameter("req_page",		CurPageNum.ToString()));					
								
				StartCoroutine( httpPost(parameters, AckBattleLog) );		
			break;
		}		

		return true;
	}	
	
	private void AckGetReadyPlayerCount(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result); /// Succeed 콜백에서 ErrorCode에 따라 분기를 처리함				
			return ;	
		}

		ReadyPlayerCount		= JsonData_Ack["ready_count"].AsInt;						

		Succeed(result);		
	}
	private void AckJoinGuildVS(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result); /// Succeed 콜백에서 ErrorCode에 따라 분기를 처리함				
			return ;	
		}
		
        // Each fortress value is parsed with Int32.Parse and appended, so the list grows by as
        // many entries as the server sends.
        SimpleJSON.JSONNode fortressData = JsonData_Ack["fortress_info"];
		for( int i = 0; i < fortressData.Count; ++i )
		{
			OurGuildFortressHPList.Add( Int32.Parse(fortressData[i].Value) );
		}

		Succeed(result);		
	}
	private void AckLobbyInfo(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result); /// Succeed 콜백에서 ErrorCode에 따라 분기를 처리함				
			return ;	
		}
		
		// Cleared again here so that a repeated LobbyInfo response does not append to old values.
		OurGuildFortressHPList.Clear();
		TheirGuildFortressHPList.Clear();

		// Missing max HP keys fall back to 10000 for that fortress.
		if( JsonData_Ack["fortress_1_max_hp"] != null)
			GuildFortressMaxHPList[0] = JsonData_Ack["fortress_1_max_hp"].AsInt;
		else
			GuildFortressMaxHPList[0] = 10000;
			
		if( JsonData_Ack["fortress_2_max_hp"] != null)
			GuildFortressMaxHPList[1] = JsonData_Ack["fortress_2_max_hp"].AsInt;
		else
			GuildFortressMaxHPList[1] = 10000;

		if( JsonData_Ack["fortress_3_max_hp"] != null)
			GuildFortressMaxHPList[2] = JsonData_Ack["fortress_3_max_hp"].AsInt;
		else
			GuildFortressMaxHPList[2] = 10000;

		if( JsonData_Ack["fortress_4_max_hp"] != null)
			GuildFortressMaxHPList[3] = JsonData_Ack["fortress_4_max_hp"].AsInt;
		else
			GuildFortressMaxHPList[3] = 10000;
				
		SimpleJSON.JSONNode ally_fortressData = JsonData_Ack["ally_fortress"];
		for( int i = 0; i < ally_fortressData.Count; ++i )
		{
			OurGuildFortressHPList.Add( Int32.Parse(ally_fortressData[i].Value) );
		}
		
		// Our team point is only updated when the server sent at least one ally fortress;
		// otherwise the previous encrypted value stays.
		if( OurGuildFortressHPList.Count > 0 )
		{
			OurTeamPoint			= JsonData_Ack["ally_point"].AsInt;						
		}		
		
		// The optional fields below are only written when present, so absent keys keep the values
		// from an earlier response.
		if(JsonData_Ack["enemy_point"] != null)
			TheirTeamPoint			= JsonData_Ack["enemy_point"].AsInt;

		if(JsonData_Ack["enemy_guildmark"] != null)
			TheirGuildMark		= JsonData_Ack["enemy_guildmark"].Value;

		if(JsonData_Ack["enemy_name"] != null)
			TheirGuildName			= JsonData_Ack["enemy_name"].Value;

		// Reuses the same local for the enemy fortress array, whose values are appended to
		// TheirGuildFortressHPList.
		ally_fortressData = JsonData_Ack["enemy_fortress"];
		for( int i = 0; i < ally_fortressData.Count; ++i )
		{
			TheirGuildFortressHPList.Add( Int32.Parse(ally_fortressData[i].Value) );
		}
		
		if(JsonData_Ack["my_fortress"] != null)
			MyFortressNum			= (byte)JsonData_Ack["my_fortress"].AsInt;
		
		// The byte cast keeps only the low 8 bits, so a value of 300 would become 44.
		if(JsonData_Ack["daily_max_play_count"] != null)
			Utility.Game.GUILD_VS_MAX_BATTLE_COUNT = (byte)JsonData_Ack["daily_max_play_count"].AsInt;
		
		if(JsonData_Ack["total_max_play_count"] != null)
			Utility.Game.GUILD_VS_TOTAL_BATTLE_COUNT = (byte)JsonData_Ack["total_max_play_count"].AsInt;
		
		if(JsonData_Ack["ally_participation_rate"] != null)
			OurTeamPlayingRate = JsonData_Ack["ally_participation_rate"].AsFloat;
		
		if(JsonData_Ack["enemy_participation_rate"] != null)
			TheirTeamPlayingRate = JsonData_Ack["enemy_participation_rate"].AsFloat;
		
		// Records, in server time, when lobby info was last refreshed.
		Singleton<AccountInfo>.instance.RefreshGuildVSInfoCheckTime = Singleton<AccountInfo>.instance.serverTime;
		
		Succeed(result);		
	}

	private void AckContributionList(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result); /// Succeed 콜백에서 ErrorCode에 따라 분기를 처리함				
			return ;	
		}
		
		SimpleJSON.JSONNode ContributionList = JsonData_Ack["contribution_list"];

		for( int i = 0; i < ContributionList.Count; ++i )
		{
			UserContributionInfo		tmp = new UserContributionInfo();
			
			SimpleJSON.JSONNode el = ContributionList[i];
			
			// World builds send nickname and level; other builds send membername and memberlevel.
			if (Launch.LaunchConfig.IsWorldVersion())
			{
				tmp.UserName		= el["nickname"].Value;				
				tmp.UserLevel		= el["level"].AsInt;
			}
			else
			{			
				tmp.UserName		= el["membername"].Value;				
				tmp.UserLevel		= el["memberlevel"].AsInt;				
			}				
			
			// The remaining fields use the same keys in both builds.
			tmp.GuildGrade			= (GuildUserInfo.EGrade)el["membergrade"].AsInt;
			tmp.Score				= el["contribution"].AsInt;
			tmp.PlayedCount			= el["play_count"].AsInt;
			tmp.ArenaGrade			= el["champions_grade"].AsInt;
			tmp.LastRank			= el["last_cl_rank"].AsInt;
			
			UserContriInfoList.Add(tmp);
		}
		
		Succeed(result);		
	}

	private void AckBattleLog(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0)
		{
			Succeed(result); /// Succeed 콜백에서 ErrorCode에 따라 분기를 처리함				
			return ;	
		}					
		
		
		SimpleJSON.JSONNode root = JsonData_Ack["history"];

		// The count restarts at zero for every page, so the array is overwritten from slot 0.
		BattleLogCount = 0;
		if( root != null )
		{
			CurPageNum = root["show_page"].AsInt;
			// Rounds the page count up; e.g. total_count 45 at 20 per page gives 45/20 = 2.25,
			// which becomes 3 pages.
			MaxPageCount = Mathf.CeilToInt( (float)root["total_count"].AsInt / (float)BattleLogCountInPage );
			
			SimpleJSON.JSONNode BattleLogList = root["history_list"];

			// 최대 점수 여부를 가지고 있는 데이터를 넣는다.	
			if( BattleLogList.Count > 0 && CurPageNum == 1 && Singleton<AccountInfo>.instance.IsGuildVSStayTime())
			{
				// The leading notice goes only on page 1, only when there is at least one row and
				// only while IsGuildVSStayTime holds. It shows the max team score on both sides.
				battleLogList[BattleLogCount].time				= Utility.Game.DEFAULT_DATE_TIME;
				battleLogList[BattleLogCount].logType			= BattleLogType.Notice;
				battleLogList[BattleLogCount].winBattleScore	= Utility.Game.GUILD_VS_MAX_TEAM_SCORE;
				battleLogList[BattleLogCount].loseBattleScore	= Utility.Game.GUILD_VS_MAX_TEAM_SCORE;
				
				BattleLogCount++;
			}
			
			for( int i = 0; i < BattleLogList.Count; ++i )
			{
				SimpleJSON.JSONNode el				= BattleLogList[i];								
				
				string		time					= el["time"].Value;									//	2014-04-08 21:47:24
				// A time string that does not parse leaves DateTime.MinValue in the slot.
				DateTime.TryParse( time, out battleLogList[BattleLogCount].time );
				battleLogList[BattleLogCount].logType		= (BattleLogType)el["type"].AsInt;

				battleLogList[BattleLogCount].winGuildSeq		= el["win_guild_seq"].Value;
				battleLogList[BattleLogCount].attackGuildSeq	= el["attack_guild_seq"].Value;
		
				// Our guild is the winner when the winning seq matches our guild UID. The other
				// side's name is TheirGuildName from the last LobbyInfo, so LobbyInfo has to be
				// loaded first for that name to show.
				if(String.Compare(battleLogList[BattleLogCount].winGuildSeq, Singleton<AccountInfo>.instance.Guild.UID) == 0)
				{
					battleLogList[BattleLogCount].winGuildName		= Singleton<AccountInfo>.instance.Guild.Name;
					battleLogList[BattleLogCount].loseGuildName		= TheirGuildName;
				}
				else
				{
					battleLogList[BattleLogCount].winGuildName		= TheirGuildName;
					battleLogList[BattleLogCount].loseGuildName		= Singleton<AccountInfo>.instance.Guild.Name;
				}
				
				// The winner's score is always the max team score; only the loser's score comes
				// from the server.
				battleLogList[BattleLogCount].winBattleScore	= Utility.Game.GUILD_VS_MAX_TEAM_SCORE;
				battleLogList[BattleLogCount].loseBattleScore	= (byte)el["lose_score"].AsInt;
				
				battleLogList[BattleLogCount].AcquiredPoint = el["get_point"].AsInt;
				battleLogList[BattleLogCount].battleFortressNum = (byte)el["fortress_num"].AsInt;
				
				battleLogList[BattleLogCount].winUserName1	= el["win_user_name_1"].Value;
				battleLogList[BattleLogCount].winUserName2	= el["win_user_name_2"].Value;

				battleLogList[BattleLogCount].loseUserName1	= el["lose_user_name_1"].Value;
				battleLogList[BattleLogCount].loseUserName2	= el["lose_user_name_2"].Value;
				BattleLogCount++;
			}

			// 기여도를 체크하는 로그를 넣는다.
			if( CurPageNum == MaxPageCount )
			{
				// The trailing notice, with zero scores, is added only on the last page; e.g. on
				// page 3 of 3 it follows the server rows.
				battleLogList[BattleLogCount].time				= Utility.Game.DEFAULT_DATE_TIME;
				battleLogList[BattleLogCount].logType			= BattleLogType.Notice;
				battleLogList[BattleLogCount].winBattleScore	= 0;
				battleLogList[BattleLogCount].loseBattleScore	= 0;
				
				BattleLogCount++;
			}
		}
		else
		{
			// Without a history node the page values fall back to a single page and no rows are
			// kept.
			CurPageNum = 1; MaxPageCount = 1;
		}			
		
		Succeed(result);		
	}
	
	
	/// <summary>
	/// Maps the server result to ErrorCode and Reason. A connection error sets
	/// ErrorCode_CannotConnect and calls Failed. Each code in the switch sets a Reason, and the
	/// nonzero ones are replaced by ErrorCode_HandledException so Succeed callbacks can branch on
	/// them; e.g. 1287 and 1288 both become NoEnoughReadyPlayerCount. Any other code calls Failed
	/// and is returned unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result) 
	{
		Reason = FailedReason.None;
		if (bError)
		{
			ErrorCode	= ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		
		switch(ErrorCode)
		{
		case 0:
			Reason = FailedReason.None;
			break;			
		case 1285:
			Reason = FailedReason.NoGuildMasterOrElder;
			break;
		case 1286:
			Reason = FailedReason.NoGuildVSJoinTime;
			break;
		case 1287:
		case 1288:
			Reason = FailedReason.NoEnoughReadyPlayerCount;
			break;
			
		case 1293:
			Reason = FailedReason.AlreadyGuildVSJoin;
			break;
		case 1308:
			Reason = FailedReason.NoLoadContributionList;
			break;
		case 1309:
			Reason = FailedReason.NoLoadBattleLog;
			break;
		case 1295:
			Reason = FailedReason.NoExistBeforeChampLeague;
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		if( ErrorCode != 0 )
		{
			// ErrorCode를 강제로 셋팅 해주어 Succeed 콜백함수에서 사용할 수 있게함.
			ErrorCode = ErrorCode_HandledException;
		}
		
		return ErrorCode;	
	}
	
	/// <summary>
	/// After the base completion, shows a confirm popup with the localized text for the current
	/// Reason; None shows nothing.
	/// </summary>
	protected override void Completed(bool bError, string result) 
	{
		base.Completed(bError, result);
			
			switch(Reason)
			{
			case FailedReason.NoEnoughReadyPlayerCount:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildVSMsgNoEnoughReadyPalyerCount") , null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.NoGuildMasterOrElder:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildGrade"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.NoGuildVSJoinTime:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildVSErrorJoinTime"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.AlreadyGuildVSJoin:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildVSErrorAlreadyJoin"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.NoLoadContributionList:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildVSErrorLaodContributionList"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.NoLoadBattleLog:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildVSErrorLoadBattleLog"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.NoExistBeforeChampLeague:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildVSErrorLoadBeforeChampLeague"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;					
			}
	}	
}
