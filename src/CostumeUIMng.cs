using System.Collections.Generic;
using UnityEngine;

public class CostumeUIMng : MainUIParent
{
	private int TargetIndex;

	public void SetTargetInfo(int InTargetIndex)
	{
		TargetIndex = InTargetIndex;
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.currentDeckIndex, TargetIndex);
		transform.FindChild("Anchor_Center/Hero").GetComponent<FormationButton>().SetHeroInfo(hInfo);
		transform.FindChild("Anchor_Center/LB_Costume").GetComponent<UILabel>().text = hInfo != null ? hInfo.CostumeID.ToString() : string.Empty;
	}
}
