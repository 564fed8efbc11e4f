/*
 * Runs a tower-defence battle on top of the dominion-mode controller by adding two fixed tower
 * units whose state follows the battle. Init spawns the towers and stores each with its diamond
 * renderer and two effect objects in TowerUnit. BattleMoving, BattleReady and TowerOff then act on
 * that shared array, keeping the towers' area in step, waking their AI and fading them out. At the
 * end, RequestStoryModeEnd reports points, gold and boss damage to the server.
 * NetworkCallback_EndStoryMode then shows the reward before ending the game UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController_TowerDefence : GameController_DominionMode
{
	/// <summary>
	/// Bundles a tower unit with the parts of its model that TowerOff later switches off or
	/// recolours.
	/// </summary>
	private struct STower
	{
		public Unit TowerUnit;
		public MeshRenderer Diamond;
		public GameObject[] TowerEff;
		public STower(Unit ut)
		{
			TowerUnit = ut;
			// The model must contain this exact child hierarchy, because the renderer and both
			// effect objects are looked up from it.
			Diamond = ut.Model.transform.FindChild("Bone_Tower/Bone_Diamond/5013_Commontower/Tower_diamond").GetComponent<MeshRenderer>();
			TowerEff = new GameObject[2];
			TowerEff[0] = Diamond.transform.FindChild("Particle01").gameObject;
			TowerEff[1] = Diamond.transform.FindChild("star_ani").gameObject;

		}
	}
	/// <summary>
	/// Holds exactly two towers, one for each entry of the spawn point list in Init.
	/// </summary>
	private STower[] TowerUnit = new STower[2];

	protected override void Init()
	{
		base.Init();

		GameController_DominionMode.bIsTraining = false;

		// Tower i is placed at spawn point Points[i], so this array needs at least as many entries
		// as TowerUnit.
		int[] Points = new[] { 5, 6 };

		for (int i = 0; i < TowerUnit.Length; i++)
		{
			GameObject obj = Instantiate(UnitPrefab) as GameObject;
			obj.name = string.Format("Tower_{0}", i);
			SpawnPoint sp = FindSpawnPoint(Points[i]);

			Unit cs;
			cs = obj.AddComponent<Tower>();
			cs.Init(UnitIndex++, 11913, 1, 0, 0, 0, 0, 0, 0, sp.AreaIndex, sp.Index, sp.gameObject.transform.position, sp.gameObject.transform.rotation, this, 0, 0f, null);
			cs.Spawn(true);
			// STower is a struct, so it is built fully here and then copied into the array slot.
			STower temp = new STower(cs);

			TowerUnit[i] = temp;
		}
	}

	protected override IEnumerator BattleMoving()
	{
		// Once the last area is reached there is nowhere to move, so the battle exits and every AI
		// controller is told to leave.
		if (CurrentArea == MaxArea)
		{
			battleState = BattleState.BattleExit;
			ChangeStateAIContollers(AIController.State.BattleExit, -1);
			yield break;
		}

		CurrentArea++;
		// Enemy spawn points are moved to the new area before ChangeArea so that spawns there use
		// the updated index.
		for (int i = 0; i < ListEnemySpawnPoints.Count; i++)		
			ListEnemySpawnPoints[i].AreaIndex = CurrentArea;			
		
		ChangeArea(CurrentArea);
		yield return new WaitForSeconds(0.1f);
		battleState = BattleState.BattleBegin;
		CompletedMoveArea();
		// The towers' area is updated only after the move completes, so they join each new area
		// once it begins.
		for (int i = 0; i < TowerUnit.Length; i++)
			TowerUnit[i].TowerUnit.AreaIndex = CurrentArea;
	}

	/// <summary>
	/// Kills both towers and turns off their diamond animation and effects. It then fades their
	/// skin tint from white to half grey over two seconds, in steps of 0.05 s.
	/// </summary>
	protected override IEnumerator TowerOff()
	{
		float MaxTime = 2.0f;
		float StartTime = Time.time;

		Color TintColor = Color.white;
		TintColor.r = TintColor.g = TintColor.b = 0.5f;
		TintColor.a = 1.0f;

		for (int i = 0; i < TowerUnit.Length; i++)
		{
			TowerUnit[i].TowerUnit.Died();
			TowerUnit[i].Diamond.GetComponent<AnimateTiledTexture>().StopAllCoroutines();
			TowerUnit[i].TowerEff[0].SetActive(false);
			TowerUnit[i].TowerEff[1].SetActive(false);
		}

		while (true)
		{
			float t = Time.time - StartTime;
			if (t > MaxTime)
			{
				for (int i = 0; i < TowerUnit.Length; i++)
					TowerUnit[i].TowerUnit.GetSkin().SetColor("_TintColor", TintColor);
				break;
			}

			for (int i = 0; i < TowerUnit.Length; i++)
			{
				// Example: at t = 1 s the factor is 1/2, so each channel is 0.75; after 2 s the
				// loop sets the final 0.5 grey and stops.
				Color c = Color.Lerp(Color.white, TintColor, t / MaxTime);
				TowerUnit[i].TowerUnit.GetSkin().SetColor("_TintColor", c);
			}

			yield return new WaitForSeconds(0.05f);
		}
	}

	protected override IEnumerator BattleReady()
	{
		// The battle waits for as long as the start message reports it needs before any unit
		// becomes ready.
		float delayTime = StartBattleMessage();
		yield return new WaitForSeconds(delayTime);

		// The towers are set to Ready directly, before the general call that readies the other AI
		// controllers.
		for (int i = 0; i < TowerUnit.Length; i++)
			TowerUnit[i].TowerUnit.AICtrl.ChangeState(AIController.State.Ready, false);

		ChangeStateAIContollers(AIController.State.Ready, -1);

		battleState = BattleState.BattleBegin;
	}

	void MessageBoxCallback_ReturnLobby(bool bResult)
	{
		ReturnLobby();
	}

	protected override void RequestStoryModeEnd()
	{
		WebProtocol_TowerDefenceEnd reqWeb = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceEnd)) as WebProtocol_TowerDefenceEnd;
		if (reqWeb != null)
		{
			// Damage points are divided back by the world-boss multiplier and cut to a whole
			// number by the long cast.
			reqWeb.getPoint = ((long)(DamagePoint / Utility.Game.WORLD_BOSS_MUL_VALUE)).ToString();
			reqWeb.getGold = TimePoint.ToString();

			// The boss's starting HP is scaled up by the same multiplier as fHP, so the difference
			// is the damage dealt. That difference is then scaled back down and truncated.
			double tempHP = Singleton<AccountInfo>.instance.Account.TowerDefense_BossHP * Utility.Game.WORLD_BOSS_MUL_VALUE;
			reqWeb.bossGiveDamage = ((long)((tempHP - PC.BossUnit.fHP) / Utility.Game.WORLD_BOSS_MUL_VALUE)).ToString();
			reqWeb.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
		}
	}

	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		// Returns early when CheckEndError rejects the code.
		if (!CheckEndError(iErrorCode))
			return;

		if (iErrorCode == 0)
		{
			WebProtocol_TowerDefenceEnd reqWeb = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceEnd)) as WebProtocol_TowerDefenceEnd;
			if (reqWeb != null)
			{
				// Only one reward kind is shown, with a hero first, then equipment, then any other
				// named item.
				if (!string.IsNullOrEmpty(GameRewardItem.instance.gainedHeroes))
				{
					HeroInfo herp = Singleton<AccountInfo>.instance.GetHero(GameRewardItem.instance.gainedHeroes);
					UIBattleResult.SetTakeHero(herp);
				}
				else if (!string.IsNullOrEmpty(GameRewardItem.instance.gainedEquipments))
				{
					Itemable item = Singleton<AccountInfo>.instance.GetItemByUID(GameRewardItem.instance.gainedEquipments);
					UIBattleResult.SetTakeItem(item);
				}
				else if (!string.IsNullOrEmpty(GameRewardItem.instance.ItemName))
				{
					UIBattleResult.SetTakeETC(GameRewardItem.instance.IconName, GameRewardItem.instance.iAddAmount);
					Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(GameRewardItem.instance.ItemName, GameRewardItem.instance.iAddAmount.ToString(), GameRewardItem.instance.IconName);
				}

                // Points and gold are shown whatever reward was found, and they are shown
                // unscaled, unlike the values sent in the request.
                UIBattleResult.SetTakePoint((long)DamagePoint);
                UIBattleResult.SetTakeGold((int)TimePoint);
				UIBattleMessage.EndGame();
			}
		}
	}

	protected override void InitMyFriends()
	{
		// Effect 1132 is precached once for each battle friend, including friends skipped below
		// for having no hero.
		Singleton<EffectPool>.instance.ForcePrecache(1132, Singleton<AccountInfo>.instance.battleFriends.Count);
		for (int i = 0; i < Singleton<AccountInfo>.instance.battleFriends.Count; i++)
		{
			FriendBattleInfo fbi = Singleton<AccountInfo>.instance.battleFriends[i];
			HeroInfo curHero = fbi.heroInfo;
			if (curHero == null)
				continue;

			GameObject obj = Instantiate(UnitPrefab) as GameObject;
			obj.name = "MyFriend_" + i;


			Unit cs;
			ResCreature res = ResouceManager.instance.GetRes(curHero.ResID);
			// Healing, summoning and mixed support classes get the Unit_Healer component, and
			// every other class gets a plain Unit.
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
			// Friends start at the origin in area 0 with their potion bonuses applied, and only
			// get a spawn point later.
			cs.Init(UnitIndex++, curHero.ResID, curHero.Level, curHero.Grade, curHero.Enchant, curHero.MedicineUseAtk, curHero.MedicineUseDef, curHero.MedicineUseHp, 0, 0, 0, Vector3.zero, Quaternion.identity, this, 0, 0f, curHero);


			ListUnits.Add(cs);
			MyFriends.Add(cs);

			cs.SetFriendInfo(fbi);
			cs.SetHeroInfo(curHero);
			cs.IsFriend = 3;
			cs.Spawn(false);
		}
	}
}
