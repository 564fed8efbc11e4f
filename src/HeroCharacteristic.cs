/*
 * Shows one hero and that hero's active skill in a selectable panel, and reports clicks to a
 * configurable receiver. Init caches the child widgets, binds a HeroItemElement to the HeroInfo
 * child and clears the panel with SetData(null); Awake, OnEnable and Start each call Init while
 * bInit is false. SetData shows or hides the hero part through SetHeroInfo and fills the skill
 * labels from resource tables.
 */
using UnityEngine;

public class HeroCharacteristic : MonoBehaviour {

    HeroItemElement heroItem = new HeroItemElement();
    GameObject goHeroInfo;
    GameObject goCharacteristic;
    UILabel LBSkillDec;
    UILabel LBSkillName;

    HeroInfo TargetHero;

    GameObject goSelected;

    public GameObject Target;
    public string FunctionName;

    /// <summary>
    /// Becomes true once Init has cached its widgets; SetData does nothing while it is false.
    /// </summary>
    bool bInit;

    void Awake() {
        if (bInit == false)
            Init();
    }

    void OnEnable() {
        if (bInit == false)
            Init();
    }

    void Start() {
        if(bInit == false)
            Init();
    }

    void Update() {

    }

    public void Init() {

        goHeroInfo = this.gameObject.transform.Find("TranscendMaterial/HeroInfo").gameObject;

        goCharacteristic = this.gameObject.transform.Find("TranscendMaterial/LB_Characteristic1").gameObject;
        LBSkillDec = goCharacteristic.transform.FindChild("LB_SkillDec").GetComponent<UILabel>();
        LBSkillName = goCharacteristic.transform.FindChild("LB_SkillName").GetComponent<UILabel>();

        goSelected = this.gameObject.transform.Find("SP_Selected").gameObject;
        goSelected.SetActive(false);

        heroItem.Init(goHeroInfo);

        // Must be set before the SetData(null) below, because SetData returns at once while bInit
        // is false.
        bInit = true;

        SetData(null);
    }
    
    //Public Function
    public void SetData(HeroInfo hInfo) {
        if (bInit == false)
            return;

        //hero info
        SetHeroInfo(hInfo);

        //skill
        if (hInfo != null) {
            ResCreature res = ResouceManager.instance.GetRes(hInfo.ResID);
            int myActiveSkill = 0;

            if (res != null) {
                // Slot 0 of the creature's skill list is shown; a missing resource or a skill ID
                // of 0 leaves both skill labels with their previous text.
                myActiveSkill = res.GetSkill(0);
            }
            if (myActiveSkill > 0) {
                ResSkill skillInfo = ResouceManager.instance.GetResSkill(myActiveSkill);

                // A non-empty TransformSkillID replaces the skill once with the parsed ID, e.g.
                // "1204" shows skill 1204 instead; int.Parse throws on text that is not a number.
                if (!string.IsNullOrEmpty(skillInfo.TransformSkillID)) {
                    myActiveSkill = int.Parse(skillInfo.TransformSkillID);
                    skillInfo = ResouceManager.instance.GetResSkill(myActiveSkill);
                }

                // The string builder is shared through Utility.Game, so it is emptied before
                // formatting and again after its text is read.
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("TooltipTitleSkill"), skillInfo.Name, skillInfo.CoolTime.ToString());

                LBSkillName.text = Utility.Game.stringBuilder.ToString(); 
                Utility.Game.stringBuilder.Length = 0;

                LBSkillDec.text = skillInfo.Desc;
            }
        }
        else {
            LBSkillName.text = string.Empty;
            LBSkillDec.text = string.Empty;
        }
    }

    public void SetHeroInfo(HeroInfo hInfo) {
        if (hInfo != null) {
            if (goHeroInfo.activeSelf == false)
                goHeroInfo.SetActive(true);

            heroItem.SetHeroInfo(hInfo);
        }
        else {
            if (goHeroInfo.activeSelf == true)
                goHeroInfo.SetActive(false);
        }
    }

    /// <summary>
    /// SetHeroInfo(null) only hides the panel and leaves the element's stored hero in place, so
    /// after SetData(null) this still returns the last non-null hero.
    /// </summary>
    public HeroInfo GetHeroInfo() {
        if (heroItem == null)
            return null;

        return heroItem.heroInfo;
    }

    public void SelectItem(bool bSelected) {
        if (goSelected == null)
            return;

        if (goSelected.activeSelf == bSelected)
            return;

        goSelected.SetActive(bSelected);

    }

    public void OnClick() {
        if (UIButton.DisableAll)
            return;

        OnClick_HeroItem();
    }

    public void OnClick_HeroItem() {
        SelectItem(true);
        if (Target != null && FunctionName != null) {
            Target.SendMessage(FunctionName, this.gameObject);
        }
    }    
}
