/*
 * Shows a hero together with the items it has equipped, plus up to two optional buttons.
 * OpenWindow hides both buttons and fills the view. Callers then use SetButton01 or SetButton02 to
 * show a button with a label and a callback. Clicking a button calls its callback with true and
 * deactivates the popup directly, while the back key and close button go through
 * CloseWindow(true).
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_HeroViewWithItem : Singleton_PrefabUI<PopupUI_HeroViewWithItem>
{

    private ResultDelegate ButtonResult01;
    private ResultDelegate ButtonResult02;

    private HeroViewWithItem bWindow = null;

    private GameObject Button01 = null;
    private GameObject Button02 = null;

    /// <summary>
    /// Schnittstelle der Klasse.
    /// </summary>
    public override void Init()
    {
        bWindow = transform.FindChild("Anchor_Center/Pn_Root/HeroWindow").GetComponent<HeroViewWithItem>();
        Button01 = transform.FindChild("Anchor_Center/Pn_Root/Button01").gameObject;
        Button02 = transform.FindChild("Anchor_Center/Pn_Root/Button02").gameObject;

        // The hero view sets itself up once here, before any OpenWindow call.
        bWindow.InitUI();

    }

    public override void PressBackKey()
    {
        OnCloseButton();
    }

    /// <summary>
    /// Einen Fenster zu öffnen.
    /// </summary>
    public void OpenWindow(HeroInfo hInfo, ResultDelegate InCloseResult = null)
    {
        base.OpenWindow(InCloseResult);
        // Both buttons are hidden on every open, so SetButton01 and SetButton02 must be called
        // after OpenWindow to show them.
        Button01.SetActive(false);
        Button02.SetActive(false);

        // A fresh dictionary is filled by the hero with its equipped items and handed to the view.
        Dictionary<string, Itemable> EquippedItems = new Dictionary<string, Itemable>();
        hInfo.GetEquippedItemDic(ref EquippedItems);
        bWindow.SetHeroInfo(hInfo, EquippedItems);
    }

    public void SetButton01(string name, ResultDelegate InButton01)
    {
        Button01.SetActive(true);
        Button01.transform.FindChild("Label").GetComponent<UILabel>().text = name;
        ButtonResult01 = InButton01;
    }
    public void SetButton02(string name, ResultDelegate InButton02)
    {
        Button02.SetActive(true);
        Button02.transform.FindChild("Label").GetComponent<UILabel>().text = name;
        ButtonResult02 = InButton02;
    }

    public void OnButton01()
    {
        if (ButtonResult01 != null)
            ButtonResult01(true);
        // This deactivates the object directly instead of calling CloseWindow, so the close result
        // delegate is not used here.
        gameObject.SetActive(false);
    }

    public void OnButton02()
    {
        if (ButtonResult02 != null)
            ButtonResult02(true);
        gameObject.SetActive(false);
    }


    public void OnCloseButton()
    {
        CloseWindow(true);
    }
}
