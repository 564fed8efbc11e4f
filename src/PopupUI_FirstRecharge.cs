/*
 * Shows a one-off recharge notice under the UI camera and, if the player ticks the deny box,
 * stores a flag in PlayerPrefs when the notice closes; its buy button closes the notice and opens
 * the recharge shop.
 */
using UnityEngine;

public class PopupUI_FirstRecharge : Singleton_PrefabUI<PopupUI_FirstRecharge> 
{
    bool bDenyToday = false;
    UISprite	SpTurnDenyToday;

	// Use this for initialization
	public override void Init() {

        // The anchors are collected before reparenting; if no object has the UICamera tag, the
        // popup stays where it is and the anchors keep their camera.
        UIAnchor[] anchors = gameObject.GetComponentsInChildren<UIAnchor>();
        GameObject obj = GameObject.FindGameObjectWithTag("UICamera");
        if (obj != null)
        {
            this.gameObject.transform.parent = obj.transform;
            NGUITools.SetLayer(gameObject, obj.layer);
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;

            for (int i = 0; i < anchors.Length; ++i) {
                anchors[i].uiCamera = obj.GetComponent<Camera> ();
            }
        }
        SpTurnDenyToday = transform.FindChild("Anchor_Center/PnNoticeShop/Bt_TurnOff/Background").GetComponent<UISprite>();
    }
    public override void PressBackKey() {
        OnClickClose();
    }
 
    public void OpenPopup() {

        if( !gameObject.activeSelf )
            gameObject.SetActive(true);
    }

    public void OnClickDenyToday() {
        // Each click flips the flag and swaps the checkbox sprite to match.
        bDenyToday = !bDenyToday;

		if( bDenyToday )
			SpTurnDenyToday.spriteName = "check";
		else
			SpTurnDenyToday.spriteName = "checkpanel";
    }

    public void OnClickClose() {

		// The key is written only when the box is ticked; closing without ticking leaves
		// PlayerPrefs untouched.
		if( bDenyToday ) {
			PlayerPrefs.SetInt("Notice12", 9999);
		}
        
        CloseWindow( true );
    }

    public void OnBuyPackageItem() {
        OnClickClose();
        // Closes the notice first, then opens the shop, passing whether the screen at the top of
        // the stack is already the shop.
        Singleton_PrefabUI<PopupUI_Recharge>.Instance.OpenShop(ScreenChanger.StackFunc.Peek().state==ScreenChanger.ECurrentUIState.Shop);
    }
}
