/*
 * Covers the two ways the selected hero's skill tree changes. Rollback checks the reset cost from
 * the enter reply, asks for confirmation and sends the request; on success it shows the result
 * popup and moves the tree view one level down. Opening goes through OnOpenSkillPopup, which
 * stores the caller's result delegate, and then OnConfirmSkillEnchant, which checks costs,
 * disables all buttons and runs MixMaterial and a UI effect before EffectResult calls the
 * delegate. OnSuccessSkillOpen and OnFailedSkillOpen then fill the result popup.
 */
using UnityEngine;
using System.Collections;

public partial class AntiqueModeUI : MonoBehaviour 
{
	#region Button Command
	public void OnClickRollbackSkill()
	{
		// The pay type and cost shown on the button by AckAntiqueEnter are checked here; Gold and
		// Gem are stored as strings and parsed. A crystal shortage offers the recharge shop
		// through MessageBoxCallBack_NotEnoughCrystal.
		switch(EnterPtc.PayType_SkillReset)
		{
		case WebProtocol_AntiqueEnter.PayType.PT_Gold:
			if(int.Parse(Singleton<AccountInfo>.instance.Account.Gold) < EnterPtc.iCost_SkillReset)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughGold"));
				return;
			}
			break;
		
		case WebProtocol_AntiqueEnter.PayType.PT_Crystal:
			if(int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < EnterPtc.iCost_SkillReset)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("CostumeNotice04"), MessageBoxCallBack_NotEnoughCrystal);
				return;
			}
			break;

		case WebProtocol_AntiqueEnter.PayType.PT_Powder:
			if(Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num < EnterPtc.iCost_SkillReset)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("ErrorLowPowder"));
				return;
			}
			break;
		}

		int SkillIndex = 0;
		if(iTabIndex == 0)
			SkillIndex = (int)SelectedHeroInfo.TreeSkillIndex;
		else
			SkillIndex = (int)SelectedHeroInfo.TreeSkillIndex_Raid;

		// Level 5 is where the current skill's slot is found, and the skill in that slot one level
		// lower is what the rollback leads to.
		int PrevSkillIndex = GetPrevTreeSkill(SelectedHeroInfo.ResID, SkillIndex, 5, iTabIndex);
		ResSkill AfterSkill = ResouceManager.instance.GetResSkill(PrevSkillIndex);
		// Without that earlier skill, no confirmation is shown.
		if(AfterSkill == null)
			return;

		//{0}을 {1}으로 초기화하시겠습니까?
		sb.AppendFormat(Localization.Get("RollbackPopupDesc"), CurrentSkill.Name, AfterSkill.Name);
		string Confirm = sb.ToString();
		sb.Length = 0;

		// RollbackSkill receives the user's choice, and only a confirm sends the request.
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Confirm, RollbackSkill, null, Localization.Get("RollbackSkill"), Localization.Get("Cancel"));
	}

	void RollbackSkill(bool bResult)
	{
		if(bResult)
		{
			WebProtocol_AntiqueRollbackSkill RollbackPtc = (WebProtocol_AntiqueRollbackSkill)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueRollbackSkill));
			if(RollbackPtc != null)
			{
				// The request carries the hero, the skill index for the current tab, and the tab
				// as the skill type.
				RollbackPtc.hInfo = SelectedHeroInfo;

				if(iTabIndex == 0)
					RollbackPtc.SkillIndex = (int)SelectedHeroInfo.TreeSkillIndex;
				else
					RollbackPtc.SkillIndex = (int)SelectedHeroInfo.TreeSkillIndex_Raid;

				RollbackPtc.SkillType = iTabIndex;

				RollbackPtc.Request(AckRollbackSkill, AckRollbackSkill);
			}
		}
	}

	/// <summary>
	/// Only a successful reply shows the result; on an error the view stays as it was.
	/// </summary>
	void AckRollbackSkill(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			WebProtocol_AntiqueRollbackSkill RollbackPtc = (WebProtocol_AntiqueRollbackSkill)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueRollbackSkill));
			SetRollbackSkillPopup(RollbackPtc.SkillIndex);
		}
	}

	/// <summary>
	/// Fills the popup with the old skill in red, the new skill in yellow and a green success line,
	/// then rebuilds the hero view from SelectedHeroInfo.
	/// </summary>
	void SetRollbackSkillPopup(int SkillIndex)
	{
		string OldData;
		if(CurrentSkill == null)
		{
			OldData = Localization.Get("NoneText");
		}
		else
		{
			sb.AppendFormat("[FF0000]{0}\n[FFF8CA]{1}", CurrentSkill.Name, CurrentSkill.Desc);
			OldData = sb.ToString();
			sb.Length = 0;
		}
		LbOldSkillDesc.text = OldData;

		ResSkill NextSkill = ResouceManager.instance.GetResSkill(SkillIndex);
		if(NextSkill != null)
		{
			sb.AppendFormat("[FFFF00]{0}\n[FFF8CA]{1}", NextSkill.Name, NextSkill.Desc);
			LbNewSkillDesc.text = sb.ToString();
			sb.Length = 0;
		}

		sb.Append("[00FF00]");
		sb.Append(Localization.Get("SuccessRollbackSkill"));
		LbDescription.text = sb.ToString();
		sb.Length = 0;

		LbTitle.text = Localization.Get("RollbackSkill");

		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
		Singleton<UIEffectManager>.instance.PlayLight();
		SkillOpenUI.SetActive(true);

		//-----------------------------------
		SelectHeroItem.SetHeroInfo(SelectedHeroInfo);

		if(iTabIndex == 0)
			NextSkill = ResouceManager.instance.GetResSkill((int)SelectedHeroInfo.TreeSkillIndex);
		else
			NextSkill = ResouceManager.instance.GetResSkill((int)SelectedHeroInfo.TreeSkillIndex_Raid);

		if(NextSkill != null)
		{
			sb.AppendFormat("{0}\n[FFF8CA]{1}", NextSkill.Name, NextSkill.Desc);
			LbHeroSkillDesc.text = sb.ToString();
			sb.Length = 0;

			// The view moves down one level because a rollback undoes one tree level; for example,
			// a view at level 6 goes back to 5. CurrentSkill is updated after the list is rebuilt.
			SetSkillTreeInfo(iShowSkillLevel - 1);
			CurrentSkill = NextSkill;
		}
	}

	/// <summary>
	/// Finds which of the five slots holds CurSkillIndex at SkillLevel and returns the skill in the
	/// same slot one level lower; for example, a match in SkillIndex03 at level 5 returns level 4's
	/// SkillIndex03. Returns 0 when no slot matches or either tree is missing.
	/// </summary>
	public int GetPrevTreeSkill(int HeroIndex, int CurSkillIndex, int SkillLevel, int SkillType)
	{
		int SkillKind = 0;

		ResSkillTree CurSkillTree = ResouceManager.instance.GetResSkillTree(HeroIndex, SkillLevel, SkillType);
		if(CurSkillTree != null)
		{
			if(CurSkillIndex == CurSkillTree.SkillIndex01)
				SkillKind = 1;
			else if(CurSkillIndex == CurSkillTree.SkillIndex02)
				SkillKind = 2;
			else if(CurSkillIndex == CurSkillTree.SkillIndex03)
				SkillKind = 3;
			else if(CurSkillIndex == CurSkillTree.SkillIndex04)
				SkillKind = 4;
			else if(CurSkillIndex == CurSkillTree.SkillIndex05)
				SkillKind = 5;
		}

		--SkillLevel;
		ResSkillTree BeforeSkillTree = ResouceManager.instance.GetResSkillTree(HeroIndex, SkillLevel, SkillType);
		if(BeforeSkillTree != null)
		{
			switch(SkillKind)
			{
			case 1:
				return BeforeSkillTree.SkillIndex01;
			case 2:
				return BeforeSkillTree.SkillIndex02;
			case 3:
				return BeforeSkillTree.SkillIndex03;
			case 4:
				return BeforeSkillTree.SkillIndex04;
			case 5:
				return BeforeSkillTree.SkillIndex05;
			}
		}

		return 0;
	}
	#endregion

	#region Function
	/// <summary>
	/// Receives the newly opened skill and shows the old and new skills. CurrentSkill is then
	/// reloaded from the hero's tree index for the current tab, and the list advances to
	/// iShowSkillLevel plus 1.
	/// </summary>
	public void OnSuccessSkillOpen(ResSkill OpenSkill)
	{
		string OldData;
		if(CurrentSkill == null)
		{
			OldData = Localization.Get("NoneText");
		}
		else
		{
			sb.AppendFormat("[FFFF00]{0}\n[FFF8CA]{1}", CurrentSkill.Name, CurrentSkill.Desc);
			OldData = sb.ToString();
			sb.Length = 0;
		}
		LbOldSkillDesc.text = OldData;

		sb.AppendFormat("[FFFF00]{0}\n[FFF8CA]{1}", OpenSkill.Name, OpenSkill.Desc);
		LbNewSkillDesc.text = sb.ToString();
		sb.Length = 0;

		sb.Append("[00FF00]");
		sb.Append(Localization.Get("OpenSkillSuccessDesc"));
		LbDescription.text = sb.ToString();
		sb.Length = 0;

		LbTitle.text = Localization.Get("OpenSkillSuccess");

		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
		Singleton<UIEffectManager>.instance.PlayLight();
		SkillOpenUI.SetActive(true);

		//-----------------------------------
		SelectHeroItem.SetHeroInfo(SelectedHeroInfo);
		
		int SelectedSkillIndex = 0;
		if(iTabIndex == 0)
			SelectedSkillIndex = (int)SelectedHeroInfo.TreeSkillIndex;
		else
			SelectedSkillIndex = (int)SelectedHeroInfo.TreeSkillIndex_Raid;

		CurrentSkill = ResouceManager.instance.GetResSkill(SelectedSkillIndex);

		if(CurrentSkill != null)
		{
			sb.AppendFormat("{0}\n[FFF8CA]{1}", CurrentSkill.Name, CurrentSkill.Desc);
			LbHeroSkillDesc.text = sb.ToString();
			sb.Length = 0;
			
			SetSkillTreeInfo(iShowSkillLevel + 1);
		}
	}
	
	public void OnFailedSkillOpen()
	{
		sb.Append(Localization.Get("EnchantPoint"));
		// Points are stored in hundredths of a percent, so 1250 shows as 12.5%. OldSkillPoint was
		// captured before the attempt; the new value is read from the hero for the current tab.
		sb.AppendFormat("\n[FFFFFF]{0:F1}%", OldSkillPoint / 100.0f);
		LbOldSkillDesc.text = sb.ToString();
		sb.Length = 0;
		
		sb.Append(Localization.Get("EnchantPoint"));
		if(iTabIndex == 0)
			sb.AppendFormat("\n[00FF00]{0:F1}%", SelectedHeroInfo.TreeSkillPoint / 100.0f);
		else
			sb.AppendFormat("\n[00FF00]{0:F1}%", SelectedHeroInfo.TreeSkillPoint_Raid / 100.0f);
		LbNewSkillDesc.text = sb.ToString();
		sb.Length = 0;
		
		sb.Append("[FF0000]");
		sb.Append(Localization.Get("OpenSkillFailDesc"));
		LbDescription.text = sb.ToString();
		sb.Length = 0;
		
		LbTitle.text = Localization.Get("OpenSkillFail");
		
		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantfail");
		SkillOpenUI.SetActive(true);
	}

	public void OnConfirmSkillOpen()
	{
		SkillOpenUI.SetActive(false);
	}

	public void OnOpenSkillPopup(ResultDelegate result, string SkillName, int iSkillType)
	{
		// The price depends on the hero's grade and the shown tree level; with no price row the
		// popup does not open and the delegate is not stored.
		ResSkillPrice Price = ResouceManager.instance.GetSkillEnchantPrice((int)(SelectedHeroInfo.Grade), iShowSkillLevel);
		if(Price == null)
			return;
			
		EnchantResultDele = result;
		
		sb.AppendFormat(Localization.Get("AntiqueOpenSkillDesc"), SkillName);
		LbSkillPopupDesc.text = sb.ToString();
		sb.Length = 0;
		
		sb.AppendFormat(Localization.Get("SkillPowderCost"), Price.PowderPrice);
		LbPowderCost.text = sb.ToString();
		sb.Length = 0;
		
		sb.AppendFormat(Localization.Get("SkillRelicCost"), Price.RelicPrice);
		LbRelicCost.text = sb.ToString();
		sb.Length = 0;
		
		// The rate and the bonus points are divided by 100 like the point display, so 3000 gives
		// 30.
		sb.AppendFormat(Localization.Get("SkillEnchantRate"), Price.EnchantRate/100.0f);
		LbEnchantRate.text = sb.ToString();
		sb.Length = 0;
		
		// The bonus uses the skill type passed by the caller, not iTabIndex.
		if(iSkillType == 0)
			sb.AppendFormat(Localization.Get("SkillBonusRate"), SelectedHeroInfo.TreeSkillPoint/100.0f);
		else
			sb.AppendFormat(Localization.Get("SkillBonusRate"), SelectedHeroInfo.TreeSkillPoint_Raid/100.0f);
		LbBonusRate.text = sb.ToString();
		sb.Length = 0;
		
		//-----------------------------------
		PnSkillEnchantBox.SetActive(true);
	}

	public void OnCloseSkillPopup()
	{
		PnSkillEnchantBox.SetActive(false);
	}

	public void OnConfirmSkillEnchant()
	{
		// bEffecting blocks a second confirm until EffectResult clears it.
		if(bEffecting)	return;
		
		ResSkillPrice Price = ResouceManager.instance.GetSkillEnchantPrice((int)(SelectedHeroInfo.Grade), iShowSkillLevel);
		if(Price == null)
			return;
		
		if(Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num < Price.PowderPrice)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("ErrorLowPowder"));
			return;
		}
		if(Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num < Price.RelicPrice)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("ErrorLowRelic"));
			return;
		}
		
		//-----------------------------------
		UIButton.DisableAll = true;
		bEffecting = true;

		// The point value before the attempt is kept for OnFailedSkillOpen.
		if(iTabIndex == 0)
			OldSkillPoint = SelectedHeroInfo.TreeSkillPoint;
		else
			OldSkillPoint = SelectedHeroInfo.TreeSkillPoint_Raid;

		StartCoroutine(MixMaterial(Vector3.zero));
	}
	
	/// <summary>
	/// Over one second both cost icons spin, shrink from full size to zero and move toward vTo, in
	/// steps 0.03 s apart while t/MaxTime goes from 0 to 1. Afterwards their positions are restored
	/// and the effect stage begins; their scale and rotation are restored in EffectResult.
	/// </summary>
	IEnumerator MixMaterial(Vector3 vTo)
	{
		float MaxTime = 1;
		float StartTime = Time.time;
		Vector3[] vFrom = new Vector3[2];
		for(int i=0; i<Consumes.Length; ++i)
		{
			vFrom[i] = Consumes[i].transform.localPosition;
		}
		Vector3 ScaleFrom = Vector3.one;
		Vector3 ScaleTo = Vector3.zero;
		
		while(true)
		{
			float t = Time.time - StartTime;
			if(MaxTime < t)
			{
				Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_disassemble");
				MoveMaterialResult(true);
				
				for(int i=0; i<Consumes.Length; ++i)
				{
					Consumes[i].transform.localPosition = vFrom[i];
				}
				//---------------------------------------------------

				yield break;
			}
			
			for(int i=0; i<Consumes.Length; ++i)
			{
				Consumes[i].transform.RotateAround(transform.forward, 0.2f);
				Consumes[i].transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t/MaxTime);
				Consumes[i].transform.localPosition = Vector3.Lerp(vFrom[i], vTo, t/MaxTime);
			}
			
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	void MoveMaterialResult(bool bResult)
	{
		if(!bResult)
			return;

		// EffectResult is this effect's callback, so the flow continues only when the effect
		// reports back.
		Singleton<UIEffectManager>.instance.PlayParentCallBack(7016, EffectParent, 2.5f, EffectResult);
	}
	
	/// <summary>
	/// Only a true result resets the icons, re-enables the buttons, clears bEffecting, closes the
	/// box and calls the delegate stored by OnOpenSkillPopup with true; a false result returns
	/// before any of these steps.
	/// </summary>
	void EffectResult(bool bResult)
	{
		if(!bResult)
			return;
		
		for(int i=0; i<Consumes.Length; ++i)
		{
			Consumes[i].transform.localScale = Vector3.one;
			Consumes[i].transform.localRotation = Quaternion.identity;
		}

		UIButton.DisableAll = false;
		bEffecting = false;
		PnSkillEnchantBox.SetActive(false);
		
		EnchantResultDele(true);
	}
	#endregion
}
