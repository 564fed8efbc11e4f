/*
 * Runs one round of a guild-versus-guild team battle, using the arena controller's two-team flow.
 * The two team scores live in the guild VS web protocol: Init loads them into the kill counters,
 * and RequestStoryModeEnd writes them back, capped at the maximum score. If neither team has
 * reached the maximum, the server is told the round ended, the round number is raised, and the
 * same scene is reloaded, so the next round starts from the stored scores. Once either team
 * reaches the maximum, the server is told the match ended and the result panel shows points and
 * final scores. The battle start, the round banners and the forced end of the match at the score
 * limit also live here.
 */
using UnityEngine;
using System.Collections;

public class GameController_GuildVS : GameController_Arena7
{
	UIBattleGuildVSStartInfo	UIGuildVSStart;

	/// <summary>
	/// Shared protocol object that carries the team scores, the current round, heroes and
	/// formations across scene reloads between rounds.
	/// </summary>
	WebProtocol_GuildVSInGame	guildVSInGame;

	protected override void Init()
	{
		//지형이 생성되기전에 해줘야한다.
		LoadingController.ReassignShaders(); 

		guildVSInGame	= (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));

		// Kill counters resume from the stored scores so that a reloaded round keeps the match
		// total.
		AllyKillCount	= guildVSInGame.byOurTeamScore;
		EnemyKillCount	= guildVSInGame.byTheirTeamScore;

