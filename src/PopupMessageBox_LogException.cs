/*
 * Shows an error text in a modal popup, stops game time by setting Time.timeScale to 0, and quits
 * the application when its confirm button is pressed.
 */
using UnityEngine;

public class PopupMessageBox_LogException : Singleton_PrefabUI<PopupMessageBox_LogException>
{
    private UILabel Desc;

    public override void Init() 
    {
		Desc = (gameObject.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc")).gameObject.GetComponent<UILabel>();

		UIButtonMessage[] MessageButton = gameObject.GetComponentsInChildren<UIButtonMessage>();		
		for (int i = 0; i < MessageButton.Length; i++)
		{
			MessageButton[i].target = gameObject;
		}

	}

	/// <summary>
	/// Empty, so the back key cannot dismiss it.
	/// </summary>
	public override void PressBackKey()
	{
	}

	public void MessageBox(string strDesc)
    {
        Desc.text = strDesc;
        OpenWindow(null);
        Time.timeScale = 0;
    }

	public void OnClick_Confirm()
	{
        CloseWindow(true);
		Application.Quit();
	}
}
