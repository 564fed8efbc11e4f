/*
 * Shows a map's monster names in one label, which is looked up on first use, or "???" when
 * SetUnknown is called.
 */
using UnityEngine;

public class UIMonsterListView : MonoBehaviour
{
	private UILabel LbList;

	private UILabel GetLabel()
	{
		if (LbList == null)
			LbList = transform.FindChild("LB_MonsterList").GetComponent<UILabel>();
		return LbList;
	}

	public void SetMap(int MapIndex)
	{
		ResMap map = ResouceManager.instance.GetResMap(MapIndex);
		// An unknown map index leaves the label empty.
		GetLabel().text = map != null ? PopupUI_MonsterInfoView.GetMonsterNames(map.SpawnIndex) : string.Empty;
	}

	public void SetUnknown()
	{
		GetLabel().text = "???";
	}
}
