/*
 * Friend battle prompt: opening stores the friend and shows their name and level. Start closes the
 * popup with true and, if the arena start protocol exists, requests a friend battle on map 1002; a
 * successful reply whose map is found loads the Loading scene in Friend7vs7 mode. Close and the
 * back key close with false.
 */
using UnityEngine;

public class PopupMessageBox_FriendBattle : Singleton_PrefabUI<PopupMessageBox_FriendBattle>
{
	private UILabel LbDesc;
	private UILabel LbLevel;
	private FriendInfo Friend;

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
		Friend = InFriend;
		OpenWindow(result);
		LbDesc.text = string.Format(Localization.Get("FriendBattleDesc"), InFriend.NickName);
		LbLevel.text = string.Format("Lv.{0}", InFriend.Level);
	}

	//// 친선전 (7 대 7) : 친구의 투기장 파티와 싸운다
	public void OnClickStart()
	{
		CloseWindow(true);
		WebProtocol_ArenaStart ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart)) as WebProtocol_ArenaStart;
		if (ptc != null)
		{
			ptc.bIsFriendBattle = true;
			ptc.fInfo = Friend;
			// The reply handler loads map 1002 by int index, matching this string.
			ptc.mapIndex = "1002";
			ptc.Request(AckFriendBattleStart, AckFriendBattleStart);
		}
	}

	void AckFriendBattleStart(int iErrorCode)
	{
		ResMap map = ResouceManager.instance.GetResMap(1002);
		if (iErrorCode != 0 || map == null)
			return;
		SceneController.SetMapInfo(map, SceneController.EBattleMode.Friend7vs7);
		LoadingController.SetLoadSceneInfo(map);
		Application.LoadLevel("Loading");
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
