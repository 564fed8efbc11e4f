/*
 * Drives a story-quest screen with two scrolling lists: the quest chapters the server reports, and
 * the levels of the selected chapter. OpenUI clears the lobby's new-quest icon if one is flagged,
 * then rebuilds both lists. The chapter list has to be built first, because its default selection
 * decides which chapter's levels the second list shows. Each row is filled through create and
 * update callbacks handed to the drag panels. Claiming a reward sends a new quest-info request,
 * and a successful reply rebuilds the level list. The static new-quest fields keep their values
 * across instances and openings of the screen.
 */
using UnityEngine;
using System.Collections.Generic;
public class QuestUIMng : MainUIParent {

	public class QuestContentInfo
	{
		public int QuestIndex ;
		public string QuestDesc ;
	}
	/// <summary>
	/// Set at the end of Start; OpenUI and OnEnable return early until then, because the cached
	/// panel and label references are still unassigned.
	/// </summary>
	bool bInitUI ;
	UILabel LBQuestTitle ;
	UIDraggablePanelEx ContentDragPanel ;
	UIDraggablePanelEx QuestItemDragPanel ;
	UIQuestContentItem CurrentSelectCotent ;
	UIQuestItem CurrentQuestItem ;
	MainLobbyController MainCtrl ;
	
	//QuestUI Content Info
	List<QuestContentInfo> QuestContentList = new List< QuestContentInfo >() ;
	List<ResStoryQuest> QuestItemList = new List< ResStoryQuest >() ;
	/// <summary>
	/// Maps a chapter index to its description text; InitQuestContentList replaces it with the
	/// resource manager's table each time.
	/// </summary>
	Dictionary<int, string>	DicQuestContentIndexList = new Dictionary<int, string>() ; // ResouceManager
	
	/// <summary>
	/// Filled by NotifyUpdateContent as rows are bound, and used to find a row by chapter index
	/// when selecting or highlighting.
	/// </summary>
	List<UIQuestContentItem> listQuestContentItem = new List<UIQuestContentItem>() ;
	List<UIQuestItem> listQuestItem = new List<UIQuestItem>() ;
	/// <summary>
	/// Chapter index and level that the server marked as new; NotifyUpdateQuest compares each bound
	/// row against this pair.
	/// </summary>
	static int NewQuestIndex = 0 ;
	static int NewQuestLevel ;
	/// <summary>
	/// True while a new level is being shown; OpenUI clears it and hides the lobby icon, and
	/// InitQuestItemList sets it again through the row callbacks.
	/// </summary>
	static bool IsNewQuestLevel ;
	void Start () {
		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>() ;
		ContentDragPanel = this.transform.FindChild("Anchor_Center/PN_Center/RootQuestContentList/PN_QuestContentDragList").GetComponent<UIDraggablePanelEx>() ;
		QuestItemDragPanel = this.transform.FindChild("Anchor_Center/PN_Center/RootQuestItemList/PN_QuestItemDragList").GetComponent<UIDraggablePanelEx>() ;
		LBQuestTitle = this.transform.FindChild("Anchor_Center/PN_Center/PN_QuestBG/LB_QuestTitle").GetComponent<UILabel>() ;
		
		bInitUI = true ;
	}
	
	void OnEnable()
	{
		if( bInitUI == false )
			return ;
		
	}
	
	public void OpenUI()
	{
		if( bInitUI == false )
			return ;
		
		// Clears the lobby icon once, on the first opening after a new level was flagged.
		if( null != MainCtrl && IsNewQuestLevel == true )
		{
			MainCtrl.SetLobbyStoryQuestIcon(false) ;
			IsNewQuestLevel = false ;
		}
		
		InitData() ;
	}
	
	public override void OnCloseUI()
	{
		base.OnCloseUI () ;
		this.gameObject.SetActive(false) ;
	}
	
