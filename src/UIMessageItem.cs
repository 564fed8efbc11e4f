using UnityEngine;

public class UIMessageItem : MonoBehaviour
{
	private int Index;

	public void SetData(MessageInfo Info, int InIndex)
	{
		Index = InIndex;
		transform.FindChild("LB_Body").GetComponent<UILabel>().text = Info.MsgBody;
		transform.FindChild("LB_Sender").GetComponent<UILabel>().text = Info.SenderInfo;
		transform.FindChild("LB_CoolTime").GetComponent<UILabel>().text = Info.CoolTime.ToString();
	}

	public void OnClickTake()
	{
		Singleton_PrefabUI<PopupUI_MessageBox>.instance.OnClickTakeMessageIdx(Index);
	}
}
