/*
 * Difficulty picker. Tab buttons set DifficultyIndex and refresh its label. Confirm closes with
 * true and the back key closes with false, and the caller reads the choice through
 * GetDifficultyIndex.
 */
using UnityEngine;

public class PopupUI_DifficultySelect : Singleton_PrefabUI<PopupUI_DifficultySelect>
{
	/// <summary>
	/// This lives on the singleton, so the last choice carries over to the next opening; it starts
	/// at Normal.
	/// </summary>
	private int DifficultyIndex = (int)ResEventDungeon.EDifficulty.Normal;
	private UILabel LbDifficulty;

	public override void Init()
	{
		LbDifficulty = transform.FindChild("Anchor_Center/Panel/LB_Difficulty").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void MessageBox(ResultDelegate result)
	{
		OpenWindow(result);
		ShowDifficulty();
	}

	public int GetDifficultyIndex()
	{
		return DifficultyIndex;
	}

	private void ShowDifficulty()
	{
		// The index is cast to the enum to build the key, so Normal looks up "DifficultyNormal".
		LbDifficulty.text = Localization.Get("Difficulty" + ((ResEventDungeon.EDifficulty)DifficultyIndex).ToString());
	}

	public void OnClickDifficulty()
	{
		// The pressed button's TabIndex is taken as the difficulty value and must match an
		// EDifficulty member.
		DifficultyIndex = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
		ShowDifficulty();
	}

	public void OnClickConfirm()
	{
		CloseWindow(true);
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