	/// <summary>
	/// Dropping the row caches and the selection before rebuilding means the default-selection step
	/// in InitQuestContentList sees no selection and picks the first chapter.
	/// </summary>
	public void InitData()
	{
		listQuestContentItem.Clear() ;
		listQuestItem.Clear() ;
		
		CurrentSelectCotent = null ;
		CurrentQuestItem = null ;
		NewQuestIndex = 0 ;
		NewQuestLevel = 0 ;
		
		InitQuestContentList() ;
		InitQuestItemList() ;
	}
	
	/// <summary>
	/// Orders chapters by ascending QuestIndex for List.Sort; for example, 3, 1, 2 becomes 1, 2, 3.
	/// </summary>
	public int CompareIndex( QuestContentInfo e1, QuestContentInfo e2 )
	{
		if( e1.QuestIndex == e2.QuestIndex )
			return 0 ;
		else if( e1.QuestIndex < e2.QuestIndex )
			return -1 ;
		else if( e1.QuestIndex > e2.QuestIndex )
			return 1 ;
		else
			return 0 ;
	}
	
	/// <summary>
	/// Orders levels by ascending Level, so level rows appear lowest first.
	/// </summary>
	public int CompareQuestItem( ResStoryQuest e1, ResStoryQuest e2 )
	{
		if( e1.Level == e2.Level )
			return 0 ;
		else if( e1.Level < e2.Level )
			return -1 ;
		else if( e1.Level > e2.Level )
			return 1 ;
		else
			return 0 ;
	}
	
	private void InitQuestContentList()
	{
		QuestContentList.Clear() ;
		// Chapter descriptions come from local resources, while the set of chapters comes from the
		// server's story quest list.
		DicQuestContentIndexList = ResouceManager.instance.GetResStoryQuestContent() ;
		
		WebProtocol_LoadStoryQuestInfo control = (WebProtocol_LoadStoryQuestInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadStoryQuestInfo)) ;
		if( null != control )
		{
			for( int a = 0 ; a < control.StoryQuestList.Count ; a++ )
			{
				QuestContentInfo info = new QuestContentInfo() ;
				info.QuestIndex = control.StoryQuestList[a].QuestIdx ;
				
				// A chapter with no local description keeps QuestDesc null instead of throwing.
				if( DicQuestContentIndexList.ContainsKey( info.QuestIndex ) == true )
				{
					info.QuestDesc = DicQuestContentIndexList[info.QuestIndex] ;
				}
				QuestContentList.Add(info) ;
			}
		}
		
		QuestContentList.Sort(this.CompareIndex) ; // Sorting
		ContentDragPanel.DisableSpring() ;
		ContentDragPanel.Init( QuestContentList.Count, this.NotifyUpdateContent, this.NotifyCreateContent, null ) ;
		
