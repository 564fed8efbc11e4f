/*
 * Drives the HUD's row of active-skill slots for one unit: per slot an icon, a radial cooldown
 * overlay, a remaining-seconds label and a ready effect. Awake sizes all per-slot arrays from the
 * number of children under Background and finds each slot's widgets by numbered names. SetOwner
 * chooses which of the unit's skills fill the slots and points button messages at the
 * GameController. Each frame, Update enables or disables the buttons depending on whether the unit
 * can be controlled, and redraws every cooldown as the longest of the skill's own, the team's
 * global and the unit's cooldown. GetActiveSkill maps a slot index back to its skill.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIActiveSkillSet : MonoBehaviour
{
    //UI요소
    UISprite[] UI_ActiveSkills;
    UIButton[] UI_Button_ActiveSkills; //각 버튼에 붙어있던 컴포넌트를 떼어놓는다.
    UISprite[] UI_ActiveSkills_CoolTime;
    GameObject[] SkillActiveEffect;
    /// <summary>
    /// Remaining time seen in the previous frame for each slot; it is used to catch the frame where
    /// a cooldown reaches zero.
    /// </summary>
    float[] fOldRemainTime;
    UILabel[] UILabel_ActiveSkills_CoolTime;
    GameObject[] Background_Skill;

    //골드로거 컨트롤
    GameController GC;

    //스킬의 주인
    Unit Owner;

    /// <summary>
    /// Skills shown in the slots, in slot order; SetOwner rebuilds it.
    /// </summary>
    List<Skill> SkillPtrList = new List<Skill>();

    void Awake()
    {
        //----------------------

        Transform tr = transform;

        // The slot count comes from the children of Background, so every numbered widget
        // (ActiveSkill1 to N, its _CoolTime and _CoolTime_Label, and BackgroundN) must exist for
        // each slot; only the effect panels may be missing.
        int iSkillSlotCount = tr.FindChild("Background").GetChildCount();

        //액티브 스킬
        this.UI_ActiveSkills = new UISprite[iSkillSlotCount];
        //액티브 스킬 버튼
        this.UI_Button_ActiveSkills = new UIButton[iSkillSlotCount];
        //액티브 스킬 쿨타임
        this.UI_ActiveSkills_CoolTime = new UISprite[iSkillSlotCount];
        //액티브 스킬 시전 효과
        this.SkillActiveEffect = new GameObject[iSkillSlotCount];
        //이전 남은 쿨타임
        this.fOldRemainTime = new float[iSkillSlotCount];
        //액티브 스킬 쿨타임 글자
        this.UILabel_ActiveSkills_CoolTime = new UILabel[iSkillSlotCount];
        //액티브 스킬 배경.
        Background_Skill = new GameObject[iSkillSlotCount];
        //----------------------

        //1 2 3 이런식으로 가기위한 string 처리
        Utility.Game.stringBuilder.Length = 0;


        //각 UI 스킬의
        for (int i = 0; i < UI_ActiveSkills.Length; i++)
        {
            // Names are 1-based: slot 0 looks up "ActiveSkill1". The shared builder is emptied
            // after each name.
            Utility.Game.stringBuilder.AppendFormat("ActiveSkill{0}", i + 1);
            this.UI_ActiveSkills[i] = tr.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UISprite>();
            Utility.Game.stringBuilder.Length = 0;
        }

        //각 버튼에 붙어있던 컴포넌트를 떼어놓는다.
        for (int i = 0; i < UI_Button_ActiveSkills.Length; i++)
        {
            Utility.Game.stringBuilder.AppendFormat("ActiveSkill{0}", i + 1);
            this.UI_Button_ActiveSkills[i] = tr.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UIButton>();
            // Buttons start disabled and stay so until Update sees that the owner can be
            // controlled.
            this.UI_Button_ActiveSkills[i].enabled = false;
            Utility.Game.stringBuilder.Length = 0;
        }

        for (int i = 0; i < this.UI_ActiveSkills_CoolTime.Length; i++)
        {
            Utility.Game.stringBuilder.AppendFormat("ActiveSkill{0}_CoolTime", i + 1);
            this.UI_ActiveSkills_CoolTime[i] = tr.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UISprite>();
            Utility.Game.stringBuilder.Length = 0;
        }

        for (int i = 0; i < this.SkillActiveEffect.Length; i++)
        {
            Utility.Game.stringBuilder.AppendFormat("PanelAutoSkillEffect{0}", i + 1);
            Transform tf = tr.FindChild(Utility.Game.stringBuilder.ToString());
            // A missing effect panel is allowed; its entry stays null, and Update checks for that
            // before using it.
            if (tf != null)
            {
                this.SkillActiveEffect[i] = tf.gameObject;
                this.SkillActiveEffect[i].SetActive(false);
            }
            Utility.Game.stringBuilder.Length = 0;
        }

        for (int i = 0; i < UILabel_ActiveSkills_CoolTime.Length; i++)
        {
            Utility.Game.stringBuilder.AppendFormat("ActiveSkill{0}_CoolTime_Label", i + 1);
            this.UILabel_ActiveSkills_CoolTime[i] = tr.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>();
            Utility.Game.stringBuilder.Length = 0;
        }

        for (int i = 0; i < Background_Skill.Length; i++)
        {
            Utility.Game.stringBuilder.AppendFormat("Background/Background{0}", i + 1);
            this.Background_Skill[i] = tr.FindChild(Utility.Game.stringBuilder.ToString()).gameObject;
            Utility.Game.stringBuilder.Length = 0;
        }
    }

    /// <summary>
    /// Points every UIButtonMessage under this object at the controller's GameObject; a null
    /// controller leaves the targets unchanged.
    /// </summary>
    void SetGC(GameController InGC)
    {
        UIButtonMessage[] arrayBtMsg = gameObject.GetComponentsInChildren<UIButtonMessage>();

        GC = InGC;
        if (GC != null)
        {
            //컨트롤러를 업데이트 하면 타겟 설정 해주기
            for (int i = 0; i < arrayBtMsg.Length; i++)
                arrayBtMsg[i].target = GC.gameObject;
        }
    }
    
    //UI를 설정하는 곳
    public void SetOwner(Unit InOwner, GameController InGC)
    {
        /*스킬 버튼 제어*/

        Owner = InOwner;

        // Buttons are retargeted only when the controller actually changes.
        if (this.GC != InGC)
        {
            SetGC(InGC);
        }

        SkillPtrList.Clear();
        // Boss, TDBoss and TDBoss_Tower units show only NORMAL-type skills, auto skills first and
        // then active ones; every other unit shows all of its active skills.
        if (InOwner.Res_Creature.CharType == ResCreature.eCharacterType.Boss
            || InOwner.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss
            || InOwner.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss_Tower)
        {
            for (int i = 0; i < InOwner.AutoSkills.Count; ++i)
            {
                if (InOwner.AutoSkills[i].Res_Skill.Type == ResSkill.SkillType.NORMAL)
                {
                    SkillPtrList.Add(InOwner.AutoSkills[i]);
                }
            }
            for (int i = 0; i < InOwner.ActiveSkills.Count; ++i)
            {
                if (InOwner.ActiveSkills[i].Res_Skill.Type == ResSkill.SkillType.NORMAL)
                {
                    SkillPtrList.Add(InOwner.ActiveSkills[i]);
                }
            }
        }
        else
        {
            SkillPtrList.AddRange(Owner.ActiveSkills);
        }

        int iIndex = 0;
        // The first min(skills, slots) slots are filled and the rest hidden: 2 skills in 4 slots
        // fill slots 0 and 1 and hide slots 2 and 3.
        int iCount = Mathf.Min(SkillPtrList.Count, UI_ActiveSkills.Length);
        for (; iIndex < iCount; ++iIndex)
        {
            SetActiveSkill(iIndex);
        }
        for (; iIndex < UI_ActiveSkills.Length; ++iIndex)
        {
            HideActiveSkill(iIndex);
        }

        /*END 스킬 버튼 제어*/
    }


    // 이 함수에서는 쿨타임 가져오고있음
    public void Update()
    {
        if (Owner == null)
            return;

        //액티브 스킬 버튼 잠금처리
        if (Owner.AICtrl.IsCanControl())
        {
            // Enables buttons from the front and stops at the first one already enabled; the
            // disable loop below works the same way, so once all buttons share a state, later
            // frames stop at index 0.
            for (int i = 0; i < this.UI_Button_ActiveSkills.Length; i++)
            {
                if (this.UI_Button_ActiveSkills[i].enabled == false)
                {
                    this.UI_Button_ActiveSkills[i].enabled = true;
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < this.UI_Button_ActiveSkills.Length; i++)
            {
                if (this.UI_Button_ActiveSkills[i].enabled == true)
                {
                    this.UI_Button_ActiveSkills[i].enabled = false;
                }
                else
                {
                    break;
                }
            }
        }

        //전역 쿨다운, 전역 쿨타임, 유닛 쿨다운을 체크
        float fGlobalTime = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
        float fGlobalTick = GC.GetGlobalCoolTime(Owner.GetTeamIndex());
        float fUnitTime = Owner.GetUnitCoolDownEndTime() - Time.time;

        // Whichever of the team's global cooldown and the unit's own cooldown ends later wins,
        // together with its total length, so the fill ratio is taken against that cooldown.
        if (fGlobalTime < fUnitTime)
        {
            fGlobalTime = fUnitTime;
            fGlobalTick = Owner.GetUnitCoolTime();
        }
        //스킬 쿨타임
        float fRemainTime = 0.0f;
        float fCoolTime = 0.0f;
        for (int i = 0; i < SkillPtrList.Count && i < UI_ActiveSkills_CoolTime.Length; i++)
        {
            GetSkill_CoolTime(i, ref fRemainTime, ref fCoolTime);

            // If the skill's own cooldown ends before the shared one, the slot shows the shared
            // cooldown instead.
            if (fRemainTime < fGlobalTime)
            {
                fRemainTime = fGlobalTime;
                fCoolTime = fGlobalTick;
            }

            // The effect turns on once, when the remaining time goes from nonzero to zero; since
            // fOldRemainTime starts at zero, a skill already ready on the first frame does not
            // trigger it, and this code never turns the effect off.
            if (this.fOldRemainTime[i] != 0.0f && fRemainTime == 0.0f && this.SkillActiveEffect[i] != null)
            {
                this.SkillActiveEffect[i].SetActive(true);
            }
            this.fOldRemainTime[i] = fRemainTime;

            //원에 y축기준 시계방향으로 -부터 사라진다.
            if (fRemainTime > 0.0f)
            {
                // For example, a 10 s cooldown with 3 s elapsed leaves 7, so the fill is 0.7; the
                // label rounds up, so 6.2 s shows "7", and it is cleared once the fill reaches
                // zero.
                UI_ActiveSkills_CoolTime[i].fillAmount = fRemainTime / fCoolTime;
            }
            else
            {
                this.UI_ActiveSkills_CoolTime[i].fillAmount = 0.0f;
            }
            string strText;

            if (UI_ActiveSkills_CoolTime[i].fillAmount > 0.0f)
            {
                strText = Mathf.CeilToInt(fRemainTime).ToString();
            }
            else
            {
                strText = string.Empty;
            }

            UILabel_ActiveSkills_CoolTime[i].text = strText;
                
        }
        //스킬 쿨타임
    }


    //////////////////////////////////////////////////////////////////////////////
    //스킬의 쿨타임을 체크하는 함수
    void GetSkill_CoolTime(int iIndex, ref float fRemainTime, ref float fCoolTime)
    {
        // Remaining time runs from the skill's StartTime: with an 8 s cooldown started 10 s ago,
        // fTick 10 is greater than 8, giving 0; if it started 5 s ago, 3 s remain.
        fCoolTime = SkillPtrList[iIndex].Res_Skill.CoolTime;
        float fTick = Time.time - SkillPtrList[iIndex].StartTime;

        if (fTick > fCoolTime)
        {
            fRemainTime = 0.0f;
        }
        else
        {
            fRemainTime = fCoolTime - fTick;
        }
    }


    //스킬의 UI를 설정하는 함수
    void SetActiveSkill(int InIndex)
    {
        if (Owner == null)
            return;

        if (this.Background_Skill[InIndex] != null)
        {
            this.Background_Skill[InIndex].SetActive(true);
        }

        this.UI_ActiveSkills[InIndex].gameObject.SetActive(true);

        // Same combination as in Update but without the unit cooldown, so the first frame after
        // SetOwner can differ until Update redraws.
        float fGlobalTime = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
        float fGlobalTick = GC.GetGlobalCoolTime(Owner.GetTeamIndex());

        float fRemainTime = 0.0f;
        float fCoolTime = 0.0f;
        GetSkill_CoolTime(InIndex, ref fRemainTime, ref fCoolTime);
        if (fRemainTime < fGlobalTime)
        {
            fRemainTime = fGlobalTime;
            fCoolTime = fGlobalTick;
        }


        //쿨타임 설정하기
        ResSkill ResSkillDataOwner = SkillPtrList[InIndex].Res_Skill;

        UI_ActiveSkills[InIndex].spriteName = ResSkillDataOwner.IconName;

        float fTimeAmount = 0.0f;
        if (fRemainTime > 0.0f)
        {
            fTimeAmount = fRemainTime / fCoolTime;
        }
        UI_ActiveSkills_CoolTime[InIndex].fillAmount = fTimeAmount;
        
        string message;
        if(fTimeAmount > 0.0f)
        {
            message = Mathf.CeilToInt(fRemainTime).ToString();
        }
        else
        {
            message = string.Empty;
        }

        UILabel_ActiveSkills_CoolTime[InIndex].text = message;
        //쿨타임 설정하기
    }
    //END 스킬의 UI를 설정하는 함수


    //스킬의 UI를 숨기는 함수
    void HideActiveSkill(int InIndex)
    {
        // Null checks let this run on partly built slots; clearing the sprite name keeps an old
        // icon from showing again.
        if (UI_ActiveSkills[InIndex] != null)
        {
            UI_ActiveSkills[InIndex].spriteName = string.Empty;
            UI_ActiveSkills[InIndex].gameObject.SetActive(false);
        }

        if (UI_ActiveSkills_CoolTime[InIndex] != null)
        {
            UI_ActiveSkills_CoolTime[InIndex].fillAmount = 0.0f;
        }

        if (UILabel_ActiveSkills_CoolTime[InIndex] != null)
        {
            UILabel_ActiveSkills_CoolTime[InIndex].text = string.Empty;
        }

        if (this.Background_Skill[InIndex] != null)
        {
            this.Background_Skill[InIndex].SetActive(false);
        }
    }
    //END 스킬의 UI를 숨기는 함수

    //스킬의 인덱스를 주면 Skill을 반환하는 함수
    public Skill GetActiveSkill(int InIndex)
    {
        //현재 InIndex index는 0번부터 시작하므로 Count와 비교시 =도 붙여야된다.
        if (SkillPtrList.Count <= InIndex)
        {
            //범위를 벗어남
            return null;
        }
        else
        {
            return SkillPtrList[InIndex];
        }
    }
}
