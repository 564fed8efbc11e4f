/*
 * Drives the tutorial's item-smelting screen using a dummy item. OpenUI caches the widgets, places
 * the smith model and hooks its animation notifications, fills in the target item and shows a
 * hammer count of 10. A click opens a cost confirmation. Confirming sends the tutorial update
 * request and locks all buttons through UIButton.DisableAll and IsRunItemSmelt. The reply starts a
 * step machine that the smith's animation notifications advance, filling option 1 and then option
 * 2 in 20% hits. When the steps reach Finish, the end-of-animation notification waits one second,
 * unlocks the buttons and opens the result popup, with PopupUI_Tutorial2.ProcessStep called at
 * each stage so the tutorial moves along with these calls.
 */
using UnityEngine;
using System.Collections;

public class ItemMngUI_Smelt_Tut : MainUIParent
{
	/// <summary>
	/// Stages of the hammering animation; NotifyAnimSmeltProgress moves through them in declaration
	/// order, and NotifyAnimSmeltEnd acts only on Finish.
	/// </summary>
	private enum EEffectSmeltStep
	{
		Stat1_Begin,
		Stat1_Progress,
		Stat2_Begin,
		Stat2_Progress,
		Finish,
	}

	private EEffectSmeltStep eSmeltStep;                //  아이템 강화 단계 (연출 단계)

	/// <summary>
	/// Slots 0 and 1 of each two-element widget array match the item's first and second option;
	/// OpenUI fills both slots, and the loops and steps below work on exactly these two.
	/// </summary>
	private UISlider[] PgProgressItemOptionValue = new UISlider[2];     //  강화 대장이 되는 장비 옵션 수치 Progress
	private UISprite[] SpProgressItemOptionValue = new UISprite[2];     //  강화 대장이 되는 장비 옵션 수치 ProgressBar Sprite
	private UILabel[] LbProgressItemOptionGauage = new UILabel[2];      //  강화 대장이 되는 장비 옵션 게이지 표현 수치 Value
	private UISprite[] SpProgressItemOptionFrameImage = new UISprite[2];//  강화 전 옵션 Frame Image
	private GameObject[] GmProgressUnknownMark = new GameObject[2];     //  강화 전 옵션을 모를 때 표시해줄 Progress(게이지)
	private UILabel[] LbItemOptionInfo = new UILabel[2];                //  누적되는 장비 옵션에 대한 설명 텍스트 그냥 넘기도록 수정하면 됩니다.

	private UISprite SpGradationBG;
	private GameObject PnGradation;

	private bool IsRunItemSmelt;
	private UILabel LbSmeltMaterialCount;
	private UIStatusLabel LbCurItemStatus;
	private EquipmentInfo SelectedItem;					//  강화 대상 아이템
	private GameObject GmHammerHitEffect;				//  망치질 시 표시하는 반짝 이펙트

	/// <summary>
	/// Number of 20% hammer hits per option, set from the new gauge in AckSuccessSmeltItem;
	/// nCurProgressCount counts the hits left for the option being animated.
	/// </summary>
	private int[] nStatProgressCount = new int[2];      //  옵션 누적 수치
	private int nCurProgressCount;                      //  옵션 진행 수치

    /// <summary>
    /// Shared by every text-building method; each caller clears it with Length = 0 after use, so a
    /// method that skipped the clear would leak its text into the next label.
    /// </summary>
    System.Text.StringBuilder sb = new System.Text.StringBuilder();    //  문자열을 생성하기 위한 객체 필요에 따라 Lenght = 0 해서 비우면 됩니다.

