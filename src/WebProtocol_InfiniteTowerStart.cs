/*
 * Starts an 무한의 탑 run and gathers which other players have cleared which floors. Request posts
 * only packet type 79. The overridden Ack maps code 1118 to a key-failure popup that Completed
 * shows. On success AckInfiniteTowerEnter stores the player's floor. It then merges the kakao,
 * friend and guild stage lists into fInfos, skipping the player's own UID.
 */
using UnityEngine;
using System.Collections.Generic;


public class Webprotocol_InfiniteTowerStart : WebProtocol 
{
	/// <summary>
	/// Only KeyFailed is produced by Ack, and only for code 1118.
	/// </summary>
	private enum FailedReason
	{
		None								= 0,
		KeyFailed							= 1,		// 1118
	}
	
	private FailedReason Reason;
	
	/// <summary>
	/// Maps a cleared floor, which is the reported stage minus one, to the user sequences of the
	/// players on it.
	/// </summary>
	public Dictionary<int, List<string>> fInfos = new Dictionary<int, List<string>>();
	
	// 생성자.
	public Webprotocol_InfiniteTowerStart()
	{
		fWaitingIndicatorDelayTime = 0.0f;
	}
	
	protected override void Reset() 
	{
		base.Reset();
		// Clearing on Reset keeps entries from an earlier start out of this run.
		fInfos.Clear();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		
		switch(Reason)
		{
		case FailedReason.KeyFailed:	// ErrorCode = 1118
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorKeyFailed"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			break;
		}
	}	
	
	/// <summary>
	/// Code 0 returns 0, code 1118 sets KeyFailed and returns ErrorCode_HandledException, and any
	/// other code calls Failed and returns the raw code.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		Reason = FailedReason.None;
		if(bError) {	
			ErrorCode = ErrorCode_CannotConnect;
			// 전송 실패는 persistent connection이 자연히 끊어지는 현상으로 간주한다.
			// 게임 서버로의 재접속이 필요
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		switch (ErrorCode) 
		{
		case 0: Reason = FailedReason.None;						break;
		case 1118: Reason = FailedReason.KeyFailed;				break;
		
		// error
		default: Failed(ErrorCode.ToString());	return ErrorCode;
		}
		
		if(ErrorCode != 0)
			ErrorCode = ErrorCode_HandledException;
		return ErrorCode;
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// 패킷 송신 전 처리
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;
		
		// 보낼 인자 처리
		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("packet_type", "79"));
		StartCoroutine(httpPost(parameters, AckInfiniteTowerEnter));
		return true;
	}
	
	/**
	* 무한의 탑 시작
	*/
	private void AckInfiniteTowerEnter(bool bError, string result)
	{
		// Handled errors (1118) finish through Succeed without touching fInfos or the floor.
		Ack(bError, result);
        
		// 에러처리
		if(ErrorCode != 0) { Succeed(result); return; }
		
		// data set
		Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor = JsonData_Ack["user_stage"].AsInt;
		
		// kakao friends
		SimpleJSON.JSONNode kakaoFriendStageList = JsonData_Ack["kakao_stage"];
		// Kakao entries are added without a duplicate check, so one user listed twice on a floor
		// appears twice.
		for (int i = 0; i < kakaoFriendStageList.Count; ++i)
		{
			SimpleJSON.JSONNode floorUserSeq = kakaoFriendStageList[i];
			
			// A player reported at infinite_tower_stage 5 is filed under floor 4.
			int clearFloor = floorUserSeq["infinite_tower_stage"].AsInt - 1;
			string userSeq = floorUserSeq["user_seq"].Value;
			
			if (userSeq == Singleton<AccountInfo>.instance.Account.UID)
				continue;
			
			if (fInfos.ContainsKey(clearFloor))
			{
				fInfos[clearFloor].Add(userSeq);
			}
			else
			{
				fInfos.Add(clearFloor, new List<string>());
				fInfos[clearFloor].Add(userSeq);
			}
		}
		
		// game friends
		SimpleJSON.JSONNode gameFriendStageList = JsonData_Ack["friend_stage"];
		for (int i = 0; i < gameFriendStageList.Count; ++i)
		{
			SimpleJSON.JSONNode floorUserSeq = gameFriendStageList[i];
			
			int clearFloor = floorUserSeq["infinite_tower_stage"].AsInt - 1;
			string userSeq = floorUserSeq["user_seq"].Value;
			
			if (userSeq == Singleton<AccountInfo>.instance.Account.UID)
				continue;
			
			// Friend entries are checked by a linear scan, so a user already filed on the same
			// floor from the kakao list is not added again.
			if (fInfos.ContainsKey(clearFloor))
			{
				// duplicated user check
				bool bContain = false;
				for (int j = 0; j < fInfos[clearFloor].Count; ++j)
				{
					if (fInfos[clearFloor][j] == userSeq)
					{
						bContain = true;
						break;
					}
				}
				
				if (!bContain)
				{
					fInfos[clearFloor].Add(userSeq);
				}
			}
			else
			{
				fInfos.Add(clearFloor, new List<string>());
				fInfos[clearFloor].Add(userSeq);
			}
		}
		
		// line members
		SimpleJSON.JSONNode lineMembertStageList = JsonData_Ack["guild_stage"];
		for (int i = 0; i < lineMembertStageList.Count; ++i)
		{
			SimpleJSON.JSONNode floorUserSeq = lineMembertStageList[i];
			
			// The guild list skips the player before computing the floor; the result matches the
			// other two loops.
			if (Singleton<AccountInfo>.instance.Account.UID == floorUserSeq["user_seq"].Value)	// user self
				continue;
			
			int clearFloor = floorUserSeq["infinite_tower_stage"].AsInt - 1;
			string userSeq = floorUserSeq["user_seq"].Value;
			
			if (fInfos.ContainsKey(clearFloor))
			{
				// duplicated user check
				bool bContain = false;
				for (int j = 0; j < fInfos[clearFloor].Count; ++j)
				{
					if (fInfos[clearFloor][j] == userSeq)
					{
						bContain = true;
						break;
					}
				}
				
				if (!bContain)
				{
					fInfos[clearFloor].Add(userSeq);
				}
			}
			else
			{
				fInfos.Add(clearFloor, new List<string>());
				fInfos[clearFloor].Add(userSeq);
			}
		}
		
		// fInfos now holds the merged lists for the caller to read after Succeed.
		Succeed(result);
	}
}
