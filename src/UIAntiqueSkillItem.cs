/*
 * One skill entry in the antique mode UI. SetData stores the skill, the target hero and the skill
 * type and shows the name and description. OpenSkill asks AntiqueModeUI for a confirmation popup;
 * on confirm, WebProtocol_AntiqueSkillEnchant is sent, and the result is reported back to the
 * parent as success or failure.
 */
using UnityEngine;

public class UIAntiqueSkillItem : MonoBehaviour
{
    ResSkill skill = null;
    string TargetHeroSeq;
    AntiqueModeUI ParentUI = null;

    UILabel LbSkillDesc = null;

    //종류에 따른 전투 스킬인지, 분위기 스킬인지 저장해둡니다.
    int iSkillType = 0;

    public void InitUI(AntiqueModeUI InParentUI)
    {
        ParentUI = InParentUI;
        LbSkillDesc = transform.FindChild("LbSkillDesc").GetComponent<UILabel>();
    }

    public void SetData(ResSkill InSkill, string InTargetHeroSeq, int InSkillType)
    {
        skill = InSkill;
        TargetHeroSeq = InTargetHeroSeq;
        //현재 스킬 종류를 저장합니다.
        iSkillType = InSkillType;

        // NGUI color tags give the name and the description different tints.
        LbSkillDesc.text = string.Format("[FFFF00]{0}\n[FFF8CA]{1}", skill.Name, skill.Desc);
    }

    public void OpenSkill()
    {
        ParentUI.OnOpenSkillPopup(OnClickOpenSkill, skill.Name, iSkillType);
    }

    void OnClickOpenSkill(bool bResult)
    {
        if (bResult == true)
        {
            WebProtocol_AntiqueSkillEnchant ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueSkillEnchant)) as WebProtocol_AntiqueSkillEnchant;

            if (ptc != null)
            {
                ptc.HeroSeq = TargetHeroSeq;
                ptc.SkillIndex = skill.Index.ToString();
                ptc.SkillType = iSkillType.ToString();

                // The same handler serves both callbacks; a nonzero error code leaves the UI
                // unchanged.
                ptc.Request(AckEnchantSkill, AckEnchantSkill);
            }
        }
    }

    void AckEnchantSkill(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            WebProtocol_AntiqueSkillEnchant ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueSkillEnchant)) as WebProtocol_AntiqueSkillEnchant;

            // Success is read from the shared protocol instance after the response arrives.
            if (ptc.bIsSuccess)
            {
                ParentUI.OnSuccessSkillOpen(skill);
            }
            else
            {
                ParentUI.OnFailedSkillOpen();
            }
        }
    }
}