    /// <summary>
    /// Order matters: the widgets must be cached before InitTargetItemInfo and ResetSmeltUI write
    /// to them, and SelectedItem must hold the dummy before those calls read it.
    /// </summary>
    public void	OpenUI()
    {
        Transform ItemInfoGroup = transform.FindChild("Item_AnchorCenter/RootItemInfo/ItemInfoGroup");

		PgProgressItemOptionValue[0] = ItemInfoGroup.transform.FindChild("OptionGroup/OptionGroupBG01/StatusGroup02/PG_StatusValue").GetComponent<UISlider>();
		LbProgressItemOptionGauage[0] = ItemInfoGroup.transform.FindChild("OptionGroup/OptionGroupBG01/StatusGroup02/PG_StatusValue/LB_GauageValue").GetComponent<UILabel>();
		SpProgressItemOptionValue[0] = PgProgressItemOptionValue[0].transform.FindChild("Foreground").GetComponent<UISprite>();

		PgProgressItemOptionValue[1] = ItemInfoGroup.transform.FindChild("OptionGroup/OptionGroupBG02/StatusGroup02/PG_StatusValue").GetComponent<UISlider>();
		LbProgressItemOptionGauage[1] = ItemInfoGroup.transform.FindChild("OptionGroup/OptionGroupBG02/StatusGroup02/PG_StatusValue/LB_GauageValue").GetComponent<UILabel>();
		SpProgressItemOptionValue[1] = PgProgressItemOptionValue[1].transform.FindChild("Foreground").GetComponent<UISprite>();

		SpProgressItemOptionFrameImage[0] = PgProgressItemOptionValue[0].transform.FindChild("Frameground").GetComponent<UISprite>();
		SpProgressItemOptionFrameImage[1] = PgProgressItemOptionValue[1].transform.FindChild("Frameground").GetComponent<UISprite>();

		LbSmeltMaterialCount = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltDisplay/LB_HammerCount").GetComponent<UILabel>();        //  인벤토리 망치 갯수
		LbCurItemStatus = ItemInfoGroup.transform.FindChild("OptionGroup").GetComponent<UIStatusLabel>();       //  장비 옵션 타입 가변 텍스트
		LbItemOptionInfo[0] = ItemInfoGroup.transform.FindChild("SP_LabelBG/LB_SmeltDesc1").GetComponent<UILabel>();        //  강화 옵션이 설명되는 라벨 그냥 넘겨도 됩니다.
		LbItemOptionInfo[1] = ItemInfoGroup.transform.FindChild("SP_LabelBG/LB_SmeltDesc2").GetComponent<UILabel>();

		GmProgressUnknownMark[0] = LbCurItemStatus.transform.FindChild("OptionGroupBG01/ItemProgressBG").gameObject;
		GmProgressUnknownMark[1] = LbCurItemStatus.transform.FindChild("OptionGroupBG02/ItemProgressBG").gameObject;

		PnGradation = transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;              //  강화 진행 스크립을 위한 화면 그라데이션 입니다.
		// The gradation panel stays hidden until a smelt request is in flight.
		PnGradation.SetActive(false);
		SpGradationBG = PnGradation.transform.FindChild("Sp_GradationBG").GetComponent<UISprite>();

        UIButton BtSmelt = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt").GetComponent<UIButton>();                //  강화 실행 버튼
        // Retargets the Smelt button's first click handler to this tutorial component.
        BtSmelt.onClick[0].target = this;

		SelectedItem = Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeItemSmeltDummy();
        InitTargetItemInfo();
		InitSmith();

		ResetSmeltUI();                                                                                 //  강화 관련 UI 효과 및 수치 초기화

        // The tutorial shows a fixed count of 10; AckSuccessSmeltItem later sets it to 0.
        UpdateOwnSmeltCount(10);    //  망치 갯수 업데이트는 서버 프로토콜 받은 다음입니다.

		// The tutorial advances only after the screen is fully built.
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
    }

	/// <summary>
	/// Loads the smith model into Hero3DViewer at a fixed pose and wires its SmeltAnimNotify
	/// delegates to NotifyAnimSmeltEnd and NotifyAnimSmeltProgress; this wiring is how the
	/// hammering animation drives the option gauges.
	/// </summary>
	void InitSmith()
	{
		Hero3DViewer.instance.SetModel(Utility.Game.SMITH_MODEL_ID);

		GameObject SmithModel = Hero3DViewer.instance.GetModel();
		if (SmithModel != null)
		{
			SmithModel.transform.localPosition = new Vector3(0.07f, 4.2f, 9.37f);
			SmithModel.transform.localRotation = Quaternion.Euler(7.8f, 19.28f, 1.31f);
			SmeltAnimNotify smeltAnimNotify = SmithModel.transform.GetComponent<SmeltAnimNotify>();
			if( smeltAnimNotify != null )
			{
				smeltAnimNotify.deleAnimSmeltEnd = new SmeltAnimNotify.deleNotifyAnimSmeltEnd(NotifyAnimSmeltEnd);
				smeltAnimNotify.deleAnimSmeltProgress = new SmeltAnimNotify.deleNotifyAnimSmeltProgress(NotifyAnimSmeltProgress);
			}

			// The spark effect starts hidden and is switched on at each hammer hit in
			// NotifyAnimSmeltProgress.
			GmHammerHitEffect = SmithModel.transform.FindChild("Bip001/Bip001 Prop3/7030_Blacksmith_spark").gameObject;
			GmHammerHitEffect.SetActive(false);
		}
	}

