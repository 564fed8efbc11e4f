/*
 * Talks to the server's treasure shop: it posts a list, refresh or purchase request and turns each
 * JSON reply into client state. Request picks a reply handler by reqType. AckShopInfo rebuilds
 * listItems and the account balance, and AckBuy updates the balance, marks the bought slot and
 * queues reward and quest popups. Both handlers first run Ack, which maps known server error codes
 * onto Reason, and Completed later turns Reason into a message box. listItems is the shared state:
 * shop replies fill it, purchases change it, and IsRefreshLock reads it.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

/*
 * 패킷 ID
 * PacketType - 192
 * 
 * request parameter
 * type		-	
 * 	REQUEST_TYPE_01 = 1 - 리스트 정보.
 * 	REQUEST_TYPE_02 = 2 - 리프레시.
 * 	REQUEST_TYPE_03 = 3 - 아이템 구입.
 * 
 * post방식 전송해야함.
 * 
 * 아이템 구입이 실패할 경우.
 * error_code = 1332	아이템을 팔지 않아서 실패함.
 * error_code = 1333	낮은 가격.
 * error_code = 1334	이미 구매한 아이템이라서 실패함.
 * error_code = 920	영웅을 넘어섬
 * error_code = 921	일반 아이템을 넘어섬
 * error_code = 707	뱃지를 넘어섬
 */

public class WebProtocol_TreasureShop : WebProtocol
{
	/// <summary>
	/// Request sends the member's integer value as the "type" parameter, so the order matters:
	/// ShopListInfo is 1, ShopRefresh is 2 and ShopPurchase is 3. None (0) matches no case in
	/// Request.
	/// </summary>
	public enum ReqType
	{
		None = 0,
		ShopListInfo,
		ShopRefresh,
		ShopPurchase,
	}
	
	/// <summary>
	/// Ack assigns only some of these members. The rest keep their order only because Completed
	/// switches on them by name.
	/// </summary>
	public enum FailedReason
	{
		None = 0,
		HackCheck,
		Failed_NotSelling,				//팔지 않는 아이템.
		Failed_LowPrice,				//낮은 가격.
		Failed_DonePurchase,			//이미 구입함.
		Failed_OverHeroCount,			//영웅 보유수 넘어섬.
		Failed_OverItemCount,			//일반 아이템 보유수 넘어섬.
		Failed_OverBadgeCount,			//뱃지 보유수 넘어섬.
		Failed_DoRefresh,				//리프레시 완료됨.
		Failed_NotDuplicateItem,		//재료 아이템 중복으로 들어왔다.
		Failed_OverCostumeItem,			//의상 보유수 넘어섬.
		Failed_OverHeart,				//하트 보유수 넘어섬.
		Failed_OverDailyHeart,			//하트 일일 받을 수 있는 수 넘어섬.
		Failed_MedicineType,			//물약 타입이 맞지 않다.
		Failed_RelicTicket,				//유물 뽑는권 넘어섬.
		Failed_Refresh,			//리프레시 실패.

		TodayHeartMax,			//하트일일 획득최대량 초과
		GlobalBuffEXP50,		//EXP50 버프중
		GlobalBuffEXP30,		//EXP30 버프중
		HeartFull,		//하트 꽉참.
	}
	
	/// <summary>
	/// Request reads this to choose the reply handler, and AckShopInfo reads it again to decide
	/// whether to apply a refresh charge. Set it before calling Request.
	/// </summary>
	public ReqType reqType;
	/// <summary>
	/// Ack resets this to None on every reply and then sets it from the error code. Completed shows
	/// a message based on its final value.
	/// </summary>
	public FailedReason Reason;
	
