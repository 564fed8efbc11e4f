/*
 * Shows one hero's details panel: stats with equipment bonuses, skill icons with tooltips,
 * equipped item and badge icons with tooltips, an experience gauge, and a 3D model shown through
 * the shared Hero3DViewer. InitUI must run first, because it finds every child widget by its path
 * under this transform. SetHeroInfo then stores the hero and its item dictionary, computes the
 * equipment bonuses, calls UpdateData to fill the widgets, and picks how the 3D model is shown.
 * The click handlers read the stored hero and dictionary to build skill or item tooltips. Press
 * and release on the model are passed to the viewer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Every widget field stays null until InitUI runs, so SetHeroInfo, UpdateData and the tooltip
/// methods all depend on InitUI having been called first.
/// </summary>
public class HeroViewWithItem : MonoBehaviour {

	/// <summary>
	/// Set once InitUI has found all widgets, so later calls to InitUI do nothing.
	/// </summary>
	bool bInitUI = false;
	/// <summary>
	/// Null until SetHeroInfo is given a hero; UpdateData and both tooltip methods return early
	/// while it is null.
	/// </summary>
	public HeroInfo heroInfo = null;

	/// <summary>
	/// Child object named "PassiveEffect" under the passive skill sprite, found in InitUI; turned
	/// on only for an immortal warrior whose two immortal skills both resolve.
	/// </summary>
	GameObject PassiveEffect = null;

	UISprite SP_HeroItemGrade = null;
	UILabel uiEnchant = null;
	UILabel uiType = null;

	UILabel uiAttack = null;
	UILabel uiDefence = null;
	UILabel uiHP = null;
	UILabel uiCritical = null;
	UILabel uiCriticalRate = null;
	UILabel uiAttackSpeed = null;

	UISprite uiRaceSkill    = null;
	UISprite uiPassiveSkill = null;
	UISprite uiTreeSkill    = null;

	UILabel uiLevel    = null;
	UILabel uiHeroName = null;

	UISprite uiEquipItemWeapon = null;
	UISprite WeaponGrade = null;

	UISprite uiEquipItemArmor = null;
	UISprite ArmorGrade = null;

	UISprite uiEquipItemAccessory = null;
	UISprite AccessoryGrade = null;

	UISprite uiEquipItemGuardianBadge = null;
	UISprite GuardianBadgeGrade = null;

	UISprite uiEquipItemChampionBadge = null;
	UISprite ChampionBadgeGrade = null;

	UISprite uiEquipItemMagicalpowersBadge = null;
	UISprite MagicalpowersBadgeGrade = null;

	UISprite uiEquipItemCureBadge = null;
	UISprite CureBadgeGrade = null;

	UISprite uiEquipItemHeavenBadge = null;
	UISprite HeavenBadgeGrade;

	UISprite uiEquipItemHellBadge = null;
	UISprite HellBadgeGrade;

	/// <summary>
	/// Three active skill icons, filled from the hero's skill slots 2, 3 and 4.
	/// </summary>
	UISprite[] uiActiveSkill = new UISprite[3];

	UISprite ExpGauge = null;
	UILabel ExpPercent = null;

	TooltipWithTitle ToolTip = null;

	/// <summary>
	/// Builder reused for tooltip text; each use clears it afterwards so the next tooltip starts
	/// empty.
	/// </summary>
	StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Items keyed by item UID string; the hero's equipped IDs are looked up here to draw icons and
	/// tooltips.
	/// </summary>
	Dictionary<string, Itemable> ItemDic = null;
	/// <summary>
	/// Equipment bonuses for attack, defence, HP, critical and speed, recomputed in SetHeroInfo and
	/// read by UpdateData.
	/// </summary>
	Equipments equipments = new Equipments();

	/// <summary>
	/// Clears the shared 3D viewer so a model left from an earlier screen is not shown while this
	/// panel starts up.
	/// </summary>
	public void Awake()
	{
		Hero3DViewer.instance.ResetHeroView();
	}
	/// <summary>
	/// Stores the hero and its item dictionary, then refreshes every widget and the 3D model;
	/// uiPassiveSkill must already be set by InitUI. A null hero is stored and nothing else
	/// happens.
	/// </summary>
	public void SetHeroInfo(HeroInfo hInfo , Dictionary<string, Itemable> InItemDic)
	{
		heroInfo = hInfo;
		if(null == heroInfo)
			return;

		// 불멸의 전사의 혼 기술 연출 보여주기.
		if (heroInfo.IsImmortalWarrior)
		{
			// For an immortal warrior the passive icon changes only when the effect object exists;
			// UpdateData repeats this choice without that condition.
			if(null != PassiveEffect)
			{
				ResSkill res_sk1 = ResouceManager.instance.GetResSkill((int)heroInfo.ImmortalSkillIndex1);
				ResSkill res_sk2 = ResouceManager.instance.GetResSkill((int)heroInfo.ImmortalSkillIndex2);
				if (null != res_sk1 && null != res_sk2)
				{
					uiPassiveSkill.spriteName = Utility.Game.DefaultHeroSkillIconName_LevelUP;
					PassiveEffect.SetActive(true);
				}
				else
				{
					uiPassiveSkill.spriteName = Utility.Game.DefaultHeroSkillIconName;
					PassiveEffect.SetActive(false);
				}
			}
		}
		else
		{
			uiPassiveSkill.spriteName = Utility.Game.DefaultHeroSkillIconName;
			if (null != PassiveEffect)
			{
				PassiveEffect.SetActive(false);
			}
		}

		// The dictionary must be stored before UpdateData, since UpdateItem looks up equipped IDs
		// in it.
		ItemDic = InItemDic;
		//장비 능력치 계산
		equipments.SetEquipInfoFromDic(hInfo, ItemDic);

		// Runs after the equipment bonuses are computed, because the stat labels show those
		// bonuses.
		UpdateData();

		// Transcendence takes priority over immortal warrior: a hero with Transcend of 1 or more
		// uses the transcend model call even if it is also an immortal warrior.
		if (hInfo.Transcend >= 1f)
		{
			Hero3DViewer.instance.SetModel(hInfo.ResID, hInfo, 7019, hInfo.Is2ndTranscend, false);
			// A Transcend of 2 or more keeps the transcend model and adds a bone effect on top.
			if (hInfo.Transcend >= 2f)
			{
				Hero3DViewer.instance.AttachBoneEffect(7031);
			}
		}
		else if (hInfo.IsImmortalWarrior)
		{
			// Only reached when Transcend is below 1.
			Hero3DViewer.instance.SetModel(hInfo.ResID, hInfo, 7037, false, false);
		}
		else
		{
			Hero3DViewer.instance.SetModel(hInfo.ResID, hInfo, 0);
		}
	}

	/// <summary>
	/// Fills every widget from heroInfo and its creature resource; returns without changes if
	/// either is missing. It can be called again to refresh the panel without rebuilding the model.
	/// </summary>
	public void UpdateData()
	{
		if(null == heroInfo)
			return;

		ResCreature res = ResouceManager.instance.GetRes(heroInfo.ResID);
		if(null == res)
			return;

		//EXP바 그림 ..
		if(null != ExpGauge)
		{
			// GetEXP adjusts both values by reference, so the current exp and the limit for this
			// level come back ready to divide.
			float heroExp = heroInfo.Exp;
			float LimitExp = 0.0f;//성장해야 하는 경험치

			Utility.Game.GetEXP((int)heroInfo.Level, heroInfo.IsImmortalWarrior, ref heroExp, ref LimitExp);

			// A hero at 250 of a 1000 limit gets 0.25, which shows below as "25.00%".
			ExpGauge.fillAmount = heroExp / LimitExp;

			bool isMaxLv = false;
			if((int)heroInfo.Level >= Utility.Game.HERO_RELIC_LEVEL_MAX)
			{
				isMaxLv = true;
			}

			// "MAX" needs both a full gauge and the level cap; a full gauge below the cap still
			// shows the percent.
			if(ExpGauge.fillAmount >= 1.0f && isMaxLv)
			{
				ExpPercent.text = "MAX";
			}
			else
			{
				// The static builder is shared, so it is cleared both before and after use.
				Utility.Game.stringBuilder.Length = 0;
				Utility.Game.stringBuilder.AppendFormat("{0:F2}%",ExpGauge.fillAmount * 100f);
				ExpPercent.text = Utility.Game.stringBuilder.ToString();
				Utility.Game.stringBuilder.Length = 0;
			}
		}

		// Grade frame sprite; the second transcend flag selects a different frame set.
		SP_HeroItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)heroInfo.Grade, heroInfo.Is2ndTranscend);

		//종족
		uiType.text = res.ClassName;
		//연마단계
		if(uiEnchant != null)	uiEnchant.text = string.Format(Localization.Get("Enchant"), heroInfo.Enchant);

		//장비에 따라 보정도니 능력치 보여주기..
		float BaseStat = 0f;

		// Grade is passed minus one; level, enchant, medicine and transcend flags all feed the
		// base stat, and the same call is repeated for defence and HP with their own inputs.
		BaseStat = Utility.Math.GetCalcStat(res.Grade-1.0f , res.Atk , heroInfo.Level ,heroInfo.Enchant, heroInfo.MedicineUseAtk, heroInfo.Is2ndTranscend);
		string format =  Localization.Get("AddItemStatText");

		// With a bonus the localized format shows base and bonus together, both rounded up, so
		// 123.2 and 10.4 become 124 and 11; without one, only the rounded base is shown.
		if(equipments.AtkLevel > 0)
		{
			uiAttack.text = string.Format( format, Mathf.CeilToInt(BaseStat), Mathf.CeilToInt(equipments.AtkLevel));
		}
		else
		{
			uiAttack.text = Mathf.CeilToInt(BaseStat).ToString("G");
		}

		BaseStat = Utility.Math.GetCalcStat(res.Grade-1.0f , res.Def , heroInfo.Level ,heroInfo.Enchant, heroInfo.MedicineUseDef, heroInfo.Is2ndTranscend);
		if(equipments.DefLevel > 0)
		{
			uiDefence.text = string.Format( format, Mathf.CeilToInt(BaseStat), Mathf.CeilToInt(equipments.DefLevel));
		}
		else
		{
			uiDefence.text = Mathf.CeilToInt(BaseStat).ToString("G");
		}

		BaseStat = Utility.Math.GetCalcStat(res.Grade-1.0f , res.HP ,  heroInfo.Level,heroInfo.Enchant, heroInfo.MedicineUseHp, heroInfo.Is2ndTranscend);
		if(equipments.HP > 0)
		{
			uiHP.text = string.Format( format , Mathf.CeilToInt(BaseStat), Mathf.CeilToInt( equipments.HP));
		}
		else
		{
			uiHP.text = Mathf.CeilToInt(BaseStat).ToString("G");
		}

		//-- UI추가 요구사항..2014-04-09일 
		//치명타 배율
		BaseStat = res.CritcalMultiple * 100;
		// The multiplier is shown times 100, so 1.5 becomes 150, and the equipment bonus is scaled
		// the same way.
		if(equipments.Critical > 0)
		{
			uiCritical.text = string.Format( format, Mathf.CeilToInt(BaseStat), Mathf.CeilToInt(equipments.Critical * 100));
		}
		else
		{
			uiCritical.text = Mathf.CeilToInt(BaseStat).ToString("G");
		}

		float criticalRate = res.CriticalRate;
		//-- UI추가 요구사항..2014-04-09
		//치명타 확률
		if(equipments.CriticalRate > 0)
		{
			// The equipment rate is divided by 10 before it is shown, so 50 is passed in as 5.
			uiCriticalRate.text = string.Format(Localization.Get("PercentAddItemStatText"), res.CriticalRate, equipments.CriticalRate /10f);
		}
		else
		{
			// "P1" turns a fraction such as 0.15 into a percent with one decimal place.
			uiCriticalRate.text = string.Format("{0:P1}" ,criticalRate );
		}

		//-- UI추가 요구사항..2014-04-09
		//영웅의 공격속도
		BaseStat = res.AtkSpd; 
		if(equipments.AtkSpeed > 0)
		{
			uiAttackSpeed.text = string.Format(Localization.Get("FloatAddItemStatText"),  res.AtkSpd,  equipments.AtkSpeed);
		}
		else
		{
			uiAttackSpeed.text = string.Format("{0:0.0}" ,res.AtkSpd);
		}

		ResSkill skill = null;
		skill = null;
		int id = 0;
		// Normal heroes show or hide the passive icon by whether skill slot 0 resolves; immortal
		// warriors keep it visible and switch its sprite and effect instead.
		if (!heroInfo.IsImmortalWarrior)
		{
			id = res.GetSkill(0);
			if(id > 0)
			{
				skill = ResouceManager.instance.GetResSkill(id);
			}
			if(skill != null)
			{
				if(!uiPassiveSkill.gameObject.activeSelf)
				{
					uiPassiveSkill.gameObject.SetActive(true);
				}
			}
			else
			{
				if(uiPassiveSkill.gameObject.activeSelf)
				{
					uiPassiveSkill.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// Both immortal skills must resolve for the upgraded icon and the effect; if either is
			// missing, the default icon is used.
			ResSkill res_sk1 = ResouceManager.instance.GetResSkill((int)heroInfo.ImmortalSkillIndex1);
			ResSkill res_sk2 = ResouceManager.instance.GetResSkill((int)heroInfo.ImmortalSkillIndex2);
			if (null != res_sk1 && null != res_sk2)
			{
				uiPassiveSkill.spriteName = Utility.Game.DefaultHeroSkillIconName_LevelUP;
				if (null != PassiveEffect)
				{
					PassiveEffect.SetActive(true);
				}
			}
			else
			{
				uiPassiveSkill.spriteName = Utility.Game.DefaultHeroSkillIconName;
				if (null != PassiveEffect)
				{
					PassiveEffect.SetActive(false);
				}
			}
		}


		skill = null;
		// Only the racial icon's visibility changes here; its sprite was set once in InitUI.
		id = res.GetSkill(1);
		if(id > 0)
		{
			skill = ResouceManager.instance.GetResSkill(id);
		}
		if(skill != null)
		{
			if(!uiRaceSkill.gameObject.activeSelf)
			{
				uiRaceSkill.gameObject.SetActive(true);
			}
		}
		else
		{
			if(uiRaceSkill.gameObject.activeSelf)
			{
				uiRaceSkill.gameObject.SetActive(false);
			}
		}


		// Loop index i reads skill slot i+2, so the three active icons use slots 2 to 4; a slot
		// without a skill is hidden.
		for(int i = 0 ; i < 3 ; i++)
		{
			skill = null;
			id = res.GetSkill(i+2);
			if(id > 0)
			{
				skill = ResouceManager.instance.GetResSkill(id);
			}

			if(skill != null)
			{
				uiActiveSkill[i].spriteName = skill.IconName;
				if(!uiActiveSkill[i].gameObject.activeSelf)
				{
					uiActiveSkill[i].gameObject.SetActive(true);
				}
			}
			else
			{
				if(uiActiveSkill[i].gameObject.activeSelf)
				{
					uiActiveSkill[i].gameObject.SetActive(false);
				}
			}
		}

		
		// The displayed name depends on the transcend value.
		uiLevel.text = string.Format(Localization.Get("Level"), (int)heroInfo.Level);
		uiHeroName.text = res.GetHeroName(heroInfo.Transcend);
		
		// Weapon, armor and accessory are always refreshed; the badge rows are refreshed only when
		// their content is open, matching what InitUI hid.
		UpdateItem(heroInfo.WeaponID, uiEquipItemWeapon, WeaponGrade , null);
		UpdateItem(heroInfo.ArmorID, uiEquipItemArmor, ArmorGrade , null);
		UpdateItem(heroInfo.AccessoryID, uiEquipItemAccessory, AccessoryGrade , null);

		if (Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_Badge))
		{
			UpdateItem(heroInfo.GuardianBadgeID, uiEquipItemGuardianBadge, GuardianBadgeGrade , null);
			UpdateItem(heroInfo.ChampionBadgeID, uiEquipItemChampionBadge, ChampionBadgeGrade, null);
			UpdateItem(heroInfo.MagicalpowersBadgeID, uiEquipItemMagicalpowersBadge, MagicalpowersBadgeGrade, null);
			UpdateItem(heroInfo.CureBadgeID, uiEquipItemCureBadge, CureBadgeGrade, null);
		}

		// Heaven and hell badges depend on the time attack content rather than the badge content.
		if (Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_TimeAttack))
		{
			UpdateItem(heroInfo.HeavenBadgeID, uiEquipItemHeavenBadge, HeavenBadgeGrade, null);
			UpdateItem(heroInfo.HellBadgeID, uiEquipItemHellBadge, HellBadgeGrade, null);
		}
	}

	/// <summary>
	/// Shows or hides one equipped item's icon and grade frame. An empty or null UID hides the
	/// icon. A UID not in ItemDic leaves it visible with whatever sprites it already had. ItemDic
	/// must have been set by SetHeroInfo.
	/// </summary>
	void UpdateItem(string InItemUID, UISprite uiEquipItemImg, UISprite uiItemGrade, UISprite uEventMark = null)
	{
		if (!string.IsNullOrEmpty(InItemUID))
		{
			if (!uiEquipItemImg.gameObject.activeSelf)
			{
				uiEquipItemImg.gameObject.SetActive(true);
			}

			Itemable x_Item = null;
			if (ItemDic.ContainsKey(InItemUID))
			{
				x_Item = ItemDic[InItemUID];
			}
			// The item resource supplies the icon, and the item's grade and transcend flag choose
			// the frame sprite.
			if (null != x_Item)
			{
				ItemRes res = ResouceManager.instance.GetResItem(x_Item.GetResID());
				uiEquipItemImg.spriteName = res.ItemIconName;
				uiItemGrade.spriteName = Utility.Game.GetSpNameGradeBG(x_Item.GetGrade(), x_Item.IsTranscend());
				if (null != uEventMark)
				{
					Utility.Game.UpdateSpEventMarkIcon(x_Item.GetResID(), ref uEventMark);
				}
			}
		}
		else
		{
			// Hiding the icon object also hides its grade frame, which InitUI finds as a child of
			// the icon.
			if (uiEquipItemImg.gameObject.activeSelf)
			{
				uiEquipItemImg.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Finds every widget by fixed child paths under this transform and sets default icons; a
	/// missing path for most of them throws. Only the enchant label and the exp gauge are optional.
	/// </summary>
	public void InitUI()
	{
		if (bInitUI)
			return;

		//영웅 구별..
		SP_HeroItemGrade = transform.FindChild("Left/HeroStat_Value/SP_HeroItemGrade").GetComponent<UISprite>();

		//체력, 공격력, 방어력
		//상세정보 UI
		Transform tempTransform;

		tempTransform = transform.FindChild("Left/HeroStat_Value/Label_Value_2");
		if(tempTransform != null)
		{
			uiEnchant = tempTransform.GetComponent<UILabel>();
		}
		uiType = transform.FindChild("Left/HeroStat_Value/Label_Value_3").GetComponent<UILabel>();
		
		uiAttack = transform.FindChild("Left/HeroStat_Value/Label_Value_4").GetComponent<UILabel>();
		uiDefence = transform.FindChild("Left/HeroStat_Value/Label_Value_5").GetComponent<UILabel>();
		uiHP = transform.FindChild("Left/HeroStat_Value/Label_Value_6").GetComponent<UILabel>();
		uiCritical = transform.FindChild("Left/HeroStat_Value/Label_Value_7").GetComponent<UILabel>();
		uiCriticalRate = transform.FindChild("Left/HeroStat_Value/Label_Value_8").GetComponent<UILabel>();
		uiAttackSpeed = transform.FindChild("Left/HeroStat_Value/Label_Value_9").GetComponent<UILabel>();
		
		
		uiRaceSkill = transform.FindChild("Left/Skill/RaceSkill").GetComponent<UISprite>();
		// The racial and tree skill sprites get their default icons once here; UpdateData never
		// changes them.
		uiRaceSkill.spriteName = Utility.Game.DefaultRacialSkillIconName;

		uiPassiveSkill = transform.FindChild("Left/Skill/PassiveSkill").GetComponent<UISprite>();
		uiActiveSkill[0] = transform.FindChild("Left/Skill/ActiveSkill1").GetComponent<UISprite>();
		uiActiveSkill[1] = transform.FindChild("Left/Skill/ActiveSkill2").GetComponent<UISprite>();
		uiActiveSkill[2] = transform.FindChild("Left/Skill/ActiveSkill3").GetComponent<UISprite>();

		// The passive effect is a child of the passive skill sprite, not of this panel's root.
		PassiveEffect = uiPassiveSkill.transform.FindChild("PassiveEffect").gameObject;

		uiTreeSkill = transform.FindChild("Left/Skill/TreeSkill").GetComponent<UISprite>();
		uiTreeSkill.spriteName = Utility.Game.DefaultRelicSkillIconName;
		
		uiLevel = transform.FindChild("Panel_Center/Label_Level").GetComponent<UILabel>();
		uiHeroName = transform.FindChild("Panel_Center/Label_HeroName").GetComponent<UILabel>();

		uiEquipItemWeapon = transform.FindChild("Panel_Center/Icon_Weapon/Icon").GetComponent<UISprite>();
		WeaponGrade = uiEquipItemWeapon.transform.FindChild("IconGrade").GetComponent<UISprite>();

		uiEquipItemArmor = transform.FindChild("Panel_Center/Icon_Armor/Icon").GetComponent<UISprite>();
		ArmorGrade = uiEquipItemArmor.transform.FindChild("IconGrade").GetComponent<UISprite>();

		uiEquipItemAccessory = transform.FindChild("Panel_Center/Icon_Accessory/Icon").GetComponent<UISprite>();
		AccessoryGrade = uiEquipItemAccessory.transform.FindChild("IconGrade").GetComponent<UISprite>();

		uiEquipItemGuardianBadge = transform.FindChild("Panel_Center/Icon_GuardianBadge/Icon").GetComponent<UISprite>();
		GuardianBadgeGrade = uiEquipItemGuardianBadge.transform.FindChild("IconGrade").GetComponent<UISprite>();

		uiEquipItemChampionBadge = transform.FindChild("Panel_Center/Icon_ChampionBadge/Icon").GetComponent<UISprite>();
		ChampionBadgeGrade = uiEquipItemChampionBadge.transform.FindChild("IconGrade").GetComponent<UISprite>();

		uiEquipItemMagicalpowersBadge = transform.FindChild("Panel_Center/Icon_MagicalpowersBadge/Icon").GetComponent<UISprite>();
		MagicalpowersBadgeGrade = uiEquipItemMagicalpowersBadge.transform.FindChild("IconGrade").GetComponent<UISprite>();

		uiEquipItemCureBadge = transform.FindChild("Panel_Center/Icon_CureBadge/Icon").GetComponent<UISprite>();
		CureBadgeGrade = uiEquipItemCureBadge.transform.FindChild("IconGrade").GetComponent<UISprite>();

		// When badges are closed, the slot containers, icons and frames are all turned off;
		// UpdateItem will not turn them on again, because UpdateData skips those slots.
		if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_Badge))
		{
			transform.FindChild("Panel_Center/Icon_GuardianBadge").gameObject.SetActive(false);
			uiEquipItemGuardianBadge.gameObject.SetActive(false);
			GuardianBadgeGrade.gameObject.SetActive(false);

			transform.FindChild("Panel_Center/Icon_ChampionBadge").gameObject.SetActive(false);
			uiEquipItemChampionBadge.gameObject.SetActive(false);
			ChampionBadgeGrade.gameObject.SetActive(false);

			transform.FindChild("Panel_Center/Icon_MagicalpowersBadge").gameObject.SetActive(false);
			uiEquipItemMagicalpowersBadge.gameObject.SetActive(false);
			MagicalpowersBadgeGrade.gameObject.SetActive(false);

			transform.FindChild("Panel_Center/Icon_CureBadge").gameObject.SetActive(false);
			uiEquipItemCureBadge.gameObject.SetActive(false);
			CureBadgeGrade.gameObject.SetActive(false);
		}

		uiEquipItemHeavenBadge = transform.FindChild("Panel_Center/Icon_HeavenBadge/Icon").GetComponent<UISprite>();
		HeavenBadgeGrade = uiEquipItemHeavenBadge.transform.FindChild("IconGrade").GetComponent<UISprite>();

		uiEquipItemHellBadge = transform.FindChild("Panel_Center/Icon_HellBadge/Icon").GetComponent<UISprite>();
		HellBadgeGrade = uiEquipItemHellBadge.transform.FindChild("IconGrade").GetComponent<UISprite>();

		if (!Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_TimeAttack))
		{
			transform.FindChild("Panel_Center/Icon_HeavenBadge").gameObject.SetActive(false);
			uiEquipItemHeavenBadge.gameObject.SetActive(false);
			HeavenBadgeGrade.gameObject.SetActive(false);

			transform.FindChild("Panel_Center/Icon_HellBadge").gameObject.SetActive(false);
			uiEquipItemHellBadge.gameObject.SetActive(false);
			HellBadgeGrade.gameObject.SetActive(false);
		}

		//Exp
		Transform tExpTransform = transform.FindChild("Panel_Center/ExpGauge");
		// Panels without an exp gauge leave ExpGauge null, and UpdateData then skips the exp
		// display.
		if (null != tExpTransform)
		{
			ExpGauge = tExpTransform.GetComponent<UISprite>();
			ExpPercent = tExpTransform.FindChild("Label_Percent").GetComponent<UILabel>();
		}

		// One tooltip object is shared by every skill and item slot and is moved under whichever
		// slot was clicked.
		ToolTip = transform.FindChild("Panel_ToolTip").GetComponent<TooltipWithTitle>();
		bInitUI = true;
	}

	//스킬 정보보기
	void ShowSkillTooltip(int SkillSlot)
	{
		// Builds and shows a tooltip for a skill slot: 0 passive, 1 racial, 2 to 4 active, 101
		// tree. Slot 0 of an immortal warrior and slot 101 can show two skills; others show one.
		if(null == heroInfo)
			return;

		int skillIndex = 0;
		int skillIndex2 = 0;

		// An immortal warrior's passive tooltip lists both immortal skills instead of slot 0 from
		// the resource.
		if (SkillSlot == 0 && heroInfo.IsImmortalWarrior)
		{
			skillIndex = (int)heroInfo.ImmortalSkillIndex1;
			skillIndex2 = (int)heroInfo.ImmortalSkillIndex2;
		}
		else if (SkillSlot == 101)
		{
			skillIndex = (int)heroInfo.TreeSkillIndex;
			skillIndex2 = (int)heroInfo.TreeSkillIndex_Raid;
		}
		else
		{
			// All other slots read the skill ID from the creature resource at the same index
			// UpdateData used.
			ResCreature res = ResouceManager.instance.GetRes(heroInfo.ResID);
			skillIndex = res.GetSkill(SkillSlot);
		}

		string desc = string.Empty;
		string title = string.Empty;

		string desc2 = string.Empty;
		string title2 = string.Empty;

		bool isInfo = false;

		// Zero or negative IDs, and IDs with no skill resource, add nothing; if neither skill adds
		// text, no tooltip is shown.
		if(skillIndex > 0)
		{
			ResSkill skill = ResouceManager.instance.GetResSkill(skillIndex);

			if(null != skill)
			{
				// The title uses a localized format with the skill name and cooldown.
				sb.AppendFormat(Localization.Get("TooltipTitleSkill"), skill.Name, skill.CoolTime);
				title = sb.ToString();
				sb.Length = 0;

				desc = skill.Desc;
				isInfo = true;
			}
		}

		if (skillIndex2 > 0)
		{
			ResSkill skill = ResouceManager.instance.GetResSkill(skillIndex2);

			if (null != skill)
			{
				sb.AppendFormat(Localization.Get("TooltipTitleSkill"), skill.Name, skill.CoolTime);
				title2 = sb.ToString();
				sb.Length = 0;

				desc2 = skill.Desc;
				isInfo = true;
			}
		}

		//설명이 없다면 return;
		if(!isInfo)
			return;

		// The switch maps each slot number back to the sprite that was clicked; an unknown slot
		// leaves it null and no tooltip is shown.
		Vector3 tooltipPos = Vector3.zero;

		UISprite tSkill = null;

		switch(SkillSlot)
		{
		case 0://Passive
			tSkill = uiPassiveSkill;
			break;
		case 1://Racial
			tSkill = uiRaceSkill;
			break;
		case 2:
			tSkill = uiActiveSkill[0];
			break;
		case 3:
			tSkill = uiActiveSkill[1];
			break;
		case 4:
			tSkill = uiActiveSkill[2];
			break;
		case 101:
			tSkill = uiTreeSkill;
			break;
		}

		if(null == tSkill)
			return;

		// Places the tooltip half the sprite's height above the sprite's pivot.
		tooltipPos.y = tSkill.height / 2;

		// Reparenting under the clicked sprite makes the tooltip follow it; rotation and scale are
		// reset so it doesn't take on the parent's transform.
		ToolTip.gameObject.transform.parent = tSkill.gameObject.transform;
		ToolTip.gameObject.transform.localPosition = tooltipPos;
		ToolTip.gameObject.transform.localRotation = Quaternion.identity;
		ToolTip.gameObject.transform.localScale = Vector3.one;
		
		// Passes both title and description pairs; the second pair stays empty for single-skill
		// slots.
		ToolTip.ShowTooltip2(title , desc, title2, desc2, 3.0f, 4.0f);
	}

	/// <summary>
	/// The click handlers only pass a slot number; the numbers must match the switch cases in
	/// ShowSkillTooltip and ShowItemTooltip.
	/// </summary>
	public void OnClick_PassiveSkill()
	{
		ShowSkillTooltip(0);
	}

	public void OnClick_RaceSkill()
	{
		ShowSkillTooltip(1);
	}

	public void OnClick_ActiveSkill1()
	{
		ShowSkillTooltip(2);
	}
	public void OnClick_ActiveSkill2()
	{
		ShowSkillTooltip(3);
	}
	public void OnClick_ActiveSkill3()
	{
		ShowSkillTooltip(4);
	}

	/// <summary>
	/// Item slots run 0 to 8 in the same order as the switch in ShowItemTooltip.
	/// </summary>
	public void OnClick_EquippedWeapon()
	{
		ShowItemTooltip(0);
	}
	public void OnClick_EquippedArmor()
	{
		ShowItemTooltip(1);
	}
	public void OnClick_EquippedAccessory()
	{
		ShowItemTooltip(2);
	}
	public void OnClick_GuardianBadge()
	{
		ShowItemTooltip(3);
	}
	public void OnClick_ChampionBadge()
	{
		ShowItemTooltip(4);
	}
	public void OnClick_MagicalpowersBadge()
	{
		ShowItemTooltip(5);
	}
	public void OnClick_CureBadge()
	{
		ShowItemTooltip(6);
	}
	public void OnClick_HeavenBadge()
	{
		ShowItemTooltip(7);
	}
	public void OnClick_HellBadge()
	{
		ShowItemTooltip(8);
	}

	public void OnClick_TreeSkill()
	{
		ShowSkillTooltip(101);
	}

	/// <summary>
	/// Builds an item tooltip for slot 0 to 8. It returns with nothing shown when the slot number
	/// is unknown or the equipped ID is not in ItemDic.
	/// </summary>
	void ShowItemTooltip(int iSlot)
	{
		if(null == heroInfo)
			return;
		
		Vector3 tooltipPos = Vector3.zero;
		
		UISprite OnClickItem = null;
		Itemable item = null;

		switch(iSlot)
		{
		case 0://Weapon
			OnClickItem = uiEquipItemWeapon;
			if (ItemDic.ContainsKey(heroInfo.WeaponID))
			{
				item = ItemDic[heroInfo.WeaponID];
			}
			break;
		case 1://Armor
			OnClickItem = uiEquipItemArmor;
			if (ItemDic.ContainsKey(heroInfo.ArmorID))
			{
				item = ItemDic[heroInfo.ArmorID];
			}
			break;
		case 2://Accessory
			OnClickItem = uiEquipItemAccessory;
			if (ItemDic.ContainsKey(heroInfo.AccessoryID))
			{
				item = ItemDic[heroInfo.AccessoryID];
			}
			break;
		case 3://GuardianBadge
			OnClickItem = uiEquipItemGuardianBadge;
			if (ItemDic.ContainsKey(heroInfo.GuardianBadgeID))
			{
				item = ItemDic[heroInfo.GuardianBadgeID];
			}
			break;
		case 4://ChampionBadge
			OnClickItem = uiEquipItemChampionBadge;
			if (ItemDic.ContainsKey(heroInfo.ChampionBadgeID))
			{
				item = ItemDic[heroInfo.ChampionBadgeID];
			}
			break;
		case 5://MagicalpowersBadge
			OnClickItem = uiEquipItemMagicalpowersBadge;
			if (ItemDic.ContainsKey(heroInfo.MagicalpowersBadgeID))
			{
				item = ItemDic[heroInfo.MagicalpowersBadgeID];
			}
			break;
		case 6://CureBadge
			OnClickItem = uiEquipItemCureBadge;
			if (ItemDic.ContainsKey(heroInfo.CureBadgeID))
			{
				item = ItemDic[heroInfo.CureBadgeID];
			}
			break;
		case 7://HeavenBadge
			OnClickItem = uiEquipItemHeavenBadge;
			if (ItemDic.ContainsKey(heroInfo.HeavenBadgeID))
			{
				item = ItemDic[heroInfo.HeavenBadgeID];
			}
			break;
		case 8://HellBadge
			OnClickItem = uiEquipItemHellBadge;
			if (ItemDic.ContainsKey(heroInfo.HellBadgeID))
			{
				item = ItemDic[heroInfo.HellBadgeID];
			}
			break;
		}

		if(null == OnClickItem)
			return;
		
		if(null == item)
			return;

		// The item resource gives the display name used in the title.
		ItemRes res = ResouceManager.instance.GetResItem(item.GetResID());
		
		Utility.Game.stringBuilder.Length = 0;
		// Heaven and hell badges use a title format without the grade; every other item shows its
		// grade and name.
		if(item.GetEquipSlot() == Itemable.EEquipSlot.HeavenBadge || item.GetEquipSlot() == Itemable.EEquipSlot.HellBadge)
		{
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("TooltipEquipmentItemSpecial"), res.ItemName);
		}
		else
		{
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("TooltipEquipmentItem"), item.GetGrade(), res.ItemName);
		}
		
		string title = Utility.Game.stringBuilder.ToString();
		
		string optionName = string.Empty;
		string optionValue = string.Empty;
		int optionNameSize = 0;

		// Equipment and badge options are written one line each with color tags, aligned by
		// padding after the option name.
		if (item.GetType() == Itemable.EItemType.Equipment)
		{
			EquipmentInfo tItem = item as EquipmentInfo;

			sb.Length = 0;
			for (int i = 0; i < tItem.OptionList.Count; i++)
			{
				optionName = Utility.Game.GetOptionName(tItem.OptionList[i].Option_TypeForDisplay);
				optionValue = tItem.GetValueText(i);
				optionNameSize = optionName.Length;

				// For equipment, the first two option lines are white and later lines light green.
				if (i <= 1)
				{
					//기본 속성 1,2줄은 무조건 하얀색으로
					sb.Append("[FFFFFF]");
				}
				else
				{
					// 3줄부터는 흐린 초록색
					sb.Append("[7FFF00]");
				}
				// The name is padded to 15 characters: a 4-letter name gets 11 spaces, and a name
				// of 15 or more gets none.
				sb.Append(optionName);
				// 옵션명 최대 8글자 + 공백 7
				for (int optNameIdx = 0; optNameIdx < 15 - optionNameSize; optNameIdx++)
				{
					sb.Append(" "); // 옵션명 줄맞춤용 공백.
				}
				// No newline after the last option, so the text ends without a blank line.
				sb.Append(optionValue);
				// 마지막줄에는 줄바꿈을 하지 않는다.
				if ((i + 1) != tItem.OptionCount)
					sb.Append("\n");
			}
		}
		else
		{
			BadgeInfo tItem = item as BadgeInfo;

			// The badge branch casts to BadgeInfo and iterates OptionCount.
			for (int i = 0; i < tItem.OptionCount; ++i)
			{
				ItemOptionInfo optionInfo = tItem.OptionList[i];
				optionName = Utility.Game.GetOptionName(optionInfo.Option_TypeForDisplay);
				optionValue = tItem.GetValueText(i);

				ResOptionSkill resOptionSkillRes = ResouceManager.instance.GetOptionSkill(optionInfo.Option_TypeForDisplay);

				optionNameSize = optionName.Length;
				// Options whose option skill resource is rare get a yellow name; all others,
				// including those without a resource, get a white name.
				if (null != resOptionSkillRes && resOptionSkillRes.opType == ResOptionSkill.eOptionGrade.Rare)
				{
					sb.Append("[FFFF00]");
				}
				else
				{
					sb.Append("[FFFFFF]");
				}
				sb.Append(optionName);

				// 옵션명 최대 8글자 + 공백 7
				for (int optNameIdx = 0; optNameIdx < 15 - optionNameSize; ++optNameIdx)
				{
					sb.Append(" "); // 옵션명 줄맞춤용 공백.
				}
				// The value is always white, whatever color the name had.
				sb.Append("[FFFFFF]");
				sb.Append(optionValue);
				// 마지막줄에는 줄바꿈을 하지 않는다.
				if ((i + 1) != tItem.OptionCount)
					sb.Append("\n");
			}
		}
		// The option text is taken out and the shared builder cleared before the tooltip is
		// positioned.
		string tooltip2 = sb.ToString();
		sb.Length = 0;
		
		// Placed and reparented the same way as the skill tooltip.
		tooltipPos.y = OnClickItem.height/2;

		ToolTip.gameObject.transform.parent = OnClickItem.gameObject.transform;
		ToolTip.gameObject.transform.localPosition = tooltipPos;
		ToolTip.gameObject.transform.localRotation = Quaternion.identity;
		ToolTip.gameObject.transform.localScale = Vector3.one;
		
		ToolTip.ShowTooltip(title , tooltip2, 3.0f, 4.0f);
		
		// Clears the static builder used for the title so the next user starts empty.
		Utility.Game.stringBuilder.Length = 0;
	}

	/// <summary>
	/// Press and release on the 3D view are forwarded to the shared viewer, which handles the
	/// interaction.
	/// </summary>
	public void OnPress_Hero3DView()
	{
		Hero3DViewer.instance.Pressed();
	}

	public void OnRelease_Hero3DView()
	{
		Hero3DViewer.instance.Released();
	}
}
