/*
 * Lobby screen: opening shows it, fills the top bar from the account, sets the event dungeon
 * button from the cached state, then asks the server for a fresh state whose reply sets the button
 * again. LateUpdate refills the top bar every frame while the object is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyUI : MainUIParent
{
	private UILabel LbNickName, LbLevel, LbGold, LbKey, LbHeart;

	public void OpenUI()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		UpdateLobbyUI();
		UpdateUIEventDungeon();
		RequestEventDungeonState();
	}

	// 이벤트 던전이 열렸는지 1분마다 서버에 묻는다.
	void RequestEventDungeonState()
	{
		WebProtocol_EventDungeon ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventDungeon)) as WebProtocol_EventDungeon;
		// Skipped if the protocol is missing, a request is pending, or under 60 seconds have
		// passed since RefreshEventDungeonCheckTime; e.g. 45 seconds after it, nothing is sent.
		if (ptc == null || ptc.bIsRequesting || (Singleton<AccountInfo>.instance.serverTime - Singleton<AccountInfo>.instance.RefreshEventDungeonCheckTime).TotalSeconds < 60)
			return;
		ptc.reqType = WebProtocol_EventDungeon.ReqType.LobbyInfo;
		// Success and failure share one handler, so the button is re-evaluated either way.
		ptc.Request(AckEventDungeonState, AckEventDungeonState);
	}

	void AckEventDungeonState(int iErrorCode)
	{
		UpdateUIEventDungeon();
	}

	// 상단 바는 열려 있는 동안 계정의 골드, 키, 하트를 따라간다.
	void LateUpdate()
	{
		UpdateLobbyUI();
	}

	public void UpdateLobbyUI()
	{
		// Labels are found once; LbGold still being null marks the first call.
		if (LbGold == null)
		{
			LbNickName = transform.FindChild("Anchor_TopLeft/LB_NickName").GetComponent<UILabel>();
			LbLevel = transform.FindChild("Anchor_TopLeft/LB_Level").GetComponent<UILabel>();
			LbGold = transform.FindChild("Anchor_Top/Parent/Panel_Top/LB_Gold").GetComponent<UILabel>();
			LbKey = transform.FindChild("Anchor_Top/Parent/Panel_Top/LB_Key").GetComponent<UILabel>();
			LbHeart = transform.FindChild("Anchor_Top/Parent/Panel_Top/LB_Heart").GetComponent<UILabel>();
		}
		Account account = Singleton<AccountInfo>.instance.Account;
		LbNickName.text = account.NickName;
		LbLevel.text = string.Format("Lv.{0}", account.Level);
		LbGold.text = account.Gold;
		LbKey.text = account.Key;
		LbHeart.text = string.Format("{0}/{1}", account.Heart, account.Heart_Max);
	}

	public void UpdateUIEventDungeon()
	{
		bool bEventOn = Singleton<AccountInfo>.instance.eventState == AccountInfo.EEventDungeonState.Event_On;
		transform.FindChild("Anchor_Right/Bt_EventDungeon").gameObject.SetActive(bEventOn);
	}
}
