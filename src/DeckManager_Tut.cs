/*
 * Tutorial version of the deck screen: opening it, pressing divide and closing it each advance the
 * tutorial popup one step.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckManager_Tut : MainUIParent
{
	public void OpenUI()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	public void OnClick_Divide()
	{
		WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
		if (protocol != null)
			protocol.bStartDivide = true;
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	public override void OnCloseUI()
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		// Closing re-enables DeckManager, hides the object and removes this component, so this
		// tutorial behaviour runs only once.
		DeckManager script = gameObject.GetComponent<DeckManager>();
		script.enabled = true;
		gameObject.SetActive(false);
		enabled = false;
		Destroy(this);
	}
}
