/*
 * Drives one entry in a shop list. Init caches the entry's child widgets, SetShopItemInfo fills
 * them from one ResShop record, and OnClickBuy checks the player's balance and inventory space
 * before showing a confirmation box. On confirmation the code goes one of three ways: a name-input
 * popup, a package-list request, or a direct WebProtocol_ShopBuy request, whose reply lands in
 * AckBuy. Init must run before SetShopItemInfo, and SetShopItemInfo before any click, because
 * later steps read the cached widgets and the stored record.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItem : MonoBehaviour {

  public delegate void NotifyOnClickBuy( );

	/// <summary>
	/// Set to true only just before the default-path buy request is sent, and cleared in AckBuy.
	/// While it is true, OnClickBuy returns at once, so a double click cannot send a second
	/// request.
	/// </summary>
	private bool			bGetData;
	/// <summary>
	/// Holds the record last passed to SetShopItemInfo. OnClickBuy and every confirmation and reply
	/// callback read its price, types and index.
	/// </summary>
	private ResShop			shop;
	private ShopUI			shopUI;
	private UILabel			LbCost;
	private UILabel			LbEventText;
	private UILabel			LbDiscountCost;
	private UISprite		SpCostIcon;
	private UILabel			ShopItemDesc;
	private UILabel			ShopItemName;
	private UISprite 		ShopItemIcon;
	private GameObject		SpSale;
	private GameObject		SpPresentBox;

  /// <summary>
  /// Static, so one handler is shared by every ShopItem. A successful purchase from any entry
  /// invokes whatever is assigned here.
  /// </summary>
  public static NotifyOnClickBuy notifyOnClickBuy;

	/// <summary>
	/// Every lookup uses a fixed child path, so the paths must match the prefab hierarchy. If a
	/// child is missing, the chained GetComponent or gameObject call fails on a null reference.
	/// </summary>
	public void Init( ShopUI InShopUI )
	{
		shopUI = InShopUI;

		LbCost			= transform.FindChild( "BT_Buy/LB_Cost" ).GetComponent<UILabel>();
		LbDiscountCost	= transform.FindChild( "BT_Buy/LB_DiscountCost" ).GetComponent<UILabel>();
		SpCostIcon		= transform.FindChild( "BT_Buy/SP_CostIcon" ).GetComponent<UISprite>();
		ShopItemDesc	= transform.FindChild( "LB_ShopItemDesc" ).GetComponent<UILabel>();
		ShopItemName	= transform.FindChild( "LB_ShopItemName" ).GetComponent<UILabel>();
		ShopItemIcon	= transform.FindChild( "SP_ShopItemIcon" ).GetComponent<UISprite>();
		SpSale			= transform.FindChild( "SpSale" ).gameObject;
		// The event label is a child of the sale badge, so it is looked up from SpSale's transform
		// rather than from this object's.
		LbEventText		= SpSale.transform.FindChild( "Label" ).GetComponent<UILabel>();
		SpPresentBox	= transform.FindChild( "SpPresentBox" ).gameObject;
	}

	public void SetShopItemInfo( ResShop res )
	{
		shop = res;
		ShopItemName.text				= res.Name;
		ShopItemIcon.spriteName					= res.IconName;
		ShopItemDesc.text				= res.ItemDesc;
		
		
		// Category 5 takes precedence over ShopEventType. It shows both the present box and the
		// sale badge with localized text. Otherwise a non-empty event type is shown as the sale
		// badge text, and if there is none, both objects are hidden.
		if( res.Category == 5 )
		{
			SpPresentBox.SetActive( true );
			SpSale.SetActive( true );
			LbEventText.text = Localization.Get( "ShopTab06" );
		}
		else if( !string.IsNullOrEmpty( res.ShopEventType ) )
		{
			SpPresentBox.SetActive( false );
			SpSale.SetActive( true );
			LbEventText.text = res.ShopEventType;
		}
		else
		{
			SpPresentBox.SetActive( false );
			SpSale.SetActive( false );
		}

		// The builder is a shared static, so it is emptied before each use. N0 adds group
		// separators and drops decimals; for example, 12000 becomes 12,000 under an English
		// culture.
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat( "{0:N0}", res.Price );

		LbCost.text						= Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
		// The discount label appears only when the two prices differ. The balance checks in
		// OnClickBuy compare against DiscountPrice, not Price.
		if( res.Price == res.DiscountPrice )
		{
			LbDiscountCost.gameObject.SetActive( false );
		}
		else
		{
			LbDiscountCost.gameObject.SetActive( true );			
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat( "{0:N0}", res.DiscountPrice );
			LbDiscountCost.text				= Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}

		// A cash type with no case here leaves the sprite name as it was before.
		switch( res.CashType )
		{
		case ResShop.ECashType.Cash:
			SpCostIcon.spriteName = "CashIcon";
				break;
		case ResShop.ECashType.Jewel:
			SpCostIcon.spriteName = "MenuJewel";
			break;
		case ResShop.ECashType.Gold:
			SpCostIcon.spriteName = "MenuGold";
			break;
		case ResShop.ECashType.Heart:
			SpCostIcon.spriteName = "MenuHeart";
			break;
		case ResShop.ECashType.GuildCoin:
            SpCostIcon.spriteName = "Evolution_point";
            break;
		}
	}

	#region 아이템 구매의 확장성....

	/// <summary>
	/// Callback for a two-button box. Only a true result opens the recharge popup in its shop mode.
	/// </summary>
	void ErrorLowJewel( bool bResult )
	{
		if( bResult == true )
		{
			Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop( true );
		}
	}

	/// <summary>
	/// Only a true result switches this shop UI to tab index 3.
	/// </summary>
	void ErrorLowGold( bool bResult )
	{
		if( bResult == true )
		{
			shopUI.tabs.ForceClickTab( 3 );
		}
	}

    #endregion

	/// <summary>
	/// Checks run in a fixed order: global button lock, in-flight flag, balance, then buy-type
	/// limits. Any failing check shows a message and returns before a confirmation box is opened.
	/// </summary>
	public void OnClickBuy()
	{
		if( UIButton.DisableAll == true )
		{
			return;
		}

		if( bGetData == true ) return;
		
		switch( shop.CashType )	// 재화인 경우
		{
		case ResShop.ECashType.Jewel:
			// The account balance is held as a string and parsed here, so a non-numeric value
			// throws. The Cash type has no balance check in this switch.
			if( int.Parse( Singleton<AccountInfo>.instance.Account.Gem ) < shop.DiscountPrice )	// 금액이 부족한 경우
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both,
																		 Localization.Get( "ErrorLowJewel" ),
																		 ErrorLowJewel,
																		 null, null, null,
																		 TextAlignment.Center,
																		 "Sound_Ui_lobby_button_click" );

				return;
			}
			break;
		case ResShop.ECashType.Heart:
			if( int.Parse( Singleton<AccountInfo>.instance.Account.Heart ) < shop.DiscountPrice )	// 금액이 부족한 경우
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm,
																		 Localization.Get( "ErrorLowHeart" ),
																		 null,
																		 null, null, null,
																		 TextAlignment.Center,
																		 "Sound_Ui_lobby_button_click" );
				return;
			}
			break;
		case ResShop.ECashType.Gold:
			if( int.Parse( Singleton<AccountInfo>.instance.Account.Gold ) < shop.DiscountPrice )	// 금액이 부족한 경우
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both,
																		 Localization.Get( "ErrorLowGold" ),
																		 ErrorLowGold,
																		 null, null, null,
																		 TextAlignment.Center,
																		 "Sound_Ui_lobby_button_click" );
				return;
			}
			break;
		case ResShop.ECashType.GuildCoin:
			if( int.Parse( Singleton<AccountInfo>.instance.Account.GuildCoin ) < shop.DiscountPrice )	// 금액이 부족한 경우
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm,
																		 Localization.Get( "NotEnoughGuildCoin" ),
																		 null,
																		 null, null, null,
																		 TextAlignment.Center,
																		 "Sound_Ui_lobby_button_click" );
				return;
			}
			break;
		}

		// Both guild purchase types require the account to belong to a guild.
		switch( shop.BuyType )
		{
		case ResShop.EBuyType.Guildname:	// 구매 타입별 추가 예외 처리
			if( Singleton<AccountInfo>.instance.Account.HasGuild() == false )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm,
																	Localization.Get( "Guild_MyGuildNone" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
				return;
			}
			break;
		case ResShop.EBuyType.Guildheart:	// 구매 타입별 추가 예외 처리
			if( Singleton<AccountInfo>.instance.Account.HasGuild() == false )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm,
																	Localization.Get( "Guild_MyGuildNone" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
				return;
			}
			break;
		case ResShop.EBuyType.Hero:

			// Space check. The current hero count plus the Amount of the item at ItemIndex must
			// not exceed capacity. For example, with a capacity of 50, 48 heroes plus 3 is
			// blocked, while 47 plus 3 passes.
			if( ( Singleton<AccountInfo>.instance.heroes.Count + ResouceManager.instance.GetResItem( shop.ItemIndex ).Amount ) > Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount )	// 공간 체크
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm,
																		 Localization.Get( "ErrorHeroFull" ),
																		 null,
																		 null, null, null,
																		 TextAlignment.Center,
																		 "Sound_Ui_lobby_button_click" );
				return;
			}
			break;
		case ResShop.EBuyType.Badge:
            // Only unequipped badges (isEquip other than 1) count toward the badge inventory
            // limit.
            int iCount = 0;
            foreach (KeyValuePair<string, BadgeInfo> pair in Singleton<AccountInfo>.instance.badgeList)
            {
                if (pair.Value.isEquip == 1)
                {
                    continue;
                }

                ++iCount;
            }
            
            if ((iCount + ResouceManager.instance.GetResItem(shop.ItemIndex).Amount) > Singleton<AccountInfo>.instance.Account.TotalBadgeInvenCount)	// 공간 체크
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm,
																		 Localization.Get( "ErrorBadgeFull" ),
																		 null,
																		 null, null, null,
																		 TextAlignment.Center,
																		 "Sound_Ui_lobby_button_click" );
				return;
			}
			break;
        case ResShop.EBuyType.Item:
            // Counts unequipped equipment the same way as the badge case, checked against the item
            // inventory limit.
            int equipCount = 0;
            foreach( KeyValuePair<string, EquipmentInfo> pair in Singleton<AccountInfo>.instance.equipments )
            {
                if( pair.Value.isEquip == 1 )
                {
                    continue;
                }

                ++equipCount;
            }

            if( ( equipCount + ResouceManager.instance.GetResItem( shop.ItemIndex ).Amount ) > Singleton<AccountInfo>.instance.Account.TotalItemInvenCount )    // 공간 체크
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm,
                                                                         Localization.Get( "ErrorItemFull" ),
                                                                         null,
                                                                         null, null, null,
                                                                         TextAlignment.Center,
                                                                         "Sound_Ui_lobby_button_click" );
                return;
            }
            break;
        }

        // Category 5 entries pass the checks above, but no confirmation box is opened for them
        // here.
        if (shop.Category == 5)
        {
            return;
        }
        else
        {
            Singleton_PrefabUI<PopupMessageBox_WithImage>.instance.MessageBox(MessageBoxType.MBT_Both,
                    string.Format(Localization.Get("BuyItemDesc"), shop.Name),
                    shop.IconName,
                    Localization.Get("BuyItemTitle"),
                    OnConfirmBuyItem,
                    "Sound_Ui_lobby_button_click");
        }
    }

	/// <summary>
	/// Nickname and guild-name purchases first open a 12-character input box, and the request is
	/// sent later from OnConfirmChangeName. A package purchase requests the pack list, with
	/// AckPackList as both the success and failure callback.
	/// </summary>
	void OnConfirmBuyItem( bool bResult )
	{
		if( bResult == true )
		{
			switch( shop.BuyType )
			{
			case ResShop.EBuyType.Nickname:
				Singleton_PrefabUI<PopupUI_InputBox>.instance.OpenWindow( OnConfirmChangeName,
																		  12,
																		  PopupUI_InputBox.EInputType.NickName,
																		  Localization.Get( "NicknameChange" ), 
																		  string.Empty );
				break;
			case ResShop.EBuyType.Guildname:
				Singleton_PrefabUI<PopupUI_InputBox>.instance.OpenWindow( OnConfirmChangeName,
																		  12,
																		  PopupUI_InputBox.EInputType.GuildName,
																		  Localization.Get( "GuildnameChange" ), 
																		  string.Empty );
				break;
			case ResShop.EBuyType.Package:
				Singleton<WebClientController>.instance.RequestProtocol( typeof( WebProtocol_ShopPackListGet ), AckPackList, AckPackList );
				break;
			default:
				// Any other buy type sends a request only for non-Cash currencies, so a Cash item
				// produces no request on this path.
				if( shop.CashType != ResShop.ECashType.Cash )
				{
					// If GetProtocol yields null, nothing is sent and bGetData stays false.
					WebProtocol_ShopBuy webBuy = (WebProtocol_ShopBuy)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_ShopBuy ) );
					if( webBuy != null )
					{
						// Set before Request so that clicks during the round trip are ignored.
						// ChangeName 0 marks a plain purchase.
						bGetData = true;
						webBuy.ChangeName	= 0;
						webBuy.ShopIndex	= shop.Index;
						webBuy.Request( AckBuy, AckBuy );
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// ChangeName is 2 for a guild-name change and 1 for a nickname change. The name is read from
	/// the shared input box singleton. This path does not set bGetData.
	/// </summary>
	void OnConfirmChangeName( bool bResult )
	{
		if( bResult == true )
		{
			WebProtocol_ShopBuy webBuy = (WebProtocol_ShopBuy)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_ShopBuy ) );
			if( webBuy != null )
			{
				if( shop.BuyType == ResShop.EBuyType.Guildname )
				{
					webBuy.ChangeName	= 2;
				}
				else
				{
					webBuy.ChangeName	= 1;
				}
					
				webBuy.StrName		= Singleton_PrefabUI<PopupUI_InputBox>.instance.InputString;
				webBuy.ShopIndex	= shop.Index;
				webBuy.Request( AckBuy, AckBuy );
			}
		}
	}

	void AckPackList( int iErrorCode )
	{
		
	}

	/// <summary>
	/// Passed as both the success and the failure callback. Only error code 0 sends the analytics
	/// event, plays the purchase sound and fires the static notify. For every code, the account's
	/// RefreshMessageTime is set to DateTime.MinValue and bGetData is cleared so the entry can be
	/// bought again.
	/// </summary>
	void AckBuy( int iErrorCode )
	{
		if( iErrorCode == 0 )	// 완료!
		{
            Singleton<AdFrescaHandler>.instance.SendSoftItemPurchased( shop.Index.ToString(), shop.Name, shop.DiscountPrice, shop.CashType.ToString() );
			
			Singleton<SoundManager>.instance.Active( null, "sound_Ui_lobby_shop_buy" );

            if (notifyOnClickBuy != null)
            {
                notifyOnClickBuy();
            }
		}

		Singleton<AccountInfo>.instance.RefreshMessageTime = System.DateTime.MinValue;
		bGetData = false;
	}
}
