/*
 * Drives the lobby screen of a staged attack mode: it caches the map buttons, enemy panel, fog
 * sprites and the battle marker once in Awake, then redraws them from the shared
 * WebProtocol_DroiyanAttackLobbyInfo object whenever the screen opens or a server reply arrives.
 * Button presses flow through a popup, then RequestDroiyanAttack, which sends the request, then an
 * Ack method that updates labels and calls SetStepIndicate again. That protocol's iCurrentStep and
 * iCurrentDifficult fields are the state every redraw reads. OpenUI does nothing until Awake has
 * finished, and most redraws need Protocol to be non-null.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModeDroiyanAttackUIMng : MainUIParent
{
	/// <summary>
	/// Set true only at the end of Awake, so OpenUI and OnEnable do nothing while the cached
	/// references are still being filled.
	/// </summary>
	bool bInitUI;
	/// <summary>
	/// Five fixed enemy slots under PNEnemyView; EnterMapInfo fills them by index from
	/// Protocol.EnemyHerosInfo.
	/// </summary>
	GameObject[] EnemyFormation = new GameObject[5];
	
	GameObject PNBattleMapList;
	GameObject PNScollView;
	UIScrollView ScollViewMapList;
	GameObject PNEnemyView;
	GameObject PNBottom;
	UIButton BTDifficulty;
	UILabel LBDifficulty;
	UIButton BTRefresh;
	UILabel LBRefresh;
	UILabel LBEnemyName;
	UILabel LBAttackLevel;
	UISprite SPEnemyGrade;
	UICenterOnChild UICenterCH;
	GameObject EnterMapButtonGroup;
	
	/// <summary>
	/// Step buttons keyed by DroiyanAttackButton.Index, built once in Awake from the children of
	/// EnterMapButtonGroup; SetStepIndicate compares these keys with Protocol.iCurrentStep.
	/// </summary>
	private Dictionary<int,GameObject> DicStep = new Dictionary<int,GameObject>( );
	
	GameObject BattleIndicateBody;
	GameObject BattleIndicate;
	UISprite BattleIndicateBodyBG;
	
	/// <summary>
	/// Three fog overlays; SetFogs clears them in order as the current step passes each threshold.
	/// </summary>
	GameObject[] Fogs = new GameObject[3];
	
	/// <summary>
	/// None means no difficulty is chosen yet; while it is None the difficulty button stays enabled
	/// and entering a map is refused.
	/// </summary>
	ResEventDungeon.EDifficulty CurrentDifficultLevel = ResEventDungeon.EDifficulty.None;
	DroiyanAttackButton[] GroupEnterMap = new DroiyanAttackButton[15];
	DroiyanAttackButton[] GroupRewardBox = new DroiyanAttackButton[15];
		
	int AttackLevel = 1;
	int MaxAttackLevel = 15;
	
	string helpTitle;	
	string helpText;
	
	MainLobbyController MainCtrl;
	/// <summary>
	/// Cached from the web controller; InitData and RequestDroiyanAttack fetch it again, and it can
	/// stay null, which most methods check before use.
	/// </summary>
	WebProtocol_DroiyanAttackLobbyInfo Protocol = null;
	UICenterOnClick CenterOnClickComp;
	
	#region UI Event
	/// <summary>
	/// Finds every widget by hierarchy path, so renaming a child in the prefab makes FindChild
	/// return null and the `.gameObject` access throws here.
	/// </summary>
	void Awake ()
	{
		bInitUI = false;
			
		MainCtrl = GameObject.Find( "MainLobbyController" ).GetComponent<MainLobbyController>( );
		
		PNBattleMapList = transform.FindChild( "Anchor_Center/PN_BattleMapList" ).gameObject;
		PNScollView = transform.FindChild( "Anchor_Center/PN_BattleMapList/PN_ClipFrame/PN_ScrollView" ).gameObject;
		ScollViewMapList = transform.FindChild( "Anchor_Center/PN_BattleMapList/PN_ClipFrame/PN_ScrollView" ).GetComponentInChildren< UIScrollView >( );
		
		PNEnemyView = transform.FindChild( "Anchor_Center/PN_EnemyView" ).gameObject;
		// The enemy panel starts hidden and is shown only by EnterMapInfo.
		PNEnemyView.SetActive( false );
		EnemyFormation[ 0 ] = PNEnemyView.transform.FindChild( "Formation_1" ).gameObject;
		EnemyFormation[ 1 ] = PNEnemyView.transform.FindChild( "Formation_2" ).gameObject;
		EnemyFormation[ 2 ] = PNEnemyView.transform.FindChild( "Formation_3" ).gameObject;
		EnemyFormation[ 3 ] = PNEnemyView.transform.FindChild( "Formation_4" ).gameObject;
		EnemyFormation[ 4 ] = PNEnemyView.transform.FindChild( "Formation_5" ).gameObject;
		
		PNBottom = transform.FindChild( "Anchor_Bottom/PN_Bottom" ).gameObject;
		BTDifficulty = PNBottom.transform.FindChild( "BT_Difficulty" ).GetComponent<UIButton>( );
		LBDifficulty = BTDifficulty.transform.FindChild( "Label" ).GetComponent<UILabel>( );
		LBDifficulty.text = Localization.Get( "BossLevelSelectTitle" );
		
		BTRefresh = PNBottom.transform.FindChild( "BT_Refresh" ).GetComponent<UIButton>( );
		LBRefresh = BTRefresh.transform.FindChild( "Label" ).GetComponent<UILabel>( );
		
		LBEnemyName = PNEnemyView.transform.FindChild( "Foreground/LB_EnemyName" ).GetComponent<UILabel>( );
		LBAttackLevel = PNEnemyView.transform.FindChild( "Foreground/LB_AttackLevel" ).GetComponent<UILabel>( );
		SPEnemyGrade = PNEnemyView.transform.FindChild( "Foreground/SP_EnemyGrade" ).GetComponent<UISprite>( );
		
		EnterMapButtonGroup = transform.FindChild( "Anchor_Center/PN_BattleMapList/PN_ClipFrame/PN_ScrollView/Grid/EnterMapButtonGroup" ).gameObject;
		BattleIndicate = EnterMapButtonGroup.transform.FindChild( "Battle_Point" ).gameObject;
		CenterOnClickComp = BattleIndicate.GetComponent< UICenterOnClick >( );
		
		BattleIndicateBody = EnterMapButtonGroup.transform.FindChild( "Battle_Point/BattleIcon" ).gameObject;
		BattleIndicateBodyBG = BattleIndicateBody.transform.FindChild( "Background" ).GetComponent<UISprite>( );
		
		// The marker stays hidden until SetStepIndicate places it on a step.
		BattleIndicate.SetActive( false );
		
		Fogs[ 0 ] = EnterMapButtonGroup.transform.FindChild( "Fog/Sprite_Fog_1" ).gameObject;
		Fogs[ 1 ] = EnterMapButtonGroup.transform.FindChild( "Fog/Sprite_Fog_2" ).gameObject;
		Fogs[ 2 ] = EnterMapButtonGroup.transform.FindChild( "Fog/Sprite_Fog_3" ).gameObject;
		
		Fogs[ 0 ].SetActive( false );
		Fogs[ 1 ].SetActive( false );
		Fogs[ 2 ].SetActive( false );
		
		// Clears the map first, so a second Awake could not hit duplicate keys from an earlier
		// pass.
		DicStep.Clear( );
		for( int i = 0; i < EnterMapButtonGroup.transform.childCount; i++ )
		{
			GameObject go = EnterMapButtonGroup.transform.GetChild( i ).gameObject;
			
			if( null != go )
			{
				DroiyanAttackButton aComp = go.GetComponent< DroiyanAttackButton >( );
				if( null != aComp )
				{
					UIButton btComp = go.GetComponent< UIButton >( );
					if( null != btComp )
					{
						// Reward boxes and enter-map buttons start disabled; SetStepIndicate later
						// enables the ones whose step has been reached.
						if( aComp.eButtonType == DroiyanAttackButton.EDAButtonType.EBT_RewardBoxNormal || 
						    aComp.eButtonType == DroiyanAttackButton.EDAButtonType.EBT_RewardBoxRare || aComp.eButtonType == DroiyanAttackButton.EDAButtonType.EBT_EnterMap )
						{
							btComp.isEnabled = false;
						}
						else
						{
							btComp.isEnabled = true;
						}
					}
					
					if( aComp.eButtonType == DroiyanAttackButton.EDAButtonType.EBT_RewardBoxNormal || aComp.eButtonType == DroiyanAttackButton.EDAButtonType.EBT_RewardBoxRare )
					{
						GameObject rewardBox = go.transform.FindChild( "Box" ).gameObject;
					
						TweenScale twScale = rewardBox.GetComponent< TweenScale >( );
						if( null != twScale )
						{
							twScale.enabled = false;
						}
						
						TweenRotation twRotation = rewardBox.GetComponent<TweenRotation>( );
						if( null != twRotation )
						{
							twRotation.enabled = false;
						}
					}
					else if( aComp.eButtonType == DroiyanAttackButton.EDAButtonType.EBT_EnterMap )
					{
						aComp.SetMasterFlag( false );
					}
					
					// Dictionary.Add throws if two children share the same Index, so every step
					// button under the group needs a unique Index.
					int iIndex = aComp.Index;
					DicStep.Add( iIndex, go );
				}
			}
		}
		
		// The panel is hidden right after setup and is shown again from outside before OpenUI is
		// called.
		gameObject.SetActive( false );
		
		DroiyanAttackGameRuleInfo.InitData( );
		
		helpTitle = Localization.Get( "DroiyanAttackHelp" );
		helpText = Localization.Get( "DroiyanAttackHelpText" );
		
		// Set last so an exception earlier in Awake leaves the screen marked as not ready.
		bInitUI = true;
	}
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnEnable( )
	{
		if( false == bInitUI )
		{
			return;
		}
	}
	
	/// <summary>
	/// Entry point for showing the screen; it only redraws from the current protocol data.
	/// </summary>
	public void OpenUI( )
	{
		if( false == bInitUI )
		{
			return;
		}
		
		InitData( );		
	}
	
	/// <summary>
	/// Re-reads the protocol and rebuilds the refresh label, the step buttons, the fogs and the
	/// difficulty button; AckDoRefresh also calls it after a successful refresh.
	/// </summary>
	public void InitData( )
	{		
		Protocol = Singleton< WebClientController >.instance.GetProtocol( typeof( WebProtocol_DroiyanAttackLobbyInfo ) ) as WebProtocol_DroiyanAttackLobbyInfo;
		
		AttackLevel = 0;
		MaxAttackLevel = ResouceManager.instance.GetDroiyanAttackMaxStage( );
		
		CurrentDifficultLevel = ResEventDungeon.EDifficulty.None;
		
		if( null != Protocol )
		{
			// An unknown server value maps to None through GetDifficultLevel, so the player is
			// asked to pick a difficulty again.
			CurrentDifficultLevel = GetDifficultLevel( Protocol.iCurrentDifficult );
			int iRefreshCount = Protocol.iRefreshCount;
			string strText = string.Empty;
						
			// The builder is shared through Utility.Game, so its length is reset before use and
			// again afterwards, which leaves no text behind for the next caller.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat( Localization.Get( "DroiyanRefresh" ), iRefreshCount.ToString( ) );
			LBRefresh.text = Utility.Game.stringBuilder.ToString( );
			Utility.Game.stringBuilder.Length = 0;
			
			// The scroll position is reset before SetStepIndicate so that its centering maths
			// starts from the default offset.
			ScollViewMapList.ResetPosition( );
			
			SetStepIndicate( );
					
			SetFogs( Protocol.iCurrentStep );
		}
		
		// Once a difficulty is set it is shown on the button and the button is locked; a None
		// value unlocks it with the selection prompt.
		if( ResEventDungeon.EDifficulty.None != CurrentDifficultLevel )
		{
			string strText = GetDifficultyText( CurrentDifficultLevel );
			LBDifficulty.text = strText;
			BTDifficulty.isEnabled = false;
		}
		else
		{
			LBDifficulty.text = Localization.Get( "BossLevelSelectTitle" );
			BTDifficulty.isEnabled = true;
		}
	}
	
	public override void OnCloseUI( )
	{
		base.OnCloseUI( );
		
		gameObject.SetActive( false );
	}
	
	// 난이도
	public void OnClickDifficulty( )
	{
		// Opens the picker only while no difficulty is set; after that, a click does nothing.
		if( ResEventDungeon.EDifficulty.None == CurrentDifficultLevel )
		{
			Singleton_PrefabUI< PopupUI_DifficultySelect >.instance.MessageBox( CallBackDifficultySelect );
		}
	}
	
	// 도움말
	public void OnClickHelp( )
	{
		Singleton_PrefabUI< PopupUI_HelpDesc >.instance.OpenWindow( helpTitle, helpText, null );
	}
	
	//	리프레쉬 도전 횟수 차감
	public void OnClickRefresh( )
	{
		string strMessage = string.Empty;
		
		if( null != Protocol )
		{
			// 현재 진행탭이면서 1번방 미진행일 경우
			if( Protocol.iCurrentStep <= 0 )
			{
				strMessage = Localization.Get( "DroiyanNotice08" );
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, strMessage );
				return;
			}
		}
		
		// A two-button confirmation; only a positive answer reaches CallBackRefresh and uses up a
		// refresh.
		strMessage = Localization.Get( "DroiyanNotice03" );
		Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Both, strMessage, new ResultDelegate( CallBackRefresh ) );
	}
	
	public void CallBackRefresh( bool bResult )
	{
		if( true == bResult )
		{
			// The return value is not used here, because when no refresh count is left
			// RequestDroiyanAttack has already shown its own notice.
			if( RequestDroiyanAttack( WebProtocol_DroiyanAttackLobbyInfo.ReqType.DoRefresh ) == true )
			{
				
			}
		}
	}
	#endregion
	
	#region DDosWebProtocol
	
	void CallBackDifficultySelect( bool bResult )
	{		
		if( true == bResult )
		{
			// If the request could not be sent (no protocol or one already in flight), the failure
			// path of AckChangeDifficult runs with -1 so the button is restored to its selectable
			// state.
			if( false == RequestDroiyanAttack( WebProtocol_DroiyanAttackLobbyInfo.ReqType.ChangeDifficult ) )
			{
				AckChangeDifficult( -1 );
			}
		}
	}
	
	// ProtocolRequest
	bool RequestDroiyanAttack( WebProtocol_DroiyanAttackLobbyInfo.ReqType reqType )
	{
		if( null == Protocol )
		{
			Protocol = Singleton< WebClientController >.instance.GetProtocol( typeof( WebProtocol_DroiyanAttackLobbyInfo ) ) as WebProtocol_DroiyanAttackLobbyInfo;
		}
		
		// Refuses to start a second request while one is still in flight, so a repeated tap sends
		// nothing and returns false.
		if( null == Protocol || true == Protocol.bIsRequesting )
			return false;
		
		Protocol.reqType = reqType;
		
		switch ( reqType )
		{
		case WebProtocol_DroiyanAttackLobbyInfo.ReqType.LobbyInfo:
			break;
			
		case WebProtocol_DroiyanAttackLobbyInfo.ReqType.ChangeDifficult:
			{
				// The chosen index is written into the protocol before sending, and
				// AckChangeDifficult later reads the same field back.
				Protocol.iCurrentDifficult = Singleton_PrefabUI< PopupUI_DifficultySelect >.instance.GetDifficultyIndex( );
				// The same handler is given for both callbacks, so AckChangeDifficult tells
				// success from failure only by whether the error code is zero.
				Protocol.Request( AckChangeDifficult, AckChangeDifficult );
				return true;
			}
			
		case WebProtocol_DroiyanAttackLobbyInfo.ReqType.DoRefresh:
			{
				// With no refresh count left, the player is told so and nothing is sent.
				if( Protocol.iRefreshCount > 0 )
				{
					Protocol.Request( AckDoRefresh, AckDoRefresh );
				}
				else
				{
					string message = Localization.Get( "DroiyanNotice04" );
					Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, message );
					return false;
				}
				
				return true;
			}
		
		// 드로이얀 포상 획득
		case WebProtocol_DroiyanAttackLobbyInfo.ReqType.TakeReward:
			{
				// Returns true without sending; the reward request itself is sent from
				// OnClickRewardBox.
				return true;
			}
		}
		
		// LobbyInfo and any other type fall through to false without a request.
		return false;
	}
	// OnAckacknowledge
	void AckChangeDifficult( int iErroCode )
	{
		// Zero means success; the difficulty is then taken from the protocol field that was set
		// before sending.
		if( iErroCode == 0 )
		{
			CurrentDifficultLevel = GetDifficultLevel( Protocol.iCurrentDifficult );
			
			if( ResEventDungeon.EDifficulty.None != CurrentDifficultLevel )
			{
				BTDifficulty.isEnabled = false;
				LBDifficulty.text = GetDifficultyText( CurrentDifficultLevel );
			}
		}
		else
		{
			// On failure the button is unlocked only if no difficulty was already set, so an
			// earlier valid choice stays locked.
			if( ResEventDungeon.EDifficulty.None == CurrentDifficultLevel )
			{
				LBDifficulty.text = Localization.Get( "BossLevelSelectTitle" );
				BTDifficulty.isEnabled = true;
			}
		}
		
		// Runs after either outcome so the step buttons match the protocol state.
		ScollViewMapList.ResetPosition( );
		SetStepIndicate( );
	}
	
	void AckDoRefresh( int iErroCode )
	{
		if( iErroCode == 0 )
		{
			// Only a successful refresh redraws; on failure the current view is left as it was.
			ScollViewMapList.ResetPosition( );

			InitData( );	
		}
	}
	#endregion
	
	
	#region MapClickEnemyMapInfo
	
	// 몬스터 정보창 Close
	public void OnClickEnemyView_Close( )
	{
		if( true == PNEnemyView.gameObject.activeSelf )
		{
			PNEnemyView.SetActive( false );
		}
	}	
	
	// 입장할 단계가 몬스터 창 보여주기
	public void OnClickEnterMapInfo( GameObject Clicked )
	{
		if( null == Clicked )
			return;
		
		DroiyanAttackButton aComp = Clicked.gameObject.GetComponent< DroiyanAttackButton >( );
		if( null == aComp )
			return;
		
		// Only enter-map buttons open the enemy panel; reward boxes go through OnClickRewardBox.
		if( aComp.eButtonType != DroiyanAttackButton.EDAButtonType.EBT_EnterMap )
			return;
		
		//이미 열려있을 때 누르면 닫기 
		if( true == PNEnemyView.gameObject.activeSelf )
		{
			// The panel is closed first; if every check below passes, EnterMapInfo opens it again
			// with fresh data, and any early return leaves it closed.
			PNEnemyView.SetActive( false );
		}
		
		if( null != Protocol )
		{
			// 이미 지난 단계 버튼 입장 불가
			if( Protocol.iCurrentStep > aComp.Index )
			{
				return;
			}
			
			// A step cannot be entered before a difficulty is chosen.
			if( ResEventDungeon.EDifficulty.None == GetDifficultLevel( Protocol.iCurrentDifficult ) )
			{
				string Message = Localization.Get( "DroiyanNotice02" );
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, Message );
				return;
			}
			
			// An empty enemy list means the enemy data could not be loaded, so the panel is not
			// shown.
			if( Protocol.GetEnemyCount( ) <= 0 )
			{
				string Message = Localization.Get( "ErrorLoadEnemyInfo" );
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, Message );
				return;
			}
			
			// The clicked step is not passed on; the panel always describes Protocol.iCurrentStep
			// and the enemy data in Protocol.
			EnterMapInfo( );
		}
	}
	
	public void EnterMapInfo( )
	{
		if( false == PNEnemyView.gameObject.activeSelf )
		{
			//입장 시 EnemyInfo 보여주기
			PNEnemyView.SetActive( true );
		}
		
		// 몬스터 정보 출력
		ResDroiyanAttackBotInfo botInfo = ResouceManager.instance.GetDroiyanAttackBotInfo( Protocol.EnemyGrade );
		
		// If no bot info exists for the grade, the name and the insignia sprite are blanked rather
		// than left from an earlier display.
		LBEnemyName.text = botInfo != null ? botInfo.BotName : string.Empty;
		SPEnemyGrade.spriteName = botInfo != null ? botInfo.InsigniaIcon : string.Empty;
		
		Utility.Game.stringBuilder.Length = 0;
		// The format receives the battle index for the current step and the maximum stage count,
		// both looked up through ResouceManager.
		Utility.Game.stringBuilder.AppendFormat( Localization.Get( "DroiyanAttackLevel" ), ResouceManager.instance.GetDroiyanAttackBattleIndex( Protocol.iCurrentStep ), ResouceManager.instance.GetDroiyanAttackMaxStage( ) );
		LBAttackLevel.text = Utility.Game.stringBuilder.ToString( );
		Utility.Game.stringBuilder.Length = 0;
		
		// 적군 정보 5명 출력
		for( int i = 0; i < EnemyFormation.Length; ++i )
		{
			FormationButton comp = EnemyFormation[ i ].GetComponent< FormationButton >( );
						
			if( null != comp )
			{
				// Indexes by slot number, so Protocol.EnemyHerosInfo needs at least as many
				// entries as EnemyFormation has slots (five).
				HeroInfo info = Protocol.EnemyHerosInfo[ i ];
				
				if( null != info )
				{
					// The dead flag is looked up by hero UID in DroiyanAttackGameRuleInfo, which
					// holds which enemies are already defeated.
					bool bDied = DroiyanAttackGameRuleInfo.IsDeadEnemy( info.UID );
					
					comp.SetHeroInfo( info );
					comp.ActiveDied( bDied );
				}
				else
				{
					// A null entry clears that slot; ActiveDied is not called for it.
					comp.SetHeroInfo( null );
				}
			}
		}
	}
	
	/// <summary>
	/// Fills the enemy slots from the arena user-info protocol instead of the lobby protocol, marks
	/// every filled slot as died, and clears slots past the end of heroList.
	/// </summary>
	public void TEST_AckArenaGetUserInfo( int iErrorCode )
	{
		if( iErrorCode == 0 )
		{
			WebProtocol_ArenaGetUserInfo protocol = Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_ArenaGetUserInfo ) ) as WebProtocol_ArenaGetUserInfo;
			
			if( null != protocol )
			{
				for( int i = 0; i < EnemyFormation.Length; ++i )
				{
					if( protocol.heroList.Count > i )
					{
						HeroInfo info = protocol.heroList[ i ];
						EnemyFormation[ i ].GetComponent<FormationButton>( ).SetHeroInfo( info );
						EnemyFormation[ i ].GetComponent<FormationButton>( ).ActiveDied( true );
					}
					else
						EnemyFormation[ i ].GetComponent<FormationButton>( ).SetHeroInfo( null );
				}
			}
		}
	}
	
	// 모험의 적군정보보기
	public void OnClick_EnemyViewInfo( )
	{
		if( null != Protocol )
		{
			// Null entries are skipped, so the hero popup lists only the enemies that exist.
			for( int i = 0; i < Protocol.EnemyHerosInfo.Length; ++i )
			{
				HeroInfo info = Protocol.EnemyHerosInfo[ i ];
				
				if( null == info )
					continue;
				
				Singleton_PrefabUI< PopupUI_FriendHeroView >.instance.AddHeroInfo( info );
			}
	
			// AddHeroInfo is called for every hero before the window opens, so the popup has its
			// list when it appears.
			Singleton_PrefabUI< PopupUI_FriendHeroView >.instance.OpenWindow( PopupUI_FriendHeroView.UIType.DoriyanAttack, string.Empty  );
		}
	}
	
	// 모험의 덱View로 갈 수 있는 
	public void OnClickEnterDeckUI( )
	{
		if( null != MainCtrl )
		{
			MainCtrl.OnClickDroiyanAttackDeckUI( );
		}
	}
	#endregion
	
	#region Map Reward
	// 포상 획득
	public void OnClickRewardBox( GameObject Clicked )
	{
		if( null == Clicked )
		{
			return;
		}
		
		DroiyanAttackButton aComp = Clicked.gameObject.GetComponent< DroiyanAttackButton >( );
		if( null == aComp )
		{
			return;
		}
		
		if( aComp.eButtonType != DroiyanAttackButton.EDAButtonType.EBT_RewardBoxNormal && 
		    aComp.eButtonType != DroiyanAttackButton.EDAButtonType.EBT_RewardBoxRare )
		{
			return;
		}
		
		// This local instance is fetched separately from the Protocol field; the request type is
		// written to it, while the request is sent through Protocol.
		WebProtocol_DroiyanAttackLobbyInfo protocol = Singleton< WebClientController >.instance.GetProtocol( typeof( WebProtocol_DroiyanAttackLobbyInfo ) ) as WebProtocol_DroiyanAttackLobbyInfo;	
		
		if( null != Protocol )
		{
			// 이미 지난 단계 버튼 입장 불가
			if( Protocol.iCurrentStep > aComp.Index )
			{
				return;
			}
		}
		
		// When the hero or equipment storage is full, a popup is shown and no reward request is
		// sent.
		if( false == CheckFullHeroAndItem( MessageBoxCallBack_FullHero, MesssageBoxCallBack_FullEquipment ) )
		{
			return;
		}
		
		if( null != Protocol )
		{
			// The request is sent only when the cached Protocol exists.
			protocol.reqType = WebProtocol_DroiyanAttackLobbyInfo.ReqType.TakeReward;
			Protocol.Request( AckRewardBox, AckRewardBox );
		}
	}
	
	public void AckRewardBox( int iErrorCode )
	{
		if( iErrorCode == 0 )
		{
			// Success opens the reward popup with empty title and text.
			Singleton_PrefabUI< PopupMessageBox_RewardItems >.instance.MessageBox( MessageBoxType.MBT_Confirm, string.Empty, string.Empty );
		}
		
		// The step view is redrawn after success or failure so the box icons match the protocol.
		SetStepIndicate( );
	}
	
	void MessageBoxCallBack_FullHero( bool bResult )
	{
		// A positive answer only closes the popup; the other button opens the hero screen so the
		// player can free space.
		if( true == bResult )
			return;
		
		if( null != MainCtrl )
		{
			MainCtrl.ButtonClick_Hero( );
		}
	}
	
	void MesssageBoxCallBack_FullEquipment( bool bResult )
	{
		if( true == bResult )
			return;
		
		if( null != MainCtrl )
		{
			MainCtrl.OnClickItemMng( );
		}
	}
	
	#endregion
	
	#region Utility
	/// <summary>
	/// Returns an empty string for None or any value not listed.
	/// </summary>
	public string GetDifficultyText( ResEventDungeon.EDifficulty eType )
	{
		string strDifficul = string.Empty;
		
		switch( eType )
		{
		case ResEventDungeon.EDifficulty.VeryEasy:
			{
				strDifficul = Localization.Get( "DifficultyVeryEasy" );
			}
			break;
		case ResEventDungeon.EDifficulty.Easy:
			{
				strDifficul = Localization.Get( "DifficultyEasy" );
			}
			break;
		case ResEventDungeon.EDifficulty.Normal:
			{
				strDifficul = Localization.Get( "DifficultyNormal" );
			}
			break;
		case ResEventDungeon.EDifficulty.Hard:
			{
				strDifficul = Localization.Get( "DifficultyHard" );
			}
			break;
		case ResEventDungeon.EDifficulty.VeryHard:
			{
				strDifficul = Localization.Get( "DifficultyVeryHard" );
			}
			break;
		case ResEventDungeon.EDifficulty.Diabolic:
			{
				strDifficul = Localization.Get( "DifficultyDiabolic" );
			}
			break;
		}
		
		return strDifficul;
	}
	
	/// <summary>
	/// Maps a raw server integer onto the enum; any value that matches no member, such as -1, gives
	/// None.
	/// </summary>
	public ResEventDungeon.EDifficulty GetDifficultLevel( int difficultLevel )
	{
		ResEventDungeon.EDifficulty eDifficult = ResEventDungeon.EDifficulty.None;
		switch( difficultLevel )
		{
		case (int) ResEventDungeon.EDifficulty.VeryEasy:
			eDifficult = ResEventDungeon.EDifficulty.VeryEasy;
			break;
			
		case (int) ResEventDungeon.EDifficulty.Easy:
			eDifficult = ResEventDungeon.EDifficulty.Easy;
			break;
			
		case (int) ResEventDungeon.EDifficulty.Normal:
			eDifficult = ResEventDungeon.EDifficulty.Normal;
			break;
			
		case (int) ResEventDungeon.EDifficulty.Hard:
			eDifficult = ResEventDungeon.EDifficulty.Hard;
			break;
			
		case (int) ResEventDungeon.EDifficulty.VeryHard:
			eDifficult = ResEventDungeon.EDifficulty.VeryHard;
			break;
			
		case (int) ResEventDungeon.EDifficulty.Diabolic:
			eDifficult = ResEventDungeon.EDifficulty.Diabolic;
			break;
		
		default:
			eDifficult = ResEventDungeon.EDifficulty.None;
			break;
		}
		
		return eDifficult;
	}
	
	/// <summary>
	/// Enables the buttons of passed steps, highlights the current step, places the battle marker
	/// and scrolls the map to it; it returns at once when Protocol is null.
	/// </summary>
	public void SetStepIndicate( )
	{
		if( null != Protocol )
		{
			int currentStep = Protocol.iCurrentStep;
			
			foreach( var i in DicStep )
			{
				GameObject child = i.Value;
				if( null != child )
				{
					UIButton btnComp = child.GetComponent<UIButton>( );
					if( null != btnComp )
					{
						DroiyanAttackButton droiyanComp = child.GetComponent<DroiyanAttackButton>( );
						
						if( null != droiyanComp )
						{
							if( droiyanComp.eButtonType != DroiyanAttackButton.EDAButtonType.EBT_None )
							{
								// Example: with currentStep 4, keys 1 to 3 are enabled and 4
								// upward are disabled here, and key 4 is then re-enabled below as
								// the step to play.
								if( i.Key < currentStep )
								{
									btnComp.isEnabled = true;
								}
								else
								{
									btnComp.isEnabled = false;
								}
							}
						}
					}
					
					SetRewardBoxImageAndMasterFlag( child);
				}
			}

			if( DicStep.ContainsKey( currentStep ) )	// 진행할 단계 버튼을 활성화 시켜줌
			{
				GameObject goStep = DicStep[ currentStep ];
				if( null != goStep )
				{
					UIButton btnComp = goStep.GetComponent<UIButton>( );
					if( null != btnComp )
					{
						btnComp.isEnabled = true;
					}
					
					SetRewardBoxImageAndMasterFlag( goStep );
					
					// The marker is shown on the current step and takes its look from that
					// button's type.
					SetBattleIndicate( goStep, true );
				}
			}
			else	// 진행단계가 없는 경우 또는 최대 단계 성공한 경우
			{
				// Step 0 or less means nothing has been played, so the marker is moved to step 1
				// but kept hidden.
				if( currentStep <= 0 )
				{
					if( DicStep.ContainsKey( 1 ) )
					{
						SetBattleIndicate( DicStep[ 1 ], false );
					}
				}
				else if( currentStep > ResouceManager.instance.GetDroiyanAttackMaxStep( ) )
				{
					int iMaxStep = ResouceManager.instance.GetDroiyanAttackMaxStep( );
					if( DicStep.ContainsKey( iMaxStep ) )
					{
						SetBattleIndicate( DicStep[ iMaxStep ], false );
					}
				}
			}
			
			if( null != CenterOnClickComp && null != ScollViewMapList && null != ScollViewMapList.panel )
			{
				
				Vector3[] vWorldPos = ScollViewMapList.panel.worldCorners;
				
				// Corners 0 and 2 are opposite corners of the panel, so their midpoint is the
				// world-space centre of the visible area.
				Vector3 vWorldViewCenter = ( vWorldPos[ 2 ] + vWorldPos[ 0 ] ) * 0.5f;
				
				Transform panelTrans = ScollViewMapList.panel.cachedTransform;
							
				Vector3 vLocalChildPos = panelTrans.InverseTransformPoint( BattleIndicate.gameObject.transform.position );
				Vector3 vLocalCenter = panelTrans.InverseTransformPoint( vWorldViewCenter );
				
				Vector3 vWorldLeftTop = panelTrans.InverseTransformPoint( ScollViewMapList.panel.worldCorners[ 0 ] );
				Vector3 vWorldRightBot = panelTrans.InverseTransformPoint( ScollViewMapList.panel.worldCorners[ 3 ] );
				
				// Half the extents come from the distances between corners 0 and 3, converted into
				// panel-local space first.
				Vector2 vHarfSize = new Vector2( Mathf.Abs( vWorldLeftTop.x - vWorldRightBot.x ) * 0.5f, Mathf.Abs( vWorldLeftTop.y - vWorldRightBot.y ) * 0.5f );
							
				Vector3 v = vLocalChildPos - vLocalCenter;
				
				// 맨 오른쪽으로 끝 단계일 경우
				if( ( vLocalChildPos.x + vHarfSize.x ) > ScollViewMapList.bounds.max.x )
				{
					// If centering the marker would push the view past the right edge of the
					// content, the scroll view is dragged fully to its right end instead.
					ScollViewMapList.SetDragAmount( 1.0f, 0.0f, false );
				}
				else
				{
					// Otherwise the marker's UICenterOnClick centers the view on it.
					CenterOnClickComp.OnCenterPos( );
				}
			}
		}
	}
	
	public void OnCenter( GameObject centerObject )
	{
		
	}
	
	public void OnFinished( )
	{
		
	}
	
	/// <summary>
	/// Picks which reward-box icon to show, and whether it animates, from the box's step index
	/// compared with the current step; enter-map buttons get a master flag instead.
	/// </summary>
	public void SetRewardBoxImageAndMasterFlag( GameObject go )
	{
		if( null == go )
			return;
		
		DroiyanAttackButton aComp = go.GetComponent< DroiyanAttackButton >( );
		if( null != aComp )
		{
			if( aComp.eButtonType == DroiyanAttackButton.EDAButtonType.EBT_RewardBoxNormal || 
			    aComp.eButtonType == DroiyanAttackButton.EDAButtonType.EBT_RewardBoxRare )
			{
				
				Transform boxObj = go.transform.FindChild( "Box" );
				if( null == boxObj )
					return;
				
				GameObject rewardBox = boxObj.gameObject;
				
				TweenScale twScale = rewardBox.GetComponent< TweenScale >( );
				if( null != twScale )
				{
					twScale.enabled = false;
				}
				
				TweenRotation twRotation = rewardBox.GetComponent<TweenRotation>( );
				if( null != twRotation )
				{
					twRotation.enabled = false;
				}
				
				Transform reward_1 = go.transform.FindChild( "Box/Icon_RandomBox_1" );
				if( null != reward_1 )
				{
					reward_1.gameObject.SetActive( false );
				}
				
				Transform reward_2 = go.transform.FindChild( "Box/Icon_RandomBox_2" );
				if( null != reward_2 )
				{
					reward_2.gameObject.SetActive( false );
				}
				
				Transform reward_3 = go.transform.FindChild( "Box/Icon_RandomBox_3" );
				if( null != reward_3 )
				{
					reward_3.gameObject.SetActive( false );
				}
								
				// Icon 1 (future) is the default, and it is also used when Protocol is null.
				int iIndex = 1;
				
				if( null != Protocol )
				{
					if( Protocol.iCurrentStep == aComp.Index )
					{
						iIndex = 2;
					}
					else if( Protocol.iCurrentStep > aComp.Index )
					{
						iIndex = 3;
					}
				}
								
				// Example: with current step 5, a box at index 7 shows icon 1, one at index 5
				// shows icon 2 and its scale and rotation tweens play, and one at index 3 shows
				// icon 3.
				switch( iIndex )
				{
				case 1:
					{
						if( null != reward_1 )
						{
							reward_1.gameObject.SetActive( true );
						}
					}
					break;
					
				case 2:
					{
						if( null != reward_2 )
						{
							reward_2.gameObject.SetActive( true );
							
							if( null != twScale )
							{
								twScale.enabled = true;                          
							}
							
							if( null != twRotation )
							{
								twRotation.enabled = true;
							}
						}
					}
					break;
				case 3:
					{
						if( null != reward_3 )
						{
							reward_3.gameObject.SetActive( true );
						}
					}
					break;
					
				default:
					break;
				}
			}
			else if( aComp.eButtonType == DroiyanAttackButton.EDAButtonType.EBT_EnterMap )
			{
				// The master flag is set only on steps already passed; the current step and later
				// steps are cleared.
				bool bMaster = false;
				if( Protocol.iCurrentStep > aComp.Index )
				{
					bMaster = true;
				}
				
				aComp.SetMasterFlag( bMaster );
			}
		}
	}
	
	/// <summary>
	/// Checks the full hero and item.
	/// </summary>
	/// <returns><c>true</c>, if full hero and item was checked, <c>false</c> otherwise.</returns>
	/// <param name="msgCallbackFullHero">Message callback full hero.</param>
	/// <param name="msgCallbackFullItem">Message callback full item.</param>
	public bool CheckFullHeroAndItem( ResultDelegate msgCallbackFullHero, ResultDelegate msgCallbackFullItem )
	{
		// Each check runs only if its callback is given; the first full inventory shows its popup
		// and returns false, and true means nothing is full.
		if( null != msgCallbackFullHero )
		{
			// Full means at or over capacity: for example, 100 heroes with 100 slots already
			// blocks.
			if( Singleton<AccountInfo>.instance.HeroCount >= Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount )
			{
				string notice = Localization.Get( "ErrorFullHeroInventory" );
				string title = Localization.Get( "WarningTitle" );
				string confirm = Localization.Get( "Confirm" );
				string cancel = Localization.Get( "UITopInfoDeckTitle" );
				
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Both, notice, msgCallbackFullHero, title, confirm, cancel, TextAlignment.Left );
				return false;
			}
		}
		if( null != msgCallbackFullItem )
		{
			int itemInven = Singleton<AccountInfo>.instance.EquipmentCount_InInventory;
			if( itemInven >= Singleton<AccountInfo>.instance.Account.TotalItemInvenCount )
			{
				string notice = Localization.Get( "ErrorFullItemInventory" );
				string title = Localization.Get( "WarningTitle" );
				string confirm = Localization.Get( "Confirm" );
				string cancel = Localization.Get( "UITopInfoItemTitle" );
				
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Both, notice, msgCallbackFullItem, title, confirm, cancel, TextAlignment.Left );
				return false;
			}
			
			// Badges reuse the equipment callback, so that message box's other button also leads
			// to the item screen.
			itemInven = Singleton<AccountInfo>.instance.BadgeCount_InInventory;
			if( itemInven >= Singleton<AccountInfo>.instance.Account.TotalBadgeInvenCount )
			{
				string notice = Localization.Get( "ErrorFullBadgeInventory" );
				string title = Localization.Get( "WarningTitle" );
				string confirm = Localization.Get( "Confirm" );
				string cancel = Localization.Get( "UITopInfoItemTitle" );
				
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Both, notice, msgCallbackFullItem, title, confirm, cancel, TextAlignment.Left );
				return false;
			}
		}
		
		return true;
	}
	/// <summary>
	/// All fogs are switched on first and then cleared by threshold: step 10 hides only fog 0, step
	/// 16 hides fogs 0 and 1, and step 22 or more hides all three.
	/// </summary>
	public void SetFogs( int iStep )
	{
		//Active로 전처리
		Fogs[ 0 ].SetActive( true );
		Fogs[ 1 ].SetActive( true );
		Fogs[ 2 ].SetActive( true );
		
		if( iStep >= 22 )
		{
			Fogs[ 0 ].SetActive( false );
			Fogs[ 1 ].SetActive( false );
			Fogs[ 2 ].SetActive( false );
		}
		else if( iStep >= 16 )
		{
			Fogs[ 0 ].SetActive( false );
			Fogs[ 1 ].SetActive( false );
		}
		else if( iStep >= 8 )
		{
			Fogs[ 0 ].SetActive( false );
		}
	}
	
	/// <summary>
	/// Moves the single battle marker onto a step button and sets its visibility; a null target
	/// leaves the marker unchanged.
	/// </summary>
	public void SetBattleIndicate( GameObject go, bool bView )
	{
		if( null == go )
		{
			return;
		}
		
		BattleIndicate.SetActive( bView );
		// Copying localPosition works because the marker and the step buttons are children of the
		// same EnterMapButtonGroup.
		BattleIndicate.transform.localPosition = go.transform.localPosition;

		DroiyanAttackButton aComp = go.GetComponent< DroiyanAttackButton >( );
		if( null != aComp )
		{
			// The battle icon is shown only on enter-map steps, with its background reset to
			// white; a button with no DroiyanAttackButton leaves the icon as it was.
			if( aComp.eButtonType != DroiyanAttackButton.EDAButtonType.EBT_EnterMap )
			{
				BattleIndicateBody.SetActive( false );
			}
			else
			{
				BattleIndicateBody.SetActive( true );
				BattleIndicateBodyBG.color = Color.white;
			}
		}
	}
	#endregion
}
