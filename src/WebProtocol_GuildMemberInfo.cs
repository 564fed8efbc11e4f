/*
 * Fetches full details for the guild members listed in MemberSeqs, posting one request per batch
 * of up to 30 IDs and posting the next batch from each answer. StartCount marks where the next
 * batch starts and is moved forward before each post. Each answer is parsed into
 * RefGInfo.userList, and the chain ends once StartCount reaches the list length.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using SimpleJSON;

// 길드멤버 정보 가져오기

public class WebProtocol_GuildMemberInfo : WebProtocol
{
	// 멤버정보 끝까지 가져오려면 3번 호출해야되서 시작 인덱스가 0 -> 30 -> 60으로 갱신된다.
	int StartCount;

	/// <summary>
	/// Receives the parsed members; its UID is sent as guild_seq, so it must be set before Request.
	/// </summary>
	public GuildInfo RefGInfo;
	// 한번에 30명 정보를 가져오므로...
	int GetLength = 30;
	/// <summary>
	/// Cleared when the chain ends or fails; a caller passing its own list gets that same list
	/// emptied.
	/// </summary>
	public List<string> MemberSeqs = new List<string>();

	public WebProtocol_GuildMemberInfo() : base()
	{
		fWaitingIndicatorDelayTime = 0.0f;
	}

	protected override void Reset()
	{
		base.Reset();


		StartCount = 0;
	}

	public override bool Request ( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )
		{
			return false;
		}

		RecursiveGetMemberInfo();

		return true;
	}
	void RecursiveGetMemberInfo()
	{
		List<Parameter> args = new List<Parameter>();

		args.Add( new Parameter("guild_seq", RefGInfo.UID) );
		args.Add( new Parameter("packet_type", "106") );
		
		List<string> tmpMembers = new List<string>();
		bool bEnd = false;
		// Takes up to 30 IDs starting at StartCount; with 70 IDs the batches cover 0–29, 30–59 and
		// 60–69.
		for( int i = StartCount; i < StartCount + GetLength; ++i )
		{
			if( i >= MemberSeqs.Count )
			{
				bEnd = true;
				break;
			}

			tmpMembers.Add( MemberSeqs[i] );
		}

		if (bEnd)
		{
			// Running out early pins StartCount to the list length, which is what makes the answer
			// handler stop.
			StartCount = MemberSeqs.Count;
		}
		else
		{
			// A full batch moves on by 30; with exactly 60 IDs this gives 60, and 60 >= 60 still
			// ends the chain.
			StartCount = StartCount + GetLength;
		}

		for( int i = 0; i < tmpMembers.Count; ++i )
		{
			if( string.IsNullOrEmpty( tmpMembers[i] ) )
			{
				continue;
			}

			// Keys run member1 to member30 within each batch; an empty ID is skipped but keeps its
			// number, leaving a gap.
			args.Add( new Parameter( string.Format( "member{0}", i + 1 ), tmpMembers[i] ) );
		}

		// An empty MemberSeqs still posts one request with no member keys; its answer ends the
		// chain since 0 >= 0.
		StartCoroutine( httpPost( args, AckMyGuildMemeberInfo ) );
	}

	private void AckMyGuildMemeberInfo( bool bError, string result )
	{
		Ack( bError, result );

		// On an error the remaining batches are dropped and Succeed is not called.
		if ( ErrorCode != WebProtocol.ErrorNone ) {
			MemberSeqs.Clear();

			Singleton_PrefabUI<WaitingIndicator>.instance.Close();

			// 내부 변수 초기화.
			this.enabled = false;
			bIsRequesting = false;
			
			return;
		} else {
			SimpleJSON.JSONNode memberDatas = JsonData_Ack["members"];
			for( int i = 0; i < memberDatas.Count; ++i )
			{
				SimpleJSON.JSONNode data = memberDatas[i];

				GuildUserInfo newGuildUser = new GuildUserInfo();
				newGuildUser.GiveHeartCount = data["heartdonation"].AsInt;
				newGuildUser.LastConnectTime = data["lastjoin"].Value;

				string strGTDPoint = data["gtdpoint"].Value;
				if( string.IsNullOrEmpty( strGTDPoint ) )
				{
					newGuildUser.GtdPoint = 0;
				}
				else
				{
					int iGTDPoint = 0;
					// A decimal string such as "12.6" is rounded to 13; text that is neither form
					// makes float.Parse throw.
					if( int.TryParse( strGTDPoint, out iGTDPoint ) )
					{
						newGuildUser.GtdPoint = iGTDPoint;
					}
					else
					{
						newGuildUser.GtdPoint = Mathf.RoundToInt(float.Parse( strGTDPoint ));
					}
				}

				newGuildUser.GuildGrade = (GuildUserInfo.EGrade) data["membergrade"].AsInt;
				newGuildUser.GuildRaidJoinCount = data["guild_tower_count"].AsInt;
				

				if ( newGuildUser.fInfo == null ) {
					newGuildUser.fInfo = new FriendInfo();
				}
				newGuildUser.fInfo.HeroUID = data["hero_share_seq"].Value;

				if (Launch.LaunchConfig.IsWorldVersion())
				{
					newGuildUser.fInfo.UID = data["user_seq"].Value;
					newGuildUser.fInfo.NickName = data["nickname"].Value;
					newGuildUser.fInfo.Level = data["level"].AsInt;
				}
				else
				{
					newGuildUser.fInfo.UID = data["memberaccountid"].Value;
					newGuildUser.fInfo.NickName = data["membername"].Value;
					newGuildUser.fInfo.Level = data["memberlevel"].AsInt;
				}
				
				newGuildUser.fInfo.HeroResIdx = data["hero_index"].AsInt;
				newGuildUser.fInfo.HeroGrade = data["hero_grade"].AsInt;
				newGuildUser.fInfo.HeroLevel = data["hero_level"].AsInt;
				newGuildUser.fInfo.HeroEnchant = data["hero_enchant"].AsInt;
				newGuildUser.fInfo.Type = FriendInfo.FriendType.Guild;
				
				newGuildUser.fInfo.LastStoryTakeTime = data["last_story_time"].Value;
				newGuildUser.fInfo.LastTowerTakeTime = data["last_tower_time"].Value;
				newGuildUser.fInfo.LastRelicTakeTime = data["last_relic_time"].Value;
				newGuildUser.fInfo.ArenaRank = (byte)data["champions_grade"].AsInt;
                newGuildUser.fInfo.HeroTranscend = data["transcend"].AsInt;
                newGuildUser.fInfo.HeroMedicineUseAtk = data["medicine_attack_use"].AsInt;
                newGuildUser.fInfo.HeroMedicineUseDef = data["medicine_defense_use"].AsInt;
                newGuildUser.fInfo.HeroMedicineUseHp = data["medicine_hp_use"].AsInt;

				// Keyed by member ID, so a repeated ID replaces the earlier entry.
				if( RefGInfo.userList.ContainsKey( newGuildUser.fInfo.UID ) )
				{
					RefGInfo.userList[ newGuildUser.fInfo.UID ] = newGuildUser;
				}
				else
				{
					RefGInfo.userList.Add( newGuildUser.fInfo.UID, newGuildUser );	
				}
				
				// 자신의 길드UID 확인
				if ( newGuildUser.fInfo.UID == Singleton<AccountInfo>.instance.Account.UID ) {
					Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = data["heartdonation"].Value;
					Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore = data["gtdpoint"].Value;
					Singleton<AccountInfo>.instance.Account.Guild_MyGrade = (GuildUserInfo.EGrade) data["membergrade"].AsInt;
					Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart = data["guild_sub_heart_cool_time"].Value;
					Singleton<AccountInfo>.instance.Account.Guild_GiveHeartType = data["donation_type"].AsInt;
				}
			}
		}

		// If IDs remain, the next batch is posted from here.
		if( StartCount >= MemberSeqs.Count )
		{
			MemberSeqs.Clear();

			Succeed( result );
			
			Singleton_PrefabUI< WaitingIndicator >.instance.Close();
			
			// 내부 변수 초기화.
			this.enabled = false;
			bIsRequesting = false;
		}
		else
		{
			RecursiveGetMemberInfo();
		}
	}
}
