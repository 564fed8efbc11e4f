/*
 * Drives the seven arena party-4 slot buttons together with an ArenaDeckMng list. Given a selected
 * hero, it enables only the slots the hero may move to, then sends a join, swap or leave request
 * and refreshes both views on reply. RootDeckMng and every ArenaParty element must be assigned
 * before Init, since the array starts with null entries. Selection state lives in SelectedHeroInfo
 * and is cleared after each server reply.
 */
using UnityEngine;

public class ArenaFormationCtrl
{
	public ArenaDeckMng RootDeckMng;

    HeroInfo SelectedHeroInfo;

    /// <summary>
    /// Seven slots, matching the loop bounds in Init.
    /// </summary>
    public UIArenaPartyButton[] ArenaParty = new UIArenaPartyButton[2 + 5];

    public void Init(GameObject ParentUI)
    {
        RootDeckMng.InitUI(ParentUI);
        
        Utility.Game.stringBuilder.Length = 0;
        for (int i = 0; i < 2 + 5; i++)
        {
            ArenaParty[i].InitUI(ParentUI, i);
        }

        Singleton_PrefabUI<ArenaPartyFormation>.instance.SetParentUI(ParentUI);
        SetSelectHeroInfo(null);
    }

    /// <summary>
    /// Recomputes party 4 synergy, then gives each slot the hero AccountInfo reports for it.
    /// </summary>
    public void UpdatePartyDeck()
    {
        Singleton<AccountInfo>.instance.UpdatePartySynergy(4);
        for (int i = 0; i < ArenaParty.Length; i++)
        {
            HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(4, i);
            ArenaParty[i].SetHeroData(hInfo);
        }
    }

    #region Set Deck Function

    public void SetSelectHeroInfo(HeroInfo hInfo)
    {
        SelectedHeroInfo = hInfo;
    }
    /// <summary>
    /// Needs a non-null SelectedHeroInfo. The loop finds the first slot holding a different hero of
    /// the selected hero's group. If one exists, only that slot stays enabled, so for a group match
    /// in slot 3 only slot 3 lights up. The slot the selected hero already occupies is always
    /// disabled; with no group match, every other slot is enabled.
    /// </summary>
    public void ActiveArrow()
    {
        // deactive not matched group
        int GroupedCount = -1;
        DeckInfo myDeck = Singleton<AccountInfo>.instance.GetDeckInfo(4);
        for (int i = 0; i < myDeck.Length; i++)
        {
            HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(4, i);
            if (hInfo == null)
                continue;
            ResCreature res = ResouceManager.instance.GetRes(hInfo.ResID);
            ResCreature selres = ResouceManager.instance.GetRes(SelectedHeroInfo.ResID);
            if (res == null || selres == null)
                continue;

            if (res.GroudID == selres.GroudID)
            {
                if (hInfo.UID != SelectedHeroInfo.UID)
                {
                    GroupedCount = i;
                    break;
                }
            }
        }

        int ExistIndex = Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, SelectedHeroInfo.UID);
        for (int i = 0; i < ArenaParty.Length; i++)
        {
            if (i == ExistIndex || (GroupedCount >= 0 && GroupedCount != i))
                ArenaParty[i].ActiveButton(false);
            else
                ArenaParty[i].ActiveButton(true);
        }
    }

    public void DeActiveArrow()
    {
        SetSelectHeroInfo(null);
        for (int i = 0; i < ArenaParty.Length; i++)
        {
            ArenaParty[i].ActiveButton(false);
        }
    }

    /// <summary>
    /// A hero already in party 4 is swapped from its current slot to SlotNum; any other hero joins
    /// at SlotNum. Nothing is sent without a selection.
    /// </summary>
    public void SelectArenaParty(int SlotNum)
    {
        if (SelectedHeroInfo == null) return;

        if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, SelectedHeroInfo.UID) >= 0)
        {
            WebProtocol_PartySwap wp = (WebProtocol_PartySwap)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartySwap));
            if (wp)
            {
                wp.partyIndex = 4;
                wp.fromSlotIndex = Singleton<AccountInfo>.instance.GetSlotInDeck(4, SelectedHeroInfo.UID);
                wp.toSlotIndex = SlotNum; ;
                wp.heroUID = SelectedHeroInfo.UID;
                wp.Request(Ack_UpdateParty, Ack_UpdateParty);
            }
        }
        else
        {
            WebProtocol_PartyJoin wp = (WebProtocol_PartyJoin)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyJoin));
            if (wp)
            {
                wp.partyIndex = 4;
                wp.slotIndex = SlotNum;
                wp.heroUID = SelectedHeroInfo.UID;
                wp.heroResIndex = SelectedHeroInfo.ResID;
                wp.Request(Ack_UpdateParty, Ack_UpdateParty);
            }
        }
    }
    /// <summary>
    /// Runs on both success and failure of the request. It refreshes the slots and the hero list,
    /// then drops the selection.
    /// </summary>
    void Ack_UpdateParty(int iErrorCode)
    {
        UpdatePartyDeck();
        RootDeckMng.SortHeroes();
        SelectedHeroInfo = null;
    }
    #endregion

    void HeroWindowClose(bool bResult)
    {
        SetSelectHeroInfo(null);
    }

    /// <summary>
    /// The popup's join button on a slotted hero puts it into move mode by highlighting target
    /// slots.
    /// </summary>
    void HeroWindowPartySwap(bool bResult)
    {
        ActiveArrow();
    }

    void HeroWindowPartyJoinLeft(bool bResult)
    {
        WebProtocol_PartyLeft wp = (WebProtocol_PartyLeft)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyLeft));
        if (wp)
        {
            wp.heroUID = SelectedHeroInfo.UID;
            wp.partyIndex = 4;
            wp.Request(Ack_UpdateParty, Ack_UpdateParty);
        }
    }

    #region Event Handlers
    /// <summary>
    /// Clears any highlighting before selecting the clicked slot's hero. The popup's close callback
    /// clears the selection again.
    /// </summary>
    public void SelectArenaPartySlot(HeroInfo hInfo)
    {
        DeActiveArrow();
        SetSelectHeroInfo(hInfo);
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.OpenWindow(SelectedHeroInfo, HeroWindowClose);
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton01(Localization.Get("PartyJoin"), HeroWindowPartySwap);
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton02(Localization.Get("PartyLeft"), HeroWindowPartyJoinLeft);
    }

    /// <summary>
    /// Opens the formation picker with the account's current arena formation preselected.
    /// </summary>
    public void OpenFormationSelectWindow()
    {
        Singleton_PrefabUI<ArenaPartyFormation>.instance.OpenWindow();
        Singleton_PrefabUI<ArenaPartyFormation>.instance.SelectFormation(Singleton<AccountInfo>.instance.Account.ArenaPartyFormation);
    }
    #endregion

}
