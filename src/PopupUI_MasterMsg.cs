/*
 * Top banner that shows a message for five seconds, then closes itself from Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_MasterMsg : Singleton_PrefabUI<PopupUI_MasterMsg>
{
	private UILabel LbMessage;
	private float HideTime;

	public override void Init()
	{
		LbMessage = transform.FindChild("Anchor_Top/Panel/LB_Message").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public void InMessage(string Message)
	{
		OpenWindow(null);
		LbMessage.text = Message;
		// Each new message restarts the five-second timer.
		HideTime = Time.time + 5f;
	}

	void Update()
	{
		// Update runs every frame while the banner is active and closes it once the time is
		// reached.
		if (Time.time >= HideTime)
			CloseWindow(true);
	}
}
