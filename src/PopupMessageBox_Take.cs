/*
 * Shows obtained heroes one at a time from the public hInfos list; each close removes the head and
 * shows the next, and the last close reports true.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupMessageBox_Take : Singleton_PrefabUI<PopupMessageBox_Take>
{
	public List<HeroInfo> hInfos = new List<HeroInfo>();

	private FormationButton Hero;
	private UILabel LbDesc;

	public override void Init()
	{
		Hero = transform.FindChild("Anchor_Center/Panel/Hero").GetComponent<FormationButton>();
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public bool ExistData()
	{
		return hInfos.Count > 0;
	}

	public void OpenMessageBox(ResultDelegate result, UITextListChat.EMsgSystem EventLoc, bool bJewel)
	{
		// With nothing queued, the popup does not open and the callback is not called.
		if (!ExistData())
			return;
		OpenWindow(result);
		// A system chat message is sent for every queued hero when the popup opens, not as each
		// one is shown.
		if (EventLoc != UITextListChat.EMsgSystem.None)
		{
			foreach (HeroInfo hInfo in hInfos)
				Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(EventLoc, hInfo.ResID.ToString());
		}
		ShowHero();
	}

	private void ShowHero()
	{
		HeroInfo hInfo = hInfos[0];
		Hero.SetHeroInfo(hInfo);
		LbDesc.text = string.Format(Localization.Get("TakeHero"), ResouceManager.instance.GetRes(hInfo.ResID).GetHeroName(hInfo.Transcend));
	}

	public void OnClose()
	{
		hInfos.RemoveAt(0);
		if (hInfos.Count > 0)
			ShowHero();
		else
			CloseWindow(true);
	}
}
