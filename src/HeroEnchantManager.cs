/*
 * Runs the hero enchant screen: the player picks up to ten other heroes as materials for one
 * target hero, sees a preview of the resulting enchant level, gauge and gold cost, then sends the
 * enchant request and sees the result. Start caches child objects and localized strings. Each
 * later enable runs Init, which rebuilds the hero list through Reset and then SortHeroes, followed
 * by ResetMaterialItem to clear the slots. Hero clicks go through OnClick_HeroItem,
 * SetConsumeHeroInfo and CheckMaterialRegistration, which fill the next slot of DicMaterialHeros,
 * while RemoveMaterialItem compacts the slots again. OnClick_Enchant confirms, Clicked_MessageBox
 * sends the request, and Ack_RequestHeroEnchant starts WaitGuageRaise, which shows the result and
 * calls Init again. TargetHero must be set through SetTargetHeroInfo before Init runs, because
 * Init reads its fields directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class HeroEnchantManager : MainUIParent
{
    /// <summary>
    /// Upper bound on selected materials. The slot loops and the "full" checks in OnClick_HeroItem
    /// and CheckMaterialRegistration all use it, and the slot array below is sized to the same 10.
    /// </summary>
    const int MaxMaterialCount = 10;
    /// <summary>
    /// True from a successful enchant acknowledgement until the result is shown or Init runs again;
    /// while set, every click handler returns early.
    /// </summary>
    bool bIsEffecting = false;
    /// <summary>
    /// Set at the end of Start so that OnEnable only calls Init once the child references have been
    /// cached.
    /// </summary>
    bool bIsStarted = false;
    GameObject HeroList_Root;
    GameObject Enchant_Root;
    UITable HeroTable;
    FormationButton TargetButton;
    HeroInfo TargetHero;
    UILabel Label_Gold;
    UILabel LB_DiscountCost;

    Transform EffParent;
    Vector3 vEffFromPos;
    Vector3 vEffToPos;
    UIStickerManager StickerMng;

    /// <summary>
    /// Mirrors the children of HeroTable in order; SortHeroes assigns hero data by index into this
    /// list, so it must hold exactly one entry per consumable hero.
    /// </summary>
    List<GameObject> ListHeroes = new List<GameObject>();
    HeroItemStickerPool StickerPool = new HeroItemStickerPool();

    /// <summary>
    /// Entry i is the button named EnchantMaterial with the two-digit number i+1, and it is given
    /// SlotIndex i+1 in Start.
    /// </summary>
    MaterialRegistrationButton[] MaterialRegistrationItems = new MaterialRegistrationButton[10];
    /// <summary>
    /// Keyed by 1-based slot index. RemoveMaterialItem renumbers the keys so they stay contiguous
    /// from 1, which lets CheckMaterialRegistration use Count as the next free array position.
    /// </summary>
    Dictionary<int, HeroInfo> DicMaterialHeros = new Dictionary<int, HeroInfo>();
    /// <summary>
    /// Becomes true once the previewed score reaches a full enchant step (10000); while it is true,
    /// OnClick_HeroItem refuses to add further materials.
    /// </summary>
    static bool IsMaterialLock = false;
    /// <summary>
    /// Set when an enchant request is sent. After that, material slot clicks are ignored and the
    /// next hero click clears the old selection first.
    /// </summary>
    static bool IsSendEnchant = false;
    /// <summary>
    /// Holds the server's lastSlotIndex after a successful enchant and 0 otherwise.
    /// </summary>
    static int SuccessSlotIndex = 0;
    bool IsResultEnchantSuccess = false;

    GameObject ButtonEnchant;
    GameObject ButtonReplay;

    string ReContentNum;
    string ReSuccessRate;
    string ReEnchantFailed;
    string ReEnchantSuccess;
    string ReBonusSuccessRate;
    string ReGoldSubtraction;

    StringBuilder sb = new StringBuilder();

    float PrevEnchantPoint = 0f;

    /// <summary>
    /// Enchant level captured in Init; every preview adds whole steps to this base value.
    /// </summary>
    int OldTargetEnchant;

    /// <summary>
    /// EnchantScore captured in Init; it is the starting value of the gauge and of every score sum.
    /// </summary>
    int OldEnchantScore;
    UISliderFilled EnchantGuage;

    /// <summary>
    /// Resolves every UI reference by hierarchy path, so renaming any of these child objects breaks
    /// the lookups.
    /// </summary>
    void Start()
    {
        StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();
        StickerPool.Init(gameObject);
        HeroList_Root = gameObject.transform.FindChild("Anchor_Center/Panel_EnchantMgrUI/Panel_HeroList").gameObject;
        Enchant_Root = gameObject.transform.FindChild("Anchor_Center/Panel_EnchantMgrUI/Panel_Enchant").gameObject;
        HeroTable = HeroList_Root.transform.FindChild("Panel_HeroTable/HeroTable").GetComponent<UITable>();

        EffParent = Enchant_Root.transform.FindChild("Enchant/Panel");
        TargetButton = EffParent.transform.FindChild("EnchantHero").GetComponent<FormationButton>();
        // Local position of the target hero button, relative to the effect panel.
        vEffToPos = TargetButton.transform.localPosition;

        for (int i = 0; i < MaxMaterialCount; i++)
        {
            // Slot numbers are 1-based; for example, i = 0 produces the name EnchantMaterial01 and
            // SlotIndex 1.
            int iSlotIndex = i + 1;
            // The shared builder is emptied before and after use so leftover text from other
            // callers does not end up in the name.
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("EnchantMaterial{0:D2}", iSlotIndex);
            string Name = Utility.Game.stringBuilder.ToString();

            MaterialRegistrationItems[i] = EffParent.transform.FindChild(Name).GetComponent<MaterialRegistrationButton>();
            if (MaterialRegistrationItems[i] != null)
            {
                MaterialRegistrationItems[i].SlotIndex = iSlotIndex;
                MaterialRegistrationItems[i].eMaterialType = MaterialRegistrationButton.EMaterialType.EMT_Hero;
            }
        }
        // Leaves the shared builder empty for the next user.
        Utility.Game.stringBuilder.Length = 0;

        DicMaterialHeros.Clear();
        ButtonEnchant = Enchant_Root.transform.FindChild("Button_Enchant").gameObject;
        ButtonReplay = Enchant_Root.transform.FindChild("Button_Replay").gameObject;
        // The replay button stays hidden until a result has been shown.
        ButtonReplay.SetActive(false);

        Label_Gold = Enchant_Root.transform.FindChild("Button_Enchant/Label_Gold").GetComponent<UILabel>();
        LB_DiscountCost = Enchant_Root.transform.FindChild("LB_DiscountCost").GetComponent<UILabel>();
        ReContentNum = Localization.Get("ContentNum");
        ReSuccessRate = Localization.Get("EnchantRate");
        ReEnchantFailed = Localization.Get("EnchantFail");
        ReEnchantSuccess = Localization.Get("EnchantSuccess");
        ReBonusSuccessRate = Localization.Get("EnchantPoint");
        ReGoldSubtraction = Localization.Get("GoldSubtraction");

        EnchantGuage = Enchant_Root.transform.FindChild("EnchantGuage").GetComponent<UISliderFilled>();
        bIsStarted = true;
    }

    /// <summary>
    /// Re-entering the screen rebuilds the hero list and then discards any previously selected
    /// materials.
    /// </summary>
    void OnEnable()
    {
        if (bIsStarted)
        {
            Init();
            ResetMaterialItem();
        }
    }

    /// <summary>
    /// Clears the transcend stickers placed by SortHeroes, hides the screen, and stops
    /// WaitGuageRaise if it is still running.
    /// </summary>
    public override void OnCloseUI()
    {
        StickerMng.ClearTranscendList();
        gameObject.SetActive(false);
        StopAllCoroutines();
    }

    /// <summary>
    /// Moves the stickers back under the sticker manager before the hero item is destroyed, so they
    /// are not destroyed together with it.
    /// </summary>
    void ReleaseSticker(Transform tr)
    {
        Transform sTr = tr.FindChild("SpNewSticker");
        if (sTr != null)
        {
            sTr.gameObject.SetActive(false);
            sTr.parent = StickerMng.transform;
        }

        Transform tTr = tr.FindChild("TranscendSticker");
        if (tTr != null)
        {
            tTr.gameObject.SetActive(false);
            tTr.parent = StickerMng.transform;
        }
    }

    /// <summary>
    /// Decides whether a hero may be offered as material. It rejects a null hero or null target,
    /// the target itself, the shared hero, heroes with Transcend of 2 or more, transcend-material
    /// creatures, heroes below grade 6 when the target has Transcend of 2 or more, heroes of a
    /// higher grade than the target, and heroes placed in a deck.
    /// </summary>
    bool IsCanConsume(HeroInfo hInfo)
    {
        if (hInfo == null || TargetHero == null)
        {
            return false;
        }

        if (hInfo.UID == TargetHero.UID)
        {
            return false;
        }

        if (Singleton<AccountInfo>.instance.Account.SharedHeroUID == hInfo.UID)
        {
            return false;
        }		

        if (hInfo.Transcend >= 2f)
        {
            return false;
        }

		ResCreature rc = ResouceManager.instance.GetRes(hInfo.ResID);
		if (rc != null && rc.CharType == ResCreature.eCharacterType.TranscendMaterial)
		{
			return false;
		}

        if (TargetHero.Transcend >= 2f && hInfo.Grade < 6)
        {
            return false;
        }

        if (hInfo.Grade > TargetHero.Grade)
        {
            return false;
        }

        // IsExistHeroInDeck returns 0 or more when the hero is found in a deck.
        if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(hInfo.UID) >= 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Resizes HeroTable to exactly one child per hero that passes IsCanConsume. It trims children
    /// from the end or instantiates new item prefabs, then rebuilds ListHeroes in child order.
    /// </summary>
    void Reset()
    {
        int iMaxHeroCount = 0;
        List<HeroInfo> lHero = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
        for (int i = 0; i < lHero.Count; i++)
        {
            if (IsCanConsume(lHero[i]))
            {
                iMaxHeroCount++;
            }
        }
        lHero.Clear();

        if (HeroTable.transform.childCount != iMaxHeroCount)
        {
            if (HeroTable.transform.childCount > iMaxHeroCount)
            {
                // DestroyImmediate lowers childCount right away; Unity's deferred Destroy would
                // leave the count unchanged, and this loop would never end.
                while (HeroTable.transform.childCount != iMaxHeroCount)
                {
                    Transform ItemTr = HeroTable.transform.GetChild(HeroTable.transform.childCount - 1);
                    ReleaseSticker(ItemTr);
                    GameObject.DestroyImmediate(ItemTr.gameObject);
                }
            }
            else
            {
                while (HeroTable.transform.childCount != iMaxHeroCount)
                {
                    GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
                    // Appends the current child count to the name, so each new item gets a
                    // different suffix.
                    go.name += HeroTable.transform.childCount.ToString();
                    go.transform.parent = HeroTable.transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;

                    go.SendMessage("SelectItem", false);
                }
            }
        }

        // Every item is deselected and given a sticker through the pool, whether it was reused or
        // newly created.
        HeroTable.repositionNow = true;
        ListHeroes.Clear();
        for (int i = 0; i < HeroTable.transform.childCount; i++)
        {
            ListHeroes.Add(HeroTable.transform.GetChild(i).gameObject);
            ListHeroes[ListHeroes.Count - 1].SendMessage("SelectItem", false);
            StickerPool.Pop(ListHeroes[ListHeroes.Count - 1]);
        }
    }

    /// <summary>
    /// Orders heroes so that those without IsOnlyEnchant come first, then by higher grade, higher
    /// Transcend, higher level, higher enchant, and finally by hero name. For example, a grade 5
    /// hero comes before a grade 4 hero when IsOnlyEnchant matches.
    /// </summary>
    int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
    {
        if (h1.UID == h2.UID)
        {
            return 0;
        }

        if (!h1.IsOnlyEnchant && h2.IsOnlyEnchant)
        {
            return -1;
        }
        else if (h1.IsOnlyEnchant && !h2.IsOnlyEnchant)
        {
            return 1;
        }

        if (h1.Grade > h2.Grade)
        {
            return -1;
        }
        else if (h1.Grade < h2.Grade)
        {
            return 1;
        }

        if (h1.Transcend > h2.Transcend)
        {
            return -1;
        }
        else if (h1.Transcend < h2.Transcend)
        {
            return 1;
        }

        if (h1.Level > h2.Level)
        {
            return -1;
        }
        else if (h1.Level < h2.Level)
        {
            return 1;
        }

        if (h1.Enchant > h2.Enchant)
        {
            return -1;
        }
        else if (h1.Enchant < h2.Enchant)
        {
            return 1;
        }

        ResCreature r1 = ResouceManager.instance.GetRes(h1.ResID);
        ResCreature r2 = ResouceManager.instance.GetRes(h2.ResID);
        return string.Compare(r1.GetHeroName(h1.Transcend), r2.GetHeroName(h2.Transcend));
    }

    /// <summary>
    /// Fills the list items with the filtered and sorted heroes. It relies on Reset having run
    /// first with the same filter, so that ListHeroes has at least lHero.Count entries.
    /// </summary>
    void SortHeroes()
    {
        StickerMng.ClearTranscendList();
        List<HeroInfo> lHero = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
        int i = 0;
        // The index only advances when nothing is removed, so adjacent heroes that fail the filter
        // are both dropped.
        while (i < lHero.Count)
        {
            if (!IsCanConsume(lHero[i]))
            {
                lHero.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        lHero.Sort(HeroSortDelegate);
        for (i = 0; i < lHero.Count; i++)
        {
            HeroItem item = ListHeroes[i].GetComponent<HeroItem>();
            item.SetHeroInfo(lHero[i]);
            // Heroes with Transcend of 1 or more get a transcend sticker showing the truncated
            // Transcend value.
            if (lHero[i].Transcend >= 1f)
            {
                StickerMng.SetTranscend(ListHeroes[i].transform, Vector3.zero, Vector3.one, (int)lHero[i].Transcend);
            }
        }
        lHero.Clear();
    }

    /// <summary>
    /// Refreshes the whole screen for the current target hero. Reset must run before SortHeroes
    /// because sorting writes into the items that Reset created.
    /// </summary>
    void Init()
    {
        Reset();
        SortHeroes();
        HeroTable.repositionNow = true;

        // Points every button and hero item at this object so their click messages reach the
        // handlers below.
        UIButtonMessage[] btnMessages = gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < btnMessages.Length; i++)
        {
            btnMessages[i].target = gameObject;
        }

        HeroItem[] heroBtn = gameObject.GetComponentsInChildren<HeroItem>();
        for (int i = 0; i < heroBtn.Length; i++)
        {
            heroBtn[i].target = gameObject;
        }

        SetTargetHeroInfo(TargetHero);
        // Passing null returns immediately, so no material is added here.
        SetConsumeHeroInfo(null);
        bIsEffecting = false;

        // At enchant 8 or higher the gold label is blanked; below that, CaculateEnchantPrice fills
        // in the label.
        if ((int)TargetHero.Enchant >= 8)
        {
            Label_Gold.text = string.Empty;
        }
        else
        {
            CaculateEnchantPrice();
        }

        OldEnchantScore = TargetHero.EnchantScore;
        OldTargetEnchant = (int)TargetHero.Enchant;
        // The gauge uses 10000 points per enchant step and starts with both its current and target
        // values at the stored score.
        EnchantGuage.SetValue(10000, OldEnchantScore, OldEnchantScore);

        // 로딩 연출 연성 게이지 딜레이
        WebProtocol_HeroEnchant heroEnchant = (WebProtocol_HeroEnchant)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroEnchant));
        if (null != heroEnchant)
        {
            // Clamps the delay copied from Utility.Game to zero or more before giving it to the
            // enchant protocol.
            heroEnchant.fEnchantDelayTime = Mathf.Max(0.0f, Utility.Game.EnchantDelayTime);
        }
    }

    void MessageBoxCallBack_EnchantSuccess(bool bResult)
    {
        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }	

    /// <summary>
    /// On error code 0, opens the result popup using the enchant protocol's IsSuccess and advances
    /// the tutorial; any other code reloads scene 0.
    /// </summary>
    void NetworkCallback_UpdateTutorialStep(int iErrorCode)
    {
        if (iErrorCode == 0)	// 성공
        {            
            WebProtocol_HeroEnchant HeroEnchant = (WebProtocol_HeroEnchant)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroEnchant));
            Singleton_PrefabUI<PopupMessageBox_HeroEnchant>.instance.OpenWindow(TargetHero, HeroEnchant.IsSuccess, 0, 0, MessageBoxCallBack_EnchantSuccess);

            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }
        else
        {
            // 실패
            Application.LoadLevel(0);
        }
    }

    /// <summary>
    /// When RequestProtocol returns null, the success path runs directly with error code 0.
    /// </summary>
    void RequestTutorialStep()
    {
        WebProtocol rp = Singleton<WebClientController>.instance.RequestProtocol(
            typeof(WebProtocol_TutorialUpdate),
            NetworkCallback_UpdateTutorialStep,
            NetworkCallback_UpdateTutorialStep);

        if (rp == null)
        {
            NetworkCallback_UpdateTutorialStep(0);
        }
    }

    /// <summary>
    /// Only a confirmed dialog sends the request. Materials are queued in slot order 1 to 10, and
    /// empty slots or entries without a UID are skipped.
    /// </summary>
    void Clicked_MessageBox(bool bResult)
    {
        if (bResult)
        {
            WebProtocol_HeroEnchant request = (WebProtocol_HeroEnchant)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroEnchant));
            request.heroUID = TargetHero.UID;
            request.MaterialHeros.Clear();

            int iMaterialHeroSlotIndex = 1;
            for (int i = 0; i < MaxMaterialCount; i++)
            {
                if (DicMaterialHeros.ContainsKey(iMaterialHeroSlotIndex))
                {
                    HeroInfo material = DicMaterialHeros[iMaterialHeroSlotIndex];
                    if (material != null && !string.IsNullOrEmpty(material.UID))
                    {
                        request.MaterialHeros.Enqueue(material.UID);
                    }
                }

                iMaterialHeroSlotIndex++;
            }

            IsSendEnchant = true;

            // Records the pre-request EnchantPoint before the request changes hero data.
            PrevEnchantPoint = TargetHero.EnchantPoint;
            request.Request(Ack_RequestHeroEnchant, Ack_RequestHeroEnchant);
        }
    }

    /// <summary>
    /// Only error code 0 starts the result sequence, and it disables every UIButton until
    /// ShowEnchantResultWindows runs; other codes leave the screen as it was.
    /// </summary>
    void Ack_RequestHeroEnchant(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            UIButton.DisableAll = true;
            bIsEffecting = true;
            StartCoroutine(WaitGuageRaise());
        }
    }
    /// <summary>
    /// Shows the old level on the target button, animates the gauge, and waits one second before
    /// reading the result. During the HeroEnchant tutorial step it goes through
    /// RequestTutorialStep; otherwise it plays the success or failure sound, stores the outcome,
    /// shows the result window and clears the slot rate displays.
    /// </summary>
    IEnumerator WaitGuageRaise()
    {
        TargetButton.SetEnchantValue(OldTargetEnchant);
        EnchantGuage.StartAnimGuage();

        yield return new WaitForSeconds(1.0f);

        WebProtocol_HeroEnchant protocol = (WebProtocol_HeroEnchant)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroEnchant));		
        if (protocol != null)
        {
			// 튜토리얼 진행중일때에는
			if (PopupUI_Tutorial.IsTutorial() && PopupUI_Tutorial.eTutorialStep.HeroEnchant == Singleton<AccountInfo>.instance.Account.tutorialStep)
			{
				// 무조건 성공
				RequestTutorialStep();
			}
			else
			{				
				if (protocol.IsSuccess)
				{
					Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
				}
				else
				{
					Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantfail");
				}

				IsResultEnchantSuccess = protocol.IsSuccess;
                SuccessSlotIndex = (protocol.IsSuccess) ? protocol.lastSlotIndex : 0;
                ShowEnchantResultWindows();

                for (int i = 0; i < MaterialRegistrationItems.Length; i++)
                    MaterialRegistrationItems[i].SetEnchantRate(0,0,true);
			}
        }
        
		// Runs whether or not the protocol was found, rebuilding the list and target data after
		// the enchant.
		Init();
    }

    /// <summary>
    /// Before asking for confirmation, it requires at least one material and checks the enchant
    /// cap: 5 for Transcend of 2 or more, 8 for Transcend of 1 or more, and 5 otherwise. For
    /// example, a hero with Transcend 1 at enchant 8 gets the MaxEnchant message.
    /// </summary>
    public void OnClick_Enchant()
    {
        if (bIsEffecting)
        {
            return;
        }

        if(DicMaterialHeros.Count <= 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
                Localization.Get("NoSelectedMaterial"),
                null,
                null,
                null,
                null,
                TextAlignment.Center);
            return;
        }

        bool bCanEnchant = false;
        if (TargetHero.Transcend >= 2)
        {
            // 이어가기 영웅은 +5까지만
            if (TargetHero.Enchant >= 5)
            {
                bCanEnchant = true;
            }
        }
        else if (TargetHero.Transcend >= 1)
        {
            // 전설이면 +8까지만
            if (TargetHero.Enchant >= 8)
            {
                bCanEnchant = true;
            }
		}
		else
		{
			if (TargetHero.Enchant >= 5)
			{
				bCanEnchant = true;
			}
		}

        if (bCanEnchant)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                Localization.Get("MaxEnchant"),
                null,
                null,
                null,
                null,
                TextAlignment.Center);
            return;
        }

        // CaculateEnchantPrice returns the price for one material and refreshes the labels as a
        // side effect; three materials at 1000 each give 3000.
        int iTotalEnchantPrice = CaculateEnchantPrice() * DicMaterialHeros.Count;
        sb.AppendFormat(Localization.Get("NotifyEnchantHero"), iTotalEnchantPrice);

        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
            sb.ToString(),
            Clicked_MessageBox,
            null,
            Localization.Get("EnchantConfirm"),
            null);
        // Empties the shared builder so the next formatted message does not pick up this text.
        sb.Length = 0;
		
		if (PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
    }

    /// <summary>
    /// Toggles a hero as material. Clicking a hero that is already selected removes it. Otherwise
    /// the gold, equipment and capacity checks must all pass before the hero is highlighted and
    /// registered.
    /// </summary>
    public void OnClick_HeroItem(GameObject Clicked)
    {
        if(Clicked == null)
        {
            return;
        }

        if (bIsEffecting)
        {
            return;
        }

        // After an enchant has been sent, the first hero click starts a fresh selection.
        if (IsSendEnchant)
        {
            ResetMaterialItem();
        }

        HeroItem item = Clicked.GetComponent<HeroItem>();
        HeroInfo clickHero = item.GetHeroInfo();
        if (clickHero == null)
        {
            return;
        }

        int iSlotIndex = 0;
        //선택된 영웅이면 선택해지 처리
        foreach (KeyValuePair<int, HeroInfo> kvp in DicMaterialHeros)
        {
            if (string.Equals(kvp.Value.UID, clickHero.UID))
            {
                iSlotIndex = kvp.Key;
                break;
            }
        }

        if (iSlotIndex > 0)
        {
            RemoveMaterialItem(clickHero, iSlotIndex);
            return;
        }

        // Checks the cost including the new hero; for example, a price of 1000 with two heroes
        // already selected needs 3000 gold.
        int iEnchantPrice = CaculateEnchantPrice() * (DicMaterialHeros.Count + 1);
        if (iEnchantPrice > int.Parse(Singleton<AccountInfo>.instance.Account.Gold))
        {
            string strNotice = Localization.Get("NotEnoughGold");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, strNotice,
                null,
                null,
                null,
                null,
                TextAlignment.Center);
            return;
        }

        if (clickHero.IsEquipItem())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                Localization.Get("DestroyTargetHaveItem"),
                null,
                null,
                null,
                null,
                TextAlignment.Center);
            return;
        }

        if (IsMaterialLock || DicMaterialHeros.Count >= MaxMaterialCount)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                Localization.Get("FullSelectedMaterial"),
                null,
                null,
                null,
                null,
                TextAlignment.Center);
            return;
        }

        // Only the clicked item is marked as selected and has its sticker returned to the pool;
        // all other items are sent SelectItem false.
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
            }
        }
        SetConsumeHeroInfo(clickHero);

		if (PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}

    }

    public void SetTargetHeroInfo(HeroInfo hInfo)
    {
        TargetHero = hInfo;
        if (TargetButton != null)
        {
            TargetButton.SetHeroInfo(hInfo);
        }
    }

    /// <summary>
    /// Ignores null. Otherwise it adds the hero under the slot index that CheckMaterialRegistration
    /// returns and refreshes the price labels.
    /// </summary>
    public void SetConsumeHeroInfo(HeroInfo hInfo)
    {
        if(null == hInfo)
        {
            return;
        }

        int iSlotIndex = 0;
        
        if (CheckMaterialRegistration(hInfo, out iSlotIndex))
        {
            if (!DicMaterialHeros.ContainsKey(iSlotIndex))
            {
                DicMaterialHeros.Add(iSlotIndex, hInfo);
                CaculateEnchantPrice();
            }
        }
    }

    /// <summary>
    /// Recomputes the score of the current selection. Starting from OldEnchantScore, each material
    /// adds its table rate, the bonus points accumulated from the materials before it, and up to 5
    /// rebirth points, capped at 10000. The second output ends as the target's EnchantPoint plus
    /// every material's enchant points. It always returns true.
    /// </summary>
    bool CalcEnchantScore(out int iEnchantScore, out  int iBonusPoint)
    {
        iBonusPoint = TargetHero.EnchantPoint;
        iEnchantScore = OldEnchantScore;

        foreach (KeyValuePair<int, HeroInfo> kv in DicMaterialHeros)
        {
            HeroInfo info = kv.Value;

            if (info == null)
            {
                continue;
            }
            int heroType = 0;
            if (!int.TryParse(info.Type, out heroType))
            {
                heroType = 0;
            }

            int iTemp = iBonusPoint;
            iBonusPoint += ResouceManager.instance.GetEnchantPoint((int)TargetHero.Grade, (int)info.Grade, heroType);
            int iEnchantRate = ResouceManager.instance.GetEnchantRate((int)TargetHero.Grade, (int)info.Grade, heroType) + iTemp;

            iEnchantRate += Mathf.Min(5, TargetHero.RebirthCount);

            // This condition holds for every integer, so the 10000 cap is always applied.
            if (iEnchantRate >= 1 || iEnchantRate <= 0)
            {
                iEnchantRate = Mathf.Min(10000, iEnchantRate);
            }
            iEnchantScore += iEnchantRate;

        }

       return true;
    }

    /// <summary>
    /// Previews adding one more material and, if a slot is free, fills that slot. SlotIndex stays 0
    /// when it returns false.
    /// </summary>
    public bool CheckMaterialRegistration(HeroInfo ConsumeHero, out int SlotIndex)
    {
        SlotIndex = 0;
        
        int iSlotNum = DicMaterialHeros.Count;
        if (iSlotNum >= MaxMaterialCount)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                Localization.Get("FullSelectedMaterial"),
                null,
                null,
                null,
                null,
                TextAlignment.Center);
            return false;
        }

        int iBonusPoint, iEnchantRate;
        // The first output is the full score of the existing selection, so despite its name
        // iEnchantRate holds a score here.
        CalcEnchantScore(out iEnchantRate, out iBonusPoint);

        int heroType = 0;
        if (!int.TryParse(ConsumeHero.Type, out heroType))
        {
            heroType = 0;
        }

        int calRate = ResouceManager.instance.GetEnchantRate((int)TargetHero.Grade, (int)ConsumeHero.Grade, heroType);

        calRate += Mathf.Min(5, TargetHero.RebirthCount);

        if (calRate >= 1 || calRate <= 0)
        {
            calRate = Mathf.Min(10000, calRate);
        }

        //재료의 연성 확률 계산
        iEnchantRate += calRate;
        // Adds the accumulated bonus points on top of the score plus the new material's capped
        // rate.
        int iAllEnchantScore =  iBonusPoint + iEnchantRate;

        // 실제 연성 단계 확인 + 연성 포인트 확인 
        int iSuccessEnchant = OldTargetEnchant + (int)(iAllEnchantScore /10000);
        int iMaxEnchant = Utility.Game.GetHeroMaxEnchant((int)TargetHero.Transcend);
        // At the cap, the score is cut to whole steps; for example, a maximum of 5 with an old
        // level of 4 sets the score to exactly 10000.
        if (iSuccessEnchant >= iMaxEnchant)
        {
            iSuccessEnchant = iMaxEnchant;
            iAllEnchantScore = (iSuccessEnchant - OldTargetEnchant) * 10000;
        }

        TargetButton.SetEnchantValue(iSuccessEnchant);
        EnchantGuage.SetValue(10000, OldEnchantScore, iAllEnchantScore, 0.5f, GuageMaxUpdate);

        //슬롯 추가
        MaterialRegistrationButton material = MaterialRegistrationItems[iSlotNum];

        if (material != null)
        {
            SlotIndex = material.SlotIndex;
            material.SetHeroInfo(ConsumeHero);
            material.SetEnchantRate(iEnchantRate, iBonusPoint);
        }
        else
        {
            return false;
        }


        // Once set, the lock stays on here; only RemoveMaterialItem and ResetMaterialItem
        // recalculate or clear it.
        IsMaterialLock = (IsMaterialLock) ? true : (iAllEnchantScore >= 10000) ? true : false;

        return true ;
    }

    /// <summary>
    /// Completion callback for the gauge animation; it does nothing.
    /// </summary>
    void GuageMaxUpdate() { }

    /// <summary>
    /// Removes the hero from a clicked material slot. This is ignored while the result sequence
    /// runs or after a request has been sent.
    /// </summary>
    public void OnClickMaterialItem(GameObject Clicked)
    {
        if (Clicked == null)
        {
            return;
        }

        if (bIsEffecting)
        {
            return;
        }

        if (IsSendEnchant)
        {
            return;
        }

        MaterialRegistrationButton MaterialItem = Clicked.GetComponent<MaterialRegistrationButton>();
        if (null == MaterialItem)
        {
            return;
        }
        
        HeroInfo clickHero = MaterialItem.GetHeroInfo();
        if (clickHero == null)
        {
            return;
        }

        RemoveMaterialItem(clickHero, MaterialItem.SlotIndex);

    }

    /// <summary>
    /// Clears the last selection and swaps the replay button back to the enchant button.
    /// </summary>
    public void OnClick_Replay()
    {
        if (bIsEffecting)
        {
            return;
        }

        ResetMaterialItem();
        
        ButtonReplay.gameObject.SetActive(false);
        ButtonEnchant.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rebuilds DicMaterialHeros without the removed slot, renumbering the remaining heroes from 1;
    /// for example, with slots 1 to 3 filled and 2 removed, the hero in slot 3 moves to key 2. It
    /// then refreshes the slot buttons, lock, price, preview level and gauge, and returns the
    /// sticker of the removed hero's list item.
    /// </summary>
    void RemoveMaterialItem(HeroInfo ConsumeHero, int removeSlotIndex)
    {
        // 삭제시 추가된 슬롯이 변경이 되니깐 싹다 지우고, 다시 할당해준다.
        DicMaterialHeros.Clear();

        //재료 영웅 삭제 및 데이터 재할당
        int index = 0;
        for (int i = 0; i < MaterialRegistrationItems.Length; i++)
        {
            // Reads the heroes still shown on the slot buttons, which reflect the layout before
            // this removal.
            if (removeSlotIndex != MaterialRegistrationItems[i].SlotIndex
                && MaterialRegistrationItems[i].GetHeroInfo() != null)
            {
                DicMaterialHeros.Add(++index, MaterialRegistrationItems[i].GetHeroInfo());
            }
        }

        //연성 확률 셋팅
        int iBonusPoint = TargetHero.EnchantPoint;
        int iEnchantScore = OldEnchantScore;
        int iEnchantRate =OldEnchantScore;
        IsMaterialLock = false;
        for (int i = 0; i < MaterialRegistrationItems.Length; i++)
        {
            int iSlotIndex = i + 1;
            if (DicMaterialHeros.ContainsKey(iSlotIndex))
            {
                HeroInfo info = DicMaterialHeros[iSlotIndex];
                int heroType = 0;
                if (!int.TryParse(info.Type, out heroType))
                {
                    heroType = 0;
                }

                // The 10000 cap applies to rate plus bonus plus rebirth combined, and the running
                // total starts from OldEnchantScore.
                iEnchantRate += Mathf.Min(10000, ResouceManager.instance.GetEnchantRate((int)TargetHero.Grade, (int)info.Grade, heroType) + iBonusPoint + Mathf.Min(5, TargetHero.RebirthCount));
                MaterialRegistrationItems[i].SetHeroInfo(info);
                iEnchantScore = iEnchantRate;
                // The lock follows the running score, so after the loop it reflects the total for
                // every remaining material.
                IsMaterialLock = iEnchantScore >= 10000 ? true : false;
                iBonusPoint += ResouceManager.instance.GetEnchantPoint((int)TargetHero.Grade, (int)info.Grade, heroType);
            }
            else
            {
                MaterialRegistrationItems[i].SetHeroInfo(null);
            }
        }

        CaculateEnchantPrice();
        // The previewed level here is not clamped to the hero's maximum enchant.
        TargetButton.SetEnchantValue(OldTargetEnchant + (int)(iEnchantScore / 10000));
        EnchantGuage.SetValue(10000, OldEnchantScore, iEnchantScore, 0.5f, GuageMaxUpdate);

        // 영웅 아이템 선택 선형 해제
        for (int i = 0; i < ListHeroes.Count; i++)
        {
            HeroItem item = ListHeroes[i].GetComponent<HeroItem>();
            if (null != item && string.Equals(item.GetHeroInfo().UID, ConsumeHero.UID))
            {
                StickerPool.Pop(ListHeroes[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Clears the shared static flags, the material dictionary and every slot display, then
    /// restores the enchant button in place of the replay button.
    /// </summary>
    void ResetMaterialItem()
    {
        IsMaterialLock = false;
        IsSendEnchant = false;
        SuccessSlotIndex = 0;
        
        DicMaterialHeros.Clear();                
        for (int i = 0; i < MaterialRegistrationItems.Length; i++)
        {
            MaterialRegistrationItems[i].SetHeroInfo(null);
        }
       
        // 영웅 아이템 선택 선형 해제
        for (int i = 0; i < ListHeroes.Count; i++)
        {
            HeroItem item = ListHeroes[i].GetComponent<HeroItem>();
            if (null != item)
            {
                StickerPool.Pop(ListHeroes[i]);
                break;
            }
        }

        if (ButtonReplay.activeSelf)
        {
            ButtonReplay.SetActive(false);
        }

        if (!ButtonEnchant.activeSelf)
        {
            ButtonEnchant.SetActive(true);
        }
    }

    /// <summary>
    /// Called once the result is known. It swaps the enchant button for the replay button,
    /// re-enables input, and opens the result popup with the pre-enchant level and score for
    /// comparison.
    /// </summary>
    public void ShowEnchantResultWindows()
    {
        ButtonEnchant.gameObject.SetActive(false);
        ButtonReplay.gameObject.SetActive(true);
        bIsEffecting = false;
        UIButton.DisableAll = false;

        WebProtocol_HeroEnchant HeroEnchant = (WebProtocol_HeroEnchant)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroEnchant));
        if (HeroEnchant != null)
        {
            Singleton_PrefabUI<PopupMessageBox_HeroEnchant>.instance.OpenWindow(TargetHero, HeroEnchant.IsSuccess, OldTargetEnchant, OldEnchantScore);
        }
    }

    /// <summary>
    /// Builds the text for one slot's result. When notApply is false it gives a rate line and a
    /// bonus or level line; when true it gives a single notice naming sucessSlot. The bracketed hex
    /// codes are color tags in the label markup.
    /// </summary>
    public string ResultContentFormat(bool bSuccess, int slot, float successRate, float bonusRate, float AccBonusRate, int enchantPrice, bool notApply = false, int sucessSlot = 0, int enchatGrade = 0)
    {
        string strSuccess = string.Empty;
        string strBonus = string.Empty;
        string strResult = string.Empty;

        string strSlot = slot.ToString();
        string strSuccessRate = successRate.ToString();
        string strBonusRate = bonusRate.ToString();
        string strAccBonusRate = AccBonusRate.ToString();
        string strEnchantPrice = (enchantPrice).ToString();

        if (!notApply)
        {
            sb.Length = 0;
            // P1 multiplies by 100 and keeps one decimal place, so a successRate of 0.255 appears
            // as about 25.5 percent.
            sb.AppendFormat("{0}{1} : {2} + {3:P1} , {4}\n", strSlot, ReContentNum, ReSuccessRate, successRate, bSuccess ? ReEnchantSuccess : ReEnchantFailed);
            strSuccess = sb.ToString();

            sb.Length = 0;
            sb.Append("           ");

            if (!bSuccess)
            {
                // strEnchantPrice is already a string, so the N0 format has no effect and the text
                // is inserted unchanged.
                sb.AppendFormat("[54FF64]{0} {1:P1} -> +{2:P1}, [FFFF00]{3:N0} [FFFFFF]{4}\n", ReBonusSuccessRate, bonusRate, AccBonusRate, strEnchantPrice, ReGoldSubtraction);
            }
            else
            {
                string strBonusInfo = Localization.Get("UITopInfoEnchantTitle");//보너스 성공 추가기;
                //+N강화성공! 획득한 보너스 [+N -> +N+1!]
                sb.AppendFormat("[54FF64]{0} +{1} -> +{2}, [FFFF00]{3:N0} [FFFFFF]{4}\n", strBonusInfo, enchatGrade, enchatGrade+1, strEnchantPrice, ReGoldSubtraction);
            }
            
            strBonus = sb.ToString();

            sb.Length = 0;
            sb.Append(strSuccess);
            sb.Append(strBonus);

            strResult = sb.ToString();
            // Leaves the shared builder empty because other methods append to it.
            sb.Length = 0;
        }
        else
        {
            sb.Length = 0;
            string strFormat = Localization.Get("EnchantNotice02");
            string text = string.Format(strFormat, sucessSlot);
            sb.AppendFormat("{0}{1} : {2}\n", strSlot, ReContentNum, text);
            strResult = sb.ToString();
            sb.Length = 0;
        }

        return strResult;
    }

    /// <summary>
    /// Returns the gold price for one material at the current enchant level, or at PrevEnchant when
    /// IsEnchantResult is true. Targets with Transcend of 2 or more use table row 7 instead of
    /// their grade. As a side effect it writes the total for all selected materials into the gold
    /// label.
    /// </summary>
    int CaculateEnchantPrice(bool IsEnchantResult = false)
    {
        int Grade = 0;

        if (IsEnchantResult)
        {
            Grade = (int)TargetHero.PrevEnchant;
        }
        else
        {
            Grade = (int)TargetHero.Enchant;
        }

        int iEnchantPrice = 0;
        if (TargetHero.Transcend >= 2)
        {
            iEnchantPrice = ResouceManager.instance.GetHeroEnchantPrice(7, Grade);
        }
        else
        {
            iEnchantPrice = ResouceManager.instance.GetHeroEnchantPrice((int)TargetHero.Grade, Grade);
        }
        

        // The label shows the undiscounted total; for example, 1200 per material with three
        // materials shows 3,600 in the current culture's digit grouping.
        sb.AppendFormat("{0:N0}", iEnchantPrice * DicMaterialHeros.Count);
        Label_Gold.text = sb.ToString();
        sb.Length = 0;


        //강화 할인 이벤트 표시
        LB_DiscountCost.gameObject.SetActive(false);
        if (Singleton<AccountInfo>.instance.CheckUseEventBuff())
		{
			ResGlobalBuff buffInfo = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
			if (buffInfo != null)
			{
				if (buffInfo.BuffType == ResGlobalBuff.EBuffType.HeroEnchantSale
					|| buffInfo.BuffType == ResGlobalBuff.EBuffType.Heroitem_EnchantSale)
				{
					LB_DiscountCost.gameObject.SetActive(true);

					// Subtracts Value1 percent, rounded up; for example, 1000 with Value1 of 15
					// becomes 850, and that discounted unit price is what gets returned.
					iEnchantPrice = iEnchantPrice - Mathf.CeilToInt(iEnchantPrice * buffInfo.Value1 * 0.01f);
					sb.AppendFormat("{0:N0}", iEnchantPrice * DicMaterialHeros.Count);
					LB_DiscountCost.text = sb.ToString();
					sb.Length = 0;
				}
			}

		}



        return iEnchantPrice;
    }

    /// <summary>
    /// Shows the help notice in a confirm-only message box.
    /// </summary>
    public void OnClickHelp()
    {
        string strNotice = Localization.Get("EnchantNotice");
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, strNotice,
            null,
            null,
            null,
            null,
            TextAlignment.Center);
    }
}
