/*
 * Drives one row in the friend, mentee and applicant lists. InitUI runs once and caches child
 * widgets according to the row's UIType. SetData then fills the name, hero icon, rank grade and
 * elapsed-time text from either a FriendInfo or a MenteeInfo. Each button handler confirms through
 * PopupMessageBox where needed, then sends a web protocol request. The ack callbacks notify
 * ParentUI by SendMessage method name and usually deactivate the row. uiType decides whether
 * handlers act on fInfo or menteeInfo, so the SetData overload that is used has to match the type
 * passed to InitUI.
 */
using UnityEngine;
using System.Text;
using System;


public class UIFriendInfo : MonoBehaviour
{
	public enum UIType
	{
		None = 0,
		Game = 1,
		Kakao = 2,
		WaitList = 3,
		RecomendList = 4,
		FriendRecomend = 5,
		MenteeList = 6,
		ApplicantList = 7
	}

	/// <summary>
	/// Fixed by the first InitUI call; it selects the widgets that are looked up and the data that
	/// the handlers send.
	/// </summary>
	UIType uiType;
	/// <summary>
	/// Only the one filled by the matching SetData overload is set; handlers pick between them by
	/// uiType.
	/// </summary>
	FriendInfo fInfo;
	MenteeInfo menteeInfo;

	UISprite SpHeroIcon;
	UILabel LbName;
	UILabel LbTimer;
	UIButton BtHeartSend;
	UILabel LbHeartSend;
	UIButton BtFriendBattle;
	UILabel LbFriendBattle;
	
	UISprite SpRankGrade;
	GameObject BtRemoveFriend;
	UIButton BtSendHeartChkBox;

	GameObject ParentUI;

	Transform Buttons;

	/// <summary>
	/// Private builder for this row, emptied before and after each use.
	/// </summary>
	StringBuilder sb = new StringBuilder();
	/// <summary>
	/// Once set, later InitUI calls return at once, so their type and parent are ignored.
	/// </summary>
	bool bInit = false;
	/// <summary>
	/// Button-group offset for friends whose Type is not Game.
	/// </summary>
	Vector3 vKakaoPos = new Vector3( 63f, 0f, 0f);

	/// <summary>
	/// Must be called before SetData, which uses the cached references.
	/// </summary>
	public void InitUI( UIType type = UIType.None, GameObject InParentUI = null )
	{
		if( bInit )
			return;

		uiType = type;
		ParentUI = InParentUI;

		SpHeroIcon = this.transform.FindChild("SP_SharedHero").GetComponent<UISprite>();
		LbName = this.transform.FindChild("LBFriendName").GetComponent<UILabel>();

		// The rank grade and timer are optional; when they are missing the fields stay null and
		// the code that uses them skips them.
		Transform RankGrade = this.transform.FindChild("SpRankGrade");
		if( RankGrade != null )
			SpRankGrade = RankGrade.GetComponent<UISprite>();

		Transform LastTime = this.transform.FindChild("LBFriendTimer");
		if( LastTime != null )
			LbTimer = LastTime.GetComponent<UILabel>();

		// Game and Kakao rows require the Buttons group, the delete button and the heart checkbox.
		// MenteeList rows look up only an optional heart button.
		if( uiType == UIType.Game || uiType == UIType.Kakao )
		{
			Buttons = this.transform.FindChild("Buttons");
			BtHeartSend = Buttons.FindChild("BT_GiveFriendHeart").GetComponent<UIButton>();
			LbHeartSend = Buttons.FindChild("LbGiveFriendHeart").GetComponent<UILabel>();

			BtFriendBattle = Buttons.FindChild("BT_FriendBattle").GetComponent<UIButton>(); 
			LbFriendBattle = Buttons.FindChild("BT_FriendBattle/LbFriendBattle").GetComponent<UILabel>();

			BtRemoveFriend = this.transform.FindChild("BT_DeleteFriend").gameObject;
			BtSendHeartChkBox = this.transform.FindChild("BT_SendHeartChkBox").GetComponent<UIButton>();
		}
		else if( uiType == UIType.MenteeList )
		{
			Transform BtSendHeart = this.transform.FindChild("BT_SendHeart");
			if( BtSendHeart != null )
				BtHeartSend = BtSendHeart.GetComponent<UIButton>();
		}

		bInit = true;
	}

