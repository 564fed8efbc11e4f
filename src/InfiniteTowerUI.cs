using System.Collections.Generic;
using UnityEngine;

public class InfiniteTowerUI : MainUIParent
{
	void OnEnable()
	{
		Webprotocol_InfiniteTowerStart protocol = (Webprotocol_InfiniteTowerStart)Singleton<WebClientController>.instance.GetProtocol(typeof(Webprotocol_InfiniteTowerStart));
		if (protocol == null)
			return;
		foreach (KeyValuePair<int, List<string>> pair in protocol.fInfos)
		{
			Transform stage = transform.FindChild(string.Format("Anchor_Center/Stage{0:D2}", pair.Key));
			if (stage == null)
				continue;
			stage.GetComponent<UIButtonTabIndex>().TabIndex = pair.Key;
			stage.FindChild("LB_Friends").GetComponent<UILabel>().text = string.Join(", ", pair.Value.ToArray());
		}
	}

	public void OnClickStage()
	{
		int iStage = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
		Singleton_PrefabUI<PopupUI_InfiniteTowerStart>.instance.OpenWindow(iStage, null);
	}
}
