/*
 * Opening shows the stored tower records, then chains server calls: heaven lobby info, hell lobby
 * info, then a one-entry ranking lookup of the player's own record, after which the record is
 * redrawn. Tower buttons fetch lobby info and open the layer picker, then the party picker; time
 * attack goes straight to the party picker. A confirmed party sends the matching start request,
 * and a successful reply loads the map through the Loading scene. eModeType and iCampLevel carry
 * the choice between callbacks.
 */
using UnityEngine;

public class ModeSpaceCreviceUIMng : MainUIParent
{
	/// <summary>
	/// Mode from the last button press, read by the popup callbacks that follow.
	/// </summary>
	private ResSCModeInfo.ESCModeType eModeType;
	private int iCampLevel;
	// 클리어 시간을 보여 줄 진영 : 마지막으로 시작한 타워의 진영 (처음엔 천계)
	private static int iRecordCamp = (int)WebProtocol_TowerAttack.ECampType.TowerAttack_Heaven;

	// 진영별 도달 층은 타워의 로비 정보(진영마다 하나)가, 클리어 시간은 타워 종료의 기록(org_new_recode_time)과 랭킹의 내 기록이 채운다
	public void OpenUI()
	{
		ShowRecord();
		RequestLobbyInfo((int)WebProtocol_TowerAttack.ECampType.TowerAttack_Heaven, AckLobbyInfo);
	}

	void ShowRecord()
	{
		Account account = Singleton<AccountInfo>.instance.Account;
		transform.FindChild("Anchor_Center/Bt_Heaven/LB_Stage").GetComponent<UILabel>().text = string.Format(Localization.Get("LayerCount"), (int)account.SCModeTowerStageHeaven);
		transform.FindChild("Anchor_Center/Bt_Hell/LB_Stage").GetComponent<UILabel>().text = string.Format(Localization.Get("LayerCount"), (int)account.SCModeTowerStageHell);
		int iSec = 0;
		// Clear time is whole seconds held in a string; unparsable text shows 0:00, and 125 shows
		// 2:05.
		int.TryParse(account.SCModeTowerClearTime, out iSec);
		transform.FindChild("Anchor_Center/LB_ClearTime").GetComponent<UILabel>().text = string.Format(Localization.Get("ClearTime"), string.Format("{0}:{1:D2}", iSec / 60, iSec % 60));
	}