	public string GetNickName()
	{ 
		// Valid only after SetData(FriendInfo).
		return fInfo.NickName;
	}

	public void SetData( FriendInfo InInfo )
	{
		fInfo = InInfo;

		// The friend's last heart-to-send time is shown as the heart-receive part of the timer
		// text.
		SetLastLoginNRecvTime( fInfo.LastLoginTime, fInfo.LastHeartToSendTime );
		
		SetHeroFace( fInfo.HeroResIdx );

		// Game friends keep the button group at zero and show the delete button. Other friend
		// types shift the buttons by vKakaoPos, hide delete, and may prefix the Facebook name.
		if( fInfo.Type == FriendInfo.EType.Game)
		{
			if( Buttons != null )
				Buttons.transform.localPosition = Vector3.zero;

			if( BtRemoveFriend != null && BtRemoveFriend.activeSelf == false )
				BtRemoveFriend.SetActive(true);


			sb.Length = 0;
			sb.AppendFormat(Localization.Get("FriendDisplay"), fInfo.Level, fInfo.NickName);
			LbName.text = sb.ToString();
			sb.Length = 0;
		}
		else
		{
			if( Buttons != null )
				Buttons.transform.localPosition = vKakaoPos;

			if( BtRemoveFriend != null && BtRemoveFriend.activeSelf == true )
				BtRemoveFriend.SetActive(false);

			sb.Length = 0;
			if( FacebookHandler.IsUsable )
			{
				string sFName = Singleton<FacebookHandler>.instance.GetFacebookFriendName( fInfo.TypeUserID );
				// The name and the " - " separator are added only when FacebookHandler is usable
				// and returns a non-empty name.
				if( string.IsNullOrEmpty( sFName ) == false )
				{
					sb.Append( sFName );
					sb.Append(" - ");
				}
			}
			sb.AppendFormat(Localization.Get("FriendDisplay"), fInfo.Level, fInfo.NickName);
			LbName.text = sb.ToString();
			sb.Length = 0;
		}

		if( SpRankGrade != null )
			SpRankGrade.spriteName = Utility.Game.GetSpArenaRankGrade( fInfo.ArenaRank );
	}

	public void SetData( MenteeInfo InInfo )
	{
		menteeInfo = InInfo;

		// No heart time is passed, so the timer shows only the last-login part.
		SetLastLoginNRecvTime( menteeInfo.LastLoginTime );

		if( Buttons != null )
			Buttons.transform.localPosition = Vector3.zero;

		if( BtRemoveFriend != null && BtRemoveFriend.activeSelf == false )
			BtRemoveFriend.SetActive(true);

		SetHeroFace( menteeInfo.HeroResIdx );

		SetUserInfo( menteeInfo.Level, menteeInfo.NickName );
	}

