/*
 * Shows the start popup for one infinite-tower stage: the player picks one of up to four party
 * decks, sees the stage's reward item and key cost, and then confirms or cancels. Init caches the
 * widgets; OpenWindow loads the stage's ResInfinite into tower, and UpdateNeedKey, SetItemInfo and
 * UpdateFormation then read that stage data and the deck index stored in AccountInfo. Switching
 * tabs writes currentDeckIndex back to AccountInfo, so the chosen deck outlasts the popup. Confirm
 * closes with true only after the deck and key checks pass, while cancel and the back key close
 * with false.
 */
using UnityEngine;

public class PopupUI_InfiniteTowerStart : Singleton_PrefabUI<PopupUI_InfiniteTowerStart> 
{
    #region Instance Varibales
    /// <summary>
    /// Stage number passed to OpenWindow; it is also the layer count in the monster info title.
    /// </summary>
    public int CurrentStageIndex = 0;
    ResInfinite tower;
    GameObject ItemInfo;
    UISprite SpEqItem;
    UILabel LbEqItemName;
    UILabel LbInfiniteStartDesc;
    UILabel LbFriendTitle;
    UILabel LbKey;
    /// <summary>
    /// Key cost of the current stage, set by UpdateNeedKey and compared with the account's key
    /// count in OnClick_Confirm.
    /// </summary>
    int NeedKey;

    /// <summary>
    /// PartyTabs is indexed by deck 0 to 3, matching the four OnClick_Party handlers; Formations
    /// and HeroDeckEffect are indexed by slot within a deck.
    /// </summary>
    UISprite[] PartyTabs = new UISprite[4];
    FormationButton[] Formations = new FormationButton[4];
    GameObject[] HeroDeckEffect = new GameObject[4];
    #endregion Instance Varibales

    #region Overridef Function
    public override void Init()
    {
        GameObject left = transform.FindChild("Anchor_Center/Panel_Root/Panel_Left").gameObject;
        GameObject right = transform.FindChild("Anchor_Center/Panel_Root/Panel_Right").gameObject;

        LbKey = right.transform.FindChild("LbKey").GetComponent<UILabel>();

        for (int ii = 0; ii < Formations.Length; ii++)
        {
            // Children are named from 1, so slot ii uses Formation_(ii+1), and each slot's synergy
            // effect object is cached from the same button.
            this.Formations[ii] = left.transform.FindChild("Formation/Panel/Formation_" + (ii + 1)).gameObject.GetComponent<FormationButton>();
            HeroDeckEffect[ii] = Formations[ii].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
        }        

        for (int ii = 0; ii < PartyTabs.Length; ii++)
            PartyTabs[ii] = left.transform.FindChild(string.Format("PartyTabs/Button_Party{0}/Background", ii + 1)).gameObject.GetComponent<UISprite>();

        // Tabs unlock by level: below 20 only tabs 1 and 2 show, from 20 to 39 tab 4 stays hidden,
        // and at 40 or more all four show. For example, level 25 hides only Button_Party4. The
        // parent button object is hidden, not just its background sprite.
        int playerLv = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
        if (playerLv < 20)
        {
            PartyTabs[2].transform.parent.gameObject.SetActive(false);
            PartyTabs[3].transform.parent.gameObject.SetActive(false);
        }
        else if (playerLv < 40)
        {
            PartyTabs[3].transform.parent.gameObject.SetActive(false);
        }

        ItemInfo = right.transform.FindChild("EqItem").gameObject;
        SpEqItem = ItemInfo.transform.FindChild("SP_EqItem").GetComponent<UISprite>();
        LbEqItemName = ItemInfo.transform.FindChild("LB_EqItemName").GetComponent<UILabel>();

        LbInfiniteStartDesc = right.transform.FindChild("LbInfiniteStartDesc").GetComponent<UILabel>();
        LbFriendTitle = right.transform.FindChild("Label_FriendTitle").GetComponent<UILabel>();
        
    }

    public override void PressBackKey()
    {
        OnClick_Cancel();
    }
    #endregion Overridef Function

    private void UpdateNeedKey()
    {
        ResMap map = ResouceManager.instance.GetResMap(tower.MapIndex);
        // With no map resource, NeedKey and the key label keep whatever values they held before.
        if (map == null)
        {
            return;
        }

        NeedKey = (int)map.KeyDecline;

        // The cost is shown as a negative amount, so a KeyDecline of 3 gives "-3".
        LbKey.text = string.Format("-{0}", NeedKey);
    }

