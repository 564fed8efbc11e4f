/*
 * Shows the account's heroes as a sorted list of buttons and lets the player pick one for arena
 * party 4. SortHeroes builds the list from AccountInfo, resizes the table through Reset and tags
 * each hero already in that party with a sticker. A click opens a hero popup, and its buttons pass
 * the choice back to the parent UI by SendMessage. The parent then highlights target slots or
 * refreshes the party. InitUI must run first, because OnEnable does nothing until it has.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaDeckMng : MainUIParent
{
	/// <summary>
	/// Set only by InitUI; until then OnEnable skips Init, so enabling before InitUI leaves the
	/// list untouched.
	/// </summary>
	bool bInitUI=false;
	/// <summary>
	/// Receiver of every SendMessage this class sends (ActiveArrow, DeActiveArrow,
	/// SetSelectHeroInfo, UpdatePartyDeck, OnClickHeroView).
	/// </summary>
	GameObject ParentUI;

	UILabel Label_HeroCount;
    UITable HeroTable;

    /// <summary>
    /// Hero shown in the popup; it is forwarded to the parent when the player chooses to join.
    /// </summary>
    public HeroInfo SelectedHeroInfo;

	HeroItemStickerPool StickerPool = new HeroItemStickerPool();
	
	public void InitUI(GameObject InParent)
	{
		ParentUI = InParent;
        HeroTable = transform.FindChild("Panel_HeroTable/HeroTable").GetComponent<UITable>();
		Label_HeroCount = transform.FindChild("Label_HeroCount").GetComponent<UILabel>();

		StickerPool.Init(gameObject);
		bInitUI = true;
	}
	private void OnEnable() 
	{
		if(!bInitUI) return;
		Init();

	}
	public override void OnCloseUI()
	{
        SelectedHeroInfo = null;

        if (gameObject.activeSelf)
            gameObject.SetActive(false);
	}

    /// <summary>
    /// Rebuilds the list, then points every HeroItem under this object back here, so their clicks
    /// reach OnClick_HeroItem.
    /// </summary>
    void Init()
    {
        SortHeroes();
        HeroItem[] HItems = gameObject.GetComponentsInChildren<HeroItem>();

        for (int i = 0; i < HItems.Length; i++)
        {
            HItems[i].target = gameObject;
        }
    }
	/// <summary>
	/// Grows or shrinks the table's children to exactly Count. DestroyImmediate is needed because
	/// Destroy would not lower childCount until the frame ends, so the shrink loop would never
	/// finish.
	/// </summary>
	void Reset(int Count)
	{
        if (HeroTable.transform.childCount != Count)
        {
            if (HeroTable.transform.childCount > Count)
            {
                while (HeroTable.transform.childCount != Count)
                {
                    DestroyImmediate(HeroTable.transform.GetChild(HeroTable.transform.childCount - 1).gameObject);
                }
            }
            else
            {
                while (HeroTable.transform.childCount != Count)
                {
                    // Each new button is a fresh HeroItemButton prefab with its transform reset
                    // under the table and its selection turned off.
                    GameObject DefaultFrame = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
                    DefaultFrame.transform.parent = HeroTable.transform;

                    DefaultFrame.transform.localPosition = Vector3.zero;
                    DefaultFrame.transform.localRotation = Quaternion.identity;
                    DefaultFrame.transform.localScale = Vector3.one;
                    DefaultFrame.SendMessage("SelectItem", false);
                }
            }
        }
	}
    /// <summary>
    /// Does nothing while inactive. Heroes flagged IsOnlyEnchant are left out, so the count label
    /// shows only the listed heroes against the inventory size, for example "12/50".
    /// </summary>
    public void SortHeroes()
    {
        if (!gameObject.activeSelf)
            return;

        List<HeroInfo> heroes = new List<HeroInfo>();
        foreach (var h in Singleton<AccountInfo>.instance.heroes)
        {
            if (h.Value.IsOnlyEnchant)
            {
                continue;
            }
            heroes.Add(h.Value);
        }
        heroes.Sort(HeroSortDelegate);

        Reset(heroes.Count);

        // After Reset, childCount equals heroes.Count, so index i is valid in both.
        for (int i = 0; i < HeroTable.transform.childCount; i++)
        {
            HeroItem hItem = HeroTable.transform.GetChild(i).gameObject.GetComponent<HeroItem>();
            hItem.SetHeroInfo(heroes[i]);

            // A negative result means the hero is not in party 4; a hero already in the party gets
            // the ExistInArenaParty sticker, and any other hero has it removed.
            int NumInArenaDeck = Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, heroes[i].UID);
            if (NumInArenaDeck < 0)
                StickerPool.Pop(hItem.gameObject);
            else
                StickerPool.Push(hItem.gameObject, (byte)eSticker.ExistInArenaParty);
        }
        HeroTable.repositionNow = true;
        // The builder is shared through Utility.Game, so it is cleared both before and after use.
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("{0}/{1}", heroes.Count, Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount);
        Label_HeroCount.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        heroes.Clear();

    }

    /// <summary>
    /// Heroes in party 4 come first, by ascending slot; for example, slot 1 comes before slot 3,
    /// and both come before any hero outside the party. After that, Grade, Transcend, Level and
    /// Enchant each sort descending, and the hero name from ResCreature sorts ascending as the last
    /// tiebreak.
    /// </summary>
    int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		if (h1.UID == h2.UID) 
			return 0;

        //Primary sort by party index

        int iH1Index = Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, h1.UID);
        int iH2Index = Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, h2.UID);

        if (iH1Index >= 0 || iH2Index >= 0)
        {
            if (iH2Index < 0) return -1;
            if (iH1Index < 0) return 1;

            if (iH1Index > iH2Index) return 1;
            if (iH1Index < iH2Index) return -1;
        }


		if( h1.Grade > h2.Grade )
		{
			return -1;
		}
		if( h1.Grade < h2.Grade )
		{
			return 1;
		}
        if (h1.Transcend > h2.Transcend) {
            return -1;
        }
        if (h1.Transcend < h2.Transcend) {
            return 1;
        }
        if (h1.Level > h2.Level)
            return -1;
        if (h1.Level < h2.Level)
            return 1;
        if (h1.Enchant > h2.Enchant)
            return -1;
        if (h1.Enchant < h2.Enchant)
            return 1;

        ResCreature res1 = ResouceManager.instance.GetRes(h1.ResID);
        ResCreature res2 = ResouceManager.instance.GetRes(h2.ResID);
        return string.Compare(res1.GetHeroName(h1.Transcend), res2.GetHeroName(h2.Transcend));
	}

	/// <summary>
	/// Clears the parent's slot highlighting and selection before opening the popup for the clicked
	/// hero.
	/// </summary>
	public void OnClick_HeroItem(GameObject Clicked)
	{
		if(Clicked == null)
			return;

        HeroItem hItem = Clicked.GetComponent<HeroItem>();
        SelectedHeroInfo = hItem.GetHeroInfo();
        if (SelectedHeroInfo == null) 
            return;

        ParentUI.SendMessage("DeActiveArrow");
        this.OpenHeroWindow(SelectedHeroInfo);
	}
    /// <summary>
    /// The popup has no close callback here. A hero already in party 4 also gets a leave button;
    /// any hero gets the join button.
    /// </summary>
    public void OpenHeroWindow(HeroInfo hInfo)
    {
        SelectedHeroInfo = hInfo;
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.OpenWindow(hInfo, null);
        if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(4, hInfo.UID) > -1)
        {
            Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton01(Localization.Get("PartyJoin"), HeroWindowPartyJoin);
            Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton02(Localization.Get("PartyLeft"), HeroWindowPartyJoinLeft);
        }
        else
        {
            Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton01(Localization.Get("PartyJoin"), HeroWindowPartyJoin);
        }

    }
    void HeroWindowClose(bool bResult)
    {
        SelectedHeroInfo = null;
    }

    /// <summary>
    /// The selection must reach the parent before ActiveArrow, because ActiveArrow reads the
    /// parent's selected hero.
    /// </summary>
    void HeroWindowPartyJoin(bool bResult)
    {
        ParentUI.SendMessage("SetSelectHeroInfo", SelectedHeroInfo);
        ParentUI.SendMessage("ActiveArrow");
    }

    /// <summary>
    /// Removes the selected hero from party 4. Success and failure both go to Ack_UpdateParty,
    /// which ignores the error code.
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
    /// Refreshes the parent's slot display, then re-sorts so the order and stickers follow the new
    /// party.
    /// </summary>
    void Ack_UpdateParty(int iErrorCode)
    {
        ParentUI.SendMessage("UpdatePartyDeck");
        this.SortHeroes();
    }

	public void OnClickClose()
	{
		ParentUI.SendMessage("OnClickHeroView");
	}
}