	/// <summary>
	/// 마지막 접속시간과 하트 받기 시간을 표시해준다.
	/// </summary>
	/// <param name="InLastLoginTime"></param>
	/// <param name="InLastHeartRecvTime"></param>
	void SetLastLoginNRecvTime( string InLastLoginTime, string InLastHeartRecvTime = null )
	{
		sb.Length = 0;

		DateTime dtLogin;
		TimeSpan tSpan;
		
		if( uiType == UIType.Game || uiType == UIType.Kakao )
		{
			if( InLastHeartRecvTime != null )
			{
				if( DateTime.TryParse( InLastHeartRecvTime, out dtLogin ) )
				{
					// A time that Utility.Game.IsCheckDefaultTime accepts gets the
					// FriendHeartRecvTimerX text instead of an elapsed time.
					if( Utility.Game.IsCheckDefaultTime( ref dtLogin ) )
					{
						sb.AppendFormat(Localization.Get("FriendHeartRecvTimerX"));
					}
					else
					{	
						tSpan = Singleton<AccountInfo>.instance.serverTime.Subtract( dtLogin );
						// Elapsed time is measured from the account's server time. At one day or
						// more it shows days and hours, capped at 99 and 0; for example, 3 days 5
						// hours passes 3 and 5. Under a day it shows hours and minutes.
						if( tSpan.Days >= 1 )
						{
							if( tSpan.Days >= 99 )
								sb.AppendFormat(Localization.Get("FriendHeartRecvTimer1"), 99, 0);
							else
								sb.AppendFormat(Localization.Get("FriendHeartRecvTimer1"), tSpan.Days, tSpan.Hours);
						}
						else
						{
							sb.AppendFormat(Localization.Get("FriendHeartRecvTimer2"), tSpan.Hours, tSpan.Minutes);
						}
					}
				}
				else
				{
					// A heart time that cannot be parsed is shown as 0 hours 0 minutes.
					sb.AppendFormat(Localization.Get("FriendHeartRecvTimer2"), 0, 0);
				}	

				sb.Append(", ");
			}
		}
	
		// The login part follows the same rules with the FriendTimer texts, so 150 days shows 99
		// and 0.
		if( DateTime.TryParse( InLastLoginTime, out dtLogin ) )
		{
			tSpan = Singleton<AccountInfo>.instance.serverTime.Subtract( dtLogin );
			if( tSpan.Days >= 1 )
			{
				if( tSpan.Days >= 99 )
					sb.AppendFormat(Localization.Get("FriendTimer1"), 99, 0);
				else
					sb.AppendFormat(Localization.Get("FriendTimer1"), tSpan.Days, tSpan.Hours);
			}
			else
			{
				sb.AppendFormat(Localization.Get("FriendTimer2"), tSpan.Hours, tSpan.Minutes);
			}
		}
		else
		{
			sb.AppendFormat(Localization.Get("FriendTimer2"), 0, 0);
		}	

		// The text is built even when the row has no timer label.
		if( LbTimer != null )
			LbTimer.text = sb.ToString();

		sb.Length = 0;
	}

	void SetHeroFace( int InHeroResIndex )
	{
		// An unknown hero index clears the icon instead of keeping the previous one.
		ResCreature tRes = ResouceManager.instance.GetRes( InHeroResIndex );
		if( tRes != null)
			SpHeroIcon.spriteName = tRes.IconName;
		else
			SpHeroIcon.spriteName = string.Empty;
	}

	void SetUserInfo( int InLevel, string InNickName )
	{
		sb.Length = 0;
		sb.AppendFormat( Localization.Get("FriendDisplay"), InLevel, InNickName );
		LbName.text = sb.ToString();
		sb.Length = 0;
	}

	/// <summary>
	/// MenteeList rows only toggle the heart button. Other rows also replace both button labels
	/// with the cooldown text and lock the battle button and checkbox, so they need the widgets
	/// cached for Game and Kakao.
	/// </summary>
	public void SetHeartCool( bool bExistCool, string CoolTime )
	{
		if( uiType == UIType.MenteeList )
		{
			if( bExistCool )
			{
				BtHeartSend.isEnabled = false;
			}
			else
			{
				BtHeartSend.isEnabled = true;
			}
		}
		else
		{
			if( bExistCool )
			{
				LbHeartSend.text = CoolTime;
				LbFriendBattle.text = CoolTime;
				sb.Length = 0;
				BtHeartSend.isEnabled = false;
				BtFriendBattle.isEnabled = false;

				if( BtSendHeartChkBox != null )
					BtSendHeartChkBox.isEnabled = false;
			}
			else
			{
				LbHeartSend.text = Localization.Get("FriendSend");
				LbFriendBattle.text = Localization.Get("FriendBattleTitle");
				BtHeartSend.isEnabled = true;
				BtFriendBattle.isEnabled = true;

				if( BtSendHeartChkBox != null )
					BtSendHeartChkBox.isEnabled = true;
			}
		}
	}

	#region 하트 보내기
	/// <summary>
	/// 하트전송 OnClicked이벤트
	/// </summary>
	public void OnClickSendHeart()
	{
		// fInfo takes precedence; if neither info is set, fmt stays empty and no popup opens.
		string fmt = string.Empty;
		if( fInfo != null )
			fmt = string.Format(Localization.Get("DoSendHeart"), fInfo.NickName);
		else if( menteeInfo != null )
			fmt = string.Format(Localization.Get("DoSendHeart"), menteeInfo.NickName);

		if( string.IsNullOrEmpty( fmt ) == false )
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, fmt, new ResultDelegate(MessageBoxCallback_SendHeart), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}

