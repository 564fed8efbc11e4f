/*
 * Drives a five-slot popup for the account's newbie reward track, which runs in two phases. While
 * NewbieRewardIndex is below five, the slots show timed rewards unlocked by a server-side
 * cooldown; after that they show a window of level rewards. Init binds the slot widgets once and,
 * for a low-level account with no cooldown recorded, asks the server to start the timer. OpenPopup
 * and UpdatePopupData both go through InitData, which picks the phase, fills each slot through
 * SetRewardData and decides whether the take button is enabled. OnClickTakeReward claims reward
 * NewbieRewardIndex+1, and AckReward restarts the cooldown and redraws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupUI_TimeLevelReward : Singleton_PrefabUI<PopupUI_TimeLevelReward>
{
	/// <summary>
	/// Number of slot widgets in the prefab and the length of the timed phase. ListNewbieReward
	/// entries 0-4 are timed rewards, and later entries are shown in windows of this size.
	/// </summary>
	private const int TimeRewardCount = 5;

	/// <summary>
	/// Cached widgets of one slot. HeroInfo, ItemInfo and EtcInfo are alternative boxes, and which
	/// one is active is read back later to tell what kind of reward the slot holds.
	/// </summary>
	private class SRewardInfo
	{
		public GameObject				Parent					= null;
		public GameObject				HeroInfo				= null;
		public GameObject				ItemInfo				= null;
		public GameObject				EtcInfo					= null;
		public UILabel					LbItemName				= null;
		public UISprite					SpGrade					= null;
		public UILabel					LbTitle					= null;
		public GameObject				Complete				= null;
	}

	private SRewardInfo[]				RewardInfos				= null;
	/// <summary>
	/// Slot the highlight marker was placed on by the last refresh. OnClickTakeReward checks
	/// inventory space against its reward type.
	/// </summary>
	private SRewardInfo					CurrentRewardInfo		= null;
	private UILabel						LbCurrentLevel			= null;
	/// <summary>
	/// Set during a refresh when some slot can be claimed, and cleared before each take request so
	/// a second tap cannot send another.
	/// </summary>
	private bool						bCanTake				= false;
	private UIButton					BtTake					= null;
	/// <summary>
	/// Highlight marker that is reparented onto the claimable slot.
	/// </summary>
	private Transform					SpRewardTarget			= null;

	public override void Init()
	{
		// ui모두를 돌면서, camera 찾아서 셋팅해 준다. 잘못 사용해가는 UI가 있을경우 크래시를 유발할수가 있다.
		UIAnchor[] UIAnchors = gameObject.GetComponentsInChildren<UIAnchor>();
		GameObject UICam = GameObject.FindGameObjectWithTag("UICamera");
		if (UICam != null)
		{
			// Parenting under the UI camera and copying its layer keeps the popup rendered by that
			// camera. The transform is reset so the prefab's own placement does not carry over.
			gameObject.transform.parent = UICam.transform;
			NGUITools.SetLayer(gameObject, UICam.layer);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
		
			for (int i = 0; i < UIAnchors.Length; i++)
			{
				UIAnchors[i].uiCamera = UICam.GetComponent<Camera>();
			}
		
		}

		// FindChild returns null for a missing path, so a prefab that lacks any of these children
		// fails here with a null reference.
		Transform panelRoot = transform.FindChild("Anchor_Center/PnCenter");
		Transform grid = panelRoot.FindChild("MainBody/Grid");

		SpRewardTarget = panelRoot.transform.FindChild("MainBody/SpRewardTarget");
		
		RewardInfos										= new SRewardInfo[TimeRewardCount];

		for(int i=0 ; i<RewardInfos.Length ; ++i)
		{
			// Slots must be named TimeRewardItem0 to TimeRewardItem4 under the grid.
			Transform currentItem						= grid.FindChild("TimeRewardItem"+i);

			SRewardInfo obj								= new SRewardInfo();
			obj.Parent									= currentItem.gameObject;
			obj.HeroInfo								= currentItem.FindChild("HeroBoxInfo").gameObject;
			obj.ItemInfo								= currentItem.FindChild("ItemBoxInfo").gameObject;
			obj.EtcInfo									= currentItem.FindChild("EtcBoxInfo").gameObject;
			obj.SpGrade									= currentItem.FindChild("SpStar").GetComponent<UISprite>();
			obj.LbItemName								= currentItem.FindChild("LbBoxName").GetComponent<UILabel>();
			obj.LbTitle									= currentItem.FindChild("LbTitle").GetComponent<UILabel>();
			obj.Complete								= currentItem.FindChild("SpComplete").gameObject;

			RewardInfos[i]								= obj;
		}

		BtTake											= panelRoot.FindChild("BT_Confirm").GetComponent<UIButton>();
		LbCurrentLevel									= panelRoot.FindChild("MainBody/LbCurLevel").GetComponent<UILabel>();
		
		// The timer is started only when the account is below NewbieStartLevel, is still in the
		// timed phase, and has no next time recorded (DateTime.MinValue or earlier).
		if( int.Parse(Singleton<AccountInfo>.instance.Account.Level) < ResouceManager.instance.NewbieStartLevel &&
			Singleton<AccountInfo>.instance.Account.NewbieRewardIndex < TimeRewardCount &&
			Singleton<AccountInfo>.instance.NewbieRewardNextTime <= DateTime.MinValue )
		{
			WebProtocol_NewbieRewardTake protocol		= null;
			protocol									= Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_NewbieRewardTake)) as WebProtocol_NewbieRewardTake;
			// StartTimeCount 1 marks this request as a timer start, while a claim sends 0 together
			// with an index.
			protocol.StartTimeCount						= 1;
			protocol.Request( RequestState , RequestState  );
		}
		
		// The popup starts hidden, and OpenPopup relies on this to tell whether it is already
		// shown.
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClickClose();
	}

	/// <summary>
	/// Callback for both results of the timer-start request. On success, the next claim time is the
	/// server time plus the current reward's Value in minutes plus two seconds, so a Value of 10 at
	/// 12:00:00 gives 12:10:02.
	/// </summary>
	private void RequestState(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			ResNewbieReward res = ResouceManager.instance.ListNewbieReward[Singleton<AccountInfo>.instance.Account.NewbieRewardIndex];
			
			DateTime NextTime = Singleton<AccountInfo>.instance.serverTime.AddMinutes(res.Value).AddSeconds(2);
			Singleton<AccountInfo>.instance.NewbieRewardNextTime = NextTime;
		}
	}

	public void OpenPopup(ResultDelegate InResultDelegate = null)
	{
		// A second call while the popup is open returns early, keeping the old delegate and
		// skipping the refresh. UpdatePopupData is the path for refreshing an open popup.
		if(gameObject.activeSelf == false )
		{
			gameObject.SetActive(true);
		}
		else
			return;

		UIButton.DisableAll = false;
	
		delegateFunc = InResultDelegate;
		InitData();
	}

	/// <summary>
	/// Rebuilds all slots from account state. The fill methods may set bCanTake, so it is reset
	/// first and read only afterwards to drive the button and the marker.
	/// </summary>
	private void InitData()
	{
		bCanTake										= false;
		if(Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= TimeRewardCount )
		{ 
			UILabel lbTitle	= transform.FindChild("Anchor_Center/PnCenter/LB_Title").GetComponent<UILabel>();
			lbTitle.text			= Localization.Get("LevelRewardTitle");
		
			InitLevelRewardInfos(int.Parse(Singleton<AccountInfo>.instance.Account.Level));
		}
		else
		{
			UILabel lbTitle	= transform.FindChild("Anchor_Center/PnCenter/LB_Title").GetComponent<UILabel>();
			lbTitle.text			= Localization.Get("TimeRewardTitle");
		
			InitTimeRewardInfos();
		}

		BtTake.isEnabled								= bCanTake;
		// Hides the marker when nothing can be taken, since the fill methods only ever show it.
		if(	SpRewardTarget.gameObject.activeSelf != bCanTake )
			SpRewardTarget.gameObject.SetActive(bCanTake);
		LbCurrentLevel.text								= string.Format( Localization.Get("CurrentLevelDesc") , Singleton<AccountInfo>.instance.Account.Level   );
	}

	public void OnClickClose()
	{
		CurrentRewardInfo								= null;
		CloseWindow();
	}

	/// <summary>
	/// Shows five consecutive level rewards starting at entry 5. Each passed threshold (level above
	/// 30, 60, 90 or 120, with enough claimed and enough entries) moves the window five further,
	/// and the checks stack. Example: level 45, NewbieRewardIndex 12 and 20 entries pass only the
	/// first check, so entries 10-14 fill slots 0-4.
	/// </summary>
	private void InitLevelRewardInfos(int Level)
	{
		int LevelRewardIndex							= TimeRewardCount;
		if(Level > 30 &&
			Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= 10 && 
			ResouceManager.instance.ListNewbieReward.Count > 10 		)
		{
			LevelRewardIndex+=TimeRewardCount;
		}
		if(Level > 60 &&
			Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= 15 && 
			ResouceManager.instance.ListNewbieReward.Count > 15 		)
		{
			LevelRewardIndex+=TimeRewardCount;
		}
		if(Level > 90 &&
			Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= 20 && 
			ResouceManager.instance.ListNewbieReward.Count > 15 		)
		{
			LevelRewardIndex+=TimeRewardCount;
		}
		if(Level > 120 &&
			Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= 25 && 
			ResouceManager.instance.ListNewbieReward.Count > 15 		)
		{
			LevelRewardIndex+=TimeRewardCount;
		}
		
		bool bSetTarget									= false;
		for(int index = LevelRewardIndex ; index < LevelRewardIndex+TimeRewardCount ; ++index )
		{
			int newIndex								= index-LevelRewardIndex;
			SRewardInfo info							= RewardInfos[newIndex];
			// Slots past the end of the list, or with a null entry, fall through to the hide at
			// the bottom of the loop.
			if(ResouceManager.instance.ListNewbieReward.Count > index)
			{
				ResNewbieReward res						= ResouceManager.instance.ListNewbieReward[index];
				if(res != null)
				{
					if(info.Parent.activeSelf == false )
						info.Parent.SetActive(true);
				
					// In this phase Value is the required account level.
					info.LbTitle.text					= string.Format( Localization.Get("LevelText")+" "+res.Value );
					// An entry counts as claimed once NewbieRewardIndex exceeds its list index.
					if( Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= (index+1) )
					{
						info.Complete.SetActive(true);
					}
					else
					{
						if(info.Complete.activeSelf == true)
						{
							info.Complete.SetActive(false);
						}
					}

					// Any reached, unclaimed entry makes the popup claimable, but only the first
					// such slot gets the marker and becomes CurrentRewardInfo.
					if(res.Value <= Level && info.Complete.activeSelf == false)
					{
						bCanTake						= true;
					
						if(bSetTarget == false )
						{
							SpRewardTarget.gameObject.SetActive(true);
							SpRewardTarget.transform.parent			= info.Complete.transform.parent;
							SpRewardTarget.transform.localScale		= Vector3.one;
							SpRewardTarget.transform.localPosition	= new Vector3( 0.0f , -5.0f , 0.0f );
						
							CurrentRewardInfo							= info;
						
							bSetTarget									= true;
						}
					}
				
					SetRewardData(info, res.ItemIndex);
				
					// Skips the hide below, which is reached only for slots with no entry.
					continue;
				}
			}

			if(info.Parent.activeSelf == true)
				info.Parent.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the five timed slots straight from list entries 0-4, so the list must hold at least
	/// five entries. Claiming is allowed at or above NewbieStartLevel, or below it once
	/// CheckNewbieRewardCool reports false.
	/// </summary>
	private void InitTimeRewardInfos()
	{
		if( int.Parse(Singleton<AccountInfo>.instance.Account.Level) >= ResouceManager.instance.NewbieStartLevel )
		{
			bCanTake									= true;
		}
		else
		{
			if(Singleton<AccountInfo>.instance.CheckNewbieRewardCool() == false)
				bCanTake								= true;
		}
		
		bool bSetTarget									= false;
		for(int iIndex = 0 ; iIndex < RewardInfos.Length ; ++iIndex)
		{
			ResNewbieReward res							= ResouceManager.instance.ListNewbieReward[iIndex];
			if(res != null)
			{
				// Here Value is the wait in minutes, the same number RequestState and AckReward
				// add to server time.
				RewardInfos[iIndex].LbTitle.text		= string.Format( Localization.Get("TimeRewardDesc") ,  res.Value );
			
				if( Singleton<AccountInfo>.instance.Account.NewbieRewardIndex >= (iIndex+1) )
				{
					RewardInfos[iIndex].Complete.SetActive(true);
				}
				else
				{
					if(RewardInfos[iIndex].Complete.activeSelf == true)
					{
						RewardInfos[iIndex].Complete.SetActive(false);
					}
				
					// The first unclaimed slot gets the marker, and only when claiming is allowed.
					if(bSetTarget == false && bCanTake == true )
					{
						SpRewardTarget.gameObject.SetActive(true);
						SpRewardTarget.transform.parent			= RewardInfos[iIndex].Complete.transform.parent;
						SpRewardTarget.transform.localScale		= Vector3.one;
						SpRewardTarget.transform.localPosition	= new Vector3( 0.0f , -5.0f , 0.0f );
					
						CurrentRewardInfo						= RewardInfos[iIndex];
						bSetTarget								= true;
					}
				}
			
				SetRewardData(RewardInfos[iIndex], res.ItemIndex);
			}
		}
	}

	/// <summary>
	/// Hides all three boxes, then shows one chosen by the reward's type. An unknown item index
	/// leaves every box hidden and the name label unchanged.
	/// </summary>
	private void SetRewardData( SRewardInfo info , int ItemIndex )
	{
		info.HeroInfo.SetActive(false);
		info.ItemInfo.SetActive(false);
		info.EtcInfo.SetActive(false);
		
		ItemRes res									= ResouceManager.instance.GetResItem(ItemIndex);
		if(res != null)
		{
			info.LbItemName.text					= res.ItemName;
			
			ItemRes target							= null;
			// A lottery box whose contents share one type is shown as its first content item, so a
			// box of only weapons looks like a weapon. A mixed box is shown as itself.
			if(res.ItemType == ItemRes.EItemType.Lottery)
			{
				if(IsMutipleLotteyBox(res))
				{
					target							= res;
				}
				else
				{
					target							= GetLotteryFirstItem(res);
				}
			}
			else
				target								= res;
			
			if( target.ItemType == ItemRes.EItemType.Hero )
			{
				info.HeroInfo.SetActive(true);
				info.SpGrade.gameObject.SetActive(true);
				info.SpGrade.spriteName				= Utility.Game.GetSpNameByGradeInBattle( (int)(target.ItemGrade) );
			}
			else if( target.ItemType == ItemRes.EItemType.Weapon || 
				target.ItemType == ItemRes.EItemType.Armor || 
				target.ItemType == ItemRes.EItemType.Acces )
			{
				info.ItemInfo.SetActive(true);
				info.SpGrade.gameObject.SetActive(true);
				UISprite spItemType					= info.ItemInfo.transform.FindChild("SP_ItemType").GetComponent<UISprite>();
				switch(target.ItemType)
				{
				case ItemRes.EItemType.Weapon:					spItemType.spriteName = "Icon_Item_Weapon";break;
				case ItemRes.EItemType.Armor:					spItemType.spriteName = "Icon_Item_Armor";break;
				case ItemRes.EItemType.Acces:					spItemType.spriteName = "Icon_Item_Access";break;
				}
				info.SpGrade.spriteName				= Utility.Game.GetSpNameByGradeInBattle( (int)(target.ItemGrade) );
			}
			else if( target.ItemType == ItemRes.EItemType.Lottery )
			{
				info.ItemInfo.SetActive(true);
				info.SpGrade.gameObject.SetActive(true);
				UISprite spItemType					= info.ItemInfo.transform.FindChild("SP_ItemType").GetComponent<UISprite>();
				spItemType.spriteName				= string.Empty;
				info.SpGrade.spriteName				= Utility.Game.GetSpNameByGradeInBattle( (int)(target.ItemGrade) );
			}
			else
			{
				info.EtcInfo.SetActive(true);
				info.SpGrade.gameObject.SetActive(false);
				// Other types show a "+amount" label and their own icon, with no grade star.
				info.EtcInfo.transform.FindChild("LbGrade").GetComponent<UILabel>().text		= string.Format("+{0}" , target.Amount );
				info.EtcInfo.transform.FindChild("SpIcon").GetComponent<UISprite>().spriteName	= target.ItemIconName;
			}
		}
	}

	/// <summary>
	/// Returns the item for the first entry of a lottery box's content list, or the box itself when
	/// it is not a lottery or the list is empty.
	/// </summary>
	private ItemRes GetLotteryFirstItem(ItemRes item)
	{
		if(item.ItemType == ItemRes.EItemType.Lottery)
		{
			List<int> LotteryList					= ResouceManager.instance.GetLotteryListOfBox(item.RefID);
			if(0 < LotteryList.Count)
			{
				ItemRes firstRes					= ResouceManager.instance.GetResItem( LotteryList[0] );
				return firstRes;
			}
		}

		return item;
	}

	// 하나의 섭타입만 있으면 else 두번 거를필요 없이 첫 아이템의 타입을 리턴한다.
	private bool IsMutipleLotteyBox(ItemRes item)
	{
		// True only for a lottery box with at least two contents where a non-null content's type
		// differs from the previous non-null one. An unknown first content counts as Weapon.
		// Example: weapon, weapon, armor returns true at the third entry.
		if(item.ItemType == ItemRes.EItemType.Lottery)
		{
			List<int> LotteryList					= ResouceManager.instance.GetLotteryListOfBox(item.RefID);
			if(1 < LotteryList.Count)
			{
				ItemRes firstRes					= ResouceManager.instance.GetResItem( LotteryList[0] );
				ItemRes.EItemType curType			= ItemRes.EItemType.Weapon;

				if(firstRes != null)
					curType							= firstRes.ItemType;
			
				for (int index = 1 ; index < LotteryList.Count; index ++)
				{
					firstRes						= ResouceManager.instance.GetResItem( LotteryList[index] );
					if(firstRes == null )
						continue;
		
					if(firstRes.ItemType != curType)
					{
						return true;
					}
				
					curType							= firstRes.ItemType;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Claims the next reward in order, NewbieRewardIndex+1, whichever slot is highlighted.
	/// </summary>
	public void OnClickTakeReward()
	{
		if(bCanTake == false )
			return;

		// Nothing is left to claim once the index has reached the end of the list.
		if(ResouceManager.instance.ListNewbieReward.Count <= Singleton<AccountInfo>.instance.Account.NewbieRewardIndex)
			return;

		if(CurrentRewardInfo != null)
		{
			// The box SetRewardData activated tells the reward kind. A hero reward with a full
			// hero inventory, or an equipment or lottery reward with a full equipment inventory,
			// shows an error box and sends nothing.
			if(CurrentRewardInfo.HeroInfo.activeSelf == true && Singleton<AccountInfo>.instance.HeroCount >= Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount )
			{
				string strTitle = Localization.Get( "WarningTitle" );
				string strAck = Localization.Get( "UITopInfoDeckTitle" );
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorHeroFull"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				return;
			}
			else
			{
				int equipInvenCount				= Singleton<AccountInfo>.instance.EquipmentCount_InInventory;
				if(CurrentRewardInfo.ItemInfo.activeSelf == true && equipInvenCount >= Singleton<AccountInfo>.instance.Account.TotalItemInvenCount )
				{
					string strTitle = Localization.Get( "WarningTitle" );
					string strAck = Localization.Get( "UITopInfoItemTitle" );
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorItemFull"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
					return;
				}
			}
		}
		
	
		// Cleared before the request so repeated taps do not send duplicates while it is pending.
		bCanTake									= false;
		
		WebProtocol_NewbieRewardTake protocol		= null;
		protocol									= Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_NewbieRewardTake)) as WebProtocol_NewbieRewardTake;
		protocol.StartTimeCount						= 0;
		protocol.iCompleteIndex						= Singleton<AccountInfo>.instance.Account.NewbieRewardIndex+1;
		protocol.Request( AckReward ,  AckReward );
	}
	
	/// <summary>
	/// Message box result handler: on confirm, closes the popup and sends ButtonClick_Hero to the
	/// MainLobbyController object.
	/// </summary>
	private void FullHero( bool bResult )
	{
		if(bResult == true)
		{
			OnClickClose();
			GameObject.Find("MainLobbyController").SendMessage("ButtonClick_Hero");
		}
	}

	/// <summary>
	/// Same as FullHero, but sends OnClickItemMng to the MainLobbyController object.
	/// </summary>
	private void FullEquipments( bool bResult )
	{
		if(bResult == true)
		{
			OnClickClose();
			GameObject.Find("MainLobbyController").SendMessage("OnClickItemMng");
		}
	}

	/// <summary>
	/// On success, and while still in the timed phase below NewbieStartLevel, restarts the cooldown
	/// from the reward entry at the current NewbieRewardIndex. It then refreshes the global buff
	/// display and redraws. On failure it only disables the take button.
	/// </summary>
	private void AckReward(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			if( int.Parse(Singleton<AccountInfo>.instance.Account.Level) < ResouceManager.instance.NewbieStartLevel && 
				Singleton<AccountInfo>.instance.Account.NewbieRewardIndex < TimeRewardCount )
			{
				ResNewbieReward res						= ResouceManager.instance.ListNewbieReward[Singleton<AccountInfo>.instance.Account.NewbieRewardIndex];
				DateTime NextTime						= Singleton<AccountInfo>.instance.serverTime.AddMinutes(res.Value).AddSeconds(2);
				Singleton<AccountInfo>.instance.NewbieRewardNextTime = NextTime;
			}
		
			GameObject USM = GameObject.Find( "UIStickerManager" );
			if( USM != null )
			{
				GlobalBuffController GBC = USM.GetComponent<GlobalBuffController>();
				GBC.StopGlobalBuff();
				GBC.UpdateGlobalBuff();
			}
			
			InitData();
		}
		else
		{
			bCanTake									= false;
			BtTake.isEnabled							= bCanTake;
		}
	}

	/// <summary>
	/// Lets outside code refresh the popup, and does nothing while the popup is hidden.
	/// </summary>
	public void UpdatePopupData()
	{
		if(gameObject.activeSelf == false )
			return;
		
		InitData();
	}
}
