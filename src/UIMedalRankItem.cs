/*
 * Fills one guild medal ranking row, and reports a click on its visit button by the row's list
 * index.
 */
using UnityEngine;

public class UIMedalRankItem : MonoBehaviour
{
	public delegate void deleNotifyVisit(int index);
	/// <summary>
	/// The field is static, so one handler serves every row; each row must carry a UIScrollListItem
	/// to supply the index.
	/// </summary>
	public static deleNotifyVisit NotifyVisit;

	public void Init()
	{
	}

	public void SetData(string UID, string GuildName, string GuildMark, int Rank, params int[] Trophies)
	{
		transform.FindChild("LB_Rank").GetComponent<UILabel>().text = Rank.ToString();
		transform.FindChild("LB_GuildName").GetComponent<UILabel>().text = GuildName;
		transform.FindChild("SP_GuildMark").GetComponent<UISprite>().spriteName = GuildMark;
		// Trophy values fill LB_Trophy1, LB_Trophy2 and so on, in order.
		for (int i = 0; i < Trophies.Length; ++i)
			transform.FindChild(string.Format("LB_Trophy{0}", i + 1)).GetComponent<UILabel>().text = Trophies[i].ToString();
	}

	public void OnClickVisit()
	{
		if (NotifyVisit != null)
			NotifyVisit(GetComponent<UIScrollListItem>().ListItem.nIndex);
	}
}
