/*
 * Costume screen for one character. SetTargetInfo lays out the default skin in cell 0 and the
 * character's costumes after it, marking each as worn, owned, buyable or not buyable. A click
 * either sends an equip/unequip request or a shop purchase. Both requests call AckChanged, which
 * rebuilds the grid after a success so the states follow the server.
 */
using System.Collections.Generic;
using UnityEngine;

// 의상 화면: 영웅창에서 고른 영웅의 기본 스킨과 그 캐릭터의 의상들 (구매, 착용)
public class CostumeUIMng : MainUIParent
{
	private int CharID;
	private HeroInfo TargetHero;
	private List<UICostumeItemInfo> Cells = new List<UICostumeItemInfo>();

	// InCharID: 영웅창 영웅의 캐릭터 아이디 (의상을 입고 있으면 의상의 원래 캐릭터)
	public void SetTargetInfo(int InCharID)
	{
		CharID = InCharID;
		TargetHero = Singleton_PrefabUI<HeroWindow>.instance.HeroInfo;
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);

		Transform grid = transform.FindChild("Anchor_Center/Grid");
		List<ResCostumeInfo> costumes = ResouceManager.instance.GetCostumeInfoList(CharID);
		// Cells are only ever added and reused, never destroyed. One extra cell is needed for the
		// default skin, so 3 costumes need 4 cells.
		while (Cells.Count < costumes.Count + 1)
		{
			GameObject go = Instantiate(Resources.Load("Prefabs/UI/CostumeItem"), Vector3.zero, Quaternion.identity) as GameObject;
			go.name += Cells.Count;
			go.transform.parent = grid;
			go.transform.localScale = Vector3.one;
			Cells.Add(go.GetComponent<UICostumeItemInfo>());
		}
		for (int i = 0; i < Cells.Count; i++)
		{
			// Cells beyond this character's count are hidden rather than removed, so a later
			// character with more costumes can reuse them.
			Cells[i].gameObject.SetActive(i <= costumes.Count);
			if (i > costumes.Count)
				continue;
			Cells[i].target = gameObject;
			Cells[i].FunctionName = "OnClickCostume";
			// Cell 0 is the base skin. It shows as worn when the hero's CostumeID is 0; otherwise
			// it shows as owned, so it can be picked to unequip.
			if (i == 0)
				Cells[i].SetData(ResouceManager.instance.GetRes(CharID), TargetHero.CostumeID == 0 ? ResCostumeInfo.ECostumeType.ECT_PutOn : ResCostumeInfo.ECostumeType.ECT_Done, true);
			else
				Cells[i].SetData(ResouceManager.instance.GetRes(costumes[i - 1].CostumeID), StateOf(costumes[i - 1]));
		}
		grid.GetComponent<UIGrid>().repositionNow = true;
	}

	ResCostumeInfo.ECostumeType StateOf(ResCostumeInfo costume)
	{
		// Worn beats owned, and owned beats the shop state. A costume is buyable only when its
		// shop entry exists and is both on sale and purchasable.
		if (TargetHero.CostumeID == costume.CostumeID)
			return ResCostumeInfo.ECostumeType.ECT_PutOn;
		if (OwnedCostume(costume.CostumeID) != null)
			return ResCostumeInfo.ECostumeType.ECT_Done;
		ResShop shop = ResouceManager.instance.GetResShopCostume(costume.ProductID);
		return shop != null && shop.bIsSell && shop.bCanBuy ? ResCostumeInfo.ECostumeType.ECT_PurchaseON : ResCostumeInfo.ECostumeType.ECT_PurchaseOFF;
	}

	CostumeInfo OwnedCostume(int costumeID)
	{
		foreach (CostumeInfo c in Singleton<AccountInfo>.instance.costumes.Values)
			if (c.CostumeID == costumeID)
				return c;
		return null;
	}

	// 착용 가능하면 입고 (기본 스킨이면 벗고), 구매 가능하면 산다.
	void OnClickCostume(GameObject go)
	{
		UICostumeItemInfo cell = go.GetComponent<UICostumeItemInfo>();
		if (cell.eCostumeState == ResCostumeInfo.ECostumeType.ECT_Done)
		{
			WebProtocol_HeroCostume protocol = (WebProtocol_HeroCostume)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCostume));
			protocol.HeroSeq = TargetHero.UID;
			// The default-skin cell sends an unequip. Any other owned costume sends the UID of its
			// matching owned record.
			if (cell.IsDefaultSkin())
			{
				protocol.reqType = WebProtocol_HeroCostume.EReqType.Req_UnEquip;
			}
			else
			{
				protocol.reqType = WebProtocol_HeroCostume.EReqType.Req_Equip;
				protocol.CostumeSeq = OwnedCostume(cell.CostumeID).UID;
			}
			protocol.Request(AckChanged, AckChanged);
		}
		else if (cell.eCostumeState == ResCostumeInfo.ECostumeType.ECT_PurchaseON)
		{
			// 크리스탈이 모자라면 충전을 권한다
			ResShop shop = ResouceManager.instance.GetResShopCostume(ResouceManager.instance.GetCostumeInfo(cell.CostumeID).ProductID);
			// The price is checked locally before any request. When gems fall short, a two-button
			// box offers the recharge shop instead of buying.
			if (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < shop.Price)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("CostumeNotice04"), MessageBoxCallBack_NotEnoughCrystal);
				return;
			}
			WebProtocol_ShopBuy protocol = (WebProtocol_ShopBuy)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopBuy));
			protocol.ChangeName = 0;
			protocol.ShopIndex = ResouceManager.instance.GetCostumeInfo(cell.CostumeID).ProductID;
			protocol.Request(AckChanged, AckChanged);
		}
	}

	void MessageBoxCallBack_NotEnoughCrystal(bool bResult)
	{
		if (bResult)
			Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(false);
	}

	void AckChanged(int iErrorCode)
	{
		// Any non-zero error code leaves the grid as it was.
		if (iErrorCode == 0)
			SetTargetInfo(CharID);
	}
}