	void RequestLobbyInfo(int InCamp, OnAckDelegate InOnAck)
	{
		WebProtocol_TowerAttack Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerAttack)) as WebProtocol_TowerAttack;
		// Nothing is sent while another tower request is pending, which also ends the opening
		// chain at that step.
		if (Protocol == null || Protocol.bIsRequesting)
			return;
		Protocol.reqType = WebProtocol_TowerAttack.ReqType.RGameLobbyInfo;
		Protocol.CampType = InCamp;
		Protocol.Request(InOnAck, InOnAck);
	}

	// 천계 다음 지옥, 그 다음 내 기록
	void AckLobbyInfo(int iErrorCode)
	{
		WebProtocol_TowerAttack Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerAttack)) as WebProtocol_TowerAttack;
		if (iErrorCode != 0)
			return;
		// CampType as set in RequestLobbyInfo tells which reply this is; heaven leads to the hell
		// request, any other camp leads to the ranking lookup, and any error above stops the
		// chain.
		if (Protocol.CampType == (int)WebProtocol_TowerAttack.ECampType.TowerAttack_Heaven)
		{
			RequestLobbyInfo((int)WebProtocol_TowerAttack.ECampType.TowerAttack_Hell, AckLobbyInfo);
			return;
		}
		WebProtocol_RankingSearch RankPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch)) as WebProtocol_RankingSearch;
		RankPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.SCModeRank;
		RankPtc.CampType = iRecordCamp;
		RankPtc.pageNum = 0;
		// A range of 1 to 1 on page 0 asks for one entry; only myRankInfo is read from the reply.
		RankPtc.rangeMin = 1;
		RankPtc.rangeMax = 1;
		RankPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
		RankPtc.Request(AckMyRecord, AckMyRecord);
	}

	void AckMyRecord(int iErrorCode)
	{
		WebProtocol_RankingSearch RankPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch)) as WebProtocol_RankingSearch;
		// The stored time changes only on success with a record that has a UID; otherwise the old
		// value is redrawn.
		if (iErrorCode == 0 && !string.IsNullOrEmpty(RankPtc.myRankInfo.UID))
			Singleton<AccountInfo>.instance.Account.SCModeTowerClearTime = RankPtc.myRankInfo.SCModePlayTime;
		ShowRecord();
	}

	public void OnClickHeavenTower()
	{
		OpenTower(ResSCModeInfo.ESCModeType.ESCMode_HeavenTowerAttack);
	}

	public void OnClickHellTower()
	{
		OpenTower(ResSCModeInfo.ESCModeType.ESCMode_HellTowerAttack);
	}

	// 타임 어택 : 층 선택 없이 바로 파티 선택
	public void OnClickHeavenTimeAttack()
	{
		eModeType = ResSCModeInfo.ESCModeType.ESCMode_HeavenTimeAttack;
		// Time attack has no layer, so the party popup gets 0.
		iCampLevel = 0;
		Singleton_PrefabUI<PopupUI_SelectPartyAndHeros>.instance.OpenPopupWindow(eModeType, 0, 0, CallBackSelectParty);
	}

	// 타워 어택 : 진영의 정보를 받고 층을 고른다
	void OpenTower(ResSCModeInfo.ESCModeType InType)
	{
		eModeType = InType;
		RequestLobbyInfo((int)InType, AckTowerLobbyInfo);
	}

	void AckTowerLobbyInfo(int iErrorCode)
	{
		// The layer picker opens only after a successful reply.
		if (iErrorCode == 0)
			Singleton_PrefabUI<PopupUI_SCModeTower>.instance.OpenPopupWindow(eModeType, CallBackSelectLayer);
	}

	void CallBackSelectLayer(bool bResult)
	{
		if (!bResult)
			return;
		iCampLevel = Singleton_PrefabUI<PopupUI_SCModeTower>.instance.GetSelectLayer();
		Singleton_PrefabUI<PopupUI_SelectPartyAndHeros>.instance.OpenPopupWindow(eModeType, 0, iCampLevel, CallBackSelectParty);
	}

	// 파티를 고르면 시작 요청, 응답의 맵으로 전투 씬
	void CallBackSelectParty(bool bResult)
	{
		if (!bResult)
			return;
		// StageType is 1 for heaven time attack and 2 for hell.
		if (eModeType == ResSCModeInfo.ESCModeType.ESCMode_HeavenTimeAttack || eModeType == ResSCModeInfo.ESCModeType.ESCMode_HellTimeAttack)
		{
			WebProtocol_TimeAttack Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TimeAttack)) as WebProtocol_TimeAttack;
			Protocol.reqType = WebProtocol_TimeAttack.ReqType.GameStartInfo;
			Protocol.StageType = eModeType == ResSCModeInfo.ESCModeType.ESCMode_HeavenTimeAttack ? 1 : 2;
			Protocol.StageCount = 0;
			Protocol.Request(AckTimeAttackStart, AckTimeAttackStart);
		}
		else
		{
			WebProtocol_TowerAttack Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerAttack)) as WebProtocol_TowerAttack;
			// Set before the request, so later ranking lookups use the tower last started even if
			// this start fails.
			iRecordCamp = (int)eModeType;
			Protocol.reqType = WebProtocol_TowerAttack.ReqType.RGameStart;
			Protocol.CampLevel = iCampLevel;
			// An always-true Find takes the first map listed for this mode and layer, or the
			// element default if the list is empty.
			Protocol.MapIndex = ResouceManager.instance.GetTowerAttackMapList((int)eModeType, iCampLevel).Find(m => true);
			Protocol.Request(AckTowerAttackStart, AckTowerAttackStart);
		}
	}

	void AckTimeAttackStart(int iErrorCode)
	{
		WebProtocol_TimeAttack Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TimeAttack)) as WebProtocol_TimeAttack;
		if (iErrorCode == 0)
			EnterBattle(Protocol.MapIndex, SceneController.EBattleMode.ModeSCTimeAttack);
	}

	void AckTowerAttackStart(int iErrorCode)
	{
		WebProtocol_TowerAttack Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerAttack)) as WebProtocol_TowerAttack;
		if (iErrorCode == 0)
			EnterBattle(Protocol.MapIndex, SceneController.EBattleMode.ModeSCTowerAttack);
	}

	void EnterBattle(int iMapIndex, SceneController.EBattleMode eMode)
	{
		ResMap map = ResouceManager.instance.GetResMap(iMapIndex);
		// An unknown map index stops here with no sound or scene change.
		if (map == null)
			return;
		Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");
		Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
		SceneController.SetMapInfo(map, eMode);
		LoadingController.SetLoadSceneInfo(map);
		Application.LoadLevel("Loading");
	}
}
