/*
 * Paged message board popup for either a hero's board (BoardType 1) or the player's guild board
 * (BoardType 2). Opening a board selects it, builds up to thirteen post rows and requests the
 * first page. Every server call goes through one shared WebProtocol_CommunityBoard object whose
 * fields are set just before Request, and bRequest lets only one call run at a time. PostInfos,
 * which AddPostInfo appends to, is copied into the rows by index, and the page buttons are redrawn
 * after each load. Posting, deleting and liking each send a request and, on success, reload or
 * patch the visible page.
 */
using UnityEngine;
using System.Collections.Generic;

// -------------------------------------------------------------------------------
public class PopupUI_CommunitUI : Singleton_PrefabUI<PopupUI_CommunitUI>
{
	#region Primitive Data
	/// <summary>
	/// Number of page buttons in one page set.
	/// </summary>
	const byte PAGENUM = 9;
	const byte POSTNUM = 10;
	/// <summary>
	/// Rows precached per board are POSTNUM plus BEST_POSTNUM, which is 13 in all.
	/// </summary>
	const byte BEST_POSTNUM = 3;
	#endregion

	#region Structure
	/// <summary>
	/// Cached references for one post row. The hero board wires SpLike as a like button and leaves
	/// this field unset, while the guild board uses SpLike as the poster's hero icon and SpBest as
	/// a grade badge.
	/// </summary>
	private struct SHeroPostItem
	{
		public GameObject obj;
		public UILabel LbUserLevel;
		public UILabel LbUserName;
		public UILabel LbPost;
		public UILabel LbLikeCount;
		public UISprite SpBest;
		public UISprite SpLike;
		public GameObject SpDelete;
	}
	#endregion

	#region Member Variable
	/// <summary>
	/// Set when a request is sent and cleared in each Ack handler; while it is true, new page,
	/// post, like and delete requests are dropped.
	/// </summary>
	bool bRequest = false;
	/// <summary>
	/// Time.time before which RegisterPost refuses a new post.
	/// </summary>
	float PostCool = 0.0f;
	/// <summary>
	/// 1 for a hero board and 2 for a guild board; when a board is opened it still holds the
	/// previous board's value until it is reassigned.
	/// </summary>
	byte BoardType;
	UIGrid Grid_Page = null;
	GameObject[] Pages = new GameObject[PAGENUM];
	GameObject PrevPage = null;
	GameObject NextPage = null;
	/// <summary>
	/// Index of the current block of nine pages, starting at 0.
	/// </summary>
	int CurPageSet = 0;
	/// <summary>
	/// Index of the shown page within the current set, compared against a page button's TabIndex.
	/// </summary>
	int CurrentPageIndex = 0;

	UISprite SpHeroIcon = null;
	UISprite SpHeroGrade = null;
	UISprite SpGuildMark = null;
	int HeroResID = 0;
	UIScrollView PnPostList = null;
	UIGrid grid = null;
	/// <summary>
	/// Row objects shared by both boards. They are destroyed only in OnCloseWindow, so the rows use
	/// the prefab of whichever board opened first since the last close.
	/// </summary>
	List<SHeroPostItem> HeroPostItemList = new List<SHeroPostItem>();
	UIInput uiInput = null;

	WebProtocol_CommunityBoard PtcCommunity = null;
	/// <summary>
	/// Posts of the current page in row order; a row's TabIndex indexes this list.
	/// </summary>
	List<SPostInfo> PostInfos = new List<SPostInfo>();

	/// <summary>
	/// Index of the post that a delete or like click refers to.
	/// </summary>
	int CurPostIndex = 0;
	#endregion

