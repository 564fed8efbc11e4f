using UnityEngine;

public class PopupMessageBox_FriendBattle : Singleton_PrefabUI<PopupMessageBox_FriendBattle>
{
	private UILabel LbDesc;
	private UILabel LbLevel;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		LbLevel = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Level").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenMessageBox(FriendInfo InFriend, ResultDelegate result)
	{
		OpenWindow(result);
		LbDesc.text = string.Format(Localization.Get("FriendBattleDesc"), InFriend.NickName);
		LbLevel.text = string.Format("Lv.{0}", InFriend.Level);
	}

	public void OnClickStart()
	{
		CloseWindow(true);
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
