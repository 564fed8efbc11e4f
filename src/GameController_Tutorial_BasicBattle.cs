/*
 * Runs a scripted tutorial battle in which enemy groups are spawned and checked on demand by the
 * tutorial popup. InitEnemies fills EnemyIndexs with a first group of two enemies and three later
 * groups of one enemy each. The popup uses GetEnemyTutorial, SpawnEnemy, CheckAllDied and
 * IsEnterBattleArea to drive its steps. Init and BattleBegin each advance the popup by one step.
 * Only deck slots 1 and 3 field heroes. When the end report succeeds, the first reward is shown
 * and the next tutorial step is requested; when it fails, the first scene is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController_Tutorial_BasicBattle : GameController
{
	/// <summary>
	/// Enemy groups by tutorial stage. Index 0 holds the two opening enemies, and indices 1 to 3
	/// hold one enemy each.
	/// </summary>
	private List<List<Unit>> EnemyIndexs = new List<List<Unit>>(); 

	protected override void Init()
	{
		base.Init();
		// The popup must know this controller before ProcessStep, since its steps call back into
		// the public methods below.
		PopupUI_Tutorial.SetGameController(this);
		Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
	}

	protected override IEnumerator BattleReady()
	{
		yield return new WaitForSeconds(0.01f);

		for (int i = 0; i < GetUnitNum(); i++)
			ChangeStateAIContollers(AIController.State.FindTarget, -1);
		
		battleState = BattleState.BattleBegin;
	}

	protected override IEnumerator BattleBegin()
	{
		CurrentAreaBattleStartTime = Time.time;
		CurrentWaveStartTime = Time.time;

		// If no trigger matches CurrentArea, at stays null, and UpdateCurrentAreaEnemies then
		// sends no enemy anywhere.
		AreaTrigger at = null;

		for (int i = 0; i < triggers.Length; i++)
		{
			AreaTrigger temp = triggers[i].GetComponent<AreaTrigger>();
			if (temp.AreaIndex == CurrentArea)
			{
				at = temp;
				break;
			}
		}

		Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();

		// Only the opening group joins the area here. Later groups are brought in through
		// SpawnEnemy.
		for (int i = 0; i < EnemyIndexs[0].Count; i++)
			AddUnitCurrentArea(EnemyIndexs[0][i]);

		// Polls every 0.3 s until UpdateAilveUnits reports the fight is over, then waits a second
		// before the win message.
		while (true)
		{
			if (UpdateAilveUnits())
				break;

			UpdateCurrentAreaEnemies(at);
			WakeUpCurrentAreaUnits();
			yield return new WaitForSeconds(0.3f);
		}

		yield return new WaitForSeconds(1.0f);
		battleState = BattleEndMsg();
	}

	/// <summary>
	/// Always ends as a win, clearing the map and showing the mission-win text.
	/// </summary>
	protected override BattleState BattleEndMsg()
	{
		ClientClearMap();
		UIBattleMessage.LastWinMesssage(Localization.Get("MissionWin"));
		BattleMsg = EBattleMsgState.None;
		BattleState result = BattleState.BattleEnd;

		return result;
	}

	protected override void UpdateCurrentAreaEnemies(AreaTrigger at)
	{
		for (int i = 0; i < Enemies.Count; i++)
		{
			if (Enemies[i].IsSpawned && !Enemies[i].bIsDied && Enemies[i].AICtrl.bActiveState && Enemies[i].AICtrl.state == AIController.State.Wait && at != null)
			{
				// Waiting enemies are sent toward the feet of the first player unit, so MyUnits
				// must not be empty here.
				Enemies[i].SetDestination(MyUnits[0].GetFeetPosition());

				Enemies[i].AICtrl.ChangeState(AIController.State.MoveToBattleArea);
			}
		}
	}
	public Unit GetEnemyTutorial(int iIndex)
	{
		// Returns the first unit of group iIndex. An empty group or an index outside 0 to 3 makes
		// the list indexer throw.
		return EnemyIndexs[iIndex][0];
	}
	public bool CheckAllDied(int iIndex)
	{
		for (int i = 0; i < EnemyIndexs[iIndex].Count; i++)
		{
			// A unit counts as finished only when it is both dead and inactive. An empty group
			// therefore returns true.
			if (EnemyIndexs[iIndex][i].bIsDied == false || EnemyIndexs[iIndex][i].gameObject.activeSelf)
				return false;
		}

		return true;
	}

	public void SpawnEnemy(int iIndex)
	{
		for (int i = 0; i < EnemyIndexs[iIndex].Count; i++)
		{
			EnemyIndexs[iIndex][i].Spawn(true);
			EnemyIndexs[iIndex][i].AICtrl.ChangeState(AIController.State.MoveToBattleArea);
		}
	}

	/// <summary>
	/// True when any unit of the group is among the units GetUnit returns, which is how the popup
	/// knows the group has entered the fight.
	/// </summary>
	public bool IsEnterBattleArea(int iEnemyIndex)
	{
		for (int i = 0; i < GetUnitNum(); i++)
		{
			for (int j = 0; j < EnemyIndexs[iEnemyIndex].Count; j++)
			{
				if (EnemyIndexs[iEnemyIndex][j] == GetUnit(i))
					return true;
			}
		}

		return false;
	}

	protected override void InitSpawnPoints()
	{
		base.InitSpawnPoints();
		// Set after base.InitSpawnPoints so that this single-area limit is not overwritten.
		MaxArea = 1;
	}

	protected override void InitUnitsByDeck()
	{
		for (int i = 0; i < 4; ++i)
		{
			// Slots 0 and 2 are skipped, so at most two heroes take part.
			if (i == 0 || i == 2)
				continue;

			HeroInfo HeroInfo = Singleton<AccountInfo>.instance.GetHeroInfoFromCurrentDeckSlot(i);
			if (HeroInfo == null)
				continue;

			GameObject obj = Instantiate(UnitPrefab) as GameObject;
			obj.name = "MyUnit_" + i;

			SpawnPoint sp;

			Unit cs;
			ResCreature res = ResouceManager.instance.GetRes( HeroInfo.ResID );
			if ( res.Class == ResCreature.eClassType.Support_Heal || 
				 res.Class == ResCreature.eClassType.Summon || 
				 res.Class == ResCreature.eClassType.Support_Mix )
			{
				cs= obj.AddComponent<Unit_Healer>();
			}
			else
			{
				cs= obj.AddComponent<Unit>();
			}

			sp = FindPlayerStartPoint(i, 0);
			cs.PlayerStartSlot = i;
			// Potion bonuses are passed as zero, so tutorial heroes fight with their base stats.
			cs.Init(UnitIndex++, HeroInfo.ResID, HeroInfo.Level, HeroInfo.Grade, HeroInfo.Enchant, 0, 0, 0, 0, sp.AreaIndex, sp.Index, sp.gameObject.transform.position, sp.gameObject.transform.rotation, this, 0, 0f, HeroInfo);
			ListUnits.Add(cs);
			MyUnits.Add(cs);
			cs.Spawn(true);
			cs.SetHeroInfo(HeroInfo);
		}
	}

	protected override void InitEnemies()
	{
		// Entries 0 and 1 place the opening group, and entries 2 to 4 place the later single-enemy
		// groups. Point 36 is used for all three later groups.
		int[] Points = new[] { 8, 5, 36, 36, 36 };

		int ResID = 19916;

		List<Unit> first = new List<Unit>();
		for (int i = 0; i < 2; i++)
		{
			GameObject obj = Instantiate(UnitPrefab) as GameObject;
			obj.name = "Enemy0_" + i;
			SpawnPoint sp = FindSpawnPoint(Points[i]);

			ResCreature res = ResouceManager.instance.GetRes(ResID);

			Unit cs;
			if (res.Class == ResCreature.eClassType.Support_Heal ||
				res.Class == ResCreature.eClassType.Summon ||
				res.Class == ResCreature.eClassType.Support_Mix)
			{
				cs = obj.AddComponent<Unit_Healer>();
			}
			else
			{
				cs = obj.AddComponent<Unit>();
			}

			// The area index is fixed at 1 to match MaxArea. The spawn index is taken from the
			// Points entry.
			cs.Init(UnitIndex++, ResID, 1, res.Grade, res.Enchant, 0, 0, 0, 1, 1, Points[i], sp.gameObject.transform.position, sp.gameObject.transform.rotation, this, 0, 1f, null);


			ListUnits.Add(cs);
			Enemies.Add(cs);
			cs.Spawn(true);
			first.Add(cs);

			AddUnitCurrentArea(cs);
		}

		EnemyIndexs.Add(first);

		for (int i = 0; i < 3; i++)
		{
			List<Unit> EnemiesTemp = new List<Unit>();

			GameObject obj = Instantiate(UnitPrefab) as GameObject;
			obj.name = "Enemy_" + i;
			SpawnPoint sp = FindSpawnPoint(Points[i + 2]);

			ResCreature res = ResouceManager.instance.GetRes(ResID);

			Unit cs;
			if (res.Class == ResCreature.eClassType.Support_Heal ||
				res.Class == ResCreature.eClassType.Summon ||
				res.Class == ResCreature.eClassType.Support_Mix)
			{
				cs = obj.AddComponent<Unit_Healer>();
			}
			else
			{
				cs = obj.AddComponent<Unit>();
			}

			cs.Init(UnitIndex++, ResID, 1, res.Grade, res.Enchant, 0, 0, 0, 1, 1, Points[i + 2], sp.gameObject.transform.position, sp.gameObject.transform.rotation, this, 0, 1f, null);


			ListUnits.Add(cs);
			Enemies.Add(cs);
			// Later enemies are spawned with false and are not added to the current area.
			// SpawnEnemy spawns them with true once the popup asks for them.
			cs.Spawn(false);

			EnemiesTemp.Add(cs);
			// Each later enemy gets its own list, so groups 1 to 3 each hold exactly one unit.
			EnemyIndexs.Add(EnemiesTemp);
		}
	}

	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			WebProtocol_StoryMode_End tempProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_End)) as WebProtocol_StoryMode_End;

			if (tempProtocol != null)
			{
				// Only the first gained hero is shown, or the first equipment if no hero was
				// gained.
				if (tempProtocol.gainedHeroes.Count > 0)
				{
					HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(tempProtocol.gainedHeroes[0]);

					UIBattleResult.SetTakeHero(hero);

				}
				else if (tempProtocol.gainedEquipments.Count > 0)
				{
					Itemable item = Singleton<AccountInfo>.instance.GetItemByUID(tempProtocol.gainedEquipments[0]);

					UIBattleResult.SetTakeItem(item);
				}
			}

			RequestTutorialStep();
		}
		else
		{
			// Any nonzero error code sends the game back to the first scene instead of continuing
			// the tutorial.
			Application.LoadLevel(0);
		}
	}

	protected override void RequestStoryModeEnd()
	{
		WebProtocol_StoryMode_End reqWeb = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_End)) as WebProtocol_StoryMode_End;
		if (reqWeb != null)
		{
			// The tutorial always reports area 3 as cleared.
			reqWeb.clearArea = 3.ToString();
			reqWeb.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
		}
		else
			NetworkCallback_EndStoryMode(0);
	}
}
