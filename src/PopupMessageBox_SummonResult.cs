/*
 * Shows the hero obtained from a summon, with its 3D model, name, grade and the gem cost of
 * summoning again, and lets the player either re-summon or keep the hero. Both choices first ask
 * for confirmation in a PopupMessageBox, then send a WebProtocol_WeeklyDungeon request whose reply
 * arrives in AckReSummon or AckSummonComplete. OpenMessageBox stores the SummonPageUI that
 * AckReSummon notifies, and SetHero stores the grade that prices the re-summon, so both must be
 * called before the buttons are used. Clicks are ignored while bIsEffecting is set.
 */
using UnityEngine;

public class PopupMessageBox_SummonResult : Singleton_PrefabUI<PopupMessageBox_SummonResult> {
    private GameObject PnHero3dView;
    private UILabel LbGetHeroName;
    private UISprite SP_HeroGrade;
    private GameObject TextureHero;

    /// <summary>
    /// Grade of the shown hero; GetResummonGemNeeds is keyed by it for both the tip text and the
    /// gem check.
    /// </summary>
    private int iHeroGrade;

    private UILabel LbResummonTip;

    private bool bIsEffecting;

    /// <summary>
    /// Set in OpenMessageBox; AckReSummon calls SummonEffectStart on it after a successful
    /// re-summon.
    /// </summary>
    private SummonPageUI ParentUI;

    public override void Init() {
        var anchorPanel = transform.FindChild("Anchor_Center/ResultGet");
        PnHero3dView = anchorPanel.FindChild("PN_Hero3DView").gameObject;
        TextureHero = PnHero3dView.transform.FindChild("RenderTexture").gameObject;
        LbResummonTip = anchorPanel.FindChild("LB_GetMessage").GetComponent<UILabel>();

        LbGetHeroName = PnHero3dView.transform.FindChild("LB_HeroName").GetComponent<UILabel>();
        SP_HeroGrade = PnHero3dView.transform.FindChild("SP_HeroGrade").GetComponent<UISprite>();

        // The 3D view stays hidden until OpenMessageBox shows it.
        PnHero3dView.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// The back key closes the popup the same way as OnClose, with a positive result.
    /// </summary>
    public override void PressBackKey() {
        OnClose();
    }

    public void OpenMessageBox(SummonPageUI InParent, ResultDelegate result = null) {
        OpenWindow(result);

        ParentUI = InParent;

        PnHero3dView.SetActive(true);
        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_combat_heroget");
        Singleton<UIEffectManager>.instance.PlayLight();
    }

    public void OnClose() {
        if (bIsEffecting == true) {
            return;
        }

        CloseWindow(true);
    }

    private void EffectResult(bool bResult) {
        if (bResult == false) {
            return;
        }

        PnHero3dView.SetActive(true);
        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_combat_heroget");
        Singleton<UIEffectManager>.instance.PlayLight();
        bIsEffecting = false;
    }

    /// <summary>
    /// The model is requested regardless, but the name, grade sprite and tip are only updated when
    /// the creature resource exists.
    /// </summary>
    public void SetHero(int InHeroResId, int InHeroGrade) {
        iHeroGrade = InHeroGrade;

        TextureHero.SetActive(true);
        Hero3DViewer.instance.SetModel(InHeroResId, null, 7009, false, false);

        ResCreature resCreature = ResouceManager.instance.GetRes(InHeroResId);

        if (resCreature != null) {
            LbGetHeroName.text = resCreature.GetHeroName(0);
            SP_HeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(InHeroGrade, false);

            Utility.Game.stringBuilder.Length = 0;
            // The localized tip is a format string whose first placeholder receives the gem count
            // needed to re-summon at this grade.
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("NotifySameHeroNotSummon"), ResouceManager.instance.
                                                    GetResummonGemNeeds(this.iHeroGrade));
            LbResummonTip.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
    }

    /// <summary>
    /// 재소환
    /// </summary>
    public void OnClick_RetrySummon() {
        if (bIsEffecting == true) {
            return;
        }
        
        // Gem is held as a string in the account and parsed for the comparison; having fewer gems
        // than the re-summon price offers the recharge shop instead of the confirmation.
        if (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) 
			< ResouceManager.instance.GetResummonGemNeeds(iHeroGrade)) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
                MessageBoxType.MBT_Both, Localization.Get("NoticeCombineLowGem"),
                new Window.ResultDelegate(ErrorLowJewel),
                null, Localization.Get("RechargeShop"));

