/*
 * Plain helper, not a component, that holds a hero slot's level, enchant and name labels and its
 * icon, class and grade sprites, and fills them from a HeroInfo. Init must run first, since every
 * widget field starts null; SetHeroInfo stores the hero and UpdateData renders it, clearing every
 * widget when it is null.
 */
using UnityEngine;

public class HeroItemElement {
    public HeroInfo heroInfo;

    public UILabel LB_Level;
    public UILabel LB_Enchant;
    public UILabel LB_Name;
    public UISprite SP_Hero;
    public UISprite SP_Class;
    public UISprite SP_HeroItemGrade;

    public void Init(GameObject parent) {
        LB_Level = parent.transform.FindChild("LB_HeroLevel").GetComponent<UILabel>();
        LB_Enchant = parent.transform.FindChild("LB_HeroEnchant").GetComponent<UILabel>();
        LB_Name = parent.transform.FindChild("LB_HeroName").GetComponent<UILabel>();
        SP_Hero = parent.transform.FindChild("SP_HeroItem").GetComponent<UISprite>();
        SP_Class = parent.transform.FindChild("SP_HeroClass").GetComponent<UISprite>();
        SP_HeroItemGrade = parent.transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();  
    }

    public void SetHeroInfo(HeroInfo hi) {
        heroInfo = hi;

        UpdateData();
    }

    public void UpdateData() {
        if (heroInfo != null) {
            // Level and Enchant are localized format strings that receive the whole-number value
            // as their only argument.
            LB_Level.text = string.Format(Localization.Get("Level"), (int)heroInfo.Level);
            LB_Enchant.text = string.Format(Localization.Get("Enchant"), (int)heroInfo.Enchant);

            ResCreature res = ResouceManager.instance.GetRes(heroInfo.ResID);

            // Heroes with RebirthCount above 0 get the NGUI color tag [FF0000] in front of their
            // name, which draws it in red.
            if(heroInfo.RebirthCount > 0) {
                LB_Name.text = string.Format("[FF0000]{0}", res.GetHeroName(heroInfo.Transcend));
            }
            else {
                LB_Name.text = res.GetHeroName(heroInfo.Transcend);
            }

            SP_Hero.spriteName = res.IconName;
            SP_Class.spriteName = Utility.Game.GetClassIconName(res.Class);

            int Grade = (int)heroInfo.Grade;

            SP_HeroItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(Grade, heroInfo.Is2ndTranscend);
        }
        else {
            LB_Level.text = string.Empty;
            LB_Enchant.text = string.Empty;
            LB_Name.text = string.Empty;
            
            SP_Hero.spriteName = string.Empty;
            SP_Class.spriteName = string.Empty;
            SP_HeroItemGrade.spriteName = string.Empty;
        }
    }

    /// <summary>
    /// SetLevel and SetEnchant change only the label; heroInfo is untouched, so the next UpdateData
    /// overwrites them.
    /// </summary>
    public void SetLevel(int Level) {
        LB_Level.text = string.Format(Localization.Get("Level"), Level);
    }

    public void SetEnchant(int Enchant) {
        LB_Enchant.text = string.Format(Localization.Get("Enchant"), Enchant);
    }
}
