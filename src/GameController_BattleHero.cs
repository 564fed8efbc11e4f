/*
 * Fights one area against the opposing user's heroes listed in the cached HeroBattleStart
 * protocol. Init caches that protocol and InitEnemies spawns its heroes on side 1. The end request
 * sends the opponent's UID and a win flag. Its callback then shows the battle point change and the
 * end screen, or returns to the lobby on an error code.
 */
using UnityEngine;

//// 영웅 대전 (HeroVS / FriendVS) : 상대 유저의 영웅 4명과 한 지역에서 싸운다
public class GameController_BattleHero : GameController
{
	WebProtocol_HeroBattleStart StartPtc;

	protected override void Init()
	{
		StartPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleStart)) as WebProtocol_HeroBattleStart;
		base.Init();
		// Set after base.Init, so a single area replaces any value it assigned.
		MaxArea = 1;
	}

	protected override void InitEnemies()
	{
		if (StartPtc == null)
		{
			return;
		}
		for (int i = 0; i < StartPtc.EnemyHerosInfo.Length; ++i)
		{
			HeroInfo hero = StartPtc.EnemyHerosInfo[i];
			if (hero == null)
			{
				continue;
			}
			ResCreature res = ResouceManager.instance.GetRes(hero.ResID);
			if (res == null)
			{
				continue;
			}
			// The array index is used as the slot even when earlier entries were skipped, so each
			// enemy keeps its listed position.
			SpawnPoint sp = FindPlayerStartPoint(i, 1);
			Unit ut = CreateUnit("Enemy" + i, res);
			ut.PlayerStartSlot = i;
			// Passes 1 where allies pass 0, and area 1 instead of the spawn point's own area
			// index.
			ut.Init(UnitIndex++, hero.ResID, hero.Level, hero.Grade, hero.Enchant, hero.MedicineUseAtk, hero.MedicineUseDef, hero.MedicineUseHp,
				1, 1, sp.Index, sp.transform.position, sp.transform.rotation, this, 0, 0f, hero);
			ListUnits.Add(ut);
			Enemies.Add(ut);
			ut.Spawn(true);
			ut.SetHeroInfo(hero);
		}
	}

	protected override float StartBattleMessage()
	{
		UIBattleMessage.WinMesssage(Localization.Get("HeroModeStart"));
		return 1f;
	}

	protected override BattleState BattleEndMsg()
	{
		BattleState result = BattleState.BattleEnd;
		if (BattleMsg == EBattleMsgState.Failed)
		{
			ClientFailedArea();
			UIBattleMessage.FailMesssage(Localization.Get("HeroModeFail"));
			// Only a loss gives BattleExit; every other message clears the map and gives
			// BattleEnd.
			result = BattleState.BattleExit;
		}
		else
		{
			ClientClearMap();
			UIBattleMessage.LastWinMesssage(Localization.Get("HeroModeWin"));
		}
		BattleMsg = EBattleMsgState.None;
		return result;
	}

	protected override void RequestStoryModeEnd()
	{
		WebProtocol_HeroBattleEnd ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnd)) as WebProtocol_HeroBattleEnd;
		if (ptc == null || StartPtc == null)
		{
			// Without either protocol no request is sent, and the end screen is shown directly,
			// just as on success.
			NetworkCallback_EndStoryMode(0);
			return;
		}
		ptc.MatchUserSeq = StartPtc.enemyUserUID;
		ptc.isWin = (LastBattleMsg == EBattleMsgState.WinMap) ? "1" : "0";
		ptc.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
	}

	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if (iErrorCode != 0)
		{
			ReturnLobby();
			return;
		}
		WebProtocol_HeroBattleEnd ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnd)) as WebProtocol_HeroBattleEnd;
		if (ptc != null && StartPtc != null)
		{
			// For example, StartPoint 1200 and newPoint 1230 show a gain of 30.
			UIBattleResult.SetTakeBattlePoint(StartPtc.StartPoint, ptc.newPoint, ptc.newPoint - StartPtc.StartPoint, 0);
		}
		UIBattleMessage.EndGame();
	}
}
