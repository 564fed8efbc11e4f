/*
 * Fetches the shop's product list and applies the reply to the shared ResShop records, the
 * free-shop cooldowns in AccountInfo and this object's lottery gauges. Reset clears every
 * product's bIsSell first, so only products named in the latest reply end up for sale. Request and
 * RequestCategory send the same parameters and share one handler. A second class sends a different
 * packet and passes the raw reply straight to the success callback.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ShopListGet : WebProtocol
{
	/// <summary>
	/// Set to true when any package product in the reply can be bought. Only Reset sets it back to
	/// false.
	/// </summary>
	public bool bHasPackage = false;

	public int LotteryHeroGuage = 0;
	public int LotteryItemGuage = 0;

	/// <summary>
	/// Becomes true only after a reply has been fully applied, just before the success callback
	/// runs.
	/// </summary>
	public bool IsAckShopInfo = false;

	public WebProtocol_ShopListGet() : base() { }

	protected override void Reset() 
	{
		base.Reset();

		LotteryHeroGuage = 0;
		LotteryItemGuage = 0;
		IsAckShopInfo = false;

		bHasPackage = false;

		// Clears the sell flag on every known product, so a product missing from the next reply
		// stays hidden.
		foreach( KeyValuePair<int, ResShop> item in ResouceManager.instance.GetResShopDic() ) 
			item.Value.bIsSell = false;
	}

	protected override void Completed( bool bError, string result )
	{
		base.Completed( bError, result );
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )	
			return false;

		List<WebProtocol.Parameter> postParams = new List<WebProtocol.Parameter>();
		postParams.Add( new WebProtocol.Parameter( "packet_type", "78" ) );

		if( AccountInfo.AuthType == AccountManager.EAuthType.Guest )
		{
			postParams.Add( new WebProtocol.Parameter( "is_guest", "1" ) );
		}
		else
		{
			postParams.Add( new WebProtocol.Parameter( "is_guest", "0" ) );
		}

		postParams.Add( new WebProtocol.Parameter( "is_ios", "0" ) );

		StartCoroutine( httpPost( postParams, Ack_GetShopList ) );

		return true;
	}

	/// <summary>
	/// Sends the same parameters as Request plus a "category" value, and handles the reply in the
	/// same way.
	/// </summary>
	public bool RequestCategory( int InCategory, OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )	
			return false;

		List<WebProtocol.Parameter> postParams = new List<WebProtocol.Parameter>();
		postParams.Add( new WebProtocol.Parameter( "packet_type", "78" ) );

		if( AccountInfo.AuthType == AccountManager.EAuthType.Guest )
		{
			postParams.Add( new WebProtocol.Parameter( "is_guest", "1" ) );
		}
		else
		{
			postParams.Add( new WebProtocol.Parameter( "is_guest", "0" ) );
		}

		postParams.Add( new WebProtocol.Parameter( "is_ios", "0" ) );

		postParams.Add( new WebProtocol.Parameter( "category", InCategory.ToString() ) );

		StartCoroutine( httpPost( postParams, Ack_GetShopList ) );

		return true;
	}

	void Ack_GetShopList( bool bError, string result )
	{
		Ack( bError, result );

		if( ErrorCode != 0 )
			return;

		// Products whose product_index has no ResShop entry are skipped.
		JSONNode product_data = JsonData_Ack["product_list"];
		for( int i = 0; i < product_data.Count; i++ )
		{
			JSONNode data = product_data[i];
			ResShop res = ResouceManager.instance.GetResShop( data["product_index"].AsInt );

			if( res != null )
			{
				res.CashType = (ResShop.ECashType)data["consume_type"].AsInt;
				res.Price = data["price"].AsFloat;
				res.DiscountPrice = data["discount_price"].AsFloat;
				res.ItemIndex = data["item_index"].AsInt;
				res.bCanBuy = ( data["issell_package"].AsInt > 0 );

				res.AddCrystal = data["add_crystal"].AsInt;

				// An AutoStart product is sold only when the account level reaches
				// Utility.Game.AutoRestartLevel. For example, level "12" with a threshold of 15
				// leaves it unsold. int.Parse throws if Level is not an integer string.
				if( res.BuyType == ResShop.EBuyType.AutoStart ) {
					if( int.Parse(Singleton<AccountInfo>.instance.Account.Level) < Utility.Game.AutoRestartLevel ) {
						res.bIsSell = false;
					} else {
						res.bIsSell = true;
					}
				}		
				else
					res.bIsSell = true;

				if( res.BuyType == ResShop.EBuyType.Package && res.bCanBuy )
				{
					bHasPackage = true;
				}
			}
		}

		JSONNode freeShopCool = JsonData_Ack["free_shop_cooltime"];

		int nFreeShopItemIndex;
		for (int index = 0; index < freeShopCool.Count; index++) 
		{
			JSONNode item = freeShopCool[index];

			nFreeShopItemIndex = item["item_index"].AsInt;

			// Adds a cooldown for a new item index, or overwrites the one already stored.
			if (!Singleton<AccountInfo>.instance.FreeShopCool.ContainsKey(nFreeShopItemIndex)) {
				Singleton<AccountInfo>.instance.FreeShopCool.Add(nFreeShopItemIndex, item["cooltime"].Value);
				continue;
			}

			Singleton<AccountInfo>.instance.FreeShopCool[nFreeShopItemIndex] = item["cooltime"].Value;
		}		
					
		LotteryHeroGuage = JsonData_Ack["lottery_reward_hero"].AsInt;

		LotteryItemGuage = JsonData_Ack["lottery_reward_item"].AsInt;
		
		IsAckShopInfo = true;
		Succeed( result );
	}
}

public class WebProtocol_ShopPackListGet : WebProtocol
{
	public WebProtocol_ShopPackListGet() : base() { }

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( !base.Request( InOnSucceed, InOnFailed ) )
			return false;

		List<Parameter> postParams = new List<Parameter>();
		postParams.Add( new Parameter( "packet_type", "250" ) );
		StartCoroutine( httpPost( postParams, Ack_PackList ) );
		return true;
	}

	/// <summary>
	/// The reply is not parsed here, so callers read the raw result passed to Succeed.
	/// </summary>
	void Ack_PackList( bool bError, string result )
	{
		Ack( bError, result );
		if( ErrorCode != 0 )
			return;

		Succeed( result );
	}
}
