/*
 * Shows one hero's battle result with an animated experience bar. InitUI binds the labels and the
 * level-up effect and hides the experience display, and SetHero loads the hero. UpdateResult
 * writes the title and, on a win only, shows the display and calls PlayResult. PlayResult turns
 * the old and new experience into percentages of their level and passes them to the
 * AnimateRaiseEXP coroutine. One StringBuilder is reused for all label text and is cleared after
 * each use.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class UIBattleMsg_UnitResult_Antique : MonoBehaviour
{
	UILabel LbGlobalBuff;
	UILabel LbPartyTitle;

	public HeroItemElement MyUnitElement = new HeroItemElement();

	UILabel LbOldEXP;
	UILabel LbNewEXP;
	GameObject SpEXPDisplay;
	GameObject EffLevelUp;

	StringBuilder sb = new StringBuilder();

	public UIBattleMsg_UnitResult_Antique()
	{
	}

	public void InitUI()
	{
		EffLevelUp = transform.FindChild("BattleResultParty/Formation/HeroInfo/EffLevelUp").gameObject;
		EffLevelUp.SetActive(false);
		MyUnitElement.Init(transform.FindChild("BattleResultParty/Formation/HeroInfo").gameObject);

		LbPartyTitle = transform.FindChild("LeftTitle/Label_PartyTitle").GetComponent<UILabel>();
		SpEXPDisplay = transform.FindChild("BattleResultParty/SpEXPDisplay").gameObject;
		LbOldEXP = SpEXPDisplay.transform.FindChild("LbOldExpPer").GetComponent<UILabel>();
		LbNewEXP = SpEXPDisplay.transform.FindChild("LbNewExpPer").GetComponent<UILabel>();
		SpEXPDisplay.SetActive(false);

		LbGlobalBuff = transform.FindChild("BattleResultParty/LbExpBuff").GetComponent<UILabel>();

		// Sums Value1 of each HeroExpUp buff in effect; a total of zero hides the buff label
		// instead.
		float exp = 0.0f;
		if(WebClientController.instance.IsUsable)
		{
			for(int i = 0; i < AccountInfo.instance.gBuffArray.Length; ++i)
			{
				if(AccountInfo.instance.gBuffArray[i].consumeType == 0)
					continue;

				ResGlobalBuff res = ResouceManager.instance.GetResGlobalBuff(int.Parse(AccountInfo.instance.gBuffArray[i].BuffIndex));
				if(res.BuffType == ResGlobalBuff.EBuffType.HeroExpUp && AccountInfo.instance.CheckGlobalBuffCool(i))
					exp += res.Value1;
			}

			if(AccountInfo.instance.CheckUseEventBuff())
			{
				ResGlobalBuff res = ResouceManager.instance.GetResGlobalBuff(AccountInfo.instance.eventBuff.BuffIndex);
				if(res != null && res.BuffType == ResGlobalBuff.EBuffType.HeroExpUp)
					exp += res.Value1;
			}
		}

		if(exp > 0)
		{
			sb.AppendFormat(Localization.Get("BattleUIExpBuff"), exp);
			LbGlobalBuff.text = sb.ToString();
			sb.Length = 0;
		}
		else
		{
			LbGlobalBuff.gameObject.SetActive(false);
		}
	}

	public void SetHero(HeroInfo hInfo)
	{
		MyUnitElement.SetHeroInfo(hInfo);
	}

	public void UpdateResult(bool bWin, bool bAnim = false)
	{
		if(bWin)
		{
			sb.AppendFormat("[00FF00]{0}", Localization.Get("MissionWin"));
			LbPartyTitle.text = sb.ToString();
			sb.Length = 0;

			SpEXPDisplay.SetActive(true);
			PlayResult();
		}
		else
		{
			sb.AppendFormat("[FF0000]{0}", Localization.Get("MissionFailed"));
			LbPartyTitle.text = sb.ToString();
			sb.Length = 0;
		}
	}

	public void PlayResult()
	{
		if(MyUnitElement.heroInfo == null)
			return;

		// Levels are cut to int. Each percentage is the progress within that level's band. For
		// example, if GetExp gives 100 for the level and 300 for the next, a PrevExp of 150 yields
		// (150-100)/200*100 = 25, shown as "25.000%". Negative results are clamped to 0.
		int prevLv = (int)MyUnitElement.heroInfo.PrevLevel;
		int nextLv = (int)MyUnitElement.heroInfo.Level;

		float lowEXP = ResouceManager.instance.GetExp(prevLv, MyUnitElement.heroInfo.IsImmortalWarrior);
		float highEXP = ResouceManager.instance.GetExp(prevLv + 1, MyUnitElement.heroInfo.IsImmortalWarrior);
		float diffEXP = highEXP - lowEXP;

		float prevExpPer = (MyUnitElement.heroInfo.PrevExp - lowEXP) / diffEXP * 100.0f;
		if(prevExpPer < 0) prevExpPer = 0;

		sb.AppendFormat("{0:F3}%", prevExpPer);
		LbOldEXP.text = sb.ToString();
		sb.Length = 0;
		
		// The number of levels gained, which sets how many level-up steps play before the final
		// fill.
		int IncCount = nextLv - prevLv;
		
		lowEXP = ResouceManager.instance.GetExp(nextLv, MyUnitElement.heroInfo.IsImmortalWarrior);
		highEXP = ResouceManager.instance.GetExp(nextLv + 1, MyUnitElement.heroInfo.IsImmortalWarrior);
		diffEXP = highEXP - lowEXP;

		float newExpPer = (MyUnitElement.heroInfo.Exp - lowEXP) / diffEXP * 100.0f;
		if(newExpPer < 0) newExpPer = 0;

		StartCoroutine(AnimateRaiseEXP(prevExpPer, newExpPer, 1.4f, IncCount));
	}

	/// <summary>
	/// Runs in two phases and rewrites LbNewEXP about every 0.05 seconds. While level-ups remain,
	/// the bar lerps from From toward 100% over one second. After that second, each pass sets From
	/// to 0, counts down one level, shows that level, restarts the level-up effect and plays its
	/// sound if it is not already playing. The second phase lerps from From to To over IncMaxTime
	/// seconds and ends by writing To exactly.
	/// </summary>
	IEnumerator AnimateRaiseEXP(float From, float To, float IncMaxTime, int UpCount)
	{
		int CurLevel = (int)MyUnitElement.heroInfo.Level;

		float StartTime = Time.time;
		float Score = From;
		float value = 0.0f;

		while(UpCount > 0)
		{
			value = Time.time - StartTime;

			if(value > 1.0f)
			{
				From = 0;

				sb.AppendFormat("{0:F3}%", From);
				LbNewEXP.text = sb.ToString();
				sb.Length = 0;

				--UpCount;

				MyUnitElement.SetLevel(CurLevel - UpCount);

				// Switching the effect off first lets it restart when it is still active from an
				// earlier level.
				if(EffLevelUp.activeSelf)
					EffLevelUp.SetActive(false);
				EffLevelUp.SetActive(true);

				if(!SoundManager.instance.IsPlayedSound("sound_Ui_combat_level_up"))
					SoundManager.instance.Active(null, "sound_Ui_combat_level_up");
			}

			Score = Mathf.Lerp(From, 100.0f, value / 1.0f);

			sb.AppendFormat("{0:F3}%", Score);
			LbNewEXP.text = sb.ToString();
			sb.Length = 0;

			yield return new WaitForSeconds(0.05f);
		}

		StartTime = Time.time;

		SoundManager.instance.Active(null, "sound_Ui_combat_result_count");

		while(true)
		{
			value = Time.time - StartTime;

			if(IncMaxTime < value)
			{
				sb.AppendFormat("{0:F3}%", To);
				LbNewEXP.text = sb.ToString();
				sb.Length = 0;
				yield break;
			}

			Score = Mathf.Lerp(From, To, value / IncMaxTime);

			sb.AppendFormat("{0:F3}%", Score);
			LbNewEXP.text = sb.ToString();
			sb.Length = 0;

			yield return new WaitForSeconds(0.05f);
		}
	}
}
