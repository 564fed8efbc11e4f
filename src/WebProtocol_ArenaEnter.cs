/*
 * Fetches arena standing and a list of opponents from the server, then keeps a queue of opponent
 * UIDs that later fight requests consume. Request and RequestRefreshList both post through the
 * base protocol. Their handlers first run Ack, which fills ErrorCode, JsonData_Ack and Reason, and
 * then read JsonData_Ack into this object's fields and the AccountInfo singleton. GetFighterList
 * rebuilds the sorted BattleInfoList on each successful reply. The Next-battle methods then
 * maintain FighterList from it, and WebProtocol_ArenaStart adds and removes UIDs through those
 * same methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ArenaEnter : WebProtocol
{
	public int Point;		// 누적 포인트
	public int Rank;		// 내 랭킹
	public int RankPer;		// 내 상위 % 랭킹
	public int WinCount;	// 누적 승리수
	public int RefreshCount;

	public int LastRank;	// 전주의 아레나 랭킹
	public int LastRankPer;	// 전주의 아레나 상위 % 랭킹
	public int LastPoint;	// 전주의 아레나 포인트

	public DateTime RefreshTime;	// 최신 갱신 시간
	
	// 상대목록
	UserBattleInfo[] BattleInfoList;
	/// <summary>
	/// Used as a stack whose last element is the next opponent, so GetNextBattleUserInfo reads the
	/// end. AddNextBattleUserInfo pushes onto that end, and UpdateNextBattleUserInfo inserts at the
	/// front.
	/// </summary>
	List<string> FighterList = new List<string>();
	/// <summary>
	/// Set true on every successful enter before GetFighterList runs. It stays true only if the
	/// opponent node is null, or if the first sorted UID begins with "test".
	/// </summary>
	public bool IsTestFightTime { get; private set; }
	/// <summary>
	/// Number of valid entries in BattleInfoList. The array is reused and can be longer, so every
	/// read must stop at this count, not at its Length.
	/// </summary>
	public int BattleInfoCount { get; private set; }
	public enum FailedReason : int
	{
		None,
		NotTimeArenaMode,	// 아레나 전투 가능한 시간이 아님
		RankCalcTime,	// 랭킹 보정시간
		NoEnoughGold,	// 골드 부족
		Error,
	}
	/// <summary>
	/// Written by Ack and read by Completed. Reset puts it back to None, so an old failure does not
	/// raise a popup on the next call.
	/// </summary>
	FailedReason Reason;
	public FailedReason reason { get { return Reason; } }

	public WebProtocol_ArenaEnter()
	{
		RefreshTime = Utility.Game.DEFAULT_DATE_TIME;
		
		fWaitingIndicatorDelayTime = 0f;
	}
	
	protected override void Reset()
	{
		base.Reset();
		
		Reason = FailedReason.None;
		
		BattleInfoCount = 0;
	}
	
	/// <summary>
	/// Turns Reason into a popup after base completion. For NotTimeArenaMode it also leaves for the
	/// lobby, but only when the top of ScreenChanger.StackFunc is in the Arena state.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		switch (Reason)
		{
		case FailedReason.NotTimeArenaMode:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
																	Localization.Get("NotTimeArenaMode"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

			if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Arena)
			{
				ReturnLobby();
			}
			break;
		case FailedReason.NoEnoughGold:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                    Localization.Get("NotEnoughGold"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}
	
	private void ReturnLobby()
	{
		GameObject obj = GameObject.Find("MainLobbyController");
		if(obj != null)
		{
			MainLobbyController ctrlMainLobbyCtrl = obj.GetComponent<MainLobbyController>();
			ctrlMainLobbyCtrl.ReturnLobby();		
		}
	}
	
	/// <summary>
	/// Maps the server result to Reason and a return code. A transport error becomes
	/// ErrorCode_CannotConnect and calls Failed. Unlisted codes become Error, call Failed and
	/// return the raw code. Handled non-success codes are rewritten to ErrorCode_HandledException.
	/// For example, 1128 gives NotTimeArenaMode with ErrorCode_HandledException, so the caller
	/// skips parsing and Completed shows the message.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if(bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			
			Failed(result);

			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);

		// While the tutorial runs, every server code maps to None, so no popup appears and Failed
		// is not called. A non-success code still becomes ErrorCode_HandledException, which sends
		// AckArenaBattleEnter into MakeArenaBattleDummy.
		if (PopupUI_Tutorial2.bStartingNow)
		{
			Reason = FailedReason.None;
		} else
		{
			switch(ErrorCode)
			{
			case 0:
				Reason = FailedReason.None;
				break;
			case 1128:
				Reason = FailedReason.NotTimeArenaMode;
				break;
           
			default:
				Reason = FailedReason.Error;
				break;			
			}
		}
		
		if(Reason == FailedReason.Error)
		{
			Failed(ErrorCode.ToString());
			
			return ErrorCode;
		}
		
		if(ErrorCode != ErrorCode_Succeed)
			ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;

		
		List<Parameter> ParamDataList = new List<Parameter>();
		
		ParamDataList.Add(new Parameter("packet_type", "132"));

		StartCoroutine(httpPost(ParamDataList, AckArenaBattleEnter));

		return true;
	}
	
	/// <summary>
	/// Called only from AckArenaBattleEnter, during the tutorial, when the reply was not a success.
	/// It zeroes the standing fields and writes fixed values into the account so the arena has
	/// something to display.
	/// </summary>
	void MakeArenaBattleDummy()
	{
		Point = 0;
		Rank = 0;
		RankPer = 0;
		WinCount= 0;
		LastRank= 0;
		LastPoint= 0;
		LastRankPer= 0;

		Singleton<AccountInfo>.instance.Account.ArenaRankGrade = 2;	// 중급자
		Singleton<AccountInfo>.instance.Account.ArenaPartyFormation= 0;
		Singleton<AccountInfo>.instance.Account.ArenaMax= 10;
		Singleton<AccountInfo>.instance.Account.ArenaCount= 10;
		Singleton<AccountInfo>.instance.Account.Arena_PassedTimeAfterUpdated = 0;
	}

	/// <summary>
	/// Shares Ack and its Reason mapping with Request. Only the packet type and the reply handler
	/// (AckRefreshList) differ.
	/// </summary>
	public bool RequestRefreshList(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;

		
		List<Parameter> ParamDataList = new List<Parameter>();
		
		ParamDataList.Add(new Parameter("packet_type", "196"));

		StartCoroutine(httpPost(ParamDataList, AckRefreshList));

		return true;
	}

	/// <summary>
	/// Any non-success code skips parsing, but Succeed is still invoked with the raw result. Ack
	/// must run first, because it is what fills ErrorCode and JsonData_Ack.
	/// </summary>
	private void AckArenaBattleEnter(bool bError, string result)
	{
		Ack(bError, result);

		if(ErrorCode != ErrorCode_Succeed)
		{
			if (PopupUI_Tutorial2.bStartingNow)
			{
				MakeArenaBattleDummy();
			}

			Succeed(result);
			return;
		}

		Point = JsonData_Ack["point"].AsInt;
		Rank = JsonData_Ack["rank"].AsInt;
		RankPer = JsonData_Ack["per"].AsInt;
		WinCount = JsonData_Ack["win"].AsInt;

		LastRank = JsonData_Ack["last_rank"].AsInt;
		LastPoint = JsonData_Ack["last_point"].AsInt;
		LastRankPer = JsonData_Ack["last_per"].AsInt;
		RefreshCount = JsonData_Ack["refresh_count"].AsInt;

		// Capped at 5, so a server value of 7 is stored as 5. WebProtocol_ArenaStart also resets
		// values of 6 or more to 0.
		Singleton<AccountInfo>.instance.Account.ArenaPartyFormation = Mathf.Min(JsonData_Ack["formation"].AsInt, 5);
		Singleton<AccountInfo>.instance.Account.ArenaCount = JsonData_Ack["count"].AsInt;
		Singleton<AccountInfo>.instance.Account.Arena_PassedTimeAfterUpdated = JsonData_Ack["key_time"].AsFloat;
		Singleton<AccountInfo>.instance.Account.ArenaRankGrade = (byte)JsonData_Ack["champions_grade"].AsInt;
		Singleton<AccountInfo>.instance.Account.ArenaMax = JsonData_Ack["max_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.ArenaSuccessiveCount = JsonData_Ack["successive_count"].AsInt;

		// Set before GetFighterList, which overwrites it whenever the opponent node is present.
		IsTestFightTime = true;

		// 상대 목록 얻어오기
		GetFighterList();
		
		// Only a successful enter updates RefreshTime; a list refresh leaves it unchanged.
		RefreshTime = Singleton<AccountInfo>.instance.serverTime;
		
		Succeed(result);
	}
	
	/// <summary>
	/// A refresh updates gold, the refresh count, the successive count and the opponent list. Point
	/// and rank fields keep their values from the last enter.
	/// </summary>
	private void AckRefreshList(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != ErrorCode_Succeed)
		{
			Succeed(result);
			return;
		}
        Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["refresh_gold"].Value;

		RefreshCount = JsonData_Ack["refresh_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.ArenaSuccessiveCount = JsonData_Ack["successive_count"].AsInt;
		
		// 상대 목록 얻어오기
		GetFighterList();
		
		Succeed(result);
	}
	
	void GetFighterList()
	{
		FighterList.Clear();
		
		JSONNode fighterList = JsonData_Ack["match_user_list"];
		if( fighterList != null )
		{
			// The array only grows. If an earlier reply held 5 opponents and this one holds 3, the
			// length stays 5 and BattleInfoCount becomes 3.
			if( BattleInfoList == null || BattleInfoList.Length < fighterList.Count )
				BattleInfoList = new UserBattleInfo[fighterList.Count];
			
			BattleInfoCount = fighterList.Count;
			
			for( int i=0; i < fighterList.Count; i++ )
			{
				JSONNode jsonData = fighterList[i];

				UserBattleInfo info = new UserBattleInfo();
				
				info.Level = jsonData["level"].AsInt;

				// The URL is decrypted only when url_show is positive; otherwise it is left empty.
				if( jsonData["url_show"].AsInt > 0 ) {
					info.URL = Utility.AES.AESDecrypt128(jsonData["url"].Value);
				}
				else
					info.URL = string.Empty;
				
				info.UID = jsonData["user_seq"].Value;
				info.NickName = jsonData["nickname"].Value;
				info.Point = jsonData["point"].AsInt;
				info.Rank = jsonData["rank"].AsInt;
				info.RankPer = jsonData["per"].AsInt;
				info.ArenaGrade = (byte)jsonData["grade"].AsInt;

				info.State = (UserBattleInfo.EState)jsonData["match_result"].AsInt;
				// Team scores are kept only for finished Win or Lose matches; every other state
				// stores 0 and 0.
				if (info.State == UserBattleInfo.EState.Win || info.State == UserBattleInfo.EState.Lose )
				{
					info.allyTeamScore = (byte)jsonData["ally_point"].AsInt;
					info.enemyTeamScore = (byte)jsonData["enemy_point"].AsInt;
                }
                else
                {
                    info.allyTeamScore = 0;
                    info.enemyTeamScore = 0;
                }

                BattleInfoList[i] = info;
            }
			
			if ( BattleInfoCount > 0 )
			{
				// Only the first BattleInfoCount entries are sorted, using UserBattleInfo's
				// default comparison, so stale entries past the count stay where they are.
				Array.Sort( BattleInfoList, 0, BattleInfoCount );
				
				// Compares up to the first four characters of the lowest-sorted UID with "test".
				if ( string.Compare( BattleInfoList[0].UID, 0, "test", 0, 4 ) == 0 )
					IsTestFightTime = true;
				else
					IsTestFightTime = false;
			}
			else
			{
				IsTestFightTime = false;
			}

			// In test time, every nickname is replaced by the localized format filled with that
			// opponent's grade, so grade 3 becomes the template with 3 inserted. The shared
			// stringBuilder is emptied before and after each use.
			if (IsTestFightTime && Localization.Exists("test_instructor")) {
				Utility.Game.stringBuilder.Length = 0; 
				for (int i = 0; i < BattleInfoCount; i++) {
					Utility.Game.stringBuilder.AppendFormat(Localization.Get("test_instructor"), BattleInfoList [i].ArenaGrade);
                    BattleInfoList[i].NickName = Utility.Game.stringBuilder.ToString();
                    Utility.Game.stringBuilder.Length = 0;
				}
			}
		}
	}

	/// <summary>
	/// UserBattleInfo is a value type, so the caller receives a copy. Null is returned when index
	/// is at or beyond BattleInfoCount.
	/// </summary>
	public UserBattleInfo? GetBattleUserInfo( int index )
	{
		if(index < BattleInfoCount)
			return BattleInfoList[index];

		return null;
	}
	
	/// <summary>
	/// Rebuilds the queue from opponents still in the Unknown state, skipping InUID. Inserting each
	/// one at the front reverses the order. For sorted entries A, B and C that are all Unknown, the
	/// list becomes [C, B, A], so A comes out first.
	/// </summary>
	public void UpdateNextBattleUserInfo( string InUID )
	{
		FighterList.Clear();

		for( int i=0; i < BattleInfoCount; i++ )
		{
			if( string.Compare( BattleInfoList[i].UID, InUID ) == 0 )
				continue;
			
			if( BattleInfoList[i].State == UserBattleInfo.EState.Unknown )
			{
				// 대기열의 앞쪽에 추가함 ( 리스트의 마지막 ID를 가져오기 때문에.... )
				FighterList.Insert( 0, BattleInfoList[i].UID );
			}
		}
	}

	/// <summary>
	/// Returns the last UID, or an empty string when the queue is empty.
	/// </summary>
	public string GetNextBattleUserInfo()
	{
		string UID = string.Empty;
		
		if( FighterList.Count > 0 )
		{
			UID = FighterList[FighterList.Count-1];
		}
		
		return UID;
	}
	
	/// <summary>
	/// Appends to the end, so this UID is the next one GetNextBattleUserInfo returns.
	/// </summary>
	public void AddNextBattleUserInfo( string InUID )
	{
		FighterList.Add( InUID );
	}
	
	/// <summary>
	/// Removes only the first matching UID; any duplicates stay in the queue.
	/// </summary>
	public void RemoveNextBattleUserInfo( string InUID )
	{
		for( int i=0; i < FighterList.Count; i++ )
		{
			if( string.Compare( FighterList[i], InUID ) == 0 )
			{
				FighterList.RemoveAt( i );
				break;
			}
		}
	}
}
