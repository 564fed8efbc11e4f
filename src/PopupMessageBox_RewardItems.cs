/*
 * Shows a reward popup with a message, an optional title, a single icon and a scrolling table of
 * rewards read from the cached WebProtocol_DroiyanAttackLobbyInfo response. The icon can show a
 * hero, a graded item, a currency-like item or a shop entry. MessageBox opens the window, plays
 * the reward sound and light effect, fills the table, and then places the confirm button by
 * message type. The icon setters share one group of sprites, and each turns on exactly one of the
 * four icon sprites while hiding the other three; SetData picks the setter from the item's type.
 * Init must run first, since every other method reads the sprites and labels it caches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 보상받은 아이템에 대한 팝업.
/// </summary>
public class PopupMessageBox_RewardItems : Singleton_PrefabUI<PopupMessageBox_RewardItems>
{
	/// <summary>
	/// Played by OnClick_Confirm; replaced on every MessageBox call, and defaults to the lobby
	/// click sound when the caller passes none.
	/// </summary>
	private string ConfirmSound;
			
	private UILabel Label_Title;
	private UILabel Desc;

	private GameObject Button_Confirm;
	
	private GameObject	IconGroup;
	private UISprite SpHeroIcon;
	private UISprite SpItemIcon;
	private UISprite SpETCIcon;
	private UISprite SpGradeBG;
	private UISprite SpGrade;
	private UISprite SPShopItemIcon;
	private UISprite SP_HeroItemGrade;

	private string ItemName;
	private MessageBoxType Type;
	private StringBuilder sb = new StringBuilder();

	private UIScrollView				PnItemScroll;
	private UITable						ItemTable;
	/// <summary>
	/// Every row that SetRewardItem manages to build is appended here; rows for unmapped types or
	/// missing resources never reach it.
	/// </summary>
	private List<RewardItems>			ItemsList	= new List<RewardItems>();

	/// <summary>
	/// Raised by EffectResultFirst while it starts the reward sound and light; OnClick_Confirm
	/// ignores clicks while it is set.
	/// </summary>
	private bool						bIsEffecting;

	public override void Init()
	{
		// Child paths are fixed to the prefab's hierarchy; a renamed node makes FindChild return
		// null, and the GetComponent call on it then throws here.
		Desc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		Label_Title = transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();
		Button_Confirm = transform.FindChild("Anchor_Center/Panel/Button_Confirm").gameObject;
		IconGroup = transform.FindChild("Anchor_Center/Panel/Foreground/IconGroup").gameObject;

		SpHeroIcon = IconGroup.transform.FindChild("SP_HeroIcon").GetComponent<UISprite>();
		SP_HeroItemGrade = IconGroup.transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();
		SpItemIcon = IconGroup.transform.FindChild("SP_ItemIcon").GetComponent<UISprite>();
		SpETCIcon = IconGroup.transform.FindChild("SP_ETCIcon").GetComponent<UISprite>();
		SpGradeBG = IconGroup.transform.FindChild("SpGradeBG").GetComponent<UISprite>();
		SpGrade = IconGroup.transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();
		SPShopItemIcon = IconGroup.transform.FindChild("SP_ShopItemIcon").GetComponent<UISprite>();

		// The grade background stays hidden until SetHeroIcon or SetItemIcon activates it.
		SpGradeBG.gameObject.SetActive(false);
		SpGrade.gameObject.SetActive(false);

		PnItemScroll			= transform.FindChild("Anchor_Center/Panel/PN_ItemList").GetComponent<UIScrollView>();
		ItemTable				= PnItemScroll.transform.FindChild("ItemTable").GetComponent<UITable>();

		target	= null;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// InType decides the confirm button layout in FitWindow; result is handed to OpenWindow before
	/// any field is set.
	/// </summary>
	public void MessageBox(MessageBoxType InType, string strDesc, string strTitle, ResultDelegate result = null, string InConfirmSound = "Sound_Ui_lobby_button_click")
	{
		OpenWindow(result);

		ConfirmSound = InConfirmSound;
		Type = InType;
		Desc.text = strDesc;

		// A null or empty title leaves the label's previous text in place rather than blanking it.
		if( !String.IsNullOrEmpty(strTitle) )
		{
			Label_Title.text = strTitle;
		}
        
        // Passing true always runs the effect; the early-return branch of EffectResultFirst is
        // never taken from this call.
        EffectResultFirst(true);

		// Reads and then empties the shared protocol's reward list, so a second MessageBox call
		// without a new response adds no new rows.
		SetRewardItem();

		FitWindow();
	}

    private void EffectResultFirst(bool bResult)
    {
        if (bResult == false)
        {
            return;
        }

        bIsEffecting = true;
        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_combat_heroget");
        Singleton<UIEffectManager>.instance.PlayLight();
        bIsEffecting = false;
    }

	/// <summary>
	/// Fills the single icon from an item index; the ItemRes type picks the setter, and a missing
	/// resource leaves the icon as it was.
	/// </summary>
	public void SetData( int ItemIndex)
	{
		// 아이템 인덱스에 해당하는 목록 검색후 tpye과 reftype을 이용하여 
		ItemRes itemres = ResouceManager.instance.GetResItem( ItemIndex );

		if( itemres == null ) return;

		// Hero looks up the creature by RefID rather than by the item index; Weapon, Armor, Acces
		// and Badge use the graded item icon; Crystal, Gold and every other type fall to
		// SetETCIcon.
		switch (itemres.ItemType)
		{
			case ItemRes.EItemType.Hero:
				// 캐릭터라면 ........
				ResCreature krc = ResouceManager.instance.GetRes( itemres.RefID );
				if( krc != null )
				{
					Singleton_PrefabUI<PopupMessageBox_RewardItems>.instance.SetHeroIcon( krc );
				}
				break;
			case ItemRes.EItemType.Weapon:
			case ItemRes.EItemType.Armor:
			case ItemRes.EItemType.Acces:
			case ItemRes.EItemType.Badge:
				// 아이템이라면
				ItemRes itemr = ResouceManager.instance.GetResItem( ItemIndex );
				if (itemr != null )
				{
					SetItemIcon( itemr );
				}
				break;
			case ItemRes.EItemType.Crystal:
				// 기타 재화
				ItemRes ether = ResouceManager.instance.GetResItem( ItemIndex );
				if( ether != null )
				{
					Singleton_PrefabUI<PopupMessageBox_RewardItems>.instance.SetETCIcon( ether );
				}
				break;
			case ItemRes.EItemType.Gold:
			default:
				// 기타 재화
				ItemRes egold = ResouceManager.instance.GetResItem( ItemIndex );
				if( egold != null )
				{
					SetETCIcon( egold );
				}
			break;
		}
	}

	/// <summary>
	/// Used for currencies and other ungraded items, so both grade sprites are hidden.
	/// </summary>
	public void SetETCIcon( ItemRes itemRes )
	{
		if( itemRes == null ) return ;

		SpGradeBG.cachedGameObject.SetActive( false );
		SpGrade.cachedGameObject.SetActive( false );

		SpHeroIcon.cachedGameObject.SetActive( false );
		SpItemIcon.cachedGameObject.SetActive( false );
		SpETCIcon.cachedGameObject.SetActive( true );
		SPShopItemIcon.cachedGameObject.SetActive( false );

		// Hammer items ignore ItemIconName and always use the fixed smelt hammer sprite.
		switch( itemRes.ItemType )
		{
			case ItemRes.EItemType.Hammer:
				SpETCIcon.spriteName = "Item_smelt_hammer";
				break;
			default:
				SpETCIcon.spriteName = itemRes.ItemIconName;
				break;	
		}
	}

	/// <summary>
	/// Shows a hero portrait on a grade-coloured background; the grade sprite's name is set here,
	/// but its visibility is left as it was.
	/// </summary>
	public void SetHeroIcon( ResCreature hInfo )
	{
		if( hInfo == null ) return ;

		SpGradeBG.cachedGameObject.SetActive( true );
		SpHeroIcon.cachedGameObject.SetActive( true );

		SpHeroIcon.spriteName = hInfo.IconName ;

		SpItemIcon.cachedGameObject.SetActive( false );
		SpETCIcon.cachedGameObject.SetActive( false );
		SPShopItemIcon.cachedGameObject.SetActive( false );

		SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( hInfo.Grade, false );

		// The background name is built from the grade, e.g. grade 3 gives "Hero_base03"; clearing
		// sb afterwards keeps the shared builder empty for the next call.
		sb.AppendFormat( "Hero_base0{0}", hInfo.Grade );
		SpGradeBG.spriteName = sb.ToString();
		sb.Length = 0;
	}

	public void SetItemIcon( ItemRes item )
	{
		if( item == null ) return ;

		SpGradeBG.cachedGameObject.SetActive( true );
		SpItemIcon.cachedGameObject.SetActive( true );

		SpItemIcon.spriteName = item.ItemIconName;

		SpHeroIcon.cachedGameObject.SetActive( false );
		SpETCIcon.cachedGameObject.SetActive( false );
		SPShopItemIcon.cachedGameObject.SetActive( false );

		// Uses the same background naming as heroes, with the item grade cast to int, e.g. grade 5
		// gives "Hero_base05".
		sb.AppendFormat( "Hero_base0{0}", (int)item.ItemGrade );
		SpGradeBG.spriteName = sb.ToString();
		sb.Length = 0;

		SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( (int)item.ItemGrade, false );
	}

	/// <summary>
	/// Shop entries have no grade, so both grade sprites are hidden and only the shop icon shows.
	/// </summary>
	public void SetShopIcon( ResShop item )
	{
		if( item == null ) return ;

		SpGradeBG.cachedGameObject.SetActive( false );
		SpGrade.cachedGameObject.SetActive( false );

		SpItemIcon.cachedGameObject.SetActive( false );
		SpHeroIcon.cachedGameObject.SetActive( false );
		SpETCIcon.cachedGameObject.SetActive( false );
		SPShopItemIcon.cachedGameObject.SetActive( true );

		SPShopItemIcon.spriteName = item.IconName;
	}

	/// <summary>
	/// Places the confirm button by Type: MBT_Confirm centres it horizontally, MBT_Both only makes
	/// sure it is visible, and MBT_Cancel leaves it as it is.
	/// </summary>
	private void FitWindow()
	{
		Vector3 vPos = Button_Confirm.transform.localPosition;

		switch (Type)
		{
			case MessageBoxType.MBT_Both:
				ActiveButton( true, true);
				break;
			case MessageBoxType.MBT_Cancel:
				break;
			case MessageBoxType.MBT_Confirm:
				vPos.x = 0;
				ActiveButton(false, true);
				break;
		}

		// Written back for every type; for any type but MBT_Confirm the position is unchanged.
		Button_Confirm.transform.localPosition = vPos;
	}

	private void ActiveButton(bool bCancel, bool bConfirm )
	{
		if( Button_Confirm.activeSelf != bConfirm )
		{
			Button_Confirm.SetActive(bConfirm);
		}
	}

	/// <summary>
	/// Plays the sound chosen in MessageBox and then closes with a positive result; OnClick_Cancel
	/// closes with a negative one and plays no sound.
	/// </summary>
	public void OnClick_Confirm()
	{
        if (bIsEffecting == true)
        {
            return;
        }

		Singleton<SoundManager>.instance.Active(null, ConfirmSound);
		CloseWindow(true);
	}

	public void OnClick_Cancel()
	{
		CloseWindow(false);
	}

	/// <summary>
	/// Builds one RewardItems row per reward in the cached lobby-info response. Heroes and
	/// equipment need a resource lookup and are dropped if it fails; other types map to a fixed
	/// sprite name plus the gained count. If no response is cached, nothing changes and the list is
	/// not cleared.
	/// </summary>
	private void SetRewardItem()				// 모험보상 
	{
		WebProtocol_DroiyanAttackLobbyInfo protocol = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_DroiyanAttackLobbyInfo) );

		if( protocol == null ) return ; 

		for( int i = 0; i < protocol.listGainedRewardItem.Count; ++i )
		{
			WebProtocol_DroiyanAttackLobbyInfo.GainedRewardItem itemInfo = protocol.listGainedRewardItem[i];

			RewardItems	itemobj = null;

			if(itemInfo.itemType == ItemRes.EItemType.Hero)
			{
				ResCreature hInfo = ResouceManager.instance.GetRes( itemInfo.itemIndex );
				if( hInfo != null )
				{
					itemobj = CreateRewadItem();
					itemobj.SetTakeHero( hInfo , itemInfo.rewardToMsgBox );
				}
			}
			else if (itemInfo.itemType == ItemRes.EItemType.Weapon || 
					 itemInfo.itemType == ItemRes.EItemType.Armor  ||
					 itemInfo.itemType == ItemRes.EItemType.Acces  ||
					 itemInfo.itemType == ItemRes.EItemType.Badge )
			{
				ItemRes itemData = ResouceManager.instance.GetResItem( itemInfo.itemIndex );
				if( itemData != null )
				{
					itemobj = CreateRewadItem();
					itemobj.SetTakeItem( itemData, itemInfo.rewardToMsgBox );
				}
			}
			else
			{
				//Use Call Resource from Global Data
				itemobj = CreateRewadItem();
				// The row is created before its type is matched, so an unmapped type must destroy
				// it again in the default case.
				switch( itemInfo.itemType )
				{
					case ItemRes.EItemType.Gold:
						itemobj.SetTakeETC( "MenuGold", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.Runes:
						itemobj.SetTakeETC( "Item_smelt_Rune", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.Crystal:
						itemobj.SetTakeETC( "MenuJewel", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.MedicineAtk:
						itemobj.SetTakeETC( "power_potion", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.MedicineDef:
						itemobj.SetTakeETC( "protect_potion", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.MedicineHp:
						itemobj.SetTakeETC( "stamina_potion", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.DefStone:
						itemobj.SetTakeETC( "summons_stone_yellow", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.MeleeStone:
						itemobj.SetTakeETC( "summons_stone_red", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.RangedStone:
						itemobj.SetTakeETC( "summons_stone_blue", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.HealStone:
						itemobj.SetTakeETC( "summons_stone_green", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.RelicTicket:
						itemobj.SetTakeETC( "relic_ticket", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.ExchangeTicket:
						itemobj.SetTakeETC( "summons_change_scroll", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.ChooseStone:
						itemobj.SetTakeETC( "summons_stone_rainbow", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					// 경험치 상승 포션
					case ItemRes.EItemType.ExpUpSmallPotion:
						itemobj.SetTakeETC( "ItemEXP_S5", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.ExpUpMiddlePotion:
						itemobj.SetTakeETC( "ItemEXP_M3", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					case ItemRes.EItemType.ExpUpBigPotion:
						itemobj.SetTakeETC( "ItemEXP_B10", itemInfo.gainedCount, itemInfo.rewardToMsgBox );
						break;
					// Unknown types get no row: the new object is destroyed at once so the table
					// does not lay out an empty entry, and setting it to null keeps it out of
					// ItemsList.
					default:
						NGUITools.DestroyImmediate( itemobj.gameObject );
						itemobj = null;
						break;
				}
			}

			if( itemobj != null )
			{
				ItemsList.Add( itemobj );
			}
		}
		// Lays out all new rows together after the loop, rather than once per row.
		ItemTable.Reposition();

		// Emptied so the same rewards are not added again the next time the popup opens.
		protocol.listGainedRewardItem.Clear();
	}

	/// <summary>
	/// Instantiates the RewardItems prefab under the table and resets its local transform, so
	/// UITable positions it from the origin at unit scale; the popup's own GameObject is passed to
	/// the row's Init.
	/// </summary>
	private RewardItems CreateRewadItem()
	{
		GameObject pItemObj			=  Instantiate( Resources.Load("Prefabs/UI/RewardItems")
												, Vector3.zero
												, Quaternion.identity ) as GameObject;
				
		Transform sTransform		= pItemObj.transform;
		sTransform.parent			= ItemTable.transform;
		sTransform.localPosition	= Vector3.zero;
		sTransform.localRotation	= Quaternion.identity;
		sTransform.localScale		= Vector3.one;

		RewardItems	pItem			= pItemObj.GetComponent<RewardItems>();
		pItem.Init( gameObject );

		return pItem;
	}
}