		base.Init();
	}

	protected override void InitBattleMessage()
	{
		Transform trCamera			= GameObject.FindGameObjectWithTag("UIMsgCamera").transform;
		Transform UIPanel			= trCamera.transform.FindChild( "BattleMsgNormalAnchor" );
		UIBattleMessage				= UIPanel.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();

		UIBattleMessage.InitUI();
		UIBattleResult				= UIBattleMessage.InitGuildVSBattleMode();

		GameObject		PopupPrefab			= Instantiate( Resources.Load("Prefabs/UI/PnBattleGuildVSStart" ), Vector3.zero, Quaternion.identity ) as GameObject;
		PopupPrefab.transform.parent		= UIPanel;
		// The start-info panel is placed 800 units to the right within the anchor.
		PopupPrefab.transform.localPosition	= new Vector3(800.0f, 20.0f, 0.0f);
		PopupPrefab.transform.localScale	= Vector3.one;

		float	maxScreenHeight			= Screen.height;
		float	designedScreenHeight	= 450.0f;

		// Scales the panel against an 800x450 design. At 2048x1536 the scale is 1536/450 ≈ 3.41,
		// the design width is about 2731 and the ratio is 0.75. At any 16:9 resolution the ratio
		// is 1.
		float	retinaScale				= maxScreenHeight / designedScreenHeight;

		float	maxScreenWidth			= Screen.width;
		float	designedScreenWidth		= 800.0f * retinaScale;

		float	scaleRatio				= maxScreenWidth / designedScreenWidth;

		Vector3 localScale				=	PopupPrefab.transform.localScale;

		localScale						*= scaleRatio;
		PopupPrefab.transform.localScale=	localScale;

		UIGuildVSStart					= PopupPrefab.GetComponent<UIBattleGuildVSStartInfo>();

		UIGuildVSStart.InitUI(this, UIBattleMessage);
	}

	/// <summary>
	/// Only round 1 gets the preview, which lasts 6 seconds. The panel is shown only while
	/// CurrentArea is below 2, but round 1 still waits 6 seconds. Later rounds return 0, so there
	/// is no wait.
	/// </summary>
	protected float StartPriviewBattleMeessage()
	{
		if(guildVSInGame.byCurRound == 1)
		{
			if( CurrentArea < 2)
			{
				UIGuildVSStart.SetGameInfo();
				
				UIGuildVSStart.PlayArenaBattleInfo(3.0f, false);
			}

			return 6f;
		}

		return 0f;
	}

	protected override float StartBattleMessage()
	{
		if( CurrentArea < 2)
		{
			UIGuildVSStart.SetRoundInfo( guildVSInGame.byCurRound );
			
			UIGuildVSStart.PlayArenaBattleInfo(3.0f, false);
		}

		return 6f;
	}

	/// <summary>
	/// Runs the preview wait, then the round banner wait, then starts the timer and marks the
	/// battle as begun. This order keeps the timer from running during the banners.
	/// </summary>
	protected override IEnumerator BattleReady()
	{
		float t = StartPriviewBattleMeessage();

		yield return new WaitForSeconds(t);

		t = StartBattleMessage();

		yield return new WaitForSeconds(t);

		StartCoroutine(UpdateTime());

		InitDiedStarterUnit();

		battleState = BattleState.BattleBegin;
	}

	protected override IEnumerator BattleWaiting()
	{
		ChangeArea(CurrentArea);

		//Wait for spawning units
		yield return new WaitForSeconds(1f);

		// Records the position of the last trigger in the array as the current area's trigger
		// position. Every trigger is disabled.
		for( int j = 0; j < triggers.Length; ++j)
		{
			vCurretnAreaTriggerPos = triggers[j].transform.position;
			triggers[j].gameObject.SetActive(false);
		}

		//모든 유닛들이 도착해서 AI가 Wait가 될때까지 기다린다.
		while(!CheckStateAIContollers(AIController.State.Wait, false))
		{
			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(0.1f);

		//주요 유닛들이 Stay 상태가 될때까지 기다린다.
		while(true)
		{
			if(CheckStateAIContollers(AIController.State.Wait, false))
			{
				battleState = BattleState.BattleReady;
				break;
			}
			
			yield return new WaitForSeconds(0.1f);
		}

		//전투 진행 개념 중 지역 변경 처리
		CompletedMoveArea();

		// Pushes the restored scores to the arena display once the units have settled.
		ArenaPC.SetKillCountAlly( (int)AllyKillCount );
		ArenaPC.SetKillCountEnemy( (int)EnemyKillCount );

		yield return null;
	}

	protected override void RequestStoryModeEnd()
	{
		// Scores are capped at GUILD_VS_MAX_TEAM_SCORE and stored as bytes, so they fit the
		// protocol and never exceed the limit.
		guildVSInGame.byOurTeamScore	= (byte)Mathf.Min(Utility.Game.GUILD_VS_MAX_TEAM_SCORE, AllyKillCount);
		guildVSInGame.byTheirTeamScore	= (byte)Mathf.Min(Utility.Game.GUILD_VS_MAX_TEAM_SCORE, EnemyKillCount);


		// When either capped score has reached the limit, the match-end request is sent. Otherwise
		// only the round-end request is sent, and its callback reloads the scene.
		if(guildVSInGame.byOurTeamScore >= Utility.Game.GUILD_VS_MAX_TEAM_SCORE || guildVSInGame.byTheirTeamScore >= Utility.Game.GUILD_VS_MAX_TEAM_SCORE)
		{
			guildVSInGame.reqType = WebProtocol_GuildVSInGame.ReqType.GuildVSEnd;
			guildVSInGame.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
		
		}
		else
		{
			guildVSInGame.reqType = WebProtocol_GuildVSInGame.ReqType.GuildVSRoundEnd;
			guildVSInGame.Request(NetworkCallback_RoundEnd, NetworkCallback_RoundEnd);
		}
	}

	/// <summary>
	/// Stops music, restores normal time scale and clears the sound, effect and projectile pools
	/// before the map scene is reloaded for the next round.
	/// </summary>
	void CompletedRestartFadeOut()
	{
		Singleton<MusicManager>.instance.StopAllMusic(1);
		Time.timeScale = 1f;
		Singleton<SoundManager>.instance.Clear();
		Singleton<EffectPool>.instance.Clear();
		Singleton<ProjectilePool>.instance.Clear();

		Application.LoadLevel(LoadingController.mapInfo.SceneName);
	}

	protected void NetworkCallback_RoundEnd(int iErrorCode) 
	{
		// Error 763 leads to a logout and 1286 to the lobby. Only 0 advances the round.
		if (iErrorCode == 763) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox (MessageBoxType.MBT_Confirm, Localization.Get ("ErrorHackNormal"), MessageBoxCallback_Logout, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

		} else if (iErrorCode == 1286) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox (MessageBoxType.MBT_Confirm, Localization.Get ("GuildVSErrorModeStart"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		} else if(iErrorCode == 0) {

			// The round counter is raised before the reload, so the next scene's preview and
			// banners see the new round.
			guildVSInGame.byCurRound++;
			
			screenChanger.gameObject.SetActive(true);

			screenChanger.FadeOut(0.3f, CompletedRestartFadeOut);
		}
	}
	
	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if (iErrorCode == 763) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox (MessageBoxType.MBT_Confirm, Localization.Get ("ErrorHackNormal"), MessageBoxCallback_Logout, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

		} else if (iErrorCode == 1286) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox (MessageBoxType.MBT_Confirm, Localization.Get ("GuildVSErrorModeStart"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		} else if(iErrorCode == 0) {
			// On a successful match end, fills the result panel with the server's point values and
			// the final scores, with index 0 for our team and 1 for theirs, then ends the game UI.
			UIBattleResult.SetTakeBattlePoint(guildVSInGame.resultInfo.fortressBonus, guildVSInGame.resultInfo.AcquiredPoint, 0, 0);
			UIBattleResult.SetArenaKillCount(0, guildVSInGame.byOurTeamScore);
			UIBattleResult.SetArenaKillCount(1, guildVSInGame.byTheirTeamScore);

			UIBattleMessage.EndGame();
		}
	}

	/// <summary>
	/// Both clear states end the match the same way. The win or loss banner appears only if the
	/// displayed kill count has actually reached the limit.
	/// </summary>
	protected override BattleState	BattleEndMsg()
	{
		BattleState retState = BattleState.BattleEnd;
		switch( BattleMsg )
		{
		case EBattleMsgState.AreaClear:
		case EBattleMsgState.WinMap:
			{
				ClientClearArea();
				ClientClearMap();

				if( AllyKillCount_Display >= Utility.Game.GUILD_VS_MAX_TEAM_SCORE)
					UIBattleMessage.LastWinMesssage(Localization.Get("GuildVSModeWin"));

				retState = BattleState.BattleEnd;
				break;
			}
		case EBattleMsgState.Failed:
			{
				ClientFailedArea();

				if( EnemyKillCount_Display >= Utility.Game.GUILD_VS_MAX_TEAM_SCORE)
					UIBattleMessage.FailMesssage(Localization.Get("GuildVSModeFail"));
				
				retState = BattleState.BattleExit;
				break;
			}
		}

		BattleMsg = EBattleMsgState.None;

		return retState;
	}

	/// <summary>
	/// Ends the match as soon as one side's displayed score reaches the limit and is strictly
	/// ahead. Otherwise, including a tie at the limit, it falls back to the arena's unit-based
	/// check.
	/// </summary>
	protected override bool UpdateAilveUnits()
	{
		int DiedTeam = 0;

		if (AllyKillCount_Display >= Utility.Game.GUILD_VS_MAX_TEAM_SCORE && AllyKillCount_Display > EnemyKillCount_Display)
		{
			bStartCount = false;

			BattleMsg = EBattleMsgState.WinMap;

			DiedTeam = 0;
		}
		else if (EnemyKillCount_Display >= Utility.Game.GUILD_VS_MAX_TEAM_SCORE && AllyKillCount_Display < EnemyKillCount_Display)
		{
			bStartCount = false;

			BattleMsg = EBattleMsgState.Failed;

			DiedTeam = 1;
		}
		else
		{
			return base.UpdateAilveUnits();
		}

		// Jumping to the last area marks the whole map as cleared.
		CurrentArea = MaxArea;
		ClearArea	= CurrentArea;
		ClearWave	= CurrentWave;

		//Dead
		for (int i = 0; i < ListUnits.Count; ++i)
		{
			if(ListUnits[i].RealTeamIndex != DiedTeam)
			{
				if (!ListUnits[i].bIsDied)
					ListUnits[i].Died();
			}
		}

		ListUnits.Clear();

		return true;
	}

	/// <summary>
	/// Heroes and formations come from the guild VS protocol rather than the arena's own data.
	/// </summary>
	protected override HeroInfo GetHeroInfo(int InTeamIndex, int InOrder)
	{
		return guildVSInGame.GetHeroInfo(InTeamIndex, InOrder);
	}

	protected override ArenaFormationTable.EFormationType GetFormation(int InTeamIndex)
	{
		return guildVSInGame.GetFormation(InTeamIndex);
	}

	protected override int GetMaxGameScore()
	{
		return Utility.Game.GUILD_VS_MAX_TEAM_SCORE;
	}
}
