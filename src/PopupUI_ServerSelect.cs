/*
 * Server selection popup that closes with true when a server is clicked and with false on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_ServerSelect : Singleton_PrefabUI<PopupUI_ServerSelect>
{
	public override void Init()
	{
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OnClickServer()
	{
		CloseWindow(true);
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
