/*
 * Tutorial copy of the enchant screen: opening, confirming and closing each advance
 * PopupUI_Tutorial2 one step.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMngUI_Enchant_Tut : MainUIParent
{
	public void OpenUI()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	public void OnClick_Confirm()
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	public override void OnCloseUI()
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		// On close the ItemMngUI_Enchant on this object takes over again and this component is
		// destroyed.
		ItemMngUI_Enchant script = gameObject.GetComponent<ItemMngUI_Enchant>();
		script.enabled = true;
		gameObject.SetActive(false);
		enabled = false;
		Destroy(this);
	}
}
