/*
 * Drives one hero slot in a party display. InitUI runs once: it caches child widgets found by
 * fixed path names, writes the slot caption and number, and hides the optional arrow and dead
 * overlay. SetHeroData then fills the icon, enchant, level and grade from a HeroInfo, or hides the
 * icon when given null. The arrow serves as the slot's selected state, and ActiveButton and
 * SetForeGroundDead toggle the arrow and overlay from outside. Clicks go to the parent object
 * through SendMessage, so the message names are the contract with the parent.
 */
using UnityEngine;

public class UIArenaPartyButton : MonoBehaviour
{
    /// <summary>
    /// Zero-based slot index, displayed to the player as index + 1.
    /// </summary>
    int SlotNum = 0;
    bool bActiveButton = false;
    GameObject ParentUI;
    GameObject Arrow;

    UISprite SpIcon;
    UILabel LbEnchant;
    UILabel LbLevel;
    UISprite SpGrade;
    HeroInfo hInfo;
    GameObject HeroDeckEffect;

    GameObject ForeGroundDead;

    public void InitUI(GameObject InParentUI, int InSlot)
    {
        ParentUI = InParentUI;
        SlotNum = InSlot;

        UILabel LbSlot = transform.FindChild("LbSlot").GetComponent<UILabel>();
        UISprite SpBGLine = transform.FindChild("SpBGLine").GetComponent<UISprite>();
        // Slots 0 to 4 use the main-party caption and higher slots use the sub-party caption; for
        // example, slot 5 formats ArenaPartySub with 6.
        if(SlotNum > 4)
        {
            LbSlot.text = string.Format(Localization.Get("ArenaPartySub"), SlotNum + 1);
        }
        else
        {
            LbSlot.text = string.Format(Localization.Get("ArenaPartyMain"), SlotNum + 1);
        }

        UILabel LbSlotNum = transform.FindChild("LbSlotNum").GetComponent<UILabel>();
        LbSlotNum.text = (SlotNum + 1).ToString();

        SpIcon = transform.FindChild("SpIcon").GetComponent<UISprite>();
        LbEnchant = SpIcon.transform.FindChild("LbEnchant").GetComponent<UILabel>();
        LbLevel = SpIcon.transform.FindChild("LbLevel").GetComponent<UILabel>();
        // The grade sprite, arrow, synergy effect and dead overlay are optional children. Each one
        // stays null when it is absent, and the later methods check for null before using it.
        if (null != SpIcon.transform.FindChild("SpGrade"))
        {
            SpGrade = SpIcon.transform.FindChild("SpGrade").GetComponent<UISprite>();
        }
        
        Transform Arr = transform.FindChild("Arrow");
        if (null != Arr)
        {
            Arrow = Arr.gameObject;
            Arrow.SetActive(false);
        }

        Transform HeroDeck = transform.FindChild("SpBGLine/EffSynergy");
        if(null != HeroDeck)
        {
            HeroDeckEffect = HeroDeck.gameObject;
        }

        Transform FGDead = transform.FindChild("SP_Foreground");
        if(null != FGDead)
        {
            ForeGroundDead = FGDead.gameObject;
            ForeGroundDead.SetActive(false);
        }
    }

    public void SetHeroData(HeroInfo hInInfo)
    {
        hInfo = hInInfo;
        if(null != hInfo)
        {
            SpIcon.gameObject.SetActive(true);
            ResCreature res = ResouceManager.instance.GetRes((int)hInfo.ResID);
            if(null != res)
            {
                SpIcon.spriteName = res.IconName;
            }
            LbEnchant.text = string.Format("+{0}", hInfo.Enchant);
            LbLevel.text = string.Format("LV{0}", hInfo.Level);

            if (null != SpGrade)
            {
                SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)hInfo.Grade, hInfo.Is2ndTranscend);
            }
        }
        else
        {
            SpIcon.gameObject.SetActive(false);
        }

        // The synergy effect follows the account's synergy result for this slot. It is
        // re-evaluated on every hero assignment, including a null hero.
        if (null != HeroDeckEffect)
        {
            if (Singleton<AccountInfo>.instance.GetHeroPartySynergy(4, SlotNum))
            {
                HeroDeckEffect.SetActive(true);
            }
            else
            {
                if (HeroDeckEffect.activeSelf)
                {
                    HeroDeckEffect.SetActive(false);
                }
            }
        }

        // Every new hero assignment clears the selection arrow.
        ActiveButton(false);
    }

    public HeroInfo GetHeroInfo()
    {
        return hInfo;
    }

    public void ActiveButton(bool bActive)
    {
        if (null == Arrow)
            return;


        // Returns early so SetActive is only called when the state actually changes.
        if (Arrow.activeSelf == bActive)
            return;

        Arrow.SetActive(bActive);
    }

    public void SetForeGroundDead(bool bDead)
    {
        if(null != ForeGroundDead)
        {
            if (ForeGroundDead.activeSelf == bDead)
                return;

            ForeGroundDead.SetActive(bDead);
        }
    }

    void OnClick()
    {
        if (UIButton.DisableAll)
            return;

        // A slot without an arrow has no selected state, so it ignores clicks.
        if (null == Arrow)
            return;

        // An unselected slot that holds a hero reports its HeroInfo. A selected slot reports its
        // slot index instead. An empty, unselected slot sends nothing.
        if (!Arrow.activeSelf && null != hInfo)
        {
            ParentUI.SendMessage("SelectArenaPartySlot", hInfo);
        }
        else if (Arrow.activeSelf)
        {
            ParentUI.SendMessage("SelectArenaParty", SlotNum);
        }
    }
}
