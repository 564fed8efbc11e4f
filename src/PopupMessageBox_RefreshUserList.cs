/*
 * Prompt for a paid user-list refresh that shows the gold cost on the confirm button; confirm
 * closes with true, and close or the back key closes with false.
 */
using UnityEngine;

public class PopupMessageBox_RefreshUserList : Singleton_PrefabUI<PopupMessageBox_RefreshUserList>
{
	private UILabel LbDesc;
	private UILabel LbGold;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		LbGold = transform.FindChild("Anchor_Center/Panel/Button_Confirm/LbGold").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void MessageBox(int Gold, ResultDelegate result)
	{
		OpenWindow(result);
		LbDesc.text = Localization.Get("ChampLeagueRefreshList");
		// Gold is shown as a plain integer, e.g. 100 as "100".
		LbGold.text = Gold.ToString();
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
