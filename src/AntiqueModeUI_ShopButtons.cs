/*
 * Opens the shared shop from this screen. Both buttons do nothing when the shop is already on top
 * of the screen stack. Otherwise they find ShopUI under UICamera, preset its tab (1 for the
 * general button, 2 for the ticket button) and ask the lobby controller to show it. The crystal
 * callback opens the recharge shop after a confirmed not-enough-crystal message.
 */
using UnityEngine;

public partial class AntiqueModeUI : MonoBehaviour 
{
    public void OnClickOpenShopUI()
    {
        if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop)
        {
            return;
        }

        Transform tr = GameObject.Find("UICamera").transform;
        var shopUI = tr.transform.FindChild("ShopUI").GetComponent<ShopUI>();
        if (shopUI != null)
        {
            shopUI.SetInitTabNum(1, 0.75f);
            MainCtrl.OnClickShopUI();
        }
    }

    public void OnClickBuyRelicTicket()
    {
        if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop)
        {
            return;
        }

        Transform tr = GameObject.Find("UICamera").transform;
        var shopUI = tr.transform.FindChild("ShopUI").GetComponent<ShopUI>();
        if (shopUI != null)
        {
            shopUI.SetInitTabNum(2, 0.0f);
            MainCtrl.OnClickShopUI();
        }
    }

    public void MessageBoxCallBack_NotEnoughCrystal(bool bResult)
    {
        if (bResult == true)
        {
            Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(false);
        }
    }
}
