/*
 * Collects a nickname and authenticates the account with it. Each input change is checked locally
 * by CheckNickName, which writes the outcome into the description. Confirm repeats that check,
 * blocks all buttons through UIButton.DisableAll, and sends WebProtocol_AccountAuth with
 * AccountInfo.UniqueIdentifier and the name. The reply's reason either closes the window, shows a
 * restricted-address notice that quits, or shows the reason. The auto button fills the input with
 * a name from the server and checks it the same way.
 */
using UnityEngine;

public class PopupMessageBox_NickName : Singleton_PrefabUI<PopupMessageBox_NickName> 
{
	private UILabel Label_NickName;
	private UILabel Label_Desc;
	private UIInput uiInput;
	
	private string NickNameDefaultText;
	private string DefaultDescText;
	
	/// <summary>
	/// Set only after Confirm passes validation, just before the auth request, and read from
	/// outside through nickName.
	/// </summary>
	private string NickName;
	public string nickName
	{
		get { return NickName; }
	}
	
	public override void Init() 
	{
        Label_NickName = transform.FindChild("Anchor_Center/Panel/Input/Label").gameObject.GetComponent<UILabel>();
        uiInput = transform.FindChild("Anchor_Center/Panel/Input").gameObject.GetComponent<UIInput>();
        Label_NickName.text = Localization.Get("InputNickText");
        uiInput.defaultText = Localization.Get("InputNickText");
        Label_Desc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").gameObject.GetComponent<UILabel>();
        NickNameDefaultText = Localization.Get("EnterNickName");

        UIButtonMessage[] MessageButton = gameObject.GetComponentsInChildren<UIButtonMessage>();		
		for (int i = 0; i < MessageButton.Length; i++)
		{
			MessageButton[i].target = gameObject;
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Empty, so the back key cannot close this popup.
	/// </summary>
	public override void PressBackKey()
	{
	}
	
	/// <summary>
	/// Maps a reason to its localized text, or to an empty string for an unlisted reason, and
	/// always appends two line breaks and NickNameTip; ShortNickName, for example, shows the
	/// short-name text above the tip.
	/// </summary>
	private void SetDescText(WebProtocol_AccountAuth.FailedReason reason)
	{
		string desc;
		switch (reason)
		{
		case WebProtocol_AccountAuth.FailedReason.None:
			desc = Localization.Get("EnterNickName");
			break;
		case WebProtocol_AccountAuth.FailedReason.ExistNickName:
			desc = Localization.Get("ExistNickName");
			break;
		case WebProtocol_AccountAuth.FailedReason.InvaildNickName:
			desc = Localization.Get("InvaildNickName");
			break;
		case WebProtocol_AccountAuth.FailedReason.ShortNickName:
			desc = Localization.Get("ShortNickName");
			break;
		case WebProtocol_AccountAuth.FailedReason.UseSpecialCharacter:
			desc = Localization.Get("DontUseSpecialCharacterNickName");
			break;
		case WebProtocol_AccountAuth.FailedReason.UsableNickName:
			desc = Localization.Get("UsableNickName");
			break;
		case WebProtocol_AccountAuth.FailedReason.RestrictedIPaddress:
			desc = Localization.Get("RestrictedIPaddress");
			break;
		default:
			desc = string.Empty;
			break;
		}
		
		desc += "\n\n";
		desc += Localization.Get("NickNameTip");
		
		Label_Desc.text = desc;
	}

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		SetDescText(WebProtocol_AccountAuth.FailedReason.None);
	}
	
	private void MessageBoxCallback_RestrictedIPaddress(bool bResult)
	{
		Application.Quit();
	}
	
	private void NetCallback_AccountAuth(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			WebProtocol_AccountAuth response = (WebProtocol_AccountAuth)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AccountAuth));
			// Only reason None closes the window; any other reason except the restricted address
			// keeps it open with that reason shown.
			if (response.reason == WebProtocol_AccountAuth.FailedReason.None)
			{
				CloseWindow(true);
			}
			else if (response.reason == WebProtocol_AccountAuth.FailedReason.RestrictedIPaddress)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm
					,Localization.Get("RestrictedIPaddress")
					,MessageBoxCallback_RestrictedIPaddress,null,null,null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
			}
			else
			{
				SetDescText(response.reason);
			}

		}
		
		// Runs for every error code, so the buttons disabled in OnClick_Confirm come back even
		// when the request failed.
		UIButton.DisableAll = false;
	}
	
	private void RequestAccountAuth()
	{
		WebProtocol_AccountAuth prot = (WebProtocol_AccountAuth)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AccountAuth));
		if (prot != null)
		{
			prot.uniqueID = AccountInfo.UniqueIdentifier;
			prot.nickName = NickName;
			prot.Request(NetCallback_AccountAuth, NetCallback_AccountAuth);
		}
		else
		{
			// No request was sent, so no callback will re-enable the buttons; this does it
			// instead.
			UIButton.DisableAll = false;
		}
	}
	
	public void ChangeInputText()
	{
		CheckNickName(uiInput.value);
	}
	
	/// <summary>
	/// The checks run in order and the first failure sets the message: "a" fails as too short, and
	/// "a!" passes the length check but fails the character filter; text equal to InputNickText
	/// also counts as invalid.
	/// </summary>
	private bool CheckNickName(string str)
	{
        if (str.Length < 2)
		{
			SetDescText(WebProtocol_AccountAuth.FailedReason.ShortNickName);
			return false;
		}
		
		// 한,영,숫 이외의 특수문자가 들어가면 InvaildNickName
		if (!Utility.Game.FilterCharacter_EnKrNumber(str))
		{
            SetDescText(WebProtocol_AccountAuth.FailedReason.InvaildNickName);
            return false;
		}
        
		// 금칙어가 들있으면 InvaildNickName
		if (!Utility.Game.CheckFilterNickWord(str) || string.Compare(Localization.Get("InputNickText"),str) == 0)
		{
			SetDescText(WebProtocol_AccountAuth.FailedReason.InvaildNickName);
            return false; 
        }
		
        SetDescText(WebProtocol_AccountAuth.FailedReason.UsableNickName);
        return true; 
	}
	
	public void OnClick_Confirm() 
	{
        // Text equal to the EnterNickName string is ignored, with no message.
        if (Label_NickName.text == NickNameDefaultText)
        {
            return;
        }
		
		if (CheckNickName(Label_NickName.text) == false)
		{
			return;
		}
		
		// The buttons stay disabled until NetCallback_AccountAuth runs or RequestAccountAuth finds
		// no protocol, which stops a second Confirm from sending another request.
		UIButton.DisableAll = true;
		NickName = Label_NickName.text;
		RequestAccountAuth();
    }

    public void OnClickAutoNickname()
    {
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_NicknameAuto), AckAutoNickname, AckAutoNickname);
    }

    private void AckAutoNickname( int iErrorCode )
    {
        if (iErrorCode == 0)
        {
            WebProtocol_NicknameAuto prot = (WebProtocol_NicknameAuto)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_NicknameAuto));


            Label_NickName.text = prot.Nickname; 
            // The label's parent is the Input object, so its UIInput value is set too and both
            // hold the generated name.
            Label_NickName.transform.parent.GetComponent<UIInput>().value = prot.Nickname;

            prot.Nickname = string.Empty;

            // Updates the description for the generated name; error replies leave the input
            // unchanged.
            CheckNickName(Label_NickName.text);
        }
    }
}
