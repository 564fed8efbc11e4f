/*
 * Lists the infinite tower floors, enables those up to the account's current floor, and shows
 * which friends cleared each one, using the last tower-start response. Picking a floor opens a
 * confirm popup. On confirm the enter request is sent, and a successful reply sets the spawn data
 * and map info, then loads the loading scene. iSelectStage carries the chosen floor from the click
 * to the request and its reply.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfiniteTowerUI : MainUIParent
{
	int iSelectStage;

	// 층 버튼: 도전할 층(InfinityTowerCurrentFloor)까지 열리고, 층마다 그 층을 깬 친구.
	void OnEnable()
	{
		Webprotocol_InfiniteTowerStart protocol = (Webprotocol_InfiniteTowerStart)Singleton<WebClientController>.instance.GetProtocol(typeof(Webprotocol_InfiniteTowerStart));
		int iFloor = Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor;
		transform.FindChild("Anchor_Center/LB_CurrentFloor").GetComponent<UILabel>().text = string.Format(Localization.Get("LayerCount"), iFloor);
		// The number of floors comes from data: the loop runs until GetResInfinite returns null.
		// Each floor needs a child named with two digits, e.g. floor 7 uses Stage07.
		for (int iStage = 1; ResouceManager.instance.GetResInfinite(iStage) != null; ++iStage)
		{
			Transform stage = transform.FindChild(string.Format("Anchor_Center/Stage{0:D2}", iStage));
			stage.GetComponent<UIButtonTabIndex>().TabIndex = iStage;
			// With current floor 5, floors 1 to 5 are clickable.
			stage.GetComponent<UIButton>().isEnabled = iStage <= iFloor;
			List<string> friends;
			// Friend names are joined with commas. The label is left blank when there is no start
			// response or no entry for the floor.
			stage.FindChild("LB_Friends").GetComponent<UILabel>().text = protocol != null && protocol.fInfos.TryGetValue(iStage, out friends) ? string.Join(", ", friends.ToArray()) : string.Empty;
		}
	}

	public void OnClickStage()
	{
		UIButton button = UIButton.current;
		// Disabled floors are ignored here too, not only by the button itself.
		if (button == null || !button.isEnabled)
			return;
		iSelectStage = button.GetComponent<UIButtonTabIndex>().TabIndex;
		Singleton_PrefabUI<PopupUI_InfiniteTowerStart>.instance.OpenWindow(iSelectStage, OnStartResult);
	}

	void OnStartResult(bool bResult)
	{
		if (!bResult)
			return;
		WebProtocol_InfiniteTowerEnter ptc = (WebProtocol_InfiniteTowerEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InfiniteTowerEnter));
		ptc.mapIndex = iSelectStage.ToString();
		ptc.Request(AckInfiniteTowerEnter, AckInfiniteTowerEnter);
	}

	void AckInfiniteTowerEnter(int iErrorCode)
	{
		ResMap resMap = ResouceManager.instance.GetResMap(ResouceManager.instance.GetResInfinite(iSelectStage).MapIndex);
		// Either an error code or a missing map stops before any scene change.
		if (iErrorCode != 0 || resMap == null)
			return;
		Singleton<SpawnManager>.instance.SetSpawnData(resMap.SpawnIndex);
		SceneController.SetMapInfo(resMap, SceneController.EBattleMode.InfiniteTower);
		LoadingController.SetLoadSceneInfo(resMap);
		Application.LoadLevel("Loading");
	}
}
