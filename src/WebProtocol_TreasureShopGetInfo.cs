using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class WebProtocol_TreasureShopGetInfo : WebProtocol
{
	public ReqType reqType;
	public FailedReason Reason;	
	public List<ResTreasureStore> listItems = new List<ResTreasureStore>();

	// 암호화된다.
	private string		encrypted_SlotIdnex;	
	/// <summary>
	/// SlotIndex is kept only as an AES-encrypted string. Every read decrypts and int.Parses it,
	/// and every write encrypts the number's text, so read it once into a local rather than
	/// repeatedly.
	/// </summary>
	public int			SlotIndex
	{ 
		get { return (int.Parse(Utility.AES.AESDecrypt128(encrypted_SlotIdnex))); }
		set { encrypted_SlotIdnex = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	// 암호화된다.
	private string		encrypted_ProductIndex;
	public int			ProductIndex
	{
		get { return (int.Parse(Utility.AES.AESDecrypt128(encrypted_ProductIndex))); }
		set { encrypted_ProductIndex = Utility.AES.AESEncrypt128(value.ToString()); }
	}

	// 암호화된다.
	private string		encrypted_FeeIndex;
	public int			FeeIndex
	{
		get { return (int.Parse(Utility.AES.AESDecrypt128(encrypted_FeeIndex))); }
		set { encrypted_FeeIndex = Utility.AES.AESEncrypt128(value.ToString()); }
	}
	
	public enum ReqType
	{
		None,
		ShopListInfo,		
	}
	
	public enum FailedReason
	{
		None,
		HackCheck,			// 해킹체크
		Failed_NotSelling,	// 구매하려는 상품이 팔리고 있지 않을때
		Failed_LowPrice,	// 할인 요청 시 할인가격이 이전보다 낮을 때
		Failed_DonePurchase,// 이미 구매했을 때
		Failed_OverHeroCount, // 구매시 영웅 인벤
		Failed_OverItemCount, // 구매시 아이템 인벤
		Failed_OverBadgeCount, // 구매시 뱃지 인벤
		Failed_DoRefresh,	///리프레쉬 락
		Failed_NotDuplicateItem, // 이미 가지고 있는 영웅인지 체크용 에러
		Failed_OverCostumeItem,		// 구매시 코스튬 인벤
		Failed_OverHeart,			// 구매시 하트 인벤
		Failed_OverDailyHeart,
		Failed_MedicineType,
		Failed_RelicTicket,
		Failed_Refresh,
		TodayHeartMax,
		GlobalBuffEXP50,
		GlobalBuffEXP30,
		HeartFull,
	}

#region Method: Public
	public WebProtocol_TreasureShopGetInfo()
	{
		// This gives the encrypted fee field a value from the start, so reading FeeIndex before
		// the first reply decrypts a real number.
		FeeIndex = 0;
		listItems.Clear();
	}
	
	protected override void Reset()
	{
		base.Reset();
	}

	/// <summary>
	/// The request sends only the packet type, and the reply is parsed by AckShopInfo.
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{	
		if( false == base.Request(InOnSucceed, InOnFailed) )
			return false;

		List<Parameter> param = new List<Parameter>();
		param.Add(new WebProtocol.Parameter("packet_type", "197"));

		StartCoroutine(base.httpPost(param, new OnResultDelegate(AckShopInfo)));
		return true;
	}
#endregion

#region CallBack: Ack
	private void AckShopInfo(bool bError, string result)
	{	
		Ack(bError, result);
		// A handled failure leaves ErrorCode as ErrorCode_HandledException, not 0, so parsing is
		// skipped and listItems and FeeIndex keep the previous reply's values.
		if( ErrorCode != 0 )
		{
			Succeed(result);
			return;
		}

		// The list is cleared only after a successful reply, so a failed refresh keeps the old
		// entries.
		listItems.Clear();

		Singleton<AccountInfo>.instance.SetServerTime(JsonData_Ack["server_time"].Value);
		FeeIndex	= JsonData_Ack["item_index_pay_charge_fee"].AsInt;

		SimpleJSON.JSONNode items	= JsonData_Ack["items"];
		for (int i = 0; i < items.Count; ++i)
		{
			SimpleJSON.JSONNode node = items[i];
			// Null entries in "items" are skipped, so listItems can hold fewer entries than the
			// server sent.
			if (null != node)
			{
				ResTreasureStore item = new ResTreasureStore();

				item.Index	= node["product_index"].AsInt;
				item.SlotIndex	= node["slot_index"].AsInt;
				item.ItemIndex	= node["item_index"].AsInt;
				int nCashType	= node["consume_type"].AsInt;
				item.CashType = (ResShop.ECashType)nCashType;
				item.Price		= node["price"].AsInt;	
				item.DiscountPrice	= 0;

				string buy_date	= node["payment_date"].Value;
				// TryParse also writes DateTime.MinValue when it fails, so a missing or malformed
				// payment_date reaches IsCheckDefaultTime as MinValue and bIsSell follows that
				// check.
				System.DateTime dt = System.DateTime.MinValue;
				System.DateTime.TryParse(buy_date, out dt);
				if(Utility.Game.IsCheckDefaultTime(ref dt))
					item.bIsSell = true;
				else
					item.bIsSell = false;

				// Added Data.
				listItems.Add(item);
			}
		}
		
		
		Succeed(result);
	}

	protected override int Ack(bool bError, string result)
	{
		// Reason is cleared first so Completed cannot show a message left over from an earlier
		// request.
		Reason = FailedReason.None;
		// 연결 실패.
		if( bError )
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		Utility.Game.stringBuilder.Length = 0;

		// 실패했을 때 errorCode값이 따로 온다.
		switch( ErrorCode )
		{
		case 0: // 정상.
			Reason = FailedReason.None;
			break;
		case 1332: // 잘못된 아이템 상품
			Reason = FailedReason.Failed_NotSelling;
			break;
		case 1333: // 할인요청 가격이 잘못됐다.
			Reason = FailedReason.Failed_LowPrice;
			break;			
		case 1334: // 이미구매했다.
			Reason = FailedReason.Failed_DonePurchase;
			break;
				
		case 920: // 영웅갯수 오버.
			Reason = FailedReason.Failed_OverHeroCount;
			break;
		case 921: // 아이템갯수 오버.
			Reason = FailedReason.Failed_OverItemCount;
			break;
		case 707: // 뱃지갯수 오버.
			Reason = FailedReason.Failed_OverBadgeCount;
			break;
		case 1342://리프레쉬 락 됨.
			Reason = FailedReason.Failed_DoRefresh;
			break;
		case 1343: //중복 영웅 검사
			Reason = FailedReason.Failed_NotDuplicateItem;
			break;
		case 1284: //코스튬 갯수 오버
			Reason = FailedReason.Failed_OverCostumeItem;
			break;
		case 1176: //상대방 무한의 탑 정복 기간에 식사권 지급 제한
			Reason = FailedReason.Failed_RelicTicket;
			break;
		case 1092://무료하트 제한해제 수량 체크
			Reason = FailedReason.TodayHeartMax;
			break;
		case 1103: //현재 주기에 EXP50 구매했는지 에러
			Reason = FailedReason.GlobalBuffEXP50;
			break;
		case 1104: //현재 주기에 EXP30 구매했는지 에러
			Reason = FailedReason.GlobalBuffEXP30;
			break;
		case 899://하트 수량 풀
			Reason = FailedReason.HeartFull;
			break;
		case 1356:
			Reason = FailedReason.Failed_Refresh;
			break;
		// Unknown codes call Failed here and return the raw code with Reason still None, so
		// Completed shows nothing. Mapped nonzero codes are turned into ErrorCode_HandledException
		// below and get a popup in Completed instead.
		default: // 알려지지 않은 에러다.
			Failed(ErrorCode.ToString());
			return ErrorCode;
		};
	
		if( ErrorCode != 0 )
			ErrorCode = ErrorCode_HandledException;
	
		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		string strContents = string.Empty;
		// Utility.Game.stringBuilder is shared, so it is emptied before the first AppendFormat and
		// again at the end. Otherwise text from other callers would end up in this message.
		Utility.Game.stringBuilder.Length = 0;

		switch(Reason)
		{
		case FailedReason.None:
			break;
		case FailedReason.Failed_NotSelling:
			// 현재 품절된 상품입니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TShopError01"));
			break;
		case FailedReason.Failed_LowPrice:
			// 다른 유저가 할인한 제품을 구매하여 가격이 인하되었습니다. 변경된 가격을 확인해 주세요.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TShopError04"));
			break;
		case FailedReason.Failed_DonePurchase:
			// 이미 구입한 제품입니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TShopError02"));
			break;
		case FailedReason.Failed_OverHeroCount:
			// 영웅인벤토리가 가득차서 구입이 불가능합니다.
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("TShopError03"), Localization.Get("HeroInvenCnt"));
			strContents = Utility.Game.stringBuilder.ToString();
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, strContents);
			break;
		case FailedReason.Failed_OverItemCount:
			// 아이템인벤토리가 가득차서 구입이 불가능합니다.
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("TShopError03"), Localization.Get("ItemInvenCnt"));
			strContents = Utility.Game.stringBuilder.ToString();
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, strContents);
			break;
		case FailedReason.Failed_OverBadgeCount:
			// 뱃지인벤토리가 가득차서 구입이 불가능합니다.
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("TShopError03"), Localization.Get("BadgeBox"));
			strContents = Utility.Game.stringBuilder.ToString();
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, strContents);
			break;
		// No popup is shown for a refresh lock.
		case FailedReason.Failed_DoRefresh: // 리프레쉬 락 걸림.
			break;
		case FailedReason.Failed_NotDuplicateItem:
			// 이미 가지고 있는 영웅은 구입할 수 없습니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TShopError06"));
			break;		
		case FailedReason.Failed_RelicTicket:
			// 최대 %1개까지 식사권 보유가 가능합니다. (TID: 성검 초월레벨)
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("ErrorMaxHasRelicTicket"), Singleton<AccountInfo>.instance.Account.Relic_TicketMax);
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString());
			Utility.Game.stringBuilder.Length = 0;
			break;
		case FailedReason.GlobalBuffEXP50:
			// 해당 기간에 이미 EXP +50% 상품을 구매하셨습니다
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP50"));
			break;
		case FailedReason.GlobalBuffEXP30:
			// 해당 기간에 이미 EXP +20% 상품을 구매하셨습니다
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP20"));
			break;
		case FailedReason.TodayHeartMax:
			// 제한없는 하트 정액제는 1일 최대 %d개 수령이 가능합니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorTodayHeartCount"));
			break;
		case FailedReason.HeartFull:
			// 하트 수량이 가득 찼습니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFullHeartCount"));
			break;
		case FailedReason.Failed_Refresh:
			// 다른 유저가 리프레시한 상점 제품을 구매하여 상점이 갱신 되었습니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TShopNotice03"));
			break;
		default:
			break;
		}
		Utility.Game.stringBuilder.Length = 0;
	}
#endregion

	/// <summary>
	/// Returns true as soon as any non-null entry has bIsSell false. An empty list returns false.
	/// </summary>
	public bool IsRefreshLock()
	{
		bool bRefreshLock = false;
		for(int i = 0 ;i<listItems.Count; i++)
		{
			ResTreasureStore tShop = listItems[i];			
			if(tShop != null && !tShop.bIsSell)
			{
				bRefreshLock = true;
				break;
			}
		}
		return bRefreshLock;
	}
}
