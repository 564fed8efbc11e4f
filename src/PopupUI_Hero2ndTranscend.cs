/*
 * Runs the confirm popup for a hero's second transcendence. OpenWindow puts the target and
 * material heroes into their slots. The confirm handler blocks every button and sends a web
 * request carrying both heroes' UIDs. On a zero error code, a coroutine spins and shrinks the
 * material's info panel, then plays a moving effect from the material slot to the target slot.
 * When that effect succeeds, the panel is hidden if the target now reports second transcendence,
 * and after a short sound delay input is unblocked and the game returns to the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ein fenster des Heldentranszendenz.
/// </summary>
public class PopupUI_Hero2ndTranscend : Singleton_PrefabUI<PopupUI_Hero2ndTranscend>
{
	/// <summary>
	/// The heroes shown in the two slots; the request reads both UIDs. CloseWindow resets both to
	/// null.
	/// </summary>
	private HeroInfo TargetHeroInfo = null;
    private HeroInfo ConsumeHeroInfo = null;

    private GameObject GmHeroTrancend = null;

    private GameObject GmTargetHero = null;
    private GameObject GmConsumeHero = null;

    private GameObject GmTargetHeroInfo = null;
    private GameObject GmConsumeHeroInfo = null;

    private Transform EffParent = null;
    /// <summary>
    /// Local positions of the material and target slots, captured once in Init, used as start and
    /// end points of the moving effect.
    /// </summary>
    private Vector3 vEffFromPos;
    private Vector3 vEffToPos;

    /// <summary>
    /// True from a successful ack until WaitReturnLobby finishes; while set, confirm and cancel
    /// clicks are ignored.
    /// </summary>
    private bool bIsEffect = false;

    /// <summary>
    /// Schnittstelle der Klasse.
    /// </summary>
    public override void Init()
	{
        GmHeroTrancend = base.gameObject.transform.FindChild("Anchor_Center/Popup_TranscendCofirm").gameObject;

        GmTargetHero = GmHeroTrancend.transform.FindChild("Panel/CharGroup/TranscendHero").gameObject;
        GmConsumeHero = GmHeroTrancend.transform.FindChild("Panel/CharGroup/TranscendMaterial").gameObject;

        GmTargetHeroInfo = GmTargetHero.transform.FindChild("HeroInfo").gameObject;
        GmConsumeHeroInfo = GmConsumeHero.transform.FindChild("HeroInfo").gameObject;

        EffParent = GmHeroTrancend.transform.FindChild("Panel/CharGroup");

        vEffFromPos = GmConsumeHero.transform.localPosition;
        vEffToPos = GmTargetHero.transform.localPosition;

        // The popup stays hidden until OpenWindow is called.
        gameObject.SetActive(false);
	}

    public override void PressBackKey()
    {
        OnClick_Transcend2ndCancel();
    }

    /// <summary>
    /// Einen Fenster zu öffnen.
    /// </summary>
    public void OpenWindow(HeroInfo InTargetInfo, HeroInfo InConsumeInfo, ResultDelegate InResultDelegate = null)
    {
        base.OpenWindow(InResultDelegate);

        if (InTargetInfo != null)
        {
            // The slots and fields are only filled when the target has at least one transcend;
            // otherwise they keep whatever they held before.
            if (InTargetInfo.Transcend >= 1)
            {
                GmTargetHero.GetComponent<FormationButton>().SetHeroInfo(InTargetInfo);
                TargetHeroInfo = InTargetInfo;

                if (InConsumeInfo != null)
                {
                    GmConsumeHero.GetComponent<FormationButton>().SetHeroInfo(InConsumeInfo);
                    ConsumeHeroInfo = InConsumeInfo;
                }
            }

            bIsEffect = false;

            if (GmHeroTrancend.activeSelf == false)
            {
                GmHeroTrancend.SetActive(true);
            }
        }

        // EffectEnchant spins and shrinks this panel to zero, so its scale and rotation are
        // restored on every open.
        GmConsumeHeroInfo.transform.localScale = Vector3.one;
        GmConsumeHeroInfo.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Schließe das Fenster.
    /// </summary>
    public override void CloseWindow(bool bConfirm = true)
    {
        TargetHeroInfo = null;
        ConsumeHeroInfo = null;

        base.CloseWindow(bConfirm);
    }

    public void OnClick_Transcend2ndReq()
    {
        if (bIsEffect == true)
            return;

        // TargetHeroInfo and ConsumeHeroInfo are dereferenced here, so OpenWindow must have set
        // them; buttons stay disabled until the ack arrives.
        if (TargetHeroInfo.Transcend >= 1)
        {
            // 전체 버튼 막음
            UIButton.DisableAll = true;

            WebProtocol_HeroTranscend2nd web = (WebProtocol_HeroTranscend2nd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroTranscend2nd));
            if (web != null)
            {
                web.heroUID = TargetHeroInfo.UID;
                web.materialHeroUID = ConsumeHeroInfo.UID;

                // The same handler serves both outcomes; Ack_HeroTranscend2nd tells them apart by
                // the error code.
                web.Request(Ack_HeroTranscend2nd, Ack_HeroTranscend2nd);
            }
        }
    }

    public void OnClick_Transcend2ndCancel()
    {
        if (bIsEffect == true)
            return;

        UIButton.DisableAll = false;

        CloseWindow(false);
    }

    void Ack_HeroTranscend2nd(int iErrorCode)
    {
        // Zero means success: buttons stay blocked and the animation starts. Any other code
        // re-enables input and leaves the popup open.
        if (iErrorCode == 0)
        {
            bIsEffect = true;
            // 전체 버튼 막음
            UIButton.DisableAll = true;

            StartCoroutine(EffectEnchant());
        }
        else
        {
            bIsEffect = false;
            UIButton.DisableAll = false;
        }
    }

    /// <summary>
    /// Every 0.03 s the panel is rotated and its scale lerped from 1 toward 0 over 0.5 s, so at t =
    /// 0.25 it is at 0.5. Once t passes 0.5, the scale is forced to zero and effect 7014 starts,
    /// with EffectResult as its callback.
    /// </summary>
    IEnumerator EffectEnchant()
    {
        float AnimRotateValue = 2f;
        float ScaleTime = 0.5f;

        Vector3 ScaleFrom = new Vector3(1f, 1f, 1f);
        Vector3 ScaleTo = new Vector3(0f, 0f, 0f);

        float StartTime = Time.time;
        while (true)
        {
            float t = Time.time - StartTime;

            if (t > ScaleTime)
            {
                GmConsumeHeroInfo.transform.localScale = ScaleTo;

                Singleton<UIEffectManager>.instance.PlayMoveCallBack(7014, EffParent, vEffFromPos, vEffToPos, 0.07f, 2.0f, EffectResult);
                Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchant");

                yield break;
            }

            // Each step rotates by 2 × 0.1 = 0.2 around this popup's forward axis.
            GmConsumeHeroInfo.transform.RotateAround(this.transform.forward, AnimRotateValue * 0.1f);
            GmConsumeHeroInfo.transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t/ScaleTime);

            yield return new WaitForSeconds(0.03f);
        }
    }

    void EffectResult(bool bResult)
    {
        // The rest runs only when the effect reports success.
        if (bResult == false)
            return;

        Singleton<UIEffectManager>.instance.DisableEffect(7014);

        if (GmHeroTrancend.activeSelf == true)
        {
            if (TargetHeroInfo != null)
            {
                // The confirm panel is hidden only when the target hero now reports
                // Is2ndTranscend.
                if (TargetHeroInfo.Is2ndTranscend == true)
                {
                    GmHeroTrancend.SetActive(false);
                }
            }
        }

        StartCoroutine(WaitReturnLobby());
    }

    /// <summary>
    /// Plays the sound and waits 0.5 s. bIsEffect and the global button block are only cleared
    /// after that, just before returning to the lobby.
    /// </summary>
    IEnumerator WaitReturnLobby()
    {
        Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_achievement");
        yield return new WaitForSeconds(0.5f);

        bIsEffect = false;
        // 전체 버튼 해제
        UIButton.DisableAll = false;

        Utility.Game.ReturnToLobby();
    }
}
