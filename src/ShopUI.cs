/*
 * Runs the shop screen in two modes. The game shop shows category tabs: the Box tab fills a
 * separate grid from two pools, package entries in ShopItem objects and linked entries in
 * ShopItemPlus objects. Every other tab fills a shared grid from a ShopItem pool that grows in
 * steps, with ActiveShopCount counting the visible rows. The guild shop hides the tabs, shows the
 * guild-coin balance, lists the GuildCoin category, and registers a buy callback that refreshes
 * the balance. Start has to finish before OnEnable does any work, and SetInitTabNum, called before
 * enabling, chooses the first tab and a one-time horizontal scroll position.
 */
using UnityEngine;
using System.Collections.Generic;


public class ShopUI : MainUIParent 
{
	public enum EShopType
	{
		GameShop = 0 ,
		GuildShop ,
	}
	
	/// <summary>
	/// Values are matched against ResShop.Category when listing, so GuildCoin being 10 must match
	/// the guild items' category.
	/// </summary>
	public enum ETabShop // MainCategory
	{
		Box = 0 ,
		Item ,
		Key ,
		Gold ,
		Jewel ,
		Gift ,
		
		GuildCoin = 10 ,
	}
	/// <summary>
	/// Gives the guild-coin category value 10 a second name.
	/// </summary>
	public enum EShopTab { GuildCoinLimited = ETabShop.GuildCoin }
	
	public EShopType eShopType = EShopType.GameShop ;
	
	/// <summary>
	/// Public flag that nothing in this class reads or writes.
	/// </summary>
	public bool bGetFailedPackList = false ;
	
	bool bInitUI = false ;
	
	// Item List
	UIGrid ShopGrid ; // share ui
	UIGrid BoxShopGrid ;
	public UIScrollView PnDrag ; // share ui
	
	// GuildCoin Shop List
	GameObject GmShopCoinGroup ; // txt Coin Group
	UILabel LbGuildShopCoin ; // txt coin
	
	// Shop List - share ui & group icon ui
	public UIButton_Tab tabs ;
	
	List<ShopItemPlus> ShopBoxItems = new List<ShopItemPlus>() ;
	List<ShopItem> ShopBoxItemsEvent = new List<ShopItem>() ;
	List<ShopItem> ShopItems = new List<ShopItem>() ;
	/// <summary>
	/// Rows at the front of ShopItems that are currently active; ClearShopItemInfo hides exactly
	/// these and resets the count.
	/// </summary>
	int ActiveShopCount ;
	int TabNum ;
	/// <summary>
	/// One-shot horizontal scroll target; InitShopList uses it once and then resets it to 0.
	/// </summary>
	float fDragAmountX ;
	
	void Awake()
	{
	}
	// Use this for initialization
	void Start () 
	{	
		PnDrag = this.transform.FindChild("ShopAnchor_Center/PN_ShopList").GetComponent<UIScrollView>() ;
		ShopGrid = PnDrag.transform.FindChild("ShopGrid").GetComponent<UIGrid>() as UIGrid ;
		BoxShopGrid = PnDrag.transform.FindChild("BoxShopGrid").GetComponent<UIGrid>() as UIGrid ;
	
		GmShopCoinGroup = this.transform.FindChild("ShopAnchor_Center/PN_ShopListBG/SP_GuildCoinGroup").gameObject ;
		LbGuildShopCoin = GmShopCoinGroup.transform.FindChild("LB_Coin").GetComponent<UILabel>() as UILabel ;
		GmShopCoinGroup.SetActive(false) ;
		
		tabs = this.transform.FindChild("ShopAnchor_Center/PN_ShopListBG/ButtonTabShop").GetComponent<UIButton_Tab>() ;
		// Starts the tab control on Box; the tab that OnEnable shows is forced later from TabNum.
		tabs.Init( (int)ETabShop.Box, true ) ;
		
		// Pre-creates 20 hidden ShopItem rows under the shared grid, plus four hidden ShopItemPlus
		// rows for the Box grid.
		PrecacheShopList( 20 ) ;
		
		for( int i = 0 ; i < 4 ; i++ )
		{
			GameObject newPlusObj = Instantiate(Resources.Load("Prefabs/UI/ShopItemPlus"), Vector3.zero, Quaternion.identity ) as GameObject;
			Transform tr = newPlusObj.transform ;
			tr.parent = BoxShopGrid.transform ;
			tr.localPosition = Vector3.zero ;
			tr.localRotation = Quaternion.identity ;
			tr.localScale = Vector3.one ;
			tr.name = "B_" + i ;
			
			ShopItemPlus plus = newPlusObj.GetComponent<ShopItemPlus>() ;
			plus.Init(this) ;
			
			newPlusObj.SetActive(false) ;
			ShopBoxItems.Add(plus) ;
		}
		
		fDragAmountX = 0.0f ;
		
		bInitUI = true ;
	}
	
