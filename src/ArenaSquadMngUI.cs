/*
 * Arena squad screen. It shows the player's rank, point, win and battle-count labels, the seven
 * party-4 slot buttons and an ArenaDeckMng hero list that reports back to this object by
 * SendMessage. Start wires up every child and sets bInitUI, so ResetOpenUI does nothing before
 * Start. Entering the screen runs AckEnterArenaMode, which refreshes the slots and the info
 * labels. Slot selection, highlighting and join, swap and leave requests follow the same logic as
 * ArenaFormationCtrl, keyed on SelectedHeroInfo.
 */
using UnityEngine;



public class ArenaSquadMngUI : MainUIParent
{
    bool bInitUI = false;


	UILabel LbRank;
	UILabel LbBattlePoint;
	UILabel LbBattleCount;
	UILabel LbWinCount;

    ArenaDeckMng RootDeckMng;
    HeroInfo SelectedHeroInfo;
    UIArenaPartyButton[] ArenaParty = new UIArenaPartyButton[2 + 5];
	
    void Start()
    {
        Transform trSharedHeroDesc = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/SharedHero_Desc/LBHeroModeInfoSet");
        LbRank		= trSharedHeroDesc.FindChild("LbRank").GetComponent<UILabel>();
        LbBattlePoint= trSharedHeroDesc.FindChild("LbBattleScore").GetComponent<UILabel>();
        LbBattleCount= trSharedHeroDesc.FindChild("LbCount").GetComponent<UILabel>();
		LbWinCount	= trSharedHeroDesc.FindChild("LbWinCount").GetComponent<UILabel>();

		// Passing this gameObject makes the list send ActiveArrow, SetSelectHeroInfo,
		// DeActiveArrow and UpdatePartyDeck here.
		RootDeckMng = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/RootDeckMng").GetComponent<ArenaDeckMng>();
		RootDeckMng.InitUI (gameObject);


        Transform trArenaPartyButton = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/Formation/Panel");
        Utility.Game.stringBuilder.Length = 0;
        for (int i = 0; i < 2 + 5; i++)
        {
            // Builds child names with two-digit indices, "ArenaParty00" through "ArenaParty06".
            Utility.Game.stringBuilder.AppendFormat("ArenaParty{0:D2}", i);
            ArenaParty[i] = trArenaPartyButton.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UIArenaPartyButton>();
            Utility.Game.stringBuilder.Length = 0;

            ArenaParty[i].InitUI(gameObject, i);
        }


        bInitUI = true;


    }
    /// <summary>
    /// Skips the server request and refreshes straight away, passing 0 as the error code; the
    /// refresh happens only if that equals ERROR_GLOBAL.NONE.
    /// </summary>
    public void OpenUI()
    {
        AckEnterArenaMode(0);
    }


    void ResetOpenUI()
    {
        if (!bInitUI)
            return;

        UpdatePartyDeck();
        UpdateMyInfo();

    }

    /// <summary>
    /// Asks the server for arena data only when the previous UI state was not Arena; otherwise it
    /// reuses the data held and refreshes directly.
    /// </summary>
    void RequestChampLeagueMode()
    {

        if (ScreenChanger.OldUIState != ScreenChanger.ECurrentUIState.Arena)
        {
            WebProtocol_ArenaEnter wp = (WebProtocol_ArenaEnter)(Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter)));
            if (wp != null)
            {
                wp.Request(AckEnterArenaMode, AckEnterArenaMode);
            }
        }
        else
        {
            AckEnterArenaMode(0);

        }
    }
    void AckEnterArenaMode(int iErrorCode)
    {
        if (iErrorCode != (int)ERROR_GLOBAL.NONE) return;

		ResetOpenUI ();

	}


    /// <summary>
    /// Reads rank, point and win data from the fields of the ArenaEnter protocol object, so those
    /// fields must already hold a response. The battle count pads both numbers to two digits, so 3
    /// of 5 shows as "03/05".
    /// </summary>
    void UpdateMyInfo()
    {
        WebProtocol_ArenaEnter wp = (WebProtocol_ArenaEnter)(Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter)));

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeRankPointAndPer"), wp.Rank, wp.RankPer);
        LbRank.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemPoint"), wp.Point);
        LbBattlePoint.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeCount"), wp.WinCount);
        LbWinCount.text = Utility.Game.stringBuilder.ToString();


        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.ArenaCount, Singleton<AccountInfo>.instance.Account.ArenaMax);
        LbBattleCount.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
    }

    public override void OnCloseUI()
    {
        gameObject.SetActive(false);
    }


    public void SetSelectHeroInfo(HeroInfo hInfo)
    {
        SelectedHeroInfo = hInfo;
    }
    /// <summary>
    /// Needs a non-null selection. It keeps enabled only the first slot holding a different
    /// same-group hero if there is one, otherwise every slot except the one the selected hero
    /// already occupies.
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
    /// A hero already in party 4 moves from its current slot to SlotNum; any other hero joins
    /// there. Both callbacks refresh.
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
    /// Called on both success and failure. It updates the slots and the list, including stickers,
    /// and clears the selection.
    /// </summary>
    void Ack_UpdateParty(int iErrorCode)
    {
        UpdatePartyDeck();
        RootDeckMng.SortHeroes();
        SelectedHeroInfo = null;
    }

    #region Event Handlers

    void HeroWindowClose(bool bResult)
    {
        SetSelectHeroInfo(null);
    }

    void HeroWindowPartySwap(bool bResult)
    {
        ActiveArrow();
    }

    /// <summary>
    /// Needs a selection still set when the leave button is pressed, since it reads
    /// SelectedHeroInfo.UID.
    /// </summary>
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

    /// <summary>
    /// Synergy is recomputed before the slots are filled, so the buttons show the current party.
    /// </summary>
    void UpdatePartyDeck()
    {
        Singleton<AccountInfo>.instance.UpdatePartySynergy(4);
        for (int i = 0; i < ArenaParty.Length; i++)
        {
            HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(4, i);
            ArenaParty[i].SetHeroData(hInfo);
        }
    }

    /// <summary>
    /// Opened from a slot button. Join switches to move mode through ActiveArrow, leave removes the
    /// hero, and closing clears the selection.
    /// </summary>
    public void SelectArenaPartySlot(HeroInfo hInfo)
    {
        DeActiveArrow();
        SetSelectHeroInfo(hInfo);
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.OpenWindow(SelectedHeroInfo, HeroWindowClose);
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton01(Localization.Get("PartyJoin"), HeroWindowPartySwap);
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton02(Localization.Get("PartyLeft"), HeroWindowPartyJoinLeft);
    }
    #endregion

    
}
