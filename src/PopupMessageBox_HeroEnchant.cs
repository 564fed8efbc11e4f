/*
 * Result popup for a hero enchant or a medicine use, showing the hero in a formation button; both
 * overloads open the base window with the callback, and closing reports true.
 */
using UnityEngine;

public class PopupMessageBox_HeroEnchant : Singleton_PrefabUI<PopupMessageBox_HeroEnchant>
{
	private FormationButton Hero;
	private UILabel LbTitle;
	private UILabel LbDesc;

	public override void Init()
	{
		Hero = transform.FindChild("Anchor_Center/Panel/Hero").GetComponent<FormationButton>();
		LbTitle = transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenWindow(HeroInfo InHero, bool bSuccess, int OldEnchant, int OldEnchantScore, ResultDelegate result = null)
	{
		base.OpenWindow(result);
		UIButton.DisableAll = false;	// the enchant screen locked the buttons for its gauge; the tutorial's result comes here without unlocking them
		Hero.SetHeroInfo(InHero);
		LbTitle.text = Localization.Get(bSuccess ? "HeroEnchantSuccess" : "HeroEnchantFail");
		// Old values come from the arguments and new ones from the hero as passed in, e.g. old 3
		// with Enchant 4 shows 3 then 4.
		LbDesc.text = string.Format(Localization.Get("HeroEnchantResult"), OldEnchant, InHero.Enchant, OldEnchantScore, InHero.EnchantScore);
	}

	public void OpenWindow(HeroInfo InHero, HeroInfo.EMedicineType InType, ResultDelegate result = null)
	{
		base.OpenWindow(result);
		Hero.SetHeroInfo(InHero);
		LbTitle.text = Localization.Get("MedicineUse");
		// ATK and DEF pick their own counters; any other medicine type falls to the HP pair.
		float value = InType == HeroInfo.EMedicineType.ATK ? InHero.MedicineUseAtk : InType == HeroInfo.EMedicineType.DEF ? InHero.MedicineUseDef : InHero.MedicineUseHp;
		float max = InType == HeroInfo.EMedicineType.ATK ? InHero.MaxMedicineUseAtk : InType == HeroInfo.EMedicineType.DEF ? InHero.MaxMedicineUseDef : InHero.MaxMedicineUseHp;
		// The text key is "MedicineUseResult" plus the type name, formatted with used and maximum
		// counts.
		LbDesc.text = string.Format(Localization.Get("MedicineUseResult" + InType.ToString()), value, max);
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