	/// <summary>
	/// Stored only as an AES-encrypted decimal string. Each read decrypts it and runs int.Parse,
	/// and each write encrypts value.ToString(). Assign it before a purchase request, because the
	/// constructor seeds only FeeIndex.
	/// </summary>
	public int SlotIndex
	{
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_SlotIdnex)); }
		set { encrypted_SlotIdnex = Utility.AES.AESEncrypt128( value.ToString() ); }
	}
	
	/// <summary>
	/// Kept encrypted in the same way as SlotIndex. A purchase request sends it as product_index,
	/// and AckBuy compares the server's product_index against listItems entries.
	/// </summary>
	public int ProductIndex
	{
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_ProductIndex)); }
		set { encrypted_ProductIndex = Utility.AES.AESEncrypt128( value.ToString() ); }
	}
	
	/// <summary>
	/// The constructor sets this to 0. Every successful shop info reply overwrites it from
	/// item_index_pay_charge_fee.
	/// </summary>
	public int FeeIndex
	{
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_FeeIndex)); }
		set { encrypted_FeeIndex = Utility.AES.AESEncrypt128( value.ToString() ); }
	}
	
	/// <summary>
	/// One entry per shop slot from the latest list or refresh reply. The list is cleared and
	/// rebuilt on each successful shop info reply, not merged.
	/// </summary>
	public List<ResTreasureStore> listItems = new List<ResTreasureStore>();
					

	/// <summary>
	/// These hold ciphertext, never plain numbers, so read the values through the matching
	/// properties.
	/// </summary>
	string	encrypted_SlotIdnex;
	string	encrypted_ProductIndex;
	string encrypted_FeeIndex;


	public WebProtocol_TreasureShop()
	{
		FeeIndex = 0;
		listItems.Clear();
	}
	

	/// <summary>
	/// Clears the GameRewardItem singleton after the base reset, so the reward data from an earlier
	/// purchase does not carry into the next reply.
	/// </summary>
	protected override void Reset ()
	{
		base.Reset ();
		GameRewardItem.instance.Reset();
	}


	
	
	
	
	
	#region ### WebProtocol_TreasureShop ###
	/// <summary>
	/// Returns false without posting if the base class refuses the request. Both list and refresh
	/// replies go through AckShopInfo, and only a purchase adds the product and slot parameters and
	/// uses AckBuy.
	/// </summary>
	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if ( base.Request (InOnSucceed, InOnFailed) == false )
			return false;
		
		List<Parameter> listParam = new List<Parameter>();
		listParam.Add( new Parameter("packet_type", "192") );
		listParam.Add( new Parameter("type", ((int)reqType).ToString()) );
		
		switch(reqType)
		{
		case ReqType.ShopListInfo :
		case ReqType.ShopRefresh :	
			StartCoroutine( httpPost(listParam, AckShopInfo) );
			break;
			
		case ReqType.ShopPurchase :
			// Reading these properties decrypts the stored values right now, so they must hold the
			// ones for the slot being bought at this moment.
			listParam.Add( new Parameter("product_index", ProductIndex.ToString()) );
			listParam.Add( new Parameter("slot_index", SlotIndex.ToString()) );
			StartCoroutine( httpPost(listParam, AckBuy) );
			break;
		}

		return true;
	}
	

	/// <summary>
	/// Parses a list or refresh reply into listItems. On a non-OK code it returns early with
	/// listItems and the balances unchanged.
	/// </summary>
	void AckShopInfo(bool bError, string result)
	{
		// 리턴되는에러 체크
		Ack(bError, result);
		
		if ( ErrorCode != WebProtocol.ErrorCode_OK )
		{
			Succeed(result);
			return ;
		}
		
			
		listItems.Clear();
		// Only a refresh charges currency. The new balance comes from remain_amount and goes to
		// Gem, Gold or Heart depending on consume_type, and any other consume_type changes no
		// balance.
		if ( reqType == ReqType.ShopRefresh )
		{
			JSONNode jsonRefresh = JsonData_Ack["refresh_money"];
			ResShop.ECashType eType = (ResShop.ECashType)jsonRefresh["consume_type"].AsInt;
			string heartbefore = jsonRefresh["before_amount"].Value;
			string heartremain = jsonRefresh["remain_amount"].Value;	
			switch(eType)
			{
			case ResShop.ECashType.Jewel:
				Singleton<AccountInfo>.instance.Account.Gem = heartremain;
				break;
			case ResShop.ECashType.Gold:
				Singleton<AccountInfo>.instance.Account.Gold = heartremain;
				break;
			case ResShop.ECashType.Heart:
				Singleton<AccountInfo>.instance.Account.Heart = heartremain;
				break;
			}
		}
		Singleton<AccountInfo>.instance.SetServerTime( JsonData_Ack["server_time"].Value );
		FeeIndex = JsonData_Ack["item_index_pay_charge_fee"].AsInt;
		JSONNode jItems = JsonData_Ack["items"];
		for (int i=0; i<jItems.Count; ++i)
		{
			JSONNode jItem = jItems[i];
			// Null entries are skipped, so listItems can end up with fewer entries than
			// jItems.Count.
			if ( null != jItem )
			{
				ResTreasureStore resTreasureStore = new ResTreasureStore();		
				resTreasureStore.Index = jItem["product_index"].AsInt;
				resTreasureStore.SlotIndex = jItem["slot_index"].AsInt;
				resTreasureStore.ItemIndex = jItem["item_index"].AsInt;				
				int ieType = jItem["consume_type"].AsInt;
				resTreasureStore.CashType = (ResShop.ECashType)(ieType);
				resTreasureStore.Price = jItem["price"].AsInt;
				// The shop always stores a discount price of 0.
				resTreasureStore.DiscountPrice = 0;
				string date = jItem["payment_date"].Value;

				// If payment_date is missing or unparsable, TryParse leaves newTime at
				// DateTime.MinValue. The item is then judged by IsCheckDefaultTime like any other
				// item.
				DateTime newTime = DateTime.MinValue;
				DateTime.TryParse(date, out newTime);
				if(Utility.Game.IsCheckDefaultTime(ref newTime))//구입 안 된 상품은 결제 시간이 없다.
				{
					// bIsSell true means the slot is still on sale, and false means it has already
					// been bought.
					resTreasureStore.bIsSell = true;//아직 안 팔았다
				}
				else
				{
					resTreasureStore.bIsSell = false;//팔았다
				}
				listItems.Add(resTreasureStore);
			}
		}
		Succeed(result);
	}


	/// <summary>
	/// Builds listItems the same way AckShopInfo does, with two differences. It applies
	/// refresh_money whenever that node is present, whatever reqType is, and it does not skip null
	/// item entries.
	/// </summary>
	void ParseShopItems()
	{
		listItems.Clear();

		JSONNode jsonRefresh = JsonData_Ack["refresh_money"];
		if ( null != jsonRefresh )
		{
			ResShop.ECashType eType = (ResShop.ECashType)jsonRefresh["consume_type"].AsInt;
			string heartbefore = jsonRefresh["before_amount"].Value;
			string heartremain = jsonRefresh["remain_amount"].Value;	
			switch(eType)
			{
			case ResShop.ECashType.Jewel:
				Singleton<AccountInfo>.instance.Account.Gem = heartremain;
				break;
			case ResShop.ECashType.Gold:
				Singleton<AccountInfo>.instance.Account.Gold = heartremain;
				break;
			case ResShop.ECashType.Heart:
				Singleton<AccountInfo>.instance.Account.Heart = heartremain;
				break;
			}
		}
		Singleton<AccountInfo>.instance.SetServerTime( JsonData_Ack["server_time"].Value );
		FeeIndex = JsonData_Ack["item_index_pay_charge_fee"].AsInt;

		JSONNode jItems = JsonData_Ack["items"];
		for (int i=0; i<jItems.Count; ++i)
		{
			JSONNode jItem = jItems[i];
			ResTreasureStore resTreasureStore = new ResTreasureStore();		
			resTreasureStore.Index = jItem["product_index"].AsInt;
			resTreasureStore.SlotIndex = jItem["slot_index"].AsInt;
			resTreasureStore.ItemIndex = jItem["item_index"].AsInt;				
			int ieType = jItem["consume_type"].AsInt;
			resTreasureStore.CashType = (ResShop.ECashType)(ieType);
			resTreasureStore.Price = jItem["price"].AsInt;
			resTreasureStore.DiscountPrice = 0;
			string date = jItem["payment_date"].Value;

			DateTime newTime = DateTime.MinValue;
			DateTime.TryParse(date, out newTime);
			if(Utility.Game.IsCheckDefaultTime(ref newTime))//구입 안 된 상품은 결제 시간이 없다.
			{
				resTreasureStore.bIsSell = true;//아직 안 팔았다
			}
			else
			{
				resTreasureStore.bIsSell = false;//팔았다
			}
			listItems.Add(resTreasureStore);
		}
	}


	/// <summary>
	/// Applies a successful purchase: the currency balance, the sold flag on the matching slot,
	/// reward popups and quest-complete popups, in that order.
	/// </summary>
	void AckBuy(bool bError, string result)
	{
		// 리턴되는에러 체크
		Ack(bError, result);

		if(ErrorCode != WebProtocol.ErrorCode_OK)
		{
			Succeed(result);
			return ;
		}
		// A reply that is OK but has one field or fewer is passed to Succeed with no state
		// changes.
		if((JsonData_Ack.Count > 1) == false)
		{
			Succeed(result);
			return ;
		}

		// The purchase cost comes back as a remaining balance, which overwrites Gem, Gold or Heart
		// according to consume_type.
		JSONNode jsonMoney = JsonData_Ack["money"];
		ResShop.ECashType eType = (ResShop.ECashType)jsonMoney["consume_type"].AsInt;
		string moneybefore = jsonMoney["before_amount"].Value;
		string moneyremain = jsonMoney["remain_amount"].Value;	
		switch(eType)
		{
		case ResShop.ECashType.Jewel:
			Singleton<AccountInfo>.instance.Account.Gem = moneyremain;
			break;
		case ResShop.ECashType.Gold:
			Singleton<AccountInfo>.instance.Account.Gold = moneyremain;
			break;
		case ResShop.ECashType.Heart:
			Singleton<AccountInfo>.instance.Account.Heart = moneyremain;
			break;
		}
		
		JSONNode jsonPayItem = JsonData_Ack["payment_item"];
		int slotindex = jsonPayItem["slot_index"].AsInt;
		int itemindex = jsonPayItem["item_index"].AsInt;
		string date = jsonPayItem["payment_date"].Value;
		int resProductIndex = jsonPayItem["product_index"].AsInt;

		DateTime newTime = DateTime.MinValue;
		DateTime.TryParse(date, out newTime);
		// A slot is marked sold only when the server sends a real payment time. The entry must
		// match on both slot_index and product_index, so a slot whose product has since changed
		// stays on sale. Only the first match is changed.
		if(Utility.Game.IsCheckDefaultTime(ref newTime) == false)
		{
			for ( int i=0; i<listItems.Count; ++i )
			{
				
				ResTreasureStore resTreasureStore = listItems[i];
				if(resTreasureStore.SlotIndex == slotindex)
				{
					if(resProductIndex == resTreasureStore.Index)
					{
						resTreasureStore.bIsSell = false;
						break;
					}
				}
			}
		}
		
		JSONNode itemNode = JsonData_Ack["add_items"];
		if(itemNode != null)
		{
			if(itemNode.Count > 0)
			{

				// Only the first add_items entry goes to GameRewardItem. Its result then picks one
				// popup, in this order: a gained hero, then equipment or a badge, then a plain
				// named item.
				GameRewardItem.instance.RecvRewardItem(itemNode[0], JsonData_Ack);
				if(string.IsNullOrEmpty(GameRewardItem.instance.gainedHeroes) == false)
				{
					HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(GameRewardItem.instance.gainedHeroes);
					if(hInfo != null)
					{
						Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add(hInfo);
					}
					if(Singleton_PrefabUI<PopupMessageBox_Take>.instance.ExistData() == true)
					{
						Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.None, false);
					}
				}
				else if(string.IsNullOrEmpty(GameRewardItem.instance.gainedEquipments) == false)
				{
					// gainedEquipments is looked up as equipment when IsEquipmentType is true and
					// as a badge otherwise. The TakeItem popup opens only if it then holds data.
					if(GameRewardItem.instance.IsEquipmentType == true)
					{
						EquipmentInfo eInfo = Singleton<AccountInfo>.instance.GetEquipment(GameRewardItem.instance.gainedEquipments);
						if(eInfo != null)
						{
							Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add(ResouceManager.instance.GetResItem(eInfo.ResID));
						}
					}
					else
					{
						BadgeInfo bInfo = 	Singleton<AccountInfo>.instance.GetBadge(GameRewardItem.instance.gainedEquipments);
						if(bInfo != null)
						{
							Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add(ResouceManager.instance.GetResItem(bInfo.ResID));
						}
					}
					if(Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.ExistData() == true)
					{
						Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.None, false, false);
					}
				}
				else if(string.IsNullOrEmpty(GameRewardItem.instance.ItemName) == false)
				{
						Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(GameRewardItem.instance.ItemName, GameRewardItem.instance.iAddAmount.ToString(), GameRewardItem.instance.IconName);
					Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.None, false, false);
				}				
			}
		}

		JSONNode jsonQuest = JsonData_Ack["user_quest"];
		// Every user_quest entry is queued. The quest popup's OpenMessageBox is called next even
		// when no entry was queued.
		for(int i = 0 ; i < jsonQuest.Count ; ++i)
		{
			JSONNode QNode = jsonQuest[i];
			PopupMessageBox_QuestComplete.QuestInfo pushItem;
			pushItem = new PopupMessageBox_QuestComplete.QuestInfo();
			pushItem.QuestIdx = QNode["quest_index"].AsInt;
			pushItem.Qualification = QNode["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(pushItem);
		}
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
		
		Succeed(result);
	}

	
	/// <summary>
	/// Turns a raw reply into an error code and sets Reason. A connection error returns
	/// ErrorCode_CannotConnect, and an unlisted code calls Failed and returns that raw code. For
	/// example, 1334 sets Reason to Failed_DonePurchase and returns ErrorCode_HandledException.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{		
		Reason = FailedReason.None;
		if (bError == true)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		// The shared string builder is cleared here because Completed appends to it when it builds
		// formatted messages.
		Utility.Game.stringBuilder.Length = 0;
		switch(ErrorCode)
		{
		case ErrorCode_OK:
			{				
				Reason = FailedReason.None;
			}
			break;
		case 1332:
			{
				//팔지 않는 아이템.
				Reason = FailedReason.Failed_NotSelling;
			}
			break;
		case 1333:
			{
				//낮은 가격.
				Reason = FailedReason.Failed_LowPrice;
			}
			break;
		case 1334:
			{
				//이미 구입함.
				Reason = FailedReason.Failed_DonePurchase;
			}
			break;
		case 920:
			{
				//영웅 보유수 넘어섬.
				Reason = FailedReason.Failed_OverHeroCount;
			}
			break;
		case 921:
			{
				//일반 아이템 보유수 넘어섬.
				Reason = FailedReason.Failed_OverItemCount;
			}
			break;
		case 707:
			{
				//뱃지 보유수 넘어섬.
				Reason = FailedReason.Failed_OverBadgeCount;
			}
			break;
		case 1342:
			{
				//리프레시 완료
				Reason = FailedReason.Failed_DoRefresh;
			}
			break;
		case 1343:
			{
				//재료 아이템 중복으로 들어왔다.
				Reason = FailedReason.Failed_NotDuplicateItem;
			}
			break;
		case 1284:
			{
				//의상 보유수 넘어섬.
				Reason = FailedReason.Failed_OverCostumeItem;
			}
			break;
		case 1176:
			{
				//유물 뽑는권 맥스.
				Reason = FailedReason.Failed_RelicTicket;
			}
			break;
		case 1092:
			{
				//하트일일 획득최대량 초과
				Reason = FailedReason.TodayHeartMax;
			}
			break;
		case 1103:
			{
				//EXP50 버프중
				Reason = FailedReason.GlobalBuffEXP50;
			}
			break;
		case 1104:
			{
				//EXP30 버프중
				Reason = FailedReason.GlobalBuffEXP30;
			}
			break;
		case 899:
			{
				//하트 꽉참
				Reason = FailedReason.HeartFull;
			}
			break;
		case 1356:
			{
				//리프레시 실패.
				Reason = FailedReason.Failed_Refresh;
			}
			break;
		default:
			{
				Failed( ErrorCode.ToString() );
				return ErrorCode;
			}
		}



		// Every recognised non-OK code collapses into ErrorCode_HandledException, so after this
		// point only Reason tells the failures apart.
		if(ErrorCode != ErrorCode_OK)
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}

	/// <summary>
	/// Shows one confirm popup for the failure recorded in Reason. None, Failed_DoRefresh and any
	/// member without a case show nothing.
	/// </summary>
	protected override void Completed (bool bError, string result)
	{
		base.Completed (bError, result);

		string strError = string.Empty;
		Utility.Game.stringBuilder.Length = 0;
		switch(Reason)
		{
		case FailedReason.None:
			{
			}			
			break;
		case FailedReason.Failed_NotSelling:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Localization.Get("TShopError01"));
			}
			break;
		case FailedReason.Failed_LowPrice:
			{

				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Localization.Get("TShopError04"));
			}
			break;
		case FailedReason.Failed_DonePurchase:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Localization.Get("TShopError02"));
			}
			break;
		case FailedReason.Failed_OverHeroCount:
			{
				// TShopError03 is a format string, and {0} is filled with the localized name of
				// the inventory that is full: heroes, items or badges.
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("TShopError03"), Localization.Get("HeroInvenCnt"));
				strError = Utility.Game.stringBuilder.ToString();
				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					strError);
			}
			break;
		case FailedReason.Failed_OverItemCount:
			{
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("TShopError03"), Localization.Get("ItemInvenCnt"));
				strError = Utility.Game.stringBuilder.ToString();
				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					strError);
			}
			break;
		case FailedReason.Failed_OverBadgeCount:
			{
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("TShopError03"), Localization.Get("BadgeBox"));
				strError = Utility.Game.stringBuilder.ToString();
				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					strError);
			}
			break;
		case FailedReason.Failed_DoRefresh:
			{
			}
			break;
		case FailedReason.Failed_NotDuplicateItem:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Localization.Get("TShopError06"));
			}
			break;
		case FailedReason.Failed_RelicTicket:
			{
				Utility.Game.stringBuilder.Length = 0;
				// The message includes the account's Relic_TicketMax as its format argument. The
				// builder is cleared before and after, because other code also uses it.
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("ErrorMaxHasRelicTicket"), Singleton<AccountInfo>.instance.Account.Relic_TicketMax);
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Utility.Game.stringBuilder.ToString());

				Utility.Game.stringBuilder.Length = 0;
			}
			break;
		case FailedReason.GlobalBuffEXP50:
			{				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Localization.Get("ErrorGlobalBuffEXP50"));
			}
			break;
		case FailedReason.GlobalBuffEXP30:
			{				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Localization.Get("ErrorGlobalBuffEXP20"));
			}
			break;
		case FailedReason.TodayHeartMax:
			{				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Localization.Get("ErrorTodayHeartCount"));
			}
			break;
		case FailedReason.HeartFull:
			{				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Localization.Get("ErrorFullHeartCount"));
			}
			break;
		case FailedReason.Failed_Refresh:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					Localization.Get("TShopNotice03"));
			}
			break;
		default:
			{
			}
			break;
		}

		// Clears the shared builder no matter which case ran, so the next user starts with it
		// empty.
		Utility.Game.stringBuilder.Length = 0;
	}

	
	
	
	#endregion ### WebProtocol_TreasureShop ###
	
	#region ### public function ###
	/// <summary>
	/// Returns true as soon as any listed slot has been bought (bIsSell false), and false when none
	/// has or the list is empty. Null entries are ignored.
	/// </summary>
	public bool IsRefreshLock()
	{
		bool lockResult = false;
		for ( int i=0; i<listItems.Count; ++i )
		{
			ResTreasureStore resTreasureStore = listItems[i];
			if(null != resTreasureStore)
			{
				if(resTreasureStore.bIsSell == false)
				{
					lockResult = true;
					break;
				}
			}
		}
		return lockResult;
	}

	#endregion ### public function ###
}
