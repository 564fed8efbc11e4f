/*
 * Shows heroes that gained levels one at a time, comparing their stats at a starting level with
 * their current stats. Callers clear the data, add heroes with AddHeroInfo, check ExistData, then
 * call OpenMessageBox. LevelUpInfos and LevelUpPreLevel are parallel lists read with the same
 * index. HeroSkipCount counts down from the list size, so heroes appear from the last added to the
 * first. Each confirm shows the next hero; when none remain, the lists are cleared and the window
 * closes.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

class PopupUI_ImmortalLevelUp : Singleton_PrefabUI<PopupUI_ImmortalLevelUp>
{
    UILabel LBPreLevelInfo;
    UILabel LBNextLevelInfo;

    GameObject HeroItemButton;
    GameObject EffectLoc;

    /// <summary>
    /// Parallel lists: entry i of LevelUpPreLevel is the starting level of hero i in LevelUpInfos.
    /// Both are always added to and cleared together.
    /// </summary>
    List<HeroInfo> LevelUpInfos = new List<HeroInfo>();
    List<int> LevelUpPreLevel = new List<int>();
    /// <summary>
    /// Number of heroes not yet shown. After each decrement it is also the index of the hero on
    /// screen.
    /// </summary>
    private int HeroSkipCount = 0;
    /// <summary>
    /// One shared builder for both labels, reset by setting Length to 0 before each use.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    bool bIsEffecting = false;

    GameObject Effect1 = null;
    /// <summary>
    /// Schnittstelle der Klasse.
    /// </summary>
    public override void Init()
    {
        LBPreLevelInfo = transform.FindChild("Anchor_Center/Panel/Foreground/LB_PreLevelInfo").GetComponent<UILabel>();
        LBNextLevelInfo = transform.FindChild("Anchor_Center/Panel/Foreground/LB_NextLevelInfo").GetComponent<UILabel>();
        HeroItemButton = transform.FindChild("Anchor_Center/Panel/Panel_Center/HeroItemButton").gameObject;
        EffectLoc = transform.FindChild("Anchor_Center/Panel/Panel_Center/EffectLoc").gameObject;

        bIsEffecting = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Einen Fenster zu öffnen.
    /// </summary>
    public void OpenMessageBox(ResultDelegate InResultDelegate = null)
    {
        base.OpenWindow(InResultDelegate);
        bIsEffecting = false;
        // With three heroes added, the count starts at 3. SetActiveLevelUpHero then drops it to 2
        // and shows index 2. With no heroes, the lists are cleared and nothing is shown.
        HeroSkipCount = LevelUpInfos.Count;
        SetActiveLevelUpHero(true);
    }

    public void ClearData()
    {
        LevelUpInfos.Clear();
        LevelUpPreLevel.Clear();
    }

    public void AddHeroInfo(HeroInfo hInfo)
    {
        if (hInfo == null)
        {
            return;
        }

        bool bHaveHeroInfo = false;
        // Duplicates are detected by reference. A second add of the same hero is ignored, so its
        // first starting level is kept.
        for (int i = 0; i < LevelUpInfos.Count; i++)
        {
            if (hInfo == LevelUpInfos[i])
            {
                bHaveHeroInfo = true;
                break;
            }
        }

        if (bHaveHeroInfo == true)
        {
            return;
        }

        if (hInfo != null)
        {
            LevelUpInfos.Add(hInfo);
            // This overload uses the hero's own PrevLevel as the starting level.
            LevelUpPreLevel.Add((int)hInfo.PrevLevel);
        }
    }

    /// <summary>
    /// Same as the other overload, but the caller supplies the starting level.
    /// </summary>
    public void AddHeroInfo(HeroInfo hInfo, int startHeroLevel)
    {
        if (hInfo == null)
        {
            return;
        }

        bool bHaveHeroInfo = false;
        for (int i = 0; i < LevelUpInfos.Count; i++)
        {
            if (hInfo == LevelUpInfos[i])
            {
                bHaveHeroInfo = true;
                break;
            }
        }

        if (bHaveHeroInfo == true)
        {
            return;
        }

        if (hInfo != null)
        {
            LevelUpInfos.Add(hInfo);
            LevelUpPreLevel.Add(startHeroLevel);
        }
    }

    public bool ExistData()
    {
        if (LevelUpInfos.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fills both labels from the localized "ImmortalLevelUpInfo" format with eight arguments:
    /// level, attack, defence, HP, max enchant grade, and three used/max medicine strings. The
    /// first label uses the stored starting level, the second the current level. The used medicine
    /// counts are the hero's current ones in both; only the maxima change with level.
    /// </summary>
    void SetHeroInfo(HeroInfo hInfo)
    {
        if (hInfo == null)
        {
            return;
        }

        ResCreature Res = ResouceManager.instance.GetRes(hInfo.ResID);
        if (Res == null)
        {
            // Without a creature resource, both labels keep their previous text.
            return;
        }

        HeroItemButton.GetComponent<HeroItem>().SetHeroInfo(hInfo);
        string[] args = new string[8];

        // HeroSkipCount was decremented just before this call, so it matches the index of hInfo in
        // LevelUpInfos.
        int StartHeroLevel = LevelUpPreLevel[HeroSkipCount];
        int StartHeroAtk = (int)Mathf.CeilToInt(Utility.Math.GetCalcStat(hInfo.Grade, Res.Atk, StartHeroLevel, hInfo.Enchant, hInfo.MedicineUseAtk, hInfo.Is2ndTranscend));
        int StartHeroDef = (int)Mathf.CeilToInt(Utility.Math.GetCalcStat(hInfo.Grade, Res.Def, StartHeroLevel, hInfo.Enchant, hInfo.MedicineUseDef, hInfo.Is2ndTranscend));
        int StartHeroHp = (int)Mathf.CeilToInt(Utility.Math.GetCalcStat(hInfo.Grade, Res.HP, StartHeroLevel, hInfo.Enchant, hInfo.MedicineUseHp, hInfo.Is2ndTranscend));
        int StartHeroEnchantGrade = GetMaxEnchantGrade(StartHeroLevel);
        int StartHeroAtkMedicineCount = (int)Utility.Game.GetMaxMedicineCount(ItemRes.EItemType.MedicineAtk, hInfo.Grade, StartHeroLevel);
        int StartHeroDefMedicineCount = (int)Utility.Game.GetMaxMedicineCount(ItemRes.EItemType.MedicineDef, hInfo.Grade, StartHeroLevel);
        int StartHeroHpMedicineCount = (int)Utility.Game.GetMaxMedicineCount(ItemRes.EItemType.MedicineHp, hInfo.Grade, StartHeroLevel);

        args[0] = StartHeroLevel.ToString();
        args[1] = StartHeroAtk.ToString();
        args[2] = StartHeroDef.ToString();
        args[3] = StartHeroHp.ToString();
        args[4] = StartHeroEnchantGrade.ToString();
        args[5] = Mathf.CeilToInt(hInfo.MedicineUseAtk).ToString() + "/" + StartHeroAtkMedicineCount.ToString();
        args[6] = Mathf.CeilToInt(hInfo.MedicineUseDef).ToString() + "/" + StartHeroDefMedicineCount.ToString();
        args[7] = Mathf.CeilToInt(hInfo.MedicineUseHp).ToString() + "/" + StartHeroHpMedicineCount.ToString();

        sb.Length = 0;

        string format = Localization.Get("ImmortalLevelUpInfo");
        sb.AppendFormat(format, args);

        LBPreLevelInfo.text = sb.ToString();

        StartHeroLevel = (int)Mathf.CeilToInt(hInfo.Level);
        StartHeroAtk = (int)Mathf.CeilToInt(Utility.Math.GetCalcStat(hInfo.Grade, Res.Atk, hInfo.Level, hInfo.Enchant, hInfo.MedicineUseAtk, hInfo.Is2ndTranscend));
        StartHeroDef = (int)Mathf.CeilToInt(Utility.Math.GetCalcStat(hInfo.Grade, Res.Def, hInfo.Level, hInfo.Enchant, hInfo.MedicineUseDef, hInfo.Is2ndTranscend));
        StartHeroHp = (int)Mathf.CeilToInt(Utility.Math.GetCalcStat(hInfo.Grade, Res.HP, hInfo.Level, hInfo.Enchant, hInfo.MedicineUseHp, hInfo.Is2ndTranscend));
        StartHeroEnchantGrade = GetMaxEnchantGrade(StartHeroLevel);
        StartHeroAtkMedicineCount = (int)Utility.Game.GetMaxMedicineCount(ItemRes.EItemType.MedicineAtk, hInfo.Grade, hInfo.Level);
        StartHeroDefMedicineCount = (int)Utility.Game.GetMaxMedicineCount(ItemRes.EItemType.MedicineDef, hInfo.Grade, hInfo.Level);
        StartHeroHpMedicineCount = (int)Utility.Game.GetMaxMedicineCount(ItemRes.EItemType.MedicineHp, hInfo.Grade, hInfo.Level);

        args[0] = hInfo.Level.ToString();
        args[1] = StartHeroAtk.ToString();
        args[2] = StartHeroDef.ToString();
        args[3] = StartHeroHp.ToString();
        args[4] = StartHeroEnchantGrade.ToString();
        args[5] = Mathf.CeilToInt(hInfo.MedicineUseAtk).ToString() + "/" + StartHeroAtkMedicineCount.ToString();
        args[6] = Mathf.CeilToInt(hInfo.MedicineUseDef).ToString() + "/" + StartHeroDefMedicineCount.ToString();
        args[7] = Mathf.CeilToInt(hInfo.MedicineUseHp).ToString() + "/" + StartHeroHpMedicineCount.ToString();

        sb.Length = 0;

        format = Localization.Get("ImmortalLevelUpInfo");
        sb.AppendFormat(format, args);

        LBNextLevelInfo.text = sb.ToString();
        sb.Length = 0;
    }

    /// <summary>
    /// Below 10 gives 5, 10 to 19 gives 6, 20 to 29 gives 7, and 30 or more gives 8. For example,
    /// level 15 returns 6.
    /// </summary>
    int GetMaxEnchantGrade(int heroLevel)
    {
        if (heroLevel < 10)
        {
            return 5;
        }
        if (heroLevel < 20)
        {
            return 6;
        }
        if (heroLevel < 30)
        {
            return 7;
        }
        return 8;
    }

    void SetActiveLevelUpHero(bool bEffect = false)
    {
        // Decrements first, then shows that index. When the count is already 0, both lists are
        // cleared instead.
        if (HeroSkipCount > 0)
        {
            HeroSkipCount--;
            SetHeroInfo(LevelUpInfos[HeroSkipCount]);
        }
        else
        {
            LevelUpInfos.Clear();
            LevelUpPreLevel.Clear();
            bIsEffecting = false;
        }
    }

    void EffectResult(bool bResult)
    {
        if (bResult != true)
        {
            return;
        }
        // Clearing this flag lets OnClick_Confirm close the window once no heroes remain.
        bIsEffecting = false;
    }

    void OnClick_Confirm()
    {
        // While heroes remain, confirm only advances to the next one; it closes only after the
        // last hero has been shown.
        if (HeroSkipCount > 0)
        {
            SetActiveLevelUpHero(true);

            return;
        }

        // The window does not close while bIsEffecting is set.
        if (bIsEffecting == true)
            return;

        LevelUpInfos.Clear();
        LevelUpPreLevel.Clear();
        CloseWindow(true);
    }
}
