/*
 * Shows one arena formation choice. SetData casts the index to a formation type, writes the
 * formation's name and its three stat values from the formation skill, and places the numbered
 * stones on a grid taken from the formation table. InitUI must run first, because it stores the
 * parent object and hides the selection frame. A click on an unselected form sends SelectFormation
 * with its index to the parent.
 */
using UnityEngine;

public class UIArenaPartyForm : MonoBehaviour
{
    /// <summary>
    /// Grid spacing in local units. The y step is negative, so higher rows are placed further down.
    /// </summary>
    const float xPer = 31.0f;
    const float yPer = -31.0f;

    Vector2 BasePos = new Vector2(15.0f, -14.0f);

    int Index;

    GameObject ParentUI;
    GameObject SelectLine;

    public void InitUI(GameObject InParentUI)
    {
        ParentUI = InParentUI;

        SelectLine = transform.FindChild("SpSelect").gameObject;
        SelectLine.SetActive(false);
    }

    public void SetData(int InIndex)
    {
        Index = InIndex;

        // The index is used directly as the enum value, so it must match an EFormationType member.
        ArenaFormationTable.EFormationType Form = (ArenaFormationTable.EFormationType)Index;

        UILabel LbTitle = transform.FindChild("LbAttack").GetComponent<UILabel>();
        LbTitle.text = Singleton<ArenaFormationTable>.instance.GetFormationName(Form);

        ResSkill formationRes = ResouceManager.instance.GetResSkill(Singleton<ArenaFormationTable>.instance.GetFormationSkillIndex(Form));
        // If no skill resource is found, the three value labels keep whatever text they already
        // had.
        if(null != formationRes)
        {
            UILabel LbValue01 = transform.FindChild("LbValue01").GetComponent<UILabel>();
            LbValue01.text = string.Format(Localization.Get("ArenaAtkValue"), formationRes.Param_1);

            UILabel LbValue02 = transform.FindChild("LbValue02").GetComponent<UILabel>();
            LbValue02.text = string.Format(Localization.Get("ArenaDefValue"), formationRes.Param_2);

            UILabel LbValue03 = transform.FindChild("LbValue03").GetComponent<UILabel>();
            LbValue03.text = string.Format(Localization.Get("ArenaHPValue"), formationRes.Param_3);
        }

        Transform Stone = transform.FindChild("Stones");
        int nCount = Stone.childCount;
        // Stone i is placed at BasePos plus (31 × column, −31 × row). For example, matrix (2,1)
        // gives (77, −45). Its label shows i + 1.
        for (int i = 0; i < nCount; ++i)
        {
            Vector2 Pos = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex(i, Form);
            Stone.GetChild(i).transform.localPosition = new Vector3(BasePos.x + xPer * Pos.x, BasePos.y + yPer * Pos.y);
            UILabel LbText = Stone.GetChild(i).transform.FindChild("Label").GetComponent<UILabel>();
            LbText.text = (i + 1).ToString();
        }
    }

    public void SetSelect(bool bActive)
    {
        if (SelectLine.activeSelf == bActive)
            return;

        SelectLine.SetActive(bActive);
    }

    void OnClick()
    {
        if (UIButton.DisableAll)
            return;

        // Clicking the form that is already selected does nothing.
        if (SelectLine.activeSelf)
            return;

        ParentUI.SendMessage("SelectFormation", Index);
    }
}