            return;
        }

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageReSummon"), ResouceManager.instance.
                                                GetResummonGemNeeds(this.iHeroGrade));
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
            Utility.Game.stringBuilder.ToString(),
            new Window.ResultDelegate(MessageBox_ReSummon));
        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// A positive answer to the low-gem prompt opens the recharge shop.
    /// </summary>
    private void ErrorLowJewel(bool bResult) {
        if (bResult == true) {
            Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(false);
        }
    }

    /// <summary>
    /// Only a confirmed re-summon sends the request; success and failure both arrive in
    /// AckReSummon.
    /// </summary>
    private void MessageBox_ReSummon(bool bResult) {
        if (bResult == true) {
            WebProtocol_WeeklyDungeon protocol =
                                (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(
                                    typeof(WebProtocol_WeeklyDungeon));

            if (protocol != null) {
                protocol.reqType = WebProtocol_WeeklyDungeon.ReqType.ReSummon;
                protocol.Request(AckReSummon, AckReSummon);
            }
        }
    }

    /// <summary>
    /// 소환완료
    /// </summary>
    public void OnClick_SummonComplete() {
        if (bIsEffecting == true) {
            return;
        }

        Utility.Game.stringBuilder.Length = 0;
        // The confirmation text names the hero using the label filled by SetHero.
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonHeroDecision"),
            LbGetHeroName.text);
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
            Utility.Game.stringBuilder.ToString(),
            new Window.ResultDelegate(MessageBox_SummonComplete));
        Utility.Game.stringBuilder.Length = 0;
    }

    private void MessageBox_SummonComplete(bool bResult) {
        if (bResult == true) {
            WebProtocol_WeeklyDungeon protocol =
                                (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(
                                    typeof(WebProtocol_WeeklyDungeon));

            if (protocol != null) {
                // bIsRequesting is cleared before the request is sent; AckReSummon's fallback path
                // also clears it before calling here.
                protocol.bIsRequesting = false;
                protocol.reqType = WebProtocol_WeeklyDungeon.ReqType.SummoComplete;
                protocol.Request(AckSummonComplete, AckSummonComplete);
            }
        }
    }

    /// <summary>
    /// 재소환 ACK
    /// </summary>
    /// <param name="iErrorCode"></param>
    private void AckReSummon(int iErrorCode) {
        bIsEffecting = false;

        // An error code of 0 hands control back to the parent's summon effect and closes with a
        // negative result; any other code is checked for NoReSummon.
        if (iErrorCode == 0) {
            // ParentUI의 카드 확인버튼 출력
            ParentUI.SummonEffectStart();

            CloseWindow(false);
        }
        else {
            WebProtocol_WeeklyDungeon protocol =
                                (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(
                                    typeof(WebProtocol_WeeklyDungeon));

            // When the server reports NoReSummon, the hero is kept by sending the summon-complete
            // request directly, without asking the player again; other failures leave the popup
            // open.
            if (protocol != null && protocol.reason == WebProtocol_WeeklyDungeon.FailedReason.NoReSummon) {
                protocol.bIsRequesting = false;
                MessageBox_SummonComplete(true);
            }
        }
    }

    /// <summary>
    /// 소환완료 ACK
    /// </summary>
    /// <param name="iErrorCode"></param>
    private void AckSummonComplete(int iErrorCode) {
        // The error code is not inspected; the popup closes through OnClose either way, unless
        // bIsEffecting is set.
        OnClose();
    }
}
