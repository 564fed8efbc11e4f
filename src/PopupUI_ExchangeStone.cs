/*
 * Runs a popup where the player trades boss summon stones through two ticket types, builds up a
 * pending exchange locally, and sends it to the server in one request. InitInfo loads the owned
 * counts from the account and clears the per-stone tallies. Each Minus or Plus press goes through
 * SetButtonAcitve, which checks the tickets, updates the working counts and tallies, and refreshes
 * the display through UpdateMySummonStoneInfo. Holding a button repeats the same action from a
 * coroutine, driven by the shared press fields. Confirm asks for a yes/no answer, copies the
 * tallies into the weekly dungeon protocol, and reloads and closes when the reply has no error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupUI_ExchangeStone : Singleton_PrefabUI<PopupUI_ExchangeStone> 
{
    /// <summary>
    /// One value per stone and direction; each Minus/Plus pair maps to the same boss index in
    /// SetButtonAcitve, and EBT_None means no button is being held.
    /// </summary>
    public enum ExchangeButtonType
    {
        EBT_None,
        EMinus_Defence,         //수호신 - 
        EMinus_Melee,	        //분노의 화신 - 
        EMinus_Ranged,	        //파멸의 사신 - 
        EMinus_Heal,            //생명의 수호신 -
        EPlus_Defence,          //수호신 +
        EPlus_Melee,            //분노의 화신 +
        EPlus_Ranged,           //파멸의 사신 +
        EPlus_Heal,             //생명의 수호신 +
    };

    GameObject Panel;
    GameObject Panel_Center;
    UISummonStoneItem MyExchangeTicket;
    UISummonStoneItem MyChooseTicket;
    UISummonStoneItem[] MySummonStone = new UISummonStoneItem[4];
    
    /// <summary>
    /// These working counts start from the account values in InitInfo and each press changes them
    /// in place, so the display always shows the totals as they would be after the exchange.
    /// </summary>
    int iMyExchangeTicket = 0;                                      //내가 보유하고 있는 교환권 수
    int iMyChooseTicket = 0;                                        //내가 보유하고 있는 선택권 수 - 교환시 결과수치
    int[] iMySummonStoneCnt = new int[4];                           //내가 보유하고 있는 보스 소환석 수 - 교환시 결과수치

    /// <summary>
    /// Pending tallies that RequestExchangeStone sends; only ever incremented by presses, so they
    /// stay non-negative until InitInfo sets them back to zero.
    /// </summary>
    int[] iStoneCntPlus = new int[4];                               //교환 결과 소환석 증가 수치
    int[] iStoneCntMinus = new int[4];                              //교환 결과 소환석 감쇠 수치

    UIButton[] ButtonMinus = new UIButton[4];                       //소환석 교체, e.g. 수호신의 소환석을 -1 하고 선택권을 +1 하는 버튼
    UIButton[] ButtonPlus = new UIButton[4];                        //소환석 교체, e.g. 수호신의 소환석을 +1 하고 선택권을 -1 하는 버튼 / 선택권에서 교환권을 -하지는 않는다.

    /// <summary>
    /// Shared by OnPressButton, the PressTouchEvent coroutine, OnRelease_Exchange and
    /// CallBack_PopUpMessage; clearing IsPressed is what makes the repeat loop exit.
    /// </summary>
    bool IsPressed;                                                 //누르는 상태 체크용 bool
    float PressDelayTime;                                           //꾹 누르고 있을시 트리거 딜레이
    float PressTime;                                                //실제 시간 체크
    ExchangeButtonType PressButtonType;                             //어떤 버튼을 눌렀는지 체크용, 길게 누르고 있을시 메서드 재사용하기 위함

    public PopupUI_ExchangeStone() { }
	
	public override void Init () 
    {
        base.Init();
        
        // The child paths have to match the prefab hierarchy, and Init must run before any other
        // method, because every later method dereferences these fields.
        Panel = transform.FindChild("Anchor_Center/Panel").gameObject;
        Panel_Center = Panel.transform.FindChild("Panel_Center").gameObject;
        MyExchangeTicket = Panel_Center.transform.FindChild("ExchangeTicket").GetComponent<UISummonStoneItem>();
        MyChooseTicket = Panel_Center.transform.FindChild("ChooseTicket").GetComponent<UISummonStoneItem>();

        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Defence] = Panel_Center.transform.FindChild("SummonStoneItem01").GetComponent<UISummonStoneItem>();
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Melee] = Panel_Center.transform.FindChild("SummonStoneItem02").GetComponent<UISummonStoneItem>();
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Ranged] = Panel_Center.transform.FindChild("SummonStoneItem03").GetComponent<UISummonStoneItem>();
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Heal] = Panel_Center.transform.FindChild("SummonStoneItem04").GetComponent<UISummonStoneItem>();

        // The buttons are stored by position 0..3 in SummonStoneItem01..04 order, while
        // SetButtonAcitve indexes them by the EBossType cast, so that order has to line up with
        // Defence, Melee, Ranged and Heal.
        ButtonMinus[0] = Panel_Center.transform.FindChild("SummonStoneItem01/BT_Minus").GetComponent<UIButton>();
        ButtonMinus[1] = Panel_Center.transform.FindChild("SummonStoneItem02/BT_Minus").GetComponent<UIButton>();
        ButtonMinus[2] = Panel_Center.transform.FindChild("SummonStoneItem03/BT_Minus").GetComponent<UIButton>();
        ButtonMinus[3] = Panel_Center.transform.FindChild("SummonStoneItem04/BT_Minus").GetComponent<UIButton>();

        ButtonPlus[0] = Panel_Center.transform.FindChild("SummonStoneItem01/BT_Plus").GetComponent<UIButton>();
        ButtonPlus[1] = Panel_Center.transform.FindChild("SummonStoneItem02/BT_Plus").GetComponent<UIButton>();
        ButtonPlus[2] = Panel_Center.transform.FindChild("SummonStoneItem03/BT_Plus").GetComponent<UIButton>();
        ButtonPlus[3] = Panel_Center.transform.FindChild("SummonStoneItem04/BT_Plus").GetComponent<UIButton>();

        // The popup starts hidden and is shown through OpenPopupWindow.
        gameObject.SetActive(false);
    }

    public void InitInfo()
    {
        // A value that fails to parse leaves the count at 0, so a missing value reads as owning
        // none.
        int.TryParse(Singleton<AccountInfo>.Instance.Account.exchangeTicket, out iMyExchangeTicket);
        int.TryParse(Singleton<AccountInfo>.Instance.Account.chooseTicket, out iMyChooseTicket);
        int.TryParse(Singleton<AccountInfo>.Instance.Account.defStone, out iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Defence]);
        int.TryParse(Singleton<AccountInfo>.Instance.Account.meleeStone, out iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Melee]);
        int.TryParse(Singleton<AccountInfo>.Instance.Account.rangeStone, out iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Ranged]);
        int.TryParse(Singleton<AccountInfo>.Instance.Account.healStone, out iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Heal]);

        iStoneCntPlus[(int)ResWeeklyDungeonInfo.EBossType.Defence] = 0;
        iStoneCntPlus[(int)ResWeeklyDungeonInfo.EBossType.Melee] = 0;
        iStoneCntPlus[(int)ResWeeklyDungeonInfo.EBossType.Ranged] = 0;
        iStoneCntPlus[(int)ResWeeklyDungeonInfo.EBossType.Heal] = 0;

        iStoneCntMinus[(int)ResWeeklyDungeonInfo.EBossType.Defence] = 0;
        iStoneCntMinus[(int)ResWeeklyDungeonInfo.EBossType.Melee] = 0;
        iStoneCntMinus[(int)ResWeeklyDungeonInfo.EBossType.Ranged] = 0;
        iStoneCntMinus[(int)ResWeeklyDungeonInfo.EBossType.Heal] = 0;

        // Presses disable the opposite button of a stone, so every button is turned back on
        // whenever the pending state is cleared.
        for (int i = 0; i < 4; i++)
        {
            ButtonMinus[i].isEnabled = true;
            ButtonPlus[i].isEnabled = true;
        }

        IsPressed = false;
        PressButtonType = ExchangeButtonType.EBT_None;
        // The first auto-repeat waits 0.5 s; PressTouchEvent shortens this to 0.12 s after each
        // repeat.
        PressDelayTime = 0.5f;
    }

    //UI에 현재 보유량/교환 후 보유량 세팅해주는 메서드
    public void UpdateMySummonStoneInfo()
    {
        MyExchangeTicket.SetData(ItemRes.EItemType.ExchangeTicket, iMyExchangeTicket);
        MyChooseTicket.SetData(ItemRes.EItemType.ChooseStone, iMyChooseTicket);
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Defence].SetData(ResWeeklyDungeonInfo.EBossType.Defence, iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Defence]);
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Melee].SetData(ResWeeklyDungeonInfo.EBossType.Melee, iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Melee]);
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Ranged].SetData(ResWeeklyDungeonInfo.EBossType.Ranged, iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Ranged]);
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Heal].SetData(ResWeeklyDungeonInfo.EBossType.Heal, iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Heal]);
    }

    /// <summary>
    /// Sums both tally arrays and returns false only when both sums are 0, meaning nothing was
    /// exchanged; any single press makes it true.
    /// </summary>
    public bool IsValidExchageStone()
    {
        int iCnt_Minus = 0;
        int iCnt_Plus  = 0;

        for(int i=0; i<iStoneCntPlus.Length; i++)
        {
            iCnt_Plus += iStoneCntPlus[i];
        }

        for(int i=0; i<iStoneCntMinus.Length; i++)
        {
            iCnt_Minus += iStoneCntMinus[i];
        }

        //선택권을 하나도 사용하지 않음.
        if(iCnt_Minus == 0 && iCnt_Plus == 0)
            return false;

        return true;
    }

    public void SetExchangeInfo(ItemRes.EItemType type, int value)
    {
        switch(type)
        {
            case ItemRes.EItemType.ExchangeTicket:
            break;
        }
    }

	/// <summary>
	/// Runs InitInfo before UpdateMySummonStoneInfo so the display never shows tallies left over
	/// from an earlier opening.
	/// </summary>
	public void OpenPopupWindow(ResultDelegate rd) 
    { 
        base.OpenWindow(rd); 
        InitInfo();
        UpdateMySummonStoneInfo();
    }
	
	public void OnClick_Close()
    { 
        base.CloseWindow(true); 
    }

    public void OnClick_Confirm()
    {
        // With no pending change nothing happens; otherwise a two-button box passes the player's
        // answer to RequestExchangeStone.
        if(IsValidExchageStone())
        {
            Singleton_PrefabUI<PopupMessageBox>.Instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("MessageExchange0"), RequestExchangeStone);
        }
    }

    /// <summary>
    /// Sends only when the player accepted; when they decline, the pending tallies stay so they can
    /// keep editing.
    /// </summary>
    public void RequestExchangeStone(bool bResult)
    {
        if (bResult)
        {
            WebProtocol_WeeklyDungeon web = Singleton<WebClientController>.Instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;

            // If no protocol instance is registered for this type, nothing is sent and the popup
            // stays as it is.
            if (web != null)
            {
                web.reqType = WebProtocol_WeeklyDungeon.ReqType.ExchangeStone;

                //WebProtocol_WeeklyDungeon값 세팅
                web.iDefenceStone_Minus = iStoneCntMinus[(int)ResWeeklyDungeonInfo.EBossType.Defence];
                web.iMeleeStone_Minus = iStoneCntMinus[(int)ResWeeklyDungeonInfo.EBossType.Melee];
                web.iRangedStone_Minus = iStoneCntMinus[(int)ResWeeklyDungeonInfo.EBossType.Ranged];
                web.iHealStone_Minus = iStoneCntMinus[(int)ResWeeklyDungeonInfo.EBossType.Heal];

                web.iDefenceStone_Plus = iStoneCntPlus[(int)ResWeeklyDungeonInfo.EBossType.Defence];
                web.iMeleeStone_Plus = iStoneCntPlus[(int)ResWeeklyDungeonInfo.EBossType.Melee];
                web.iRangedStone_Plus = iStoneCntPlus[(int)ResWeeklyDungeonInfo.EBossType.Ranged];
                web.iHealStone_Plus = iStoneCntPlus[(int)ResWeeklyDungeonInfo.EBossType.Heal];

                // The same handler is passed for both callbacks, so AckExchangeStone tells the
                // outcomes apart only by its error code.
                web.Request(AckExchangeStone, AckExchangeStone);
            }
        }
    }

    public void AckExchangeStone(int iErrorCode)
    {
        // On a non-zero code the popup stays open and the pending tallies are kept.
        if (iErrorCode != 0)
        {
            return;
        }

        // Reloads counts from the account strings and clears tallies and button states before
        // closing.
        InitInfo();
        UpdateMySummonStoneInfo();
        //UI갱신

        base.CloseWindow(true);
	}

    /// <summary>
    /// Discards every pending change by reloading the account counts; nothing is sent.
    /// </summary>
    public void OnClick_Reset()
    {
        InitInfo();
        UpdateMySummonStoneInfo();
    }

    /// <summary>
    /// Applies one step of the chosen action and returns false when it is rejected, which also ends
    /// the hold-repeat loop. Example: with 2 exchange tickets, 0 choose tickets and 3 Defence
    /// stones, EMinus_Defence leaves 1, 1 and 2, sets the Defence minus tally to 1 and disables
    /// Defence Plus; a following EPlus_Melee leaves 0 choose tickets, adds a Melee stone and sets
    /// the Melee plus tally to 1.
    /// </summary>
    public bool SetButtonAcitve(ExchangeButtonType activeType)
    {
        // Stored before any check, so the coroutine repeats this same action on each tick.
        PressButtonType = activeType;

        int iBossTypeIndex = -1;

        switch(activeType)
        {
            case ExchangeButtonType.EMinus_Defence:
            case ExchangeButtonType.EPlus_Defence:
                iBossTypeIndex = (int)ResWeeklyDungeonInfo.EBossType.Defence;
            break;
            case ExchangeButtonType.EMinus_Melee:
            case ExchangeButtonType.EPlus_Melee:
                iBossTypeIndex = (int)ResWeeklyDungeonInfo.EBossType.Melee;
            break;
            case ExchangeButtonType.EMinus_Ranged:
            case ExchangeButtonType.EPlus_Ranged:
                iBossTypeIndex = (int)ResWeeklyDungeonInfo.EBossType.Ranged;
            break;
            case ExchangeButtonType.EMinus_Heal:
            case ExchangeButtonType.EPlus_Heal:
                iBossTypeIndex = (int)ResWeeklyDungeonInfo.EBossType.Heal;
            break;
            // EBT_None, which release and the message callback set, is rejected here, so a tick
            // after release does nothing.
            default:
            return false;
        }

        /*
         *     Minus(소환석 -> 선택권 +)일때는
         *     교환권이 있어야 유효 / 교환권 -1, 선택권 +1, 소환석 -1
         * 
         *     Plus(소환석 <- 선택권)일때는 
         *     선택권이 있어야 유효 / 선택권 -1, 소환석 +1
         */
        switch(activeType)
        {
            //-버튼 누를때	
	        case ExchangeButtonType.EMinus_Defence:         //수호신 - Index : 0
            case ExchangeButtonType.EMinus_Melee:	        //분노의 화신 - Index : 1
	        case ExchangeButtonType.EMinus_Ranged:	        //파멸의 사신 - Index : 2
	        case ExchangeButtonType.EMinus_Heal:            //생명의 수호신 - Index : 3
            {
                // The ticket check comes before the stone check, so with neither a ticket nor a
                // stone the player sees the ticket message.
                if (iMyExchangeTicket <= 0)
                {
                    Singleton_PrefabUI<PopupMessageBox>.Instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageExchange1"), CallBack_PopUpMessage);
                    return false;
                }
            }
            break;

            //+버튼 누를때
            case ExchangeButtonType.EPlus_Defence:          //수호신 + Index : 0
            case ExchangeButtonType.EPlus_Melee:            //분노의 화신 + Index : 1
            case ExchangeButtonType.EPlus_Ranged:           //파멸의 사신 + Index : 2
            case ExchangeButtonType.EPlus_Heal:             //생명의 수호신 + Index : 3
            {
                if (iMyChooseTicket <= 0)
                {
                    Singleton_PrefabUI<PopupMessageBox>.Instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageExchange2"), CallBack_PopUpMessage);
                    return false;
                }
            }
            break;

            default:
            return false;
        }
        
        switch (activeType)
        {
            //-버튼 누를때	
            case ExchangeButtonType.EMinus_Defence:         //수호신 - Index : 0
            case ExchangeButtonType.EMinus_Melee:	        //분노의 화신 - Index : 1
            case ExchangeButtonType.EMinus_Ranged:	        //파멸의 사신 - Index : 2
            case ExchangeButtonType.EMinus_Heal:            //생명의 수호신 - Index : 3
            {
                // A stone can only be given up while the working count is above 0, so the count
                // never goes negative.
                if (iMySummonStoneCnt[iBossTypeIndex] > 0)
                {
                    iMyExchangeTicket--;                                //교환권
                    iMyChooseTicket++;                                  //선택권
                    iMySummonStoneCnt[iBossTypeIndex]--;                //소환석
                    iStoneCntMinus[iBossTypeIndex]++;                   //감소량

                    // Disabling Plus for the same stone stops one exchange from both removing and
                    // adding that stone.
                    if (ButtonPlus[iBossTypeIndex].isEnabled) { ButtonPlus[iBossTypeIndex].isEnabled = false; }
                }
                else
                {
                    Singleton_PrefabUI<PopupMessageBox>.Instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageExchange3"), CallBack_PopUpMessage);
                    return false;
                }
            }
            break;

            //+버튼 누를때
            case ExchangeButtonType.EPlus_Defence:          //수호신 + Index : 0
            case ExchangeButtonType.EPlus_Melee:            //분노의 화신 + Index : 1
            case ExchangeButtonType.EPlus_Ranged:           //파멸의 사신 + Index : 2
            case ExchangeButtonType.EPlus_Heal:             //생명의 수호신 + Index : 3
            {
                // Taking a stone costs only a choose ticket, which was checked above; no exchange
                // ticket is spent.
                iMyChooseTicket--;
                iMySummonStoneCnt[iBossTypeIndex]++;
                iStoneCntPlus[iBossTypeIndex]++;

                if (ButtonMinus[iBossTypeIndex].isEnabled) { ButtonMinus[iBossTypeIndex].isEnabled = false; }
            }
            break;
        }

        // Refreshes the display after every accepted step, including each auto-repeat.
        UpdateMySummonStoneInfo();

        return true;
    }

    /// <summary>
    /// Called when a rejection message closes; clearing the press state ends any hold-repeat still
    /// running.
    /// </summary>
    void CallBack_PopUpMessage(bool bResult)
    {
        IsPressed = false;
        PressButtonType = ExchangeButtonType.EBT_None;
    }

    //Minus/Plus Button Event
    public void OnClick_Minus_Defence()  
    { 
        SetButtonAcitve(ExchangeButtonType.EMinus_Defence);
        OnPressButton();
    }
    
    public void OnClick_Plus_Defence()  
    {
        SetButtonAcitve(ExchangeButtonType.EPlus_Defence);
        OnPressButton();
    }

    public void OnClick_Minus_Melee()  
    { 
        SetButtonAcitve(ExchangeButtonType.EMinus_Melee);
        OnPressButton();
    }

    public void OnClick_Plus_Melee()  
    {
        SetButtonAcitve(ExchangeButtonType.EPlus_Melee);
        OnPressButton();
    }

    public void OnClick_Minus_Ranged()  
    { 
        SetButtonAcitve(ExchangeButtonType.EMinus_Ranged);
        OnPressButton();
    }

    public void OnClick_Plus_Ranged()  
    {
        SetButtonAcitve(ExchangeButtonType.EPlus_Ranged);
        OnPressButton();
    }

    public void OnClick_Minus_Heal()  
    { 
        SetButtonAcitve(ExchangeButtonType.EMinus_Heal);
        OnPressButton();
    }

    public void OnClick_Plus_Heal()  
    {
        SetButtonAcitve(ExchangeButtonType.EPlus_Heal);
        OnPressButton();
    }

    public void OnPressButton()
    {
        // PressTime marks when the press began, which PressTouchEvent measures the first 0.5 s
        // delay from.
        IsPressed = true;
        PressTime = Time.time;
        StartCoroutine(PressTouchEvent());
    }

    public void OnRelease_Exchange()
    {
        // The running coroutine sees IsPressed false on its next poll and exits; the delay goes
        // back to 0.5 s for the next press.
        IsPressed = false;
        PressButtonType = ExchangeButtonType.EBT_None;
        PressDelayTime = 0.5f;

        StopCoroutine(PressTouchEvent());
    }

    /// <summary>
    /// Polls every 0.03 s and repeats the action once the time since the last step exceeds
    /// PressDelayTime. Example: pressed at t=0, the first repeat fires on the first poll after 0.5
    /// s, then about every 0.12 s (rounded up to the poll interval), until release or a rejected
    /// step.
    /// </summary>
    IEnumerator PressTouchEvent()
    {
        while (true)
        {
            if (IsPressed)
            {
                float fDelayTime = Time.time - PressTime;

                if (fDelayTime > PressDelayTime)
                {
                    // A rejected step, such as running out of tickets or stones, ends the loop
                    // even while the button is still held.
                    if (SetButtonAcitve(PressButtonType) == false) { yield break; }

                    PressTime = Time.time;
                    PressDelayTime = 0.12f;
                }
            }
            else
            {
                yield break;
            }
            yield return new WaitForSeconds(0.03f);
        }
    }
}
