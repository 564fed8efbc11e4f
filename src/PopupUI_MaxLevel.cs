/*
 * Max-level notice that steps through the static MasterHeros list from its end toward its start.
 * Each close removes the hero just shown and opens again for the new last entry, until the list is
 * empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_MaxLevel : Singleton_PrefabUI<PopupUI_MaxLevel>
{
	public static List<int> MasterHeros = new List<int>();

	private UILabel LbDesc;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/LB_Desc").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenWindow(string HeroName, ResultDelegate result, bool bImmortal)
	{
		base.OpenWindow(result);
		LbDesc.text = string.Format(Localization.Get(bImmortal ? "ImmortalMaxLevel" : "HeroMaxLevel"), HeroName);
	}

	public void OnClose()
	{
		if (MasterHeros.Count > 0)
			MasterHeros.RemoveAt(MasterHeros.Count - 1);
		if (MasterHeros.Count > 0)
		{
			ResCreature res = ResouceManager.instance.GetRes(MasterHeros[MasterHeros.Count - 1]);
			if (res != null)
			{
				// Grade 11 selects the immortal wording; every other grade uses the hero wording.
				OpenWindow(res.GetHeroName(0.0f), null, res.Grade == 11);
				return;
			}
			// A hero id with no resource ends the chain by dropping all entries left in the list.
			MasterHeros.Clear();
		}
		CloseWindow(true);
	}
}
