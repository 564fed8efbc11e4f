/*
 * Runs the hero-combine screen. It lists account heroes that can serve as material for a preset
 * target, lets the user pick one, and sends a combine request. Start caches the panels and must
 * run before OpenUI does anything. OpenUI calls Init, where Reset resizes the cell pool to the
 * eligible count and SortHeroes fills the cells in sorted order, both filtering with IsCanConsume.
 * After confirmation, the server's two reward choices appear in a selection popup, the pick is
 * sent back, and the screen returns to the lobby.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroCombineManager : MainUIParent
{
    /// <summary>
    /// Set at the end of Start. OpenUI does nothing until then, since the cached references below
    /// would still be null.
    /// </summary>
    private bool bIsStarted;

    private UnityEngine.GameObject HeroList_Root;
    private UnityEngine.GameObject Combine_Root;

    private UnityEngine.GameObject HeroTable;

    private UnityEngine.GameObject TargetButton;
    /// <summary>
    /// Cell objects in table child order, rebuilt by Reset. SortHeroes indexes it in parallel with
    /// the sorted eligible list.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> ListHeroes = new System.Collections.Generic.List<UnityEngine.GameObject>();

    private UnityEngine.GameObject ConsumeButton;

    // 타겟 히어로.
    private HeroInfo TargetHero;

    // 재료 히어로.
    private HeroInfo ConsumeHero;

    // 초월 배지 관련.
    private UIStickerManager StickerMng;
    private HeroItemStickerPool StickerPool = new HeroItemStickerPool();

    private void Start()
    {
        StickerMng = UnityEngine.GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();
        StickerPool.Init(this.gameObject);

        HeroList_Root = this.gameObject.transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_HeroList").gameObject;
        Combine_Root = this.gameObject.transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_Combine").gameObject;

        HeroTable = HeroList_Root.transform.FindChild("Panel_HeroTable/HeroTable").gameObject;

        TargetButton = Combine_Root.transform.FindChild("Combine/Panel/CombineHero").gameObject;
        ConsumeButton = Combine_Root.transform.FindChild("Combine/Panel/CombineMaterial").gameObject;

        bIsStarted = true;
    }

    private void OnEnable()
    {
    }

    public void OpenUI()
    {
        // Skipped before Start so that the cached panels exist.
        if (false == bIsStarted)
            return;

        Init();

        // A combine-select state other than None means a reward choice is still pending, so its
        // popup is shown again.
        if (PopupMessageBox_CombineSelect.eCurrentState != PopupMessageBox_CombineSelect.MBC_State.None)
        {
            Singleton_PrefabUI<PopupMessageBox_CombineSelect>.instance.gameObject.SetActive(true);
        }
    }

    public override void OnCloseUI()
    {
        // Transcend badges are cleared here and again at the start of SortHeroes.
        StickerMng.ClearTranscendList();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Eligibility test for the material list. It rejects null input, a missing target, the target
    /// itself, the shared hero, and resources typed as transcend material. It also rejects a grade
    /// different from the target's, transcend 2 or more, any hero in a deck, and level below 30 or
    /// enchant below +5. Example: level 35 with +4 fails. With no target every hero fails, so the
    /// list comes out empty.
    /// </summary>
    bool IsCanConsume(HeroInfo hInfo)
    {
        if (null == hInfo)
            return false;

        if (null == TargetHero)
            return false;

        // 같은 영웅은 목록에 표시되지 않음.
        if (hInfo.UID == TargetHero.UID)
            return false;

        // 공유용으로 선택된 영웅.
        if (Singleton<AccountInfo>.instance.Account.SharedHeroUID == hInfo.UID)
            return false;

        // 재료 용도로 고정된 영웅.
        ResCreature Res = ResouceManager.instance.GetRes(hInfo.ResID);
        // A resource lookup that returns null does not reject the hero; only a found resource of
        // that type does.
        if(Res != null && Res.CharType == ResCreature.eCharacterType.TranscendMaterial)
            return false;

        // 등급이 같아야 함.
        if ((int)hInfo.Grade != (int)TargetHero.Grade)
            return false;

        // 초월 수가 2 인 영웅은 재료용으로 사용불가.
        // 제물용 영웅은 선택 불가.
        if (hInfo.Transcend >= 2.0f)
            return false;

        // 해당 영웅을 덱에 포함했다면 선택 불가.
        if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(hInfo.UID) >= 0)
            return false;
        
        
        // Level and Enchant are truncated before the thresholds, so a level of 29.9 counts as 29.
        int iLevel = (int)hInfo.Level;
        int iEnchant = (int)hInfo.Enchant;

        // 레벨이 30레벨, 강화 수치가 +5 미만인 경우 재료로 사용할 수 없음.
        // 제물용 영웅은 선택 불가.
        if (iLevel < 30 || iEnchant < 5)
            return false;

        return true;
    }

    // 셀에 붙어 있는 스티커를 스티커 매니저로 되돌린다.
    private void ReleaseSticker(Transform tr)
    {
        // Both stickers are hidden and moved under the sticker manager before the cell is
        // destroyed. Otherwise they would be destroyed along with it as its children.
        Transform NewSticker = tr.FindChild("SpNewSticker");
        if (NewSticker != null)
        {
            NewSticker.gameObject.SetActive(false);
            NewSticker.parent = StickerMng.transform;
        }

        Transform TranscendSticker = tr.FindChild("TranscendSticker");
        if (TranscendSticker != null)
        {
            TranscendSticker.gameObject.SetActive(false);
            TranscendSticker.parent = StickerMng.transform;
        }
    }

    // 재료 히어로 목록 초기화.
    void Reset()
    {
        // 목록을 만들기 전에 사용할 수 없는 영웅을 걸러낸다.
        int NumAvaliableHero = 0; // 사용가능한 히어로 수.
        // The first pass only counts eligible heroes. SortHeroes repeats the same filter to fill
        // the cells, so both passes must see the same account state.
        List<HeroInfo> TempHeroList = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
        for (int i = 0; i < TempHeroList.Count; i++)
            if (IsCanConsume(TempHeroList[i]))
                NumAvaliableHero++;
        TempHeroList.Clear();

        // Cells are reused, and only the difference is created or destroyed.
        if (HeroTable.transform.childCount != NumAvaliableHero)
        {
            if (HeroTable.transform.childCount > NumAvaliableHero)
            {
                while (HeroTable.transform.childCount != NumAvaliableHero)
                {
                    // Removes from the end so the surviving cells keep their indices.
                    // DestroyImmediate lowers childCount at once, which lets the loop end.
                    Transform tr = HeroTable.transform.GetChild(HeroTable.transform.childCount - 1);

                    ReleaseSticker(tr);
                    DestroyImmediate(tr.gameObject);
                }
            }
            else
            {
                while (HeroTable.transform.childCount != NumAvaliableHero)
                {
                    GameObject objHeroItem = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as GameObject;
                    // Appends the current child count to the name, so a table with 3 cells names
                    // the new one with suffix 3.
                    objHeroItem.name += HeroTable.transform.childCount;
                    objHeroItem.transform.parent = HeroTable.transform;
                    objHeroItem.transform.localPosition = UnityEngine.Vector3.zero;
                    objHeroItem.transform.localRotation = UnityEngine.Quaternion.identity;
                    objHeroItem.transform.localScale = UnityEngine.Vector3.one;
                    objHeroItem.SendMessage("SelectItem", false);
                }
            }
        }

        // 그리드 재정렬
        HeroTable.GetComponent<UITable>().repositionNow = true;

        // Rebuilt from scratch in child order. Every cell starts unselected and has
        // StickerPool.Pop called on it.
        ListHeroes.Clear();
        for (int i = 0; i < HeroTable.transform.childCount; i++)
        {
            ListHeroes.Add(HeroTable.transform.GetChild(i).gameObject);
            ListHeroes[ListHeroes.Count - 1].SendMessage("SelectItem", false);

            StickerPool.Pop(ListHeroes[ListHeroes.Count - 1]);
        }
    }

    /// <summary>
    /// Orders heroes by higher grade first, then higher transcend, level and enchant, then hero
    /// name ascending by string.Compare. Equal UIDs compare equal. Example: two grade-5 heroes at
    /// transcend 1 and 0 put the transcend-1 hero first, regardless of level.
    /// </summary>
    private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
    {
        if (h1.UID == h2.UID)
            return 0;

        if (h1.Grade > h2.Grade)
            return -1;

        else if (h1.Grade < h2.Grade)
            return +1;

        if (h1.Transcend > h2.Transcend)
            return -1;

        else if (h1.Transcend < h2.Transcend)
            return +1;

        if (h1.Level > h2.Level)
            return -1;

        else if (h1.Level < h2.Level)
            return +1;

        if (h1.Enchant > h2.Enchant)
            return -1;

        else if (h1.Enchant < h2.Enchant)
            return +1;

        // Resources are only looked up when all the numeric keys tie.
        ResCreature Res1 = ResouceManager.instance.GetRes(h1.ResID);
        ResCreature Res2 = ResouceManager.instance.GetRes(h2.ResID);

        return string.Compare(Res1.GetHeroName(h1.Transcend), Res2.GetHeroName(h2.Transcend));
    }

    void SortHeroes()
    {
        // Existing transcend badges are cleared before new ones are set below.
        StickerMng.ClearTranscendList();

        List<HeroInfo> TempHeroList = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);

        // 사용할 수 없는 영웅을 제거.
        int i = 0;
        // Removes entries in place. The index only advances when nothing was removed, so adjacent
        // ineligible entries are not skipped.
        while (i < TempHeroList.Count)
        {
            if (!IsCanConsume(TempHeroList[i]))
                TempHeroList.RemoveAt(i);

            else
                i++;
        }

        TempHeroList.Sort(HeroSortDelegate);


        // Relies on Reset having made ListHeroes as long as the filtered list. Cell i receives the
        // i-th sorted hero.
        for (i = 0; i < TempHeroList.Count; i++)
        {
            HeroItem item = ListHeroes[i].GetComponent<HeroItem>();

            // Eligible heroes have transcend below 2, so a badge is set only for values from 1 up
            // to 2, and the cast gives a count of 1.
            if (TempHeroList[i].Transcend >= 1.0f)
            {
                StickerMng.SetTranscend(
                    ListHeroes[i].transform,
                    new UnityEngine.Vector3(0, 0, 0),
                    UnityEngine.Vector3.one,
                    (int)TempHeroList[i].Transcend);
            }

            item.SetHeroInfo(TempHeroList[i]);
        }

        TempHeroList.Clear();
    }

    void Init()
    {
        // Reset must run before SortHeroes, which indexes the cells that Reset built.
        Reset();

        SortHeroes();

        // 그리드 재정렬
        HeroTable.GetComponent<UITable>().repositionNow = true;

        // 버튼 설정.
        UIButtonMessage[] Receivers = this.gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < Receivers.Length; i++)
            Receivers[i].target = this.gameObject;

        // 리스트의 모든 히어로 아이템에 리시버 설정
        HeroItem[] HeroList = this.gameObject.GetComponentsInChildren<HeroItem>();
        for (int i = 0; i < HeroList.Length; i++)
            HeroList[i].target = this.gameObject;

        // Reapplies the stored target to its button and empties the material slot, so each open
        // starts with no material chosen.
        SetTargetHeroInfo(TargetHero);
        SetConsumeHeroInfo(null);
    }

    /// <summary>
    /// Returns to the lobby whatever the error code.
    /// </summary>
    void Ack_RequestHeroCombineReward(int iErrorCode)
    {
        Utility.Game.ReturnToLobby();
    }

    // 조합 후 보상을 고르지 않았습니다 메시지 박스용 델리게이트.
    void Clicked_MessageBox_SelectedReward(bool bResult)
    {
        // bResult is not checked. The hero chosen in the select popup is sent as its resource ID
        // string.
        WebProtocol_HeroCombine_Selected Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine_Selected)) as WebProtocol_HeroCombine_Selected;

        if (null != Protocol)
        {
            Protocol.heroResID = Singleton_PrefabUI<PopupMessageBox_CombineSelect>.instance.selectedHeroInfo.ResID.ToString(); // 고른 조각 ID.
            Protocol.Request(Ack_RequestHeroCombineReward, Ack_RequestHeroCombineReward);
        }
    }

    /// <summary>
    /// On success, turns the two reward IDs in the response into placeholder heroes for the
    /// selection popup. They get UIDs "0" and "1", level 1, enchant 0, and grade from the resource.
    /// Nonzero codes do nothing here. rewards must hold at least two numeric strings for int.Parse.
    /// </summary>
    void Ack_RequestHeroCombine(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            WebProtocol_HeroCombine Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine)) as WebProtocol_HeroCombine;

            if (null != Protocol)
            {
                HeroInfo[] temp = new HeroInfo[2];
                temp[0] = new HeroInfo();
                temp[0].ResID = int.Parse(Protocol.rewards[0]);

                temp[1] = new HeroInfo();
                temp[1].ResID = int.Parse(Protocol.rewards[1]);

                for (int i = 0; i < temp.Length; i++)
                {
                    temp[i].UID = i.ToString();
                    temp[i].Level = 1;
                    temp[i].Enchant = 0.0f;
                    temp[i].Grade = ResouceManager.instance.GetRes(temp[i].ResID).Grade;
                }

                Singleton_PrefabUI<PopupMessageBox_CombineSelect>.instance.MessageBox(
                    temp,
                    Clicked_MessageBox_SelectedReward);
            }
        }
    }

    /// <summary>
    /// Sends the target and material UIDs, so both must already be set. If the protocol object is
    /// unavailable, the ack is called with -1, which takes no action.
    /// </summary>
    void RequestHeroCombine(int iErrorCode)
    {
        WebProtocol_HeroCombine Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine)) as WebProtocol_HeroCombine;

        if (null != Protocol)
        {
            Protocol.heroUID = TargetHero.UID;
            Protocol.materialUID = ConsumeHero.UID;

            Protocol.Request(Ack_RequestHeroCombine, Ack_RequestHeroCombine);
        }
        else
        {
            Ack_RequestHeroCombine(-1);
        }
    }

    /// <summary>
    /// Only a confirm reply sends the request.
    /// </summary>
    void Clicked_MessageBox_RequestCombine(bool bResult)
    {
        if (bResult)
            RequestHeroCombine(0);
    }

    // 조합확인 버튼.
    public void OnClick_Combine()
    {
        // All input is ignored while the tutorial is running.
        if (PopupUI_Tutorial2.bStartingNow)
            return;

        // 아무것도 선택되지 않음.
        if (null == ConsumeHero)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // 타겟 영웅에 아이템이 붙어 있을 때.
        if (TargetHero.IsEquipItem())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // 재료 영웅에 아이템이 붙어 있을 때.
        if (ConsumeHero.IsEquipItem())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // Both heroes are passed to the confirmation box for display. A confirm reply reaches
        // Clicked_MessageBox_RequestCombine.
        HeroInfo[] Materials = new HeroInfo[2] { TargetHero, ConsumeHero };
        Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NotifyReallyCombineHero"), Clicked_MessageBox_RequestCombine, Materials, 1, false, Localization.Get("UITopInfoHeroCombine"), Localization.Get("CombineConfirm"), null, TextAlignment.Center, 7017, "Sound_Ui_lobby_button_click", "Sound_Ui_lobby_hero_evolution");
    }

    //영웅 목록에서 선택했을 때 호출.
    public void OnClick_HeroItem(UnityEngine.GameObject Clicked)
    {
        // Ignored during the tutorial.
        if (null == Clicked || PopupUI_Tutorial2.bStartingNow)
            return;

        // Exactly one cell ends up selected. The clicked one is selected and gets
        // StickerPool.Push; all others are deselected and get StickerPool.Pop.
        for (int i = 0; i < ListHeroes.Count; i++)
        {
            if (ListHeroes[i] == Clicked)
            {
                ListHeroes[i].SendMessage("SelectItem", true);

                StickerPool.Push(ListHeroes[i], true);
            }
            else
            {
                ListHeroes[i].SendMessage("SelectItem", false);
                StickerPool.Pop(ListHeroes[i]);
            }
        }

        // The clicked cell's hero becomes the material. There is no recheck here, since only
        // eligible heroes were placed in cells.
        SetConsumeHeroInfo(Clicked.GetComponent<HeroItem>().GetHeroInfo());
    }

    //히어로 셋팅.
    public void SetTargetHeroInfo(HeroInfo hInfo)
    {
        // Must be set before OpenUI, because IsCanConsume rejects every hero while TargetHero is
        // null.
        TargetHero = hInfo;

        if (null != TargetButton)
            TargetButton.GetComponent<FormationButton>().SetHeroInfo(hInfo);
    }

	//히어로 셋팅.
    public void SetConsumeHeroInfo(HeroInfo hInfo)
    {
        // Null clears the material slot, as Init does.
        ConsumeHero = hInfo;

        if (null != ConsumeButton)
            ConsumeButton.GetComponent<FormationButton>().SetHeroInfo(hInfo);
    }
}
