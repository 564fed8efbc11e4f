/*
 * Runs a battle with the hero whose UID is in AccountInfo.antiqueSelHeroUID in start slot 0, plus
 * up to three battle friends in slots 1 to 3. All of them are spawned at once through AddAlly. The
 * battle message UI is set up in antique mode for that same hero. At the end, one request reports
 * whether every area was cleared; its callback then shows the end screen, or returns to the lobby
 * on an error code.
 */
using UnityEngine;

//// 유물 탐사 : 고른 영웅 하나와 친구 영웅들이 함께 싸우고, 끝나면 탐사 종료 요청
public class GameController_Antique : GameController
{
	protected override void InitBattleMessage()
	{
		UIBattleMessage = GameObject.FindGameObjectWithTag("UIMsgCamera").transform.FindChild("BattleMsgNormalAnchor/PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
		UIBattleMessage.InitUI();
		UIBattleResult = UIBattleMessage.InitAntiqueMode(Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.antiqueSelHeroUID));
	}

	//// 탐사에 고른 영웅 (MyUnits[0])
	protected override void InitUnitsByDeck()
	{
		HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.antiqueSelHeroUID);
		ResCreature res = (hero != null) ? ResouceManager.instance.GetRes(hero.ResID) : null;
		// If the selected hero or its creature resource is missing, no player unit is created and
		// MyUnits stays empty.
		if (res == null)
		{
			return;
		}
		AddAlly("MyUnit_0", 0, hero, res);
		// AddAlly appends the new unit to ListUnits, so the last entry is that unit.
		MyUnits.Add(ListUnits[ListUnits.Count - 1]);
	}

	//// 친구 영웅은 처음부터 곁에서 함께 싸움
	protected override void InitMyFriends()
	{
		for (int i = 0; i < Singleton<AccountInfo>.instance.battleFriends.Count && i < 3; ++i)
		{
			FriendBattleInfo fbi = Singleton<AccountInfo>.instance.battleFriends[i];
			ResCreature res = (fbi.heroInfo != null) ? ResouceManager.instance.GetRes(fbi.heroInfo.ResID) : null;
			if (res != null)
			{
				// Slot i + 1 places friends after the selected hero; a friend without a resource
				// is skipped, but later friends keep their own slot numbers.
				AddAlly("MyFriend_" + i, i + 1, fbi.heroInfo, res).SetFriendInfo(fbi);
			}
		}
	}

	Unit AddAlly(string strName, int iSlot, HeroInfo hero, ResCreature res)
	{
		Unit ut = CreateUnit(strName, res);
		SpawnPoint sp = FindPlayerStartPoint(iSlot, 0);
		ut.PlayerStartSlot = iSlot;
		ut.Init(UnitIndex++, hero.ResID, hero.Level, hero.Grade, hero.Enchant, hero.MedicineUseAtk, hero.MedicineUseDef, hero.MedicineUseHp,
			0, sp.AreaIndex, sp.Index, sp.transform.position, sp.transform.rotation, this, 0, 0f, hero);
		ListUnits.Add(ut);
		ut.Spawn(true);
		ut.SetHeroInfo(hero);
		return ut;
	}

	protected override void RequestStoryModeEnd()
	{
		WebProtocol_AntiqueEnd ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueEnd)) as WebProtocol_AntiqueEnd;
		// For example, ClearArea 3 with MaxArea 3 sends 1, while ClearArea 2 sends 0.
		ptc.fClear = (ClearArea >= MaxArea) ? 1f : 0f;
		ptc.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
	}

	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if (iErrorCode != 0)
		{
			ReturnLobby();
			return;
		}
		UIBattleMessage.EndGame();
	}
}
