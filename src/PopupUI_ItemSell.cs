/*
 * Confirms the sale of one item. It copies the item into its own display and picks the title and
 * text by kind and grade, and confirming sends a sell request. Badges need a second message-box
 * confirmation first, and the window closes with true only when the server replies with code 0.
 */
using UnityEngine;

public class PopupUI_ItemSell : Singleton_PrefabUI<PopupUI_ItemSell>
{
	UIItemData SellUIItem;
	UILabel LbSellDesc;
	UILabel LbSellTitle;

	public override void Init()
	{
		Transform thisTransform = transform.FindChild("Anchor_Center/Panel");
		SellUIItem = thisTransform.transform.FindChild("EqItem").GetComponent<UIItemData>();
		SellUIItem.init(gameObject,null);

		LbSellDesc = thisTransform.transform.FindChild("LB_Description").GetComponent<UILabel>();
		LbSellTitle = thisTransform.transform.FindChild("LB_Title").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Equipment above grade 3 (4 and up) and every badge get the warning title. Lower-grade
	/// equipment gets the plain sell text, with the item name and sell price filled into either
	/// one.
	/// </summary>
	public void OpenWindow(UIItemData InItemData, ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);

		SellUIItem.SetData(InItemData.userItem);

		if ( SellUIItem.IsEquipmentItem() )
		{
			if ( SellUIItem.Grade > 3 )
			{
				Utility.Game.stringBuilder.Length = 0;

				LbSellTitle.text = Localization.Get("WarningTitle");
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemSellWarningDes"), SellUIItem.itemRes.ItemName, SellUIItem.GetSellPrice());
				LbSellDesc.text = Utility.Game.stringBuilder.ToString();
				Utility.Game.stringBuilder.Length = 0;
			}
			else
			{
				Utility.Game.stringBuilder.Length = 0;
				LbSellTitle.text = Localization.Get("ItemSellPopupTitle");
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("ItemSellDes"), SellUIItem.itemRes.ItemName, SellUIItem.GetSellPrice());
				LbSellDesc.text = Utility.Game.stringBuilder.ToString();
				Utility.Game.stringBuilder.Length = 0;
			}
		}
		else
		{
			Utility.Game.stringBuilder.Length = 0;
			LbSellTitle.text = Localization.Get("WarningTitle");
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("BadgeSellWarningDes"), SellUIItem.itemRes.ItemName, SellUIItem.GetSellPrice());
			LbSellDesc.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}

		return;
	}

	public override void CloseWindow(bool bConfirm = true)
	{
		base.CloseWindow(bConfirm);
	}


	public void OnClickClose()
	{
		CloseWindow(false);
	}

	/// <summary>
	/// Equipment goes straight to the request. A badge first asks again, and its answer comes back
	/// through MessageBoxDelegate_SellItem.
	/// </summary>
	public void OnClickSellConfirm()
	{
		if ( SellUIItem.IsEquipmentItem() )
		{
			MessageBoxDelegate_SellItem(true);
		}
		else
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
			string.Format(Localization.Get("NotifySellBadge"), SellUIItem.itemRes.ItemName), this.MessageBoxDelegate_SellItem,
			null, Localization.Get("Sell"), Localization.Get("Cancel"));
		}
		return;
	}

	/// <summary>
	/// The request type follows the item kind. Nothing is sent when the badge prompt is declined.
	/// </summary>
	void MessageBoxDelegate_SellItem(bool bResult )
	{
		if ( bResult )
		{
			WebProtocol_ItemSell p = (WebProtocol_ItemSell)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemSell));
			if(p != null)
			{
				p.itemUID = SellUIItem.userItem.GetUID();
				if ( SellUIItem.IsEquipmentItem() )
					p.reqType = WebProtocol_ItemSell.EReqType.Equipment;
				else
					p.reqType = WebProtocol_ItemSell.EReqType.Badge;

				p.Request(AckSellItem, AckSellItem);
			}
		}
	}

	/// <summary>
	/// Any nonzero error closes the window with bConfirm false.
	/// </summary>
	void AckSellItem(int iErrorCode)
	{
		if ( iErrorCode == 0 )
			CloseWindow(true);
		else
			CloseWindow(false);
	}
}