	public void SetInitTabNum( int InTabNum, float fInDragAmountX = 0.0f )
	{
		TabNum = InTabNum ;
		fDragAmountX = fInDragAmountX ;
	}
	
	public override void OnCloseUI()
	{
		// The next opening goes back to tab 0 (Box) unless SetInitTabNum is called again.
		TabNum = 0 ;
		this.gameObject.SetActive(false) ;
	}
	
	void OnEnable()
	{
		if( bInitUI == false )
			return ;
	
		if( eShopType == EShopType.GameShop )
		{
			this.tabs.gameObject.SetActive(true) ;
			this.tabs.ForceClickTab( TabNum ) ;
			GmShopCoinGroup.SetActive(false) ;
			// Outside the tutorial, the package notice is tried only when OpenFirstRecharge
			// returns false.
			if (! PopupUI_Tutorial.IsTutorial() && ! OpenFirstRecharge()) {
				OpenPackagePopup() ;
			}
			Singleton<AdFrescaHandler>.instance.ShowMarketingMoment() ;
		}
		else
		{
			this.tabs.gameObject.SetActive(false) ;
			GmShopCoinGroup.SetActive(true) ;
			
			UpdateGuildCoin() ;
			InitShopList((int)ETabShop.GuildCoin) ;
		}
	}
	
	bool OpenFirstRecharge() {
		// A missing Notice12 key counts as 0. The result is true only when the account's
		// first-recharge flag is false and this preference is 0; nothing is opened here.
		int notice1 = PlayerPrefs.HasKey ("Notice12") ? PlayerPrefs.GetInt ("Notice12") : 0;
		if (!Singleton<AccountInfo>.instance.Account.bFristRecharge && notice1 == 0) {
			return true;
		}
		return false;
	}
	
