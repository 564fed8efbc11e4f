/*
 * Drives a guild-versus lobby screen: Start caches the child widgets, and OpenUI shows the object,
 * fills it from the WebProtocol_GuildVSLobby data held by WebClientController, and starts a timer
 * coroutine. TickUpdate compares AccountInfo.serverTime with the join, play, match-waiting and
 * keep date windows and hands off to one countdown coroutine per window. When that window ends,
 * the countdown refreshes the dates and restarts TickUpdate. Button handlers set a request type on
 * the same protocol object and open popups from its callbacks. Most text passes through the shared
 * Utility.Game.stringBuilder, which every method empties before and after use.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildVSUI : MainUIParent
{
    //-------------------------------------------------------------------------------------//
    //컴포넌트 캐쉬
    [HideInInspector]
    public GameObject cachedGameObject;
    //-------------------------------------------------------------------------------------//
    // UI 컴포넌트들
    private UILabel LbLeftGuildName;
    private UILabel LbRightGuildName;
    private UILabel LbLeftGuildScore;
    private UILabel LbRightGuildScore;
    private UISprite SpLeftGuildMark;
    private UISprite SpRightGuildMark;
    /// <summary>
    /// Shared by the play and match-waiting countdowns and by the battle-finish text that
    /// TickUpdate sets; ResetOpen hides it so the phase logic decides whether it shows.
    /// </summary>
    private UILabel LbGuildVSLeftTime;
    /// <summary>
    /// Child of the next-join button, so it is only visible while TickUpdate has switched that
    /// button on during the join window.
    /// </summary>
    private UILabel LbNextWeekGuildVSJoinTime;

    private UIButton BtContributiveness;
    private UIButton BtGuildVSNextJoin;
    private UILabel LbGuildCoin;

    /// <summary>
    /// Number of fortress slots on each side; matches the length of both FortressObject arrays and
    /// bounds the loops in Start and the hide loops in the two update methods.
    /// </summary>
    private readonly int MAX_GUILD_GUARD_LEVEL = 4;

    /// <summary>
    /// Widgets for one fortress slot. Because this is a struct, fields are written through the
    /// array element (OurFortressList[i].HP = ...); copying an element into a local and writing to
    /// that would leave the array unchanged.
    /// </summary>
    private struct FortressObject
    {
        public GameObject root;
        public UISlider HP;
        public UILabel Name;
        public GameObject DestroyedEffect;
        public UILabel HPValue;
    }
    /// <summary>
    /// Slot 0 is the leftmost widget group GM_Fortress1; the update methods fill slots from the end
    /// of the server list, so slot 0 shows the last server entry.
    /// </summary>
    private FortressObject[] OurFortressList = new FortressObject[4];
    private FortressObject[] TheirFortressList = new FortressObject[4];
    

    /// <summary>
    /// Returns true, after showing a confirm popup, when AccountInfo reports the match-waiting
    /// window or the init-account window; callers return early on true so no request is sent during
    /// those periods.
    /// </summary>
    public bool CheckAccountTime()
    {
        if( Singleton<AccountInfo>.instance.IsGuildVSMatchWaiting() )
        {
            Utility.Game.stringBuilder.Length = 0;
            // Message arguments are the weekday of the waiting start, then start hour and minute,
            // then end hour and minute, filled into the localized "GuildVSMatchingTime" pattern.
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSMatchingTime") , 
                Utility.Game.GetDayOfWeekString(Singleton<AccountInfo>.instance.guildVSMatchWaitingStartDate.DayOfWeek),
                Singleton<AccountInfo>.instance.guildVSMatchWaitingStartDate.Hour, 
                Singleton<AccountInfo>.instance.guildVSMatchWaitingStartDate.Minute,
                Singleton<AccountInfo>.instance.guildVSMatchWaitingEndDate.Hour,
                Singleton<AccountInfo>.instance.guildVSMatchWaitingEndDate.Minute);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
            Utility.Game.stringBuilder.Length = 0;
            return true;
        }
        else if( Singleton<AccountInfo>.instance.IsGuildVSInitAccuntTime() )
        {
            Utility.Game.stringBuilder.Length = 0;
            // Same five-argument layout as above, but the weekday is taken from the init-account
            // end date while the hours and minutes come from both start and end.
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSAccountTime"), 
                Utility.Game.GetDayOfWeekString(Singleton<AccountInfo>.instance.guildVSInitAccountEndDate.DayOfWeek),
                Singleton<AccountInfo>.instance.guildVSInitAccountStartDate.Hour, 
                Singleton<AccountInfo>.instance.guildVSInitAccountStartDate.Minute,
                Singleton<AccountInfo>.instance.guildVSInitAccountEndDate.Hour,
                Singleton<AccountInfo>.instance.guildVSInitAccountEndDate.Minute);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
            Utility.Game.stringBuilder.Length = 0;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Resolves every widget by fixed hierarchy path once; all other methods use these cached
    /// references, so renaming a child object in the prefab requires changing the matching path
    /// here.
    /// </summary>
    private   void Start ()
    {
        Transform ThisTransform = transform;

        cachedGameObject = ThisTransform.gameObject;
        //-------------------------------------------------------------------------------------//
        // 컴포넌트 캐시
        BtContributiveness = ThisTransform.FindChild("Anchor_TopLeft/BT_Contributiveness").GetComponent<UIButton>();
        BtGuildVSNextJoin = ThisTransform.FindChild("Anchor_TopLeft/BT_GuildVSNextJoin").GetComponent<UIButton>();
        LbLeftGuildName = ThisTransform.FindChild("Anchor_Top/SP_Guild1/GuildName").GetComponent<UILabel>();
        LbLeftGuildScore = ThisTransform.FindChild("Anchor_Top/SP_Guild1/Score").GetComponent<UILabel>();
        LbRightGuildName = ThisTransform.FindChild("Anchor_Top/SP_Guild2/GuildName").GetComponent<UILabel>();
        LbRightGuildScore = ThisTransform.FindChild("Anchor_Top/SP_Guild2/Score").GetComponent<UILabel>();
        SpLeftGuildMark = ThisTransform.FindChild("Anchor_Top/SP_Guild1/GuildMark").GetComponent<UISprite>();
        SpRightGuildMark = ThisTransform.FindChild("Anchor_Top/SP_Guild2/GuildMark").GetComponent<UISprite>();
        LbNextWeekGuildVSJoinTime = ThisTransform.FindChild("Anchor_TopLeft/BT_GuildVSNextJoin/LeftTime").GetComponent<UILabel>();
        LbGuildVSLeftTime = ThisTransform.FindChild("Anchor_Top/GuildVSLeftTime").GetComponent<UILabel>();
        LbGuildCoin = ThisTransform.FindChild("Anchor_Bottom/GM_GuildCoinShop/LB_Point").GetComponent<UILabel>();

        Transform LeftMyGuildTransform = ThisTransform.FindChild("Anchor_Center/OurGuildGroup");
        Transform RightTheirsGuildTransform = ThisTransform.FindChild("Anchor_Center/TheirGuildGroup");

        // Builds the slot names GM_Fortress1 to GM_Fortress4 from i+1 and wires the same-named
        // group under both the ours and theirs roots.
        for( int i = 0; i < MAX_GUILD_GUARD_LEVEL; ++i )
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("GM_Fortress{0}", i+1);

            OurFortressList[i] = new FortressObject();
            OurFortressList[i].root = LeftMyGuildTransform.FindChild( Utility.Game.stringBuilder.ToString() ).gameObject;
            OurFortressList[i].HP = OurFortressList[i].root.transform.FindChild("PG_HP").GetComponent<UISlider>();
            OurFortressList[i].Name = OurFortressList[i].root.transform.FindChild("Label").GetComponent<UILabel>();
            OurFortressList[i].HPValue = OurFortressList[i].root.transform.FindChild("LB_HPPer").GetComponent<UILabel>();
            OurFortressList[i].DestroyedEffect = OurFortressList[i].root.transform.FindChild("EffectLoc").gameObject;
            // Destroyed effects start hidden; the update methods switch them on only for slots
            // whose HP is zero or below.
            OurFortressList[i].DestroyedEffect.SetActive(false);

            TheirFortressList[i] = new FortressObject();
            TheirFortressList[i].root = RightTheirsGuildTransform.FindChild( Utility.Game.stringBuilder.ToString() ).gameObject;
            TheirFortressList[i].HP = TheirFortressList[i].root.transform.FindChild("PG_HP").GetComponent<UISlider>();
            TheirFortressList[i].Name = TheirFortressList[i].root.transform.FindChild("Label").GetComponent<UILabel>();
            TheirFortressList[i].HPValue = TheirFortressList[i].root.transform.FindChild("LB_HPPer").GetComponent<UILabel>();
            TheirFortressList[i].DestroyedEffect = TheirFortressList[i].root.transform.FindChild("EffectLoc").gameObject;
            TheirFortressList[i].DestroyedEffect.SetActive(false);
            
            Utility.Game.stringBuilder.Length = 0;
            // Initial label "FortressNumber" with i+1; UpdateOurFortressList and
            // UpdateTheirFortressList later overwrite it with the server-based number.
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("FortressNumber"), i+1);

            OurFortressList[i].Name.text = Utility.Game.stringBuilder.ToString();
            TheirFortressList[i].Name.text = Utility.Game.stringBuilder.ToString();
        }

        Utility.Game.stringBuilder.Length = 0;        
    }

    /// <summary>
    /// Needs the references set by Start. Resets all widgets from the current protocol data, then
    /// starts the phase coroutine chain.
    /// </summary>
    public void OpenUI()
    {
        cachedGameObject.SetActive(true);
        ResetOpen();
        StartCoroutine(TickUpdate());
    }

    /// <summary>
    /// Hides the join button and the timer label first, so only the branch TickUpdate chooses turns
    /// one of them back on.
    /// </summary>
    private void ResetOpen()
    {
        BtGuildVSNextJoin.gameObject.SetActive(false);

        LbGuildVSLeftTime.cachedGameObject.SetActive(false);

        Utility.Game.stringBuilder.Length = 0;
        // GuildCoin is held as a string and parsed to an int so that N0 adds group separators,
        // e.g. "12345" becomes "12,345" under an en-US culture.
        Utility.Game.stringBuilder.AppendFormat("{0:N0}",int.Parse(Singleton<AccountInfo>.instance.Account.GuildCoin));
        LbGuildCoin.text = Utility.Game.stringBuilder.ToString(); 
        Utility.Game.stringBuilder.Length = 0;

        WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
        if( Protocol != null )
        {
            LbLeftGuildName.text = Singleton<AccountInfo>.instance.Guild.Name;
            SpLeftGuildMark.spriteName = Singleton<AccountInfo>.instance.Guild.MarkIcon;

            // An empty opponent name hides the whole right-hand header and shows zero scores,
            // which UpdateGuildScore renders as "0 (0.0%)" on both sides.
            if( string.IsNullOrEmpty(Protocol.TheirGuildName) )
            {
                LbRightGuildName.cachedGameObject.SetActive(false);
                LbRightGuildScore.cachedGameObject.SetActive(false);
                SpRightGuildMark.cachedGameObject.SetActive(false);

                UpdateGuildScore(0, 0,0,0);
            }
            else
            {
                LbRightGuildName.text = Protocol.TheirGuildName;
                SpRightGuildMark.spriteName = Protocol.TheirGuildMark;

                UpdateGuildScore(Protocol.OurTeamPoint, Protocol.TheirTeamPoint, Protocol.OurTeamPlayingRate, Protocol.TheirTeamPlayingRate);

                LbRightGuildName.cachedGameObject.SetActive(true);
                LbRightGuildScore.cachedGameObject.SetActive(true);
                SpRightGuildMark.cachedGameObject.SetActive(true);
            }

            // During play time, an empty opponent fortress list selects one of two popups: the
            // "UnearnedWin" message if our side has fortresses, otherwise the "NotJoin" message.
            if( Singleton<AccountInfo>.instance.IsGuildVSPlayTime() )
            {
                if( Protocol.TheirGuildFortressHPList.Count <= 0 )
                {
                    if( Protocol.OurGuildFortressHPList.Count > 0 )
                    {
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageGuildVSUnearnedWinInPlayTime"), null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
                    }
                    else
                    {
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageGuildVSNotJoinInPlayTime"), null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
                    }
                }
            }
        }

        // Both sides share GuildFortressMaxHPList, indexed by the same server index as the HP
        // entry.
        UpdateOurFortressList(Protocol.OurGuildFortressHPList, Protocol.GuildFortressMaxHPList);
        UpdateTheirFortressList(Protocol.TheirGuildFortressHPList, Protocol.GuildFortressMaxHPList);
    }

    /// <summary>
    /// Deactivating the GameObject also stops every coroutine Unity is running on this component,
    /// so the TickUpdate chain ends here and OpenUI starts a new one.
    /// </summary>
    public override void OnCloseUI()
    {
        cachedGameObject.SetActive(false);
    }

    /// <summary>
    /// Fills one slot per server entry in reverse order and hides the rest. The list must hold at
    /// most MAX_GUILD_GUARD_LEVEL entries, the size of the slot array. Example with 3 entries: slot
    /// 0 shows entry 2, slot 1 entry 1, slot 2 entry 0, and slot 3 is hidden by the second loop.
    /// </summary>
    void UpdateTheirFortressList( List<int> theirFortressList, int[] MaxFortressHPList )
    {
        int Index = 0;
        int Max = theirFortressList.Count;

        for( Index = 0; Index < Max; ++Index )
        {
            int ServerIndex = Max - Index - 1;
            int TableIndex = ServerIndex;

            TheirFortressList[Index].root.SetActive(true);
            // Float division gives the slider fill; e.g. 750 of a 1000 max sets 0.75.
            TheirFortressList[Index].HP.value = (float)theirFortressList[ServerIndex] / (float)MaxFortressHPList[TableIndex];            

            // Zero or negative HP counts as destroyed; the effect is set explicitly in both
            // branches because a slot keeps its state between refreshes.
            if( theirFortressList[ServerIndex] <= 0 )
            {
                TheirFortressList[Index].DestroyedEffect.SetActive(true);
            }
            else
            {
                TheirFortressList[Index].DestroyedEffect.SetActive(false);
            }

            Utility.Game.stringBuilder.Length = 0;
            // The label uses the server position plus one, so with 3 entries slot 0 reads as
            // fortress 3.
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("FortressNumber"), ServerIndex+1);
            TheirFortressList[Index].Name.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            // Percentage text comes back from the slider value, so 0.75 shows as "75.00%".
            Utility.Game.stringBuilder.AppendFormat("{0:F2}%", TheirFortressList[Index].HP.value * 100);
            TheirFortressList[Index].HPValue.text = Utility.Game.stringBuilder.ToString();
        }
        Utility.Game.stringBuilder.Length = 0;

        // Index continues from where the fill loop stopped, so only the unused slots are hidden.
        for( ;Index < MAX_GUILD_GUARD_LEVEL; ++Index )
        {
            TheirFortressList[Index].root.SetActive(false);
        }
    }

    /// <summary>
    /// Same reverse mapping and hiding as UpdateTheirFortressList, applied to our side's slots;
    /// also called from AckGuildVSJoin after a successful join.
    /// </summary>
    void UpdateOurFortressList(List<int> ourFortressList, int[] MaxFortressHPList )
    {
        int Index = 0;
        int Max = ourFortressList.Count;

        for( Index = 0; Index < Max; ++Index )
        {
            int ServerIndex = Max - Index - 1;
            int TableIndex = ServerIndex;

            OurFortressList[Index].root.SetActive(true);
            OurFortressList[Index].HP.value = (float)ourFortressList[ServerIndex] / (float)MaxFortressHPList[TableIndex];            

            if( ourFortressList[ServerIndex] <= 0 )
            {
                OurFortressList[Index].DestroyedEffect.SetActive(true);
            }
            else
            {
                OurFortressList[Index].DestroyedEffect.SetActive(false);
            }

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("FortressNumber"), ServerIndex+1);
            OurFortressList[Index].Name.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("{0:F2}%", OurFortressList[Index].HP.value * 100);
            OurFortressList[Index].HPValue.text = Utility.Game.stringBuilder.ToString();
        }
        Utility.Game.stringBuilder.Length = 0;

        for( ;Index < MAX_GUILD_GUARD_LEVEL; ++Index )
        {
            OurFortressList[Index].root.SetActive(false);
        }
    }

    /// <summary>
    /// Phase selector. Windows are tested in the order join, play, match-waiting, keep, and the
    /// first one containing serverTime wins (both bounds inclusive). It then starts that phase's
    /// coroutine and ends itself; if no window matches, it checks again every second.
    /// </summary>
    private IEnumerator TickUpdate()
    {
        while(true)
        {
            if( Singleton<AccountInfo>.instance.guildVSJoinStartDate <= Singleton<AccountInfo>.instance.serverTime &&
                Singleton<AccountInfo>.instance.guildVSJoinEndDate >= Singleton<AccountInfo>.instance.serverTime )
            {
                BtGuildVSNextJoin.gameObject.SetActive(true);

                StartCoroutine(TickUpdate_NextGuildVS());
                yield break;
            }
            else if( Singleton<AccountInfo>.instance.guildVSPlayStartDate <= Singleton<AccountInfo>.instance.serverTime &&
                Singleton<AccountInfo>.instance.guildVSPlayEndDate >= Singleton<AccountInfo>.instance.serverTime )
            {
                BtGuildVSNextJoin.gameObject.SetActive(false);
                LbGuildVSLeftTime.cachedGameObject.SetActive(true);

                StartCoroutine(TickUpdate_PlayGuildVS());
                yield break;
            }
            else if( Singleton<AccountInfo>.instance.guildVSMatchWaitingStartDate <= Singleton<AccountInfo>.instance.serverTime &&
                Singleton<AccountInfo>.instance.guildVSMatchWaitingEndDate >= Singleton<AccountInfo>.instance.serverTime )
            {
                BtGuildVSNextJoin.gameObject.SetActive(false);
                LbGuildVSLeftTime.cachedGameObject.SetActive(true);

                StartCoroutine(TickUpdate_MatchWaitngGuildVS());
                yield break;
            }
            else if( Singleton<AccountInfo>.instance.guildVSKeepStartDate <= Singleton<AccountInfo>.instance.serverTime &&
                Singleton<AccountInfo>.instance.guildVSKeepEndDate >= Singleton<AccountInfo>.instance.serverTime )
            {
                BtGuildVSNextJoin.gameObject.SetActive(false);
                LbGuildVSLeftTime.cachedGameObject.SetActive(true);
                // The keep phase has no countdown text; this fixed finish message stays until
                // TickUpdate_BattleFinishGuildVS sees the window end.
                LbGuildVSLeftTime.text = Localization.Get("GuildVSBattleFinish");
                StartCoroutine(TickUpdate_BattleFinishGuildVS());
                yield break;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    private IEnumerator TickUpdate_NextGuildVS()    //다음주 미궁전 타이머 체크.
    {
        // Counts down to guildVSJoinEndDate on the next-join button label.
        TimeSpan deltaTime = TimeSpan.Zero;
        while(true)
        {
            deltaTime = Singleton<AccountInfo>.instance.guildVSJoinEndDate.Subtract(Singleton<AccountInfo>.instance.serverTime);

            // Once past the end, the dates are refreshed and TickUpdate is restarted, which picks
            // the next phase from the new dates.
            if( deltaTime < TimeSpan.Zero )
            {
                //미궁전이 진행되고 있다면 다시 갱신
                BtGuildVSNextJoin.gameObject.SetActive(false);
                Singleton<AccountInfo>.instance.RefreshGuildVSDate();
                StartCoroutine(TickUpdate());
                yield break;
            }
            else
            {
                Utility.Game.stringBuilder.Length = 0;
                // Total hours fold in the days, so 1 day 3 h 5 m 9 s is passed as 27, 5, 9.
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("TowerModeLeftTime"), deltaTime.Hours + 24*deltaTime.Days, deltaTime.Minutes, deltaTime.Seconds);
                LbNextWeekGuildVSJoinTime.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }

            // Redraws every 0.8 seconds, shorter than one second, so at normal frame rates the
            // seconds figure does not skip a value.
            yield return new WaitForSeconds(0.8f);
        }
    }
    /// <summary>
    /// Counts down to guildVSPlayEndDate and also polls whether the lobby data should be
    /// re-fetched.
    /// </summary>
    private IEnumerator TickUpdate_PlayGuildVS()    //이번주 미궁전 타이머 체크.
    {
        TimeSpan deltaTime = TimeSpan.Zero;
        while(true)
        {
            deltaTime = Singleton<AccountInfo>.instance.guildVSPlayEndDate.Subtract(Singleton<AccountInfo>.instance.serverTime);

            if( deltaTime < TimeSpan.Zero )
            {
                LbGuildVSLeftTime.cachedGameObject.SetActive(false);
                Singleton<AccountInfo>.instance.RefreshGuildVSDate();
                StartCoroutine(TickUpdate());
                yield break;
            }
            else
            {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSPlayLeftTime"), deltaTime.Hours + 24*deltaTime.Days, deltaTime.Minutes, deltaTime.Seconds);
                LbGuildVSLeftTime.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }

            // When AccountInfo says a refresh is due and no request is already in flight, it asks
            // for LobbyInfo and ends this loop; AckGuildVSLobbyInfo is responsible for restarting
            // the chain.
            if( Singleton<AccountInfo>.instance.IsRefreshTimeGuildVSInfo() )
            {
                WebProtocol_GuildVSLobby ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
                if(ptc!=null && !ptc.bIsRequesting)
                {
                    ptc.reqType = WebProtocol_GuildVSLobby.ReqType.LobbyInfo;
                    ptc.Request(AckGuildVSLobbyInfo, AckGuildVSLobbyInfo);
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.8f);
        }
    }

    /// <summary>
    /// Callback for both outcomes of the LobbyInfo request. Only ERROR_NONE redraws the screen
    /// through ResetOpen and restarts TickUpdate; any other code starts no coroutine.
    /// </summary>
    private void AckGuildVSLobbyInfo(int iErrorCode)
    {
        if( iErrorCode == WebErrorCode.ERROR_NONE )
        {
            ResetOpen();
            StartCoroutine(TickUpdate());
        }
    }

    /// <summary>
    /// Counts down to guildVSMatchWaitingEndDate on the shared timer label, with the same fold of
    /// days into hours as the other countdowns.
    /// </summary>
    private IEnumerator TickUpdate_MatchWaitngGuildVS()    //대전 대기 중일 때 미궁전 타이머 체크.
    {
        TimeSpan deltaTime = TimeSpan.Zero;
        while(true)
        {
            deltaTime = Singleton<AccountInfo>.instance.guildVSMatchWaitingEndDate.Subtract(Singleton<AccountInfo>.instance.serverTime);

            if( deltaTime < TimeSpan.Zero )
            {
                //미궁전이 진행되고 있다면 다시 갱신.
                LbGuildVSLeftTime.cachedGameObject.SetActive(false);
                Singleton<AccountInfo>.instance.RefreshGuildVSDate();
                StartCoroutine(TickUpdate());
                yield break;
            }
            else
            {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSMatchWaitingLeftTime"), deltaTime.Hours + 24*deltaTime.Days, deltaTime.Minutes, deltaTime.Seconds);
                LbGuildVSLeftTime.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }

            yield return new WaitForSeconds(0.8f);
        }
    }

    /// <summary>
    /// Shows no numbers; it only waits for guildVSKeepEndDate to pass, then refreshes the dates and
    /// hands back to TickUpdate.
    /// </summary>
    private IEnumerator TickUpdate_BattleFinishGuildVS()    //전투가 끝났을 때. 마무리 타이머
    {
        TimeSpan deltaTime = TimeSpan.Zero;
        while(true)
        {
            deltaTime = Singleton<AccountInfo>.instance.guildVSKeepEndDate.Subtract(Singleton<AccountInfo>.instance.serverTime);

            if( deltaTime < TimeSpan.Zero )
            {
                //전투 마무리 종료. 초기화 필요.
                LbGuildVSLeftTime.cachedGameObject.SetActive(false);
                Singleton<AccountInfo>.instance.RefreshGuildVSDate();
                StartCoroutine(TickUpdate());
                yield break;
            }

            yield return new WaitForSeconds(0.8f);
        }
    }

    /// <summary>
    /// Writes each side as points with separators and the rate to one decimal, e.g. 1234 and 56.78
    /// give "1,234 (56.8%)".
    /// </summary>
    void UpdateGuildScore( int OurTeamPoint, int TheirTeamPoint, float OurTeamPlayingRate, float TheirTeamPlayingRate )
    {
        Utility.Game.stringBuilder.Length = 0;        
        Utility.Game.stringBuilder.AppendFormat("{0:N0} ({1:F1}%)", OurTeamPoint, OurTeamPlayingRate );
        LbLeftGuildScore.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("{0:N0} ({1:F1}%)",TheirTeamPoint, TheirTeamPlayingRate);
        LbRightGuildScore.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// Blocked by CheckAccountTime during match-waiting and init-account periods; otherwise
    /// requests the contribution list.
    /// </summary>
    public void OnClickContributiveness()      // 기여도 (버튼 클릭)
    {
        if( CheckAccountTime() )
            return;

        WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
        if( Protocol!= null)
        {
            Protocol.reqType = WebProtocol_GuildVSLobby.ReqType.ContributionList;
            Protocol.Request(AckGuildVSContributionList, AckGuildVSContributionList);
        }
        
    }

    /// <summary>
    /// Callback for both outcomes of the ContributionList request; the popup opens whatever error
    /// code comes back.
    /// </summary>
    void AckGuildVSContributionList(int iErrorCode)
    {
        Singleton_PrefabUI<PopupUI_Contributiveness>.instance.OpenWindow(null);
    }

    /// <summary>
    /// An active right-hand guild name means an opponent is already shown, which this handler
    /// treats as already joined. Otherwise members of grade Normal are refused, and everyone else
    /// triggers a GetReadyPlayerCount request.
    /// </summary>
    public void OnClickNextWeekGuildVSJoin()  //(버튼 클릭:참여)
    {
        if( LbRightGuildName.cachedGameObject.activeSelf == false )
        {
            if( Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Normal )
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildGrade"), null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
                return;
            }

            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            if( Protocol != null )
            {
                Protocol.reqType = WebProtocol_GuildVSLobby.ReqType.GetReadyPlayerCount;
                Protocol.Request(AckGuildVSGetReadyPlayerCount, AckGuildVSGetReadyPlayerCount);
            }
        }
        else
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildVSErrorAlreadyJoin"), null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
        }
    }

    /// <summary>
    /// Builds the join confirmation from the ready player count. filterCount is that count divided
    /// by 10 with integer division (37 becomes 3), capped at GUILD_VS_MAX_FORTRESS_COUNT.
    /// </summary>
    void AckGuildVSGetReadyPlayerCount(int iErrorCode)
    {
        if( iErrorCode == 0 )
        {
            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            Utility.Game.stringBuilder.Length = 0;

            int filterCount = Mathf.Min( Utility.Game.GUILD_VS_MAX_FORTRESS_COUNT, Protocol.ReadyPlayerCount / 10);

            // Counts below GUILD_VS_MAX_GUARDIAN_COUNT skip the confirmation and only show the
            // not-enough-players message.
            if(Protocol.ReadyPlayerCount >= Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT)
            {
                if(filterCount >= Utility.Game.GUILD_VS_MAX_FORTRESS_COUNT)
                {
                    // Arguments are the count, filterCount times the guardian count plus one,
                    // filterCount plus one times the guardian count, and filterCount; the capped
                    // case only swaps the localized pattern.
                    Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSMsgMaxReadyPlayerCount"),
								Protocol.ReadyPlayerCount, 
								filterCount * Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT+1, 
								(filterCount+1) * Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT,
								filterCount);
                }
                else
                {
                    Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSMsgReadyPlayerCount"),
								Protocol.ReadyPlayerCount, 
								filterCount * Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT+1, 
								(filterCount+1) * Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT,
								filterCount);
                }

                // MBT_Both gives the popup two choices, and MessageBoxGuildVSJoin receives the
                // result; the join request is only sent from there.
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(), 
                    MessageBoxGuildVSJoin, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");

                Utility.Game.stringBuilder.Length = 0;
            }
            else
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildVSMsgNoEnoughReadyPalyerCount"), null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
            }
        }
    }


    /// <summary>
    /// A true result sends the JoinGuildVS request; false does nothing.
    /// </summary>
    private void MessageBoxGuildVSJoin(bool bResult)
    {
        if( bResult )
        {
            WebProtocol_GuildVSLobby ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            ptc.reqType = WebProtocol_GuildVSLobby.ReqType.JoinGuildVS;
            ptc.Request(AckGuildVSJoin, AckGuildVSJoin);
        }
    }

    /// <summary>
    /// On success, shows the play window by weekday and hour of the start and end dates, then
    /// redraws our fortress slots from the protocol's current lists.
    /// </summary>
    void AckGuildVSJoin(int iErrorCode)
    {
        if( iErrorCode == WebErrorCode.ERROR_NONE )
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat( Localization.Get("GuildVSMsgJoinComplete"),
                Utility.Game.GetDayOfWeekString(Singleton<AccountInfo>.instance.guildVSPlayStartDate.DayOfWeek), Singleton<AccountInfo>.instance.guildVSPlayStartDate.Hour,
                Utility.Game.GetDayOfWeekString(Singleton<AccountInfo>.instance.guildVSPlayEndDate.DayOfWeek), Singleton<AccountInfo>.instance.guildVSPlayEndDate.Hour);

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
            Utility.Game.stringBuilder.Length = 0;

           WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
           UpdateOurFortressList(Protocol.OurGuildFortressHPList, Protocol.GuildFortressMaxHPList);
        }

    }
    /// <summary>
    /// Blocked by CheckAccountTime; otherwise requests battle log page 1, so the log always opens
    /// at its first page.
    /// </summary>
    public void OnClickBattleHistory()      // 전적보기 (버튼 클릭)
    {
        if( CheckAccountTime() )
            return;

        WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
        if( Protocol != null)
        {
            Protocol.reqType = WebProtocol_GuildVSLobby.ReqType.BattleLog;
            Protocol.CurPageNum = 1;
            Protocol.Request(AckGuildVSBattleHistory, AckGuildVSBattleHistory);
        }
    }

    /// <summary>
    /// Opens the log popup only for error code 0.
    /// </summary>
    void AckGuildVSBattleHistory(int iErrorCode)
    {
        if( iErrorCode == 0 )
        {
            Singleton_PrefabUI<PopupUI_GuildVSLog>.instance.OpenWindow(null);
        }
    }

    public void OnClickGuildVSHelp()           // 도움말 (버튼 클릭)
    {
        Singleton_PrefabUI<PopupUI_HelpDesc>.instance.OpenWindow(Localization.Get("GuildVSHelpTitle"), Localization.Get("GuildVSModeHelpTip"), null);
    }

    /// <summary>
    /// Looks up the lobby controller by object name on each click and does nothing if no object
    /// with that name exists.
    /// </summary>
    public void OnClickGuildCoinShop()
    {
        GameObject mainLobbyControllerObject = GameObject.Find("MainLobbyController");
        if(mainLobbyControllerObject != null)
        {
            MainLobbyController mainLobbyCon = mainLobbyControllerObject.GetComponent<MainLobbyController>();
            mainLobbyCon.OnClickGuildCoinShopUI();
        }
    }


    /// <summary>
    /// The four MyTeamInfo handlers pass false and step down from GuildFortressLevel: button 1
    /// passes the level itself, button 2 level minus 1, and so on to minus 3.
    /// </summary>
    public void OnClickMyTeamInfo1()
    {
        GameObject mainLobbyControllerObject = GameObject.Find("MainLobbyController");
        if( mainLobbyControllerObject != null )
        {
            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            MainLobbyController mainLobbyCon = mainLobbyControllerObject.GetComponent<MainLobbyController>();
            mainLobbyCon.OnClick_GuildVSArena(false, Protocol.GuildFortressLevel);
        }
    }

    public void OnClickMyTeamInfo2()
    {
        GameObject mainLobbyControllerObject = GameObject.Find("MainLobbyController");
        if( mainLobbyControllerObject != null )
        {
            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            MainLobbyController mainLobbyCon = mainLobbyControllerObject.GetComponent<MainLobbyController>();
            mainLobbyCon.OnClick_GuildVSArena(false, Protocol.GuildFortressLevel-1);
        }
    }

    public void OnClickMyTeamInfo3()
    {
        GameObject mainLobbyControllerObject = GameObject.Find("MainLobbyController");
        if( mainLobbyControllerObject != null )
        {
            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            MainLobbyController mainLobbyCon = mainLobbyControllerObject.GetComponent<MainLobbyController>();
            mainLobbyCon.OnClick_GuildVSArena(false, Protocol.GuildFortressLevel - 2);
        }
    }

    /// <summary>
    /// The only MyTeamInfo handler that checks CheckAccountTime before opening the arena.
    /// </summary>
    public void OnClickMyTeamInfo4()
    {
        if( CheckAccountTime() )
            return;

        GameObject mainLobbyControllerObject = GameObject.Find("MainLobbyController");
        if( mainLobbyControllerObject != null )
        {
            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            MainLobbyController mainLobbyCon = mainLobbyControllerObject.GetComponent<MainLobbyController>();
            mainLobbyCon.OnClick_GuildVSArena(false, Protocol.GuildFortressLevel -3 );
        }
    }

    /// <summary>
    /// The four TheirsTeamAttack handlers pass true with the same level offsets as the MyTeamInfo
    /// handlers: button 1 the level, button 4 the level minus 3.
    /// </summary>
    public void OnClickTheirsTeamAttack1()
    {
        GameObject mainLobbyControllerObject = GameObject.Find("MainLobbyController");
        if( mainLobbyControllerObject != null )
        {
            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            MainLobbyController mainLobbyCon = mainLobbyControllerObject.GetComponent<MainLobbyController>();
            mainLobbyCon.OnClick_GuildVSArena(true, Protocol.GuildFortressLevel);
        }
    }
    public void OnClickTheirsTeamAttack2()
    {
        GameObject mainLobbyControllerObject = GameObject.Find("MainLobbyController");
        if( mainLobbyControllerObject != null )
        {
            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            MainLobbyController mainLobbyCon = mainLobbyControllerObject.GetComponent<MainLobbyController>();
            mainLobbyCon.OnClick_GuildVSArena(true, Protocol.GuildFortressLevel - 1);
        }
    }
    public void OnClickTheirsTeamAttack3()
    {
        GameObject mainLobbyControllerObject = GameObject.Find("MainLobbyController");
        if( mainLobbyControllerObject != null )
        {
            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            MainLobbyController mainLobbyCon = mainLobbyControllerObject.GetComponent<MainLobbyController>();
            mainLobbyCon.OnClick_GuildVSArena(true, Protocol.GuildFortressLevel - 2);
        }
    }
    public void OnClickTheirsTeamAttack4()
    {
        GameObject mainLobbyControllerObject = GameObject.Find("MainLobbyController");
        if( mainLobbyControllerObject != null )
        {
            WebProtocol_GuildVSLobby Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
            MainLobbyController mainLobbyCon = mainLobbyControllerObject.GetComponent<MainLobbyController>();
            mainLobbyCon.OnClick_GuildVSArena(true, Protocol.GuildFortressLevel - 3);
        }
    }
}
