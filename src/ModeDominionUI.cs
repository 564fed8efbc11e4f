/*
 * Builds a lobby panel that shows guild territory ownership, the territory mode's countdowns and
 * the world-boss defence state. Awake caches every widget once, and OpenUI then calls InitModeUI
 * and UpdateBossStatus and starts the TickUpdate polling coroutine. InitModeUI picks the header
 * title and the ModeEndTime deadline from account state, then refills each land slot through the
 * SLandObject struct. TickUpdate redraws countdowns every 0.8 s. When a refresh point or deadline
 * arrives, it issues a server request and breaks its loop; a successful acknowledgement in
 * AckBossAppearCheck rebuilds the panel and restarts TickUpdate. Every writer to the shared
 * Game.stringBuilder resets its length to zero before use.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Utility;

public class ModeDominionUI : MainUIParent
{
	/// <summary>
	/// Widget references for one land slot. Because this is a struct kept in an array, it is
	/// changed only through LandObjectList[i] indexing; a copy held in a local would change only
	/// the copy.
	/// </summary>
	private struct SLandObject
	{
		public UISprite SpTitleBG;				// 배경
		public UILabel LbMapName;				// 맵 이름

		public UILabel LbWonGuildName;			// 길드 명
		public UISprite SpWonGuildMark;			// 길드 문양

		public UISprite SpDestructionDisplay;	// 파괴됨 표시

		public UILabel LbScore;					// 내 길드 차지표시, 보스방어전 포인트

		/// <summary>
		/// The destroyed check runs first and the guild check second, so the guild branch can hide
		/// the score again. A land that is not destroyed, has a guild and faces an ALIVE boss keeps
		/// its score shown with fresh text. A destroyed land in the same case gets the score text
		/// written, but the label stays hidden.
		/// </summary>
		public void SetData( DominionLandInfo InInfo )
		{
			// 파괴됨 표시
			if( false == Game.IsCheckDefaultTime( ref InInfo.destoryedDate ) )
			{
				this.SpDestructionDisplay.gameObject.SetActive( true );

				this.LandScoreDisplay = false;
			}
			else
			{
				this.SpDestructionDisplay.gameObject.SetActive( false );

				this.LandScoreDisplay = true;
			}

			// 길드 정보 업데이트
			if( false == string.IsNullOrEmpty( InInfo.guildName ) )
			{
				this.LbWonGuildName.text	= InInfo.guildName;
				this.SpWonGuildMark.spriteName = InInfo.guildMark;
				this.NonGuildDisplay	= false;

				// 영지차지 포인트 표시
				if( Account.EWorldBossStatus.NONE != Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus &&
					Account.EWorldBossStatus.WAITING != Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
				{
					// 길드 포인트
					Game.stringBuilder.Length = 0;
					// The localized "ScoreLabel" pattern receives InInfo.point as argument {0}.
					Game.stringBuilder.AppendFormat( Localization.Get( "ScoreLabel" ), InInfo.point );

					this.LbScore.text = Game.stringBuilder.ToString();
					Game.stringBuilder.Length = 0;
				}
				else // 보스 없음 또는 대기중
				{
					this.LandScoreDisplay = false;
				}
			}
			else // 길드 없다.
			{
				this.NonGuildDisplay	= true;
				this.LandScoreDisplay	= false;
			}
		}

		/// <summary>
		/// Setter-only toggle. It shows or hides the score label and sets the title background to
		/// 130 high when the score shows and 100 when it is hidden.
		/// </summary>
		public bool LandScoreDisplay
		{
			set
			{
				if( value )
				{
					this.SpTitleBG.height = 130;
					this.LbScore.gameObject.gameObject.SetActive( true );
				}
				else
				{
					this.SpTitleBG.height = 100;
					this.LbScore.gameObject.gameObject.SetActive( false );
				}
			}
		}

		/// <summary>
		/// True writes the localized no-guild text into the guild-name label and hides the mark.
		/// False only re-shows the mark, so the caller must already have written the guild name, as
		/// SetData does.
		/// </summary>
		public bool NonGuildDisplay
		{
			set
			{
				if( value )
				{
					this.LbWonGuildName.text	= Localization.Get( "DominionModeNoGuild" );
					this.SpWonGuildMark.gameObject.SetActive( false );
				}
				else
				{
					this.SpWonGuildMark.gameObject.SetActive( true );
				}
			}
		}
	}

	/// <summary>
	/// Found by GameObject name in Awake. It is used only by the click handlers to switch to the
	/// guild-tower and tower modes.
	/// </summary>
	private MainLobbyController mainCtrl			= null;

	// 버튼
	private UIButton BtJoinDominionMode				= null;

	// 영지전 진행시 점령현황 표시
	private UILabel LbJoinDominionModeLeftTime		= null;

	// 영지전 높이 조절 문제로 이렇게 처리
	private UISprite SpModeInProgress				= null;
	private UILabel LbModeTitle						= null;
	private UILabel LbModeLeftTime					= null;

	// 보스 생존 여부, 보스 현재 등장 정보
	private GameObject GmBossStatus					= null;
	private UISprite SpBossStatusMessageBG			= null;
	private UISprite SpBossDisplay					= null;
	private UILabel LbBossStatusMessage				= null;
	private UISprite SpBossCurHPBG					= null;
	private UILabel LbBossCurHP						= null;

	// 내가 속한 길드의 선택한 맵
	private GameObject GmMyGuildSelectMark			= null;
	private UILabel LbMyGuildName					= null;

	// 보스 상태 알림 몬
	private GameObject GmNotifyBossStatusMessage	= null;
	private UISprite SpNotifyBossStatusMessage		= null;
	private UILabel LbNotifyBossStatusMessage		= null;

	// 보스 기다림 표시
	private GameObject GmBossWaitingEffectLoc		= null;
	private GameObject GmBossWaitingEffectObj		= null;

	/// <summary>
	/// Slot i matches land number i + 1 (child "BtMap01" for i = 0). Land numbers from the server
	/// and the account are turned into indexes by subtracting 1.
	/// </summary>
	private SLandObject[] LandObjectList			= new SLandObject[ Game.DOMINION_MODE_LAND_MAX ];

	/// <summary>
	/// TickUpdate counts down to this deadline. InitModeUI sets it to the settlement end, today's
	/// play-end hour and minute, the boss end date (ALIVE) or the boss start date (WAITING). The
	/// DEAD, GETAWAY and other branches leave the previous value in place.
	/// </summary>
	private DateTime ModeEndTime;
	/// <summary>
	/// Today's server date combined with the hour and minute of dominionModeJoinEndDate, seconds
	/// set to zero. Example: server day 10, join end 21:30 gives day 10 at 21:30:00.
	/// </summary>
	private DateTime DominionModeJoinEndTime;

	/// <summary>
	/// Every lookup uses a fixed hierarchy path, so renaming a child in the prefab breaks it here.
	/// The method ends by deactivating the whole panel until it is opened.
	/// </summary>
	void Awake()
	{
		this.mainCtrl = GameObject.Find( "MainLobbyController" ).GetComponent<MainLobbyController>();

		// 내 길드가 선택한 영지전
		this.GmMyGuildSelectMark	= this.transform.FindChild( "Anchor_Center/PnMapList/GmGuildSelect" ).gameObject;
		this.LbMyGuildName			= this.GmMyGuildSelectMark.transform.FindChild( "SP_GuildBG/Label" ).GetComponent<UILabel>();
		this.GmMyGuildSelectMark.gameObject.SetActive( false );

		Transform _TsMapInfoArea	= this.transform.FindChild( "Anchor_Center/PnMapList/UIMapInfoList" );
		// The D2 format pads the land number to two digits: i = 0 gives "BtMap01" and i = 9 gives
		// "BtMap10".
		for( int i = 0; i < Game.DOMINION_MODE_LAND_MAX; ++i )
		{
			Game.stringBuilder.Length = 0;
			Game.stringBuilder.AppendFormat( "BtMap{0:D2}" , (i + 1) );

			Transform _TsMapListInfo	= _TsMapInfoArea.FindChild( Game.stringBuilder.ToString() );

			this.LandObjectList[ i ].SpTitleBG				= _TsMapListInfo.FindChild( "TitleBG" ).GetComponent<UISprite>();
			this.LandObjectList[ i ].LbMapName				= _TsMapListInfo.FindChild( "LbMapName" ).GetComponent<UILabel>();
			this.LandObjectList[ i ].LbWonGuildName			= _TsMapListInfo.FindChild( "LbWonGuildName" ).GetComponent<UILabel>();
			this.LandObjectList[ i ].SpWonGuildMark			= _TsMapListInfo.FindChild( "SpWonGuildMark" ).GetComponent<UISprite>();
			this.LandObjectList[ i ].SpDestructionDisplay	= _TsMapListInfo.FindChild( "SP_DestructionMap" ).GetComponent<UISprite>();
			this.LandObjectList[ i ].LbScore				= _TsMapListInfo.FindChild( "LbScore" ).GetComponent<UILabel>();

			// Each slot starts with its destruction mark and score hidden, until SetData or
			// UpdateLastDestoryedGuildList decides otherwise.
			this.LandObjectList[ i ].SpDestructionDisplay.gameObject.SetActive( false );
			this.LandObjectList[ i ].LbScore.gameObject.SetActive( false );

			// Map names are written only here, from land number i + 1 and the two colour tags, and
			// are never refreshed afterwards.
			this.LandObjectList[ i ].LbMapName.text			= Game.GetDominionModeLandName( (i + 1), true, "[F2FF60]", "[F4EAC0]" );
		}

		// Clears the shared builder, because the last loop pass left a slot name in it.
		Game.stringBuilder.Length		= 0;

		// 보스 상태 알림
		this.GmNotifyBossStatusMessage	= this.transform.FindChild( "Anchor_Center/PnMapList/NotifyBossMessage" ).gameObject;
		this.LbNotifyBossStatusMessage	= this.GmNotifyBossStatusMessage.transform.FindChild( "Background/Label" ).GetComponent<UILabel>();
		this.SpNotifyBossStatusMessage	= this.GmNotifyBossStatusMessage.transform.FindChild( "Background" ).GetComponent<UISprite>();

		// 보스 등장 표시
		this.GmBossStatus				= _TsMapInfoArea.FindChild( "BtBossDefenceMap" ).gameObject;
		this.LbBossStatusMessage		= this.GmBossStatus.transform.FindChild( "TitleBG/LbMapName" ).GetComponent<UILabel>();
		this.SpBossStatusMessageBG		= this.GmBossStatus.transform.FindChild( "TitleBG" ).GetComponent<UISprite>();
		this.SpBossDisplay				= this.GmBossStatus.transform.FindChild( "Background" ).GetComponent<UISprite>();
		this.LbBossCurHP				= this.GmBossStatus.transform.FindChild( "BossHPBG/Label" ).GetComponent<UILabel>();
		this.SpBossCurHPBG				= this.GmBossStatus.transform.FindChild( "BossHPBG" ).GetComponent<UISprite>();

		this.GmBossWaitingEffectLoc		= this.GmBossStatus.transform.FindChild( "EffectLoc" ).gameObject;
		this.GmBossWaitingEffectObj		= this.GmBossWaitingEffectLoc.transform.FindChild( "EffectObj" ).gameObject;

		// 영지전 표시
		this.BtJoinDominionMode				= this.transform.FindChild( "Anchor_TopLeft/Panel/BT_DominionModeJoin" ).GetComponent<UIButton>();
		this.LbJoinDominionModeLeftTime			= this.BtJoinDominionMode.transform.FindChild( "LbLeftTime" ).GetComponent<UILabel>();
		this.BtJoinDominionMode.gameObject.SetActive( false );

		this.SpModeInProgress		= this.transform.FindChild( "Anchor_TopLeft/Panel/SP_ModeDesc" ).GetComponent<UISprite>();
		this.LbModeLeftTime			= this.SpModeInProgress.transform.FindChild( "LbLeftTime" ).GetComponent<UILabel>();
		this.LbModeTitle			= this.SpModeInProgress.transform.FindChild( "Label" ).GetComponent<UILabel>();

		this.gameObject.SetActive( false );
	}

	/// <summary>
	/// InitModeUI must run before TickUpdate starts, because the coroutine reads the ModeEndTime
	/// that InitModeUI sets. UpdateBossStatus runs after the slots are filled so it can override
	/// their score display.
	/// </summary>
	public void OpenUI()
	{
		this.InitModeUI();
		this.UpdateBossStatus();

		// Started by name so OnCloseUI and Unity's StopCoroutine(string) can stop it by the same
		// name.
		this.StartCoroutine( "TickUpdate" );
	}

	/// <summary>
	/// Only TickUpdate is stopped by name. Deactivating the GameObject also halts any other
	/// coroutine running on it, including the join countdown.
	/// </summary>
	public override void OnCloseUI()
	{
		this.StopCoroutine( "TickUpdate" );

		this.gameObject.SetActive( false );
	}

	// ===== 길드, 보스, 영지 정보를 표시하자. =====
	private void InitModeUI()
	{
		// 영지전 입장 여부
		if( Singleton<AccountInfo>.instance.IsJoinGuildDominionMode() )
		{
			// InitModeUI first handles the join button and its countdown. It then picks the header
			// from a priority chain, where the first match wins: settlement time, mode day, then
			// boss ALIVE, WAITING, DEAD or GETAWAY. It ends by clearing all slots, refilling them
			// from dominionLandInfoList and placing the guild-selection mark. Clearing first means
			// lands missing from the list show no guild and no score.
			this.BtJoinDominionMode.gameObject.SetActive( true );

			// 입장 가능 시간 UI 표시 
			this.DominionModeJoinEndTime = new DateTime( Singleton<AccountInfo>.instance.serverTime.Year, Singleton<AccountInfo>.instance.serverTime.Month, Singleton<AccountInfo>.instance.serverTime.Day, Singleton<AccountInfo>.instance.dominionModeJoinEndDate.Hour,Singleton<AccountInfo>.instance.dominionModeJoinEndDate.Minute, 0 );
			// Stopping before starting keeps repeated InitModeUI calls, made from each
			// acknowledgement, from leaving two join countdowns running.
			this.StopCoroutine( "TickUpdate_LandJoinWating" );
			this.StartCoroutine( "TickUpdate_LandJoinWating" );
		}
		else
		{
			this.StopCoroutine( "TickUpdate_LandJoinWating" );
			this.BtJoinDominionMode.gameObject.SetActive( false );
		}

		// 영지전 점령 완료 시간
		if( Singleton<AccountInfo>.instance.IsAccountTimeDominionMode() )
		{
			// On settlement or mode days the boss HP background and status background are left as
			// they were, because the boss branches below are skipped.
			this.SpModeInProgress.gameObject.SetActive( true );
			this.LbModeTitle.text			= Localization.Get( "DominionModeLandAccount" );
			this.ModeEndTime				= Game.GetDominionModeAccountEndTime();
		}
		// 영지전 진행 중
		else if( Singleton<AccountInfo>.instance.IsDominionModeDay() )
		{
			this.SpModeInProgress.gameObject.SetActive( true );

			this.LbModeTitle.text			= Localization.Get( "DominionModeLandInProgress" );
			this.ModeEndTime				= new DateTime( Singleton<AccountInfo>.instance.serverTime.Year, Singleton<AccountInfo>.instance.serverTime.Month, Singleton<AccountInfo>.instance.serverTime.Day, Singleton<AccountInfo>.instance.dominionModePlayEndDate.Hour,Singleton<AccountInfo>.instance.dominionModePlayEndDate.Minute, 0 );
		}
		// 보스 등장
		else if( Account.EWorldBossStatus.ALIVE == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
		{
			// 진행중 표시
			Game.stringBuilder.Length = 0;
			// ALIVE: the HP rate from GetWorldBossHPRate fills argument {0} of the HP label. The
			// countdown runs toward the boss end date.
			Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossInProgress" ) );
			this.LbModeTitle.text			= Game.stringBuilder.ToString();

			Game.stringBuilder.Length = 0;
			Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossCurHP" ), Singleton<AccountInfo>.instance.GetWorldBossHPRate() );
			this.LbBossCurHP.text			= Game.stringBuilder.ToString();
			Game.stringBuilder.Length = 0;

			this.SpBossCurHPBG.gameObject.SetActive( true );
			this.ModeEndTime				= Singleton<AccountInfo>.instance.Account.TowerDefense_EndDate;
			this.LbBossStatusMessage.text	= Localization.Get("DominionModeBossDefenceJoin");

			this.SpModeInProgress.gameObject.SetActive( true );
			this.SpBossStatusMessageBG.gameObject.SetActive( true );
		}
		else if( Account.EWorldBossStatus.WAITING == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
		{
			// 등장 대기중 표시
			Game.stringBuilder.Length = 0;
			Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossInProgress" ) );
			this.LbModeTitle.text			= Game.stringBuilder.ToString();
			Game.stringBuilder.Length = 0;

			this.SpBossCurHPBG.gameObject.SetActive( false );
			// WAITING: the countdown targets the boss start date, so TickUpdate shows the time
			// until the boss appears in the status label, while the header is hidden.
			this.ModeEndTime				= Singleton<AccountInfo>.instance.Account.TowerDefense_StartDate;

			this.SpModeInProgress.gameObject.SetActive( false );
			this.SpBossStatusMessageBG.gameObject.SetActive( true );;
		}
		else if( Account.EWorldBossStatus.DEAD == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
		{
			// DEAD, GETAWAY and any other status hide the same three widgets. Their messages come
			// from UpdateBossStatus instead.
			this.SpModeInProgress.gameObject.SetActive( false );
			this.SpBossCurHPBG.gameObject.SetActive( false );
			this.SpBossStatusMessageBG.gameObject.SetActive( false );
		}
		else if( Account.EWorldBossStatus.GETAWAY == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
		{
			this.SpModeInProgress.gameObject.SetActive( false );
			this.SpBossCurHPBG.gameObject.SetActive( false );
			this.SpBossStatusMessageBG.gameObject.SetActive( false );
		}
		// 위 경우가 아니면..
		else
		{
			this.SpModeInProgress.gameObject.SetActive( false );
			this.SpBossCurHPBG.gameObject.SetActive( false );
			this.SpBossStatusMessageBG.gameObject.SetActive( false );
		}

		// ===== 표시 =====
		// 영지 차지 길드 정보 초기화
		this.ClearWonGuildList();

		// 영지 차지 길드 정보 갱신
		this.UpdateWonGuildList();

		// 길드 상시 체크
		this.UpdateMyGuildSelectedLand();
	}

	// 영지 입장 대기시간
	private IEnumerator TickUpdate_LandJoinWating()
	{
		// Loops only while the join button is active. The button is shown by InitModeUI and hidden
		// here once the time is up, which ends the loop. TimeSpan.Hours excludes whole days.
		// Example: end 21:30:00 with server time 21:28:45 shows 0, 1, 15.
		while( this.BtJoinDominionMode.gameObject.activeSelf )
		{
			TimeSpan leftTime = this.DominionModeJoinEndTime.Subtract( Singleton<AccountInfo>.instance.serverTime );

			Game.stringBuilder.Length = 0;
			Game.stringBuilder.AppendFormat( Localization.Get( "TowerModeLeftTime" ), leftTime.Hours, leftTime.Minutes, leftTime.Seconds );
			this.LbJoinDominionModeLeftTime.text	= Game.stringBuilder.ToString();
			Game.stringBuilder.Length = 0;

			// The label is written before this check, so its last text may show zero or negative
			// parts just before the button hides.
			if( leftTime.TotalSeconds <= 0.0f )
			{
				this.BtJoinDominionMode.gameObject.SetActive( false );
				break;
			}

			yield return new WaitForSeconds( 0.8f );
		}
	}

	// 영지전 삭제 시간 체크, 보스 등장 체크
	private IEnumerator TickUpdate()
	{
		// Each pass checks the boss status. WAITING and ALIVE run the boss countdown. DEAD and
		// GETAWAY poll the land state. Every other status polls the boss check and then the
		// territory countdown. Every break stops polling, and only OpenUI or AckBossAppearCheck
		// start it again. When the boss deadline passes on a mode day, the loop breaks with no
		// request, so polling stays off until the panel is reopened.
		while( true )
		{
			// 보스 방어전 진행중
			if( Account.EWorldBossStatus.WAITING == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus ||
				Account.EWorldBossStatus.ALIVE == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
			{
				// For WAITING, ModeEndTime holds the start date, and for ALIVE it holds the end
				// date, as set by InitModeUI.
				TimeSpan leftTime = this.ModeEndTime.Subtract( Singleton<AccountInfo>.instance.serverTime );

				// 대기중
				if( Account.EWorldBossStatus.WAITING == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
				{
					Game.stringBuilder.Length = 0;
					// While waiting, the countdown goes into the boss status label. While alive,
					// it goes into the header's time label.
					Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossDefenceNoJoin" ), leftTime.Hours, leftTime.Minutes, leftTime.Seconds );
					this.LbBossStatusMessage.text	= Game.stringBuilder.ToString();
					Game.stringBuilder.Length = 0;
				}
				else
				{
					Game.stringBuilder.Length = 0;
					Game.stringBuilder.AppendFormat( Localization.Get( "TowerModeLeftTime" ), leftTime.Hours, leftTime.Minutes, leftTime.Seconds );
					this.LbModeLeftTime.text	= Game.stringBuilder.ToString();
					Game.stringBuilder.Length = 0;
				}

				// While time remains, a server check is sent only when IsRefreshTimeWorldBossCheck
				// allows it. Otherwise the loop keeps ticking.
				if( leftTime.TotalSeconds > 0.0f )
				{
					// 일정시간 뒤 월드 보스 체크
					if( Singleton<AccountInfo>.instance.IsRefreshTimeWorldBossCheck() )
					{
						this.RequestBossAppearCheck();

						break;
					}
				}
				else
				{
					// At or past the deadline, the boss is re-queried only outside a mode day.
					if( false == Singleton<AccountInfo>.instance.IsDominionModeDay() )
					{
						this.RequestBossAppearCheck();
					}

					break;
				}
			}
			else
			{
				// After the boss has died or fled, only the periodic land-state refresh is polled.
				// Its acknowledgement chains into the boss check.
				if( Account.EWorldBossStatus.DEAD == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus ||
					Account.EWorldBossStatus.GETAWAY == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
				{
					// 일정 시간마다 영지 현황 갱신
					if( Singleton<AccountInfo>.instance.IsRefreshTimeDominoinModeLandState() )
					{
						this.RequestLandStateCheck();
						break;
					}
				}
				else
				{
					// The boss check has priority over the territory countdown. When it fires, the
					// countdown is not drawn this pass.
					if( Singleton<AccountInfo>.instance.IsRefreshTimeWorldBossCheck() )
					{
						// 월드 보스 체크
						this.RequestBossAppearCheck();

						break;
					}

					// 영지전 시간 체크
					if( Singleton<AccountInfo>.instance.IsDominionModeDay() ||
						Singleton<AccountInfo>.instance.IsAccountTimeDominionMode() )
					{
						// Counts down to the settlement end or play end chosen by InitModeUI.
						System.TimeSpan leftTime = this.ModeEndTime.Subtract( Singleton<AccountInfo>.instance.serverTime );

						Game.stringBuilder.Length = 0;
						Game.stringBuilder.AppendFormat( Localization.Get( "TowerModeLeftTime" ), leftTime.Hours, leftTime.Minutes, leftTime.Seconds );
						this.LbModeLeftTime.text	= Game.stringBuilder.ToString();
						Game.stringBuilder.Length = 0;

						if( leftTime.TotalSeconds <= 0.0f )
						{
							// At zero, the panel is rebuilt locally with no server call. This
							// re-evaluates which header applies and starts a fresh TickUpdate
							// before this loop breaks.
							this.AckBossAppearCheck( 0 );

							break;
						}
					}
					else // 영지전과 보스 등장 시간대가 아니다.
					{
						// Outside the mode and boss periods, the header is hidden once, and the
						// loop keeps polling for the boss check.
						if( this.SpModeInProgress.gameObject.activeSelf )
							this.SpModeInProgress.gameObject.SetActive( false );
					}
				}
			}

			// All countdown labels refresh on this 0.8 s cadence.
			yield return new WaitForSeconds( 0.8f );
		}
	}

	// ===== 보스 등장 체크 =====
	private void AckBossAppearCheck( int iErrorCode )
	{
		// Serves as both the success and the failure callback. Only code 0 rebuilds the panel and
		// restarts polling. Any other code leaves the panel as it is with TickUpdate stopped.
		if( iErrorCode == 0 )
		{
			this.InitModeUI();
			this.UpdateBossStatus();

			this.StartCoroutine( "TickUpdate" );
		}
	}

	// ===== 보스 등장 체크 요청 =====
	private void RequestBossAppearCheck()
	{
		// Asks the server for the tower-defence boss state through the hero-battle entry protocol,
		// with the enter check turned off. If a request is already pending, the panel is rebuilt
		// at once from current data instead. If GetProtocol returns null, no callback runs.
		WebProtocol_HeroBattleEnter _Protocol = (WebProtocol_HeroBattleEnter)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_HeroBattleEnter ) );
		if( _Protocol != null )
		{
			if( false == _Protocol.bIsRequesting )
			{
				_Protocol.UIType			= ModeHeroUI.EModeUIType.TowerDefence;
				_Protocol.bTowerDefenceEnterCheck	= false;
				_Protocol.Request( new OnAckDelegate( this.AckBossAppearCheck ), new OnAckDelegate( this.AckBossAppearCheck ) );

			}
			else
			{
				this.AckBossAppearCheck( 0 );
			}
		}
	}

	// ===== 영지전 보스 현황 체크 =====
	private void AckLandStateCheck( int iErrorCode )
	{
		// Success chains straight into the boss check. Failure still rebuilds the panel locally so
		// polling resumes.
		if( iErrorCode == 0 )
		{
			// 보스 등장 체크
			this.RequestBossAppearCheck();
		}
		else
		{
			this.AckBossAppearCheck( 0 );
		}
	}

	// ===== 영지전 보스 현황 체크 요청 =====
	private void RequestLandStateCheck()
	{
		// Unlike RequestBossAppearCheck, this does not skip while a request is pending. It clears
		// bIsRequesting and sends anyway.
		WebProtocol_DominionMode _Protocol = (WebProtocol_DominionMode)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_DominionMode ) );
		if( _Protocol != null )
		{
			_Protocol.reqType			= WebProtocol_DominionMode.EReqType.LandState;			
			_Protocol.bIsRequesting		= false;
			_Protocol.Request( new OnAckDelegate( this.AckLandStateCheck ), new OnAckDelegate( this.AckLandStateCheck ) );

		}
	}

	#region 이벤트 처리.
	// ===== 길드 선택 이벤트 =====
	public void OnClickJoinDominionMode()
	{
		// 길드 없으면
		if( false == Singleton<AccountInfo>.instance.Account.HasGuild() )
		{
			// A player without a guild only gets a confirm box, and the land picker is not opened.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "MessageDominionModeNoEnterNoGuild" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			return;
		}

		// 영지 선택 직급이 없으면 선택할 수 없다.
		if( Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Normal )
		{
			// Members with the Normal grade cannot pick a land.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "DominionModeMessageBox_NoGradeJoin" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			return;
		}

		// The picker reports its result to MessageBox_JoinDominionMode.
		Singleton_PrefabUI<PopupUI_LandSelect>.instance.OpenWindow( MessageBox_JoinDominionMode );
	}

	/// <summary>
	/// Only a confirmed pick with guild data present moves the selected-land mark.
	/// </summary>
	private void MessageBox_JoinDominionMode( bool bResult )
	{
		// 길드 보유, 길드정보
		if( bResult && Singleton<AccountInfo>.instance.Account.HasGuild() && null != Singleton<AccountInfo>.instance.Guild )
		{
			this.UpdateMyGuildSelectedLand();
		}
	}

	public void OnClickJoinLand( GameObject go )
	{
		// The land index is handed over only when OnClickModeGuildTowerUI returns true. A button
		// without UIButtonTabIndex leaves the previous index unchanged.
		if( this.mainCtrl.OnClickModeGuildTowerUI() )
		{
			UIButtonTabIndex BtTabIndex = go.GetComponent<UIButtonTabIndex>();
			if( null != BtTabIndex )
			{
				this.mainCtrl.modeHeroUI.CurGuildLandIndex = BtTabIndex.TabIndex;
			}
		}
	}

	// 보스 등장 - 방어전 입장
	public void OnClickJoinBossDef()
	{
		// 보스가 등장한 상태이면 입장
		if( Account.EWorldBossStatus.ALIVE == Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
		{
			// Clicks while the boss is in any state other than ALIVE do nothing.
			this.mainCtrl.OnClickModeTowerUI();
		}
	}

	// 영지전 도움말
	public void OnClickDominionModeHelp()
	{
		Singleton_PrefabUI<PopupUI_ModeDominionReward>.instance.OpenWindow( null );
	}
	#endregion

	#region Display Update
	// 길드 등에 변화시 업데이트되야 한다.(선택가능
	private void UpdateMyGuildSelectedLand()
	{
		// The land number is 1-based; DOMINION_MODE_LAND_NONE or missing guild data hides the
		// mark. Example: land 3 reparents the mark under LandObjectList[2]'s title background at
		// local (0, 145, 0). The label reads "join" during the join period and "own" otherwise.
		int _iLandNumber = ( null != Singleton<AccountInfo>.instance.Guild ) ? Singleton<AccountInfo>.instance.Guild.SelectedCurLandNumber : Game.DOMINION_MODE_LAND_NONE;
		if( Game.DOMINION_MODE_LAND_NONE != _iLandNumber &&
			Singleton<AccountInfo>.instance.Account.HasGuild() && null != Singleton<AccountInfo>.instance.Guild )
		{
			this.GmMyGuildSelectMark.transform.parent	= this.LandObjectList[ (_iLandNumber - 1) ].SpTitleBG.transform;
			this.GmMyGuildSelectMark.transform.localPosition = new Vector3( 0.0f, 145.0f, 0.0f );
			if( Singleton<AccountInfo>.instance.IsJoinGuildDominionMode() )
				this.LbMyGuildName.text = Localization.Get("DominionModeJoinLand");
			else
				this.LbMyGuildName.text = Localization.Get("DominionModeOwnLand");

			this.GmMyGuildSelectMark.SetActive( true );
		}
		else
		{
			this.GmMyGuildSelectMark.SetActive( false );
		}
	}

	// 보스 표시
	private void UpdateBossStatus()
	{
		// Every listed status except NONE shows the boss block and restarts the notification
		// tweens. The DEAD and GETAWAY texts come from the destroyed-land helpers. DEAD uses a
		// 60-high notification background, while the others use 40. A status not listed here
		// changes nothing.
		switch( Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus )
		{
			case Account.EWorldBossStatus.ALIVE:
				this.GmBossStatus.SetActive( true );
 				this.GmNotifyBossStatusMessage.SetActive( true );
				this.ResetBossStatusMsg();
				this.LbNotifyBossStatusMessage.text		= Localization.Get( "DominionModeBossAlive" );
				this.SpNotifyBossStatusMessage.height	= 40;
				this.SpBossDisplay.gameObject.SetActive( true );
				this.SpBossDisplay.spriteName			= "dragon";
				this.GmBossWaitingEffectLoc.SetActive( true );
				break;
			case Account.EWorldBossStatus.GETAWAY:
				this.GmBossStatus.SetActive( true );
 				this.GmNotifyBossStatusMessage.SetActive( true );
				this.ResetBossStatusMsg();
				// This runs after InitModeUI has filled the slots. Setting LandScoreDisplay to
				// true on destroyed lands therefore overrides the hiding done by SetData.
				this.UpdateDestoryedLandAfterBossGetAway();
				this.SpNotifyBossStatusMessage.height	= 40;
				this.SpBossDisplay.gameObject.SetActive( false );
 				this.GmBossWaitingEffectLoc.SetActive( false );
				break;
			case Account.EWorldBossStatus.DEAD:
				this.GmBossStatus.SetActive( true );
 				this.GmNotifyBossStatusMessage.SetActive( true );
				this.ResetBossStatusMsg();
				this.UpdateDestoryedLandAfterBossDead();
				this.SpNotifyBossStatusMessage.height	= 60;
				this.SpBossDisplay.gameObject.SetActive( true );
				this.SpBossDisplay.spriteName			= "dragon_2";		// 죽었다.
 				this.GmBossWaitingEffectLoc.SetActive( false );
				break;
			case Account.EWorldBossStatus.WAITING:
				this.GmBossStatus.SetActive( true );
 				this.GmNotifyBossStatusMessage.SetActive( true );
				this.ResetBossStatusMsg();
				this.LbNotifyBossStatusMessage.text		= Localization.Get( "DominionModeBossWaiting" );
				this.SpNotifyBossStatusMessage.height	= 40;
				this.SpBossDisplay.gameObject.SetActive( false );
 				this.GmBossWaitingEffectLoc.SetActive( true );
				break;
			case Account.EWorldBossStatus.NONE:
				this.GmBossStatus.SetActive( false );
 				this.GmNotifyBossStatusMessage.SetActive( false );
				this.SpBossDisplay.gameObject.SetActive( false );
 				this.GmBossWaitingEffectLoc.SetActive( false );
				break;
		}
	}

	private void ResetBossStatusMsg()
	{
		// Restarts the first UITweener found on the notification container and on its label, each
		// only if present, so the message animates again on every status refresh.
		UITweener _tweener	= this.GmNotifyBossStatusMessage.GetComponent<UITweener>();
		if( null != _tweener )
		{
			_tweener.ResetToBeginning();
			_tweener.Play();
		}

		_tweener	= this.LbNotifyBossStatusMessage.gameObject.GetComponent<UITweener>();
		if( null != _tweener )
		{
			_tweener.ResetToBeginning();
			_tweener.Play();
		}
	}

	// 보스 사망 후 파괴된 영지 표시
	private void UpdateDestoryedLandAfterBossDead()
	{
		// The number of destroyed lands picks the message. For 1 to 3 lands, the land numbers fill
		// the arguments in list order. With none, a fixed "none destroyed" text is shown. Four or
		// more use a text with no numbers. Example: a list of [2, 5] formats
		// "DominionModeBossDead2" with {0} = 2 and {1} = 5.
		List<int> DestoryedNumList;
		Singleton<AccountInfo>.instance.GetDestoryedLandNumberList( out DestoryedNumList );

		// 파괴된 영지에 따른 상태 표시
		int DestoryedCount		= DestoryedNumList.Count;
		Game.stringBuilder.Length = 0;
		switch( DestoryedCount )
		{
			case 1:
				// 보스 권역 1전멸
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossDead1" ), DestoryedNumList[ 0 ] );
				break;
			case 2:
				// 보스 권역 1, 2전멸
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossDead2" ), DestoryedNumList[ 0 ], DestoryedNumList[ 1 ] );
				break;
			case 3:
				// 보스 권역 1, 2, 3 전멸
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossDead3" ), DestoryedNumList[ 0 ], DestoryedNumList[ 1 ], DestoryedNumList[ 2 ] );
				break;
			case 0:
				// 권역 전멸 없다.
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeNoDestoryedLand" ) );
				break;
			default:
				// 보스 민심 동요
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossDead4" ) );
				break;
		}
		this.LbNotifyBossStatusMessage.text		= Game.stringBuilder.ToString();
		Game.stringBuilder.Length = 0;

		// 파괴된 마지막 맵 번호에 따른 표시
		this.UpdateLastDestoryedGuildList( ref DestoryedNumList );
	}

	// 보스 도주 후 파괴된 영지 표시
	private void UpdateDestoryedLandAfterBossGetAway()
	{
		// Same selection as UpdateDestoryedLandAfterBossDead, but with the GetAway message keys.
		List<int> DestoryedNumList;
		Singleton<AccountInfo>.instance.GetDestoryedLandNumberList( out DestoryedNumList );

		// 파괴된 영지에 따른 상태 표시
		int DestoryedCount = DestoryedNumList.Count;
		Game.stringBuilder.Length = 0;
		switch( DestoryedCount )
		{
			case 1:
				// 보스 권역 1전멸
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossGetAway1" ), DestoryedNumList[ 0 ] );
				break;
			case 2:
				// 보스 권역 1, 2전멸
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossGetAway2" ), DestoryedNumList[ 0 ], DestoryedNumList[ 1 ] );
				break;
			case 3:
				// 보스 권역 1, 2, 3 전멸
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossGetAway3" ), DestoryedNumList[ 0 ], DestoryedNumList[ 1 ], DestoryedNumList[ 2 ] );
				break;
			case 0:
				// 권역 전멸 없다.
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeNoDestoryedLand" ) );
				break;
			default:
				// 보스 민심 동요
				Game.stringBuilder.AppendFormat( Localization.Get( "DominionModeBossGetAway4" ) );
				break;
		}
		this.LbNotifyBossStatusMessage.text		= Game.stringBuilder.ToString();
		Game.stringBuilder.Length	= 0;

		// 파괴된 마지막 맵 번호에 따른 표시
		this.UpdateLastDestoryedGuildList( ref DestoryedNumList );
	}

	/// <summary>
	/// Resets every slot to no guild with a hidden score. The destruction mark is left as SetData
	/// last set it.
	/// </summary>
	private void ClearWonGuildList()
	{
		for( int i = 0; i < Game.DOMINION_MODE_LAND_MAX; ++i )
		{
			// 길드 없다.
			this.LandObjectList[ i ].NonGuildDisplay	= true;

			this.LandObjectList[ i ].LandScoreDisplay	= false;
		}
	}

	/// <summary>
	/// Keys are 1-based land numbers, so key k fills slot k - 1 (key 1 fills slot 0). Keys must lie
	/// within 1 to DOMINION_MODE_LAND_MAX, or the array index throws.
	/// </summary>
	private void UpdateWonGuildList()
	{
		int _iLandIndex						= 0;
		foreach( KeyValuePair<int, DominionLandInfo> item in Singleton<AccountInfo>.instance.dominionLandInfoList )
		{
			_iLandIndex						= ( item.Key - 1 );

			this.LandObjectList[ _iLandIndex ].SetData( item.Value );
		}
	}

	// 파괴된 영지 표시
	private void UpdateLastDestoryedGuildList( ref List<int> IndestoryedNumList )
	{
		// Turns on only the score label and the taller background for each destroyed land. The
		// score text stays whatever SetData last wrote for that slot.
		int _iLandIndex						= 0;
		for( int i = 0; i < IndestoryedNumList.Count; ++i )
		{
			_iLandIndex						= ( IndestoryedNumList[ i ] - 1 );

			// 파괴된 영지는 갱신이 없다. 그러므로 파괴되기 전 보스 마지막 포인트가 늘어나는 영지 표시
			this.LandObjectList[ _iLandIndex ].LandScoreDisplay	= true;
		}
	}
	#endregion
}
