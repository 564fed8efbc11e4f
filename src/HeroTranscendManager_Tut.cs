/*
 * Tutorial copy of the transcend screen: it shows HeroWindow's current hero and advances
 * PopupUI_Tutorial2 one step on open, on the transcend click and on close.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroTranscendManager_Tut : MainUIParent
{
	public void OpenUI()
	{
		HeroInfo hInfo = Singleton_PrefabUI<HeroWindow>.instance.HeroInfo;
		transform.FindChild("Anchor_Center/Panel_Transcend/TargetHero").GetComponent<FormationButton>().SetHeroInfo(hInfo);
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	public void OnClick_Transcend()
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	public override void OnCloseUI()
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		// Closing re-enables the HeroTranscendManager on this object and removes this component
		// for good.
		HeroTranscendManager script = gameObject.GetComponent<HeroTranscendManager>();
		script.enabled = true;
		gameObject.SetActive(false);
		enabled = false;
		Destroy(this);
	}
}
