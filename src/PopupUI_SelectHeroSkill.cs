/*
 * Lets the player pick two different skills for one hero from that hero's skill list, then hands
 * the chosen skill IDs to PopupUI_FreeSelect. Each of the two panels holds an index into
 * ListSkillList that its prev/next buttons step within bounds, and UpdateNameDesc redraws that
 * panel's name and description from the index. OpenWindow must run first, since it loads the list
 * and resets both indices to 0, so both panels start on the same skill. Decision validates the
 * choice and asks for confirmation, and only a yes in the callback submits and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class PopupUI_SelectHeroSkill : Singleton_PrefabUI<PopupUI_SelectHeroSkill>
{
	private int iSelectedHeroIndex;
	
	private UILabel lbDesc1;
	private UILabel lbDesc2;

	private UILabel lbName1;
	private UILabel lbName2;			// SP_SkillName/Label_SkillName

	/// <summary>
	/// These are positions in ListSkillList, not skill IDs. The IDs are looked up only when a skill
	/// is shown or submitted.
	/// </summary>
	private int iSelectOrder1;			// set index ..
	private int iSelectOrder2;

	private List<int> ListSkillList;
	
	override public void Init()
	{
		base.Init();

		gameObject.SetActive(false);

		// param..
		lbDesc1 = transform.FindChild("Anchor_Center/Panel/Foreground_1/Label_Desc").GetComponent<UILabel>();
		lbDesc2 = transform.FindChild("Anchor_Center/Panel/Foreground_2/Label_Desc").GetComponent<UILabel>();

		lbName1 = transform.FindChild("Anchor_Center/Panel/Foreground_1/SP_SkillName/Label_SkillName").GetComponent<UILabel>();
		lbName2 = transform.FindChild("Anchor_Center/Panel/Foreground_2/SP_SkillName/Label_SkillName").GetComponent<UILabel>();

		UILabel lbTemp = transform.FindChild("Anchor_Center/Panel/Foreground_1/Label").GetComponent<UILabel>();
		// Both header labels use the same localized format, filled with panel number 1 or 2.
		lbTemp.text = string.Format(Localization.Get("SelectHeroSKillNumber"), 1);

		lbTemp = transform.FindChild("Anchor_Center/Panel/Foreground_2/Label").GetComponent<UILabel>();
		lbTemp.text = string.Format(Localization.Get("SelectHeroSKillNumber"), 2);
	
	}

	public void OpenWindow(int iHeroIndex)
	{
		OpenWindow(null);

		iSelectedHeroIndex = iHeroIndex;

		// Both panels start on index 0, so the player must move at least one before Decision
		// accepts.
		iSelectOrder1 = iSelectOrder2 = 0;

		if(ListSkillList != null)
		{
			ListSkillList.Clear();
		}
		ListSkillList = ResouceManager.instance.GetSoulMasterHeroSkillList(iSelectedHeroIndex);
		// With an empty list the labels are left untouched, and Decision rejects any index.
		if(ListSkillList.Count <= 0)
		{
			return;
		}

		UpdateNameDesc(true);
		UpdateNameDesc(false);
	}
	
	public void OnClick_Cancel()
	{
		CloseWindow();
	}

	public void OnClick_Decision()
	{
		ResCreature resHero = ResouceManager.instance.GetRes(iSelectedHeroIndex);
		if(resHero == null)
		{
			return;
		}

		// Both indices are range-checked here because Next on an empty list sets an index to -1,
		// from Math.Min(1, -1).
		if(iSelectOrder1 < 0 || iSelectOrder1 >= ListSkillList.Count)
		{
			return;
		}
		if(iSelectOrder2 < 0 || iSelectOrder2 >= ListSkillList.Count)
		{
			return;
		}

		// Equal indices mean the same skill in both slots, which is refused with a notice.
		if(iSelectOrder1 == iSelectOrder2)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("SelectHeroSkillDuplicate"), null
			                                                        , null, null, null, TextAlignment.Left ,"Sound_Ui_lobby_button_click");
			return;
		}

		ResSkill resSkill = ResouceManager.instance.GetResSkill(ListSkillList[iSelectOrder1]);
		ResSkill resSkill2 = ResouceManager.instance.GetResSkill(ListSkillList[iSelectOrder2]);		
		if(resSkill == null || resSkill2 == null)
		{
			return;
		}

		string strContent = string.Format(Localization.Get("NoticeFreeSelectImmortal"), resHero.GetHeroName(), resSkill.Name, resSkill2.Name);
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, strContent, new ResultDelegate(MessageBoxCallback_Decision)
		                                                        , null, null, null, TextAlignment.Center ,"Sound_Ui_lobby_button_click");

	}
	
	public void MessageBoxCallback_Decision(bool bResult)
	{
		if(bResult == false) return;
		
		// Passes the list values, which are the skill IDs, in slot order.
		Singleton_PrefabUI<PopupUI_FreeSelect>.instance.SelectHeroSkillConfirm(ListSkillList[iSelectOrder1], ListSkillList[iSelectOrder2]);
		
		OnClick_Cancel();
	}

	public void OnClick_Skill1_Prev()
	{
		iSelectOrder1 = System.Math.Max(iSelectOrder1 -1, 0);
		UpdateNameDesc(true);
	}

	public void OnClick_Skill1_Next()
	{
		// Clamped to the last entry, so with 3 skills, Next from index 2 stays at 2.
		iSelectOrder1 = System.Math.Min(iSelectOrder1 +1, ListSkillList.Count - 1);
		UpdateNameDesc(true);
	}

	public void OnClick_Skill2_Prev()
	{
		iSelectOrder2 = System.Math.Max(iSelectOrder2 -1, 0);
		UpdateNameDesc(false);
	}

	public void OnClick_Skill2_Next()
	{
		iSelectOrder2 = System.Math.Min(iSelectOrder2 +1, ListSkillList.Count - 1);
		UpdateNameDesc(false);
	}

	/// <summary>
	/// bUp true selects panel 1's labels and index, and false selects panel 2's. It returns without
	/// changes on an empty list, an out-of-range index or a missing skill resource.
	/// </summary>
	private void UpdateNameDesc(bool bUp)
	{
		if(ListSkillList.Count <= 0)
		{
			return;
		}

		UILabel lbtemp1 = lbName1;
		UILabel lbtemp2 = lbDesc1;
		int iOrder = iSelectOrder1;
		if(bUp == false)
		{
			lbtemp1 = lbName2;
			lbtemp2 = lbDesc2;
			iOrder = iSelectOrder2;
		}

		if(iOrder <  0 || iOrder >= ListSkillList.Count)
		{
			return;
		}
		
		ResSkill resSkill = ResouceManager.instance.GetResSkill(ListSkillList[iOrder]);
		if(resSkill == null)
		{
			return;
		}

		lbtemp1.text = resSkill.Name;
		lbtemp2.text = resSkill.Desc;
	}
}
