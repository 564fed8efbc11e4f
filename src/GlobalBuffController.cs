/*
 * Drives the lobby's global buff icons, the guild present button, the newbie reward countdown and
 * a fading buff tooltip. Init must run first: it finds every UI child and sets bInitUI.
 * UpdateGlobalBuff then applies the account's buff data once, guarded by bSetData, and starts the
 * UpdateBuff coroutine. That coroutine refreshes all seven buff slots, the event buff and both
 * countdowns once a second. StopGlobalBuff halts the coroutine and clears bSetData so the next
 * UpdateGlobalBuff runs again. The guild present flow goes from click checks through confirmation
 * popups to a web request, whose success re-reads the cooldown.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 로비 상단의 글로벌 버프 아이콘을 관리하는 클래스
/// </summary>
public class GlobalBuffController : MonoBehaviour
{
    /// <summary>
    /// bSetData blocks UpdateGlobalBuff from reapplying data until StopGlobalBuff clears it;
    /// bInitUI is set only by Init, so updates before Init do nothing.
    /// </summary>
    bool bSetData;
    bool bInitUI;

    UIPanel PnGlobalBuffToolTip;
    UILabel LbCoolTime;
    UILabel LbTitle;

    /// <summary>
    /// Only one UpdateToolTip coroutine runs while bShowingTooltip is true; a new show just moves
    /// tooltipTime forward, which restarts the visible period without starting a second coroutine.
    /// </summary>
    bool bShowingTooltip;
    float tooltipTime;

    /// <summary>
    /// Slots 0 to 4 come from the right-anchored icon group and 5 to 6 from the top grid; buff slot
    /// numbers from account data index straight into this array.
    /// </summary>
    UIGlobalBuff[] Buffs = new UIGlobalBuff[7];
    UIEventBuff eBuff = new UIEventBuff();

    UIButton BtGuildGift;
    GameObject GuildGiftCool;
    UILabel LbGuildGiftCool;
    /// <summary>
    /// The per-second updater recomputes GuildPresentCool only while this flag is true, so once the
    /// cooldown ends it stays idle until SetGuildPresentTime runs again.
    /// </summary>
    bool bHasGuildGiftCool;
    TimeSpan GuildPresentCool;

    UILabel LbNewbieReward;
    GameObject SpNewbieCanTake;
    TimeSpan TimeNewbieCool;
    /// <summary>
    /// Same pattern as the guild flag: UpdateTimeNewbieReward does nothing unless SetTimeRewardInfo
    /// found time still remaining.
    /// </summary>
    bool bHasNewbieCool;

    GameObject EffGuildBox;
    bool bHasGuild;

    public UIGrid Grid_TopBuff;


    public void Init(GameObject LobbyUI)
    {
        Transform trGroupBuff = LobbyUI.transform.FindChild("Anchor_Right/PnGlobalBuffIcon");
        Transform trGroupBuffTop = LobbyUI.transform.FindChild("Anchor_TopLeft/Panel_Top_Buff/Grid");
        Buffs[0] = trGroupBuff.FindChild("Bt01_ClanBuff").GetComponent<UIGlobalBuff>();
        Buffs[0].InitUI(this);
        Buffs[1] = trGroupBuff.FindChild("Buff01").GetComponent<UIGlobalBuff>();
        Buffs[1].InitUI(this);
        Buffs[2] = trGroupBuff.FindChild("Buff02").GetComponent<UIGlobalBuff>();
        Buffs[2].InitUI(this);
        Buffs[3] = trGroupBuff.FindChild("Buff03").GetComponent<UIGlobalBuff>();
        Buffs[3].InitUI(this);
        Buffs[4] = trGroupBuff.FindChild("Buff04").GetComponent<UIGlobalBuff>();
        Buffs[4].InitUI(this);

        Buffs[5] = trGroupBuffTop.FindChild("Buff05").GetComponent<UIGlobalBuff>();
        Buffs[5].InitUI(this);
        Buffs[6] = trGroupBuffTop.FindChild("Buff06").GetComponent<UIGlobalBuff>();
        Buffs[6].InitUI(this);

        eBuff.Init(LobbyUI);

        // If the lookup gives back the key unchanged, no guide URL is localized, so the guide
        // button is hidden.
        string strGuideURL = Localization.Get("GuideURL");

        if (strGuideURL.Equals("GuideURL"))
        {
            trGroupBuffTop.Find("BT_Guide").GetComponent<UIButton>().gameObject.SetActive(false);
        }

        Grid_TopBuff = trGroupBuffTop.GetComponent<UIGrid>();
        // Asks the grid to lay out its children again, which closes the gap left when the guide
        // button is hidden.
        Grid_TopBuff.repositionNow = true;

        PnGlobalBuffToolTip = LobbyUI.transform.FindChild("Anchor_Center/PnGlobalBuffToolTip").GetComponent<UIPanel>();
        LbCoolTime = PnGlobalBuffToolTip.transform.FindChild("LbCool").GetComponent<UILabel>();
        LbTitle = PnGlobalBuffToolTip.transform.FindChild("LbTitle").GetComponent<UILabel>();
        // The tooltip starts hidden by zero alpha rather than by deactivation, so showing it only
        // needs the alpha raised.
        PnGlobalBuffToolTip.alpha = 0.0f;

        BtGuildGift = LobbyUI.transform.FindChild("Anchor_Top/Parent/Panel_Center/Bt_GuildPresent").GetComponent<UIButton>();
        EffGuildBox = BtGuildGift.transform.FindChild("EffGuildBox").gameObject;
        GuildGiftCool = BtGuildGift.transform.FindChild("SpCoolBG").gameObject;
        LbGuildGiftCool = GuildGiftCool.transform.FindChild("Label").GetComponent<UILabel>();

        Transform trGuide = LobbyUI.transform.FindChild("Anchor_Top/Parent/Panel_Center/Bt_Reward");
        LbNewbieReward = trGuide.FindChild("Label").GetComponent<UILabel>();
        SpNewbieCanTake = trGuide.FindChild("SpCanTake").gameObject;

        bInitUI = true;
        bSetData = false;
    }

    public void UpdateGlobalBuff()
    {
        if (bSetData || !bInitUI)
            return;

        // Cached here and read later by UpdateGuildPresentCool when a cooldown ends; it keeps this
        // value until the next UpdateGlobalBuff.
        bHasGuild = Singleton<AccountInfo>.instance.Account.HasGuild();

        bSetData = true;

        // Passing 0 takes the success branch and applies the buff data already held by
        // AccountInfo.
        AckGloabalBuffList(0);

        PnGlobalBuffToolTip.alpha = 0.0f;
        bShowingTooltip = false;
        bHasNewbieCool = false;

        SetGuildPresentTime();
        // Level is stored as a string and parsed. At or above NewbieStartLevel only level-based
        // rewards are checked and the timer label is hidden; below it the timed countdown is used.
        if (int.Parse(Singleton<AccountInfo>.instance.Account.Level) >= ResouceManager.instance.NewbieStartLevel)
        {
            LbNewbieReward.gameObject.SetActive(false);
            if (CheckNewbieRewardLevel())
            {
                SpNewbieCanTake.SetActive(true);
            }
            else if (SpNewbieCanTake.activeSelf)
            {
                SpNewbieCanTake.SetActive(false);
            }
        }
        else
        {
            SetTimeRewardInfo();
        }

        // Started by name so StopGlobalBuff can stop it with StopCoroutine("UpdateBuff").
        StartCoroutine("UpdateBuff");
    }

    public void StopGlobalBuff()
    {
        if (EffGuildBox != null)
            EffGuildBox.SetActive(false);

        StopCoroutine("UpdateBuff");
        bSetData = false;
    }

    /// <summary>
    /// Returns true at the first level-type reward whose 1-based position is past NewbieRewardIndex
    /// and whose Value is at most the current level. For example, with NewbieRewardIndex 2 and
    /// level 15, a level reward at i = 2 with Value 10 passes, because 3 &gt; 2 and 10 &lt;= 15.
    /// </summary>
    private bool CheckNewbieRewardLevel()
    {
        // 신병 수령에 맞는 보상이 있는지 체크함
        for (int i = 0; i < ResouceManager.instance.ListNewbieReward.Count; ++i)
        {
            ResNewbieReward resReward = ResouceManager.instance.ListNewbieReward[i];

            // 수령을 안했고 현재 레벨과 보상레벨이 같으면 수령하지 않은것을 표시
            if (resReward.RewardType == ResNewbieReward.ERewardType.ELevel && (i + 1) > Singleton<AccountInfo>.instance.Account.NewbieRewardIndex
                && resReward.Value <= int.Parse(Singleton<AccountInfo>.instance.Account.Level))
            {
                return true;
            }
        }

        return false;

    }

    #region GuildPresent 동맹보물
    // 동맹에 가입하고 있는 경우에만 길드보물을 획득할 수 있음 
    void SetGuildPresentTime()
    {

        // 쿨타임이 0인 경우
        if (Singleton<AccountInfo>.instance.Account.GuildPresentValidTime <= DateTime.MinValue)
        {
            GuildGiftCool.SetActive(false);
            EffGuildBox.SetActive(true);
            BtGuildGift.isEnabled = true;
            bHasGuildGiftCool = false;
            return;
        }

        // Remaining cooldown is the stored valid time minus the server time, not the device clock.
        GuildPresentCool = Singleton<AccountInfo>.instance.Account.GuildPresentValidTime.Subtract(Singleton<AccountInfo>.instance.serverTime);

        if (GuildPresentCool <= TimeSpan.Zero)
        {
            bHasGuildGiftCool = false;
            GuildGiftCool.SetActive(false);
            EffGuildBox.SetActive(true);
            BtGuildGift.isEnabled = true;
            return;
        }

        bHasGuildGiftCool = true;
        GuildGiftCool.SetActive(true);
        BtGuildGift.isEnabled = false;
        EffGuildBox.SetActive(false);
        BtGuildGift.transform.FindChild("Background").GetComponent<UISprite>().color = Color.gray;
        // Only the Minutes and Seconds parts are shown, so a remaining 1h 05m 30s displays as
        // "05:30".
        LbGuildGiftCool.text = string.Format("{0:D2}:{1:D2}", GuildPresentCool.Minutes, GuildPresentCool.Seconds);
    }

    /// <summary>
    /// Called every second from UpdateBuff. When the cooldown runs out, the button is re-enabled,
    /// but the box effect is shown only if bHasGuild was true at the last UpdateGlobalBuff.
    /// </summary>
    void UpdateGuildPresentCool()
    {
        if (!bHasGuildGiftCool)
            return;

        GuildPresentCool = Singleton<AccountInfo>.instance.Account.GuildPresentValidTime.Subtract(Singleton<AccountInfo>.instance.serverTime);

        if (GuildPresentCool <= TimeSpan.Zero)
        {
            bHasGuildGiftCool = false;
            GuildGiftCool.SetActive(false);
            BtGuildGift.isEnabled = true;
            if (bHasGuild)
                EffGuildBox.SetActive(true);
        }
        else
        {
            LbGuildGiftCool.text = string.Format("{0:D2}:{1:D2}", GuildPresentCool.Minutes, GuildPresentCool.Seconds);
        }
    }
    #endregion

    #region Reward Popup
    void SetTimeRewardInfo()
    {
        // A next time at DateTime.MinValue or earlier means no timed reward is pending, so both
        // the label and the can-take marker are hidden.
        if (Singleton<AccountInfo>.instance.NewbieRewardNextTime <= DateTime.MinValue)
        {
            if (LbNewbieReward.gameObject.activeSelf)
                LbNewbieReward.gameObject.SetActive(false);

            SpNewbieCanTake.SetActive(false);
            bHasNewbieCool = false;
            return;
        }

        if (!LbNewbieReward.gameObject.activeSelf)
            LbNewbieReward.gameObject.SetActive(true);

        TimeNewbieCool = Singleton<AccountInfo>.instance.NewbieRewardNextTime.Subtract(Singleton<AccountInfo>.instance.serverTime);

        // When the time has already passed, the reward is claimable, so the marker replaces the
        // countdown label.
        if (TimeNewbieCool <= TimeSpan.Zero)
        {
            bHasNewbieCool = false;
            SpNewbieCanTake.SetActive(true);
            LbNewbieReward.gameObject.SetActive(false);
        }
        else
        {
            bHasNewbieCool = true;
            SpNewbieCanTake.SetActive(false);
            LbNewbieReward.text = string.Format("{0:D2}:{1:D2}", TimeNewbieCool.Minutes, TimeNewbieCool.Seconds);
        }
    }

    /// <summary>
    /// Ticked once a second. It stops ticking after the countdown reaches zero, so the popup
    /// refresh and marker change happen only once per countdown.
    /// </summary>
    void UpdateTimeNewbieReward()
    {
        if (!bHasNewbieCool)
            return;

        TimeNewbieCool = Singleton<AccountInfo>.instance.NewbieRewardNextTime.Subtract(Singleton<AccountInfo>.instance.serverTime);

        if (TimeNewbieCool <= TimeSpan.Zero)
        {
            // 팝업창이 돌고 있는 경우 팝업창을 업데이트 함
            Singleton_PrefabUI<PopupUI_TimeLevelReward>.instance.UpdatePopupData();

            SpNewbieCanTake.SetActive(true);
            bHasNewbieCool = false;
        }
        else
        {
            if (SpNewbieCanTake.activeSelf)
                SpNewbieCanTake.SetActive(false);

            LbNewbieReward.text = string.Format("{0:D2}:{1:D2}", TimeNewbieCool.Minutes, TimeNewbieCool.Seconds);
        }
    }
    #endregion

    void AckGloabalBuffList(int iErrorCode)
    {
        // Buff data is applied only when the loaded scene index is 1 and this object is active;
        // otherwise the call is ignored.
        if (Application.loadedLevel != 1 || !gameObject.activeSelf)
            return;

        if (iErrorCode == 0)
        {
            foreach (GlobalBuff gbuff in Singleton<AccountInfo>.instance.gBuffArray)
            {
                // consumeType 0 ends the slot's cooldown; any other value clears bActive before
                // SetData reapplies the buff. gbuff.slot must be 0 to 6 to index Buffs.
                if (gbuff.consumeType == 0)
                {
                    Buffs[gbuff.slot].EndCoolTime();
                }
                else
                {
                    Buffs[gbuff.slot].bActive = false;
                    Buffs[gbuff.slot].SetData(gbuff);
                }
            }

            if (Singleton<AccountInfo>.instance.CheckUseEventBuff())
                eBuff.SetData(Singleton<AccountInfo>.instance.eventBuff);
        }
    }

    
    /// <summary>
    /// The cooldown line is filled with days, hours and minutes only when UpdateCool on the icon
    /// returns true; otherwise it is blanked.
    /// </summary>
    public void ShowTooltip(UIGlobalBuff UIgBuff)
    {
        PnGlobalBuffToolTip.alpha = 1.0f;
        tooltipTime = Time.time;

        LbTitle.text = string.Format(Localization.Get("GlobalBuffTooltipTitle"), UIgBuff.BuffRes.BuffName);
        if (UIgBuff.UpdateCool())
        {
            LbCoolTime.text = string.Format(Localization.Get("GlobalBuffTooltipCool"), UIgBuff.BuffCool.Days, UIgBuff.BuffCool.Hours, UIgBuff.BuffCool.Minutes);
        }
        else
        {
            LbCoolTime.text = string.Empty;
        }

        if (!bShowingTooltip)
        {
            bShowingTooltip = true;
            StartCoroutine(UpdateToolTip());
        }
    }

    /// <summary>
    /// Same as ShowTooltip except that, when UpdateCool returns true, the second line shows the
    /// buff description instead of the remaining time.
    /// </summary>
    public void ShowTooltipConquer(UIGlobalBuff UIgBuff)
    {
        PnGlobalBuffToolTip.alpha = 1.0f;
        tooltipTime = Time.time;

        LbTitle.text = string.Format(Localization.Get("GlobalBuffTooltipTitle"), UIgBuff.BuffRes.BuffName);
        if (UIgBuff.UpdateCool())
        {
            LbCoolTime.text = UIgBuff.BuffRes.BuffDesc;
        }
        else
        {
            LbCoolTime.text = string.Empty;
        }

        if (!bShowingTooltip)
        {
            bShowingTooltip = true;
            StartCoroutine(UpdateToolTip());
        }
    }

    /// <summary>
    /// Holds the tooltip fully visible for 2 seconds after the last show, then fades it over 1
    /// second, polling every 0.05 seconds. For example, at t = 2.5, FadeT is 0.5 and alpha is 0.5;
    /// once FadeT passes 1.0, alpha is forced to 0 and the loop ends.
    /// </summary>
    private IEnumerator UpdateToolTip()
    {
        // Alpha MaxTime 후 사라짐
        float MaxTime = 2.0f;
        float FadeOutTime = 1.0f;
        

        while (true)
        {
            // tooltipTime is reread on every pass, so a show during the fade resets t, and
            // ShowTooltip has already set alpha back to 1.
            float t = Time.time - tooltipTime;

            if (MaxTime < t)
            {
                float FadeT = t - MaxTime;

                PnGlobalBuffToolTip.alpha = Mathf.Lerp(1.0f, 0.0f, FadeT / FadeOutTime);

                if(FadeT > FadeOutTime)
                {
                    PnGlobalBuffToolTip.alpha = 0.0f;
                    bShowingTooltip = false;
                    yield break;
                }
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    //버프 선물 보내기
    public void OnClickGuildGift()
    {
        // The checks run in order: guild membership, heart count, dominion mode, then an
        // already-active buff. Each failure shows a message and stops.
        if (!Singleton<AccountInfo>.instance.Account.HasGuild())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("GlobalBuffErrorNotGuild")), null, null, null, null);
            return;
        }

        // At least 10 guild hearts are needed to open a present.
        if (Singleton<AccountInfo>.instance.Guild.HeartCount < 10)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GlobalBuffErrorHeartCount"), null, null, null, null);
            return;
        }

        // 지배모드 체크
        if (Singleton<AccountInfo>.instance.IsAccountTimeDominionMode())
        {
            Utility.Game.MessageBoxDominionModeAccountTime();
            return;
        }

        // If CheckGlobalBuffCool(0) is true, the player is asked first; confirming leads to the
        // same RequsetGuildPresent call as the direct path.
        if (Singleton<AccountInfo>.instance.CheckGlobalBuffCool(0))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NotifyExistGlobalBuffAndUse"), MessageBoxExistGlobalBuffAndUse);
            return;
        }

        RequsetGuildPresent();
    }

    void MessageBoxExistGlobalBuffAndUse(bool bResult)
    {
        if (bResult)
        {
            RequsetGuildPresent();
        }
    }

    void RequsetGuildPresent()
    {
        int nGrade = Singleton<AccountInfo>.instance.Guild.Grade;
        // A grade of 0 is shown as 11; the value fills both placeholders of the description text.
        nGrade = nGrade == 0 ? 11 : nGrade;
        
        Singleton_PrefabUI<PopupMessageBox_WithImage>.instance.MessageBox(MessageBoxType.MBT_Both, 
            string.Format(Localization.Get("GuildPresentDesc"), nGrade, nGrade), "ShopBoxItem_High", Localization.Get("GuildPresent"), OnConfirmBuyItem);
    }

    void OnConfirmBuyItem(bool bResult)
    {
        if (bResult)
        {
            // The protocol is looked up by type; if none is returned, confirming does nothing.
            WebProtocol_GuildPresentOpen protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildPresentOpen)) as WebProtocol_GuildPresentOpen;
            if (protocol != null)
            {
                // The same handler receives both callbacks, and only error code 0 refreshes the
                // cooldown display.
                protocol.Request(AckGuildPresentOpen, AckGuildPresentOpen);
            }
        }
    }

    void AckGuildPresentOpen(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            SetGuildPresentTime();
        }
    }

    public void OnClickMonthlyEvent()
    {
        // 월간 이벤트는 지배모드와 상관없이 오픈한다.
        if (!Singleton_PrefabUI<PopupUI_MonthEvent>.instance.bIsOpened)
            Singleton_PrefabUI<PopupUI_MonthEvent>.instance.OpenEventWindow(Singleton<AccountInfo>.instance.serverTime, null);
    }

    IEnumerator UpdateBuff()
    {
        while (true)
        {
            // Each slot first updates its cooldown and then receives gBuffArray[i], so gBuffArray
            // needs at least as many entries as Buffs has slots.
            for (int i = 0; i < Buffs.Length; ++i)
            {
                Buffs[i].UpdateCool();
                Buffs[i].SetData(Singleton<AccountInfo>.instance.gBuffArray[i]);
            }

            eBuff.UpdateCool();
            // The guild and newbie countdowns run here, so their labels change only as often as
            // this one-second loop.
            UpdateGuildPresentCool();

            UpdateTimeNewbieReward();
            yield return new WaitForSeconds(1f);
        }
    }
}
