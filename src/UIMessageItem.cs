using UnityEngine;

public class UIMessageItem : MonoBehaviour
{
	private int Index;

	public void SetData(MessageInfo Info, int InIndex)
	{
		Index = InIndex;
		transform.FindChild("LB_Body").GetComponent<UILabel>().text = Info.MsgBody;
		transform.FindChild("LB_Sender").GetComponent<UILabel>().text = Info.SenderInfo;
		transform.FindChild("LB_CoolTime").GetComponent<UILabel>().text = string.Format("{0:D2}:{1:D2}", (int)Info.CoolTime.TotalHours, Info.CoolTime.Minutes);
	}

	public void OnClickTake()
	{
		Singleton_PrefabUI<PopupUI_MessageBox>.instance.OnClickTakeMessageIdx(Index);
	}
}