		// Marks the lowest-index chapter as selected and every other bound row as unselected. This
		// relies on the row cache filled by the panel's update callback; when the cache is empty,
		// nothing is selected.
		if( null == CurrentSelectCotent)
		{
			if( QuestContentList.Count > 0 )
			{
				for( int b = 0 ; b < listQuestContentItem.Count ; b++ )
				{
					UIQuestContentItem item = listQuestContentItem[b] ;
					if( null != item )
					{
						if( item.ContentIndex == QuestContentList[0].QuestIndex )
						{
							item.SelectItem(true) ;
							CurrentSelectCotent = item ;
						}
						else
						{
							item.SelectItem(false) ;
						}
					}
				}
			}
		}
	}
	
	private void NotifyCreateContent( UIListItem item )
	{
		UIQuestContentItem PIC = item.Target.GetComponent<UIQuestContentItem>() ;
		if( null != PIC )
		{
			PIC.InitUI() ;
			PIC.target = this.gameObject ;
			PIC.FunctionName = "OnClick_QuestContent" ;
		}
	}

	private void NotifyUpdateContent( UIListItem item, int index )
	{
		UIQuestContentItem PIC = item.Target.GetComponent<UIQuestContentItem>() ;
		if( null != PIC )
		{
			// index is the row's position in the sorted QuestContentList.
			PIC.SetData( QuestContentList[index].QuestIndex, QuestContentList[index].QuestDesc ) ;
			listQuestContentItem.Add( PIC ) ;
		}
	}
	
	private void InitQuestItemList()
	{
		QuestItemList.Clear() ;
		
		// Falls back to the first chapter index from the resource manager when no row is selected,
		// or when the selected row's index is zero or below.
		int CurrentContent = 0 ;
		if( CurrentSelectCotent != null )
			CurrentContent = CurrentSelectCotent.ContentIndex ;
		
		if( CurrentContent <= 0 )
		{
			Dictionary<int, string>	ResQuestContent = ResouceManager.instance.GetResStoryQuestContent() ;
			List<int> ResQuestIndex = ResouceManager.instance.GetResStoryQuestContentIndex() ;
			if( ResQuestIndex.Count > 0 )
			{
				CurrentContent = ResQuestIndex[0] ;
			}
		}
		
		// Title
		LBQuestTitle.text = string.Empty ;
		// The title is the QuestContentDesc of the chapter's level-1 entry; it stays empty when no
		// such entry exists.
		ResStoryQuest ContentTitle = ResouceManager.instance.GetResStoryQuest(CurrentContent, 1 );
		if( ContentTitle != null )
		{
			LBQuestTitle.text = ContentTitle.QuestContentDesc ;
		}
		
		// Quest Item List
		WebProtocol_LoadStoryQuestInfo control = (WebProtocol_LoadStoryQuestInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadStoryQuestInfo)) ;
		
		int CurrentLevel = 0 ;
		int CurrentAction = 0 ;
		int CurrentQualification = 0 ;
		bool IsComplete = false ;
		
		if( null != control )
		{
			// Takes the first server entry matching the chapter. If none matches, CurrentLevel
			// stays 0, so only items with Level at or below 0 pass the filter below.
			for( int a = 0 ; a < control.StoryQuestList.Count ; a++ )
			{
				if( CurrentContent == control.StoryQuestList[a].QuestIdx )
				{
					CurrentLevel = control.StoryQuestList[a].QuestLevel ;
					CurrentAction = control.StoryQuestList[a].QuestAction ;
					CurrentQualification = control.StoryQuestList[a].Qualification ;
					IsComplete = control.StoryQuestList[a].IsQuestRewarded ;
					
					// Records only the chapter being shown, so a new mark on some other chapter
					// does not reach NotifyUpdateQuest here.
					if( control.StoryQuestList[a].IsNew == true )
					{
						NewQuestIndex = control.StoryQuestList[a].QuestIdx ;
						NewQuestLevel = control.StoryQuestList[a].QuestLevel ;
					}
					
					break ;
				}
			}
		}
		
		List<ResStoryQuest> itemlist = ResouceManager.instance.GetResStoryQuestItem(CurrentContent);
		// Writes progress straight onto the entries returned by the resource manager. With server
		// level 3 and item levels 1 to 5, levels 1 and 2 become complete and rewarded at full
		// qualification, level 3 gets the server's progress, and levels 4 and 5 are left out.
		for( int level = 0 ; level < itemlist.Count ; level++ )
		{	
			ResStoryQuest item = itemlist[level] ;
			if( item != null )
			{
				if( item.Level <= CurrentLevel ) // 보상까지 받은 레벨
				{
					if( item.Level < CurrentLevel ) // 완료 보상까지 받은 레벨
					{
						item.bComplete = true ;
						item.bGainedReward = true ;
						item.CurrentQualification = item.Qualification ;
					}
					else if( item.Level == CurrentLevel ) // 받아야될 레벨
					{
						item.CurrentQualification = CurrentQualification ;
						// Level 3 needing 10 with server progress 7 is not complete; with progress
						// 10 or more it is.
						item.bComplete = item.Qualification <= CurrentQualification ? true : false ;
						item.bGainedReward = IsComplete ;
					}
					
					QuestItemList.Add( item ) ;
				}
			}
		}
		
		QuestItemList.Sort( this.CompareQuestItem ) ; // Sorting

		QuestItemDragPanel.DisableSpring() ;
		// Reset before Init so the check after Init reflects only rows bound during this rebuild.
		IsNewQuestLevel = false ;
		QuestItemDragPanel.Init( QuestItemList.Count, this.NotifyUpdateQuest, this.NotifyCreateQuest, null ) ;
		
		// With more than four level rows, the panel is set to drag amount (0, 1).
		if( QuestItemList.Count > 4 )
		{
			QuestItemDragPanel.SetDragAmount(0.0f, 1.0f, false);
		}
		
		if( null != MainCtrl && IsNewQuestLevel == true )
		{
			MainCtrl.SetLobbyStoryQuestIcon(true) ;
		}
	}
	
	private void NotifyCreateQuest( UIListItem item )
	{
		UIQuestItem PIC = item.Target.GetComponent<UIQuestItem>() ;
		if( PIC != null )
		{
			PIC.InitUI( this.gameObject, "CallBackGainedReward" ) ;
		}
	}

	private void NotifyUpdateQuest( UIListItem item, int index )
	{
		UIQuestItem PIC = item.Target.GetComponent<UIQuestItem>() ;
		if( PIC != null )
		{
			// A row is new only when both its chapter index and its level match the recorded pair,
			// e.g. chapter 7 at level 3.
			bool bNewItem = ( NewQuestIndex == QuestItemList[index].Index && NewQuestLevel == QuestItemList[index].Level ) ;
			if( bNewItem )
			{
				IsNewQuestLevel = true ;
			}
			PIC.SetData( QuestItemList[index], bNewItem ) ;
			listQuestItem.Add(PIC) ;
		}
	}
	
	public void OnClick_QuestContent( GameObject Clicked )
	{
		if( Clicked == null )
			return ;
		
		UIQuestContentItem clickeditem = Clicked.GetComponent<UIQuestContentItem>() ;
		if(null == clickeditem)
			return ;
		
		// Clicking the chapter that is already selected does nothing, which avoids a needless
		// rebuild.
		if( CurrentSelectCotent == clickeditem )
			return ;
		
		CurrentSelectCotent = clickeditem ;
		
		for( int a = 0 ; a < listQuestContentItem.Count ; a++ )
		{
			UIQuestContentItem item = listQuestContentItem[a] ;
			
			if( null != item )
			{
				if( item == clickeditem )
					item.SelectItem(true) ;
				else
					item.SelectItem(false) ;
			}
		}
		
		InitQuestItemList() ;
	}
	
	public void OnClick_QuestItem( GameObject Clicked )
	{
		if( Clicked == null )
			return ;
		
		UIQuestItem clickeditem = Clicked.GetComponent<UIQuestItem>() ;
		if(null == clickeditem)
			return ;
	}
	
	public void CallBackGainedReward( GameObject Clicked )
	{
		if( Clicked == null )
			return ;
		
		UIQuestItem clickeditem = Clicked.GetComponent<UIQuestItem>() ;
		if(null == clickeditem)
			return ;
		
		// The reward callback only triggers a refresh; the clicked item's data is not read.
		RequestQuestInfo() ;
	}
	
	public void RequestQuestInfo()
	{
		WebProtocol_LoadStoryQuestInfo control = (WebProtocol_LoadStoryQuestInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadStoryQuestInfo)) ;
		// Skips the request while one is still outstanding, so repeated clicks do not stack
		// requests.
		if( null != control && control.bIsRequesting == false )
		{
			// The same handler serves both callbacks; it acts only on the success code.
			control.Request( AckLoadStoryQuestInfo, AckLoadStoryQuestInfo ) ;
		}
	}
	
	public void AckLoadStoryQuestInfo( int iErrorCode )
	{
		if( iErrorCode == (int)eWebRet.SUCCEEDED )
		{
			InitQuestItemList() ;
			
			WebProtocol_LoadStoryQuestInfo control = (WebProtocol_LoadStoryQuestInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadStoryQuestInfo)) ;
			if( null != control && null != MainCtrl )
			{
				// Turns the lobby icon on, never off, when the reply carries a new mark.
				if( control.IsNewMark == true )
				{
					MainCtrl.SetLobbyStoryQuestIcon(true) ;
				}
			}
		}
	}
}
