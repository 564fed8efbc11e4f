/*
 * Shows the monthly card notice with the given date's month as {0} and day as {1} of
 * MonthlyCardDesc; close and the back key close with false.
 */
using UnityEngine;

public class PopupMessageBox_MonthlyCard : Singleton_PrefabUI<PopupMessageBox_MonthlyCard> 
{
	public override void Init() 
	{
	}
	
	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenMessageBox(System.DateTime MonthlyDate)
	{
		OpenWindow(null);
		transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>().text = string.Format(Localization.Get("MonthlyCardDesc"), MonthlyDate.Month, MonthlyDate.Day);
	}

    public void OnClose()
	{
        CloseWindow(false);
    }
}
