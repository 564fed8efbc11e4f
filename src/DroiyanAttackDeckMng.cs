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
		StickerPool.Init(gameObject);
	}

	public HeroInfo GetHero(string UID)
	{
		return Singleton<AccountInfo>.instance.GetHero(UID);
	}

	public void SortHeroes()
	{
		if (!gameObject.activeSelf)
			return;
		List<HeroInfo> heroes = new List<HeroInfo>();
		for (int i = 0; i < HeroTable.transform.childCount; ++i)
		{
			HeroItem item = HeroTable.transform.GetChild(i).GetComponent<HeroItem>();
			HeroInfo hInfo = item.GetHeroInfo();
			if (hInfo == null)
				continue;
			heroes.Add(hInfo);
			item.target = gameObject;
			item.ActiveDied(DroiyanAttackGameRuleInfo.IsDiedHero(hInfo.UID));
			if (DroiyanAttackGameRuleInfo.IsExitHeroInDeck(hInfo.UID))
				StickerPool.Push(item.gameObject, (byte)1);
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
		if (hInfo == null || DroiyanAttackGameRuleInfo.IsDiedHero(hInfo.UID))
			return;
		ParentUI.SendMessage("DeActiveArrow");
		ParentUI.SendMessage("SetSelectHeroInfo", hInfo);
		ParentUI.SendMessage("ActiveArrow");
	}
}
