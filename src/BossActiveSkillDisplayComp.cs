/*
 * Drives a boss panel of up to five skill icons with cooldown masks, plus a cry-step bar.
 * InitSkillUI must run first to bind and hide the widgets. AddBoss then shows one icon per active
 * skill, and Update_SkillUI refreshes the masks on each call.
 */
using UnityEngine;

//// 타워 디펜스 보스의 액티브 스킬 아이콘과 쿨타임 표시
public class BossActiveSkillDisplayComp
{
	const int MaxSkill = 5;

	Unit Boss;
	GameController GC;
	UISprite[] SkillIcons = new UISprite[MaxSkill];
	UISprite[] CoolTimeMasks = new UISprite[MaxSkill];
	UISprite CryStepBar;

	public void InitSkillUI(Transform BossPanel)
	{
		for (int i = 0; i < MaxSkill; ++i)
		{
			// Children are named BossSkill1 to BossSkill5, while array indexes run 0 to 4.
			Transform tr = BossPanel.FindChild("BossSkill" + (i + 1));
			SkillIcons[i] = tr.GetComponent<UISprite>();
			CoolTimeMasks[i] = tr.FindChild("CoolTime").GetComponent<UISprite>();
			tr.gameObject.SetActive(false);
		}
		CryStepBar = BossPanel.FindChild("CryStep").GetComponent<UISprite>();
	}

	public void AddBoss(Unit InBoss, GameController InGC)
	{
		Boss = InBoss;
		GC = InGC;
		for (int i = 0; i < MaxSkill; ++i)
		{
			Skill sk = GetActiveBossSkill(i);
			SkillIcons[i].gameObject.SetActive(sk != null);
			if (sk != null)
			{
				SkillIcons[i].spriteName = sk.Res_Skill.IconName;
			}
		}
	}

	public void RemoveBoss()
	{
		Boss = null;
		for (int i = 0; i < MaxSkill; ++i)
		{
			SkillIcons[i].gameObject.SetActive(false);
		}
	}

	public Skill GetActiveBossSkill(int iIndex)
	{
		if (Boss == null || iIndex < 0 || iIndex >= Boss.ActiveSkills.Count)
		{
			return null;
		}
		return Boss.ActiveSkills[iIndex];
	}

	public void Update_SkillUI()
	{
		if (Boss == null)
		{
			return;
		}
		for (int i = 0; i < MaxSkill; ++i)
		{
			float fRemain = 0f;
			float fCool = 0f;
			Boss.GetActiveSkill_CoolTime(i, ref fRemain, ref fCool);
			// The mask shows the remaining fraction: 3 s left of a 12 s cooldown fills 0.25, and a
			// zero cooldown empties it.
			CoolTimeMasks[i].fillAmount = (fCool > 0f) ? fRemain / fCool : 0f;
		}
	}

	public void Update_DisplayBossCryStep(float InCryStep)
	{
		// Values outside 0..1 are clamped.
		CryStepBar.fillAmount = Mathf.Clamp01(InCryStep);
	}
}
