/*
 * Wraps a hero slot button by building a HeroItemElement over this GameObject on first access. It
 * toggles named child markers for penalty, arrow, selection and the death overlay.
 */
using UnityEngine;

public class FormationButton : MonoBehaviour
{
	private HeroItemElement hInfoElement;

	private HeroItemElement Element
	{
		get
		{
			if (hInfoElement == null)
			{
				hInfoElement = new HeroItemElement();
				hInfoElement.Init(gameObject);
			}
			return hInfoElement;
		}
	}

	private void SetChildActive(string Path, bool bActive)
	{
		// Missing children are ignored, and SetActive runs only when the state actually changes.
		Transform tr = transform.FindChild(Path);
		if (tr != null && tr.gameObject.activeSelf != bActive)
			tr.gameObject.SetActive(bActive);
	}

	public void SetHeroInfo(HeroInfo hi)
	{
		Element.SetHeroInfo(hi);
		// Assigning a hero always clears the death overlay.
		ActiveDied(false);
	}

	public HeroInfo GetHeroInfo()
	{
		return Element.heroInfo;
	}

	public void SetEnchantValue(int Enchant)
	{
		Element.LB_Enchant.text = string.Format(Localization.Get("Enchant"), Enchant);
	}

	public void SetHeroPenaltyInfo(bool bPenalty)
	{
		SetChildActive("SP_Penalty", bPenalty);
	}

	public void SetActiveArrow(bool bActive)
	{
		SetChildActive("Arrow", bActive);
	}

	public void SetActiveSelect(bool bActive)
	{
		SetChildActive("SP_HeroItemSelect", bActive);
	}

	public void ActiveDied(bool bDied)
	{
		SetChildActive("SP_Forground", bDied);
	}
}