    #region Window Open
    public void OpenWindow(int iStage, ResultDelegate result = null)
    {
        // tower is loaded before UpdateNeedKey and SetItemInfo because both read it.
        base.OpenWindow(result);

        CurrentStageIndex = iStage;
        tower = ResouceManager.instance.GetResInfinite(iStage);

        UpdateNeedKey();

        UpdateFormation();
        SetItemInfo();

        // Highlights the tab of the deck AccountInfo has selected; every other tab gets the off
        // sprite.
        int selected = Singleton<AccountInfo>.instance.currentDeckIndex;
        for (int ii = 0; ii < PartyTabs.Length; ii++)
        {
            if (ii == selected)
                PartyTabs[ii].spriteName = "HeroTabOn";
            else
                PartyTabs[ii].spriteName = "HeroTabOff";
        }

        // Both texts insert the stage number into their localized format strings.
        LbInfiniteStartDesc.text = string.Format(Localization.Get("InfiniteTowerStartDesc"), iStage);
        LbFriendTitle.text = string.Format(Localization.Get("InfiniteTowerInfo"), iStage);
    }

    void SetItemInfo()
    {
        // With no stage data, the reward item block is hidden instead of filled.
        if (tower != null)
        {
            ItemInfo.SetActive(true);
            SpEqItem.spriteName = tower.IconName;
            LbEqItemName.text = tower.ItemName;
        }
        else
        {
            ItemInfo.SetActive(false);
        }

    }

    void SelectedPartyTab(int Index)
    {
        // Writes the choice into AccountInfo, so OnClick_Confirm checks this deck and later
        // openings highlight it.
        Singleton<AccountInfo>.instance.currentDeckIndex = Index;

        UpdateFormation();

        for (int ii = 0; ii < PartyTabs.Length; ii++)
        {
            if (ii == Index)
                PartyTabs[ii].spriteName = "HeroTabOn";
            else
                PartyTabs[ii].spriteName = "HeroTabOff";
        }
    }

    void UpdateFormation()
    {
        // Synergy is refreshed before the loop so that GetHeroPartySynergy reads current data for
        // this deck.
        Singleton<AccountInfo>.instance.UpdatePartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex); // 파티 시너지 정보가 없으면 갱신
        DeckInfo deckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
        for (int ii = 0; ii < deckInfo.Length; ii++)
        {
            var heroInfo = Singleton<AccountInfo>.instance.GetHero(deckInfo.GetSlot(ii));
            this.Formations[ii].SetHeroInfo(heroInfo);
            // The effect is switched off only when it is active, which avoids a SetActive call on
            // an object that is already hidden.
            if (Singleton<AccountInfo>.instance.GetHeroPartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex, ii)) // 이펙트 표시用
            {
                HeroDeckEffect[ii].SetActive(true);
            }
            else if (HeroDeckEffect[ii].activeSelf)
            {
                HeroDeckEffect[ii].SetActive(false);
            }
        }
    }
    #endregion Window Open

    #region Button Event
    public void OnClick_Party1()
    {
        SelectedPartyTab(0);
    }

    public void OnClick_Party2()
    {
        SelectedPartyTab(1);
    }

    public void OnClick_Party3()
    {
        SelectedPartyTab(2);
    }

    public void OnClick_Party4()
    {
        SelectedPartyTab(3);
    }

	public void OnClick_Confirm()
	{
        // 파티 구성이 유효할 경우만 전투 가능
        DeckInfo deckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
        // The checks run in order: an invalid deck stops first, then too few keys. Only when both
        // pass does the entrance sound play and the popup close with true.
        if (!deckInfo.IsValid())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"), null, null, null, null);
            return;
        }

        // The account's key count is held as a string and parsed here. For example, 2 keys against
        // a NeedKey of 3 shows the CantBattleNeedKey message.
        if (int.Parse(Singleton<AccountInfo>.instance.Account.Key) < NeedKey)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CantBattleNeedKey"), null, null, null, null);
            return;
        }

        Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

        CloseWindow(true);
	}

    public void OnClick_Cancel()
    {
	    // Closes with false, unlike the true passed by OnClick_Confirm.
	    CloseWindow(false);
    }

    #region Popup Click Event
    public void OnClickMonsterInfo()
    {
        // Opens the monster view only when stage data was found. Its title is the localized layer
        // text with the stage number.
        if (this.tower != null)
        {
            Singleton_PrefabUI<PopupUI_MonsterInfoView>.instance.OpenWindow(string.Format(Localization.Get("LayerCount"), this.CurrentStageIndex), this.tower.MapIndex);
        }
    }
    #endregion Popup Click Event

	#endregion Button Event
}