	//-------------------------------------------------------------------------------
	public override void Init()
	{		
		// Anchors are collected before reparenting so that each one can be pointed at the new
		// camera.
		UIAnchor[] children = this.gameObject.GetComponentsInChildren<UIAnchor>();
		
		//UI 다른카메라에 올려주기.
		GameObject gameObjChild = null;
		// Prefers the camera tagged UIMsgCamera and falls back to UICamera; if neither exists, the
		// popup keeps its parent and layer.
		gameObjChild = GameObject.FindGameObjectWithTag("UIMsgCamera");
		
		if( gameObjChild == null ) {
			gameObjChild = GameObject.FindGameObjectWithTag("UICamera");
		}
		
		if( gameObjChild != null )
		{
			//부모를 보여줄카메라걸로 바꾼다
			this.gameObject.transform.parent = gameObjChild.transform;
			
			//보여지는 카메라 레이어와 맞춰준다
			NGUITools.SetLayer(this.gameObject, gameObjChild.layer);
			
			//기본값 지정
			this.gameObject.transform.localPosition = Vector3.zero;
			this.gameObject.transform.localRotation = Quaternion.identity;
			this.gameObject.transform.localScale = Vector3.one;
			
			for (int i = 0; i < children.Length; ++i)
			{
				children[i].uiCamera = gameObjChild.GetComponent<Camera>();
			}
		}

		Transform Trans = transform.FindChild("Anchor_Center/PnRoot");
		SpHeroIcon = Trans.FindChild("SpHeroIcon").GetComponent<UISprite>();		
		SpHeroGrade = SpHeroIcon.transform.FindChild("SpHeroGrade").GetComponent<UISprite>();
		SpGuildMark = Trans.FindChild("SpGuildMark").GetComponent<UISprite>();
		
		PnPostList = Trans.FindChild("PnPostList").GetComponent<UIScrollView>();
		grid = PnPostList.transform.FindChild("Grid").GetComponent<UIGrid>();
		
		Utility.Game.stringBuilder.Length = 0;
		Grid_Page = Trans.FindChild("PnPageList").GetComponent<UIGrid>();
		for( int i = 0; i < Pages.Length; ++i )
		{
			// Button names run from BtPage0 to BtPage8; the builder is emptied after each lookup
			// so the names do not run together.
			Utility.Game.stringBuilder.AppendFormat("BtPage{0}", i);
			Pages[i] = Grid_Page.transform.FindChild(Utility.Game.stringBuilder.ToString()).gameObject;
			Utility.Game.stringBuilder.Length = 0;
		}
		PrevPage = Grid_Page.transform.transform.FindChild("BtPrevPage").gameObject;
		NextPage = Grid_Page.transform.transform.FindChild("BtNextPage").gameObject;

		uiInput = Trans.FindChild("Input_Post").gameObject.GetComponent<UIInput>();

		// One protocol object is shared by every request this popup sends.
		PtcCommunity = (WebProtocol_CommunityBoard)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_CommunityBoard));

		gameObject.SetActive(false);
	}

	public override void PressBackKey ()
	{
	}

	//-------------------------------------------------------------------------------
	public void OpenHeroCommunity(int ResID, ResultDelegate InResultDelegate = null)
	{
		UIButton.DisableAll = false;

		if( !gameObject.activeSelf )
			gameObject.SetActive(true);

		delegateFunc = InResultDelegate;

		if( !SpHeroIcon.gameObject.activeSelf )
			SpHeroIcon.gameObject.SetActive(true);

		if( SpGuildMark.gameObject.activeSelf )
			SpGuildMark.gameObject.SetActive(false);

		HeroResID = ResID;
		ResCreature Res = ResouceManager.instance.GetRes(HeroResID);

		if( Res != null )
		{
			SpHeroIcon.spriteName = Res.IconName;
			SpHeroIcon.GetComponentInChildren<UILabel>().text = Res.GetHeroName();
			SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(Res.Grade);
		}
		
		// The cooldown is reset to now, allowing an immediate post, unless the previous board was
		// a hero board; BoardType still holds the old value at this point.
		if( BoardType != 1 ) PostCool = Time.time;

		// Rows must exist before the page request is sent, because the reply handler fills them by
		// index.
		HeroPostPrecache();
		uiInput.defaultText = Localization.Get("CommInputHeroPos");
		BoardType = 1;
		CurPageSet = 0;
		RequestViewPage(0);
	}

	//-------------------------------------------------------------------------------
	public void OpenGuildCommunity(ResultDelegate InResultDelegate = null)
	{
		UIButton.DisableAll = false;
		
		if( !gameObject.activeSelf )
			gameObject.SetActive(true);

		delegateFunc = InResultDelegate;
		
		if( SpHeroIcon.gameObject.activeSelf )
			SpHeroIcon.gameObject.SetActive(false);
		
		if( !SpGuildMark.gameObject.activeSelf )
			SpGuildMark.gameObject.SetActive(true);
		
		if( BoardType != 1 ) PostCool = Time.time;

		GuildPostPrecache();
		uiInput.defaultText = Localization.Get("CommInputGuild");
		BoardType = 2;
		CurPageSet = 0;
		RequestViewPage(0);

		// The guild name and mark are filled in after the page request has been sent.
		SpGuildMark.spriteName = Singleton<AccountInfo>.instance.Guild.MarkIcon;
		SpGuildMark.GetComponentInChildren<UILabel>().text = Singleton<AccountInfo>.instance.Guild.Name;
	}

	//-------------------------------------------------------------------------------
	
	public void OnCloseWindow()
	{
		// Destroying the rows here lets the next open build rows from the prefab of the board
		// being opened.
		for( int i = 0; i < HeroPostItemList.Count; ++i )
		{
			NGUITools.DestroyImmediate(HeroPostItemList[i].obj);
		}
		HeroPostItemList.Clear();
		
		CloseWindow(true);
	}

	//-------------------------------------------------------------------------------
	void RequestViewPage(int PageNum)
	{
		// While another request is pending, the call is dropped, and page changes are dropped too.
		if( bRequest == true ) return;
		bRequest = true;
		
		CurrentPageIndex = PageNum;
		// Server pages are 1-based; for example, set 1 with button 2 gives 1*9+2+1 = 12.
		int RealPageNum = CurPageSet * PAGENUM + PageNum + 1;
		
		Singleton_PrefabUI<WaitingIndicator>.instance.Open(0.5f);

		PostInfos.Clear();
		PtcCommunity.bIsRequesting = false;
		PtcCommunity.BoardType = BoardType;
		PtcCommunity.ReqeustType = WebProtocol_CommunityBoard.ERequestType.View;
		PtcCommunity.RequestPageNum = RealPageNum;
		// Hero boards are keyed by the hero's resource id as a string, guild boards by the
		// account's guild id.
		if( BoardType == 1 )
			PtcCommunity.RequestGroupIndex = HeroResID.ToString();
		else
			PtcCommunity.RequestGroupIndex = Singleton<AccountInfo>.instance.Account.Guild_ID;
		// The same handler serves both callbacks, so a load that fails the error check still
		// redraws from whatever PostInfos holds and releases bRequest.
		PtcCommunity.Request(AckPostInfo, AckPostInfo);
	}
	
	//-------------------------------------------------------------------------------
	void AckPostInfo(int iErrorCode)
	{	
		if( BoardType == 1 )
			UpdateHeroPostInfo();
		else
			UpdateGuildPostInfo();
		
		UpdatePageInfo();

		bRequest = false;
	}
		
	//-------------------------------------------------------------------------------
	public	void RegisterPost()
	{	
		// Checks run in this order: cooldown, length, pending request, word filter. Only the first
		// failure is reported, and a pending request returns without any message.
		if( PostCool > Time.time )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CommPostCool"), InConfirmSound: "Sound_Ui_lobby_button_click");
			return;
		}

		bool bLowLength = false;		
		if( string.IsNullOrEmpty(uiInput.value) == true )
			bLowLength = true;
		else
		{
			// Fewer than two characters, counted as string length, is too short.
			if( uiInput.value.Length < 2 )
				bLowLength = true;
		}
		
		if( bLowLength == true )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CommLowLength"), InConfirmSound: "Sound_Ui_lobby_button_click");
			return;
		}

		if( bRequest == true ) return;
		
		if ( Utility.Game.CheckFilterNickWord(uiInput.value) == false )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FilterString"), InConfirmSound: "Sound_Ui_lobby_button_click");
			return;
		}

		bRequest = true;
		PtcCommunity.BoardType = BoardType;
		PtcCommunity.ReqeustType = WebProtocol_CommunityBoard.ERequestType.Register;
		PtcCommunity.PostBody = uiInput.value;
		if( BoardType == 1 )
			PtcCommunity.RequestGroupIndex = HeroResID.ToString();
		else
			PtcCommunity.RequestGroupIndex = Singleton<AccountInfo>.instance.Account.Guild_ID;
		PtcCommunity.Request(AckRegisterPost, AckRegisterPost);
	}
	
	//-------------------------------------------------------------------------------
	void AckRegisterPost(int iErrorCode)
	{		
		bRequest = false;

		if( iErrorCode == 0 )
		{
			// A successful post starts a 30-second cooldown and returns to page 1 of set 0.
			PostCool = Time.time + 30.0f;
			CurPageSet = 0;
			RequestViewPage(0);
		}
	}
		
	//-------------------------------------------------------------------------------
	//! 글을 삭제한다
	public void DeletePost(GameObject Target)
	{
		// The delete button's parent row carries the TabIndex set at precache, which indexes
		// PostInfos.
		CurPostIndex = Target.transform.parent.GetComponent<UIButtonTabIndex>().TabIndex;
		
		PtcCommunity.BoardType = BoardType;
		PtcCommunity.ReqeustType = WebProtocol_CommunityBoard.ERequestType.Delete;
		// For delete and recommend requests, the post id travels in RequestPageNum.
		PtcCommunity.RequestPageNum = PostInfos[CurPostIndex].PostID;
		
		// The protocol fields are set now, but the request is sent only when the player confirms
		// in CallbackDelete.
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("CommHeroDeletePost"), CallbackDelete, InConfirmSound: "Sound_Ui_lobby_button_click");
	}
	
	//-------------------------------------------------------------------------------
	void CallbackDelete(bool bResult)
	{
		if( bResult == true )
		{
			// A pending request drops the confirmed delete without any message.
			if( bRequest == true ) return;			
			bRequest = true;			
			
			PtcCommunity.Request(AckDeletePost, AckDeletePost);
		}
	}
	
	//-------------------------------------------------------------------------------
	void AckDeletePost(int iErrorCode)
	{
		bRequest = false;

		if( iErrorCode == 0 )
		{
			// Reloads the same page within the current set.
			RequestViewPage(CurrentPageIndex);
		}
	}
	
	//-------------------------------------------------------------------------------
	//! 추천을 한다
	public void LikePost(GameObject Target)
	{
		CurPostIndex = Target.transform.parent.GetComponent<UIButtonTabIndex>().TabIndex;
		
		// Liking your own post is refused before the pending-request check runs.
		if( PostInfos[CurPostIndex].UserSeq == Singleton<AccountInfo>.instance.Account.UID )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CommCantLikeMyPost"), InConfirmSound: "Sound_Ui_lobby_button_click");
			return;
		}

		if( bRequest == true ) return;
		
		bRequest = true;
		PtcCommunity.BoardType = BoardType;		
		PtcCommunity.ReqeustType = WebProtocol_CommunityBoard.ERequestType.Recommend;
		PtcCommunity.RequestPageNum = PostInfos[CurPostIndex].PostID;
		PtcCommunity.Request(AckLikePost, AckLikePost);
	}
	
	//-------------------------------------------------------------------------------
	void AckLikePost(int iErrorCode)
	{		
		bRequest = false;
		
		if( iErrorCode == 0 )
		{
			// On the first page of the first set, the whole page is reloaded; elsewhere, only the
			// clicked post's count is patched from PtcCommunity.LikeCount.
			if( CurPageSet == 0 && CurrentPageIndex == 0 )
			{
				RequestViewPage(0);
			}
			else
			{
				// The entry is read, changed and stored back into PostInfos before its label is
				// refreshed.
				SPostInfo Info = PostInfos[CurPostIndex];
				Info.LikeCount = PtcCommunity.LikeCount;
				PostInfos[CurPostIndex] = Info;
                HeroPostItemList[CurPostIndex].LbLikeCount.text = PostInfos[CurPostIndex].LikeCount.ToString();
			}
		}
	}

	//-------------------------------------------------------------------------------
	void HeroPostPrecache()
	{
		// Only the shortfall up to 13 rows is built, so repeated opens reuse the existing rows.
		int MaxPost = POSTNUM + BEST_POSTNUM;
		int CreateNum = MaxPost - HeroPostItemList.Count;
		
		if( CreateNum > 0 )
		{
			for( int i = 0; i < CreateNum; ++i ) 
			{
				GameObject Obj = MonoBehaviour.Instantiate(Resources.Load("Prefabs/UI/UIHeroPost"), Vector3.zero, Quaternion.identity) as GameObject;
				Transform ObjTrans = Obj.transform;
				ObjTrans.parent = grid.transform;
				ObjTrans.localPosition = Vector3.zero;
				ObjTrans.localRotation = Quaternion.identity;
				ObjTrans.localScale = Vector3.one;
				// TabIndex is the row's position in HeroPostItemList, which is also its PostInfos
				// index.
				Obj.GetComponent<UIButtonTabIndex>().TabIndex = HeroPostItemList.Count;
				
				SHeroPostItem Item = new SHeroPostItem();
				Item.obj = Obj;
				Item.LbUserName = ObjTrans.FindChild("LbUserName").GetComponent<UILabel>();
				Item.LbUserLevel = ObjTrans.FindChild("LbUserLevel").GetComponent<UILabel>();
				Item.LbPost = ObjTrans.FindChild("LbPost").GetComponent<UILabel>();
				Item.LbLikeCount = ObjTrans.FindChild("LbLikeCount").GetComponent<UILabel>();
				GameObject TempObj = ObjTrans.FindChild("SpLike").gameObject;
				// The like and delete buttons send their messages to this popup.
				TempObj.GetComponent<UIButtonMessage>().target = this.gameObject;
				Item.SpBest = ObjTrans.FindChild("SpBest").GetComponent<UISprite>();
				Item.SpDelete = ObjTrans.FindChild("SpDelete").gameObject;
				Item.SpDelete.GetComponent<UIButtonMessage>().target = this.gameObject;
				HeroPostItemList.Add(Item);
				
				// New rows start hidden; the Update methods show only the rows that have a post.
				Obj.SetActive(false);
			}
		}
	}
	
	//-------------------------------------------------------------------------------
	public void AddPostInfo(SPostInfo info)
	{
		PostInfos.Add(info);
	}
	
	//-------------------------------------------------------------------------------
	void GuildPostPrecache()
	{
		int MaxPost = POSTNUM + BEST_POSTNUM;
		int CreateNum = MaxPost - HeroPostItemList.Count;
		
		if( CreateNum > 0 )
		{
			for( int i = 0; i < CreateNum; ++i )
			{
                // Same as the hero version but with the guild row prefab; SpLike is read as a
                // sprite for the poster's hero icon and gets no button target.
                GameObject Obj = MonoBehaviour.Instantiate(Resources.Load("Prefabs/UI/UIGuildPost"), Vector3.zero, Quaternion.identity) as GameObject;
				Transform ObjTrans = Obj.transform;
				ObjTrans.parent = grid.transform;
				ObjTrans.localPosition = Vector3.zero;
				ObjTrans.localRotation = Quaternion.identity;
				ObjTrans.localScale = Vector3.one;
				Obj.GetComponent<UIButtonTabIndex>().TabIndex = HeroPostItemList.Count;
				
				SHeroPostItem Item = new SHeroPostItem();
				Item.obj = Obj;
				Item.LbUserName = ObjTrans.FindChild("LbUserName").GetComponent<UILabel>();
				Item.LbUserLevel = ObjTrans.FindChild("LbUserLevel").GetComponent<UILabel>();
				Item.LbPost = ObjTrans.FindChild("LbPost").GetComponent<UILabel>();
				Item.SpLike = ObjTrans.FindChild("SpLike").GetComponent<UISprite>();
				Item.SpBest = ObjTrans.FindChild("SpBest").GetComponent<UISprite>();
				Item.SpDelete = ObjTrans.FindChild("SpDelete").gameObject;
				Item.SpDelete.GetComponent<UIButtonMessage>().target = this.gameObject;
				HeroPostItemList.Add(Item);
				
				Obj.SetActive(false);
			}
		}
	}
	
	//-------------------------------------------------------------------------------
	public void OnClick_Page()
	{
		// The clicked button's TabIndex is its position within the current set; clicking the page
		// already shown does nothing.
		UIButtonTabIndex Temp = UIButton.current.GetComponent<UIButtonTabIndex>();
		int PageNum = Temp.TabIndex;
		if(CurrentPageIndex == PageNum) return;
		
		RequestViewPage(PageNum);
	}
	
	//-------------------------------------------------------------------------------
	public void OnClickPrevPageSet()
	{
		// Stops at set 0, and the first page is still requested even when the set did not change.
		CurPageSet--;
		CurPageSet = Mathf.Max(0, CurPageSet);
		
		RequestViewPage(0);		
	}
	
	//-------------------------------------------------------------------------------
	public void OnClickNextPageSet()
	{
		// There is no upper bound here; the next button is limited only by UpdatePageInfo hiding
		// it on the last set.
		++CurPageSet;		
		RequestViewPage(0);		
	}
	
	//-------------------------------------------------------------------------------
	void UpdateHeroPostInfo()
	{		
		Utility.Game.stringBuilder.Length = 0;
		
		int i;
		// Rows are matched to PostInfos by index, so PostInfos.Count must not exceed the precached
		// row count.
		for( i = 0; i < PostInfos.Count; ++i )
		{
			if( !HeroPostItemList[i].obj.activeSelf )
				HeroPostItemList[i].obj.SetActive(true);
			
			HeroPostItemList[i].LbUserName.text = PostInfos[i].UserName;
			// For example, level 25 shows as LV.25.
			Utility.Game.stringBuilder.AppendFormat("LV.{0}", PostInfos[i].UserLevel);
			HeroPostItemList[i].LbUserLevel.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			HeroPostItemList[i].LbPost.text = PostInfos[i].PostMessage;
			HeroPostItemList[i].LbLikeCount.text = PostInfos[i].LikeCount.ToString();
			
			// The best mark and the delete button are toggled only when their state changes;
			// delete shows only on posts whose UserSeq is this account's UID.
			if( HeroPostItemList[i].SpBest.gameObject.activeSelf != PostInfos[i].IsBest )
				HeroPostItemList[i].SpBest.gameObject.SetActive(PostInfos[i].IsBest);
			
			bool bShow = ( PostInfos[i].UserSeq == Singleton<AccountInfo>.instance.Account.UID );
			if( HeroPostItemList[i].SpDelete.activeSelf != bShow )
				HeroPostItemList[i].SpDelete.SetActive(bShow);
		}
		
		//EmptY - Clear
		for( int j = PostInfos.Count; j < HeroPostItemList.Count; ++j )
		{
			if( HeroPostItemList[j].obj.gameObject.activeSelf )
				HeroPostItemList[j].obj.gameObject.SetActive(false);
		}

		grid.Reposition();
		// The scroll position resets to its start after each refresh.
		PnPostList.SetDragAmount(0.0f, 0.0f, false);
	}
	
	//-------------------------------------------------------------------------------
	void UpdateGuildPostInfo()
	{		
		Utility.Game.stringBuilder.Length = 0;
		
		int i;
		for( i = 0; i < PostInfos.Count; ++i )
		{
			if( !HeroPostItemList[i].obj.activeSelf )
				HeroPostItemList[i].obj.SetActive(true);
			
			HeroPostItemList[i].LbUserName.text = PostInfos[i].UserName;
			Utility.Game.stringBuilder.AppendFormat("LV.{0}", PostInfos[i].UserLevel);
			HeroPostItemList[i].LbUserLevel.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			HeroPostItemList[i].LbPost.text = PostInfos[i].PostMessage;
			// Master and Elder posters get a badge sprite in SpBest; every other grade hides it.
			switch((GuildUserInfo.EGrade)PostInfos[i].UserGrade)
			{
			case GuildUserInfo.EGrade.Master:
				{
					HeroPostItemList[i].SpBest.gameObject.SetActive(true);
					HeroPostItemList[i].SpBest.spriteName = "GuildMaster";
				}
				break;
			case GuildUserInfo.EGrade.Elder:
				{
					HeroPostItemList[i].SpBest.gameObject.SetActive(true);
					HeroPostItemList[i].SpBest.spriteName = "GuildElder";
				}
				break;
			default:
				{
					HeroPostItemList[i].SpBest.gameObject.SetActive(false);
				}
				break;
			}
			
			ResCreature Res = ResouceManager.instance.GetRes(PostInfos[i].HeroIndex);
			// An unknown hero index leaves the icon's sprite name empty.
			HeroPostItemList[i].SpLike.spriteName = (Res != null)? Res.IconName : string.Empty;
			// Delete shows only on the player's own posts that have a positive PostID.
			bool bShow = (PostInfos[i].PostID > 0 && PostInfos[i].UserSeq == Singleton<AccountInfo>.instance.Account.UID );
			if( HeroPostItemList[i].SpDelete.activeSelf != bShow )
				HeroPostItemList[i].SpDelete.SetActive(bShow);
		}
		
		//EmptY - Clear
		for( int j = PostInfos.Count; j < HeroPostItemList.Count; ++j )
		{
			if( HeroPostItemList[j].obj.gameObject.activeSelf )
				HeroPostItemList[j].obj.gameObject.SetActive(false);
		}
		
		grid.Reposition();
		PnPostList.SetDragAmount(0.0f, 0.0f, false);
	}
	
	//-------------------------------------------------------------------------------
	void UpdatePageInfo()
	{
		bool bShow = CurPageSet > 0;
		if( PrevPage.activeSelf != bShow )
			PrevPage.SetActive(bShow);
		
		// Next is shown while a later set can hold pages; with integer division, MaxPageNum 20
		// gives 20/9 = 2, allowing sets 0 to 2.
		bShow = CurPageSet < PtcCommunity.MaxPageNum / PAGENUM;
		if( NextPage.activeSelf != bShow )
			NextPage.SetActive(bShow);
		
		// First page number of the set; buttons past MaxPageNum are hidden, so set 2 of 20 pages
		// shows 19 and 20 and hides seven buttons.
		int PageNum = CurPageSet * PAGENUM + 1;
		for( int i = 0; i < Pages.Length; ++i )
		{
			if( PageNum > PtcCommunity.MaxPageNum )
			{				
				if( Pages[i].activeSelf )	Pages[i].SetActive(false);
			}
			else
			{
				if( !Pages[i].activeSelf )	Pages[i].SetActive(true);
				
				if( i == CurrentPageIndex )
				{
					// The shown page's button gets the Hero_base03 sprite, and every other button
					// gets Hero_base06.
					Pages[i].GetComponentInChildren<UISprite>().spriteName = "Hero_base03";
				}
				else
				{
					Pages[i].GetComponentInChildren<UISprite>().spriteName = "Hero_base06";
				}
				
				Pages[i].GetComponentInChildren<UILabel>().text = PageNum.ToString();
				
				PageNum++;
			}
		}		
		// The grid repositions on its next update so the layout follows the buttons just shown or
		// hidden.
		Grid_Page.repositionNow = true;		
	}

	//-------------------------------------------------------------------------------
	public override void OnEnable ()
	{
	}

	public override void OnDisable ()
	{
	}
}
