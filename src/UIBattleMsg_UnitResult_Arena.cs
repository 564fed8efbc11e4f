/*
 * Shows an arena result for seven ally slots. InitUI finds ArenaParty00 to ArenaParty06 and their
 * kill labels. SetHero fills a slot, SetResultWin writes the title and UpdateResult writes one
 * slot's kill count.
 */
using UnityEngine;
using System.Text;

public class UIBattleMsg_UnitResult_Arena : MonoBehaviour
{
	StringBuilder sb = new StringBuilder();
	
	UIArenaPartyButton[] AllyParty = new UIArenaPartyButton[7];
	UILabel[] LbKillCount = new UILabel[7];

	public UIBattleMsg_UnitResult_Arena()
	{

	}

	public void InitUI()
	{
		for(int i = 0; i < AllyParty.Length; ++i)
		{
			// The D2 format pads the index to two digits, so index 3 finds "ArenaParty03".
			sb.AppendFormat("BattleResultParty/Panel_Party/ArenaParty{0:D2}", i);
			AllyParty[i] = transform.FindChild(sb.ToString()).GetComponent<UIArenaPartyButton>();
			sb.Length = 0;
			AllyParty[i].InitUI(this.gameObject, i);

			LbKillCount[i] = AllyParty[i].transform.FindChild("LbKillCount").GetComponent<UILabel>();
		}
	}

	public void SetHero(int Index, HeroInfo hInfo)
	{
		AllyParty[Index].SetHeroData(hInfo);
	}

	public void SetResultWin(bool bWin)
	{
		UILabel lbResult = transform.FindChild("LeftTitle/Label_PartyTitle").GetComponent<UILabel>();
		if(bWin)
		{
			lbResult.text = string.Format("[00FF00]{0}", Localization.Get("MissionWin"));
		}
		else
		{
			lbResult.text = string.Format("[FF0000]{0}", Localization.Get("MissionFailed"));
		}
	}

	/// <summary>
	/// Index is not range-checked here, so it must be 0 to 6.
	/// </summary>
	public void UpdateResult(int Index, int KillCount)
	{
		sb.AppendFormat("[FF0000]{0} [FFFFFF]Kill", KillCount);
		LbKillCount[Index].text = sb.ToString();
		sb.Length = 0;
	}
}
