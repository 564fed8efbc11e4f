/*
 * Fills a hero detail panel's name, level, enchant, class, medicine and icon from a ResCreature.
 * SetUnitResInfo is the short form that passes zero for every extra stat. SetToolTipOffsetX moves
 * the tooltip panel along X only and keeps its Y and Z.
 */
using UnityEngine;

public class HeroBookWindow : MonoBehaviour
{
	public ResCreature ResCreature;

	private float ToolTipOffsetX;

	private UILabel GetLabel(string Name)
	{
		return transform.FindChild("Panel/Panel_Center/" + Name).GetComponent<UILabel>();
	}

	public void SetToolTipOffsetX(float OffsetX)
	{
		ToolTipOffsetX = OffsetX;
		Transform tip = transform.FindChild("Panel/Panel_ToolTip");
		if (tip != null)
			tip.localPosition = new Vector3(ToolTipOffsetX, tip.localPosition.y, tip.localPosition.z);
	}

	public void SetUnitResInfo(ResCreature InRes, int Level)
	{
		SetUnitResInfoEx(InRes, Level, 0, 0, 0, 0, 0f, 0f, 0f, 0f, false);
	}

	public void SetUnitResInfoEx(ResCreature InRes, int Level, int TreeSkill, int TreeSkillRaid, int Skill1, int Skill2, float fEnchant, float MedicineUseAtk, float MedicineUseDef, float MedicineUseHp, bool b2ndTranscend)
	{
		ResCreature = InRes;
		// The field is overwritten even with null, but the labels then keep whatever they showed
		// before.
		if (InRes == null)
			return;
		// The name lookup gets 2 for a second transcend and 0 otherwise.
		GetLabel("LB_HeroName").text = InRes.GetHeroName(b2ndTranscend ? 2f : 0f);
		GetLabel("LB_HeroLevel").text = string.Format(Localization.Get("Level"), Level);
		// Enchant is cut to an int before formatting, e.g. 3.7 is shown as 3.
		GetLabel("LB_HeroEnchant").text = string.Format(Localization.Get("Enchant"), (int)fEnchant);
		GetLabel("LB_HeroClass").text = InRes.ClassName;
		// Prints the raw float counts in ATK / DEF / HP order, e.g. "5 / 0 / 10".
		GetLabel("LB_Medicine").text = string.Format("{0} / {1} / {2}", MedicineUseAtk, MedicineUseDef, MedicineUseHp);
		transform.FindChild("Panel/Panel_Center/SP_Hero").GetComponent<UISprite>().spriteName = InRes.IconName;
	}
}
