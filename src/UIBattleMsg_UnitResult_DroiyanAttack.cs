/*
 * Result panel for up to five ally slots. InitUI binds ArenaParty00 to ArenaParty04 and their kill
 * labels. SetHero, SetForeGound, SetResultWin and UpdateResult then fill slots, mark dead heroes,
 * write the title and write kill counts.
 */
using UnityEngine;
using System.Text;

public class UIBattleMsg_UnitResult_DroiyanAttack : MonoBehaviour
{
	const int MaxPartyCount = 5;

	StringBuilder sb = new StringBuilder();

	UIArenaPartyButton[] AllyParty = new UIArenaPartyButton[MaxPartyCount];
	UILabel[] LbKillCount = new UILabel[MaxPartyCount];

	public UIBattleMsg_UnitResult_DroiyanAttack ()
	{

	}

	public void InitUI()
	{
		for(int i = 0; i < AllyParty.Length; ++i)
		{
			sb.AppendFormat("BattleResultParty/Panel_Party/ArenaParty{0:D2}", i);
			AllyParty[i] = transform.FindChild(sb.ToString()).GetComponent<UIArenaPartyButton>();
			sb.Length = 0;
			AllyParty[i].InitUI(this.gameObject, i);

			LbKillCount[i] = AllyParty[i].transform.FindChild("LbKillCount").GetComponent<UILabel>();
		}
	}

	public void SetHero(int index, HeroInfo hInfo)
	{
		// Indexes of MaxPartyCount or more are dropped, so index 5 does nothing.
		if (index >= MaxPartyCount)
			return;

		AllyParty[index].SetHeroData(hInfo);
	}

	public void SetForeGound(int index, HeroInfo hInfo)
	{
		if (index >= MaxPartyCount)
			return;

		// A null hero is shown as alive. Otherwise the dead overlay follows
		// DroiyanAttackGameRuleInfo's record for the hero's UID.
		bool bDead = false;
		if (hInfo != null && DroiyanAttackGameRuleInfo.IsDiedHero(hInfo.UID) == true)
			bDead = true;

		AllyParty[index].SetForeGroundDead(bDead);
	}

	public void SetForeGound(int index, bool bDead)
	{
		if (index >= MaxPartyCount)
			return;

		AllyParty[index].SetForeGroundDead(bDead);
	}

	public void SetResultWin(bool bWin)
	{
		UILabel lbResult = transform.FindChild("LeftTitle/Label_PartyTitle").GetComponent<UILabel>();
		if (bWin)
		{
			lbResult.text = string.Format("[00FF00]{0}", Localization.Get("MissionWin"));
		}
		else
		{
			lbResult.text = string.Format("[FF0000]{0}", Localization.Get("MissionFailed"));
		}
	}

	public void UpdateResult(int Index, int KillCount)
	{
		// Of these methods, only this one also rejects negative indexes.
		if (Index >= MaxPartyCount || Index < 0)
			return;

		// A count of 3 produces "[FF0000]3 [FFFFFF]Kill", with the number in red and the word in
		// white.
		sb.AppendFormat("[FF0000]{0} [FFFFFF]Kill", KillCount);
		LbKillCount[Index].text = sb.ToString();
		sb.Length = 0;
	}
}
