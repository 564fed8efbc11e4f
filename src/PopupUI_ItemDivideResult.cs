/*
 * Shows how many hammers or runes an item split produced. OpenWindow picks the icon, plays the UI
 * light effect and writes the count into two labels.
 */
using UnityEngine;

public class PopupUI_ItemDivideResult : Singleton_PrefabUI<PopupUI_ItemDivideResult>
{
    GameObject PnDivideResult;
    UILabel LbDivideResultDesc;
    UILabel LbDivideResultCount;
    UISprite SpResultIcon;

    public override void Init()
    {
        PnDivideResult = transform.FindChild("Anchor_Center/PN_DivideResult").gameObject;
        LbDivideResultDesc = PnDivideResult.transform.FindChild("LB_Description").GetComponent<UILabel>();
        LbDivideResultCount = PnDivideResult.transform.FindChild("LB_ResultHammerCount").GetComponent<UILabel>();
        SpResultIcon = PnDivideResult.transform.FindChild("SP_Hammer").GetComponent<UISprite>();

        // Hidden right after setup so it appears only through OpenWindow.
        gameObject.SetActive(false);
    }

    public void OpenWindow(ItemRes.EItemType InType, int nAcquireCount, ResultDelegate InResultDelegate = null)
    {
        base.OpenWindow(InResultDelegate);

        // Any type other than Hammer shows the rune icon.
        if (InType == ItemRes.EItemType.Hammer)
        {
            SpResultIcon.spriteName = "Item_smelt_hammer";
        }
        else
        {
            SpResultIcon.spriteName = "Item_smelt_Rune";
        }
		
        Singleton<UIEffectManager>.instance.PlayLight();//파티클용으로 변경
        SetAcquireCount(nAcquireCount);
    }

    public void OnCofirm()
    {
        CloseWindow(true);
    }

    void SetAcquireCount(int nCount)
    {
        LbDivideResultDesc.text = string.Format(Localization.Get("ItemDivideResult"), nCount); // (*:UTF8) "{0}개를 획득했습니다."
        // A count of 5, for example, shows "+5" beside the description text.
        LbDivideResultCount.text = string.Format("+{0}", nCount);
    }
}
