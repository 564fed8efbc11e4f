/*
 * Reusable text-entry popup that checks the typed text according to the EInputType given to
 * OpenWindow. OpenWindow resets InputString and sets the title, description and character limit.
 * OnClickConfirm copies the label text into InputString with line breaks turned into spaces, runs
 * the nickname or guild-name checks, and closes with the result. InputString stays set after a
 * confirm so the caller can read it, while OnCancel clears it.
 */
using UnityEngine;

public class PopupUI_InputBox : Singleton_PrefabUI<PopupUI_InputBox>
{
    /// <summary>
    /// Selects which checks OnClickConfirm runs; only NickName and GuildName have checks, and the
    /// other types accept any non-empty text.
    /// </summary>
    public enum EInputType
    {
        None = 0,
        NickName = 1,
        GuildName = 2,
        ChatChannel = 3,
    }

    EInputType inputType = EInputType.None;

	public string InputString;
	#region Instance Variables
	UIInput iBox;
    UILabel LbTitle;
    UILabel LbDesc;
    UILabel LB_Input;
    #endregion Instance Variables

    #region Override Function
    public override void Init()
	{

        LbTitle = transform.FindChild("Anchor_Center/PN_InputBox/Label_Title").GetComponent<UILabel>();
        LbDesc = transform.FindChild("Anchor_Center/PN_InputBox/LbDesc").GetComponent<UILabel>();
        iBox = transform.FindChild("Anchor_Center/PN_InputBox/InputBox").GetComponent<UIInput>();
        LB_Input = iBox.transform.FindChild("LB_Input").GetComponent<UILabel>();
	}

    public override void PressBackKey()
    {
        this.OnCancel();
    }

    #endregion Override Function

    #region Window Open
    /// <summary>
    /// charLimit defaults to 50 characters, and an empty or null title falls back to the localized
    /// NoticeWinTitle.
    /// </summary>
    public void OpenWindow(ResultDelegate InResultDelegate = null, int charLimit = 50, EInputType InInputType = EInputType.None, string title = "", string Desc = "")
    {
        base.OpenWindow(InResultDelegate);
		
        InputString = string.Empty;

        inputType = InInputType;

        if (string.IsNullOrEmpty(title))
            LbTitle.text = Localization.Get("NoticeWinTitle");
        else
            LbTitle.text = title;

        LbDesc.text = Desc;

        iBox.characterLimit = charLimit;
    }

    #endregion Window Open

    #region Button Event
    public void OnCancel()
    {

        CloseWindow(false);
        iBox.value = string.Empty;
        LB_Input.text = string.Empty;
        InputString = string.Empty;
    }

    bool CheckNickName ()
    {
        // Each check shows its own message and stops at the first failure. The current-nickname
        // test uses a culture-sensitive compare that returns 0 for equal text.
        if( string.Compare(LB_Input.text, Singleton<AccountInfo>.instance.Account.NickName) == 0 )
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorShopNickName"), null);   // (*:UTF8) "현재 사용 중인 이름으로는 변경할 수 없습니다."
            return false;
        }
        
        // A nickname needs at least 2 characters: "A" is refused, while "AB" goes on to the
        // character and word filters.
        if(LB_Input.text.Length < 2)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ExistNickName"), null, null, null, null);   // (*:UTF8) "이름은 2글자 이상이어여 합니다."
            return false;
        }

        if(!Utility.Game.FilterCharacter_EnKrNumber(LB_Input.text))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("InvaildNickName"), null, null, null, null);    // (*:UTF8) "이름이 반응형흙에서 허용하는 글자가 아닙니다."
            return false;
        }
        if(!Utility.Game.CheckFilterNickWord(LB_Input.text))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FilterString"), null, null, null, null);    // (*:UTF8) "사용할 수 없는 문자가 포함되어 있습니다."
            return false ;
        }

        return true ;
    }

    bool CheckGuildName ()
    {
        // A guild name needs at least 4 characters, and there is no same-name check like the
        // nickname one.
        if(LB_Input.text.Length < 4)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildName"), null, null, null, null);   // (*:UTF8) "이름은 4글자 이상이어여 합니다."
            return false;
        }

        if(!Utility.Game.FilterCharacter_EnKrNumber(LB_Input.text))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("InvaildString"), null, null, null, null);   // (*:UTF8) "이름에 허용하지 않는 글자가 포함되어 있습니다."
            return false;
        }
        if(!Utility.Game.CheckFilterNickWord(LB_Input.text))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FilterString"), null, null, null, null);   // (*:UTF8) "사용할 수 없는 문자가 포함되어 있습니다."
            return false ;
        }

        return true ;
    }

    public void OnClickConfirm()
    {
        // Line breaks become spaces before the checks, so "ab\r\ncd" becomes "ab  cd". The checks
        // themselves read LB_Input.text, not this cleaned copy.
        InputString = LB_Input.text;
        InputString = InputString.Replace( "\r"," " );                  // 개행이 들어가면 서버에서 ? 로 처리함
        InputString = InputString.Replace( "\n"," " );
        InputString = InputString.Replace( '\r',' ' );

        bool bCorrectString = false;
        switch (inputType)
        {
            case EInputType.NickName:
                bCorrectString = CheckNickName ();
                break;
            case EInputType.GuildName:
                bCorrectString = CheckGuildName ();
                break;
            default:
                bCorrectString = true;
                break;
        }

        // Empty input always closes with false, even for types that have no checks.
        if (string.IsNullOrEmpty(InputString))
        {
			bCorrectString = false;
        }

        CloseWindow(bCorrectString);
		
        // The input widgets are cleared after closing, but InputString is kept for the caller.
        iBox.value = string.Empty;
        LB_Input.text = string.Empty;


       
    }
    #endregion Button Event
}
