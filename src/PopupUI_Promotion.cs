/*
 * Shows the promotion links from WebProtocol_StartLoadInfo one at a time; each close advances to
 * the next and the last close shuts the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_Promotion : Singleton_PrefabUI<PopupUI_Promotion>
{
	private UILabel LbLink;
	private int Index;

	public override void Init()
	{
		LbLink = transform.FindChild("Anchor_Center/Panel/LB_Link").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		// Each opening starts again at the first link.
		Index = 0;
		ShowPromotion();
	}

	private void ShowPromotion()
	{
		WebProtocol_StartLoadInfo protocol = (WebProtocol_StartLoadInfo)WebClientController.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo));
		// URLs must hold an entry at Index when the window opens.
		LbLink.text = protocol.URLs[Index].linkURL;
	}

	public void OnClose()
	{
		WebProtocol_StartLoadInfo protocol = (WebProtocol_StartLoadInfo)WebClientController.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo));
		// With two links, the first close moves Index to 1 and shows it, and the second close
		// makes it 2, which is not below the count, so the window shuts.
		if (++Index < protocol.URLs.Count)
			ShowPromotion();
		else
			CloseWindow(true);
	}
}
