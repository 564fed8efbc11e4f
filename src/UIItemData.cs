/*
 * Drives one item slot: it caches its prefab's widgets, draws an item's icon, grade, enchant level
 * and badge option counts, and passes clicks and presses to the manager screen it was wired to.
 * init must run first; it wires at most one manager by the given type and looks up required and
 * optional children. Only after init does RefreshItemDisplay draw anything. SetData stores the
 * item, then RefreshStatData rebuilds the option rows and calls RefreshItemData to cache grade,
 * enchant and slot values. RefreshItemDisplay runs last because it reads the cached Grade, and
 * SetEmpty hides the visuals and drops the item.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UIItemData : MonoBehaviour
{
	/// <summary>
	/// Set through SetUsedTabel; EUT_None applies until then.
	/// </summary>
	public enum EUsedTable
	{
		EUT_None = 0,
		EUT_ImmortalEnchant_CabinetList,
        EUT_BadgeCombine_CabinetList,
		EUT_MaterialRegistration,
	}

	public EUsedTable UsedTable = EUsedTable.EUT_None;
    /// <summary>
    /// Set at the end of init; while it is false RefreshItemDisplay returns at once, so data set
    /// before init is cached but not drawn.
    /// </summary>
    private bool bUIInit = false;
    private Transform mTrans;

    public bool bHasSticker = false;
    Transform mParent;

    public bool CanDrag;

    public Itemable         userItem;
    public ItemRes          itemRes;
    public ItemMngUI        ItemMng;
    public ItemMngUI_Enchant ItemMngEnchant;
    public ImmortalEnchantMng   ImmortalEnchant;
    BadgeCombineManager     BadgeCombine;

    public GameObject       SelectedImage;
    UISprite                SpGradeBG;
    UISprite                SP_EqItemGrade;
    UISprite                SpEqItemBG;
    UISprite                ItemImage;
    UISprite                SpItemType;
    UILabel                 ItemName;
    UILabel                 ItemEnchant;
    UILabel                 OptionCountNormal;
    UILabel                 OptionCountUnique;
    public GameObject       GmSharedDisplay;
    UISprite                SpEventMark;

    // cache data
    public int              Grade;
    /// <summary>
    /// These values are filled by RefreshItemData, and GetSellPrice and RefreshItemDisplay read
    /// them instead of the item, so a change to the item appears only after a refresh.
    /// </summary>
    public int              Enchant;
    public int              EnchantPoint;
    public Itemable.EEquipSlot EquipSlot;

    /// <summary>
    /// Holds one entry per equipment option, rebuilt by RefreshStatData.
    /// </summary>
    public List<Status>             stats           = new List<Status>();

    public void init(GameObject MngUI = null, System.Type MngType = null)
    {
        // A manager is wired only when both arguments are given; any type other than the three
        // named ones is treated as ItemMngUI_Enchant.
        if (MngType != null && MngUI != null)
        {
            if (MngType == typeof(ItemMngUI))
            {
                ItemMng = MngUI.GetComponent<ItemMngUI>();
            }
            else if (MngType == typeof(ImmortalEnchantMng))
            {
                ImmortalEnchant = MngUI.GetComponent<ImmortalEnchantMng>();
            }
            else if (MngType == typeof(BadgeCombineManager))
            {
                BadgeCombine = MngUI.GetComponent<BadgeCombineManager>();
            }
            else
            {
                ItemMngEnchant = MngUI.GetComponent<ItemMngUI_Enchant>();
            }
        }

        // SP_EqItem and LB_EqItemName here and the two grade sprites below are required, because
        // GetComponent on a missing child throws; every other child is optional and checked for
        // null.
        ItemImage       = transform.FindChild( "SP_EqItem" ).GetComponent<UISprite>();
        ItemName        = transform.FindChild( "LB_EqItemName" ).GetComponent<UILabel>();

        Transform TrEnchant = transform.FindChild( "LB_Enchant" );
        if( null != TrEnchant )
        {
            ItemEnchant     = TrEnchant.GetComponent<UILabel>();
        }

        SP_EqItemGrade  = transform.FindChild( "SP_EqItemGrade" ).GetComponent<UISprite>();
        SpGradeBG       = transform.FindChild( "SP_GradeBG" ).GetComponent<UISprite>();

        Transform TrOptionCountNormal   = transform.FindChild("LB_OptionCountNormal");

        if (null != TrOptionCountNormal)
        {
            OptionCountNormal = transform.FindChild("LB_OptionCountNormal").GetComponent<UILabel>();
            // Option count labels start hidden; RefreshItemData shows them only for smelted
            // badges.
            OptionCountNormal.gameObject.SetActive(false);
        }

        Transform TrOptionCountUnique = transform.FindChild( "LB_OptionCountUnique" );
        if( null != TrOptionCountUnique )
        {
            OptionCountUnique               = transform.FindChild( "LB_OptionCountUnique" ).GetComponent<UILabel>();
            OptionCountUnique.gameObject.SetActive( false );
        }

        Transform TrShared = transform.FindChild("Shared");
        if( null != TrShared )
        {
            GmSharedDisplay = TrShared.gameObject;
            // Starts hidden; SetEmpty hides it again.
            GmSharedDisplay.SetActive(false);
        }

        Transform TrSelectedItem = transform.FindChild( "SP_EqItemSelect" );
        if( null != TrSelectedItem )
        {
            SelectedImage               = TrSelectedItem.gameObject;
            SelectedImage.SetActive( false );
        }

        Transform TrItemType = transform.FindChild( "SP_ItemType" );
        if( null != TrItemType )
        {
            SpItemType = TrItemType.GetComponent<UISprite>();
        }

        Transform TrEqItemBG = transform.FindChild( "SP_EqItemBG" );
        if( null != TrEqItemBG )
        {
            SpEqItemBG = TrEqItemBG.GetComponent<UISprite>();
        }

        Transform TrEventMark = transform.FindChild("SP_EventMark");
        if (null != TrEventMark)
        {
            SpEventMark = TrEventMark.GetComponent<UISprite>();
            // Starts hidden; Utility.Game.UpdateSpEventMarkIcon receives it by reference on each
            // display refresh.
            SpEventMark.cachedGameObject.SetActive(false);
        }

        bUIInit = true;
    }

    public void SetData(Itemable InUserItem)
    {
        if (SelectedImage != null)
        {
            SelectedImage.SetActive( false );
        }

        userItem = InUserItem;
        // The resource entry is found by the item's resource id; RefreshItemDisplay reads the
        // icon, name and item type from it.
        itemRes  = ResouceManager.instance.GetResItem( userItem.GetResID() );

        // Stats and cached values are refreshed before drawing because RefreshItemDisplay reads
        // the cached Grade.
        RefreshStatData();
        RefreshItemDisplay();
    }

    public void RefreshItemDisplay()
    {
        if( false == bUIInit )
        {
            return;
        }

        // The grade frame and background depend on both the cached Grade and whether the item is
        // transcended.
        SP_EqItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( Grade, userItem.IsTranscend() );
        SpGradeBG.spriteName = Utility.Game.GetSpNameGradeBG( Grade, userItem.IsTranscend() );

        if (null != SpItemType)
        {
            // The type icon appears only for smelted items; otherwise its sprite name is cleared
            // so a reused slot loses the old icon.
            if (userItem.IsSmelt())
            {
                SpItemType.spriteName = Utility.Game.GetSpNameByItemType( itemRes.ItemType );
            }
            else
            {
                SpItemType.spriteName = string.Empty;
            }
        }

        ItemImage.spriteName = itemRes.ItemIconName;

        if (ItemName != null)
        {
            // SetEmpty hides the name label, so it is reactivated here.
            if (!ItemName.cachedGameObject.activeSelf)
            {
                ItemName.cachedGameObject.SetActive(true);
            }

            ItemName.text = itemRes.ItemName;
        }

        // 뱃지일경우 에챤과 희귀등급은 표시 하지 않는다.
        if (userItem.GetType() == Itemable.EType.Badge)
        {
            if (ItemEnchant != null) ItemEnchant.cachedGameObject.SetActive(false);
        }
        else
        {
            if (ItemEnchant != null)
            {
                ItemEnchant.cachedGameObject.SetActive( true );

                Utility.Game.stringBuilder.Length = 0;
                // The localized Enchant format receives the enchant value as {0}.
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("Enchant"), userItem.GetEnchant());
                ItemEnchant.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }
        }

        Utility.Game.UpdateSpEventMarkIcon(userItem.GetResID(), ref SpEventMark);

		// Only the grade sprite's state is checked, because SetEmpty hides all these widgets
		// together, so one test decides whether to turn the whole set back on.
		if (false == SP_EqItemGrade.gameObject.activeSelf)
		{
			SP_EqItemGrade.gameObject.SetActive(true);
			SpGradeBG.gameObject.SetActive(true);
			ItemImage.gameObject.SetActive(true);
			if (null != SpItemType)
				SpItemType.gameObject.SetActive(true);

			if (null != SpEqItemBG)
				SpEqItemBG.gameObject.SetActive(true);
		}
    }

    public void RefreshStatData()
    {
        // Only equipment carries options; for each option index, the display name, value text and
        // gauge become one Status row.
        if( userItem.GetType() == Itemable.EType.Equipment )
        {
            EquipmentInfo InEquipInfo = (EquipmentInfo)userItem;

            string TempOptionData   = string.Empty;
            // Cleared first so options from a previously shown item do not remain.
            stats.Clear();
            for( int OptionIndex = 0; OptionIndex < InEquipInfo.OptionList.Count; ++OptionIndex )
            {
                TempOptionData      = InEquipInfo.GetValueText( OptionIndex );
                stats.Add( new Status( Utility.Game.GetOptionName( InEquipInfo.OptionList[OptionIndex].Option_TypeForDisplay ), TempOptionData, InEquipInfo.GetOptionGauge(OptionIndex) ) );
            }
        }

        // Called here so the cached values stay in step with the rebuilt stats.
        RefreshItemData();
    }

    // for sorting
    public void RefreshItemData()
    {
        Enchant         = (int)userItem.GetEnchant();
        Grade           = userItem.GetGrade();
        EnchantPoint    = userItem.GetEnchantPoint();
        EquipSlot       = userItem.GetEquipSlot();

        // Option counts appear only for smelted badges; a count of 0 shows as empty text while the
        // label stays active, so normal 2 and rare 0 display 2 and nothing.
        if (IsBadgeItem() && userItem.IsSmelt() == true)
        {
            var informationBadge = userItem as BadgeInfo;
            // The as cast gives null when the item is not a BadgeInfo, and then both labels are
            // left as they were.
            if (informationBadge != null )
            {
                if ( OptionCountNormal != null )
                {
                    OptionCountNormal.text = (informationBadge.OptionCountNormal > 0) ? informationBadge.OptionCountNormal.ToString() : string.Empty;
                    OptionCountNormal.gameObject.SetActive( true );
                }

                if( OptionCountUnique != null )
                {
                    OptionCountUnique.text = (informationBadge.OptionCountRare > 0) ? informationBadge.OptionCountRare.ToString() : string.Empty;
                    OptionCountUnique.gameObject.SetActive( true );
                }
            }
        }
        else
        {
            // For every other item, both labels are hidden.
            if( OptionCountNormal != null )
            {
                OptionCountNormal.gameObject.SetActive( false );
            }

            if( OptionCountUnique != null )
            {
                OptionCountUnique.gameObject.SetActive( false );
            }
        }
    }

    public void SetEmpty()
    {
        // Hides the same widgets that RefreshItemDisplay turns back on when it finds the grade
        // sprite inactive.
        SP_EqItemGrade.cachedGameObject.SetActive( false );
        SpGradeBG.cachedGameObject.SetActive( false );
        ItemImage.cachedGameObject.SetActive( false );

        if (ItemName != null)
        {
            ItemName.text = string.Empty;

            ItemName.cachedGameObject.SetActive(false);
        }

        if (ItemEnchant != null)
        {
            ItemEnchant.text = string.Empty;

            ItemEnchant.cachedGameObject.SetActive(false);
        }

        // userItem becomes null, so IsEquipmentItem, GetSellPrice and the refresh methods must not
        // be called again until SetData provides a new item.
        userItem = null;

        if( null != SpItemType )
        {
            SpItemType.cachedGameObject.SetActive( false );
        }

        if( null != GmSharedDisplay )
        {
            GmSharedDisplay.SetActive( false );
        }

        if( null != SpEqItemBG )
        {
            SpEqItemBG.cachedGameObject.SetActive( false );
        }
    }

	public void SetUsedTabel(EUsedTable targetTable = EUsedTable.EUT_None)
	{
		UsedTable = targetTable;
	}

    void OnClick()
    {
        // While UIButton.DisableAll is set, the click is ignored before any manager sees it.
        if( UIButton.DisableAll ) return;
        // Managers are tried in a fixed order, and only the first non-null one receives the click.
        if( ItemMng != null )
        {
			ItemMng.OnSelectItem( this );
		}
        else if( ItemMngEnchant != null )
        {
            // An enchant screen in any state other than Enchant or Divide ignores the click.
            if( ItemMngEnchant.eMngUIState == ItemMngUI_Enchant.EMngUIState.Enchant )
            {
                ItemMngEnchant.OnSelectEnchantItem( this );
            }
            else if( ItemMngEnchant.eMngUIState == ItemMngUI_Enchant.EMngUIState.Divide )
            {
                ItemMngEnchant.OnSelectDivideItem( this );
            }
        }
        else if( ImmortalEnchant != null )
        {            
            ImmortalEnchant.OnSelectItem( this );
        }
        else if (BadgeCombine != null)
        {
            BadgeCombine.OnSelectItem(this);
        }
    }

    public bool IsEquipmentItem()
    {
        return userItem.GetType() == Itemable.EType.Equipment ? true : false;
    }

    public bool IsBadgeItem()
    {
        return userItem.GetType() == Itemable.EType.Badge ? true : false;
    }

    public int GetSellPrice()
    {
        // Equipment is priced from the cached Grade and Enchant plus the transcend value; every
        // other item type is priced by resource id through GetBadgeSellPrice.
        if( IsEquipmentItem() )
        {
            return ResouceManager.instance.GetItemPrice( Grade, Enchant, userItem.GetTranscendValue() );
        }
        else
        {
            return ResouceManager.instance.GetBadgeSellPrice( userItem.GetResID() );
        }
    }

    void OnPress(bool bPress)
    {
        // Presses go only to the badge combine screen; the other managers receive clicks but not
        // presses.
        if (BadgeCombine != null)
        {
            BadgeCombine.OnPress(this, bPress);
        }
    }

    /// <summary>
    /// One option row: the display name, the value text and the gauge value from GetOptionGauge.
    /// </summary>
    public struct Status
    {
        public string KeyName;
        public string StatusValue;
        public float OptionGauge;

        public Status(string InKeyName, string InValue, float InOptionGauge)
        {
            KeyName         = InKeyName;
            StatusValue     = InValue;
            OptionGauge     = InOptionGauge;
        }
    }
}
