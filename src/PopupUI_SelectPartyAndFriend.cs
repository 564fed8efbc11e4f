/*
 * Party and friend selection before entering a map. It shows the map name and the current deck's
 * four heroes, and cycles through friends, keeping the chosen UID in SelectedFriendUID. Enter
 * checks the deck and runs the saved EnterResult. Leaving to the hero screen sets bAutoOpen;
 * opening and closing clear it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_SelectPartyAndFriend : Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>
{
	public int currentMapIndex;
	/// <summary>
	/// Holds the chosen friend's UID, or an empty string when there are no friends.
	/// </summary>
	public string SelectedFriendUID = string.Empty;
	public bool bAutoOpen = false;

	/// <summary>
	/// Called only from Enter; the window itself opens with null, so other closes call nothing.
	/// </summary>
	private ResultDelegate EnterResult;
	private FormationButton[] Formations = new FormationButton[4];
	private UILabel LbMapName;
	private UILabel LbFriend;
	private List<FriendInfo> Friends = new List<FriendInfo>();
	/// <summary>
	/// -1 means no friend is selected.
	/// </summary>
	private int FriendIndex = -1;

	public override void Init()
	{
		Transform left = transform.FindChild("Anchor_Center/Panel_Root/Panel_Left");
		for (int i = 0; i < Formations.Length; ++i)
			Formations[i] = left.FindChild("Formation/Panel/Formation_" + (i + 1)).GetComponent<FormationButton>();
		LbMapName = transform.FindChild("Anchor_Center/Panel_Root/Panel_Right/Label_MapName").GetComponent<UILabel>();
		LbFriend = transform.FindChild("Anchor_Center/Panel_Root/Panel_Right/Label_Friend").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClick_Close();
	}

	public void OpenPopupWindow(int iMapIndex, ResultDelegate result)
	{
		bAutoOpen = false;
		// A map index of 0 or less keeps the previous map and callback; for example, reopening
		// with 0 after the hero screen returns to the same map.
		if (iMapIndex > 0)
		{
			currentMapIndex = iMapIndex;
			EnterResult = result;
		}
		OpenWindow(null);
		ResMap map = ResouceManager.instance.GetResMap(currentMapIndex);
		LbMapName.text = map != null ? map.MapName : string.Empty;
		UpdateFormation();
		// The friend list is rebuilt on every opening in the order the dictionary enumerates.
		Friends.Clear();
		foreach (var pair in Singleton<AccountInfo>.instance.friends)
			Friends.Add(pair.Value);
		// Every opening selects the first friend again, or none when the list is empty.
		SelectFriend(Friends.Count > 0 ? 0 : -1);
	}

	private void UpdateFormation()
	{
		int deck = Singleton<AccountInfo>.instance.currentDeckIndex;
		for (int i = 0; i < Formations.Length; ++i)
			Formations[i].SetHeroInfo(Singleton<AccountInfo>.instance.GetHero(deck, i));
	}

	private void SelectFriend(int Index)
	{
		FriendIndex = Index;
		// The UID and the label are set together, so SelectedFriendUID always matches the shown
		// friend.
		SelectedFriendUID = Index >= 0 ? Friends[Index].UID : string.Empty;
		LbFriend.text = Index >= 0 ? string.Format("Lv.{0} {1}", Friends[Index].Level, Friends[Index].NickName) : Localization.Get("NoFriend");
	}

	public void OnClick_NextFriend()
	{
		if (Friends.Count > 0)
			SelectFriend((FriendIndex + 1) % Friends.Count);
	}

	public void OnClick_Party()
	{
		// Changing the deck redraws only the formation and keeps the friend selection.
		Singleton<AccountInfo>.instance.currentDeckIndex = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
		UpdateFormation();
	}

	public void OnClick_Enter()
	{
		DeckInfo deckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		// An invalid deck shows a message and keeps the popup open.
		if (!deckInfo.IsValid())
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		// The window closes before the callback runs, so the callback can open other UI.
		CloseWindow(true);
		if (EnterResult != null)
			EnterResult(true);
	}

	public void OnClickChangeHero()
	{
		bAutoOpen = true;
		// Closing with false before switching to the hero screen means this is not treated as
		// entering the map.
		CloseWindow(false);
		GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>().ButtonClick_Hero();
	}

	public void OnClick_Close()
	{
		bAutoOpen = false;
		CloseWindow(false);
	}
}
