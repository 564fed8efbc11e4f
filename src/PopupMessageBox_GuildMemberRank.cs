/*
 * Popup announcing the player's guild score rank; static fields supply the rank and the previous
 * best holder, and opening clears bCanRunPopup. Closing always reports true.
 */
using UnityEngine;

public class PopupMessageBox_GuildMemberRank : Singleton_PrefabUI<PopupMessageBox_GuildMemberRank>
{
	public static bool bCanRunPopup = false;
	public static byte myGuildScoreRank = 1;
	public static GuildUserInfo prevBestScoreInfo = null;

	private UILabel LbDesc;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenMessageBox(ResultDelegate result)
	{
		OpenWindow(result);
		bCanRunPopup = false;
		// Without a previous best holder, the first-place text is used instead.
		if (prevBestScoreInfo != null)
			LbDesc.text = string.Format(Localization.Get("GuildMemberRankUp"), myGuildScoreRank, prevBestScoreInfo.fInfo.NickName);
		else
			LbDesc.text = string.Format(Localization.Get("GuildMemberRankFirst"), myGuildScoreRank);
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
