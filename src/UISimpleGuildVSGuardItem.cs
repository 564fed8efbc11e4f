/*
 * One guard row in a guild match. SetData writes the name with level, the rank with percent, the
 * arena grade and the hero icon. Clicking asks the static handler to show info for the row's list
 * index.
 */
using UnityEngine;

public class UISimpleGuildVSGuardItem : MonoBehaviour
{
	public delegate void deleNotifyInfoView(int index);
	public static deleNotifyInfoView NotifyInfoView;

	private GameObject ParentUI;

	public void InitUI(GameObject InParent)
	{
		ParentUI = InParent;
	}

	public void SetData(string UserName, int ResID, int UserLevel, byte ArenaGrade, int Rank, int RankPer)
	{
		// Gives, for example, "Lv.30 Name" here and "12 (5%)" below.
		transform.FindChild("LB_UserName").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", UserLevel, UserName);
		transform.FindChild("LB_Rank").GetComponent<UILabel>().text = string.Format("{0} ({1}%)", Rank, RankPer);
		transform.FindChild("LB_ArenaGrade").GetComponent<UILabel>().text = ArenaGrade.ToString();
		ResCreature res = ResouceManager.instance.GetRes(ResID);
		// An unknown ResID leaves the icon name empty.
		transform.FindChild("SP_HeroIcon").GetComponent<UISprite>().spriteName = res != null ? res.IconName : string.Empty;
	}

	public void OnClickInfoView()
	{
		if (NotifyInfoView != null)
			NotifyInfoView(GetComponent<UIScrollListItem>().ListItem.nIndex);
	}
}
