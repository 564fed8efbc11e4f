/*
 * Draws one row of a hero selection list: level and name, icon, grade frame, an experience bar
 * with a percentage, and a select button whose label and sprite follow the selected state. Awake
 * caches the child widgets and hides the optional penalty label and the selection overlay.
 * SetHeroInfo stores the UID, computes the bar and then fills the text and sprites through
 * UpdateDataOfHero. Clicks go to ParentUI as an OnClick_Hero message carrying this row's
 * GameObject.
 */
using UnityEngine;

public class HeroElement_Select : MonoBehaviour {

    //Member Variable
    public string UID;
    [HideInInspector]
    public bool bSelected = false;

    private UISprite SP_Button;
    private UILabel  Label_Button;
    private UILabel Label_HeroInfo;
    private UISprite Hero_Icon;
    private UILabel Label_RemainTime;
    private UISprite SP_HeroItemGrade;
    private UISprite ExpGauge;
    private UILabel ExpPercent;
    
    private GameObject SP_Selected;

    public GameObject ParentUI;

    GameObject go_HeroPenalty;

    //Private UnityEngine Function
    void Awake() {
        SP_Button = transform.FindChild("Button/Background").GetComponent<UISprite>();
        Label_Button = transform.FindChild("Button/Label").GetComponent<UILabel>();
        Label_HeroInfo = transform.FindChild("Label_HeroInfo").GetComponent<UILabel>();
        Hero_Icon = transform.FindChild("SharedHeroIcon").GetComponent<UISprite>();
        SP_HeroItemGrade = transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();
        SP_Selected = transform.FindChild("SP_Selected").gameObject;

        ExpGauge = transform.FindChild("ExpGauge").GetComponent<UISprite>();
        ExpPercent = ExpGauge.transform.FindChild("Label_Percent").GetComponent<UILabel>();

        // LB_HeroPenalty is optional here, but SetHeroPenaltyInfo uses it without a check, so that
        // call needs the child to exist.
        Transform tempTransformPenalty = transform.FindChild("LB_HeroPenalty");
        if(null != tempTransformPenalty) {
            go_HeroPenalty = tempTransformPenalty.gameObject;
            go_HeroPenalty.SetActive(false);
        }

        SP_Selected.SetActive(false);

    }
        
    //Public Function
    public void SetHeroInfo(HeroInfo hInfo) {
        UID = hInfo.UID;

        // Progress is measured inside the current level: GetExp(level) is taken as the level's
        // starting total (0 at level 1) and GetExp(level + 1) as the next one. E.g. level 3 with
        // GetExp(3)=100, GetExp(4)=250 and Exp=175 gives 75 / 150 = 0.5, shown as "50.00%".
        float Exp_Chart = 0f;
        float Exp_Has = 0f;
        if (hInfo.Level > 1) {
            Exp_Chart = ResouceManager.instance.GetExp((int)hInfo.Level, hInfo.IsImmortalWarrior);
        }
        float Exp_Nessisary = ResouceManager.instance.GetExp((int)hInfo.Level + 1, hInfo.IsImmortalWarrior) - Exp_Chart;
        Exp_Has = Mathf.Max(0, hInfo.Exp - Exp_Chart);
        ExpGauge.fillAmount = Exp_Has / Exp_Nessisary;

        bool bMaxExp = false;
        // "MAX" replaces the percentage only when the level equals HERO_RELIC_LEVEL_MAX and the
        // bar is full; otherwise the fill is printed with two decimals.
        if ((int)hInfo.Level == Utility.Game.HERO_RELIC_LEVEL_MAX)
            bMaxExp = true;

        if (ExpGauge.fillAmount >= 1 && bMaxExp == true)
            ExpPercent.text = "MAX";
        else
            ExpPercent.text = string.Format("{0:F2}%", (ExpGauge.fillAmount * 100));

        UpdateDataOfHero(hInfo);
    }

    public void SetHeroPenaltyInfo(bool bPenalty) {
        if(bPenalty) {
            if(false == go_HeroPenalty.activeSelf) {
                go_HeroPenalty.SetActive(true);
            }
        }
        else {
            if(go_HeroPenalty.activeSelf) {
                go_HeroPenalty.SetActive(false);
            }
        }
    }

    public void OnClick_Hero() {
        if (ParentUI != null) {
            ParentUI.SendMessage("OnClick_Hero", this.gameObject);
        }
    }

    /// <summary>
    /// The button offers the opposite action, so a selected row reads "UnSelect" with the HeroTabOn
    /// sprite, and the overlay follows b.
    /// </summary>
    public void SelectFriend(bool b) {
        if (b == true) {
            Label_Button.text = Localization.Get("UnSelect");
            SP_Button.spriteName = "HeroTabOn";

            if(SP_Selected.activeSelf == false) {
                SP_Selected.SetActive(true);
            }
        }
        else {
            Label_Button.text = Localization.Get("Select");
            SP_Button.spriteName = "HeroTabOff";
            if (SP_Selected.activeSelf == true) {
                SP_Selected.SetActive(false);
            }
        }

        bSelected = b;

    }

    //Private MemberFunction
    
    void UpdateDataOfHero(HeroInfo hInfo) {

        ResCreature res = ResouceManager.instance.GetRes(hInfo.ResID);
        Label_HeroInfo.text = string.Format(Localization.Get("SharedHeroDisplay"), (int)hInfo.Level, res.GetHeroName(hInfo.Transcend));
        Hero_Icon.spriteName = res.IconName;
        SP_HeroItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)hInfo.Grade, hInfo.Is2ndTranscend);
    }

}