	bool OpenPackagePopup() {
		WebProtocol_ShopListGet control = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet)) ;
		// Opens the package notice when the Notice10 preference is missing or 0 and the shop-list
		// protocol reports a package.
		int notice2 = PlayerPrefs.HasKey ("Notice10") ? PlayerPrefs.GetInt ("Notice10") : 0;
		if (notice2 == 0 && control.bHasPackage) {
			Singleton_PrefabUI<PopupUI_NoticeShop>.instance.OpenPopup( 0, null ) ;
			return true;
		}
		return false;
	}
	
	void UpdateGuildCoin()
	{
		Utility.Game.stringBuilder.Length = 0 ;
		// Formats the account's coin string with group separators, e.g. 1234567 becomes 1,234,567
		// under a comma culture. int.Parse throws if the string is not a whole number.
		Utility.Game.stringBuilder.AppendFormat( "{0:N0}", int.Parse(Singleton<AccountInfo>.instance.Account.GuildCoin)) ;
		LbGuildShopCoin.text = Utility.Game.stringBuilder.ToString() ;
		Utility.Game.stringBuilder.Length = 0 ;
	}
	
	public void SetShopType( EShopType InShopType )
	{
		this.eShopType = InShopType ;
	}
	
	/// <summary>
	/// Sort comparison by ascending Priority; priorities 5, 1, 3 list as 1, 3, 5.
	/// </summary>
	int ShopItemSort( ResShop r1, ResShop r2 )
	{
		if( r1.Priority < r2.Priority )
			return -1 ;
		else if( r1.Priority > r2.Priority )
			return 1 ;
		else
			return 0 ;
	}
	
	void InitShopList( int tab )
	{
		BoxShopGrid.gameObject.SetActive(false) ;
		ShopGrid.gameObject.SetActive(true) ;
		
		ClearShopItemInfo() ;
		// Copies the resource dictionary's values so that sorting does not touch the dictionary.
		List< ResShop > ShopList = new List<ResShop>(ResouceManager.instance.GetResShopDic().Values) ;
		ShopList.Sort( ShopItemSort ) ;
		for( int j = 0; j < ShopList.Count; j++ )
		{
			// Only items that are on sale, buyable and in the requested category are shown.
			if( ShopList[j].bIsSell == true && ShopList[j].Category == tab && ShopList[j].bCanBuy == true)
			{
				// Relic-ticket items are hidden while this tutorial check returns anything but 0.
				if (PopupUI_Tutorial2.CheckOpen (PopupUI_Tutorial.eTutorialStep.Antique) != 0 && ShopList[j].BuyType == ResShop.EBuyType.RelicTicket) {
					continue;
				}
				SetShopItemInfo(ShopList[j]) ;
			}
		}
		
		ShopList.Clear() ;
		
		PnDrag.ResetPosition();
		ShopGrid.Reposition();
		PnDrag.DisableSpring();
		// Applies the scroll target given to SetInitTabNum, then clears it so later tab switches
		// start at 0.
		PnDrag.SetDragAmount(fDragAmountX, 0f, false);
		fDragAmountX = 0.0f ;
		
		// ClearShopItemInfo nulls these static callbacks on every build, so they stay set only
		// while the guild-coin list is showing.
		if( tab == (int)ETabShop.GuildCoin )
		{
			ShopItemPlus.notifyOnClickBuy = NotifyOnClickBuy ;
			ShopItem.notifyOnClickBuy = NotifyOnClickBuy ;
		}
	}
	
	void InitBoxShopList()
	{
		BoxShopGrid.gameObject.SetActive(true) ;
		ShopGrid.gameObject.SetActive(false) ;
		
		List<ResShop> PackageList = new List<ResShop>() ;
		List<ResShop> NormalList = new List<ResShop>() ;
		
		for (Dictionary<int, ResShop>.Enumerator iter = ResouceManager.instance.GetResShopDic().GetEnumerator(); iter.MoveNext(); ) {
			// During the tutorial, only JewelPoint and Item buy types pass, and packages are
			// skipped as well.
			if (PopupUI_Tutorial.IsTutorial () == true && iter.Current.Value.BuyType != ResShop.EBuyType.JewelPoint && iter.Current.Value.BuyType != ResShop.EBuyType.Item) {
				continue;
			}
			if( iter.Current.Value.bIsSell && iter.Current.Value.Category == 0 && iter.Current.Value.bCanBuy == true) {
				// Category-0 entries with a LinkedIndex go into ShopItemPlus rows and the rest
				// into ShopItem package rows. The order within each list follows dictionary
				// enumeration, not priority.
				if( iter.Current.Value.LinkedIndex > 0 ) {
					NormalList.Add( iter.Current.Value ) ;
				}
				else if(! PopupUI_Tutorial.IsTutorial()) {
					PackageList.Add( iter.Current.Value ) ;
				}
			}
		}
		
		int index = 0 ;
		// The package pool only grows; leftover rows are hidden in the loop below instead of
		// destroyed.
		while( PackageList.Count > ShopBoxItemsEvent.Count ) {
			GameObject newShopObj = Instantiate(Resources.Load("Prefabs/UI/ShopItem"), Vector3.zero, Quaternion.identity ) as GameObject;
			Transform tr = newShopObj.transform ;
			tr.parent = BoxShopGrid.transform ;
			tr.localPosition = Vector3.zero ;
			tr.localRotation = Quaternion.identity ;
			tr.localScale = Vector3.one ;
			
			ShopItem item = newShopObj.GetComponent<ShopItem>() ;
			item.Init(this) ;
		
			ShopBoxItemsEvent.Add(item) ;
			++index ;
		}
		for( int i = 0 ; ShopBoxItemsEvent.Count > i ; ++i ) {
			if( PackageList.Count > i ) { 
				if( ! ShopBoxItemsEvent[i].gameObject.activeSelf ) {
					ShopBoxItemsEvent[i].gameObject.SetActive( true ) ;
				}
				// Zero-padded so that name order matches numeric order, e.g. priority 5 in slot 2
				// gives 005_002.
				ShopBoxItemsEvent[i].transform.name = string.Format("{0:D3}_{1:D3}", PackageList[i].Priority, i) ;
				ShopBoxItemsEvent[i].SetShopItemInfo( PackageList[i] ) ;
			} else {
				if( ShopBoxItemsEvent[i].gameObject.activeSelf ) {
					ShopBoxItemsEvent[i].gameObject.SetActive( false ) ;
				}
			}
		}

		// The linked-item pool also only grows, starting from the four rows made in Start.
		while( NormalList.Count > ShopBoxItems.Count )
		{
			GameObject newShopObj = Instantiate(Resources.Load("Prefabs/UI/ShopItemPlus"), Vector3.zero, Quaternion.identity ) as GameObject;
			Transform tr = newShopObj.transform ;
			tr.parent = BoxShopGrid.transform ;
			tr.localPosition = Vector3.zero ;
			tr.localRotation = Quaternion.identity ;
			tr.localScale = Vector3.one ;
			
			ShopItemPlus item = newShopObj.GetComponent<ShopItemPlus>() ;
			item.Init(this) ;
		
			ShopBoxItems.Add(item) ;
		}
		
		for( int j = 0 ; ShopBoxItems.Count > j ; j++ )
		{
			if( NormalList.Count > j )
			{
				if( ShopBoxItems[j].gameObject.activeSelf == false ) {
					ShopBoxItems[j].gameObject.SetActive( true ) ;
				}
				ShopBoxItems[j].transform.name = string.Format("{0:D3}_{1:D3}", NormalList[j].Priority, j) ;
				ShopBoxItems[j].SetShopItemInfo( NormalList[j] ) ;
			}
			else
			{
				if( ShopBoxItems[j].gameObject.activeSelf == true )
					ShopBoxItems[j].gameObject.SetActive(false) ;
			}
		}

		PnDrag.ResetPosition();
		BoxShopGrid.Reposition();
		PnDrag.DisableSpring();
		PnDrag.SetDragAmount(0f, 0f, false);
		
		NormalList.Clear() ;
		PackageList.Clear() ;
		
		// In the tutorial, opening the Box list moves the tutorial on a step.
		if( PopupUI_Tutorial.IsTutorial() ) {
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep() ;			
		}
	}
	
	public void DelegatedOnClickTabShop( int TabIdx, int OldTabIdx )
	{
		if( bInitUI == false )
			return ;
		
		// Box builds the Box grid; any other tab index is used directly as the category to list.
		ETabShop eTab = (ETabShop)TabIdx ;
		switch( eTab )
		{
			case ETabShop.Box :
				InitBoxShopList() ;
				break ;
			default :
				InitShopList( TabIdx ) ;
				break ;
		}
	}
	
	void PrecacheShopList( int Count )
	{
		int i = 0;
		for( i = 0; i < Count; ++i )
		{
			GameObject newShopObj = Instantiate(Resources.Load("Prefabs/UI/ShopItem"), Vector3.zero, Quaternion.identity ) as GameObject;
			Transform tr = newShopObj.transform ;
			tr.parent = ShopGrid.transform ;
			tr.localPosition = Vector3.zero ;
			tr.localRotation = Quaternion.identity ;
			tr.localScale = Vector3.one ;
			
			ShopItem item = newShopObj.GetComponent<ShopItem>() ;
			item.Init(this) ;
		
			ShopItems.Add(item) ;
			newShopObj.SetActive(false) ;
		}
	}
	
	void SetShopItemInfo(ResShop shop)
	{	
		// Grows the pool by five once every row is in use; with 20 rows, the 21st item sees 20 >
		// 19 and the pool becomes 25.
		if( ActiveShopCount > ShopItems.Count - 1 )
		{
			PrecacheShopList( 5 ) ;
		}
		
		ShopItems[ActiveShopCount].gameObject.SetActive(true) ;
		ShopItems[ActiveShopCount].SetShopItemInfo(shop) ;
		ActiveShopCount++ ;
	}
	
	void ClearShopItemInfo()
	{
		ShopItem.notifyOnClickBuy = null ;
		ShopItemPlus.notifyOnClickBuy = null ;
		// Only the first ActiveShopCount rows can be active, so only those are hidden.
		for(int i=0; i<ActiveShopCount; ++i)
			ShopItems[i].gameObject.SetActive(false) ;
		
		ActiveShopCount = 0;
	}
	
	public void OnClick_Recharge()
	{
		Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(true) ;
	}
	
	
	
	/// <summary>
	/// Registered only for the guild-coin list, to refresh the balance label after a purchase.
	/// </summary>
	void NotifyOnClickBuy()
	{
		UpdateGuildCoin() ;
	}
}
