/*
 * Guild raid boss-kill result popup showing the guild's gtdPoint in localized text; closing by
 * button or back key reports true.
 */
using UnityEngine;

public class PopupMessageBox_GuildRaidResult : Singleton_PrefabUI<PopupMessageBox_GuildRaidResult>
{
	private UILabel LbDesc;
	private UILabel LbPoint;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		LbPoint = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Point").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenMessageBox(ResultDelegate result)
	{
		OpenWindow(result);
		LbDesc.text = Localization.Get("GuildRaidBossKill");
		// The point is read when the popup opens, and later changes are not redrawn.
		LbPoint.text = string.Format(Localization.Get("HeroModeItemPoint"), Singleton<AccountInfo>.instance.Guild.gtdPoint);
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
