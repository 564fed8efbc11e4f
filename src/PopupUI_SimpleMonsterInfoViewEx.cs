/*
 * Opens the hero book window with a full unit build: level, tree skills, skills, enchant, medicine
 * bonuses and second transcend. The mark reference is cached, but opening never shows or hides it.
 * Closing also refreshes the hero window's model.
 */
using UnityEngine;

public class PopupUI_SimpleMonsterInfoViewEx : Singleton_PrefabUI<PopupUI_SimpleMonsterInfoViewEx>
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
	public void OpenWindow(ResCreature res, int Level, int treeskill, int treeskill_raid, int skill1, int skill2, float fEnchant = 0f, float MedicineUseAtk = 0f, float MedicineUseDef = 0f, float MedicineUseHp = 0f, bool b2ndTranscend = false, ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		bool bMaster = false;
        		
		bWindow.SetUnitResInfoEx(res, Level, treeskill, treeskill_raid, skill1, skill2, fEnchant, MedicineUseAtk, MedicineUseDef, MedicineUseHp, b2ndTranscend);
	}
	
	public void OnCloseButton()
	{
		CloseWindow(true);

		// The model is refreshed only while the hero window is active.
		if (Singleton_PrefabUI<HeroWindow>.instance.gameObject.activeSelf)
		{
			Singleton_PrefabUI<HeroWindow>.instance.UpdateModel(false);
        }
	}
	#endregion
}
