/*
 * Buys a shop product by posting its index, plus an optional new nickname or guild name, as packet
 * 77, then applies the reply to the account and the UI. Ack maps known server error codes to
 * popups. After a good reply, AckBuy copies currency totals, runs a per-product handler chosen by
 * the reply's type, queues completed quests from two reply lists, opens the quest popup and calls
 * Succeed. ShopIndex, ChangeName and StrName must be set before Request. The handlers read
 * ShopIndex again to find the shop entry for popup text, so it must stay unchanged until the reply
 * is handled.
 */
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;

public class WebProtocol_ShopBuy : WebProtocol
{
	/// <summary>
	/// Product type codes; AckBuy switches on the reply's type using these same numbers. Codes
	/// without a case of their own, namely 13 and 17 to 22, fall to the generic completion popup.
	/// </summary>
	public const byte PRODUCT_TYPE_HERO			= 0;	//가챠
	public const byte PRODUCT_TYPE_ITEM			= 1;
	public const byte PRODUCT_TYPE_GOLD			= 2;
	public const byte PRODUCT_TYPE_BATTLE			= 3;
	public const byte PRODUCT_TYPE_EXP20			= 4;
	public const byte PRODUCT_TYPE_EXP50			= 5;
	public const byte PRODUCT_TYPE_SHOUT			= 6;
	public const byte PRODUCT_TYPE_NICKNAME		= 7;
	public const byte PRODUCT_TYPE_GUILDNAME		= 8;
	public const byte PRODUCT_TYPE_GUILDHEART		= 9;
	public const byte PRODUCT_TYPE_KEY				= 10;
    public const byte PRODUCT_TYPE_CRYSTAL			= 11;
    public const byte PRODUCT_TYPE_MAGICPOWDER		= 12;
    public const byte PRODUCT_TYPE_PACKAGE			= 13;
    public const byte PRODUCT_TYPE_HAMMER			= 14;
    public const byte PRODUCT_TYPE_AUTOBATTLE		= 15;
	public const byte PRODUCT_TYPE_RELICTICKET		= 16;
    public const byte PRODUCT_TYPE_DEFENCE_STONE	= 17;
	public const byte PRODUCT_TYPE_MELEE_STONE		= 18;
	public const byte PRODUCT_TYPE_RANGED_STONE	= 19;
	public const byte PRODUCT_TYPE_HEAL_STONE		= 20;
	public const byte PRODUCT_TYPE_CHOOSE_STONE	= 21;
    public const byte PRODUCT_TYPE_LOTTERY			= 22;
    public const byte PRODUCT_TYPE_BADGE			= 23;
    public const byte PRODUCT_TYPE_COSTUME			= 24;
    public const byte PRODUCT_TYPE_RUNES			= 25;

	/// <summary>
	/// Sent as product_index, and used again by the reply handlers to look up the shop entry and
	/// its item resource.
	/// </summary>
	public int ShopIndex;
	/// <summary>
	/// Picks an extra parameter in Request: 1 sends StrName as nickname, 2 sends it as guildname,
	/// and any other value sends neither.
	/// </summary>
	public int ChangeName;
	public string StrName = string.Empty;

	/// <summary>
	/// Gauge value from the last purchase reply that reached the account updates; Reset sets it
	/// back to 0.
	/// </summary>
	public int CurrentGuage;

	public WebProtocol_ShopBuy()
    {
    }
	
	protected override void Reset()
	{
		CurrentGuage = 0;
		base.Reset();
	}

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (false == base.Request(InOnSucceed, InOnFailed))
        { return false; }

        List<WebProtocol.Parameter> Params = new List<WebProtocol.Parameter>();

		Params.Add(new WebProtocol.Parameter("product_index", ShopIndex.ToString()));
		switch(ChangeName)
		{
		case 1:
			Params.Add(new WebProtocol.Parameter("nickname", StrName));
			break;
		case 2:
			Params.Add(new WebProtocol.Parameter("guildname", StrName));
			break;
		}
        Params.Add(new WebProtocol.Parameter("packet_type", "77"));

