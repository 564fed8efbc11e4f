/*
 * Shows how many attack, defense and HP medicines were added, together with their stat text and
 * buff descriptions. Init caches three labels of each kind and points every UIButtonMessage at
 * this object. The byte overload of OpenWindow then opens the window and fills all nine labels.
 */
using UnityEngine;

public class PopupMessageBox_MedicineResult : Singleton_PrefabUI<PopupMessageBox_MedicineResult>
{
    /// <summary>
    /// In each array, index 0 is attack, 1 is defense and 2 is HP, matching MedicineItem1 to 3 and
    /// Label_Desc1 to 3.
    /// </summary>
    private UILabel[] LbAddCount = new UILabel[3];
    private UILabel[] LbAddDesc = new UILabel[3];
    private UILabel[] LbBuffDesc = new UILabel[3];

    public override void Init()
    {
        Transform Foreground = base.transform.FindChild("Anchor_Center/Panel/Foreground");

        LbAddDesc[0] = Foreground.FindChild("Label_Desc1").GetComponent<UILabel>();
        LbAddDesc[1] = Foreground.FindChild("Label_Desc2").GetComponent<UILabel>();
        LbAddDesc[2] = Foreground.FindChild("Label_Desc3").GetComponent<UILabel>();

        Transform Panel_Center = base.transform.FindChild("Anchor_Center/Panel/Panel_Center");
        LbAddCount[0] = Panel_Center.FindChild("MedicineItem1/LB_AddCount").GetComponent<UILabel>();
        LbAddCount[1] = Panel_Center.FindChild("MedicineItem2/LB_AddCount").GetComponent<UILabel>();
        LbAddCount[2] = Panel_Center.FindChild("MedicineItem3/LB_AddCount").GetComponent<UILabel>();

        LbBuffDesc[0] = Panel_Center.FindChild("MedicineItem1/LB_Desc").GetComponent<UILabel>();
        LbBuffDesc[1] = Panel_Center.FindChild("MedicineItem2/LB_Desc").GetComponent<UILabel>();
        LbBuffDesc[2] = Panel_Center.FindChild("MedicineItem3/LB_Desc").GetComponent<UILabel>();

        // Sends every button's message to this object, so the confirm button reaches
        // OnClick_Confirm.
        UIButtonMessage[] MessageButton = gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < MessageButton.Length; i++)
        {
            MessageButton[i].target = gameObject;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// The counts are bytes, so each lies between 0 and 255; the delegate goes to the base
    /// OpenWindow before any label is filled.
    /// </summary>
    public void OpenWindow(byte AddMedicineAtk, byte AddMedicineDef, byte AddMedicineHp, ResultDelegate InResultDelegate = null )
    {
        base.OpenWindow(InResultDelegate);
                

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemCount"), AddMedicineAtk);
        LbAddCount[0].text = Utility.Game.stringBuilder.ToString();


        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemCount"), AddMedicineDef);
        LbAddCount[1].text = Utility.Game.stringBuilder.ToString();


        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemCount"), AddMedicineHp);
        LbAddCount[2].text = Utility.Game.stringBuilder.ToString();


        Utility.Game.stringBuilder.Length = 0;
        // MedicineBuffDesc1 to 3 each get MEDICINE_BUFF_STAT_PER as an int in {0} and the matching
        // count in {1}, while ItemCount above gets the count alone.
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineBuffDesc1"), (int)Utility.Game.MEDICINE_BUFF_STAT_PER, AddMedicineAtk);
        LbAddDesc[0].text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineBuffDesc2"), (int)Utility.Game.MEDICINE_BUFF_STAT_PER, AddMedicineDef);
        LbAddDesc[1].text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineBuffDesc3"), (int)Utility.Game.MEDICINE_BUFF_STAT_PER, AddMedicineHp);
        LbAddDesc[2].text = Utility.Game.stringBuilder.ToString();

        //======BUFF[s]
        for( int i = 0; i < LbBuffDesc.Length; ++i )
        {
            // Index i is cast straight to HeroInfo.EMedicineType, so the slot order must match
            // that enum's values 0, 1 and 2 for each buff text to land under the right item.
            LbBuffDesc[i].text = Utility.Game.GetMedicineBuffDesc((HeroInfo.EMedicineType)i);
        }
        //======BUFF[e]


        Utility.Game.stringBuilder.Length = 0;
    }

    public void OnClick_Confirm()
    {
        CloseWindow(true);
    }   
}
