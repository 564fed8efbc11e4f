/*
 * Shows a friend's nickname and level, as "Lv.12"; InitUI must find the labels before SetData is
 * called.
 */
using UnityEngine;

public class UISimpleFriendItem : MonoBehaviour
{
	private UILabel LbNickName;
	private UILabel LbLevel;

	public void InitUI()
	{
		LbNickName = transform.FindChild("LB_NickName").GetComponent<UILabel>();
		LbLevel = transform.FindChild("LB_Level").GetComponent<UILabel>();
	}

	public void SetData(FriendInfo Info)
	{
		LbNickName.text = Info.NickName;
		LbLevel.text = string.Format("Lv.{0}", Info.Level);
	}
}
