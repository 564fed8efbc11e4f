/*
 * Opening the screen checks the account level against each content button's unlock level, finds
 * the button by its enum name, stores the result in bUnLocks, and shows a lock sprite and level
 * text where the button is locked.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModeUI : MainUIParent
{
	public enum EContentButtons
	{
		MBT_ModeHero,
		MBT_Arena,
		MBT_WeeklyDungeon,
		MBT_Antique,
		MBT_InfiniteTower,
		MBT_Max,
	}

	public bool[] bUnLocks = new bool[(int)EContentButtons.MBT_Max];

	private static readonly int[] UnlockLevels = { 5, 10, 15, 20, 25 };

	public void OpenUI()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		int iLevel = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
		for (int i = 0; i < bUnLocks.Length; ++i)
		{
			// E.g. level 12 unlocks the first two buttons (5 and 10).
			bUnLocks[i] = iLevel >= UnlockLevels[i];
			Transform bt = transform.FindChild("Anchor_Center/" + ((EContentButtons)i).ToString());
			bt.FindChild("SP_Lock").gameObject.SetActive(!bUnLocks[i]);
			bt.FindChild("LB_Lock").GetComponent<UILabel>().text = bUnLocks[i] ? string.Empty : string.Format(Localization.Get("UnlockLevel"), UnlockLevels[i]);
		}
	}
}
