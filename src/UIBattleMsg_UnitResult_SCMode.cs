/*
 * Seven-slot party result panel whose experience buff label is always hidden. InitUI binds and
 * clears each slot, SetHero fills one, and UpdateResult writes the title and plays each active
 * slot's result.
 */
using UnityEngine;

public class UIBattleMsg_UnitResult_SCMode : MonoBehaviour
{
	UILabel LbGlobalBuff;
	UILabel LbPartyTitle;
	UIResultUnit[] MyPartys = new UIResultUnit[7];

	public UIBattleMsg_UnitResult_SCMode()
	{

	}

	public void InitUI()
	{
		for (int i = 0; i < 7; ++i)
		{
			MyPartys[i] = transform.FindChild("BattleResultParty/Formation/Formation_" + (i + 1).ToString()).GetComponent<UIResultUnit>();
			// Each found slot starts with no hero, so any slot SetHero never fills stays empty.
			if (MyPartys[i] != null)
			{
				MyPartys[i].SetHeroInfo(null);
			}
		}

		LbPartyTitle = transform.FindChild("LeftTitle/Label_PartyTitle").GetComponent<UILabel>();
		LbGlobalBuff = transform.FindChild("BattleResultParty/LbExpBuff").GetComponent<UILabel>();
		LbGlobalBuff.gameObject.SetActive(false);

	}

	public void SetHero(int Index, HeroInfo hInfo)
	{
		// Indexes past the seventh slot are ignored; for example, index 7 returns at once.
		if (MyPartys.Length < Index + 1)
		{
			return;
		}

		MyPartys[Index].SetHeroInfo(hInfo);
	}

	public void UpdateResult(bool bWin, bool bAnim = false)
	{
		if (bWin)
			LbPartyTitle.text = string.Format("[00FF00]{0}", Localization.Get("MissionWin"));
		else
			LbPartyTitle.text = string.Format("[FF0000]{0}", Localization.Get("MissionFailed"));

		// The second PlayResult argument becomes true when any slotted hero's previous level is
		// below 30.
		bool MaxLvReached = true;

		for (int i = 0; i < MyPartys.Length; ++i)
		{
			if (MyPartys[i].hInfoElement.heroInfo != null && MyPartys[i].hInfoElement.heroInfo.PrevLevel < 30.0f)
			{
				MaxLvReached = false;
				break;
			}
		}

		for (int i = 0; i < MyPartys.Length; ++i)
		{
			if (MyPartys[i].gameObject.activeSelf)
				MyPartys[i].PlayResult(bAnim, !MaxLvReached);
		}
	}
}