	/// <summary>
	/// 하트전송 OnClicked이벤트
	/// Call back from Warning MessageBox
	/// </summary>
	/// <param name="bResult"></param>
	private void MessageBoxCallback_SendHeart(bool bResult)
	{
		// Runs only on confirm. The same AckSendHeart handles both success and failure, and it
		// checks the error code itself.
		if (bResult)
		{
			WebProtocol_FriendSendHeart Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendSendHeart)) as WebProtocol_FriendSendHeart;
			if( Protocol != null )
			{
				if( uiType == UIType.MenteeList )
					Protocol.AddData( menteeInfo );
				else
					Protocol.AddData( fInfo );
				Protocol.Request(new OnAckDelegate(AckSendHeart), new OnAckDelegate(AckSendHeart));
			}
		}
	}

	/// <summary>
	/// 하트 보내기 패킷 콜백
	/// </summary>
	/// <param name="iErrorCode"></param>
	private void AckSendHeart(int iErrorCode)
	{
		// Only error code 0 with a parent makes the parent refresh the cooldown for this row.
		if (iErrorCode == 0 && ParentUI != null )
		{
			if( uiType == UIType.Game || uiType == UIType.Kakao || uiType == UIType.MenteeList )
				ParentUI.SendMessage("NotifyUpdateCoolTime", this.gameObject);
		}
	}

	#endregion

	#region 하트 보내기 기능 ON OFF
	/// <summary>
	/// 하트보내기 ON OFF UI에서 상대방은 거래시 건너갈때 해당 메시지를 받아야 모든 인스턴스의 데이터가 변경되어 UI 업데이트가 되기 때문에 SendMessage 사용
	/// </summary>
	public void OnClickSendHeartOnOff()
	{
		if( uiType == UIType.Game || uiType == UIType.Kakao )
		{
			// The toggle only has an effect for friends that allow hearts, and the parent performs
			// the change through SendHeartOnOff.
			if( fInfo.IsAllowSendHeart == true )
				if( ParentUI != null )
					ParentUI.SendMessage("SendHeartOnOff", this.gameObject );
		}
	}
	
	/// <summary>
	/// 버튼 이미지 교체
	/// </summary>
	/// <param name="InChkState"></param>
	public void SetSendHeartCheckBox( bool InChkState )
	{
		// The checkbox state is stored only as the sprite name, and IsChkSendHeart reads it back
		// from there.
		if( InChkState )
			BtSendHeartChkBox.normalSprite = "check";
		else
			BtSendHeartChkBox.normalSprite = "checkpanel";
	}

	public bool IsChkSendHeart()
	{
		// True only when the friend allows hearts and the sprite is exactly "check".
		if( fInfo.IsAllowSendHeart )
		{
			if( BtSendHeartChkBox.normalSprite.CompareTo("check") == 0 )
				return true;
			return false;
		}
		return false;
	}

	#endregion
	
	#region 친선전

	/// <summary>
	/// 친선전시작 클릭이벤트
	/// </summary>
	public void OnClickFriendBattleReady()
	{
		// With 50 or more keys, the player must confirm a warning first; with 49, the battle popup
		// opens directly.
		if( Singleton<AccountInfo>.instance.Account.FriendBattleKey >= 50 )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, Localization.Get("BattleFriendKeyMax"), new ResultDelegate(MessageBoxCallback_FriendBattleReady), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else
		{
			MessageBoxCallback_FriendBattleReady( true );
		}
	}

	/// <summary>
	/// 친선전시작 클릭이벤트 Call back from Warning MessageBox
	/// </summary>
	/// <param name="bResult"></param>
	public void MessageBoxCallback_FriendBattleReady( bool bResult )
	{
		if(bResult)
		{
			Singleton_PrefabUI<PopupMessageBox_FriendBattle>.instance.OpenMessageBox( fInfo, new ResultDelegate(PopupMessageBox_FriendBattleStart) );
		}
	}

	private void PopupMessageBox_FriendBattleStart(bool bResult)
	{
		// Sets the static FriendMngUI.iTabFriend to 2 after a confirmed battle from a Kakao row.
		if( bResult && uiType == UIType.Kakao)
			FriendMngUI.iTabFriend = 2;
	}

	#endregion

	#region 방문하기
	/// <summary>
	/// 방문하기 클릭이벤트
	/// </summary>
	public void OnClickVisitFriend()
	{
		if( ParentUI != null )
		{
			// Mentee and applicant rows send menteeInfo; every other type sends fInfo.
			if( uiType == UIType.MenteeList || uiType == UIType.ApplicantList)
				ParentUI.SendMessage("OnClickVisitFriend", menteeInfo );
			else
				ParentUI.SendMessage("OnClickVisitFriend", fInfo );
		}
	}
	#endregion

	#region 친구요청
	/// <summary>
	/// 친구요청 클릭 이벤트
	/// </summary>
	public void OnClickFriendRec()
	{
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, string.Format(Localization.Get("FriendRecMessage"), fInfo.NickName), new ResultDelegate(CallbackReqFriend), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}

	/// <summary>
	/// 친구요청 날리기
	/// </summary>
	/// <param name="bResult"></param>
	private void CallbackReqFriend(bool bResult)
	{
		if (bResult)
		{
			WebProtocol_FriendRequest Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendRequest)) as WebProtocol_FriendRequest;
			if( Protocol != null )
			{
				Protocol.FriendUID = fInfo.UID;
				// Success and failure both go to AckHideFriend, which acts only on codes 0 and
				// -1003.
				Protocol.Request( new OnAckDelegate(AckHideFriend), new OnAckDelegate(AckHideFriend));
			}
		}
	}

	#endregion

	#region 친구수락 거부
	/// <summary>
	/// 친구수락, 멘티수락 클릭 이벤트
	/// </summary>
	public void OnClickAcceptFriend()
	{
		// Accepting has no confirmation popup. Applicant rows go through the mentee cap and the
		// mentee protocol; other rows use the friend protocol.
		if( uiType == UIType.ApplicantList )
		{
			// At or above MaxMenteeCount, a message with the cap is shown and no request is sent.
			if( Singleton<AccountInfo>.instance.mentees.Count >= MenteeInfo.MaxMenteeCount )
			{
				// The shared Utility stringBuilder is cleared before and after, as in
				// UIFighterItem.
				Utility.Game.stringBuilder.Length = 0;
				Utility.Game.stringBuilder.AppendFormat( Localization.Get("ErrorMaxMenteeListAccept"), MenteeInfo.MaxMenteeCount );
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				Utility.Game.stringBuilder.Length = 0;
				return;
			}

			WebProtocol_MenteeAccept Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MenteeAccept)) as WebProtocol_MenteeAccept;
			if( Protocol != null )
			{
				Protocol.MenteeUID = menteeInfo.UID;
				Protocol.Request( new OnAckDelegate(AckHideApplicant), new OnAckDelegate(AckHideApplicant));
			}
		}
		else
		{
			WebProtocol_FriendAccept Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendAccept)) as WebProtocol_FriendAccept;
			if( Protocol != null )
			{
				Protocol.FriendUID = fInfo.UID;
				Protocol.Request( new OnAckDelegate(AckHideFriend), new OnAckDelegate(AckHideFriend));
			}
		}

	}

	/// <summary>
	/// 친구거절 멘티거절 클릭 이벤트
	/// </summary>
	public void OnClickDenyFriend()
	{
		// Mirrors OnClickAcceptFriend without the cap check, using the deny protocols and the same
		// ack callbacks.
		if( uiType == UIType.ApplicantList )
		{
			WebProtocol_MenteeDeny Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MenteeDeny)) as WebProtocol_MenteeDeny;
			if( Protocol != null )
			{
				Protocol.MenteeUID = menteeInfo.UID;
				Protocol.Request( new OnAckDelegate(AckHideApplicant), new OnAckDelegate(AckHideApplicant));
			}
		}
		else
		{
			WebProtocol_FriendDeny Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendDeny)) as WebProtocol_FriendDeny;
			if( Protocol != null )
			{
				Protocol.FriendUID = fInfo.UID;
				Protocol.Request( new OnAckDelegate(AckHideFriend), new OnAckDelegate(AckHideFriend));
			}
		}
	}

	/// <summary>
	/// 친구수락/거부 패킷 콜백
	/// </summary>
	/// <param name="iErrorCode"></param>
	private void AckHideFriend(int iErrorCode)
	{
		if (iErrorCode == 0 || iErrorCode == -1003 )		// -1003 예외처리(DB 직접 조작시 TB_FriendInfo 업데이트 발생 체크 불가능)
		{
			if( ParentUI != null)
			{
				// The row is deactivated even when there is no parent to notify.
				if( uiType != UIType.RecomendList)				//	만약 친구추천 리스트에서 요청을 날리면 DB에 리스트 갱신 없으므로 로비 친구 리스트 요청시 추천목록 갱신되지 않게 함.
					ParentUI.SendMessage("RemovedFriend", this.gameObject);		// 부모의 UI에서 리스트에서 삭제시켜달라고 요청
				else
					ParentUI.SendMessage("RepositionRecList", this.gameObject);
			}
			// 보고 있는 UI에서 삭제 시켜준다.
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 멘티수락/거부 패킷 콜백
	/// </summary>
	/// <param name="iErrorCode"></param>
	private void AckHideApplicant(int iErrorCode)
	{

		// Unlike AckHideFriend, this calls ParentUI without checking it for null.
		if( iErrorCode == 0  || iErrorCode == -1003 )
		{
			// 부모의 UI에서 리스트에서 삭제시켜달라고 요청
			ParentUI.SendMessage("RemoveApplicant", this.gameObject);		

			// 보고 있는 UI에서 삭제 시켜준다.
			this.gameObject.SetActive(false);
		}

	}
	#endregion

	#region 친구 삭제
	/// <summary>
	/// 친구삭제 클릭 이벤트
	/// </summary>
	public void OnClickRemoveFriend()
	{
		// 멘티삭제는 페널티 없으므로 페널티 체크하지 않는다.
		if( uiType == UIType.MenteeList )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, string.Format(Localization.Get("MenteeRemoveMsg"), menteeInfo.NickName), new ResultDelegate(CallbackRemoveMentee), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
		else
		{
			// A count of 15 or more blocks removal with a message; at 14, the confirmation still
			// opens.
			if( Singleton<AccountInfo>.instance.Account.FriendDeleteCount > 14 )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendDeleteCountMax"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				return;
			}

			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, string.Format(Localization.Get("FriendRemoveMsg"), fInfo.NickName), new ResultDelegate(CallbackRemoveFriend), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
	}

	private void CallbackRemoveMentee(bool bResult)
	{
		if( bResult )
		{
			WebProtocol_MenteeRemove Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MenteeRemove)) as WebProtocol_MenteeRemove;
			if( Protocol != null )
			{
				Protocol.MenteeUID = menteeInfo.UID;
				// Mentee and friend removal share AckRemoveFriend, so the parent receives
				// RemovedFriend in both cases.
				Protocol.Request( new OnAckDelegate(AckRemoveFriend), new OnAckDelegate(AckRemoveFriend));
			}
		}
	}

	private void CallbackRemoveFriend(bool bResult)
	{
		if( bResult )
		{
			WebProtocol_FriendRemove Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendRemove)) as WebProtocol_FriendRemove;
			if( Protocol != null )
			{
				Protocol.FriendUID = fInfo.UID;
				Protocol.Request( new OnAckDelegate(AckRemoveFriend), new OnAckDelegate(AckRemoveFriend));
			}
		}
	}

	/// <summary>
	/// 친구 or 멘토 삭제시 패킷 콜백
	/// </summary>
	/// <param name="iErrorCode"></param>
	private void AckRemoveFriend( int iErrorCode )
	{
		// Only code 0 counts here, and a row without a parent stays visible.
		if( iErrorCode == 0 && ParentUI != null)
		{
			// 부모의 UI에서 리스트에서 삭제시켜달라고 요청
			ParentUI.SendMessage("RemovedFriend", this.gameObject);
				
			// 보고 있는 UI에서 삭제 시켜준다.
			this.gameObject.SetActive(false);
		}
	}

	#endregion
}
