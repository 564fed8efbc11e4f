/*
 * Shows story-mode chapters one page at a time, using two UIChapterInfo views that trade places as
 * the player pages left or right. Awake caches child objects and the chapter count, then sets
 * bInitUI. OpenUI picks a map index (a pending retry, a map selected earlier, or the account's
 * last played map), derives and clamps the starting chapter, and calls InitPageInfo to fill the
 * front view without animation. OnClickRight and OnClickLeft change CurrentChapter and start a
 * coroutine that slides the spare view in while the shown one slides out. bNextViewFlag names the
 * spare view, and bSlideAnim blocks new page turns until a slide ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NormalModeUI : MainUIParent
{
	//=========================================================
	const int	PAGE_MAP_NUM = 7;

	//============================================
	//		단계를 구하는 공식
	//		
	//		스테이지 Index / (ResDroiyan.PageNum * 3 + 1)
	//		int	iChapterIndex =  iMapIndex / PAGE_MAP_NUM / 3;
	//============================================
	public static int CurrentSelectedMap;

	/// <summary>
	/// Number of chapters, read once in Awake; it bounds paging and the map index clamp in OpenUI.
	/// </summary>
	int					ChapterCount;
	/// <summary>
	/// Zero-based chapter on screen, or the one being slid in once a page turn has started.
	/// </summary>
	int					CurrentChapter;

	/// <summary>
	/// Chapter holding the map chosen in OpenUI; the MyPos marker is shown when paging back to this
	/// chapter and hidden when leaving it.
	/// </summary>
	int					MyChapterIndex;

	/// <summary>
	/// Set at the end of Awake so OpenUI does nothing before the child references exist.
	/// </summary>
	bool				bInitUI = false;

	Transform			TrViewParent;
	UIPanel				PnTitle;
	UILabel				LbChapterTitle;
	UILabel				LbChapterDesc;

	/// <summary>
	/// Two pages alternate: one sits on screen at x 0 while the other is parked at x 800, ready to
	/// take the next chapter.
	/// </summary>
	UIChapterInfo[]		View = new UIChapterInfo[2];
	UIPanel[]			PnView = new UIPanel[2];

	/// <summary>
	/// An int, 0 or 1, indexing View and PnView: the view that is off screen and will be filled on
	/// the next page turn.
	/// </summary>
	int					bNextViewFlag;
	/// <summary>
	/// True while a slide coroutine runs; both click handlers return early until it is cleared.
	/// </summary>
	bool				bSlideAnim;

	/// <summary>
	/// Marker passed to SetMyPos for the opened map.
	/// </summary>
	GameObject			MyPos;
	GameObject			BtRight;
	GameObject			BtLeft;
	
	UILabel				LBDroiayanAttack;

	// 구름U가 주변 돌아다니는 연출을 하기 위함.
	UIRandObjectMove	RandObjectMoveComp;
	//================================================================================
	// Buff icons
	private GameObject[] BuffIcons = new GameObject[3];
	//================================================================================

	//=========================================================
	void Awake()
	{

#region Action List Related

		// Every lookup below uses a fixed child path; a missing child makes FindChild return null
		// and the following member access throws.
		TrViewParent = transform.FindChild("Anchor_Center/PnActList");

		//================================================================================
		// My Pos
		MyPos = TrViewParent.FindChild("MyPos").gameObject;

		// Buff Icon
		BuffIcons[0] = TrViewParent.FindChild("BuffIcon00").gameObject;
		BuffIcons[1] = TrViewParent.FindChild("BuffIcon01").gameObject;
		BuffIcons[2] = TrViewParent.FindChild("BuffIcon02").gameObject;
		//================================================================================

		View[0] = TrViewParent.FindChild("UINormalMapInfo01").GetComponent<UIChapterInfo>();
		// Each view is initialised once here, before InitPageInfo or a slide calls SetMapInfo on
		// it.
		View[0].InitUI();
		View[1] = TrViewParent.FindChild("UINormalMapInfo02").GetComponent<UIChapterInfo>();
		View[1].InitUI();

		PnView[0] = View[0].GetComponent<UIPanel>();
		PnView[1] = View[1].GetComponent<UIPanel>();

		//우측 단계이동버튼
		BtRight = transform.FindChild("Anchor_Right/Panel/BtRight").gameObject;
		//좌측 단계이동버튼
		BtLeft = transform.FindChild("Anchor_Left/Panel/BtLeft").gameObject;

		//단계명을 표시하는 판넬
		PnTitle = transform.FindChild("Anchor_Top/Panel").GetComponent<UIPanel>();
		LbChapterTitle = PnTitle.transform.FindChild("ModeTitle/LbChapterName").GetComponent<UILabel>();
		LbChapterDesc = PnTitle.transform.FindChild("ModeTitle/LbChapterDesc").GetComponent<UILabel>();

		// Read only here, so the count stays fixed for the object's lifetime.
		ChapterCount = ResouceManager.instance.GetChapterCount();

#endregion Action List Related		

		//=========================================================
		// Droiyan Attack Button
		{
			// When time attack content is not open, the whole bottom-right anchor is hidden
			// instead of labelling its button.
			if (Utility.GameContens.IsOpenedContents(Utility.GameContens.EContensType.EC_TimeAttack))
			{
				Transform trLable =	gameObject.transform.FindChild("Anchor_BottomRight/Panel/BT_DroiayanAttack/Label");
				// Only this lookup is null-checked; a missing label leaves LBDroiayanAttack null
				// and the button unlabelled.
				if (null != trLable)
				{
					LBDroiayanAttack = trLable.gameObject.GetComponent<UILabel>();
					LBDroiayanAttack.text = Localization.Get("UITopInfoDroiyanAttack");
				}
			}
			else
			{
				gameObject.transform.FindChild("Anchor_BottomRight").gameObject.SetActive(false);
			}
		}
		//=========================================================

		// 구름U가 주변 돌아다니는 연출을 하기 위함.
		RandObjectMoveComp = transform.FindChild("Anchor_Center/PnCloud/UIRandObject").GetComponent<UIRandObjectMove>();

		//===============================================
		bInitUI = true;
	}

	//================================================================================
	void OnEnable()
	{
	}
	//================================================================================

	public void OpenUI()
	{
		// Returns silently if called before Awake has run.
		if(bInitUI == false)
			return;

		//============================================
		// 광고에 대한 액션 요청
		Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();
		//============================================

		if (Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.bAutoOpen == true)
		{
			// Opens the party and friend popup again when that popup is flagged to open
			// automatically.
			Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.OpenPopupWindow(-1, null);
		}

#region Show Map Index (Retry & Last Played)

		// Without a usable web client the page opens at map 1.
		bool bRetryMode = false;
		int MapIndex = 1;

		//====================================================
		if(Singleton<WebClientController>.instance.IsUsable)
		{
			//서버에계정정보가 있는경우
			int LastPlayedMapIndex = Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap;

			// Priority: a retry index from the lobby first, then CurrentSelectedMap, then the
			// account's StoryModeCurrentMap.
			if (MainLobbyController.iRetryMapIndex == 0)
			{
				if(NormalModeUI.CurrentSelectedMap != 0)
				{
					MapIndex = NormalModeUI.CurrentSelectedMap;
					bRetryMode = true;
				}
				else
				{

					MapIndex = LastPlayedMapIndex;
				}

				// Cleared after use, so a later open without a new selection falls back to the
				// last played map; the retry branch leaves it unchanged.
				NormalModeUI.CurrentSelectedMap = 0;

			}
			else
			{
				MapIndex = MainLobbyController.iRetryMapIndex;
				bRetryMode = true;
			}
		}
		//====================================================


		//스테이지 최대치이면 최대한의 스테이지로 표시
		MapIndex = Math.Min(MapIndex, ( ((ChapterCount * PAGE_MAP_NUM) * 3) ));


#endregion Show Map Index (Retry & Last Played)


		// MapIndex was capped just above at ChapterCount * 7 * 3, e.g. 10 chapters caps it at 210.
		CurrentChapter = Utility.Game.GetChapterIndex(MapIndex);





		// The chapter is clamped to 0 through ChapterCount, inclusive.
		CurrentChapter = Math.Max(0, CurrentChapter);
		CurrentChapter = Math.Min(ChapterCount, CurrentChapter);
		// Remembers the home chapter so the slides can show or hide MyPos.
		MyChapterIndex = CurrentChapter;

		// Lays out the chosen chapter without animation.
		InitPageInfo(MapIndex);
		
	}

	public override void OnCloseUI()
	{
		// 구름U가 주변 돌아다니는 연출을 하기 위함.
		// 초기화 한번 해준다.
		if( RandObjectMoveComp != null)
		{
			RandObjectMoveComp.Clear();
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills view 0 with CurrentChapter at x 0, parks view 1 at x 800, and shows or hides each
	/// arrow for the chapter's position.
	/// </summary>
	private void InitPageInfo(int MapIndex)
	{
		//화면을 돌리면서 렌더 가능 페이지는 0 번지부터 1번지 2 번지 순으로 돌리며 가장 마지막에 만져진 화면을 0번지
		//다음 화면은 그 다음으로 처리해버리자
		bNextViewFlag = 0;

		// If no chapter resource is found, the title and description keep their previous text.
		ResChapter chapt = ResouceManager.instance.GetResChapter(CurrentChapter);
		if (chapt != null)
		{
			LbChapterTitle.text = chapt.strTitle;
			LbChapterDesc.text = chapt.strDesc;
		}

		//============================
		View[bNextViewFlag].SetMapInfo(CurrentChapter, TrViewParent.transform.localScale.y);
		View[bNextViewFlag].SetMyPos(MyPos, MapIndex);
		View[bNextViewFlag].SetBuffIcon(BuffIcons);

		PnView[bNextViewFlag].cachedTransform.localPosition = Vector3.zero;


		// Flips to 1, so the next page turn fills the parked view.
		bNextViewFlag = (bNextViewFlag + 1) % 2;

		Vector3 vPos = Vector3.zero;
		vPos.x += 800;
		PnView[bNextViewFlag].cachedTransform.localPosition = vPos;

		// The right arrow is hidden once CurrentChapter reaches ChapterCount - 1; e.g. with 5
		// chapters, chapter 4 hides it.
		if (ChapterCount <= (CurrentChapter + 1))		//마지막 단계 도달 할 시 우측 이동 버튼 제거
		{
			if (BtRight.activeSelf == true)
				BtRight.SetActive(false);
		}
		else
		{
			if (BtRight.activeSelf == false)
				BtRight.SetActive(true);
		}

		// The left arrow is hidden on chapter 0 or below.
		if (CurrentChapter <= 0)						//첫번째 단계일 경우 좌측 이동 버튼 제거
		{
			if (BtLeft.activeSelf == true)
				BtLeft.SetActive(false);
		}
		else
		{
			if (BtLeft.activeSelf == false)
				BtLeft.SetActive(true);
		}
	}

	/// <summary>
	/// Ignored while sliding or on the last chapter. Moving right always leaves a chapter to the
	/// left, so the left arrow is shown; the right arrow is hidden if the new chapter is the last
	/// one.
	/// </summary>
	public void OnClickRight()
	{
		if (bSlideAnim)
			return;

		if (ChapterCount <= (CurrentChapter + 1))
			return;

		if (BtLeft.activeSelf == false)
			BtLeft.SetActive(true);

		CurrentChapter++;
		
		if(ChapterCount <= (CurrentChapter + 1))
		{
			if (BtRight.activeSelf == true)
				BtRight.SetActive(false);
		}

		//================================================
		for (int i = 0; i < 3; ++i)
		{
			// Buff icons are hidden for the slide; the coroutine passes them to the incoming view
			// through SetBuffIcon.
			BuffIcons[i].SetActive(false);
		}
		//================================================

		bSlideAnim = true;

		// bSlideAnim was set first, so a second click made before the coroutine ends is ignored.
		StartCoroutine(AnimateUpdatePageInfoRight());
	}

	/// <summary>
	/// Mirror of OnClickRight: ignored while sliding or on chapter 0, shows the right arrow, and
	/// hides the left arrow when chapter 0 is reached.
	/// </summary>
	public void OnClickLeft()
	{
		if(bSlideAnim)
			return;

		if ((CurrentChapter) <= 0)
			return;

		if(BtRight.activeSelf == false)
			BtRight.SetActive(true);

		CurrentChapter--;
		if(CurrentChapter <= 0)
		{
			if (BtLeft.activeSelf == true)
				BtLeft.SetActive(false);
		}


		//================================================
		for (int i = 0; i < 3; ++i)
		{
			BuffIcons[i].SetActive(false);
		}
		//================================================

		bSlideAnim = true;


		StartCoroutine(AnimateUpdatePageInfoLeft());
	}

	/// <summary>
	/// Slides the spare view in from x -800 while the shown view moves right by the same step. The
	/// step starts at 0.01 and doubles before each move until it reaches 163.84, so the total after
	/// 14 steps is 327.66 and the pages arrive on step 17. That is about 0.48 s at 0.03 s per wait.
	/// </summary>
	IEnumerator AnimateUpdatePageInfoLeft()
	{
		// NextViewIdx is the spare view to fill. The flag then flips to the outgoing view, which
		// becomes the spare once the slide ends.
		int NextViewIdx = bNextViewFlag;
		bNextViewFlag = (bNextViewFlag + 1) % 2;
		int OldViewIdx = bNextViewFlag;

		float fDelta = 0.01f;

		float fOldViewPosX = 0;
		float fNextViewPosX = -800;

		Vector3 tmpNextViewPos = Vector3.zero;
		Vector3 tmpOldViewPos = Vector3.zero;

		tmpNextViewPos.x = fNextViewPosX;
		tmpOldViewPos.x = fOldViewPosX;

		// The chapter resource is fetched now, but the labels change only when the slide finishes.
		ResChapter chapt = ResouceManager.instance.GetResChapter(CurrentChapter);
		
		View[NextViewIdx].SetMapInfo(CurrentChapter, TrViewParent.transform.localScale.y);

		//================================================================================
		View[NextViewIdx].SetBuffIcon(BuffIcons);
		//================================================================================

		if (CurrentChapter == MyChapterIndex)
		{
			// Shown before the slide when returning to the home chapter; when leaving it, the
			// marker is hidden only after the slide ends.
			MyPos.SetActive(true);
		}

		// Places the incoming page at its start, left of the screen.
		PnView[NextViewIdx].cachedTransform.localPosition = tmpNextViewPos;

		while(true)
		{
			// Doubling stops once the step's size reaches 150 or more, which caps it at 163.84.
			if(Mathf.Abs(fDelta) < 150.0f)
			{
				fDelta = fDelta + fDelta;
			}

			fNextViewPosX = fNextViewPosX + fDelta;
			tmpNextViewPos.x = fNextViewPosX;

			fOldViewPosX = fOldViewPosX + fDelta;
			tmpOldViewPos.x = fOldViewPosX;

			// The last step overshoots past 0, so the incoming page is snapped to 0 and the
			// outgoing one is parked at +800. Each slide places the spare view at its own start
			// position first, so parking on the right side serves both directions.
			if(tmpNextViewPos.x >= 0)
			{
				PnView[NextViewIdx].cachedTransform.localPosition = Vector3.zero;
				tmpOldViewPos.x = 800;
				PnView[OldViewIdx].cachedTransform.localPosition = tmpOldViewPos;

				if (CurrentChapter != MyChapterIndex)
				{
					if (MyPos.activeSelf == true)
					{
						MyPos.SetActive(false);
					}
				}

				if (chapt != null)
				{
					LbChapterTitle.text = chapt.strTitle;
					LbChapterDesc.text = chapt.strDesc;
				}

				// Cleared last, so the next click is accepted only after labels and marker are
				// updated.
				bSlideAnim = false;
				yield break;
			}

			PnView[NextViewIdx].cachedTransform.localPosition = tmpNextViewPos;
			PnView[OldViewIdx].cachedTransform.localPosition = tmpOldViewPos;

			// About 0.03 s between steps.
			yield return new WaitForSeconds(0.03f);
		}

	}

	/// <summary>
	/// Mirror of the left slide: the spare view starts at +800 and the step runs negative (starting
	/// at -0.01, doubling), so the pages move left until the incoming one reaches 0 or below.
	/// </summary>
	IEnumerator AnimateUpdatePageInfoRight()
	{
		int NextViewIdx = bNextViewFlag;
		bNextViewFlag = (bNextViewFlag + 1) % 2;
		int OldViewIdx = bNextViewFlag;

		float fDelta = -0.01f;

		float fOldViewPosX = 0;
		float fNextViewPosX = 800;

		Vector3 tmpNextViewPos = Vector3.zero;
		Vector3 tmpOldViewPos = Vector3.zero;

		tmpNextViewPos.x = fNextViewPosX;
		tmpOldViewPos.x = fOldViewPosX;

		ResChapter chapt = ResouceManager.instance.GetResChapter(CurrentChapter);
		
		View[NextViewIdx].SetMapInfo(CurrentChapter, TrViewParent.transform.localScale.y);

		//================================================================================
		View[NextViewIdx].SetBuffIcon(BuffIcons);
		//================================================================================

		if (CurrentChapter == MyChapterIndex)
		{
			MyPos.SetActive(true);
		}

		PnView[NextViewIdx].cachedTransform.localPosition = tmpNextViewPos;


		while(true)
		{
			if(Mathf.Abs(fDelta) < 150.0f)
			{
				fDelta = fDelta + fDelta;
			}

			fNextViewPosX = fNextViewPosX + fDelta;
			tmpNextViewPos.x = fNextViewPosX;

			fOldViewPosX = fOldViewPosX + fDelta;
			tmpOldViewPos.x = fOldViewPosX;

			// Snaps the overshoot to 0; the outgoing view is parked at +800 as in the left slide.
			if(tmpNextViewPos.x <= 0)
			{
				PnView[NextViewIdx].cachedTransform.localPosition = Vector3.zero;
				tmpOldViewPos.x = 800;
				PnView[OldViewIdx].cachedTransform.localPosition = tmpOldViewPos;
				if (chapt != null)
				{
					LbChapterTitle.text = chapt.strTitle;
					LbChapterDesc.text = chapt.strDesc;
				}

				if (CurrentChapter != MyChapterIndex)
				{
					if (MyPos.activeSelf == true)
					{
						MyPos.SetActive(false);
					}
				}

				bSlideAnim = false;
				yield break;
			}

			PnView[NextViewIdx].cachedTransform.localPosition = tmpNextViewPos;
			PnView[OldViewIdx].cachedTransform.localPosition = tmpOldViewPos;

			yield return new WaitForSeconds(0.03f);
		}

	}

	// Callback - Chapter Info
	public void OnClickMap()
	{
		int iMapIndex = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
	}

	public void OnClickDominionInfo()
	{
		Singleton_PrefabUI<PopupMessageBox_DominionBuff>.instance.OpenMessageBox();
	}
}
