/*
 * Asks the server for costume info, then fills a grid with one cell per costume resource and marks
 * those found in the account's costume table. It shows an owned/total count. Cells are created on
 * first need and kept for later openings.
 */
using System.Collections.Generic;
using UnityEngine;

// 의상 도감: 모든 의상과 그 중 가진 것 (가진 의상 목록은 서버에 물어 새로 받는다)
public class PopupUI_CostumeBook : Singleton_PrefabUI<PopupUI_CostumeBook>
{
	private UILabel LbCount;
	private Transform Grid;
	private List<GameObject> Cells = new List<GameObject>();

	public override void Init()
	{
		LbCount = transform.FindChild("Anchor_Center/Panel/LB_Count").GetComponent<UILabel>();
		Grid = transform.FindChild("Anchor_Center/Panel/Grid");
		transform.FindChild("Anchor_Center/Panel/LB_Desc").GetComponent<UILabel>().text = Localization.Get("CostumeBookDesc");
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenPopupWindow(ResultDelegate result = null)
	{
		OpenWindow(result);
		WebProtocol_HeroCostume protocol = (WebProtocol_HeroCostume)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCostume));
		protocol.reqType = WebProtocol_HeroCostume.EReqType.Req_CostumeInfo;
		// AckCostumeInfo is passed as both callbacks, so the grid is rebuilt even when the request
		// fails; it then uses whatever the account already holds.
		protocol.Request(AckCostumeInfo, AckCostumeInfo);
	}

	void AckCostumeInfo(int iErrorCode)
	{
		List<ResCostumeInfo> costumes = ResouceManager.instance.GetCostumeInfoList();
		int owned = 0;
		for (int i = 0; i < costumes.Count; i++)
		{
			// The cell list only grows: a later opening reuses existing cells and creates a cell
			// only for an index it has not reached before.
			if (Cells.Count <= i)
			{
				GameObject go = Instantiate(Resources.Load("Prefabs/UI/CostumeBookItem"), Vector3.zero, Quaternion.identity) as GameObject;
				// Appending the index gives each clone a distinct name, for example a suffix of 0
				// for the first cell.
				go.name += i;
				go.transform.parent = Grid;
				go.transform.localScale = Vector3.one;
				Cells.Add(go);
			}
			ResCreature res = ResouceManager.instance.GetRes(costumes[i].CostumeID);
			bool bOwned = false;
			foreach (CostumeInfo c in Singleton<AccountInfo>.instance.costumes.Values)
				bOwned |= c.CostumeID == costumes[i].CostumeID;
			owned += bOwned ? 1 : 0;
			Transform cell = Cells[i].transform;
			cell.FindChild("SP_Costume").GetComponent<UISprite>().spriteName = res.CostumeIconName;
			cell.FindChild("LB_Name").GetComponent<UILabel>().text = res.Name;
			cell.FindChild("LB_Desc").GetComponent<UILabel>().text = Localization.Get(costumes[i].Description);
			cell.FindChild("SP_Get").gameObject.SetActive(bOwned);
		}
		// The localized template takes owned first, then the total; for example, 3 owned of 10
		// costumes fills {0} with 3 and {1} with 10.
		LbCount.text = string.Format(Localization.Get("CostumeBookCount"), owned, costumes.Count);
		// Setting repositionNow asks the grid to lay out its children again, including cells added
		// in this pass.
		Grid.GetComponent<UIGrid>().repositionNow = true;
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
