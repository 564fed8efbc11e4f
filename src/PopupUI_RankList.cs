/*
 * Shows a paged ranking list for a tower-attack mode by asking a ranking-search protocol for
 * twenty ranks at a time and loading the next or previous block when the player drags past either
 * end of the list. OpenWindow sends the first request for ranks 1–20 and starts the UpdateDrag
 * coroutine, which checks the panel's clip region every 0.1 seconds and calls RequestRankList when
 * a boundary is crossed. Each response goes to AckTotalSearchRank, which either rebuilds the rows
 * through the DragRankPanel callbacks or, on an empty page or an error, shows the rows hidden
 * before the request again and rolls RankRange back to PreRankRange. bGetList blocks new requests
 * while one is pending, and a toggle swaps the list for a single row holding the player's own
 * rank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_RankList : Singleton_PrefabUI<PopupUI_RankList>
{
    /// <summary>
    /// Ranks per page: each request asks for RankRange to RankRange + SearchRange - 1, so 1–20,
    /// then 21–40, and so on.
    /// </summary>
    private const int SearchRange = 20;

    /// <summary>
    /// Set by OpenWindow and read again by RequestRankList to pick the camp type of each request.
    /// </summary>
    private ResSCModeInfo.ESCModeType	eModeType;

    private UIDraggablePanelEx			DragRankPanel		= null;	
    private List<UserRankInfo>			UserRankInfoList	= new List<UserRankInfo>();
    /// <summary>
    /// Rows filled by NotifyUpdateGuardList, appended on every fill and emptied only in OpenWindow;
    /// hiding and restoring touch only its first ActiveItemCount or preActiveItemCount entries.
    /// </summary>
    private List<HeroModeRankItem>		RankItemList		= new List<HeroModeRankItem>();
    private UIGrid						GridRankList		= null;
    private UILabel						LbTitle				= null;
    private int							PrevSelectedIndex	= 0;
    private FriendVisitUI				VisitUI				= null;

    /// <summary>
    /// First rank of the page being requested or shown; PreRankRange keeps the previous start so a
    /// failed or empty response can roll back to it.
    /// </summary>
    private int							RankRange			= 1;
    private int							PreRankRange		= 1;
    /// <summary>
    /// Rows filled since the last clear; preActiveItemCount keeps the count from before a request
    /// so those rows can be shown again.
    /// </summary>
    private int							ActiveItemCount		= 0;
    private int 						preActiveItemCount	= 0;

    private WebProtocol_RankingSearch	RankSearchPtc	= null;

    /// <summary>
    /// Clip-region y that counts as the bottom of the list; UpdateDrag asks for the next page once
    /// the panel moves below it.
    /// </summary>
    private float						LastDragPos			= 0f;
    /// <summary>
    /// True while a request is pending, and UpdateDrag sends nothing then; bNext records the
    /// direction of the last request so the response can place the list at its top or its bottom.
    /// </summary>
    private bool						bGetList			= false;
	private bool						bNext				= true;

    private GameObject					ParentUI;

    private GameObject					go_GrideList		= null;
    private GameObject					go_ButtonMyRank		= null;
    private UIButton					ButtonMyRank		= null;
    private HeroModeRankItem			MyRankItem			= null;	

    /// <summary>
    /// Finds the child widgets by fixed hierarchy paths, prepares the own-rank row and hides it,
    /// and takes FriendVisitUI from under the UICamera object; the popup stays inactive until
    /// OpenWindow.
    /// </summary>
    public override void Init()
    {
        DragRankPanel		= transform.FindChild("Anchor_Center/RootPanel/PnDragList").GetComponent<UIDraggablePanelEx>();
        GridRankList		= transform.FindChild("Anchor_Center/RootPanel/PnDragList/GridList").GetComponent<UIGrid>();
        LbTitle				= transform.FindChild("Anchor_Center/RootPanel/Panel/Label_Title").GetComponent<UILabel>();

        go_ButtonMyRank     = transform.FindChild("Anchor_Center/RootPanel/Panel/Button_MyRank").gameObject;
        ButtonMyRank        = transform.FindChild("Anchor_Center/RootPanel/Panel/Button_MyRank").GetComponent<UIButton>();
        go_GrideList		= transform.FindChild("Anchor_Center/RootPanel/PnDragList/GridList").gameObject;

        MyRankItem          = transform.FindChild("Anchor_Center/RootPanel/PnDragList/MyRankInfo").GetComponent<HeroModeRankItem>();
        MyRankItem.InitUI(gameObject);
        MyRankItem.gameObject.SetActive(false);

        Transform camera    = GameObject.Find("UICamera").transform;

        if (null != camera)
        {
            // VisitUI can stay null here, and NotifyInfoView checks for that before use.
            VisitUI         = camera.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the filled rows before closing, so the next open starts with no visible rows.
    /// </summary>
    public void OnClose()
    {
        ClearRankItemInfo();
        CloseWindow(false);
    }

    public void OnClick_Enter()
    {
        CloseWindow(true);
    }

    /// <summary>
    /// Resets the counters and the row list, asks for ranks 1–20 in the camp of the given mode,
    /// starts the drag watcher and shows the list instead of the own-rank row.
    /// </summary>
    public void OpenWindow(ResSCModeInfo.ESCModeType eType, GameObject parentUI, ResultDelegate InResultDelegate = null)
    {
        OpenWindow(InResultDelegate);

        eModeType                   = eType;
        ParentUI                    = parentUI;
        ActiveItemCount				= 0;
        preActiveItemCount			= 0;

        RankSearchPtc				= (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));

        RankItemList.Clear();
		bNext = true;

		if (RankSearchPtc != null)
        {
            // This cell height is used in the LastDragPos formula and as the upward-drag threshold
            // in UpdateDrag.
            GridRankList.cellHeight = 52;
			
            bGetList				= true;

            RankRange				= 1;
            PreRankRange			= 1;

            RankSearchPtc.rankType	= WebProtocol_RankingSearch.ERankSearchType.SCModeRank;
            int eCampType = 0;

            // The same mode-to-camp mapping appears in RequestRankList; other modes send camp 0.
            if(eType == ResSCModeInfo.ESCModeType.ESCMode_HeavenTowerAttack )
                eCampType = 1;
            else if( eType == ResSCModeInfo.ESCModeType.ESCMode_HellTowerAttack )
                eCampType = 2;

            RankSearchPtc.pageNum	= 0;
            RankSearchPtc.CampType	= eCampType;
            RankSearchPtc.rangeMin	= RankRange;
            RankSearchPtc.rangeMax	= RankRange + SearchRange - 1;

            RankSearchPtc.searchScope	= WebProtocol_RankingSearch.ESearchScope.AllUser;

            // One handler serves success and failure, and it tells them apart by the error code.
            RankSearchPtc.Request(AckTotalSearchRank, AckTotalSearchRank);
        }

        PrevSelectedIndex = 0;

        // The coroutine ends by itself once the popup is inactive, so each open needs a new one.
        StartCoroutine(UpdateDrag());

        SetMyInfoToggle(false);
    }

    /// <summary>
    /// Handles every ranking response, both the first page and later pages, and fills the own-rank
    /// row from the same reply.
    /// </summary>
    private void AckTotalSearchRank(int iErrorCode)
    {
        if (iErrorCode == (int)ProtocolError.Success && RankSearchPtc != null)
        {
            if (MyRankItem != null)
            {
                UserRankInfo myInfo = RankSearchPtc.myRankInfo;

                // An empty UID means the reply has no rank for the player, so the row is built
                // from account data with rank 0.
                if (false == string.IsNullOrEmpty(myInfo.UID))
                {
                    MyRankItem.SetData(RankSearchPtc.myRankInfo, myInfo.Rank, true);
                }
                else
                {
                    myInfo.NickName     = Singleton<AccountInfo>.instance.Account.NickName;
                    // If the account level does not parse, TryParse sets Level to 0.
                    int.TryParse(Singleton<AccountInfo>.instance.Account.Level, out myInfo.Level);
                    myInfo.Rank         = 0;
                    myInfo.LevelSub     = 0;
                    myInfo.SCModeBufferIndex    = 0;
                    myInfo.SCModePlayTime		= string.Empty;

                    MyRankItem.SetData(myInfo, myInfo.Rank, true);
                }
            }

            if (RankSearchPtc.RankList.Count > 0)
            {
                // Hides any rows still shown before the new page is laid out.
                ClearRankItemInfo();
                
                UserRankInfoList.Clear();

                for (int i = 0; i < RankSearchPtc.RankList.Count; ++i)
                {
                    UserRankInfoList.Add(RankSearchPtc.RankList[i]);
                }

                DragRankPanel.Init(UserRankInfoList.Count, NotifyUpdateGuardList, NotifyCreateGuardList);
                HeroModeRankItem.NotifyChangeSelectedState  = NotifyChangeSelectedState;
                HeroModeRankItem.NotifyInfoView             = NotifyInfoView;

                DragRankPanel.ResetPosition();
                DragRankPanel.DisableSpring();

                // After the copy, the entries for this page exist only in UserRankInfoList.
                RankSearchPtc.RankList.Clear();

				// A next page starts at the top (drag amount 0) and a previous page at the bottom
				// (1), so the scroll carries on in the same direction.
				if( bNext == true )
					DragRankPanel.SetDragAmount(0f, 0f, false);
				else
                    DragRankPanel.SetDragAmount(0f, 1f, false);				

                // Example: cell height 52, 20 active rows, clip height 600 gives (52*21 - 600) *
                // -1 = -492; ActiveItemCount is read as it stands when this runs.
                LastDragPos = (GridRankList.cellHeight * (ActiveItemCount + 1) - DragRankPanel.panel.finalClipRegion.w) * -1.0f;
            }
            else
            {
                // An empty page means there is nothing past this range: the earlier rows come
                // back, the list jumps to its bottom and RankRange returns to the last page that
                // had data.
                RestorationRankItemInfo();

                DragRankPanel.SetDragAmount(0f, 1f, false);
                LastDragPos = (GridRankList.cellHeight * (ActiveItemCount + 1) - DragRankPanel.panel.finalClipRegion.w) * -1.0f;

                RankRange = PreRankRange;
            }
        }
        else
        {
            // On an error the earlier rows and range come back without moving the list.
            RestorationRankItemInfo();
            RankRange = PreRankRange;
        }
        // Cleared on every path so UpdateDrag can send requests again.
        bGetList = false;
    }

    
    /// <summary>
    /// Fills one row from UserRankInfoList[index], counts it in ActiveItemCount and records it in
    /// RankItemList so it can be hidden later.
    /// </summary>
    private void NotifyUpdateGuardList(UIListItem item, int index)
    {
        HeroModeRankItem rankItem = item.Target.GetComponent<HeroModeRankItem>();

        if (rankItem != null)
        {
            UserRankInfo userInfo = UserRankInfoList[index];
            rankItem.SetData(userInfo, userInfo.Rank);

            ++ActiveItemCount;

            RankItemList.Add(rankItem);

            HeroModeRankItem.NotifyInfoView = NotifyInfoView;
        }
    }

    private void NotifyCreateGuardList(UIListItem item)
    {
        HeroModeRankItem rankItem = item.Target.GetComponent<HeroModeRankItem>();

        if (rankItem != null)
        {
            rankItem.InitUI(gameObject);
        }
    }

    private void NotifyChangeSelectedState(int index)
    {
    }

    /// <summary>
    /// Runs every 0.1 seconds while the popup is active and sends at most one page request per
    /// tick.
    /// </summary>
    private IEnumerator UpdateDrag()
    {
        while (true)
        {
            if (false == gameObject.activeSelf)
            {
                yield break;
            }

            int DragActiveCount = ActiveItemCount;

            if (false == bGetList)
            {
                if (LastDragPos < 0)
                {
                    // The next page is loaded only when at least 20 rows are shown (a full page)
                    // and the panel has passed LastDragPos.
                    if (DragRankPanel.panel.finalClipRegion.y < LastDragPos && DragActiveCount > 19)
                    {
                        RequestRankList(true);
                        yield return new WaitForSeconds(0.1f);
                        // Skips the previous-page check for this tick, because a request has just
                        // been sent.
                        continue;
                    }
                }

                // A previous page exists only from rank 21 on; for example, at RankRange 21 an
                // upward drag of more than one cell asks for ranks 1–20.
                if (RankRange > (SearchRange*1))
                {
                    if (DragRankPanel.panel.finalClipRegion.y > GridRankList.cellHeight)
                    {
                        RequestRankList(false);
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Hides the shown rows and moves their count into preActiveItemCount so
    /// RestorationRankItemInfo can undo this.
    /// </summary>
    private void ClearRankItemInfo()
    {
        for (int i = 0; i < ActiveItemCount; ++i)
        {
            RankItemList[i].gameObject.SetActive(false);
        }

        preActiveItemCount = ActiveItemCount;
        ActiveItemCount = 0;
    }

    /// <summary>
    /// Shows again the rows hidden by the last clear and restores their count.
    /// </summary>
    private void RestorationRankItemInfo()
    {
        for (int i = 0; i < preActiveItemCount; ++i)
        {
            if(null != RankItemList[i])
                RankItemList[i].gameObject.SetActive(true);
        }

        ActiveItemCount = preActiveItemCount;
    }

    /// <summary>
    /// Example: at RankRange 21 with bInNext true, PreRankRange becomes 21 and ranks 41–60 are
    /// requested; with false, ranks 1–20.
    /// </summary>
    private void RequestRankList(bool bInNext)
    {
        ClearRankItemInfo();
		bNext = bInNext;
        PreRankRange = RankRange;
		if( bNext == true )
			RankRange += SearchRange;
		else
			RankRange -= SearchRange;

        OnAckDelegate ptDeleGate = null;
        WebProtocol_RankingSearch.ESearchScope eTotalScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
        WebProtocol_RankingSearch.ERankSearchType eSelectType = WebProtocol_RankingSearch.ERankSearchType.SCModeRank;		

        ptDeleGate				= AckTotalSearchRank;

        RankSearchPtc		= (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));

        if (null != RankSearchPtc)
        {
            bGetList = true;

            int eCampType = 0;

            if(eModeType == ResSCModeInfo.ESCModeType.ESCMode_HeavenTowerAttack )
                eCampType = 1;
            else if( eModeType == ResSCModeInfo.ESCModeType.ESCMode_HellTowerAttack )
                eCampType = 2;

            RankSearchPtc.CampType      = eCampType;
            RankSearchPtc.rangeMin		= RankRange;
            RankSearchPtc.rangeMax		= RankRange + SearchRange - 1;
            RankSearchPtc.rankType		= eSelectType;
            RankSearchPtc.searchScope	= eTotalScope;

            RankSearchPtc.Request(ptDeleGate, ptDeleGate);
        }
    }

    /// <summary>
    /// Opens the visit view for the tapped user; CallBackVisit gets its result.
    /// </summary>
    private void NotifyInfoView(string UID, string NickName)
    {
        if (null != VisitUI)
        {
            VisitUI.ActiveFriendVisitUI(UID, NickName, CallBackVisit);
        }
    }

    /// <summary>
    /// When the visit goes ahead, this popup and the parent given to OpenWindow are hidden, so
    /// ParentUI must be set by then.
    /// </summary>
    private void CallBackVisit(bool bResult)
    {
        if (bResult)
        {
            gameObject.SetActive(false);
            ParentUI.SetActive(false);
        }
    }

	/// <summary>
	/// Follows the toggle after a click: when on, the list scrolls back to its top, the own-rank
	/// row shows and the grid hides; when off, the grid shows again.
	/// </summary>
	public void OnClickMyInfo()
    {
        UIToggle toggle = go_ButtonMyRank.GetComponent<UIToggle>();

        if (null != toggle)
        {
            if (toggle.value)
            {
                DragRankPanel.ResetPosition();
                DragRankPanel.DisableSpring();
                DragRankPanel.SetDragAmount(0f, 0f, false);
            }

            MyRankItem.gameObject.SetActive(toggle.value);

            if (null != go_GrideList)
            {
                go_GrideList.SetActive(!toggle.value);
            }
        }
    }

    /// <summary>
    /// Sets the toggle and the matching visibility from code; nothing changes if the button has no
    /// UIToggle.
    /// </summary>
    public void SetMyInfoToggle(bool bToggle)
    {
        UIToggle toggle = go_ButtonMyRank.GetComponent<UIToggle>();

        if (null != toggle)
        {
            toggle.value = bToggle;
            MyRankItem.gameObject.SetActive(bToggle);

            if (null != go_GrideList)
            {
                go_GrideList.SetActive(!bToggle);
            }
        }
    }
}
