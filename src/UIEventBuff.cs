/*
 * Shows the lobby's event buff panel, with icon and time text, only while the server hour is
 * inside the buff's window. Init must run first.
 */
using UnityEngine;

public class UIEventBuff
{
	private GameObject Root;
	private UILabel LbTime;
	private ResEventBuff Buff;

	public void Init(GameObject LobbyUI)
	{
		Root = LobbyUI.transform.FindChild("Anchor_Right/PnEventBuff").gameObject;
		LbTime = Root.transform.FindChild("LB_Time").GetComponent<UILabel>();
		Root.SetActive(false);
	}

	public void SetData(ResEventBuff InBuff)
	{
		Buff = InBuff;
		// SetData(null) hides the panel.
		Root.SetActive(Buff != null);
		if (Buff != null)
		{
			Root.transform.FindChild("SP_Icon").GetComponent<UISprite>().spriteName = Buff.ImageSource;
			UpdateCool();
		}
	}

	public void UpdateCool()
	{
		if (Buff == null)
			return;
		int hour = Singleton<AccountInfo>.instance.serverTime.Hour;
		// StartTime counts as inside the window and EndTime does not: with 12 and 14, the panel
		// shows at 12 and 13 o'clock and hides at 14.
		bool bActive = hour >= Buff.StartTime && hour < Buff.EndTime;
		Root.SetActive(bActive);
		LbTime.text = Buff.TimeDesc;
	}
}
