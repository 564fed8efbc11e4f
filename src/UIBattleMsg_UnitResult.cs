/*
 * Fills a four-slot battle result panel. InitUI binds the slot components and labels and shows the
 * summed hero experience buff. SetHero then loads each slot's hero. UpdateResult writes the win or
 * loss title and plays each active slot's result. InitUI must run first, because the other calls
 * use the references it stores.
 */
using UnityEngine;

public class UIBattleMsg_UnitResult : MonoBehaviour
{
	UILabel LbGlobalBuff;
	UILabel LbPartyTitle;

	UIResultUnit[] MyPartys = new UIResultUnit[4];

	public UIBattleMsg_UnitResult()
	{
	
	}

	public void InitUI()
	{
		for(int i = 0; i < 4; ++i)
		{
			MyPartys[i] = transform.FindChild("BattleResultParty/Formation/Formation_" + (i+1).ToString()).GetComponent<UIResultUnit>();
		}

		LbPartyTitle = transform.FindChild("LeftTitle/Label_PartyTitle").GetComponent<UILabel>();
		LbGlobalBuff = transform.FindChild("BattleResultParty/LbExpBuff").GetComponent<UILabel>();

		// Adds Value1 of each HeroExpUp buff in effect, so a global buff of 10 plus an event buff
		// of 5 shows 15. If the web client is unusable, the total stays 0 and the label is hidden.
		float exp = 0.0f;
		if(WebClientController.instance.IsUsable)
		{
			for(int i = 0; i < AccountInfo.instance.gBuffArray.Length; ++i)
			{
				if(AccountInfo.instance.gBuffArray[i].consumeType == 0)
					continue;

				ResGlobalBuff res = ResouceManager.instance.GetResGlobalBuff(int.Parse(AccountInfo.instance.gBuffArray[i].BuffIndex));
				if(res.BuffType == ResGlobalBuff.EBuffType.HeroExpUp && AccountInfo.instance.CheckGlobalBuffCool(i))
					exp += res.Value1;
			}

			if(AccountInfo.instance.CheckUseEventBuff())
			{
				ResGlobalBuff res = ResouceManager.instance.GetResGlobalBuff(AccountInfo.instance.eventBuff.BuffIndex);
				if(res != null && res.BuffType == ResGlobalBuff.EBuffType.HeroExpUp)
					exp += res.Value1;
			}
		}

		if(exp > 0)
		{
			LbGlobalBuff.text = string.Format(Localization.Get("BattleUIExpBuff"), exp);
		}
		else
		{
			LbGlobalBuff.gameObject.SetActive(false);
		}
	}

	public void SetHero(int Index, HeroInfo hInfo)
	{
		MyPartys[Index].SetHeroInfo(hInfo);
	}

	public void UpdateResult(bool bWin, bool bAnim = false)
	{
		if(bWin)
			LbPartyTitle.text = string.Format("[00FF00]{0}", Localization.Get("MissionWin"));
		else
			LbPartyTitle.text = string.Format("[FF0000]{0}", Localization.Get("MissionFailed"));

		// Stays true only if every slot that has a hero had a previous level of 30 or more; empty
		// slots are skipped.
		bool MaxLvReached = true;

		for(int i = 0; i < MyPartys.Length; ++i)
		{
			if(MyPartys[i].hInfoElement.heroInfo != null && MyPartys[i].hInfoElement.heroInfo.PrevLevel < 30.0f)
			{
				MaxLvReached = false;
				break;
			}
		}

		for(int i = 0; i < MyPartys.Length; ++i)
		{
			if(MyPartys[i].gameObject.activeSelf)
				MyPartys[i].PlayResult(bAnim, !MaxLvReached);
		}
	}
}
