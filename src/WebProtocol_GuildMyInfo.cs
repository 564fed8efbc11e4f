/*
 * Reads the player's own guild (packet 98) into AccountInfo.Guild, collects the member IDs, then
 * hands them to WebProtocol_GuildMemberInfo to fill the member list. The caller's first callback
 * runs via Succeed as soon as the guild header is parsed, while userList is still empty; the
 * second callback is held in tmpSucceed and runs only after the member fetch ends, with its error
 * code. With no guild in the answer, the guild and account guild fields are reset instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonData = SimpleJSON.JSONNode;
using SimpleJSON;


// 길드 정보, 멤버 UID 정보들 가져오기
public class WebProtocol_GuildMyInfo : WebProtocol
{
	/// <summary>
	/// Holds the second callback of Request, which is run from AckFriendMember.
	/// </summary>
	OnAckDelegate tmpSucceed;

	// 멤버정보들 임시 저장하기.
	List<string> UserSeqList = new List<string>();

	public WebProtocol_GuildMyInfo() : base()
	{
		fWaitingIndicatorDelayTime = 0.0f;
	}

	protected override void Reset()
	{
		UserSeqList.Clear();

		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// The base gets no failure callback; the second callback is kept in tmpSucceed instead.
		if( !base.Request( InOnSucceed, null ) )
		{
			return false;
		}

		tmpSucceed = InOnFailed;

		#region 보내는 인자
		List<Parameter> args = new List<Parameter>();
		args.Add(new Parameter("packet_type", "98"));
		#endregion

		StartCoroutine(httpPost(args, AckMyGuildInfo));

		return true;
	}

	void AckMyGuildInfo( bool bError, string result )
	{
		Ack( bError, result );

		// 상위클래스에서 실패 핸들링하므로, 실패엔 리턴.
		if ( ErrorCode != ErrorNone ) {
			return;
		}


		GuildInfo myGuildInfo = Singleton<AccountInfo>.instance.Guild;

		// 일단 길드 멤버 리스트를 비워두고 채운다.
		myGuildInfo.userList.Clear();


		JsonData guildData = JsonData_Ack["guild_info"];
		// An empty guild_info means the player has no guild; only the first entry is read.
		if( guildData.Count > 0 )
		{
			Singleton<AccountInfo>.instance.RefreshGuildInfoTime = DateTime.Now;

			JsonData data = guildData[0];

			if (Launch.LaunchConfig.IsWorldVersion())
			{
				myGuildInfo.UID = data["guild_seq"].Value;
			}
			else
			{
				myGuildInfo.UID = data["uid"].Value;
			}
			
			myGuildInfo.Name = data["guildname"].Value;
			myGuildInfo.MarkIcon = data["guildmark"].Value;
			myGuildInfo.HeartCount = data["guildheart"].AsInt;
			myGuildInfo.Notice = data["guildmessage"].Value;

			myGuildInfo.gtdPoint = 0;
			myGuildInfo.trophy1 = data["trophy1"].AsInt;
			myGuildInfo.trophy2 = data["trophy2"].AsInt;
			myGuildInfo.trophy3 = data["trophy3"].AsInt;
			myGuildInfo.trophy4 = data["trophy4"].AsInt;
			myGuildInfo.trophy5 = data["trophy5"].AsInt;
			myGuildInfo.trophy6 = data["trophy6"].AsInt;
			
			myGuildInfo.Grade = data["guildgrade"].AsInt;
			myGuildInfo.Ranking = data["guildranking"].AsInt;
			myGuildInfo.GuildMaxUserCount = data["max_member"].AsInt;
			myGuildInfo.GuildRaidMaxJoinCount = data["max_guild_raid_count"].AsInt;
			// Only the value 1 turns auto-join on.
			myGuildInfo.AutoJoinFlag = ( data["is_auto"].AsInt == 1 ? true : false );		// 자동가입을 설정

			myGuildInfo.LandNumber = (byte)data["no_territory"].AsInt;						// 대표 점령지 번호
			myGuildInfo.LastLandNumber = (byte)data["last_no_territory"].AsInt;				// 마지막 점령지 번호
			// A missing or unparseable time falls back to Utility.Game.DEFAULT_DATE_TIME.
			if( !DateTime.TryParse( data["territory_select_time"].Value, out myGuildInfo.SelectedLandJoinDate ) )	// 점령 선택 한 시간
			{
				myGuildInfo.SelectedLandJoinDate = Utility.Game.DEFAULT_DATE_TIME;
			}
			myGuildInfo.BoardNotice = data["board_message"].Value;							// 상시 공지사항

			Singleton<AccountInfo>.instance.Account.Guild_ID = myGuildInfo.UID;

			JsonData members = JsonData_Ack["enter_guild"];
			for( int i = 0; i < members.Count; ++i )
			{
				// 멤버UID 따로 모으기.
				if (Launch.LaunchConfig.IsWorldVersion())
				{
					UserSeqList.Add( members[i]["user_seq"].Value );
				}
				else
				{
					UserSeqList.Add( members[i]["memberaccountid"].Value );
				}
			}
			
			// Succeed runs before the member fetch, so callers see header data with an empty
			// userList; members arrive later.
			Succeed( result );

			myGuildInfo.userList.Clear();

			
			
			// If the member protocol can't be obtained, no fetch happens and AckFriendMember never
			// runs for this request.
			WebProtocol_GuildMemberInfo getProtocol = (WebProtocol_GuildMemberInfo)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_GuildMemberInfo ) );
			if( getProtocol != null )
			{
				getProtocol.RefGInfo = myGuildInfo;
				// Passes the same list object, so clearing MemberSeqs there also empties
				// UserSeqList here.
				getProtocol.MemberSeqs = UserSeqList;
				// AckFriendMember is passed as both the success and failure callback.
				getProtocol.Request( AckFriendMember, AckFriendMember );
			}
		}
		else
		{
			// 길드 정보 초기화.
			InitGuildInfo();

			Succeed( result );
		}
	}

	/// <summary>
	/// Final step of the chain: clears the collected IDs, closes the waiting indicator, marks this
	/// protocol idle, then forwards the member fetch's error code to the held callback.
	/// </summary>
	void AckFriendMember( int iErrorCode )
	{
			// 패킷 종료에 따른 웨이팅 인디 날림, 함수 종료를 상위 리스폰스가 함.
			UserSeqList.Clear();
			Singleton_PrefabUI<WaitingIndicator>.instance.Close();
			
			// 내부 변수 초기화.
			this.enabled = false;
			bIsRequesting = false;

		if( tmpSucceed != null )
		{
			tmpSucceed( iErrorCode );
		}
	}

	/// <summary>
	/// Puts the account and guild into a no-guild state, with Guild_ID set to "0" as after leaving
	/// a guild.
	/// </summary>
	private void InitGuildInfo()
	{
		Singleton<AccountInfo>.instance.Account.Guild_ID = "0";
		Singleton<AccountInfo>.instance.Account.Guild_MyGrade= GuildUserInfo.EGrade.Normal;
		Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore = string.Empty;

		GuildInfo myGuildInfo = Singleton<AccountInfo>.instance.Guild;
		
		myGuildInfo.userList.Clear();

		myGuildInfo.UID = string.Empty;
		myGuildInfo.Name = string.Empty;
		myGuildInfo.MarkIcon = string.Empty;
		myGuildInfo.HeartCount = 0;
		myGuildInfo.Notice = string.Empty;
		myGuildInfo.gtdPoint = 0;
			
		myGuildInfo.trophy1 = 0;
		myGuildInfo.trophy2 = 0;
		myGuildInfo.trophy3 = 0;
		myGuildInfo.trophy4 = 0;
		myGuildInfo.trophy5 = 0;
		myGuildInfo.trophy6 = 0;
			
		myGuildInfo.Grade = 0;
		myGuildInfo.Ranking = 0;
	}
}
