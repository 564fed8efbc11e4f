/*
 * Opens a popup that shows a creature in the hero book window at a given level. The master mark is
 * shown only when the account's hero book holds a true entry for the creature's index.
 */
using UnityEngine;

public class PopupUI_SimpleMonsterInfoView : Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>
{
	#region DECLARE
	HeroBookWindow bWindow;
	GameObject SpMaster;
	#endregion
	
	#region INITIALIZE
	public override void Init()
	{	
		bWindow = transform.FindChild("Anchor_Center/Pn_Root/HeroBookWindow").GetComponent<HeroBookWindow>();
		SpMaster = bWindow.transform.FindChild("Panel/Panel_Center/SP_MasterMark").gameObject;
	}
	#endregion
	
	#region CALLBACK
	public override void PressBackKey()
	{
		OnCloseButton();
	}
	
	public void OpenWindow(ResCreature res, int Level = 1,  ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		bool bMaster = false;
		// A creature with no hero book entry counts as not mastered.
		if(AccountInfo.instance.heroBooks.ContainsKey(res.Index) == true)
		{
			bMaster = AccountInfo.instance.heroBooks[res.Index];
        }
		if(bMaster == true)
		{
			SpMaster.SetActive(true);
		}
		else
		{
			SpMaster.SetActive(false);
		}
        		
		bWindow.SetUnitResInfo(res, Level);
	}
	
	public void OnCloseButton()
	{
		CloseWindow(true);
	}
	#endregion
}
