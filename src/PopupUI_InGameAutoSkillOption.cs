/*
 * In-game popup that keeps one auto-skill on/off bit per hero slot in AutoSkillFlag. Slots are
 * filled or hidden by the caller. A click flips that slot's bit and its check mark, and closing
 * stores the flag in PlayerPrefs and puts the time scale back to 1.
 */
using UnityEngine;

public class PopupUI_InGameAutoSkillOption : Singleton_PrefabUI<PopupUI_InGameAutoSkillOption>
{
	/// <summary>
	/// Bit i is slot i: a value of 5 (binary 101) means slots 0 and 2 are set to auto.
	/// </summary>
	public int AutoSkillFlag;

	private GameObject Caller;

	public int ActiveAutoSkillCnt
	{
		get
		{
			int iCount = 0;
			// All 32 bits of the int are counted, not only the slots shown.
			for (int i = 0; i < 32; ++i)
				if (IsAutoSkillSlot(i))
					++iCount;
			return iCount;
		}
	}

	public override void Init()
	{
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	private Transform GetSlot(int Index)
	{
		// Slot objects are named from 1, so index 0 finds "Slot01".
		return transform.FindChild(string.Format("Anchor_Center/Panel/Slot{0:D2}", Index + 1));
	}

	public bool IsAutoSkillSlot(int Index)
	{
		// For index 2 the mask is 1 << 2 = 4, so the test reads the third bit.
		return (AutoSkillFlag & (1 << Index)) != 0;
	}

	public void SetHeroInfo(int Index, HeroInfo hInfo, int StartSlot)
	{
		Transform slot = GetSlot(Index);
		slot.gameObject.SetActive(true);
		slot.GetComponent<FormationButton>().SetHeroInfo(hInfo);
		// Storing the index on the button lets OnClickSlot learn which slot was pressed.
		slot.GetComponent<UIButtonTabIndex>().TabIndex = Index;
	}

	public void SetEmptyInfo(int Index)
	{
		GetSlot(Index).gameObject.SetActive(false);
	}

	public void SetAutoSkillSlot(int Index, bool bAuto)
	{
		if (bAuto)
			AutoSkillFlag |= 1 << Index;
		else
			AutoSkillFlag &= ~(1 << Index);
		// The check mark is set from the same value written to the flag, so the two stay in step.
		GetSlot(Index).FindChild("SP_Check").gameObject.SetActive(bAuto);
	}

	public void OpenWindow(GameObject InCaller, ResultDelegate result)
	{
		base.OpenWindow(result);
		Caller = InCaller;
	}

	public void OnClickSlot()
	{
		int Index = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
		SetAutoSkillSlot(Index, !IsAutoSkillSlot(Index));
	}

	public void OnClose()
	{
		// The flag is saved on every close, so changes made in this popup persist.
		PlayerPrefs.SetInt("AutoSkillOptionFlag", AutoSkillFlag);
		// The time scale is reset to 1 on close, whatever it was while the popup was open.
		Time.timeScale = 1.0f;
		CloseWindow(true);
	}
}
