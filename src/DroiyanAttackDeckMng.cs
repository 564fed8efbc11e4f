/*
 * Hero list for the Droiyan attack deck. SortHeroes fills a table with one cell per hero that is
 * not enchant-only, marks dead heroes and adds a sticker to those already in the deck. A click on
 * a living hero sends a selection sequence to the parent UI.
 */
using System.Collections.Generic;
using UnityEngine;

public class DroiyanAttackDeckMng : MainUIParent
{
	private GameObject ParentUI;
	private UITable HeroTable;
	private UILabel Label_HeroCount;
	private HeroItemStickerPool StickerPool = new HeroItemStickerPool();

	public void InitUI(GameObject InParent)
	{
		ParentUI = InParent;
		HeroTable = transform.FindChild("Panel_HeroTable/HeroTable").GetComponent<UITable>();
		Label_HeroCount = transform.FindChild("Label_HeroCount").GetComponent<UILabel>();
		// InitUI must run before SortHeroes, which uses the table, label and sticker pool bound
		// here.
		StickerPool.Init(gameObject);
	}

	public HeroInfo GetHero(string UID)
	{
		return Singleton<AccountInfo>.instance.GetHero(UID);
	}

	// The account's heroes (not the enchant-only ones), each cell marked dead or in the Droiyan deck.
	public void SortHeroes()
	{
		// Does nothing while hidden, so the list is refreshed only while the window is active.
		if (!gameObject.activeSelf)
			return;
		List<HeroInfo> heroes = new List<HeroInfo>();
		foreach (HeroInfo h in Singleton<AccountInfo>.instance.heroes.Values)
			if (!h.IsOnlyEnchant)
				heroes.Add(h);
		// Surplus cells are destroyed immediately so childCount is already correct for the next
		// loop. Missing cells are then created from the prefab, leaving exactly one cell per hero
		// in the order the heroes were collected.
		while (HeroTable.transform.childCount > heroes.Count)
			DestroyImmediate(HeroTable.transform.GetChild(HeroTable.transform.childCount - 1).gameObject);
		while (HeroTable.transform.childCount < heroes.Count)
		{
			GameObject cell = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton")) as GameObject;
			cell.transform.parent = HeroTable.transform;
			cell.transform.localScale = Vector3.one;
		}
		for (int i = 0; i < heroes.Count; ++i)
		{
			HeroItem item = HeroTable.transform.GetChild(i).GetComponent<HeroItem>();
			item.SetHeroInfo(heroes[i]);
			item.target = gameObject;
			item.FunctionName = "OnClick_HeroItem";
			item.ActiveDied(DroiyanAttackGameRuleInfo.IsDiedHero(heroes[i].UID));
			if (DroiyanAttackGameRuleInfo.IsExitHeroInDeck(heroes[i].UID))
				StickerPool.Push(item.gameObject, (byte)eSticker.ExistInArenaParty);
			else
				StickerPool.Pop(item.gameObject);
		}
		Label_HeroCount.text = heroes.Count.ToString();
		HeroTable.repositionNow = true;
	}

	public void OnClick_HeroItem(GameObject Clicked)
	{
		if (Clicked == null)
			return;
		HeroInfo hInfo = Clicked.GetComponent<HeroItem>().GetHeroInfo();
		// Dead heroes cannot be picked.
		if (hInfo == null || DroiyanAttackGameRuleInfo.IsDiedHero(hInfo.UID))
			return;
		// DeActiveArrow, SetSelectHeroInfo and ActiveArrow are sent to the parent by name in this
		// order, so the old selection is cleared before the new hero's arrows are shown.
		ParentUI.SendMessage("DeActiveArrow");
		ParentUI.SendMessage("SetSelectHeroInfo", hInfo);
		ParentUI.SendMessage("ActiveArrow");
	}
}
