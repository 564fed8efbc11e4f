/*
 * Runs a tutorial-only version of the experience-swap screen, sitting beside the regular
 * HeroChangeExpUI component and removing itself on close. OpenUI binds the widgets, fills the list
 * with a single dummy material hero, and shows the hero held by HeroWindow as the target. Picking
 * the cell sets ConsumeHero; the swap button asks for confirmation, fills the "before" columns,
 * sends a tutorial-progress request, plays an eight-second effect, then swaps the two heroes'
 * levels to fill the "after" columns. The bIsEffecting flag and UIButton.DisableAll block input
 * during that run, and PopupUI_Tutorial2.ProcessStep is called at each stage so the tutorial
 * advances in step with the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroChangeExpUI_Tut : MainUIParent
{
    /// <summary>
    /// TargetHero comes from HeroWindow in OpenUI. ConsumeHero stays null until a list cell is
    /// picked, and OnClick_ChangeExp refuses to proceed while it is null.
    /// </summary>
    private HeroInfo TargetHero, ConsumeHero;
    private Transform RootPanel;
    private GameObject PnResult; //결과창
    /// <summary>
    /// Cached widgets for the two result columns, found once in OpenUI. ClickChangeExp writes the
    /// old stats and OpenResult writes the new ones. Because these are struct fields, their members
    /// are assigned in place.
    /// </summary>
    private SHeroResultInfo TargetResult, ConsumeResult; //결과창 히어로 정보

    private GameObject EffectObject;
    /// <summary>
    /// True from a confirmed swap until the effect coroutine ends or the server replies with an
    /// error. While it is set, cell clicks and the swap button are ignored.
    /// </summary>
    private bool bIsEffecting;

    public void OpenUI()
    {
        // Every later lookup is relative to this panel, so it must be found before InitHero, which
        // reads RootPanel.
        RootPanel = transform.FindChild("Anchor_Center/PnChangeExpMng");

        InitHero();

        FormationButton TargetHeroButton = RootPanel.FindChild("PnLeft/ChangeHero/Panel/TargettHero").GetComponent<FormationButton>();
        EffectObject = RootPanel.FindChild("PnLeft/ChangeHero/Panel/EffectObject").gameObject;
        EffectObject.SetActive(false);

        UIButton BtChangeExp = RootPanel.FindChild("PnLeft/BtChangeExp").GetComponent<UIButton>();
        // Retargets the button's first click delegate to this instance. The onClick list must
        // already hold at least one entry.
        BtChangeExp.onClick[0].target = this;

        PnResult = RootPanel.FindChild("PnResult").gameObject;
        
        // The result panel starts hidden and is only shown by OpenResult.
        if (PnResult.activeSelf)
            PnResult.SetActive(false);

        UIButton BtCloseResult = PnResult.transform.FindChild("BtClose").GetComponent<UIButton>();
        BtCloseResult.onClick[0].target = this;

        // Both result columns share the same child layout, so the same relative paths resolve the
        // icon, name, grade sprite and old/new stat containers.
        Transform TargetTemp = PnResult.transform.FindChild("TargetHero");
        TargetResult.SpHeroIcon = TargetTemp.FindChild("HeroView/RenderTexture").GetComponent<UISprite>();
        TargetResult.LbHeroName = TargetTemp.FindChild("HeroView/LB_HeroName").GetComponent<UILabel>();
        TargetResult.SpHeroGrade = TargetTemp.FindChild("HeroView/SP_HeroGrade").GetComponent<UISprite>();
        TargetResult.TrOldStat = TargetTemp.FindChild("OldState/HeroStat_Value");
        TargetResult.TrNewStat = TargetTemp.FindChild("NewState/HeroStat_Value");

        Transform ConsumeTemp = PnResult.transform.FindChild("ConsumeHero");
        ConsumeResult.SpHeroIcon = ConsumeTemp.FindChild("HeroView/RenderTexture").GetComponent<UISprite>();
        ConsumeResult.LbHeroName = ConsumeTemp.FindChild("HeroView/LB_HeroName").GetComponent<UILabel>();
        ConsumeResult.SpHeroGrade = ConsumeTemp.FindChild("HeroView/SP_HeroGrade").GetComponent<UISprite>();
        ConsumeResult.TrOldStat = ConsumeTemp.FindChild("OldState/HeroStat_Value");
        ConsumeResult.TrNewStat = ConsumeTemp.FindChild("NewState/HeroStat_Value");

        // The target is whatever hero HeroWindow currently holds. OpenResult later changes its
        // Level.
        TargetHero = Singleton_PrefabUI<HeroWindow>.instance.HeroInfo;

        if (TargetHeroButton != null)
            TargetHeroButton.SetHeroInfo(TargetHero);
        
        // Called with null, this returns at once, so no tutorial step is consumed here.
        SetConsumeHeroInfo(null);
        // Advances the tutorial once the screen is fully built.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
    }

    //UI 닫기
    public override void OnCloseUI()
    {
        // Advances the tutorial, hands control back to the regular HeroChangeExpUI on the same
        // object, and hides the object. Only then does it remove this tutorial component.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        HeroChangeExpUI OriginScript = this.gameObject.GetComponent<HeroChangeExpUI>();
        OriginScript.enabled = true;

        this.gameObject.SetActive(false);
        this.enabled = false;

        Destroy(this);
    }

    /// <summary>
    /// Per-column result widgets. TrOldStat and TrNewStat each hold Label_Value_0 to Label_Value_3,
    /// which show level, attack, defense and HP in that order.
    /// </summary>
    private struct SHeroResultInfo
    {
        public UISprite SpHeroIcon; //영웅 아이콘 썸네일
        public UILabel LbHeroName; //영웅이름
        public UISprite SpHeroGrade; //영웅 등급 sp
        public Transform TrOldStat; //이전 상태
        public Transform TrNewStat; //변경 후 상태
    };

    private void InitHero()
    {
        //기존 셀 제거
        UITable HeroTable = RootPanel.FindChild("PnRight/PnHeroList/HeroTable").GetComponent<UITable>();
        // Ensures the table ends up with exactly one cell. Existing cells are trimmed down to one,
        // or one is created if the table is empty.
        if (HeroTable.transform.childCount > 0)
        {
            // Runs childCount-1 times, each time destroying the current first child.
            // DestroyImmediate drops it from the hierarchy at once, so the next cell becomes index
            // 0. Example: with 4 cells, i runs 3, 2, 1, giving three removals and leaving one
            // cell.
            for (int i = HeroTable.transform.childCount - 1; i > 0; i--)
            {
                Transform tr = HeroTable.transform.GetChild(0);
                DestroyImmediate(tr.gameObject);
            }
        }
        else
        {
            // The prefab is loaded from Resources and parented with an identity local transform so
            // it sits correctly in the table. SelectItem false shows it as unselected.
            GameObject objHeroItem = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
            objHeroItem.transform.parent = HeroTable.transform;
            objHeroItem.transform.localPosition = Vector3.zero;
            objHeroItem.transform.localRotation = Quaternion.identity;
            objHeroItem.transform.localScale = Vector3.one;
            objHeroItem.SendMessage("SelectItem", false);
        }

        //튜토리얼용 더미 영웅 업데이트
        HeroTable.transform.GetChild(0).SendMessage("SetHeroInfo", Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeChangeExpConsumeDummy());
        //그리드 재정렬
        HeroTable.repositionNow = true;

        // 리스트의 모든 히어로 아이템에 리시버 설정
        HeroItem[] HeroList = this.gameObject.GetComponentsInChildren<HeroItem>();
        for (int i = 0; i < HeroList.Length; i++)
            HeroList[i].target = this.gameObject;
    }

    //셀 선택
    public void OnClick_HeroItem(GameObject Clicked)
    {
        // Ignored while the swap effect runs, so the material cannot change mid-sequence.
        if (Clicked == null)
            return;

        if (bIsEffecting)
            return;

        // Marks the clicked cell as selected. Nothing deselects other cells, since the tutorial
        // list holds a single cell.
        Clicked.SendMessage("SelectItem", true);
        SetConsumeHeroInfo(Clicked.GetComponent<HeroItem>().GetHeroInfo());
    }

    //소비 영웅 UI 셋
    private void SetConsumeHeroInfo(HeroInfo hInfo)
    {
        // Null means there is nothing to show, and it also skips the tutorial step below, so only
        // a real selection advances the tutorial.
        if (hInfo == null)
            return;

        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        FormationButton ConsumeHeroButton = RootPanel.FindChild("PnLeft/ChangeHero/Panel/ConsumeHero").GetComponent<FormationButton>();
        // Stored before the button update, so OnClick_ChangeExp sees the selection even when the
        // ConsumeHero button is not found.
        ConsumeHero = hInfo;

        if (ConsumeHeroButton != null)
            ConsumeHeroButton.SetHeroInfo(hInfo);
    }

    //환생치환 버튼 호출
    public void OnClick_ChangeExp()
    {
        // Blocks repeated presses while a swap is in progress.
        if (bIsEffecting)
            return;

        // Without a material, a single-button notice is shown and no tutorial step is taken.
        if (ConsumeHero == null)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        //확인 팝업
        string szMsgDesc = string.Format(Localization.Get("ExpChangePopupDesc"), ResouceManager.instance.GetRes(TargetHero.ResID).GetHeroName(TargetHero.Transcend), ResouceManager.instance.GetRes(ConsumeHero.ResID).GetHeroName(ConsumeHero.Transcend));
        // The message is built from both heroes' names at their transcend level. The tutorial
        // advances before the two-button box opens, and ClickChangeExp receives the user's choice.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, szMsgDesc, new ResultDelegate(ClickChangeExp), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

    }

    /// <summary>
    /// Acts only on confirmation. It fills the "before" stat columns from the current levels, locks
    /// input, and asks the server to record tutorial progress. Both the success and failure
    /// callbacks go to AckChangeExp. On cancel nothing happens and the screen stays usable.
    /// </summary>
    private void ClickChangeExp(bool bResult)
    {
        if (bResult)
        {
            //결과창 UI 셋
            ResCreature TempRes = ResouceManager.instance.GetRes(TargetHero.ResID);
            TargetResult.LbHeroName.text = TempRes.GetHeroName(TargetHero.Transcend);
            TargetResult.TrOldStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", TargetHero.Level);
            // Each stat comes from Utility.Math.GetCalcStat using Grade - 1, the base stat, level,
            // enchant, the matching medicine value and the second-transcend flag, then is rounded
            // up. For example, a result of 812.3 shows as 813.
            TargetResult.TrOldStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.Atk, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseAtk, TargetHero.Is2ndTranscend));
            TargetResult.TrOldStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.Def, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseDef, TargetHero.Is2ndTranscend));
            TargetResult.TrOldStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.HP, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseHp, TargetHero.Is2ndTranscend));

            // TempRes is reused for the material. The old columns must be filled here, before
            // OpenResult swaps the levels.
            TempRes = ResouceManager.instance.GetRes(ConsumeHero.ResID);
            ConsumeResult.LbHeroName.text = TempRes.GetHeroName(ConsumeHero.Transcend);
            ConsumeResult.TrOldStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", ConsumeHero.Level);
            ConsumeResult.TrOldStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.Atk, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.MedicineUseAtk, ConsumeHero.Is2ndTranscend));
            ConsumeResult.TrOldStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.Def, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.MedicineUseDef, ConsumeHero.Is2ndTranscend));
            ConsumeResult.TrOldStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.HP, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.MedicineUseHp, ConsumeHero.Is2ndTranscend));

            // Input is locked before the request, so nothing can be clicked while waiting for the
            // reply.
            UIButton.DisableAll = true;
            bIsEffecting = true;

            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

            //튜토리얼 진행 갱신 요청
            WebProtocol_TutorialUpdate Request = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
            Request.Request(AckChangeExp, AckChangeExp);
        }
    }

    /// <summary>
    /// Shared success and failure handler. Code 0 starts the effect; any other code only releases
    /// the input lock so the user can try again.
    /// </summary>
    private void AckChangeExp(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            StartCoroutine(WaitAniChangeExp());
        }
        else
        {
            UIButton.DisableAll = false;
            bIsEffecting = false;
        }
    }

    //치환 연출이 끝날때까지 기다리는 코루틴
    private IEnumerator WaitAniChangeExp()
    {
        UIButton.DisableAll = true;
        bIsEffecting = true;

        // Plays the sound and the first effect run, then waits 4 seconds of scaled game time.
        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_disassemble");
        EffectObject.SetActive(true);
        yield return new WaitForSeconds(4.0f);

        // The effect is switched off and on again for a second 4-second wait, so the sequence
        // lasts about 8 seconds before the result shows.
        if (EffectObject.activeSelf)
            EffectObject.SetActive(false);
        
        EffectObject.SetActive(true);
        yield return new WaitForSeconds(4.0f);

        // Input is unlocked before the result panel opens, so its close button responds.
        UIButton.DisableAll = false;
        bIsEffecting = false;
        EffectObject.SetActive(false);

        OpenResult();
    }

     //환생 치환 결과창 오픈
    private void OpenResult()
    {
        // Swaps the two levels through a temporary float. Example: target LV 10 and material LV 40
        // become 40 and 10, and the "after" columns below read the swapped values.
        float fTemp = TargetHero.Level;
        TargetHero.Level = ConsumeHero.Level;
        ConsumeHero.Level = fTemp;

        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        //결과창 UI 셋
        ResCreature TempRes = ResouceManager.instance.GetRes(TargetHero.ResID);
        TargetResult.SpHeroIcon.spriteName = TempRes.IconName;
        // The grade sprite depends on both the grade and the second-transcend flag.
        TargetResult.SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)TargetHero.Grade, TargetHero.Is2ndTranscend);

        TargetResult.TrNewStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", TargetHero.Level);
        TargetResult.TrNewStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.Atk, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseAtk, TargetHero.Is2ndTranscend));
        TargetResult.TrNewStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.Def, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseDef, TargetHero.Is2ndTranscend));
        TargetResult.TrNewStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.HP, TargetHero.Level, TargetHero.Enchant, TargetHero.MedicineUseHp, TargetHero.Is2ndTranscend));

        TempRes = ResouceManager.instance.GetRes(ConsumeHero.ResID);
        ConsumeResult.SpHeroIcon.spriteName = TempRes.IconName;
        ConsumeResult.SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)ConsumeHero.Grade, ConsumeHero.Is2ndTranscend);

        ConsumeResult.TrNewStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", ConsumeHero.Level);
        ConsumeResult.TrNewStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.Atk, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.MedicineUseAtk, ConsumeHero.Is2ndTranscend));
        ConsumeResult.TrNewStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.Def, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.MedicineUseDef, ConsumeHero.Is2ndTranscend));
        ConsumeResult.TrNewStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + (int)Mathf.Ceil(Utility.Math.GetCalcStat(TempRes.Grade - 1, TempRes.HP, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.MedicineUseHp, ConsumeHero.Is2ndTranscend));

        // A success sound and a light effect accompany the result panel.
        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
        Singleton<UIEffectManager>.instance.PlayLight();

        PnResult.SetActive(true);
    }

    //결과창 닫기
    public void OnCloseResultPopup()
    {
        // Advances the tutorial, hides the panel, then sends ReturnLobby to the object named
        // MainLobbyController.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        if(PnResult.activeSelf)
            PnResult.SetActive(false);

        GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
    }
}
