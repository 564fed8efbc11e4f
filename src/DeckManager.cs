/*
 * Drives the hero deck screen: a table of hero item buttons that mirrors the account's heroes,
 * four formation slots for the chosen party tab, and the flows for picking a shared hero, selling
 * a hero, and joining, swapping or leaving parties. Start caches every UI reference and must
 * finish before OpenUI does anything. Init then runs Reset to match the number of item objects to
 * the hero count, and SortHeroes to bind the sorted heroes to those items. A small state machine
 * in ChangeState shows or hides arrows on the slots or on the hero list. Server requests go
 * through WebClientController protocols; when no protocol object is returned, the account data is
 * changed locally and the same callback is called directly with error code 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// OnCloseUI overrides the MainUIParent hook; the other public methods are reached from button
/// messages, the hero window and the lobby.
/// </summary>
public class DeckManager : MainUIParent
{
	//.........................................................................
	// 일반 멤버 변수.
	//.........................................................................
	public enum State
	{
		None,
		/// <summary>
		/// WaitForSelectFormation means the hero shown in the hero window is waiting for a slot
		/// click. OpenHeroWindow means the detail window is open. WaitForSelectSharedHero means the
		/// next hero click offers that hero as the shared hero.
		/// </summary>
		WaitForSelectFormation, OpenHeroWindow, WaitForSelectSharedHero,
	}
	/// <summary>
	/// After initialization only ChangeState writes this, so arrow visibility stays in step with
	/// it. OnCloseUI keeps the OpenHeroWindow value so that the next Init can reopen the window.
	/// </summary>
	private State						state = State.None;

	/// <summary>
	/// Tab index 0..3, set only by SelectedPartyTab; index 3 is the arena tab. The join, swap and
	/// leave requests all target this deck.
	/// </summary>
	private int							SelectedDeckIndex = 0;
	/// <summary>
	/// Stays false until the end of Start, so an OpenUI call made before the references are cached
	/// does nothing.
	/// </summary>
	private bool						bIsStarted = false;

	// 해당 부모 클래스는 생성한 자식 HeroItem 객체를 파괴하지 않고 관리한다.
	private List<GameObject>			ListHeroes = new List<GameObject>();	// 캐싱을 위해 순서 고정시켜둔다.
	/// <summary>
	/// The HeroItem last clicked or picked from a slot; CloseHeroWindow refreshes it.
	/// </summary>
	private HeroItem					SelectedUIHeroInfo = null;				// 선택된 아이템
	/// <summary>
	/// Matched by UID in SortHeroes to restore the highlight after a re-sort, and by UID in Init to
	/// reopen the hero window.
	/// </summary>
	private HeroInfo					SelectedHeroInfo = null;				// 선택된 영웅

	public int selectedDeckIndex
	{
		get{ return SelectedDeckIndex; }
	}

	/// <summary>
	/// Outside code can set the selection here before Init runs, which decides which hero's window
	/// Init reopens.
	/// </summary>
	public HeroInfo selectedHeroInfo
	{
		set{ SelectedHeroInfo = value; }
		get{ return SelectedHeroInfo; }
	}
	
	// UI
	private GameObject					HeroList_Root = null;
	private GameObject					Party_Root = null;

	/// <summary>
	/// Holds the hero item buttons; its first child, when present, is the shop signpost, which
	/// Reset leaves out of its count.
	/// </summary>
	private GameObject					HeroTable = null;

	UILabel								Label_HeroCount = null;
	UIStickerManager					StickerMng = null;

	/// <summary>
	/// Adds or removes the deck/shared badge on each item; SortHeroes calls Push or Pop for every
	/// item on each sort.
	/// </summary>
	HeroItemStickerPool 				StickerPool	= new HeroItemStickerPool();

	/// <summary>
	/// Fixed slots 0..3 that match OnClick_Formation1..4 and the slot indices used in deck
	/// requests.
	/// </summary>
	private GameObject[]				FormationsButtons = new GameObject[4];
	/// <summary>
	/// Tabs 0..2 are parties and tab 3 is the arena; Start hides some of them by account level.
	/// </summary>
	private UIButton[]					PartyTabs = new UIButton[4];

	GameObject							BtArenaUI = null;

	GameObject							GotoShopButton = null;

	/// <summary>
	/// This and the tween below are only looked up when the inventory-expansion content is open;
	/// otherwise they stay null.
	/// </summary>
	UISprite							SpHeroInvenExpand = null;
	TweenColor							twHeroInvenExpandAlarm = null;
	GameObject							GmHeroInvenExpandEffect;

	/// <summary>
	/// One synergy effect per formation slot, toggled in UpdatePartyDeckUI.
	/// </summary>
	private GameObject[]				HeroDeckEffect = new GameObject[4];

	Vector3								vNewStickerPos = new Vector3( 29.0f, 44.0f, 0.0f );

	/// <summary>
	/// Set while a join or tutorial-step request is pending; SelectedFormation ignores slot clicks
	/// until a callback clears it.
	/// </summary>
	bool								bBlockButton = false;

	//.........................................................................
	// 일반 멤버 함수.
	//.........................................................................
	void Start()
	{
		// The pool gets this screen's object before any item is bound, because SortHeroes pushes
		// and pops badges on each sort.
		StickerPool.Init( gameObject );

		StickerMng = GameObject.Find( "UIStickerManager" ).GetComponent<UIStickerManager>();

		HeroList_Root		= gameObject.transform.FindChild("Anchor_Center/Panel_DeckMgrUI/Panel_HeroList").gameObject;
		Party_Root			= gameObject.transform.FindChild("Anchor_Center/Panel_DeckMgrUI/Panel_PartyFormation").gameObject;

		// At or below this content version the arena management button is hidden.
		if( Launch.LaunchConfig.ContentVersion <= 1.0999f ) Party_Root.transform.FindChild( "BtArenaHeroMng" ).gameObject.SetActive( false );

		HeroTable			= HeroList_Root.transform.FindChild("Panel_HeroTable/HeroTable").gameObject;

		// The first child is kept as the shop button; OpenUI shows or hides it, and
		// CheckFreeShopCool reads its free-pick label.
		if( HeroTable.transform.childCount > 0 )	GotoShopButton		= HeroTable.transform.GetChild( 0 ).gameObject;

		Label_HeroCount		= HeroList_Root.transform.FindChild("Label_HeroCount").gameObject.GetComponent<UILabel>();
		BtArenaUI			= Party_Root.transform.FindChild("BtArenaHeroMng").gameObject;

		// Slot objects are found by fixed hierarchy paths, so renaming them in the prefab breaks
		// these lookups.
		FormationsButtons[0]= Party_Root.transform.FindChild("Formation/Panel/Formation_1").gameObject;
		FormationsButtons[1]= Party_Root.transform.FindChild("Formation/Panel/Formation_2").gameObject;
		FormationsButtons[2]= Party_Root.transform.FindChild("Formation/Panel/Formation_3").gameObject;
		FormationsButtons[3]= Party_Root.transform.FindChild("Formation/Panel/Formation_4").gameObject;

		HeroDeckEffect[0] = FormationsButtons[0].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
		HeroDeckEffect[1] = FormationsButtons[1].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
		HeroDeckEffect[2] = FormationsButtons[2].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
		HeroDeckEffect[3] = FormationsButtons[3].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;

		PartyTabs[0]		= Party_Root.transform.FindChild("PartyTabs/Button_Party1").GetComponent<UIButton>();
		PartyTabs[1]		= Party_Root.transform.FindChild("PartyTabs/Button_Party2").GetComponent<UIButton>();
		PartyTabs[2]		= Party_Root.transform.FindChild("PartyTabs/Button_Party3").GetComponent<UIButton>();
		PartyTabs[3]		= Party_Root.transform.FindChild("PartyTabs/Button_Arena").GetComponent<UIButton>();

		// Fetched whatever the content state is, so it can be hidden right away when expansion is
		// closed.
		GmHeroInvenExpandEffect = HeroList_Root.transform.FindChild( "EffectObject" ).gameObject;
		// 인벤토리 확장 컨텐츠.
		if( false == Utility.GameContens.IsOpenedContents( Utility.GameContens.EContensType.EC_ExpandInventory ) )
		{
			// When expansion is closed, the plus sprite and its effect are hidden and the tween
			// and sprite fields stay null.
			HeroList_Root.transform.FindChild( "SpHeroCountPlus" ).gameObject.SetActive( false );
			GmHeroInvenExpandEffect.SetActive( false );
		}
		else
		{
			twHeroInvenExpandAlarm	= HeroList_Root.transform.FindChild( "SpHeroCountPlus" ).gameObject.GetComponent<TweenColor>();
			SpHeroInvenExpand		= HeroList_Root.transform.FindChild( "SpHeroCountPlus" ).gameObject.GetComponent<UISprite>();
		}

		// Level is stored as a string and parsed here; int.Parse throws on text that is not a
		// number. Below 20 only tabs 0 and 1 stay; from 20 to 39 tab 2 also shows; from 40 up all
		// four show. Example: level 25 hides only the arena tab.
		int iAccountLevel = int.Parse( Singleton<AccountInfo>.instance.Account.Level );
		if	   ( iAccountLevel < 20 )
		{
			PartyTabs[2].gameObject.SetActive(false);
			PartyTabs[3].gameObject.SetActive(false);
		}
		else if( iAccountLevel < 40 ) 
		{
			PartyTabs[3].gameObject.SetActive(false);
		}
		// Set last so that OpenUI only works once every lookup above has succeeded.
		bIsStarted = true;
	}

	void OnEnable()
	{	

	}

	/// <summary>
	/// Rebuilds the whole screen on each open. The free-shop poll runs only outside the tutorial,
	/// where the shop signpost is hidden; Unity stops coroutines when the object is deactivated in
	/// OnCloseUI.
	/// </summary>
	public void OpenUI()
	{
		if(bIsStarted == true)
		{
			if(!HeroTable.activeSelf) HeroTable.SetActive(true);

			Init();

			// 튜토리얼에서는 상점간판을 가린다.
			if( PopupUI_Tutorial.IsTutorial() )
			{
				GotoShopButton.SetActive( false );
			}
			else
			{
				GotoShopButton.SetActive( true );

				StartCoroutine( CheckFreeShopCool() );
			}
		}
	}

	/// <summary>
	/// Leaving a waiting state through ChangeState hides the arrows that state showed. The
	/// OpenHeroWindow state is kept on purpose so Init can reopen that window.
	/// </summary>
	public override void OnCloseUI()
	{
		if(state == State.WaitForSelectFormation || state == State.WaitForSelectSharedHero)
			ChangeState(State.None);
		StickerMng.ClearStickerList();
		StickerMng.ClearTranscendList();

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows owned/capacity, e.g. "37/50". It uses ListHeroes.Count, so it must run after Reset.
	/// The shared builder is emptied before and after use.
	/// </summary>
	void UpdateHeroInvenCount()
	{
		//배열을 직접읽어 보유하고 있는 영웅을 출력합니다.
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat( "{0}/{1}", ListHeroes.Count, Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount );

		Label_HeroCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}

	/// <summary>
	/// Plays the alarm tween and effect when the free slots (capacity minus owned) are at or under
	/// INVEN_EXPAND_ALARM_COUNT and the added expansion has not reached the maximum. Example:
	/// capacity 50 and 47 heroes gives 3 free slots, which raises the alarm if the threshold is 3
	/// or more. Otherwise the sprite is put back to the tween's start color.
	/// </summary>
	void UpdateHeroInvenExpandAlarm()
	{
		// Rewinds first so that each call plays the tween from its start.
		twHeroInvenExpandAlarm.ResetToBeginning();

		if( ( Singleton<AccountInfo>.instance.Account.TotalHeroInvenCount - ListHeroes.Count ) <= Utility.Game.INVEN_EXPAND_ALARM_COUNT && 
			Singleton<AccountInfo>.instance.Account.MaxExpandInvenCount != Singleton<AccountInfo>.instance.Account.AddHeroInvenCount )
		{
			twHeroInvenExpandAlarm.enabled = true;
			twHeroInvenExpandAlarm.PlayForward();
			GmHeroInvenExpandEffect.SetActive( true );
		}
		else
		{
			SpHeroInvenExpand.color			= twHeroInvenExpandAlarm.from;
			twHeroInvenExpandAlarm.enabled	= false;
			GmHeroInvenExpandEffect.SetActive( false );
		}
	}

	/// <summary>
	/// Moves the new and transcend stickers back under the sticker manager before an item is
	/// destroyed, so the sticker objects survive and can be reused.
	/// </summary>
	void ReleaseSticker(Transform tr)
	{
		Transform SpNew = tr.FindChild("SpNewSticker");
		if(SpNew != null)
		{
			SpNew.gameObject.SetActive(false);
			SpNew.transform.parent = StickerMng.transform;
		}

		SpNew = tr.FindChild("TranscendSticker");
		if(SpNew != null)
		{
			SpNew.gameObject.SetActive(false);
			SpNew.transform.parent = StickerMng.transform;
		}
	}

	/// <summary>
	/// Makes the number of HeroItem children equal to GetHeroNum, then rebuilds ListHeroes in child
	/// order. Example: 11 children (shop plus 10 items) and 8 heroes gives two items to destroy.
	/// </summary>
	void Reset()
	{
		// Minus one leaves out the shop signpost child.
		int HeroTableChilds = HeroTable.transform.childCount-1;
		if(HeroTableChilds != Singleton<AccountInfo>.instance.GetHeroNum() )
		{
			if(HeroTableChilds > Singleton<AccountInfo>.instance.GetHeroNum() )
			{
				int remove  = (HeroTableChilds - Singleton<AccountInfo>.instance.GetHeroNum());
				int i = 0;
				while(remove > 0)
				{
					// The index only moves forward past children that are not items:
					// DestroyImmediate removes a child at once, so the next child slides into the
					// same index.
					Transform ChildHero = HeroTable.transform.GetChild(i);
					if(ChildHero.GetComponent<HeroItem>() == null)
					{
						i++;
						continue;	
					}
					else
					{
						ReleaseSticker(ChildHero);
						DestroyImmediate(ChildHero.gameObject);
						remove--;
					}
				}
			}
			else
			{
				for(; HeroTableChilds != Singleton<AccountInfo>.instance.GetHeroNum(); HeroTableChilds++)
				{
					// Each new button is loaded from Resources and reset to an identity local
					// transform so the UITable can lay it out, then starts deselected.
					GameObject HeroItemButton = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"),Vector3.zero, Quaternion.identity) as GameObject;
					HeroItemButton.transform.parent = HeroTable.transform;
					HeroItemButton.transform.localPosition = Vector3.zero;
					HeroItemButton.transform.localRotation = Quaternion.identity;
					HeroItemButton.transform.localScale = Vector3.one;
					HeroItemButton.SendMessage("SelectItem", false);
				}
			}
		}

		HeroTable.GetComponent<UITable>().repositionNow = true;
		// SortHeroes relies on this list having one entry per hero, in the same order as the
		// table's children.
		ListHeroes.Clear();
		for(int i = 0; i < HeroTable.transform.childCount; i++)
		{
			GameObject go = HeroTable.transform.GetChild(i).gameObject;
			if(go.GetComponent<HeroItem>() != null)
				ListHeroes.Add(HeroTable.transform.GetChild(i).gameObject);	
		}
	}
	
	/// <summary>
	/// Order: the shared hero first, then heroes that are not enchant-only, then heroes found in a
	/// deck ordered by IsExistHeroInDeck (ties broken by its two-argument overload), then higher
	/// Grade, Transcend, Level and Enchant, and last the hero name compared as a string. Example:
	/// two heroes in no deck, one grade 5 and one grade 4: the grade 5 hero sorts first.
	/// </summary>
	private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		if(h1.UID == h2.UID)		return 0;

		if( h1.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID )	return -1;
		if( h2.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID )	return 1;

		if( !h1.IsOnlyEnchant && h2.IsOnlyEnchant )	return -1;
		if( h1.IsOnlyEnchant && !h2.IsOnlyEnchant )	return 1;

		int h1Pos = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1.UID);
		int h2Pos = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2.UID);

		// A negative result means the hero is in no deck; a hero in a deck sorts before one that
		// is not.
		if( h1Pos >= 0 || h2Pos >= 0)
		{
			if( h2Pos < 0 )
				return -1;
			if( h1Pos < 0 )
				return 1;

			if( h1Pos > h2Pos )
				return 1;
			else if( h1Pos < h2Pos )
				return -1;
			else
			{
				h1Pos = Singleton<AccountInfo>.instance.IsExistHeroInDeck( h1Pos,h1.UID );
				h2Pos = Singleton<AccountInfo>.instance.IsExistHeroInDeck( h2Pos,h2.UID );
				if( h1Pos > h2Pos )
					return 1;
				else
					return -1;
			}
		}

		if(h1.Grade > h2.Grade)	return -1;
		if(h1.Grade < h2.Grade)	return 1;

		if(h1.Transcend > h2.Transcend)		return -1;
		if(h1.Transcend < h2.Transcend)		return 1;

		if(h1.Level > h2.Level)		return -1;
		if(h1.Level < h2.Level)		return 1;

		if(h1.Enchant > h2.Enchant)		return -1;
		if(h1.Enchant < h2.Enchant)		return 1;

		// Names are taken at each hero's own transcend level, so one resource can sort under
		// different names.
		ResCreature res1 = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature res2 = ResouceManager.instance.GetRes(h2.ResID);
		return(string.Compare(res1.GetHeroName( h1.Transcend ), res2.GetHeroName( h2.Transcend )));		
	}
	
	/// <summary>
	/// Copies the account's heroes, sorts them, and binds hero i to ListHeroes[i], so Reset must
	/// already have sized ListHeroes. It also rebuilds the stickers, the selection highlight and
	/// the deck/shared badges.
	/// </summary>
	private void SortHeroes()
	{
		StickerMng.ClearStickerList();
		StickerMng.ClearTranscendList();

		List<HeroInfo> Temp = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
		Temp.Sort(HeroSortDelegate);

		for(int i = 0; i < Temp.Count; i++)
		{
			HeroItem hi = ListHeroes[i].GetComponent<HeroItem>();
			hi.SetHeroInfo(Temp[i]);
			
			// The new flag is used up here, so the new sticker is shown on a single sort only.
			if(Temp[i].bIsNew)
			{
				Temp[i].bIsNew = false;
				hi.bSetNewSticker = true;
				StickerMng.SetSticker(ListHeroes[i].transform, vNewStickerPos );
			}

			if(Temp[i].Transcend > 0)
			{
				StickerMng.SetTranscend(ListHeroes[i].transform, Vector3.zero, Vector3.one, (int)Temp[i].Transcend);
			}
			
			if(SelectedHeroInfo != null && SelectedHeroInfo.UID == Temp[i].UID)
			{
				ListHeroes[i].SendMessage("SelectItem", true);
			}
			else ListHeroes[i].SendMessage("SelectItem", false);

			int nInDeckPos = Singleton<AccountInfo>.instance.IsExistHeroInDeck( Temp[i].UID );
			byte bPosInDeck = 0;
			bool bIsShared = false;

			// Heroes in no deck and not shared lose their badge. Otherwise the badge kind is 1 for
			// a deck result of 0..3 and 2 for 4 or more. Example: result 5 and not shared gives
			// Push(item, 2, false).
			if(nInDeckPos < 0 && Singleton<AccountInfo>.instance.Account.SharedHeroUID != Temp[i].UID)
			{				
				StickerPool.Pop( ListHeroes[i] );
			}
			else
			{
				if( nInDeckPos >= 0 )
				{
					if( nInDeckPos >= 4 )
						bPosInDeck = 2;
					else
						bPosInDeck = 1;
				}

				bIsShared = ( Singleton<AccountInfo>.instance.Account.SharedHeroUID == Temp[i].UID );

				StickerPool.Push( ListHeroes[i], bPosInDeck, bIsShared );
			}
		}

		Temp.Clear();
	}
	
	/// <summary>
	/// The order matters: Reset sizes the items, SortHeroes fills them, and only then are the
	/// count, the tab and the button targets set up.
	/// </summary>
	public void Init()
	{
		Reset();
		SortHeroes();

		HeroTable.GetComponent<UITable>().repositionNow = true;

		UpdateHeroInvenCount();

		if( Utility.GameContens.IsOpenedContents( Utility.GameContens.EContensType.EC_ExpandInventory ) )
			UpdateHeroInvenExpandAlarm();

		// Coming back from the hero mode screen always shows tab 0; otherwise the account's last
		// deck tab is restored.
		if(ScreenChanger.OldUIState == ScreenChanger.ECurrentUIState.ModeHero)
			SelectedPartyTab(0);
		else SelectedPartyTab(Singleton<AccountInfo>.instance.currentDeckIndex);

		// Points every button message and hero item at this object so that their clicks reach the
		// OnClick handlers here.
		UIButtonMessage[] BtMessages = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for(int i = 0; i < BtMessages.Length; i++)
		{
			BtMessages[i].target = gameObject;
		}

		HeroItem[] HeroButtons = gameObject.GetComponentsInChildren<HeroItem>();
		for(int i = 0; i < HeroButtons.Length; i++)
		{
			HeroButtons[i].target = gameObject;
		}
		
		// If the screen was closed with a hero window open, Init replays the click on that hero;
		// if the hero no longer exists (sold, for example), the state drops to None.
		if(state == State.OpenHeroWindow)
		{
			bool bIsOpenAlready = false;
			if(SelectedHeroInfo != null)
			{
				for(int i = 0; i < ListHeroes.Count; i++)
				{
					if(SelectedHeroInfo.UID == ListHeroes[i].GetComponent<HeroItem>().GetHeroInfo().UID)
					{
						OnClick_HeroItem(ListHeroes[i]);
						bIsOpenAlready = true;
						break;
					}
				}
			}
			if(bIsOpenAlready == false)
			{
				ChangeState(State.None);
			}
		}
	}
	
	#region Party System

	/// <summary>
	/// Recomputes synergy for the deck first, because GetHeroPartySynergy reads its result. Empty
	/// slots pass a null hero to the slot button.
	/// </summary>
	void UpdatePartyDeckUI(int DeckIndex)
	{
		Singleton<AccountInfo>.instance.UpdatePartySynergy( DeckIndex );

		for(int i = 0; i < FormationsButtons.Length; i ++)
		{
			HeroInfo hr = Singleton<AccountInfo>.instance.GetHero(DeckIndex, i);

			FormationsButtons[i].GetComponent<FormationButton>().SetHeroInfo(hr);

			// 파티 시너지.
			if( Singleton<AccountInfo>.instance.GetHeroPartySynergy( DeckIndex, i ) ) HeroDeckEffect[i].SetActive( true );
			else if( HeroDeckEffect[i].activeSelf ) HeroDeckEffect[i].SetActive( false );
		}
	}
	
	/// <summary>
	/// Writes the index both to the account and to the local field, and skips tabs hidden by level
	/// when changing sprites.
	/// </summary>
	void SelectedPartyTab (int Index)
	{
		Singleton<AccountInfo>.instance.currentDeckIndex = Index;
		SelectedDeckIndex = Index;

		UpdatePartyDeckUI(Index);

		for(int i = 0; i < PartyTabs.Length; i ++)
		{
			if(!PartyTabs[i].gameObject.activeSelf) continue;
			
			if(i == Index)
				PartyTabs[i].normalSprite = "HeroTabOn";
			else
				PartyTabs[i].normalSprite = "HeroTabOff";
		}

		// While placing a hero, the arrows are recomputed, because the same-group rule depends on
		// the deck now shown.
		if(state == State.WaitForSelectFormation)
			ShowArrow(true);
	}

	public void OnClick_Party1()
	{
		SelectedPartyTab(0);
	}
	
	public void OnClick_Party2()
	{
		SelectedPartyTab(1);
	}
	
	public void OnClick_Party3()
	{
		SelectedPartyTab(2);
	}
	
	/// <summary>
	/// The arena tab uses deck index 3.
	/// </summary>
	public void OnClick_Arena()
	{
		SelectedPartyTab(3);
	}
	/// <summary>
	/// Used for both success and failure: it re-sorts so the shared hero moves to the front with
	/// its badge, then leaves the selection state.
	/// </summary>
	private void NetworkCallback_SharedHero(int iErrorCode)
	{
		SortHeroes();
		ChangeState(State.None);
	}
	
	
	/// <summary>
	/// Handles the Yes/No answer of the shared-hero popup. Without a protocol object the UID is set
	/// locally and the callback runs at once.
	/// </summary>
	void NotifyChangeSharedHero(bool bResult)
	{
		if(bResult == true)
		{
			WebProtocol_SharedHero_Change Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_SharedHero_Change)) as WebProtocol_SharedHero_Change;
			
			if(Protocol != null)
			{
				Protocol.heroUID = SelectedHeroInfo.UID;
				Protocol.Request(NetworkCallback_SharedHero, NetworkCallback_SharedHero);
			}
			else
			{
				Singleton<AccountInfo>.instance.Account.SharedHeroUID = SelectedHeroInfo.UID;
				NetworkCallback_SharedHero(0);
			}
		}
		else ChangeState(State.None);
	}

	// 유닛 아이템을 클릭했을 때 호출되는 함수
	public void OnClick_HeroItem(GameObject Clicked)
	{
		// Only the clicked item keeps its highlight.
		if(Clicked == null) return;
		
		// 키스톤을 숨기고 선택한 키스톤을 보이게한다.
		for(int i = 0; i < ListHeroes.Count; i++)
		{
			if(ListHeroes[i] == Clicked)
			{
				ListHeroes[i].SendMessage("SelectItem", true);
			}
			else ListHeroes[i].SendMessage("SelectItem", false);
		}
		
		HeroItem HInfo = Clicked.GetComponent<HeroItem>();
		SelectedUIHeroInfo = HInfo;
		SelectedHeroInfo = HInfo.GetHeroInfo();
		
		if(SelectedHeroInfo == null) return;
		
		// Clicking a hero removes its new sticker for good by clearing bSetNewSticker.
		Transform Sticker = HInfo.transform.FindChild("SpNewSticker");
		if(Sticker != null)
		{
			Sticker.gameObject.SetActive(false);
			Sticker.transform.parent = StickerMng.transform;
			HInfo.bSetNewSticker = false;
		}

		// In shared-hero mode enchant-only heroes are ignored. For others a Yes/No popup is shown;
		// its text shows the grade except for immortal warriors.
		if(state == State.WaitForSelectSharedHero)
		{
			if( SelectedHeroInfo.IsOnlyEnchant ) return;

			Singleton_PrefabUI<PopupMessageBox>.instance.SetConfirmName(Localization.Get("Yes"));
			Singleton_PrefabUI<PopupMessageBox>.instance.SetCancelName(Localization.Get("No"));

			string Message = string.Empty;

			if( SelectedHeroInfo.IsImmortalWarrior )
			{
				Message = string.Format( Localization.Get("NotifyShareHero1"), ResouceManager.instance.GetRes(SelectedHeroInfo.ResID).GetHeroName( SelectedHeroInfo.Transcend ) );
			}
			else
			{
				Message = string.Format( Localization.Get("NotifyShareHero"), (int)SelectedHeroInfo.Grade, ResouceManager.instance.GetRes(SelectedHeroInfo.ResID).GetHeroName( SelectedHeroInfo.Transcend ) );
			}
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Message, NotifyChangeSharedHero, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		
		// Enchant-only heroes go straight to the sell flow, and all other heroes open the detail
		// window.
		if( SelectedHeroInfo.IsOnlyEnchant )
		{
			OpenSellWindow();
		}
		else
		{
			OpenHeroWindow( SelectedHeroInfo );

			if( PopupUI_Tutorial.IsTutorial() == true )
			{
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
		}
	}
	
	private bool CheckHeroInDeckOrShared(string msgInDeck, string msgShared)
	{
		if(Singleton<AccountInfo>.instance.IsExistHeroInDeck(SelectedHeroInfo.UID) >= 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msgInDeck);
			return true;
		}
		
		if(Singleton<AccountInfo>.instance.Account.SharedHeroUID == SelectedHeroInfo.UID)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msgShared);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Transcend-material heroes cannot be sold and only get a notice. From grade 3 up the title
	/// becomes a warning with a color tag. Placeholders: {0} grade, {1} name, {2} price from
	/// GetHeroPrice(grade, enchant, level).
	/// </summary>
	private void OpenSellWindow()
	{
		if(SelectedHeroInfo == null)
			return;
		
		ResCreature res = ResouceManager.instance.GetRes( SelectedHeroInfo.ResID );
		if( res != null && res.CharType == ResCreature.eCharacterType.TranscendMaterial )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyOnlyTranscendHero"));
			return;
		}
		
		string Message, MessageTitle;
		//판매불가인 영웅 조건을 검사하여 해당 메시지를 출력합니다.
		if(SelectedHeroInfo.Grade < 3)
		{
			Message = Localization.Get("HeroSellUnder3Grade");
			MessageTitle = Localization.Get("HeroSell");
		}
		else
		{
			Message = Localization.Get("HeroSellAbove3Grade");
			MessageTitle = "[FF0000]" + Localization.Get("Warning");
		}
		
		int iSalPrice = ResouceManager.instance.GetHeroPrice( (int)SelectedHeroInfo.Grade, (int)SelectedHeroInfo.Enchant, (int)SelectedHeroInfo.Level );
		
		string ConfirmString;
		Message = string.Format( Message, (int)SelectedHeroInfo.Grade, ResouceManager.instance.GetRes(SelectedHeroInfo.ResID).GetHeroName( SelectedHeroInfo.Transcend ), iSalPrice );
		ConfirmString = Localization.Get("SellConfirm");
		HeroInfo[] param = new HeroInfo[1];

		param[0] = SelectedHeroInfo;
		//다시한번 한계돌파,인챈트 재료로만 쓰이는 영웅인지 추가 체크합니다.
		Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("HeroSellOnlyEnchant") + Message, 
		                                                                 ClickedMessageBox_Sell, param, 0, false, 
		                                                                 MessageTitle, ConfirmString, null,
		                                                                 TextAlignment.Left, 0, "Sound_Ui_lobby_button_click",
		                                                                 "sound_Ui_lobby_hero_sell");
		// The popup's hero is set after MessageBox is called.
		Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.selectedHeroInfo = SelectedHeroInfo;
	}
	
	/// <summary>
	/// Calls Init for a full rebuild, so Reset drops the sold hero's item and the count updates.
	/// </summary>
	private void	Ack_HeroSell(int iErrorCode)
	{
		Init();
	}

	/// <summary>
	/// Heroes with equipment are refused with a notice. Otherwise the sell request is only sent
	/// when a protocol object exists.
	/// </summary>
	private void ClickedMessageBox_Sell(bool bResult)
	{
		if(bResult == true)
		{
			if( SelectedHeroInfo.IsEquipItem() )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"));
			}
			else
			{
				WebProtocol_HeroSell Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroSell)) as WebProtocol_HeroSell;
				if(Protocol != null)
				{
					Protocol.heroUID = SelectedHeroInfo.UID;
					Protocol.Request(Ack_HeroSell, Ack_HeroSell);
				}
			}
		}
	}
	
	#region 튜토리얼 스텝 저장하기
	/// <summary>
	/// On success the tutorial moves on; on failure the first scene is reloaded. The button block
	/// is lifted in both cases.
	/// </summary>
	private void NetworkCallback_UpdateTutorialStep( int iErrorCode )
	{
		if( 0 == iErrorCode )
		{
			// 튜토리얼을 진행한다.
			if( PopupUI_Tutorial.IsTutorial() )
			{
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
		}
		else
		{
			Application.LoadLevel(0);
		}
		
		bBlockButton = false;
	}
	
	/// <summary>
	/// When RequestProtocol returns null, no request was sent and the step is treated as saved.
	/// </summary>
	private void RequestTutorialStep()
	{
		bBlockButton = true;
		
		if( null == Singleton<WebClientController>.instance.RequestProtocol( typeof( WebProtocol_TutorialUpdate ), 
		                                                                    NetworkCallback_UpdateTutorialStep, 
		                                                                    NetworkCallback_UpdateTutorialStep ) )
		{
			NetworkCallback_UpdateTutorialStep( 0 );
		}
	}
	
	#endregion 튜토리얼 스텝 저장하기

	/// <summary>
	/// Shared by join and swap, for success and failure alike. It unblocks and refreshes from
	/// account data before checking the error. In the tutorial, success at a JoinParty step saves
	/// the step, and failure reloads the first scene.
	/// </summary>
	private void Ack_JoinParty(int iErrorCode)
	{
		bBlockButton = false;
		CompletedSelectFormation();
		
		if(iErrorCode == 0)
		{			
			if( PopupUI_Tutorial.IsTutorial() )
			{
				if( ( Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.JoinParty )
				   || ( Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.JoinParty2 ) )
				{
					RequestTutorialStep();
				}
			}
		}
		else
		{
			// 튜토리얼 도중에서 호출할 경우 서버처리에 실패하면 강종유도
			if( PopupUI_Tutorial.IsTutorial() )
			{
				Application.LoadLevel(0);
			}
		}
	}

	/// <summary>
	/// For a hero already in this deck: it moves from its current slot (GetSlotInDeck) to the
	/// clicked slot. Offline, ReplaceDeckInfo is applied directly.
	/// </summary>
	private void Request_SwapParty(int DeckIndex, int SlotIndex, string HeroUID)
	{
		WebProtocol_PartySwap Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartySwap)) as WebProtocol_PartySwap;
		if( Protocol )
		{
			int OldSlotIndex = -1;
			int NewSlotIndex = -1;
			OldSlotIndex = Singleton<AccountInfo>.instance.GetSlotInDeck(DeckIndex, HeroUID);
			NewSlotIndex = SlotIndex;
			Protocol.partyIndex = DeckIndex;
			Protocol.fromSlotIndex = OldSlotIndex;
			Protocol.toSlotIndex = NewSlotIndex;
			Protocol.heroUID = HeroUID;
			Protocol.Request(Ack_JoinParty, Ack_JoinParty);
		}
		else
		{
			Singleton<AccountInfo>.instance.ReplaceDeckInfo(DeckIndex, SlotIndex, HeroUID);
			Ack_JoinParty( 0 );
		}
	}

	/// <summary>
	/// For a hero not yet in this deck; the resource id is sent together with the UID.
	/// </summary>
	private void Request_JoinParty(int DeckIndex, int SlotIndex, string HeroUID, int ResIndex)
	{	// 파티변경 통신.
		bBlockButton = true;
		WebProtocol_PartyJoin Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyJoin)) as WebProtocol_PartyJoin;
		if(Protocol)
		{
			Protocol.partyIndex = DeckIndex;
			Protocol.slotIndex = SlotIndex;
			Protocol.heroUID = HeroUID;
			Protocol.heroResIndex = ResIndex;
			Protocol.Request(Ack_JoinParty, Ack_JoinParty);
		}
		else
		{
			Singleton<AccountInfo>.instance.SetDeckInfo(DeckIndex, SlotIndex, HeroUID);
			Ack_JoinParty(0);
		}
	}
	
	/// <summary>
	/// Two modes. When not placing, clicking a filled slot selects that hero and opens its window;
	/// an empty slot does nothing. When placing, the hero shown in the window goes into slot i.
	/// </summary>
	private void SelectedFormation(int i)
	{
		if(bBlockButton)	return;

		// 영웅 상세정보 창을 열어둔 상태에서는 파티원 영웅 선택으로 영웅을 바 꾸는 기능
		if(state != State.WaitForSelectFormation)
		{
			HeroInfo hinfo = Singleton<AccountInfo>.instance.GetHero(SelectedDeckIndex, i);
			if(hinfo != null)
			{
				SelectedHeroInfo = hinfo;
				for(int j = 0; j < ListHeroes.Count; j++)
				{
					HeroItem hi = ListHeroes[j].GetComponent<HeroItem>();
					// Matched by reference, not by UID, against the HeroInfo bound to each item.
					if(SelectedHeroInfo == hi.GetHeroInfo() )
					{
						SelectedUIHeroInfo = hi;
						ListHeroes[j].SendMessage("SelectItem", true);
					}
					else ListHeroes[j].SendMessage("SelectItem", false);
				}
				OpenHeroWindow(hinfo);
			}
		
			return;
		}

		// With no hero in the window, or a click on the slot that already holds it, placing just
		// ends.
		if(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo == null)
		{
			CompletedSelectFormation();
			return;
		}
		
		HeroInfo selectedhinfo = Singleton<AccountInfo>.instance.GetHero(SelectedDeckIndex, i);
		
		if(selectedhinfo != null && Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID == selectedhinfo.UID)
		{
			CompletedSelectFormation();
			return;
		}
		
		// If another slot holds a hero of the same group, only that slot can be used. Example: the
		// group's hero sits in slot 2, so clicking slot 0 is ignored while slot 2 goes on to the
		// request.
		int SameResSlotNum = GetSameResIDInDeck(SelectedDeckIndex);
		if(SameResSlotNum >= 0 && SameResSlotNum != i)return;
		
		if(Singleton<AccountInfo>.instance.IsExistHeroInDeck(SelectedDeckIndex, Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID) >= 0)
		{
			Request_SwapParty(SelectedDeckIndex, i, Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID);
			return;
		}
		Request_JoinParty(SelectedDeckIndex, i, Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID, Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.ResID);
	}

	/// <summary>
	/// The four slot handlers map to indices 0..3.
	/// </summary>
	public void OnClick_Formation1()
	{
		SelectedFormation(0);
	}
	
	public void OnClick_Formation2()
	{
		SelectedFormation(1);
	}
	
	public void OnClick_Formation3()
	{
		SelectedFormation(2);
	}
	
	public void OnClick_Formation4()
	{
		SelectedFormation(3);
	}
	
	#endregion PartySystem

	/// <summary>
	/// Enters shared-hero mode; ChangeState shows the hero list arrows.
	/// </summary>
	public void OnClick_SharedHero()
	{
		ChangeState(State.WaitForSelectSharedHero);
	}
	
	/// <summary>
	/// Skips items with no hero and enchant-only heroes, the same ones OnClick_HeroItem refuses as
	/// shared.
	/// </summary>
	private void ShowHeroListArrow(bool bShow)
	{
		for(int i = 0; i < ListHeroes.Count; i++)
		{
			HeroInfo hinfo = ListHeroes[i].GetComponent<HeroItem>().GetHeroInfo();
			if(hinfo == null) continue;
			if(hinfo.IsOnlyEnchant) continue;
			
			ListHeroes[i].GetComponent<HeroItem>().ActiveArrow(bShow);
		}
	}

	#region HeroDetail Window

	/// <summary>
	/// The window may have changed the hero, so the clicked item is refreshed and any slot showing
	/// the same UID is rebound before the window closes.
	/// </summary>
	public void CloseHeroWindow()
	{
		if(SelectedUIHeroInfo != null)
		{
			SelectedUIHeroInfo.Refresh();

			for(int i = 0; i < FormationsButtons.Length; i++)
			{
				HeroInfo hr = FormationsButtons[i].GetComponent<FormationButton>().GetHeroInfo();
				if(hr != null && hr.UID == SelectedHeroInfo.UID)
				{
					FormationsButtons[i].GetComponent<FormationButton>().SetHeroInfo(SelectedHeroInfo);
				}
			}
		}
		
		Singleton_PrefabUI<HeroWindow>.instance.CloseWindow( true );
		
		ChangeState(State.None);
	}
	
	/// <summary>
	/// Hands this manager and the hero to the window, then marks the window as open.
	/// </summary>
	public void OpenHeroWindow(HeroInfo hInfo)
	{
		Singleton_PrefabUI<HeroWindow>.instance.OpenWindow(this, hInfo);
		ChangeState(State.OpenHeroWindow);
	}
	
	/// <summary>
	/// Closes the window first. The hero to place is read later from HeroWindow.HeroInfo, so when
	/// that is null no placing mode is entered.
	/// </summary>
	public void WaitForSelectFormation()
	{
		CloseHeroWindow();
		if(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo == null)
			return;
		
		ChangeState(State.WaitForSelectFormation);
	}
	
	private void MoveTabExistHero(string HeroUID)
	{
		if(Singleton<AccountInfo>.instance.IsExistHeroInDeck(SelectedDeckIndex, HeroUID) >= 0)
			return;
		
		for(int i = 0; i < 4; i++)
		{
			if(Singleton<AccountInfo>.instance.IsExistHeroInDeck(i, HeroUID) >= 0)
			{
				SelectedPartyTab(i);
				break;
			}
		}
	}

	/// <summary>
	/// Leaving the state hides the slot arrows; the deck and the badges are then redrawn from
	/// account data.
	/// </summary>
	public void CompletedSelectFormation()
	{
		ChangeState(State.None);
		
		UpdatePartyDeckUI(SelectedDeckIndex);
		SortHeroes();
	}
	
	/// <summary>
	/// Refreshes whatever the error code is, so the UI follows the account data either way.
	/// </summary>
	private void Ack_LeftParty(int iErrorCode)
	{
		UpdatePartyDeckUI(SelectedDeckIndex);
		SortHeroes();
	}

	private void Ack_LeftParty_All(int iErrorCode)
	{
		UpdatePartyDeckUI(SelectedDeckIndex);
		SortHeroes();
	}

	/// <summary>
	/// Removes the hero only from the selected deck; offline, RemoveHeroInDeck is applied directly.
	/// </summary>
	private void Request_LeftParty(string HeroUID)
	{
		WebProtocol_PartyLeft Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyLeft)) as WebProtocol_PartyLeft;
		if(Protocol)
		{
			Protocol.heroUID = HeroUID;
			Protocol.partyIndex = SelectedDeckIndex;
			Protocol.Request(Ack_LeftParty, Ack_LeftParty);
		}
		else
		{
			Singleton<AccountInfo>.instance.RemoveHeroInDeck(SelectedDeckIndex, HeroUID);
			Ack_LeftParty( 0 );
		}
	}

	/// <summary>
	/// Removes the hero from every deck.
	/// </summary>
	private void Request_LeftParty_All( string HeroUID )
	{
		WebProtocol_PartyLeft_All Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyLeft_All)) as WebProtocol_PartyLeft_All;
		if(Protocol)
		{
			Protocol.heroUID = HeroUID;
			Protocol.Request(Ack_LeftParty_All, Ack_LeftParty_All);
		}
		else
		{
			Singleton<AccountInfo>.instance.RemoveHeroInDeck( HeroUID );
			Ack_LeftParty_All( 0 );
		}
	}
	
	/// <summary>
	/// Single-deck removal only happens when bInAllDeck is false and the hero is in the selected
	/// deck; in every other case the hero is removed from all decks. Example: a hero only in deck 2
	/// while tab 0 is shown is removed from all decks.
	/// </summary>
	public void LeftParty(string HeroUID, bool bInAllDeck = false)
	{
		CloseHeroWindow();

		bool bInjajaDeck = false;
		if( false == bInAllDeck )	bInjajaDeck = ( Singleton<AccountInfo>.instance.IsExistHeroInDeck( SelectedDeckIndex, HeroUID ) >= 0 );

		if( bInjajaDeck )
			Request_LeftParty( HeroUID );
		else
			Request_LeftParty_All( HeroUID );
	}
	
	/// <summary>
	/// Returns the first slot whose hero shares the window hero's GroudID but has a different UID,
	/// or -1. It also returns -1 when the window has no hero. Slots with a missing resource are
	/// skipped.
	/// </summary>
	private int GetSameResIDInDeck(int iDeckIndex)
	{
		if(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo == null)
			return -1;
		
		DeckInfo DInfo = Singleton<AccountInfo>.instance.GetDeckInfo(iDeckIndex);
		
		for(int i = 0; i < DInfo.Length; i++)
		{
			HeroInfo hinfo = Singleton<AccountInfo>.instance.GetHero(iDeckIndex, i);
			
			if(hinfo == null) continue;
			
			ResCreature HeroRes1;
			ResCreature HeroRes2;
			
			HeroRes1 = ResouceManager.instance.GetRes(hinfo.ResID);
			
			HeroRes2 = ResouceManager.instance.GetRes(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.ResID);
			
			if(HeroRes1 == null || HeroRes2 == null)
				continue;
			
			if(HeroRes1.GroudID == HeroRes2.GroudID && hinfo.UID != Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID)
			{
				return i;
			}
		}
		return -1;
	}

	#endregion HeroDetail Window
	
	/// <summary>
	/// With b true, the slot holding the window hero shows a select mark and no arrow. If a
	/// same-group slot exists, every other slot shows neither. The remaining slots get arrows. With
	/// b false, all marks and arrows are cleared. Example: SameNum 1 leaves an arrow only on slot
	/// 1.
	/// </summary>
	void ShowArrow(bool b)
	{
		int SameNum = GetSameResIDInDeck(SelectedDeckIndex);
		for(int i = 0; i < 4; i++)
		{
			if(b)//if open, shuold not showing selected unit arrow..
			{
				HeroInfo hinfo = Singleton<AccountInfo>.instance.GetHero(SelectedDeckIndex, i);
				if(hinfo != null && Singleton_PrefabUI<HeroWindow>.instance.HeroInfo != null
				   && hinfo.UID == Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID)
				{
					FormationsButtons[i].GetComponent<FormationButton>().SetActiveArrow(false);
					FormationsButtons[i].GetComponent<FormationButton>().SetActiveSelect(true);
					continue;
				}
				
				if(SameNum >= 0 && SameNum != i)
				{
					FormationsButtons[i].GetComponent<FormationButton>().SetActiveArrow(false);
					FormationsButtons[i].GetComponent<FormationButton>().SetActiveSelect(false);
					continue;
				}
			}
			FormationsButtons[i].GetComponent<FormationButton>().SetActiveSelect(false);
			FormationsButtons[i].GetComponent<FormationButton>().SetActiveArrow(b);
		}
	}
	
	/// <summary>
	/// Returns early for the same state, so the entry actions, including the tutorial step, run
	/// once per change. Because the states differ, at most one of each show/hide pair applies.
	/// </summary>
	private void ChangeState(State InState)
	{
		if(InState == state) return;
		
		//기존 상태를 종료합니다.
		if(InState == State.WaitForSelectFormation)
		{
			ShowArrow(true);

			if( PopupUI_Tutorial.IsTutorial() )
			{
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
		}
		if(state == State.WaitForSelectFormation)
			ShowArrow(false);
		
		if(InState == State.WaitForSelectSharedHero)
			ShowHeroListArrow(true);
		if(state == State.WaitForSelectSharedHero)
			ShowHeroListArrow(false);
		
		state = InState;
	}

	/// <summary>
	/// Does nothing if the shop is already on top of the screen stack. Otherwise it presets the
	/// sibling ShopUI to its first tab before the lobby switches screens.
	/// </summary>
	public void MoveShopUI()
	{
		if( ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop ) return;

		transform.parent.FindChild("ShopUI").GetComponent<ShopUI>().SetInitTabNum( 0, 0.0f );

		GameObject _LobbyControllerGo = GameObject.Find ("MainLobbyController") as GameObject;
		_LobbyControllerGo.SendMessage("OnClickShopUI");
	}

	/// <summary>
	/// Without a protocol object nothing happens.
	/// </summary>
	public void OnClickArenaDeckMng()
	{
		WebProtocol_ArenaEnter ReqArenaEnter = Singleton<WebClientController>.instance.GetProtocol(typeof( WebProtocol_ArenaEnter )) as WebProtocol_ArenaEnter;
		if( null != ReqArenaEnter )
		{
			ReqArenaEnter.Request( AckEnterArenaMode, AckEnterArenaMode );
		}
	}
	
	/// <summary>
	/// The arena squad screen opens only on success.
	/// </summary>
	private void AckEnterArenaMode(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			GameObject LobbyController = GameObject.Find ("MainLobbyController") as GameObject;
			LobbyController.SendMessage("OnClick_ArenaSquadMngUI");
		}
	}

	/// <summary>
	/// Blocked during the tutorial.
	/// </summary>
	private void OnClickHeroInvenPlus()
	{
		if( PopupUI_Tutorial.IsTutorial() )	return;

		Singleton_PrefabUI<PopupMessageBox_InvenExpand>.instance.MessageBox( PopupMessageBox_InvenExpand.EInvenBoxType.HeroInven, MessageBoxInvenExpand );
	}

	/// <summary>
	/// Refreshes only when the popup returns true.
	/// </summary>
	private void MessageBoxInvenExpand( bool bResult )
	{
		if( bResult )
		{
			UpdateHeroInvenCount();
			UpdateHeroInvenExpandAlarm();
		}
	}

	/// <summary>
	/// Collects once the free-time entries of coin-type shops, then every 5 seconds shows the
	/// free-pick label if any of them can be used now. It loops until the coroutine is stopped, for
	/// example when the object is deactivated.
	/// </summary>
	private IEnumerator CheckFreeShopCool()
	{
		List<ResShop> ListShop = new List<ResShop>();
		foreach( KeyValuePair<int, ResShop> shop in ResouceManager.instance.GetResShopDic() )
		{
			if( (int)ResShop.eBuyType.Coin == (int)shop.Value.BuyType && 0 < shop.Value.FreeTimeIndex )
			{
				ResShop FreeRes = ResouceManager.instance.GetResShop( shop.Value.FreeTimeIndex );
				
				ListShop.Add( FreeRes );
			}
		}

		GameObject LbFreePick = GotoShopButton.transform.FindChild( "LbFreePick" ).gameObject;

		while( true )
		{
			bool bActive = false;

			int List_i = 0;
			while( List_i < ListShop.Count )
			{
				if( Singleton<AccountInfo>.instance.CheckCanUseFreeShop( ListShop[List_i] ) )
				{
					bActive = true;
					break;
				}
				List_i++;
			}

			if( bActive )
			{
				if( false == LbFreePick.activeSelf ) LbFreePick.SetActive( true );
			}
			else
			{
				if( LbFreePick.activeSelf ) LbFreePick.SetActive( false );
			}
			yield return new WaitForSeconds( 5.0f );
		}
	}

}
