using UnityEngine;

public class ModeSpaceCreviceUIMng : MainUIParent
{
	private ResSCModeInfo.ESCModeType eModeType;
	private int iCampLevel;

	public void OpenUI()
	{
		Account account = Singleton<AccountInfo>.instance.Account;
		transform.FindChild("Anchor_Center/Bt_Heaven/LB_Stage").GetComponent<UILabel>().text = string.Format(Localization.Get("LayerCount"), (int)account.SCModeTowerStageHeaven);
		transform.FindChild("Anchor_Center/Bt_Hell/LB_Stage").GetComponent<UILabel>().text = string.Format(Localization.Get("LayerCount"), (int)account.SCModeTowerStageHell);
		transform.FindChild("Anchor_Center/LB_ClearTime").GetComponent<UILabel>().text = account.SCModeTowerClearTime;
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
		iCampLevel = 0;
		Singleton_PrefabUI<PopupUI_SelectPartyAndHeros>.instance.OpenPopupWindow(eModeType, 0, 0, CallBackSelectParty);
	}

	// 타워 어택 : 진영의 정보를 받고 층을 고른다
	void OpenTower(ResSCModeInfo.ESCModeType InType)
	{
		eModeType = InType;
		WebProtocol_TowerAttack Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerAttack)) as WebProtocol_TowerAttack;
		if (Protocol == null || Protocol.bIsRequesting)
			return;
		Protocol.reqType = WebProtocol_TowerAttack.ReqType.RGameLobbyInfo;
		Protocol.CampType = (int)InType;
		Protocol.Request(AckTowerLobbyInfo, AckTowerLobbyInfo);
	}

	void AckTowerLobbyInfo(int iErrorCode)
	{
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
			Protocol.reqType = WebProtocol_TowerAttack.ReqType.RGameStart;
			Protocol.CampLevel = iCampLevel;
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
		if (map == null)
			return;
		Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");
		Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
		SceneController.SetMapInfo(map, eMode);
		LoadingController.SetLoadSceneInfo(map);
		Application.LoadLevel("Loading");
	}
}
