/*
 * One mail row: SetData fills the body, sender and remaining time, and OnClickTake hands the
 * stored index back to PopupUI_MessageBox.
 */
using UnityEngine;

public class UIMessageItem : MonoBehaviour
{
	private int Index;
	private UILabel LbBody, LbSender, LbCoolTime;

	// PopupUI_MessageBox sends it to each mail it makes: the mail's labels.
	public void InitUI()
	{
		LbBody = transform.FindChild("LB_Body").GetComponent<UILabel>();
		LbSender = transform.FindChild("LB_Sender").GetComponent<UILabel>();
		LbCoolTime = transform.FindChild("LB_CoolTime").GetComponent<UILabel>();
	}

	public void SetData(MessageInfo Info, int InIndex)
	{
		Index = InIndex;
		LbBody.text = Info.MsgBody;
		LbSender.text = Info.SenderInfo;
		// TotalHours folds days into the hour count, so 1 day 3 hours 5 minutes shows as "27:05".
		LbCoolTime.text = string.Format("{0:D2}:{1:D2}", (int)Info.CoolTime.TotalHours, Info.CoolTime.Minutes);
	}

	public void OnClickTake()
	{
		Singleton_PrefabUI<PopupUI_MessageBox>.instance.OnClickTakeMessageIdx(Index);
	}
}