        StartCoroutine(httpPost(Params, AckBuy));
        return true;
    }

    void AckBuy(bool bError, string result)
    {
		Ack(bError, result);
		
		// An error code, or a reply holding at most one field, skips every account update, handler
		// and quest step below; Succeed is still called before returning.
		if (ErrorCode != 0 || JsonData_Ack.Count <= 1)
		{
			Succeed(result);
			return;
		}

		// Gold, Heart and Gem are taken as strings from the reply and overwrite the local totals
		// instead of adjusting them.
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;
		Singleton<AccountInfo>.instance.Account.Heart = JsonData_Ack["heart"].Value;
		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
        Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = JsonData_Ack["magic_powder"].AsInt;
	    CurrentGuage = JsonData_Ack["gauge"].AsInt;

        // GuildCoin is overwritten only when the reply's honor_point node compares non-null;
        // otherwise it keeps its old value.
        if (JsonData_Ack["honor_point"] != null)
        {
            Singleton<AccountInfo>.instance.Account.GuildCoin = JsonData_Ack["honor_point"].Value;
        }

        // insert_info holds the purchased content and is passed to whichever handler the type
        // selects; the variable is reused later for the story quest list.
        JSONNode data = JsonData_Ack["insert_info"];
		// The type comes from the reply, not from the requested product, and is cast to byte, so a
		// reply type of 256 wraps to 0 and is handled as a hero purchase.
		switch((byte)JsonData_Ack["type"].AsInt)
		{
        case 0:
				AckHero(data);
				break;
		case 1:
				AckItem(data);
				break;
        case 23:
	            AckBadge(data);
		        break;
		case 7:
                AckChangeNickName(data);
				break;
		case 8://길드이름
                AckChangeGuildName(data);
				break;
		case 9:
                AckGuildHeart(data);
				break;
		case 3://출진표구매
		case 4://EXP20
		case 5://EXP50
		case 6://함성
		case 15:
            AckGlobalBuff(data);
			break;
		case 2:
			// Gold purchase: the popup shows the item resource's amount, while the gold total
			// itself was already set from the reply above.
			ResShop resShop = ResouceManager.instance.GetResShop(ShopIndex);
			ItemRes Goldres = ResouceManager.instance.GetResItem(resShop.ItemIndex);
			
			// The shared builder is emptied before and after use, so no earlier text ends up in
			// this message and none is left behind for the next user.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("BuyGold"), Goldres.Amount);
           
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			Utility.Game.stringBuilder.Length = 0;		
			break;
			//열쇠구매
		case 10:
			ResShop resShopKey = ResouceManager.instance.GetResShop(ShopIndex);
			ItemRes resKey = ResouceManager.instance.GetResItem(resShopKey.ItemIndex);
			
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("BuyKey"), resKey.Amount);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			Utility.Game.stringBuilder.Length = 0;
			
			// Key is stored as a string, so it is parsed, increased and written back; a stored "5"
			// plus an item amount of 10 becomes "15".
			Singleton<AccountInfo>.instance.Account.Key = (int.Parse(Singleton<AccountInfo>.instance.Account.Key) + resKey.Amount).ToString();
			break;
		case 11:
			// Crystal purchase only shows the amount; the Gem total was already replaced from the
			// reply's crystal field.
			ResShop resShopJewel = ResouceManager.instance.GetResShop(ShopIndex);
			ItemRes resJewel = ResouceManager.instance.GetResItem(resShopJewel.ItemIndex);
			
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("BuyJewel"), resJewel.Amount);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			Utility.Game.stringBuilder.Length = 0;
		
			break;
		case 12:
			// Magic powder purchase shows the amount; Relic_MagicMeal_Num was already set from the
			// reply's magic_powder field.
			ResShop resShopMagicmeal = ResouceManager.instance.GetResShop(ShopIndex);
			ItemRes resMagicmeal = ResouceManager.instance.GetResItem(resShopMagicmeal.ItemIndex);
			
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("BuyPowder"), resMagicmeal.Amount);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			Utility.Game.stringBuilder.Length = 0;
			break;

		case 14:
			#region 해머
            // The hammer count comes from insert_info, while keys and relic tickets are increased
            // locally by the item resource's amount.
            Singleton<AccountInfo>.instance.Account.Hammer = data["hammer"].Value;
            ResShop resShopHammer = ResouceManager.instance.GetResShop(ShopIndex);
			ItemRes resHammer = ResouceManager.instance.GetResItem(resShopHammer.ItemIndex);
			
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("BuyHammer"), resHammer.Amount);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			Utility.Game.stringBuilder.Length = 0;
			break;
			#endregion
		case 16:
			#region 유물소환
			ResShop resShopTicket = ResouceManager.instance.GetResShop(ShopIndex);
			ItemRes resTicket = ResouceManager.instance.GetResItem(resShopTicket.ItemIndex);
			
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("BuyAntiqueTicket"), resTicket.Amount);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			Utility.Game.stringBuilder.Length = 0;
			
			// The ticket count rises locally by the item amount; the reply is not read for it.
			Singleton<AccountInfo>.instance.Account.Relic_TicketCount += resTicket.Amount;
			break;
			#endregion

        //의상구입
        case 24:
            Ack_Costume(data);
            break;
        case 25: //버프아이템 구매
            // RecvRewardItem reads insert_info and the whole reply; the popup below appears only
            // when ItemName came back non-empty.
            GameRewardItem.instance.RecvRewardItem(data, JsonData_Ack);

            if (string.IsNullOrEmpty(GameRewardItem.instance.ItemName) == false)
            {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("BuyItemCount"), GameRewardItem.instance.ItemName, GameRewardItem.instance.iAddAmount);
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                Utility.Game.stringBuilder.Length = 0;
            }
            break;
        default:
			// Any type without its own case shows a generic completion message that names the shop
			// entry.
			ResShop resShopDefault = ResouceManager.instance.GetResShop(ShopIndex);
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("BuyComplete"), resShopDefault.Name);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			Utility.Game.stringBuilder.Length = 0;
			break;
		}

        // Quests completed by this purchase are queued into the quest popup; every queued entry is
        // shown by the single OpenMessageBox call after both loops.
        JSONNode quest = JsonData_Ack["user_quest"];

        for (int i = 0; i < quest.Count; i++)
        {
            JSONNode element = (JSONNode)quest[i];
            PopupMessageBox_QuestComplete.QuestInfo qInfo = new PopupMessageBox_QuestComplete.QuestInfo();

            qInfo.QuestIdx = element["quest_index"].AsInt;
            qInfo.Qualification = element["qualification"].AsInt;

            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(qInfo);
        }

        //반복 퀘스트인지 스토리 퀘스트인지 표시하기 위해서
        data = JsonData_Ack["user_story_quest"];

        for (int i = 0; i < data.Count; i++)
        {
            // Unlike the entries above, these also carry quest action and level.
            JSONNode element = (JSONNode)data[i];
            PopupMessageBox_QuestComplete.QuestInfo qInfo = new PopupMessageBox_QuestComplete.QuestInfo();

            qInfo.QuestIdx = element["quest_index"].AsInt;
            qInfo.QuestAction = element["quest_action"].AsInt;
            qInfo.Qualification = element["qualification"].AsInt;
            qInfo.QuestLevel = element["level"].AsInt;
            qInfo.type = ResQuest.EQuestType.StoryQuest;

            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(qInfo);
        }
        // Runs after both lists are queued, whether or not either list had entries.
        Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);

		Succeed(result);
    }

	/// <summary>
	/// Adds each hero in insert_info to the account and its hero book, then routes it to one of two
	/// reward popups by the shop entry's cash type. Heart or Gold entries, and ETime entries with
	/// an odd Index, go to PopupMessageBox_Take. Other cash types, and a missing shop entry, go to
	/// PopupMessageBox_TakeShop. For example, ETime with Index 7 gives 7 % 2 = 1 and uses Take,
	/// while Index 8 gives 0 and uses TakeShop.
	/// </summary>
	void AckHero(JSONNode data)
	{
		ResShop resShop = ResouceManager.instance.GetResShop(ShopIndex);
		
		for(int i = 0; i < data.Count; i++)
		{
			JSONNode element = (JSONNode)data[i];

            HeroInfo hInfo = new HeroInfo();
			hInfo.UID			= element["hero_seq"].Value;
			hInfo.ResID 		= (int)element["hero_index"].AsInt;
			hInfo.Level			= (float)element["level"].AsFloat;
			hInfo.Grade			= (float)element["grade"].AsFloat;
			hInfo.Enchant		= (float)element["enchant"].AsFloat;
			hInfo.Type			= element["type"].Value;
			hInfo.Transcend		= (float)element["transcend"].AsFloat;
			// Equipment slots start empty for a newly bought hero, and bIsNew marks it as new.
			hInfo.WeaponID		= string.Empty;
			hInfo.ArmorID		= string.Empty;
			hInfo.AccessoryID	= string.Empty;
			hInfo.MakeTime		= element["make_time"].Value;
			hInfo.bIsNew        = true;
			
			// 계정 세팅
            Singleton<AccountInfo>.instance.AddHero(hInfo);
			
            Singleton<AccountInfo>.instance.AddHeroBookItem(hInfo.ResID, false);
			
			if(resShop != null)
			{
				if(resShop.CashType == ResShop.ECashType.Heart 
					|| resShop.CashType == ResShop.ECashType.Gold 
					|| (resShop.CashType == ResShop.ECashType.ETime && resShop.Index % 2 > 0))
				{
					Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add(hInfo);
				}
				else
				{
					Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.hInfos.Add(hInfo);
				}
			}
			else// 자정돌파구매 오브젝트
			{
				Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.hInfos.Add(hInfo);
			}
		}
		
		// TakeShop is opened when both lists hold entries. The lists belong to the popup
		// singletons, so the counts include whatever they already held. For TakeShop, the last
		// argument is true only for Jewel purchases.
		if(Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.hInfos.Count > 0)
            Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, resShop != null && resShop.CashType == ResShop.ECashType.Jewel);
		else if(Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Count > 0)
            Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, true);
	}
	
	/// <summary>
	/// Same routing as AckHero, but for equipment: each entry is built from the reply, its enchant
	/// points are reset to 0, it is added to the account, and its item resource is queued into
	/// TakeItem or TakeShop.
	/// </summary>
	void AckItem(JSONNode data)
	{
		ResShop resShop = ResouceManager.instance.GetResShop(ShopIndex);
		
		for(int i = 0; i < data.Count; i++)
		{
			JSONNode element = (JSONNode)data[i];
			
			EquipmentInfo eInfo = new EquipmentInfo();
			eInfo.SetProperty(element);
			eInfo.SetOptionList(element);
			// Enchant points are forced to 0 whatever SetProperty read from the reply.
			eInfo.Enchant_Point = 0;
			eInfo.bIsNew = true;
						
			// 계정 세팅
			Singleton<AccountInfo>.instance.AddEquipment(eInfo);
			
			if(resShop != null)
			{
				if(resShop.CashType == ResShop.ECashType.Heart 
					|| resShop.CashType == ResShop.ECashType.Gold 
					|| (resShop.CashType == ResShop.ECashType.ETime && resShop.Index % 2 > 0))
				{
					Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add(ResouceManager.instance.GetResItem(eInfo.ResID));
				}
				else
				{
					Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.items.Add(ResouceManager.instance.GetResItem(eInfo.ResID));
				}
			}
			else// 자정돌파구매 오브젝트
			{
				Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.items.Add(ResouceManager.instance.GetResItem(eInfo.ResID));
			}
		}
		
		if(Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.items.Count > 0)
            Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, resShop != null && resShop.CashType == ResShop.ECashType.Jewel );
		else if(Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Count > 0)
            Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, true, false);
	}

    /// <summary>
    /// Routes badges like AckItem except for the test. Gold, GuildCoin or odd-Index ETime entries
    /// go to TakeItem, so Heart purchases land in TakeShop here, and TakeShop is opened with false.
    /// </summary>
    void AckBadge(JSONNode data)
    {
        ResShop resShop = ResouceManager.instance.GetResShop(ShopIndex);

        for (int i = 0; i < data.Count; i++)
        {
            JSONNode element = (JSONNode)data[i];

            BadgeInfo badgeInfo = new BadgeInfo();
            badgeInfo.SetProperty(element);
            // The equip slot comes from badge_type; new badges start unequipped, with isEquip 0.
            badgeInfo.SetEquipSlot((int)element["badge_type"].AsInt);
            badgeInfo.bIsNew = true;
            badgeInfo.isEquip = 0;

            badgeInfo.SetOptionList(element);
            // 계정 세팅
            Singleton<AccountInfo>.instance.AddBadge(badgeInfo);

            if (resShop != null)
            {
                if (resShop.CashType == ResShop.ECashType.Gold
                    || (resShop.CashType == ResShop.ECashType.GuildCoin)
                    || (resShop.CashType == ResShop.ECashType.ETime && resShop.Index % 2 > 0))
                {
                    Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add(ResouceManager.instance.GetResItem(badgeInfo.ResID));
                }
                else
                {
                    Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.items.Add(ResouceManager.instance.GetResItem(badgeInfo.ResID));
                }
            }
            else// 자정돌파구매 오브젝트
            {
                Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.items.Add(ResouceManager.instance.GetResItem(badgeInfo.ResID));
            }
        }

        if (Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.items.Count > 0)
            Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, false);
        else if (Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Count > 0)
            Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, true, false);
    }

	/// <summary>
	/// Stores the bought buff in the account's buff array at the slot the reply names, copying
	/// index, consume type, count and expiry, and shows the buff name when its resource exists.
	/// </summary>
	void AckGlobalBuff(JSONNode data)
	{
		if(data.Count>0)
		{
                int slot = data["slot"].AsInt;
                // Only the upper bound is checked: with an array of length 3, a slot of 3 or more
                // is skipped and nothing is stored or shown.
                if (Singleton<AccountInfo>.instance.gBuffArray.Length > slot)
                {
                    Singleton<AccountInfo>.instance.gBuffArray[slot].BuffIndex = data["buff_index"].Value;
                    Singleton<AccountInfo>.instance.gBuffArray[slot].consumeType = data["consumetype"].AsInt;
                    Singleton<AccountInfo>.instance.gBuffArray[slot].count = data["count"].AsInt;
                    Singleton<AccountInfo>.instance.gBuffArray[slot].expire = data["expire"].Value;
                    Singleton<AccountInfo>.instance.gBuffArray[slot].slot = slot;
                    ResGlobalBuff res = ResouceManager.instance.GetResGlobalBuff(data["buff_index"].AsInt);
                    if (res != null)
                    {
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("GlobalBuffTake"), res.BuffName), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                    }
                }
		}
        //adfresca parameter Update
        Singleton<AdFrescaHandler>.instance.SetCustomParameter(5, Singleton<AccountInfo>.instance.CheckGlobalBuffCool(1) ? (long)1 : (long)0);
        // These updates, and the one just above for parameter 5, run even when the reply carried
        // no buff, sending 1 or 0 from CheckGlobalBuffCool for ids 1, 2 and 4 as handler
        // parameters 5, 6 and 7.
        Singleton<AdFrescaHandler>.instance.SetCustomParameter(6, Singleton<AccountInfo>.instance.CheckGlobalBuffCool(2) ? (long)1 : (long)0);
        Singleton<AdFrescaHandler>.instance.SetCustomParameter(7, Singleton<AccountInfo>.instance.CheckGlobalBuffCool(4) ? (long)1 : (long)0);
	}
	
	void AckGuildHeart(JSONNode data)
	{
		if(data.Count>0)
		{
			// Guild hearts grow locally by the reply's add_guild_heart instead of being replaced;
			// the same amount is shown in the message.
			Singleton<AccountInfo>.instance.Guild.HeartCount += data["add_guild_heart"].AsInt;
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("BuyGuildHeart"), data["add_guild_heart"].AsInt), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
	}
	
	void AckChangeGuildName(JSONNode data)
	{
		if(data.Count>0)
		{
			// The local guild name changes first, then the game client is disconnected before the
			// success message.
			Singleton<AccountInfo>.instance.Guild.Name = data["change_guild_name"].Value;
			
			Singleton<GameClient>.instance.Disconnect();
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("SuccessGuildName"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
	}
	
	void AckChangeNickName(JSONNode data)
	{
		if(data.Count>0)
		{
			// The local nickname changes first, then the game client is disconnected before the
			// success message.
			Singleton<AccountInfo>.instance.Account.NickName = data["change_user_name"].Value;
			
			Singleton<GameClient>.instance.Disconnect();
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("SuccessNickName"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		}
	}
	
	/// <summary>
	/// Replaces the base reply handling. A transport error calls Failed and returns
	/// ErrorCode_CannotConnect. Otherwise the reply is parsed into JsonData_Ack. Known shop error
	/// codes show a popup and become ErrorCode_HandledException without calling Failed. Unknown
	/// codes call Failed with the code as text and return it unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError) 
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
		
		switch (ErrorCode)
		{
		case 0:
			{
				break;
			}
		case 896://유효하지 않는 상품입니다.
            {
                // The numeric code is given as a format argument, so the localized text can show
                // it.
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("NotValidProduct"), ErrorCode), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
            }
		case 1107:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorShopNickName"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}	
		case 1108:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorShopGuildName"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}	
		case 1105:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorShopGuildNameGrade"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}	
		case 1103://버프만료안됨(EXP50)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP50"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}	
		case 1104://버프만료안됨(EXP20)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP20"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}
		case 1175://일일 구매 횟수를 초과하였습니다.
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("ErrorMaxItemBuyOfToday"), ErrorCode), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}

		case 1176://구입하려는 수량은 최대 보유 수량보다 많습니다.
			{
				Utility.Game.stringBuilder.Length = 0;
				// The ticket-limit message shows the account's Relic_TicketMax, not a value from
				// the reply.
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("ErrorMaxHasRelicTicket"), Singleton<AccountInfo>.instance.Account.Relic_TicketMax);
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				Utility.Game.stringBuilder.Length = 0;
				break;
			}

		case 1205://일일 구매 횟수를 초과하였습니다.
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorExcessPurchaseCount"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}
        case 1311://길드마일리지가 부족합니다.
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughGuildCoin"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
            }
		default:
			{
				Failed(ErrorCode.ToString());
				return ErrorCode;
			}

		}
		
		// Only 0 and the handled codes reach this point; 0 passes through, and any handled code
		// becomes ErrorCode_HandledException.
		if(ErrorCode != 0)
			ErrorCode = ErrorCode_HandledException;
		return ErrorCode; 
	}

    #region Costume
    /// <summary>
    /// Adds one costume read straight from insert_info, not from a list, and names the shop entry
    /// in the notice; an empty node adds nothing and shows no message.
    /// </summary>
    void Ack_Costume(JSONNode data)
    {
        ResShop resShop = ResouceManager.instance.GetResShop(ShopIndex);

        if (data.Count > 0)
        {
            CostumeInfo cInfo = new CostumeInfo();
            cInfo.UID = data["item_seq"].Value;
            cInfo.CostumeID = (int)data["item_index"].AsInt;

            // 계정 세팅
            Singleton<AccountInfo>.instance.AddCostume(cInfo);

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("CostumeNotice02"), resShop.Name), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
    }
    #endregion
}
