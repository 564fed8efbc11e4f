/*
 * Popup that lists the monsters of one spawn set, each name shown once with its level.
 * GetMonsterNames is static, so other code can build the same text without opening the window.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_MonsterInfoView : Singleton_PrefabUI<PopupUI_MonsterInfoView>
{
	private UILabel LbTitle;
	private UILabel LbList;

	public override void Init()
	{
		LbTitle = transform.FindChild("Anchor_Center/Panel/LB_Title").GetComponent<UILabel>();
		LbList = transform.FindChild("Anchor_Center/Panel/LB_MonsterList").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenWindow(string strTitle, int SpawnIndex, ResultDelegate result = null)
	{
		base.OpenWindow(result);
		LbTitle.text = strTitle;
		LbList.text = GetMonsterNames(SpawnIndex);
	}

	public static string GetMonsterNames(int SpawnIndex)
	{
		// This loads the given spawn set into SpawnManager, so its current data changes for every
		// other user too.
		Singleton<SpawnManager>.instance.SetSpawnData(SpawnIndex);
		List<int> shown = new List<int>();
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int area = 0; area < Singleton<SpawnManager>.instance.GetMaxArea(); ++area)
		{
			foreach (SpawnData data in Singleton<SpawnManager>.instance.GetAreaSpawnData(area))
			{
				// Units are de-duplicated across all areas; only the level from the first entry
				// seen for a unit is listed.
				if (shown.Contains(data.UnitIndex))
					continue;
				// The id is marked as seen before the resource lookup, so a unit with no resource
				// is skipped on later entries too.
				shown.Add(data.UnitIndex);
				ResCreature res = ResouceManager.instance.GetRes(data.UnitIndex);
				if (res != null)
					sb.AppendFormat("{0} Lv.{1}\n", res.GetHeroName(0f), data.UnitLevel);
			}
		}
		return sb.ToString();
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
