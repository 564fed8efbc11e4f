/*
 * Drives a badge-combine screen: the player picks six unworn badges of one grade from a scrolling
 * list, and the server combines them into a result badge. Clicking a list slot moves a badge into
 * the six material slots and clicking a material slot moves it back. The sorted list
 * SortItemInfoList and the selection SelectItemList are kept in step with the slot components.
 * Combining runs a chain of popups, a web request and its acknowledgement, and then a run of
 * coroutines and effect callbacks. bIsEffecting and UIButton.DisableAll lock input for the whole
 * chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// @Brief	: 뱃지 조합 매니저 스크립트 입니다.
/// </summary>
/// 
public class BadgeCombineManager : MainUIParent
{
	/// <summary>
	/// Number of material slots; combining needs exactly this many selected badges, and the slot
	/// arrays are sized by it.
	/// </summary>
	private const int		MaxMaterialRegistration = 6;						// 조합 재료 등록 슬롯

	/// <summary>
	/// Scene references below are looked up by hierarchy path in Start, so renaming or moving those
	/// objects in the prefab breaks them.
	/// </summary>
	private GameObject		PNCenter;										// 센터메뉴 그룹
	private GameObject		RootItemEnchant;								// 뱃지 조합 그룹
	private GameObject		RootItemList;									// 뱃지 리스트 그룹 
    private GameObject      MaterialListGroup;

	private UIPanel PNCombineBody;
    
	/// <summary>
	/// True from combine confirmation until the last effect callback, and cleared early if the
	/// server reports an error; while set, selection and combine clicks are ignored.
	/// </summary>
	private bool			bIsEffecting = false;							// 이펙트 중
	private GameObject		EffectLoc;
	public UIGrid 			ItemGrid;										// 뱃지 리스트 UIGrid
	public UIDraggablePanelEx ItemDragPanel;								// 뱃지 리스트 드래그 패널

	private StringBuilder	sb = new StringBuilder();
	/// <summary>
	/// Grade the list is filtered to; 0 until SetTargetInfo supplies the grade of a chosen badge.
	/// </summary>
	private int				CombineGrade;									// 조합가능한 뱃지 등급
	private string			CombineSelectMaterialBadge;
	private int				iCombineSelectMaterialBadge;
	/// <summary>
	/// Badge under the current long press; the press coroutine and the popup callback both clear
	/// it.
	/// </summary>
	private UIItemData		PressItemBadge = null;
	private float			PressTime;
	private bool			IsPressed;
	/// <summary>
	/// Scale the material slots have at startup, restored by ResetMaterialBadge after the effect
	/// shrinks the chosen slot to zero.
	/// </summary>
	private Vector3			vDefaultScale;									// 아이템 스케일 정보 [ 뱃지 조합 이펙트 시 사용 ]
	/// <summary>
	/// One entry per list row created by the drag panel, indexed by the row's nCreateIndex.
	/// </summary>
	private List<SItemSet> ItemList = new List<SItemSet>();					// 뱃지 리스트 슬롯
	private List<Itemable> SortItemInfoList = new List<Itemable>();			// 뱃지 리스트 데이터
	private List<BadgeInfo>	SelectItemList	= new List<BadgeInfo>();		// 선택한 리스트
	private UIItemData[]	MaterialList	= new UIItemData[MaxMaterialRegistration];
	/// <summary>
	/// Original local positions of the six material slots, used to put a slot back after the effect
	/// moves it toward EffectLoc.
	/// </summary>
	private Vector3[]		MaterialListTM	= new Vector3[MaxMaterialRegistration];
	private UIItemData		CombineResultBadge;
	private UIButton		BTCombine;	

	private bool			bInitUI		= false;
	private bool			bIsStarted	= false;
	private bool			bIsComplete = false;

	/// <summary>
	/// List filter: every badge, only smelted badges, or only unsmelted ones; the values 0 to 2
	/// match the ints passed to UpdateBadgeCheckPanel.
	/// </summary>
	private enum EBadgeFilterType
	{
		ShowAll = 0,
		ShowSmeltOn,
		ShowSmeltOff,
	}

	private GameObject	PnGradation					= null;
	private GameObject	GmBadgeGroup				= null;
	private UILabel		LbBadgeCount				= null;
	private UIButton	BtAllBadge					= null;
	private UIButton	BtBadgeSmeltOn				= null;
	private UIButton	BtBadgeSmeltOff				= null;
	/// <summary>
	/// Static, so the chosen filter is shared by every instance of this screen and outlives it;
	/// Init resets it to ShowAll.
	/// </summary>
	private static EBadgeFilterType		eBadgeFilterType;


	
	// Use this for initialization
	void Start ()
	{
		// Caches every child this screen uses; all later methods assume these lookups succeeded.
		PNCenter			= this.gameObject.transform.FindChild("AnchorCenter/PN_Center").gameObject;
		RootItemEnchant		= this.gameObject.transform.FindChild("AnchorCenter/PN_Center/RootItemCombine").gameObject;
		PNCombineBody		= this.gameObject.transform.FindChild("AnchorCenter/PN_Center/RootItemCombine/PN_CombineBody").GetComponent<UIPanel>();
		RootItemList		= this.gameObject.transform.FindChild("AnchorCenter/PN_Center/RootItemList").gameObject;
		ItemDragPanel		= RootItemList.transform.FindChild("PN_EnchantDragItemList").GetComponent<UIDraggablePanelEx>();
		ItemGrid			= ItemDragPanel.transform.FindChild("ItemListGrid").GetComponent<UIGrid>();
		this.PnGradation	= transform.FindChild("AnchorCenter/PN_Center/PN_Gradation").gameObject;
		this.PnGradation.SetActive ( false );

        MaterialListGroup	= PNCombineBody.transform.FindChild("MaterialListGroup").gameObject;
		MaterialList[0]		= PNCombineBody.transform.FindChild("MaterialListGroup/MaterialTarget01").GetComponent<UIItemData>();
		MaterialList[1]		= PNCombineBody.transform.FindChild("MaterialListGroup/MaterialTarget02").GetComponent<UIItemData>();
		MaterialList[2]		= PNCombineBody.transform.FindChild("MaterialListGroup/MaterialTarget03").GetComponent<UIItemData>();
		MaterialList[3]		= PNCombineBody.transform.FindChild("MaterialListGroup/MaterialTarget04").GetComponent<UIItemData>();
		MaterialList[4]		= PNCombineBody.transform.FindChild("MaterialListGroup/MaterialTarget05").GetComponent<UIItemData>();
		MaterialList[5]		= PNCombineBody.transform.FindChild("MaterialListGroup/MaterialTarget06").GetComponent<UIItemData>();
		CombineResultBadge	= PNCombineBody.transform.FindChild("MaterialListGroup/MaterialResult").GetComponent<UIItemData>();

		this.GmBadgeGroup		= transform.FindChild("AnchorCenter/PN_Center/PN_ItemMngBG/BadgeGroup").gameObject;
		this.LbBadgeCount		= GmBadgeGroup.transform.FindChild("LB_Badgecount").GetComponent<UILabel>();
		this.BtAllBadge			= GmBadgeGroup.transform.FindChild("BT_AllBadge").GetComponent<UIButton>();
		this.BtBadgeSmeltOn		= GmBadgeGroup.transform.FindChild("BT_BadgeSmeltOn").GetComponent<UIButton>();
		this.BtBadgeSmeltOff	= GmBadgeGroup.transform.FindChild("BT_BadgeSmeltOff").GetComponent<UIButton>();

		// Saves each slot's starting position before any effect moves a slot.
		for( int i = 0; i < MaterialList.Length; ++i )
		{
			MaterialListTM[i] = MaterialList[i].gameObject.transform.localPosition;
		}

		EffectLoc		= MaterialListGroup.transform.FindChild("EffectLoc").gameObject;
		vDefaultScale	= MaterialList[0].transform.localScale;
		BTCombine		= RootItemEnchant.transform.FindChild("BT_Combine").GetComponent<UIButton>();

		// Setting bIsStarted last lets OnEnable call Init only once these references exist.
		bInitUI				= true;
		bIsStarted			= true;
		CombineGrade		= 0;
		CombineSelectMaterialBadge = string.Empty;
	}

	/// <summary>
	/// Unity calls OnEnable before Start on the first activation, so the flag skips Init until the
	/// cached references are set; each later enable rebuilds the screen.
	/// </summary>
	public void OnEnable()
	{
		if( true == bIsStarted )
		{
			Init();
		}
	}

	/// <summary>
	/// Orders badges by grade descending, then smelted before unsmelted, then enchant level
	/// descending, then equip slot ascending, then item name. A badge compared with itself returns
	/// 0 by UID, and the same comparer is reused for BinarySearch so insertions keep this order.
	/// </summary>
	class CompareItem : IComparer<Itemable>
	{
		public CompareItem() {}
		
		public int Compare( Itemable e1, Itemable e2 )
		{
			if( e1.GetUID() == e2.GetUID() )
				return 0;

			// 등급으로 정렬
			if( e1.GetGrade() > e2.GetGrade() )
				return -1;
			else if( e1.GetGrade() < e2.GetGrade() )
				return 1;

			if(e1.IsSmelt() && !e2.IsSmelt())
				return -1;
			else if(!e1.IsSmelt() && e2.IsSmelt())
				return 1;

			if( e1.GetEnchant() > e2.GetEnchant() )
				return -1;
			else if( e1.GetEnchant() < e2.GetEnchant() )
				return 1;

			if( e1.GetEquipSlot() > e2.GetEquipSlot() ) // 어느 슬롯에 착용하는 뱃지인지
				return 1;
			else if( e1.GetEquipSlot() < e2.GetEquipSlot() ) // 어느 슬롯에 착용하는 뱃지인지
				return (-1);

			// Final tie-break by resource name, so equal-stat badges keep a stable alphabetical
			// order.
			ItemRes itemRes1 = ResouceManager.instance.GetResItem( e1.GetResID() );
			ItemRes itemRes2 = ResouceManager.instance.GetResItem( e2.GetResID() );
			return string.Compare( itemRes1.ItemName, itemRes2.ItemName );
		}
	}
    /// <summary>
    /// Clears the list, the selection and the slots before hiding, so a reopened screen starts
    /// empty.
    /// </summary>
    override public void OnCloseUI()
    {
		SortItemInfoList.Clear();
		SelectItemList.Clear();
		ResetMaterialBadge();
        this.gameObject.SetActive(false);
    }

	public void ClearInfo()
	{		
		SelectItemList.Clear();
	}
	
	public void UpdateInfo()
	{		
	}

	/// <summary>
	/// Resets the list, selection, material slots, result badge, press state and combine button.
	/// OnClickBadgeShowAll then rebuilds the list for the current CombineGrade.
	/// </summary>
	public void Init()
	{
		SortItemInfoList.Clear();
		SelectItemList.Clear();
		ResetMaterialBadge();

		CombineResultBadge.gameObject.SetActive( false );
        PnGradation.SetActive(false);
		IsPressed	= false;
		PressItemBadge	= null;
		PressTime	= 0;
		bIsEffecting = false;

		BTCombine.isEnabled = true;
		BTCombine.UpdateColor(true);
		
		CombineResultBadge.init(this.gameObject, this.GetType());
		CombineResultBadge.SetEmpty();
		CombineResultBadge.SetUsedTabel(UIItemData.EUsedTable.EUT_None);

		OnClickBadgeShowAll();
	}

	/// <summary>
	/// Drag-panel callback that fills one visible row. Here rows is the number of slots in the row,
	/// and the data index is index * rows + i; with 4 slots, row 2 slot 1 reads badge 9. Slots past
	/// the end of SortItemInfoList are hidden.
	/// </summary>
	private void NotifyUpdateItem( UIListItem item, int index )
	{
		int rows = ItemList[item.nCreateIndex].Items.Length;
		for( int i = 0; i < rows; ++i )
		{
			UIItemData itemData = ItemList[item.nCreateIndex].Items[i];

			if( SortItemInfoList.Count <= (index * rows + i) )
			{
				if( itemData.gameObject.activeSelf )
				{
					itemData.gameObject.SetActive( false );
				}
				continue;
			}
			else
			{
				if( itemData.gameObject.activeSelf == false )
				{
					itemData.gameObject.SetActive( true );
				}

				int index1 = (index * rows + i);
				// Badges of grade 10 or higher are not given data here, so they cannot be set up
				// as combine material from the list.
				if( SortItemInfoList[index1].GetGrade() >= 10 ) // 10등급 뱃지는 재료등록 X
                {
                    continue;
                }
  
				itemData.SetData( SortItemInfoList[index1] );
				itemData.SetUsedTabel( UIItemData.EUsedTable.EUT_BadgeCombine_CabinetList );
			}
		}

		// Asks the row's grid to lay out its children again after slots were shown or hidden.
		item.Target.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Drag-panel callback for a newly built row: the row gets the next ItemList index and
	/// registers each child slot with this screen. A child without UIItemData leaves a null entry
	/// at its position.
	/// </summary>
	private void NotifyCreateItem( UIListItem item )
	{	
		item.nCreateIndex = ItemList.Count;

		SItemSet badgeItemSet;
		UIGrid grid				= item.Target.GetComponent<UIGrid>();
		badgeItemSet.grid		= grid;

		Transform TM			= item.Target.transform;
		badgeItemSet.Items		= new UIItemData[TM.childCount];
		for( int i = 0; i < TM.childCount; ++i )
		{
			UIItemData itemData = TM.GetChild(i).GetComponent<UIItemData>();

			if (null == itemData)
			{
				continue;
			}
			itemData.init ( this.gameObject, this.GetType() );
			badgeItemSet.Items[i] = itemData;
		}

		ItemList.Add( badgeItemSet );
	}

	/// <summary>
	/// Sets the grade the list will show; the list itself is rebuilt only through the filter
	/// buttons or Init.
	/// </summary>
	public void SetTargetInfo( UIItemData selectedItemData )
	{
		CombineGrade = selectedItemData.Grade;
		UpdateInfo();
	}

	/// <summary>
	/// Only a press on a list slot starts the long-press timer; a release, or a press anywhere
	/// else, sets IsPressed or PressItemBadge so a running timer coroutine exits.
	/// </summary>
	public void OnPress( UIItemData UiItem , bool bPress )
	{
		IsPressed		= bPress;
		PressItemBadge	= null;

		if( true == bPress )
		{
			if( UiItem.UsedTable == UIItemData.EUsedTable.EUT_BadgeCombine_CabinetList )
			{
				PressItemBadge	= UiItem;
				PressTime	= Time.time;

				StartCoroutine( PressTouchEvent() );
			}
		}
	}

	/// <summary>
	/// Polls every 0.03 seconds. If the press is still held after more than 1 second, it opens the
	/// item info popup with a gradation panel behind it. A release first ends the loop without a
	/// popup.
	/// </summary>
	IEnumerator PressTouchEvent()
	{
		while( true )
		{
			if(true == IsPressed )
			{
				if( null == PressItemBadge )
				{
					yield break;
				}

				float t	= Time.time - PressTime;

				if( 1.0f < t )
				{
					PopupUI_ItemInfo.instance.OpenWindow(PressItemBadge, CallBackPopupMenu);
                    this.PnGradation.SetActive(true);
					yield break;
				}
			}
			else
			{
				yield break;
			}

			yield return new WaitForSeconds(0.03f);
		}
	}

	/// <summary>
	/// Popup close callback: hides the gradation panel and drops the pressed badge.
	/// </summary>
	private void CallBackPopupMenu(bool bResult)
	{
        this.PnGradation.SetActive(false);
        PressItemBadge = null;
	}

	/// <summary>
	/// Moves a badge between the list and the material slots. Clicks are ignored during effects,
	/// while the info popup is open, or for non-badge items.
	/// </summary>
	public void OnSelectItem( UIItemData UiItem )
	{
		if( bIsEffecting )
		{
			return;
		}

		if( PopupUI_ItemInfo.instance.gameObject.activeSelf )
		{
			return;
		}

		Itemable itemInfo = UiItem.userItem;
		if( null == itemInfo )
			return;

		BadgeInfo badgeInfo = itemInfo as BadgeInfo;
		if( null == badgeInfo )
			return;

		// Clicking a material slot removes the badge from the selection, returns it to the sorted
		// list, and repacks the slots.
		if( UiItem.UsedTable == UIItemData.EUsedTable.EUT_MaterialRegistration )
		{
			SelectItemList.Remove( badgeInfo );

			InsertItemInSortedList( itemInfo );
			RemoveMateriaBadge( itemInfo );
		}
		else if( UiItem.UsedTable == UIItemData.EUsedTable.EUT_BadgeCombine_CabinetList )
		{
			// The first pick after a finished combine hides the previous result badge.
			if(SelectItemList.Count == 0 && CombineResultBadge.userItem != null)
			{
				CombineResultBadge.SetEmpty();
				CombineResultBadge.gameObject.SetActive(false);
			}

			// Caps the selection at six, so InsertMateriaBadge and RequestProtocol can index the
			// slots directly.
			if( SelectItemList.Count >= MaxMaterialRegistration )
			{
				string strMessage = Localization.Get("FullSelectedMaterial");
				PopupMessageBox.instance.MessageBox(
					MessageBoxType.MBT_Confirm,
					strMessage,
					null,
					null,
					null,
					null,
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click");
				return;
			}

			SelectItemList.Add( badgeInfo );
			RemoveItemInSortedList( itemInfo );
			InsertMateriaBadge( itemInfo );
		}

		UpdateBadgeCount();
	}

	/// <summary>
	/// Removes the badge and resizes the panel to ceil(count / 4) rows; 9 badges give 3 rows.
	/// </summary>
	private void RemoveItemInSortedList( Itemable eInfo )
	{
		SortItemInfoList.Remove( eInfo );
		ItemDragPanel.Refresh( Mathf.CeilToInt( (float)SortItemInfoList.Count / 4.0f ) );
	}

	/// <summary>
	/// Puts a returned badge back in comparer order, but only if it passes the current smelt
	/// filter. Because UIDs differ, BinarySearch normally returns a negative value, whose
	/// complement is the insertion point.
	/// </summary>
	private void InsertItemInSortedList( Itemable eInfo )
	{
		if( BadgeCombineManager.eBadgeFilterType == BadgeCombineManager.EBadgeFilterType.ShowSmeltOn)
		{
			if(!eInfo.IsSmelt())
				return;
		}
		else if( BadgeCombineManager.eBadgeFilterType == BadgeCombineManager.EBadgeFilterType.ShowSmeltOff)
		{
			if(eInfo.IsSmelt())
				return;
		}

		CompareItem comparer = new CompareItem();
		int i = SortItemInfoList.BinarySearch( eInfo, comparer );
		if( i < 0 )
			i = ~i;

		SortItemInfoList.Insert( i, eInfo );

		ItemDragPanel.Refresh( Mathf.CeilToInt( (float)SortItemInfoList.Count / 4.0f ) );
	}

	/// <summary>
	/// Must run after the badge is added to SelectItemList: the new count is taken as the 1-based
	/// slot number. With three badges selected, slot index 2 gets the badge.
	/// </summary>
	public bool InsertMateriaBadge( Itemable eInfo )
	{
		int i = Mathf.Clamp( SelectItemList.Count, 0, MaxMaterialRegistration );

		UIItemData materialTarget = MaterialList[i - 1];
		if( null != materialTarget )
		{
			materialTarget.SetData( eInfo );
			materialTarget.SetUsedTabel( UIItemData.EUsedTable.EUT_MaterialRegistration );
			materialTarget.gameObject.SetActive( true );
		}

		return true;
	}

	/// <summary>
	/// Ignores which badge was removed and redraws every slot from SelectItemList. Removing the
	/// second of three leaves slots 0 and 1 filled and slots 2 to 5 emptied, so the selected badges
	/// stay packed from slot 0.
	/// </summary>
	public bool RemoveMateriaBadge( Itemable eInfo )
	{
		if( null == eInfo)
		{
			return false;
		}

		int selectedCnt = SelectItemList.Count;
		for( int i = 0; i < MaterialList.Length; ++i )
		{
			UIItemData materialTarget = MaterialList[i];

			if( selectedCnt <= i )
			{
				materialTarget.SetEmpty();
				materialTarget.gameObject.SetActive( false );
			}
            else
            {
                materialTarget.SetData(SelectItemList[i]);
                materialTarget.gameObject.SetActive(true);
            }
		}

		return true;
	}

	/// <summary>
	/// Empties all six slots and undoes the effect's scale, rotation and position changes, so the
	/// next combine animation starts from the original layout.
	/// </summary>
	public void ResetMaterialBadge()
	{
		for( int i = 0; i < MaterialList.Length; ++i )
		{
			UIItemData MaterialTarget = MaterialList[i];
			if( null != MaterialTarget )
			{
				MaterialTarget.init(this.gameObject,this.GetType());
				MaterialTarget.SetEmpty();
				MaterialTarget.SetUsedTabel( UIItemData.EUsedTable.EUT_MaterialRegistration );

				// 스케일 초기화
				MaterialTarget.transform.localScale		= vDefaultScale;
				MaterialTarget.transform.localRotation	= Quaternion.identity;
				MaterialTarget.transform.localPosition	= MaterialListTM[i];
				MaterialTarget.SelectedImage.SetActive( false );
				MaterialTarget.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Combining needs the selection full; below six it shows a notice and refuses.
	/// </summary>
	private bool IsEnableCombine()
	{
		if( SelectItemList.Count < MaxMaterialRegistration )
		{
			// 재료등록 슬롯이 가득 차지 않았습니다.		
			string strMessage;
			strMessage = Localization.Get("BadgeCombineNotice01");
			PopupMessageBox.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				strMessage,
				null,
				null,
				null,
				null,
				TextAlignment.Center,
				"Sound_Ui_lobby_button_click");
			return false;
		}

		return true;
	}

	/// <summary>
	/// True when any selected badge has at least one rare option, which triggers an extra
	/// confirmation.
	/// </summary>
	private bool HasOptionRareInMaterials()
	{
		bool bRareOptionLinked = false;
		for( int i = 0; i < SelectItemList.Count; ++i )
		{
			BadgeInfo eInfo = SelectItemList[i];
			if( null != eInfo )
			{
				if(eInfo.OptionCountRare > 0)
				{
					bRareOptionLinked = true;
					break;
				}
			}			
		}

		return bRareOptionLinked;
	}

	/// <summary>
	/// True when any selected badge uses the heaven or hell equip slot; this picks a different
	/// confirmation text.
	/// </summary>
	private bool HasHeavenOrHellBadge()
	{
		for ( int i = 0 ; i < SelectItemList.Count ; ++i )
		{
			BadgeInfo eInfo = SelectItemList[i] ;
			if ( null != eInfo )
			{
				if ( eInfo.GetEquipSlot() == Itemable.EEquipSlot.HeavenBadge || eInfo.GetEquipSlot() == Itemable.EEquipSlot.HellBadge )
				{
					return true ;
				}
			}
		}
		return false ;
	}

	/// <summary>
	/// First step of the combine chain: check six badges are selected, then ask for confirmation.
	/// The answer goes to CallBack_CheckValidity.
	/// </summary>
	public void OnClick_Combine()
	{
		if(bIsEffecting)
		{
			return;
		}

		if( false == IsEnableCombine() )
		{
			return;
		}

		string strMessage ;
		if ( HasHeavenOrHellBadge() == true )
		{
			//천상, 지옥은 뽑을 수 없고 나머지는 재련됩니다.
			strMessage = Localization.Get("BadgeCombineNotice06");
		}
		else
		{
			// 선택된 뱃지들을 이용하여 뱃지 조합을 실행하시겠습니까? 조합된 뱃지를 획득할 수 있습니다.
			strMessage = Localization.Get("BadgeCombineNotice02");
		}

		PopupMessageBox.instance.MessageBox( 
				MessageBoxType.MBT_Both,
				strMessage,
				CallBack_CheckValidity,
				null,
				null,
				null,
				TextAlignment.Center,
		        "Sound_Ui_lobby_button_click");
	}

	/// <summary>
	/// After a yes, asks a second time if rare-option badges are in the materials; otherwise it
	/// goes straight to CallBack_CombineConfirm.
	/// </summary>
	public void CallBack_CheckValidity( bool bResult )
	{
		if( true == bResult )
		{
			if( true == HasOptionRareInMaterials() )
			{
				//조합 재료에 희귀 옵션이 부여된 뱃지가 있습니다. 실행하시겠습니까?
				string strMessage;
				strMessage = Localization.Get("BadgeCombineNotice05");
				PopupMessageBox_Duplication.instance.MessageBox( 
					MessageBoxType.MBT_Both,
					strMessage,
					CallBack_CombineConfirm,
					null,
					null,
					null,
					TextAlignment.Center ,
			        "Sound_Ui_lobby_button_click");
			}
			else
			{
				CallBack_CombineConfirm(true);
			}
		}
	}

	/// <summary>
	/// Locks input before the request, so the selection cannot change while the server call is
	/// pending.
	/// </summary>
	public void CallBack_CombineConfirm( bool bResult )
	{
		if( true == bResult )
		{
			bIsEffecting				= true;
			UIButton.DisableAll			= true;

			RequestProtocol();
		}
	}

	/// <summary>
	/// Copies the six selected badge UIDs into the request by slot order. The same handler receives
	/// both success and failure.
	/// </summary>
	private void RequestProtocol()
	{
		WebProtocol_Badge_Combine protocol = (WebProtocol_Badge_Combine)WebClientController.instance.GetProtocol( typeof( WebProtocol_Badge_Combine ) );
		if( null != protocol )
		{
			for( int i = 0; i < MaxMaterialRegistration; ++i )
			{
				BadgeInfo eInfo = SelectItemList[i];
				if( null != eInfo )
				{
					protocol.badge_seq[ i ]	= eInfo.GetUID();
				}
			}

			protocol.Request( new OnAckDelegate( AckBadgeCombine ), new OnAckDelegate( AckBadgeCombine ) );
		}
	}

	/// <summary>
	/// On success, stores the reward in the hidden result slot and finds which material slot holds
	/// the server's selected badge. That slot defaults to 0 if none matches. On error, it unlocks
	/// input and shows a failure message.
	/// </summary>
	public void AckBadgeCombine( int iErroCode )
	{
		bIsComplete = true;
		if( 0 == iErroCode )
		{
			WebProtocol_Badge_Combine protocol = (WebProtocol_Badge_Combine)WebClientController.instance.GetProtocol( typeof( WebProtocol_Badge_Combine ) );
			if( null != protocol )
			{
				CombineResultBadge.SetData(protocol.reward_badge);
				CombineResultBadge.gameObject.SetActive( false );

				// Reset before the search so a stale index from an earlier combine is not reused.
				iCombineSelectMaterialBadge		= 0;
				for( int i = 0; i < MaterialList.Length; ++i )
				{
					BadgeInfo badgeInfo			= MaterialList[i].userItem as BadgeInfo;
					if( null != badgeInfo &&
					    string.Equals( badgeInfo.GetUID(), protocol.select_badge_seq ) )
					{
						iCombineSelectMaterialBadge = i;
						break;
					}
				}
			}
		}
		else
		{
			bIsEffecting				= false;
			UIButton.DisableAll			= false;

			//조합 실패.
			string strMessage;
			strMessage = Localization.Get("CombineFail");
			PopupMessageBox.instance.MessageBox(
				MessageBoxType.MBT_Both,
				strMessage,
				null,
				null,
				null,
				null,
				TextAlignment.Center,
				"Sound_Ui_lobby_button_click");
			return;
		}

		bIsEffecting				= true;
		UIButton.DisableAll			= true;

		StartCoroutine( EffectEnchant_0st() );
	}

	/// <summary>
	/// Highlight lottery that steps one slot at a time. It runs two full passes of six steps at
	/// 0.15 seconds, then moves at 0.5 seconds until the highlight reaches the chosen slot. For
	/// chosen slot 3 that is 12 fast steps plus 4 slow ones before CallEffect_1st.
	/// </summary>
	IEnumerator EffectEnchant_0st()
	{
		int iLotteryRounding	= 2;
		int iCurRounding		= 0;
		int iCurSelect			= 0;
		float fWaitTime			= 0.15f;

		while(true)
		{
			// The slowdown starts in the third pass (round index 2); the step that wraps into that
			// pass still waits 0.15 seconds.
			if( iLotteryRounding == iCurRounding )
			{
				fWaitTime		= 0.5f; 
			}

			for(int i = 0 ; i < MaterialList.Length ; ++ i )
			{
				UIItemData data	= MaterialList[i];
				if( null != data )
				{
					if( iCurSelect == i )
					{
						data.SelectedImage.SetActive( true );
					}
					else
					{
						data.SelectedImage.SetActive( false );
					}
				}
			}

			if(	(iLotteryRounding == iCurRounding) && 
				(iCurSelect == iCombineSelectMaterialBadge))
			{
				CallEffect_1st();

				yield break;
			}
			else
			{
				// Slot 5 is the last of the six, so the highlight wraps to slot 0 and counts a
				// finished pass.
				if(iCurSelect == 5)
				{
					iCurSelect	= 0;
					++iCurRounding;
				}
				else
				{
					++iCurSelect;
				}
			}

			yield return new WaitForSeconds( fWaitTime );
		}
	}

	void CallEffect_1st()
	{
		StartCoroutine( EffectEnchant_1st() );
	}

	/// <summary>
	/// Over one second, spins the chosen slot while shrinking it from scale 1 to 0 and moving it
	/// toward EffectLoc. At t = 0.5 it is at half scale, halfway along. It then stays at zero scale
	/// back at its saved position, and the next stage begins.
	/// </summary>
	IEnumerator EffectEnchant_1st()
	{
		float	AnimRotateValue	= 2.5f;

		float	ScaleTime		= 1.0f;

		Vector3	ScaleFrom		= new Vector3( 1.0f, 1.0f, 1.0f );
		Vector3	ScaleTo			= Vector3.zero;

		float	StartTime		= Time.time;
		while(true)
		{
			float t				= Time.time - StartTime;
			if( t > ScaleTime )
			{
				MaterialList[iCombineSelectMaterialBadge].transform.localScale		= ScaleTo;
				MaterialList[iCombineSelectMaterialBadge].transform.localPosition	= MaterialListTM[iCombineSelectMaterialBadge];

				CallEffect_2nd();
				yield break;
			}
			MaterialList[iCombineSelectMaterialBadge].transform.RotateAround( transform.forward, AnimRotateValue * 0.1f );

			MaterialList[iCombineSelectMaterialBadge].transform.localScale		= Vector3.Lerp( ScaleFrom, ScaleTo, (float)t / (float)ScaleTime );
			MaterialList[iCombineSelectMaterialBadge].transform.localPosition	= Vector3.Lerp( MaterialListTM[iCombineSelectMaterialBadge], EffectLoc.transform.localPosition, (float)t / (float)ScaleTime );

			yield return new WaitForSeconds( 0.03f );
		}
	}

	/// <summary>
	/// Plays the first loop effect at EffectLoc for 2 seconds, with a sound; EffectResult_2nd runs
	/// when it ends.
	/// </summary>
	void CallEffect_2nd()
	{
		bIsEffecting				= true;
		UIEffectManager.instance.PlayParentCallBack( EffectType.EffectType_Enchant_Loop1, EffectLoc.transform, 2.0f, EffectResult_2nd );
		SoundManager.instance.Active(null,"Sound_Ui_lobby_item_evolution");
	}

	/// <summary>
	/// Plays the second effect with EffectResult_3rd as its callback, then clears the selection,
	/// restores the slots and shows the reward badge stored by AckBadgeCombine.
	/// </summary>
	void EffectResult_2nd(bool bResult)
	{
		SoundManager.instance.Active(null,"Sound_Ui_combat_heroget");
	    UIEffectManager.instance.PlayParentCallBack(EffectType.EffectType_Enchant_Loop2, EffectLoc.transform, 1.0f, EffectResult_3rd);

		ClearInfo();
		ResetMaterialBadge();
		ShowCombinedBadge( true );

		if( false == bResult )
		    return;
	}

	/// <summary>
	/// Last stage: removes both effects and releases the input lock taken in
	/// CallBack_CombineConfirm.
	/// </summary>
	void EffectResult_3rd(bool bResult)
	{
		UIEffectManager.instance.DisableEffect( EffectType.EffectType_Enchant_Loop1 );
		UIEffectManager.instance.DisableEffect( EffectType.EffectType_Enchant_Loop2 );

		bIsEffecting				= false;
		UIButton.DisableAll			= false;
	}

	void ShowCombinedBadge( bool bShow )
	{
		CombineResultBadge.gameObject.SetActive( bShow );
	}

	/// <summary>
	/// Formats the localized storage text with the listed badge count and the account's badge
	/// inventory total. It empties the shared builder before and after use so other users of it
	/// start clean.
	/// </summary>
	private void UpdateBadgeCount()
	{
		int badgeCount = SortItemInfoList.Count;
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("BadgeStorageCount"), badgeCount, Singleton<AccountInfo>.instance.Account.TotalBadgeInvenCount);
		LbBadgeCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	} 

	/// <summary>
	/// Gives the chosen filter button the "check" sprite and the other two the "checkpanel" sprite;
	/// filterType is 0, 1 or 2 as in EBadgeFilterType.
	/// </summary>
	public void UpdateBadgeCheckPanel( int filterType )
	{
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append("check");
		switch( (EBadgeFilterType) filterType )
		{
		case EBadgeFilterType.ShowAll:
			BtAllBadge.normalSprite = Utility.Game.stringBuilder.ToString();
			break;
		case EBadgeFilterType.ShowSmeltOn:
			BtBadgeSmeltOn.normalSprite = Utility.Game.stringBuilder.ToString();
			break;
		case EBadgeFilterType.ShowSmeltOff:
			BtBadgeSmeltOff.normalSprite = Utility.Game.stringBuilder.ToString();
			break;
		}

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append("checkpanel");

		switch( (EBadgeFilterType) filterType )
		{
		case EBadgeFilterType.ShowAll:
			BtBadgeSmeltOn.normalSprite = Utility.Game.stringBuilder.ToString();
			BtBadgeSmeltOff.normalSprite = Utility.Game.stringBuilder.ToString();
			break;
		case EBadgeFilterType.ShowSmeltOn:
			BtAllBadge.normalSprite = Utility.Game.stringBuilder.ToString();
			BtBadgeSmeltOff.normalSprite = Utility.Game.stringBuilder.ToString();
			break;
		case EBadgeFilterType.ShowSmeltOff:
			BtBadgeSmeltOn.normalSprite = Utility.Game.stringBuilder.ToString();
			BtAllBadge.normalSprite = Utility.Game.stringBuilder.ToString();
			break;
		}

		Utility.Game.stringBuilder.Length = 0;
	}

	public void OnClickBadgeShowAll()
	{
		eBadgeFilterType = EBadgeFilterType.ShowAll;
		UpdateBadgeCheckPanel( 0 );
		RefreshBadgeList();
	}

	public void OnClickBadgeShowSmeltOn()
	{
		eBadgeFilterType = EBadgeFilterType.ShowSmeltOn;
		UpdateBadgeCheckPanel( 1 );
		RefreshBadgeList();
	}

	public void OnClickBadgeShowSmeltOff()
	{
		eBadgeFilterType = EBadgeFilterType.ShowSmeltOff;
		UpdateBadgeCheckPanel( 2 );
		RefreshBadgeList();
	}

	/// <summary>
	/// Rebuilds the list from the account's badges. It keeps a badge only if no hero wears it, its
	/// grade equals CombineGrade, it passes the smelt filter and it is not already in a material
	/// slot. It then sorts the list and restarts the drag panel.
	/// </summary>
	private void RefreshBadgeList()
	{
		SortItemInfoList.Clear();
        foreach(KeyValuePair<string, BadgeInfo> keyVal in Singleton<AccountInfo>.instance.badgeList)
		{
            if (Singleton<AccountInfo>.instance.GetHeroInfoByBadge(keyVal.Value.UID) == null)		// 착용하지 않은 뱃지만
            {
				// 뱃지 등급이 조합 지정 등급이면서 재료등록 되지않은 아이템
	            if( CombineGrade != (int)keyVal.Value.Grade )
	            {
	            	continue;
	            }

				// Badges that pass the worn and grade checks get isEquip set to 0, including those
				// the filter then skips.
				keyVal.Value.isEquip = 0;

	            if(eBadgeFilterType == EBadgeFilterType.ShowSmeltOn)
				{
					if(!keyVal.Value.IsSmelt())
						continue;
				}
				else if(eBadgeFilterType == EBadgeFilterType.ShowSmeltOff)
				{
					if(keyVal.Value.IsSmelt())
						continue;
				}

	            // Leaves out badges already placed in a material slot, so a filter change during
	            // selection cannot list a badge twice.
	            if( false == IsMaterialRegistration(keyVal.Value.GetUID()))
	            {
	            	SortItemInfoList.Add(keyVal.Value as Itemable);
	            }
            }
		}
		SortItemInfoList.Sort( new System.Comparison<Itemable>( new CompareItem().Compare ) );

		// Row count assumes four slots per row, matching the Refresh calls above.
		ItemDragPanel.Init( Mathf.CeilToInt( (float)SortItemInfoList.Count / 4.0f ), NotifyUpdateItem, NotifyCreateItem, null );
		UpdateBadgeCount();
	}

	/// <summary>
	/// Linear scan of the six material slots by UID; empty slots have no BadgeInfo and never match.
	/// </summary>
	bool IsMaterialRegistration( string itemUID )
	{
		for( int i = 0; i < MaterialList.Length; ++i )
		{
			UIItemData MaterialTarget	= MaterialList[i];
			BadgeInfo badgeInfo			= MaterialTarget.userItem as BadgeInfo;
			if( null != badgeInfo &&
			    string.Equals( itemUID, badgeInfo.GetUID() ) )
			{
				return true;
			}
		}
		return false;
	}

	void Update()
	{
	}
	
	/// <summary>
	/// One row of the list: its grid and its slot components, filled by NotifyCreateItem.
	/// </summary>
	private struct SItemSet
	{
		public UIGrid grid;
		public UIItemData[] Items;
	}
}
