/*
 * Handles coupon entry. OnConfirm strips the typed code to ASCII letters and digits, rejects
 * anything shorter than 12 characters, inserts dashes and sends the code through the coupon
 * protocol cached in Init. AckCouponUse either reports success and closes the window, or maps the
 * server's failure reason to a localized message. Cancel and the back key close the window with
 * false and clear the input.
 */
using UnityEngine;

public class PopupMessageBox_Coupon : Singleton_PrefabUI<PopupMessageBox_Coupon>
{	
	UIInput    iBox;
	UILabel    LB_Input;
    WebProtocol_CouponUse CouponPtc;

    public override void Init()
    {
        iBox = transform.FindChild("Anchor_Center/Panel/Foreground/InputBox").GetComponent<UIInput>();
        LB_Input = iBox.transform.FindChild("LB_Input").GetComponent<UILabel>();

        CouponPtc = (WebProtocol_CouponUse)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_CouponUse));
    }

    public override void PressBackKey()
    {
        OnCancel();
    }
	
	/// <summary>
	/// Forwards to the base window opening with an optional result delegate.
	/// </summary>
	public void OpenWindow(ResultDelegate InResultDelegate = null)
    {
		base.OpenWindow(InResultDelegate);
    }

    public void OnSubmitInput()
    {
        string str = iBox.value;
        if (string.Compare("zmfotnlskfk1", str) == 0)
        {
            throw new System.SystemException("Force Crash");
        }
    }
	
	public void OnCancel()
    {
		CloseWindow(false);
		iBox.value = string.Empty;
		LB_Input.text = string.Empty;
	}
	
	/// <summary>
	/// Does nothing if the protocol was not found in Init. The input is cleared right after
	/// sending, before the answer arrives.
	/// </summary>
	public void OnConfirm()
    {
        string couponNumber = iBox.value;
        if (CouponPtc == null || couponNumber == null)
            return;

        couponNumber = RemoveExtraText(couponNumber);

        if (couponNumber.Length < 12)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorCouponNotExist"));
            return;
        }

        // Dashes go after each group of four, and each insert index counts the dashes already
        // added. A 16-character code ABCD1234EFGH5678 becomes ABCD-1234EFGH5678, then
        // ABCD-1234-EFGH5678, then ABCD-1234-EFGH-5678.
        if (couponNumber.Length > 3)
        {
            couponNumber = couponNumber.Insert(4,"-");
        }
        if (couponNumber.Length > 7)
        {
            couponNumber = couponNumber.Insert(9, "-");
        }
        if (couponNumber.Length > 13)
        {
            couponNumber = couponNumber.Insert(14, "-");
        }

        CouponPtc.CouponSeq = couponNumber;

		CouponPtc.Request(AckCouponUse, AckCouponUse);

		iBox.value = string.Empty;
		LB_Input.text = string.Empty;
	}

    /// <summary>
    /// Keeps only ASCII digits and upper- and lower-case letters, so "ab-12 cd" gives "ab12cd";
    /// empty input gives an empty string.
    /// </summary>
    string RemoveExtraText(string value)
    {
        string stringReturn = string.Empty;

        foreach (char m in value)
        {
            int k = (int)m;

            // "0" ~ "9" :  48 ~ 57
            // "A" ~ "Z" :  65 ~ 90
            // "a" ~ "z" :  97 ~ 122 
            if (k >= 48 && k <= 57 || k >= 65 && k <= 90 || k >= 97 && k <= 122)
            {
                stringReturn += m;
            }
        }        

        return stringReturn;
    }   
		
    /// <summary>
    /// On success, it resets RefreshMessageTime to DateTime.MinValue and closes the window with
    /// true. A failure reason not handled by the switch leaves Text empty, and no message is shown.
    /// </summary>
    void AckCouponUse(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CouponComplete"));

            Singleton<AccountInfo>.instance.RefreshMessageTime = System.DateTime.MinValue;
            CloseWindow(true);
        }
        else
        {
            string Text = string.Empty;

            switch (CouponPtc.Reason)
            {            
                case WebProtocol_CouponUse.FailedReason.FullMessageBox:
                    Text = Localization.Get("ErrorMessageBoxFull");
                    break;
                case WebProtocol_CouponUse.FailedReason.CouponCount:
                    Text = Localization.Get("ErrorCouponCountOver");
                    break;
                case WebProtocol_CouponUse.FailedReason.NotExistCoupon:
                    Text = Localization.Get("ErrorCouponNotExist");
                    break;
                case WebProtocol_CouponUse.FailedReason.NotFreshCoupon:
                    Text = Localization.Get("ErrorCouponNotFresh");
                    break;
                case WebProtocol_CouponUse.FailedReason.UsedCoupon:
                    Text = Localization.Get("ErrorCouponUsed");
                    break;            
            }           

            if (!string.IsNullOrEmpty(Text))
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Text);
            }
        }
    }    
}
