/*
 * Handles the five party slot buttons for the Droiyan attack deck. A hero picked from the list
 * makes every other slot clickable, and placing it on a slot swaps it with any occupant. Each
 * change redraws the slots and re-sorts the hero list.
 */
using UnityEngine;

public class DroiyanFormationCtrl
{
	public DroiyanAttackDeckMng RootDeckMng;
	public UIDroiyanPartyButton[] DroiyanParty = new UIDroiyanPartyButton[5];

	private HeroInfo SelectedHeroInfo;
	private ModeDroiyanAttackDeckUIMng.EPageType ePageType;

	public void Init(GameObject ParentUI)
	{
		for (int i = 0; i < DroiyanParty.Length; i++)
			DroiyanParty[i].InitUI(ParentUI, i);
		// Starts with no selection, so no slot reacts until a hero is picked.
		SetSelectHeroInfo(null);
	}

	public void SetPageType(ModeDroiyanAttackDeckUIMng.EPageType InType)
	{
		ePageType = InType;
	}

	public void UpdatePartyDeck()
	{
		DroiyanAttackGameRuleInfo.UpdatePartySynergy();
		for (int i = 0; i < DroiyanParty.Length; i++)
		{
			string UID = DroiyanAttackGameRuleInfo.GetHeroUIDInDeck(i);
			HeroInfo hInfo = string.IsNullOrEmpty(UID) ? null : RootDeckMng.GetHero(UID);
			// The second argument is true only on the inventory page.
			DroiyanParty[i].SetHeroData(hInfo, ePageType == ModeDroiyanAttackDeckUIMng.EPageType.EPT_Inventory);
		}
	}

	public void SetSelectHeroInfo(HeroInfo hInfo)
	{
		SelectedHeroInfo = hInfo;
	}

	public void ActiveArrow()
	{
		if (SelectedHeroInfo == null)
			return;
		// Every slot except the one already holding the selected hero becomes clickable.
		int ExistIndex = DroiyanAttackGameRuleInfo.GetSlotIndexInDeck(SelectedHeroInfo.UID);
		for (int i = 0; i < DroiyanParty.Length; i++)
			DroiyanParty[i].ActiveButton(i != ExistIndex);
	}

	public void DeActiveArrow()
	{
		SetSelectHeroInfo(null);
		for (int i = 0; i < DroiyanParty.Length; i++)
			DroiyanParty[i].ActiveButton(false);
	}

	public void SelectArenaParty(int SlotNum)
	{
		if (SelectedHeroInfo == null)
			return;
		// Swap example: hero A in slot 1 placed on slot 3, which holds B, leaves B in slot 1 and A
		// in slot 3. If A had no slot (a negative index), B is simply dropped from the deck.
		string OldUID = DroiyanAttackGameRuleInfo.GetHeroUIDInDeck(SlotNum);
		int OldSlot = DroiyanAttackGameRuleInfo.GetSlotIndexInDeck(SelectedHeroInfo.UID);
		DroiyanAttackGameRuleInfo.DeleteHeroInDeck(SelectedHeroInfo.UID);
		if (!string.IsNullOrEmpty(OldUID))
		{
			DroiyanAttackGameRuleInfo.DeleteHeroInDeck(OldUID);
			if (OldSlot >= 0)
				DroiyanAttackGameRuleInfo.AddHeroInDeck(OldSlot, OldUID);
		}
		DroiyanAttackGameRuleInfo.AddHeroInDeck(SlotNum, SelectedHeroInfo.UID);
		// The selection is used up, so another placement needs a new pick.
		SelectedHeroInfo = null;
		UpdatePartyDeck();
		RootDeckMng.SortHeroes();
	}

	public void SelectArenaPartySlot(HeroInfo hInfo)
	{
		// Clearing a slot first cancels any pending selection, then removes the hero from the
		// deck.
		DeActiveArrow();
		if (hInfo == null)
			return;
		DroiyanAttackGameRuleInfo.DeleteHeroInDeck(hInfo.UID);
		UpdatePartyDeck();
		RootDeckMng.SortHeroes();
	}
}
