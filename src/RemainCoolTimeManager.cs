/*
 * Keeps skill cooldown start times consistent across a pause. SetEndTime records the pause time in
 * GameStartTimer and copies the StartTime of every unit's active skills, followed by its auto
 * skills with positive CoolTime, into one flat list. While paused, GetRemainedTime reads remaining
 * cooldowns from that list, shifted by the time since the pause. UpdateStartTime adds the pause
 * length to every entry and writes them back to the skills in the same order. Readers depend on
 * MyUnits and its skill lists matching what Register walked.
 */
using UnityEngine;
using System.Collections.Generic;

public class RemainCoolTimeManager
{
    public static float GameStartTimer = 0;
    static List<float> gCoolTimeList = new List<float>();
    public static bool IsExistCoolTimeList { get { return gCoolTimeList.Count > 0; } }

    public static bool bIsPauseTime = false;

    public static void GetRemainedTime(float InCurTime, GameController InGC, int UnitIndex, int ActiveSkillIndex, ref float fRemainedTime, ref float fCoolTime)
    {
        if (InGC == null)
            return;
        if (UnitIndex >= InGC.MyUnits.Count)
            return;
        if (ActiveSkillIndex >= InGC.MyUnits[UnitIndex].ActiveSkills.Count)
            return;

        if (gCoolTimeList.Count <= 0)
            return;

        // flatIndex follows the order Register uses: each unit's active skills, then its auto
        // skills with a cooldown.
        int flatIndex = 0;
        for (int k = 0; k < InGC.MyUnits.Count; k++)
        {
            Unit unit = InGC.MyUnits[k];
            if (unit == null)
                continue;

            for (int i = 0; i < unit.ActiveSkills.Count; i++)
            {
                if (UnitIndex == k && i == ActiveSkillIndex && gCoolTimeList.Count > flatIndex)
                {
                    // The saved start is shifted by InCurTime − GameStartTimer. For example, a
                    // start of 10, a pause at 20 and InCurTime 25 give 15; at Time.time 18, t is
                    // 3, and a CoolTime of 8 leaves 5.
                    float t = Time.time - (gCoolTimeList[flatIndex] + (InCurTime - GameStartTimer));
                    fCoolTime = unit.ActiveSkills[i].Res_Skill.CoolTime;
                    if (t > fCoolTime)
                        fRemainedTime = 0;
                    else
                        fRemainedTime = fCoolTime - t;

                    return;
                }
                flatIndex++;
            }

            for (int i = 0; i < unit.AutoSkills.Count; i++)
            {
                // Auto skills with a cooldown still advance flatIndex, so later units line up with
                // the list.
                if (unit.AutoSkills[i].Res_Skill.CoolTime > 0)
                    flatIndex++;
            }
        }
    }

    static void Register(GameController InGC)
    {
        Skill tmpSkill = null;
        for (int k = 0; k < InGC.MyUnits.Count; k++)
        {
            Unit unit = InGC.MyUnits[k];
            for (int i = 0; i < unit.ActiveSkills.Count; i++)
            {
                tmpSkill = unit.ActiveSkills[i];
                gCoolTimeList.Add(tmpSkill.StartTime);
            }
            for (int i = 0; i < unit.AutoSkills.Count; i++)
            {
                tmpSkill = unit.AutoSkills[i];
                if (tmpSkill.Res_Skill.CoolTime > 0)
                {
                    gCoolTimeList.Add(tmpSkill.StartTime);
                }
            }
        }
    }

    public static void UnRegister()
    {
        gCoolTimeList.Clear();
        GameStartTimer = -9999;
        bIsPauseTime = false;
    }

    public static void SetEndTime(GameController InGC)
    {
        GameStartTimer = Time.time;
        gCoolTimeList.Clear();
        Register(InGC);

        // Marks the paused state; UpdateStartTime clears it and UnRegister resets it.
        bIsPauseTime = true;
    }

    public static void UpdateStartTime(float InCurTime, GameController InGC)
    {
        if (gCoolTimeList.Count > 0)
        {
            int idx = 0;
            for (idx = 0; idx < gCoolTimeList.Count; idx++)
            {
                // Shifts each start by the pause length so the pause does not count toward
                // cooldown: a start of 10, a pause at 20 and a resume at 25 give 15.
                gCoolTimeList[idx] += InCurTime - GameStartTimer;
            }
            Skill tmpSkill = null;
            idx = 0;
            for (int k = 0; k < InGC.MyUnits.Count; k++)
            {
                Unit unit = InGC.MyUnits[k];
                for (int i = 0; i < unit.ActiveSkills.Count; i++)
                {
                    tmpSkill = unit.ActiveSkills[i];
                    // idx must follow Register's order exactly; if it does not, a skill receives
                    // another skill's start time or the index runs past the list.
                    tmpSkill.StartTime = gCoolTimeList[idx++];
                }
                for (int i = 0; i < unit.AutoSkills.Count; i++)
                {
                    tmpSkill = unit.AutoSkills[i];
                    if (tmpSkill.Res_Skill.CoolTime > 0)
                    {
                        tmpSkill.StartTime = gCoolTimeList[idx++];
                    }
                }
            }
        }

        bIsPauseTime = false;
    }
}
