/*
 * One player ranking row: SetData keeps the UID and writes each value as text, and a visit click
 * reports the row's list index to the static handler.
 */
using UnityEngine;

public class UIUserRankItem : MonoBehaviour
{
	public delegate void deleNotifyVisit(int index);
	public static deleNotifyVisit NotifyVisit;

	private string UID;

	public void Init()
	{
	}

	private void SetLabel(string Name, object Value)
	{
		// Each value goes through ToString, so none may be null.
		transform.FindChild(Name).GetComponent<UILabel>().text = Value.ToString();
	}

	public void SetData(string InUID, string NickName, object Level, string GuildName, object Point, string GuildMark, object ArenaGrade, string IconName, object Rank)
	{
		UID = InUID;
		SetLabel("LB_Rank", Rank);
		SetLabel("LB_NickName", NickName);
		// A level of 12 shows as "Lv.12".
		SetLabel("LB_Level", string.Format("Lv.{0}", Level));
		SetLabel("LB_GuildName", GuildName);
		SetLabel("LB_Point", Point);
		SetLabel("LB_ArenaGrade", ArenaGrade);
		transform.FindChild("SP_GuildMark").GetComponent<UISprite>().spriteName = GuildMark;
		transform.FindChild("SP_HeroIcon").GetComponent<UISprite>().spriteName = IconName;
	}

	public void OnClickVisit()
	{
		// A row without a UID ignores the click.
		if (NotifyVisit != null && !string.IsNullOrEmpty(UID))
			NotifyVisit(GetComponent<UIScrollListItem>().ListItem.nIndex);
	}
}
