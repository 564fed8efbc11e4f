/*
 * Shows the end-of-battle result screen for the time-attack mode. InitUI must run first: it finds
 * the child widgets, spawns a separate unit-result panel next to this object, fills it with the
 * current deck and extra battle heroes, and hides everything. BattleEnd then works out the reached
 * layer, writes the result text and queues immortal level-ups from the time-attack web protocol.
 * On a loss, or at the last layer, it also builds reward entries from that protocol and reveals
 * the panels. OnClickOK or the back key returns to the lobby.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class UIBattleMsg_SCModeTimeAttack : MonoBehaviour, IUIBattleResult
{
    public UIBattleMsg_SCModeTimeAttack()
    {
    }

    /// <summary>
    /// Set by BattleEnd and read later by OnClickResultWindow, which passes it to the unit panel as
    /// the win flag.
    /// </summary>
    private bool bTimeAttackWin;
    private UnityEngine.GameObject Parent;
    /// <summary>
    /// Kept from InitUI so BattleEnd can look up the time-attack controller and OnClickOK can
    /// return to the lobby.
    /// </summary>
    private GameController GC;
    /// <summary>
    /// Lives under this object's parent rather than under this object, so deactivating this object
    /// does not hide it; HideObject and OnClickResultWindow toggle it separately.
    /// </summary>
    private UIBattleMsg_UnitResult_SCMode UnitResult;
    private UILabel LBResult;
    private UIScrollView PnItemScroll;
    private UITable ItemTable;
    private UnityEngine.GameObject LBNewScore;
    private UISprite SpNewRecord;
    private UIDraggablePanelEx Panel_HeroList;
    private UIGrid HeroGrid;
    private UnityEngine.GameObject Panel_Right;
    /// <summary>
    /// Reused for formatting; its Length is reset to 0 before and after each use so text does not
    /// pile up between calls.
    /// </summary>
    private System.Text.StringBuilder sb = new System.Text.StringBuilder();
    /// <summary>
    /// Holds the reward widgets SetRewardItem creates; clearing the list does not destroy their
    /// GameObjects under ItemTable.
    /// </summary>
    private List<RewardItems> ItemsList = new List<RewardItems>();
    /// <summary>
    /// Filled and sorted by UpdateMyUnitList; NotifyUpdateHero reads it by row index, so it must be
    /// ready before the hero panel is initialised.
    /// </summary>
    private List<HeroInfo> HeroList = new List<HeroInfo>();

    /// <summary>
    /// Must run before BattleEnd, which uses LBResult, Parent and UnitResult assigned here.
    /// </summary>
    public void InitUI(GameController InGC)
    {
        GC = InGC;
        Parent = transform.FindChild("Parent").gameObject;
        LBResult = Parent.transform.FindChild("PN_ItemListBG/LB_Result").GetComponent<UILabel>();
        PnItemScroll = Parent.transform.FindChild("PN_ItemList").GetComponent<UIScrollView>();
        ItemTable = PnItemScroll.transform.FindChild("ItemTable").GetComponent<UITable>();
        SpNewRecord = Parent.transform.FindChild("PN_ItemListBG/SP_NewScore").GetComponent<UISprite>();
        // The new-record sprite starts hidden.
        SpNewRecord.cachedGameObject.SetActive(false);

        // The loaded prefab is spawned at the origin and then re-parented with its local transform
        // reset, so it sits at the parent's origin with unit scale.
        var obj = Instantiate(Resources.Load("Prefabs/UI/PnBattleResulUnit_SCMode"), Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.parent = this.transform.parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        UnitResult = obj.GetComponent<UIBattleMsg_UnitResult_SCMode>();
        UnitResult.InitUI();
        // Deck slot i fills unit-result slot i. A slot's UID goes straight to GetHero, and
        // whatever comes back, including a missing hero, is handed to SetHero.
        DeckInfo DeckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
        for (int index = 0; index < DeckInfo.Length; index++)
        {
            string HeroUID = DeckInfo.GetSlot(index);
            HeroInfo Hero = Singleton<AccountInfo>.instance.GetHero(HeroUID);
            UnitResult.SetHero(index, Hero);
        }
        // Extra battle heroes take unit slots after the first four: entry 0 goes to slot 4 and
        // entry 1 to slot 5. An empty UID sets that slot to null so it shows no hero.
        if (Singleton<AccountInfo>.instance.BattleAddMyHeros.Count > 0)
        {
            for (int index = 0; index < Singleton<AccountInfo>.instance.BattleAddMyHeros.Count; index++)
            {
                string HeroUID = Singleton<AccountInfo>.instance.GetAddBattleMyHeros(index);
                if (!string.IsNullOrEmpty(HeroUID))
                {
                    HeroInfo Hero = Singleton<AccountInfo>.instance.GetHero(HeroUID);
                    UnitResult.SetHero(4 + index, Hero);
                }
                else
                {
                    UnitResult.SetHero(4 + index, null);
                }
            }
        }
        // Both stay hidden until OnClickResultWindow reveals them.
        UnitResult.gameObject.SetActive(false);
        Parent.SetActive(false);
    }

    /// <summary>
    /// Turns each entry of the time-attack protocol's gained-reward list into a RewardItems widget
    /// under ItemTable. Entries whose resource cannot be found, or whose type matches no branch,
    /// leave newItem null and are skipped.
    /// </summary>
    void SetRewardItem()
    {
        WebProtocol_TimeAttack webTimeAttack = (WebProtocol_TimeAttack)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TimeAttack));
        if (webTimeAttack != null && 0 < webTimeAttack.listGainedRewardItem.Count)
        {
            for (int i = 0; i < webTimeAttack.listGainedRewardItem.Count; i++)
            {
                WebProtocol_TimeAttack.GainedRewardItem rewards = webTimeAttack.listGainedRewardItem[i];

                RewardItems newItem = null;
                if (ItemRes.EItemType.Hero == rewards.itemType)
                {
                    // A hero reward is looked up as a creature resource by itemIndex, and the
                    // entry is dropped if none exists.
                    var charInfo = ResouceManager.instance.GetRes(rewards.itemIndex);
                    if (null != charInfo)
                    {
                        newItem = CreateRewadItem();
                        newItem.SetTakeHero(charInfo, rewards.rewardToMsgBox);
                    }
                }
                else if (ItemRes.EItemType.Disposable == rewards.itemType ||
                         ItemRes.EItemType.Armor == rewards.itemType || ItemRes.EItemType.Acces == rewards.itemType ||
                         ItemRes.EItemType.Badge == rewards.itemType)
                {
                    // Disposable, armor, accessory and badge rewards are resolved as item
                    // resources, and the entry is dropped when the lookup returns null.
                    ItemRes itemInfo = ResouceManager.instance.GetResItem(rewards.itemIndex);
                    if (null != itemInfo)
                    {
                        newItem = CreateRewadItem();
                        newItem.SetTakeItem(itemInfo, rewards.rewardToMsgBox);
                    }
                }
                else
                {
                    // Currency, potion, stone and ticket rewards have no resource lookup; they are
                    // shown with a fixed icon name and the gained count.
                    switch (rewards.itemType)
                    {
                        case ItemRes.EItemType.Gold:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("MenuGold", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.Crystal:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("MenuJewel", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.MedicineAtk:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("power_potion", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.MedicineDef:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("protect_potion", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.MedicineHp:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("stamina_potion", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.DefStone:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("summons_stone_yellow", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.MeleeStone:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("summons_stone_red", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.RangedStone:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("summons_stone_blue", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.HealStone:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("summons_stone_green", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.RelicTicket:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("relic_ticket", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.ExchangeTicket:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("summons_change_scroll", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                        case ItemRes.EItemType.ChooseStone:
                            newItem = CreateRewadItem();
                            newItem.SetTakeETC("summons_stone_rainbow", rewards.gainedCount, rewards.rewardToMsgBox);
                            break;
                    }
                }

                if (null != newItem)
                {
                    ItemsList.Add(newItem);
                }
            }

            // Repositions once, after all children are added, so the table lays out the full set.
            ItemTable.Reposition();
            // Clearing the protocol's list consumes the rewards, so a repeated call adds no
            // duplicate widgets.
            webTimeAttack.listGainedRewardItem.Clear();
        }
    }

    /// <summary>
    /// Loads and spawns a fresh reward prefab on each call. It parents the widget under ItemTable
    /// with an identity local transform so the table can place it, then passes this object to Init.
    /// </summary>
    RewardItems CreateRewadItem()
    {
        var ui_RewatdItem = Instantiate(Resources.Load("Prefabs/UI/RewardItems"), Vector3.zero, Quaternion.identity) as GameObject;

        var tr = ui_RewatdItem.transform;
        tr.parent = ItemTable.transform;
        tr.localPosition = UnityEngine.Vector3.zero;
        tr.localRotation = UnityEngine.Quaternion.identity;
        tr.localScale = UnityEngine.Vector3.one;

        var rewardItem = ui_RewatdItem.GetComponent<RewardItems>();
        rewardItem.Init(gameObject);

        return rewardItem;
    }

    public void SetTowerTimeTitle(string time)
    { }

    public void SetTowerPointTitle(double point)
    { }

    public void SetTakePoint(long InPoint)
    { }

    public void SetTakeETC(string IconName, int amount)
    { }

    /// <summary>
    /// Layer is the current stage number capped at the mode's maximum layer. With a maximum of 50,
    /// stage "53" gives 50 and stage "12" gives 12. Without the time-attack controller it stays 0,
    /// and int.Parse throws on a non-numeric stage string.
    /// </summary>
    public void BattleEnd(bool bWin, float GetGold = 0.0f, int OrigGold = 0, int BuffGold = 0, int CharGold = 0, int DominionGold = 0)
    {
        bTimeAttackWin = bWin;
        int Layer = 0;
        GameController_SCModeTimeAttack TA = GC.gameObject.GetComponent<GameController_SCModeTimeAttack>();
        if (null != TA)
        {
            Layer = Mathf.Min(ResouceManager.instance.GetTimeAttackMaxLayer(), int.Parse(TA.GetCurrentStage()));

        }

        sb.Length = 0;
        // The localized format string receives the layer as its first argument.
        sb.AppendFormat(Localization.Get("SCModeResultEnd"), Layer);
        LBResult.text = sb.ToString();
        sb.Length = 0;

        // Runs before the window can open, so the level-up popup already holds its data when
        // OnClickResultWindow checks ExistData.
        AddImmortalLevelUp();

        // Results appear only on a loss or once the capped layer reaches the maximum. For example,
        // a win at layer 12 of 50 builds no rewards and opens nothing here.
        if (bWin == false || Layer >= ResouceManager.instance.GetTimeAttackMaxLayer())
        {

            SetRewardItem();
            OnClickResultWindow(true);
        }
    }

    /// <summary>
    /// Reveals the unit panel and result panel. It opens the immortal level-up popup only if
    /// AddImmortalLevelUp queued entries, then plays the count sound.
    /// </summary>
    void OnClickResultWindow(bool bResult)
    {
        UnitResult.gameObject.SetActive(true);
        Parent.SetActive(true);

        if (Singleton_PrefabUI<PopupUI_ImmortalLevelUp>.instance.ExistData())
            Singleton_PrefabUI<PopupUI_ImmortalLevelUp>.instance.OpenMessageBox(null);

        UnitResult.UpdateResult(bTimeAttackWin, false);
        Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_result_count");
    }

    /// <summary>
    /// Returns to the lobby only when InitUI has set GC. The reward list and the retry map index
    /// are reset either way.
    /// </summary>
    public void OnClickOK()
    {
        if (null != GC)
        {
            GC.ReturnLobby();
        }

        ItemsList.Clear();
        MainLobbyController.iRetryMapIndex = 0;
    }

    public void SetTakeItem(Itemable item)
    { }

    public void SetTakeGold(int InGold)
    {
    }

    public void SetTakeBattlePoint(int InOldPoint, int InNewPoint, int InAcquiredPoint, int InBonusPoint)
    {
    }

    public void SetTakeHero(HeroInfo hInfo)
    {
    }

    public void SetArenaKillCount(int iIndex, int KillCount)
    { }

    /// <summary>
    /// Comparator for HeroList. Same UID compares equal, and the shared hero sorts first. Deck
    /// heroes come before others and are ordered by deck index. The rest are ordered by grade,
    /// transcend, level and enchant, each descending, then by name.
    /// </summary>
    private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
    {
        if (h1.UID == h2.UID)
        {
            return 0;
        }
        // 혹시 모르니 우선순위가 높아 화면에서 무조건 첫줄에 보이는 전우의 영혼은 비교없이 맨앞
        if (h1.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
        {
            return -1;
        }
        if (h2.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
        {
            return 1;
        }

        // A negative result means the hero is not in the deck; zero or more is its deck position.
        int h1CurDeck = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1.UID);
        int h2CurDeck = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2.UID);

        // 둘중에 하나라도 출전 캐릭터이면
        if (h1CurDeck >= 0 || h2CurDeck >= 0)
        {
            // 둘다 출전하고 잇지 않으면 = 하나만 출전하고 잇으면
            if (h2CurDeck <= -1)
            {
                return -1;
            }
            else if (h1CurDeck <= -1)
            {
                return 1;
            }
            // 둘다 출전하고 잇으면 덱 인덱스 순서대로 정렬
            else if (h1CurDeck > h2CurDeck)
            {
                return 1;
            }
            else if (h1CurDeck < h2CurDeck)
            {
                return -1;
            }
            else // 만약 같은 이넷째 나올리는 없겟지만  유닛 id 순서대로 정렬
            {
                // On a deck-index tie, a second lookup with the index is compared; the larger
                // value sorts later, otherwise h1 goes first.
                h1CurDeck = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1CurDeck, h1.UID);
                h2CurDeck = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2CurDeck, h2.UID);
                if (h1CurDeck > h2CurDeck)
                    return 1;
                else
                    return -1;
            }
        }

        // 둘다 출전하지 않으면

        // 등급이 높은게 우선 처리
        if (h1.Grade > h2.Grade)
            return -1;
        else if (h1.Grade < h2.Grade)
            return 1;

        // Transcend breaks ties between heroes of equal grade, higher first.
        if (h1.Transcend > h2.Transcend)
            return -1;
        else if (h1.Transcend < h2.Transcend)
            return 1;

        // 둘다 출전하지 않고 있고, 등급이 같으면 레벨순 정렬
        if (h1.Level > h2.Level)
            return -1;
        else if (h1.Level < h2.Level)
            return 1;

        // 정렬할 수 있는 조건이 충실하지 않을 수 잇으니
        // 강화단 계가 높은걸 상위에 정렬, 현재 강화단계는 유닛 획득시 기본으로 부여되는 점을 이용,   늘어나지않는 능력치중 범위가 잇는 건치인 강화단계 이용
        if (h1.Enchant > h2.Enchant)
            return -1;
        else if (h1.Enchant < h2.Enchant)
            return 1;


        // 그런 스테이터스마져도 같으면  마지막으로 유닛 이름순으로 정렬
        ResCreature res1 = ResouceManager.instance.GetRes(h1.ResID);
        // Names come from the creature resources at each hero's transcend level and are compared
        // with string.Compare.
        ResCreature res2 = ResouceManager.instance.GetRes(h2.ResID);
        return string.Compare(res1.GetHeroName(h1.Transcend), res2.GetHeroName(h2.Transcend));
    }

    /// <summary>
    /// Callback for a newly created list row; it links the row's HeroElement_Select back to this
    /// object.
    /// </summary>
    private void NotifyCreateHero(UIListItem item)
    {
        HeroElement_Select newItem = item.Target.GetComponent<HeroElement_Select>();

        if (newItem != null)
        {
            newItem.ParentUI = this.gameObject;
        }
    }

    /// <summary>
    /// Callback that binds row index to HeroList[index] and clears the friend selection on that
    /// row.
    /// </summary>
    private void NotifyUpdateHero(UIListItem item, int index)
    {
        HeroElement_Select heroElementItem = item.Target.GetComponent<HeroElement_Select>();

        if (heroElementItem != null)
        {
            heroElementItem.SetHeroInfo(HeroList[index]);
            heroElementItem.SelectFriend(false);
        }
    }

    /// <summary>
    /// Rebuilds HeroList from all account heroes, keeping those whose IsOnlyEnchant is false and
    /// that are not in the current deck.
    /// </summary>
    private void UpdateMyUnitList()
    {
        HeroList.Clear();

        foreach (var pos in Singleton<AccountInfo>.instance.heroes)
        {
            bool bContinue = false;
            if (pos.Value.IsOnlyEnchant == false)
            {
                bContinue = true;
            }

            if (0 <= Singleton<AccountInfo>.instance.IsExistHeroInDeck(pos.Value.UID))
            {
                bContinue = false;
            }

            if (bContinue)
            {
                HeroList.Add(pos.Value);
            }
        }

        // With an empty list the panel is left untouched; otherwise it is shown and sorted, its
        // spring is disabled, and it is initialised with one row per hero.
        if (HeroList.Count > 0)
        {
            this.Panel_HeroList.gameObject.SetActive(true);
            HeroList.Sort(HeroSortDelegate);
            Panel_HeroList.DisableSpring();
            Panel_HeroList.Init(HeroList.Count, NotifyUpdateHero, NotifyCreateHero, null);
        }
    }

    /// <summary>
    /// Returns false and leaves the popup data alone when the protocol is missing. Otherwise it
    /// clears the popup data and adds each level-up entry whose UID is non-empty and resolves to an
    /// immortal-warrior hero. It returns true even when no entry qualifies.
    /// </summary>
    bool AddImmortalLevelUp()
    {
        WebProtocol_TimeAttack ProtoTA = (WebProtocol_TimeAttack)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TimeAttack));
        if (null == ProtoTA)
            return false;

        Singleton_PrefabUI<PopupUI_ImmortalLevelUp>.instance.ClearData();
        foreach (var pos in ProtoTA.SoulMasterLevelUp)
        {
            string heroUID = pos.Key;
            int addLevel = pos.Value;

            if (string.IsNullOrEmpty(heroUID))
                continue;
            HeroInfo Hero = Singleton<AccountInfo>.instance.GetHero(heroUID);
            if (null == Hero || false == Hero.IsImmortalWarrior)
                continue;
            Singleton_PrefabUI<PopupUI_ImmortalLevelUp>.instance.AddHeroInfo(Hero, addLevel);
        }
        return true;
    }
    /// <summary>
    /// UnitResult hangs off this object's parent, so it is hidden explicitly before this object.
    /// </summary>
    public void HideObject()
    {
        UnitResult.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns false while this window is inactive so the key can be handled elsewhere; otherwise
    /// it acts like the OK button and consumes the key.
    /// </summary>
    public bool PressBackKey()
    {
        if (false == gameObject.activeSelf)
            return false;
        OnClickOK();
        return true;
    }
}
