/*
 * Message box with a sprite image; MessageBox sets the title, text and sprite and hides cancel for
 * confirm-only boxes. Confirm plays the stored sound and closes with true; cancel and the back key
 * close with false.
 */
using UnityEngine;

public class PopupMessageBox_WithImage : Singleton_PrefabUI<PopupMessageBox_WithImage>
{
	private UILabel LbTitle;
	private UILabel LbDesc;
	private UISprite SpImage;
	private GameObject BtCancel;
	private string ConfirmSound;

	public override void Init()
	{
		LbTitle = transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		SpImage = transform.FindChild("Anchor_Center/Panel/Foreground/SP_Image").GetComponent<UISprite>();
		BtCancel = transform.FindChild("Anchor_Center/Panel/Button_Cancel").gameObject;
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		// Back always cancels, even when the cancel button is hidden.
		OnClick_Cancel();
	}

	public void MessageBox(MessageBoxType InType, string strDesc, string ImageName, string strTitle, ResultDelegate result, string InConfirmSound = "Sound_Ui_lobby_button_click")
	{
		OpenWindow(result);
		ConfirmSound = InConfirmSound;
		LbDesc.text = strDesc;
		LbTitle.text = strTitle;
		SpImage.spriteName = ImageName;
		BtCancel.SetActive(InType != MessageBoxType.MBT_Confirm);
	}

	public void OnClick_Confirm()
	{
		// The sound defaults to the lobby click when no other is passed.
		Singleton<SoundManager>.instance.Active(null, ConfirmSound);
		CloseWindow(true);
	}

	public void OnClick_Cancel()
	{
		CloseWindow(false);
	}
}
