/*
 * Collects a mentor nickname and registers it with the server. Register rejects empty text, the
 * untouched placeholder and the player's own nickname, then asks for confirmation in a
 * PopupMessageBox. A yes answer sends WebProtocol_MentorRegister, and a successful reply closes
 * the window.
 */
using UnityEngine;

public class PopupMessageBox_MentorRegister : Singleton_PrefabUI<PopupMessageBox_MentorRegister> 
{
	private UILabel LbMentorNickName;

	public override void Init() 
	{
		LbMentorNickName = transform.FindChild("Anchor_Center/Panel/Input/Label").gameObject.GetComponent<UILabel>();

		gameObject.SetActive(false);
	}

	/// <summary>
	/// The back key acts like the close button, which closes with true.
	/// </summary>
	public override void PressBackKey()
	{
		OnClick_Close();
	}

	/// <summary>
	/// Resets the label to the NotifyMentorNickName text and makes that text the input's default,
	/// which is how OnClick_Register recognizes input the player never changed.
	/// </summary>
	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);

		LbMentorNickName.text = Localization.Get("NotifyMentorNickName");
		transform.FindChild("Anchor_Center/Panel/Input").GetComponent<UIInput>().defaultText = LbMentorNickName.text;
	}

	public void OnClick_Register()
	{
		if (!string.IsNullOrEmpty(LbMentorNickName.text) && string.Compare(Localization.Get("NotifyMentorNickName"), LbMentorNickName.text) != 0)
		{
			// The comparison is case-sensitive, so the player's own nickname typed in a different
			// case passes this check.
			if( string.Compare(LbMentorNickName.text, Singleton<AccountInfo>.instance.Account.NickName) == 0 )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNoRegisterMentorMyself"), null,null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
				return;
			}

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("ReallyMentorRegisterMsg"), LbMentorNickName.text);
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(), new ResultDelegate(OnMessageBox_ReallyRegisterMentor),null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
            Utility.Game.stringBuilder.Length = 0;
		}
	}

    public void OnClick_Close()
    {
        CloseWindow(true);
    }

	private void OnMessageBox_ReallyRegisterMentor( bool bResult )
	{
		if (bResult)
		{
			WebProtocol_MentorRegister prot = (WebProtocol_MentorRegister)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MentorRegister));
			if( prot != null )
			{
				prot.MentorName = LbMentorNickName.text;
				prot.Request(AckMentorRegister, AckMentorRegister);
			}
		}
	}

	/// <summary>
	/// A nonzero error code leaves the window open, so the name can be edited and sent again.
	/// </summary>
	private void AckMentorRegister( int iErrorCode )
	{
		if (iErrorCode == 0)
		{
			CloseWindow(true);
		}
	}
}