	/// <summary>
	/// Hands the screen back to the regular ItemMngUI_Smelt component on the same GameObject. That
	/// component is enabled first; then this tutorial component deactivates the object, disables
	/// itself and is destroyed.
	/// </summary>
	public override void OnCloseUI()
    {
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		ItemMngUI_Smelt ItemUI = this.gameObject.GetComponent<ItemMngUI_Smelt>();
		ItemUI.enabled = true;
        this.gameObject.SetActive(false);
        this.enabled = false;
        Object.Destroy(this);
    }
    //  강화 대상이 되는 장비 정보 UI 표현입니다.
    private void	InitTargetItemInfo()        //  최초 UI 로드에서 한번만 입력해주면 됩니다.
    {
        GameObject GmSmeltTargetItem = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/ItemSmeltTarget").gameObject;

        UILabel LbItemName = GmSmeltTargetItem.transform.FindChild("LB_DestItemName").GetComponent<UILabel>();
        UILabel LbItemEnchant = GmSmeltTargetItem.transform.FindChild("LB_Enchant").GetComponent<UILabel>();              //  강화 횟수
        UISprite SpItemIcon = GmSmeltTargetItem.transform.FindChild("SP_DestItem").GetComponent<UISprite>();
        UISprite SpItemGradeBG = GmSmeltTargetItem.transform.FindChild("SP_GradeBG").GetComponent<UISprite>();
        UISprite SpItemGrade = GmSmeltTargetItem.transform.FindChild("SP_DestItemGrade").GetComponent<UISprite>();

        UILabel LbNeedSmeltCount = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt/LB_SmeltCost").GetComponent<UILabel>();               //  강화 비용
        GameObject LbDiscountSmeltCount = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt/LB_DiscountCost").gameObject;

        //  여기까지 UI 관련 입니다.

        ItemRes itemRes = ResouceManager.instance.GetResItem(SelectedItem.ResID);

        LbItemName.text = itemRes.ItemName;
        // Each label's text is built in sb and cleared right after; for example, an Enchant of 3
        // gives "+3".
        sb.AppendFormat("+{0}", (int)SelectedItem.Enchant);
        LbItemEnchant.text = sb.ToString();         //  대상 장비 강화 횟수
        sb.Length = 0;
        SpItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)SelectedItem.Grade, SelectedItem.IsTranscend());            //  대상 장비 등급 표시
        SpItemIcon.spriteName = itemRes.ItemIconName;                   //  대상 장비 아이콘 바꾸기

        // The background sprite name is built from the grade number; for example, grade 4 gives
        // "Hero_base04".
        sb.AppendFormat("Hero_base0{0}", (int)SelectedItem.Grade);
        SpItemGradeBG.spriteName = sb.ToString();                       //  대상 장비 등급에 따른 아이콘 배경 이미지 바꾸기
        sb.Length = 0;

        // The cost is looked up by grade, and the discounted-cost label is always hidden on this
        // screen.
        int NeedSmeltCount = ResouceManager.instance.GetEquipmentSmeltCost((int)SelectedItem.Grade);            //  대상 장비 등급에 따른 강화 비용
        sb.AppendFormat("{0}", NeedSmeltCount);
        LbNeedSmeltCount.text = sb.ToString();
        sb.Length = 0;
        LbDiscountSmeltCount.gameObject.SetActive(false);
     }

    /// <summary>
    /// Puts both option rows back to the unknown state, then writes the item's current option
    /// names, values and description texts; used on open and after the result popup is confirmed.
    /// </summary>
    void ResetSmeltUI()
    {
        InitSmeltUI();
        UpdateSmeltUI();
    }

    //  대상 장비가 최초로 UI에 표시될 때 강화 전 Unknown(알 수 없는 옵션) 효과
    void InitSmeltUI()
    {
        PnGradation.SetActive(false);
        // The "0%" text is built once and copied into both gauge labels; sb is cleared only after
        // the loop.
        sb.AppendFormat("{0}%", 0);

        for (int iLoop = 0; iLoop < PgProgressItemOptionValue.Length; iLoop++)
        {
            // The gauge labels are hidden and the frame and unknown mark shown;
            // NotifyAnimSmeltProgress reverses this for each option when its animation begins.
            PgProgressItemOptionValue[iLoop].value = 0.0f;
            LbProgressItemOptionGauage[iLoop].text = sb.ToString();
            LbProgressItemOptionGauage[iLoop].gameObject.SetActive(false);
            SpProgressItemOptionFrameImage[iLoop].gameObject.SetActive(true);
            GmProgressUnknownMark[iLoop].SetActive(true);
        }
        sb.Length = 0;
    }

    //  강화 결과 UI 표현
    void UpdateSmeltUI()
    {
        // Reads options 0 and 1, so SelectedItem needs at least two options.
        string[] szOptionType = new string[2] { Utility.Game.GetOptionName(SelectedItem.OptionList[0].Option_TypeForDisplay), Utility.Game.GetOptionName(SelectedItem.OptionList[1].Option_TypeForDisplay) };
        string[] szOptionValue = new string[2] { SelectedItem.GetValueText(0), SelectedItem.GetValueText(1) };           //  그라데이션 되는 장비 옵션(Primarily or base) 텍스트
        float[] szGaugeValue = new float[2] { SelectedItem.GetOptionGauge(0), SelectedItem.GetOptionGauge(1) };

        LbCurItemStatus.ChangeKey(szOptionType);                                                   //  그라데이션 되는 장비 옵션 타입(종류) 설정
        LbCurItemStatus.SetValue(szOptionValue);                                                   //  그라데이션 되는 장비 옵션 수치 설정
        LbCurItemStatus.SetOptionGauage(szGaugeValue);                                             //  장비가 표현해줄 게이지 수치(1.0f == 100%)

        sb.Length = 0;
        // The localized SmeltInfo format takes the option name, value text, gauge percent rounded
        // to a whole number and range text; for example, a gauge of 0.456 gives 46.
        sb.AppendFormat(Localization.Get("SmeltInfo"), szOptionType[0], szOptionValue[0],
            Mathf.RoundToInt(szGaugeValue[0] * 100.0f), SelectedItem.GetValueRangeText(0));
        LbItemOptionInfo[0].text = sb.ToString();

        sb.Length = 0;
        sb.AppendFormat(Localization.Get("SmeltInfo"), szOptionType[1], szOptionValue[1],
            Mathf.RoundToInt(szGaugeValue[1] * 100.0f), SelectedItem.GetValueRangeText(1));
        LbItemOptionInfo[1].text = sb.ToString();

        sb.Length = 0;
    }

    //  보유 중인 망치 갯수 UI 표현
    void UpdateOwnSmeltCount(int Count)
    {
        // Count fills the localized SmeltMaterialCount format.
        sb.AppendFormat(Localization.Get("SmeltMaterialCount"), Count);
        LbSmeltMaterialCount.text = sb.ToString();
        sb.Length = 0;
    }


   //   강화 처리에 들어간 상태입니다...
    public void		OnClickItemSmelt()                  //  강화를 실행하는 버튼입니다.
    {
		// The cost is shown in the confirm message. While IsRunItemSmelt is set a click does
		// nothing, so a second request can't start during the animation.
		int NeedSmeltCount = ResouceManager.instance.GetEquipmentSmeltCost((int)SelectedItem.Grade);
        if (IsRunItemSmelt == false)
        {
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
			sb.Length = 0;
			sb.AppendFormat(Localization.Get("NoticeSmelt"), NeedSmeltCount);           //  보유 수량에 따른 런타임 수정
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnClickSmeltConfirm);
			sb.Length = 0;
        }
    }

    public void		OnClickSmeltConfirm(bool bResult)       //  실제 강화 프로토콜을 요청하는 (예를 클릭한.. ) 부분 입니다.
    {
		// AckSuccessSmeltItem is passed as both reply callbacks; until a reply arrives, every
		// button is locked and the gradation panel is shown without its center fill.
		Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), AckSuccessSmeltItem, AckSuccessSmeltItem);

        UIButton.DisableAll = true;
        IsRunItemSmelt = true;                              //  강화가 진행중이라는 것을 체크해줍니다...
        PnGradation.SetActive(true);                        //  그라데이션도 덤으로..
        SpGradationBG.fillCenter = false;
    }

    public void	AckSuccessSmeltItem(int iErrorCode)        //  강화 프로토콜 응답을 받은 부분입니다...
    {
        // A zero error code starts the animation. Any other code undoes the lock set in
        // OnClickSmeltConfirm, restoring the gradation fill, the buttons and IsRunItemSmelt.
        if (iErrorCode == 0)
        {
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
			WebProtocol_TutorialUpdate	protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
			EquipmentInfo equip = null;
			// If the reply lists a rewarded UID, the first one replaces the dummy with the
			// account's equipment; otherwise the dummy stays. The reward list is then cleared so
			// this reward is not read again from the protocol.
			if( protocol.GetRewardUID.Count > 0 )
			{
				equip = Singleton<AccountInfo>.instance.GetEquipment(protocol.GetRewardUID[0]);
			}
			else
			{
				equip = SelectedItem;
			}
			protocol.GetRewardUID.Clear();
            SelectedItem = equip;
            // Hits per option are the gauge percent divided by 20, rounded up: a gauge of 0.45
            // gives ceil(2.25) = 3 hits, shown as 20%, 40% and then the exact 45%.
            nStatProgressCount[0] = Mathf.CeilToInt(SelectedItem.GetOptionGauge(0) * 100.0f / 20.0f);        //  (1.0f == 100%) [(((((1==100 / 20)) == 5%)), ((2==10 / 20)) == 10%))....]
            nStatProgressCount[1] = Mathf.CeilToInt(SelectedItem.GetOptionGauge(1) * 100.0f / 20.0f);
            // Both sliders restart from 0 so the hits build up from empty.
            PgProgressItemOptionValue[0].value = 0.0f;
            PgProgressItemOptionValue[1].value = 0.0f;

            UpdateOwnSmeltCount(0);                                                                 //  기존 갯수 - 강화 재료 갯수에 의거 갯수 업데이트( 0 일단 둠 )

            eSmeltStep = EEffectSmeltStep.Stat1_Begin;                                              //  옵션 강화 연출 진행중
            // Called directly to run Stat1_Begin now; the later steps come from the smith's
            // animation notifications.
            NotifyAnimSmeltProgress();
        }
        else
        {
            PnGradation.SetActive(false);
            SpGradationBG.fillCenter = true;
            UIButton.DisableAll = false;
            IsRunItemSmelt = false;
        }
    }

    /// <summary>
    /// Runs one stage per call. Stat1_Begin reveals option 1 and starts the Attack animation. Each
    /// later call is a hammer hit that adds 0.2 to the slider or, on the last hit, sets the exact
    /// gauge; since the hit count is rounded up, the earlier hits never pass the real value.
    /// </summary>
    public void		NotifyAnimSmeltProgress()           //  실제 강화 연출에 들어간 부분(강화 애니메이션 진행) - 옵션 1, 옵션 2
    {
        switch(eSmeltStep)
        {
            case EEffectSmeltStep.Stat1_Begin:				//	첫번째 옵션 강화 연출 시작  
			{
				nCurProgressCount = nStatProgressCount[0];      //  5%, 10%,...

				LbProgressItemOptionGauage[0].gameObject.SetActive(true);
				SpProgressItemOptionFrameImage[0].gameObject.SetActive(false);	
				GmProgressUnknownMark[0].SetActive(false);

				Hero3DViewer.instance.GetModel().animation.CrossFade("Attack");

				eSmeltStep = EEffectSmeltStep.Stat1_Progress;
			}
			break;
            case EEffectSmeltStep.Stat1_Progress:          //  옵션 1 수치 20% 구간 증가(연출)
            {
                // With a zero gauge the count goes from 0 to -1, so the option still takes one hit
                // and lands on its exact gauge.
                nCurProgressCount--;
                if (nCurProgressCount <= 0)
                {
                    PgProgressItemOptionValue[0].value = SelectedItem.GetOptionGauge(0);
                }
                else
                {
                    PgProgressItemOptionValue[0].value += 0.2f;
                }
                sb.AppendFormat("{0}%", Mathf.RoundToInt(PgProgressItemOptionValue[0].value * 100.0f));
                LbProgressItemOptionGauage[0].text = sb.ToString();
                sb.Length = 0;
                Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_normal_hammering");
                GmHammerHitEffect.SetActive(true);

                // After option 1's last hit, Stat2_Begin runs in the same call, so option 2 is
                // revealed without waiting; its first hit comes with the next notification.
                if (nCurProgressCount <= 0)
                {
                    eSmeltStep = EEffectSmeltStep.Stat2_Begin;
                    NotifyAnimSmeltProgress();
                }
            }
            break;
            case EEffectSmeltStep.Stat2_Begin:             //  두번째 옵션 강화 연출 시작
            {
                // Unlike Stat1_Begin, this stage starts no animation, counts no hit and plays no
                // sound.
                LbProgressItemOptionGauage[1].gameObject.SetActive(true);
                SpProgressItemOptionFrameImage[1].gameObject.SetActive(false);
                GmProgressUnknownMark[1].SetActive(false);

                eSmeltStep = EEffectSmeltStep.Stat2_Progress;
                nCurProgressCount = nStatProgressCount[1];
            }
            break;
            case EEffectSmeltStep.Stat2_Progress:
            {
                nCurProgressCount--;
                if (nCurProgressCount <= 0)
                {
                    PgProgressItemOptionValue[1].value = SelectedItem.GetOptionGauge(1);
                }
                else
                {
                    PgProgressItemOptionValue[1].value += 0.2f;
                }

                sb.AppendFormat("{0}%", Mathf.RoundToInt(PgProgressItemOptionValue[1].value * 100.0f));
                LbProgressItemOptionGauage[1].text = sb.ToString();
                sb.Length = 0;

                // Reaching Finish lets NotifyAnimSmeltEnd open the result; the last hit plays a
                // different sound from the earlier ones.
                if (nCurProgressCount <= 0)
                {
                    eSmeltStep = EEffectSmeltStep.Finish;
                     Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_end_hammering");
                }
                else
                {
                    Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_normal_hammering");
                }
                GmHammerHitEffect.SetActive(true);
            }
            break;
        }
    }

    /// <summary>
    /// Called when the result popup is confirmed. Advances the tutorial, puts the option rows back
    /// to unknown with the new item's texts, hides the gradation and closes the popup.
    /// </summary>
    public void		OnClickResultSmeltConfirm()             //  강화의 마지막 부분입니다.
    {
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		ResetSmeltUI();
        PnGradation.SetActive(false);
        Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.CloseWindow(true);
    }

    /// <summary>
    /// End notifications are ignored until both options are done, so an animation cycle that ends
    /// mid-sequence doesn't open the result early.
    /// </summary>
    public void		NotifyAnimSmeltEnd()                        //  강화 애니메이션(연출이 끝난 상황입니다.)
    {
        if (eSmeltStep == EEffectSmeltStep.Finish)
        {
            Hero3DViewer.instance.GetModel().animation.CrossFade("Idle");
            StartCoroutine(SmeltEffectFinished());
        }
    }

    /// <summary>
    /// Waits one second after the idle crossfade before unlocking the buttons and showing the
    /// result.
    /// </summary>
    private IEnumerator SmeltEffectFinished()            //  공유 대기 시간(그냥 살짝 기다렸다 보여주는 용도) - 뭔지 알정도로..
    {
        yield return new WaitForSeconds(1.0f);
        AckItemSmeltCompleted();
    }

    void AckItemSmeltCompleted()            //  강화가 완료되어 UI 업데이트를 합니다.
    {
        UIButton.DisableAll = false;
        IsRunItemSmelt = false;

        UpdateResultSmeltUI();
    }

    /// <summary>
    /// Shows the gradation panel with its center fill and opens the result popup for SelectedItem,
    /// whose reply goes to PopupMessageBox_ItemSmeltResult.
    /// </summary>
    void UpdateResultSmeltUI()              //  장비 상태를 업데이트 합니다...
    {
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		SpGradationBG.fillCenter = true;
        PnGradation.SetActive(true);
        Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.OpenWindow(this.gameObject, SelectedItem, PopupMessageBox_ItemSmeltResult);
    }

    void PopupMessageBox_ItemSmeltResult(bool bResult)
    {
        if (bResult)
        {
        }
    }

}
