/*
 * Drives the tower-mode floor picker, a window showing five floor slots centred on a selected
 * floor, for either the heaven or the hell tower. Init builds the window once under the UI camera,
 * wires each slot and hides it. OpenPopupWindow then reads the player's cleared floor for the
 * chosen mode and centres the view one floor above it. Every click handler re-centres through
 * UpdateTowerLayerItemUI, which refills all five slots from one selected floor and locks those
 * past the next unplayed one. Enter checks the remaining attempts before closing via
 * CloseWindow(true), and GetSelectLayer reports the centred floor.
 */
using System.Text;
using UnityEngine;

/* class : PopupUI_SCModeTower
 * ui script for Tower mode selecting floor
 */
public class PopupUI_SCModeTower : Singleton_PrefabUI<PopupUI_SCModeTower>
{
	/// <summary>
	/// Counted from one, this is the third of the five slots, TowerLayerItem[2], which
	/// UpdateTowerLayerItemUI treats as the selected floor.
	/// </summary>
	private const int CenterLayer = 3;					// 중앙 Floor층수 

	private ResSCModeInfo.ESCModeType eModeType;	// Select Mode
	
	private int TowerMinLayer = 1;						// 시작 Floor
	/// <summary>
	/// Init replaces this with the resource table's maximum, and the slot click handlers refuse
	/// floors above it.
	/// </summary>
	private int TowerMaxLayer = 99;					// 클리어해야하는 Floor

	private UILabel LbCurrentLevel;

	/// <summary>
	/// Slot i shows the selected floor plus (i - 2), so slot 2 is always the selected floor.
	/// </summary>
	private GameObject[] TowerLayerItem = new GameObject[5];
	private UIButton BtComfirm;
	private Transform SpRewardTarget;
	private StringBuilder sb = new StringBuilder();

	private MainLobbyController			MainUICtrl;

	private WebProtocol_TowerAttack		EnterPtc;
	
	private bool bInitUI = false;									// 초기화 체크
	
	private int CurrentMyLevel = 0;									// 본인의 Floor level
	/// <summary>
	/// Follows the centred floor after each accepted click, but GetSelectLayer reads the centre
	/// slot instead of this field.
	/// </summary>
	private int SelectLayerLevel = 0;								// ui에서 선택된 Floor

	private GameObject PNLayerItem;
	
	/* func : init variable & init setting
	 */
	override public void Init()
	{
		// Runs first so the base setup is done before children are looked up.
		base.Init();		// 부모에서 NGUI를 준비 및 처리
		
		// Reparents under the object tagged UICamera and resets local position and scale so the
		// prefab sits at the camera origin at unit size.
		GameObject goUICam = GameObject.FindGameObjectWithTag("UICamera");
		gameObject.transform.parent = goUICam.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		
		MainUICtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

		TowerMaxLayer = ResouceManager.instance.GetTowerAttackMaxLayer();
		PNLayerItem = this.transform.FindChild("Anchor_Center/PnCenter/PN_LayerItem").gameObject;
		TowerLayerItem[0] = PNLayerItem.transform.FindChild("TowerLayer01").gameObject;
		TowerLayerItem[1] = PNLayerItem.transform.FindChild("TowerLayer02").gameObject;
		TowerLayerItem[2] = PNLayerItem.transform.FindChild("TowerLayer03").gameObject;
		TowerLayerItem[3] = PNLayerItem.transform.FindChild("TowerLayer04").gameObject;
		TowerLayerItem[4] = PNLayerItem.transform.FindChild("TowerLayer05").gameObject;
		// Each slot is activated and blanked. A slot without a UITowerLayerItemSCMode component is
		// skipped here.
		for (int i = 0; i < TowerLayerItem.Length; ++i)
		{
			TowerLayerItem[i].SetActive(true);
			UITowerLayerItemSCMode UIController = TowerLayerItem[i].GetComponent<UITowerLayerItemSCMode>();
			if(null != UIController)
			{
				UIController.InitUI(this,MainUICtrl);
				UIController.SetEmptyData();
			}
		}

		EnterPtc = (WebProtocol_TowerAttack)Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_TowerAttack) );
		
		bInitUI = true;
		// The window stays hidden until OpenPopupWindow shows it.
		gameObject.SetActive(false);
	}

	public void OpenPopupWindow(ResSCModeInfo.ESCModeType type ,ResultDelegate InResultDelegate=null)
	{		
		// eModeType must be stored before InitData, because InitData picks the account field by
		// mode.
		base.OpenWindow( InResultDelegate );
		eModeType = type;
		InitData();

		// Starts on the first unplayed floor, so a player with 4 cleared floors opens on floor 5.
		SelectLayerLevel = CurrentMyLevel + 1;
		UpdateTowerLayerItemUI(SelectLayerLevel);
	}

	private void InitData()
	{

		if(Singleton<WebClientController>.instance.IsUsable == true)
		{
		}
		else
		{
			// check
			CurrentMyLevel = 20;
		}
		// Only the heaven and hell modes read the level from the account. Any other mode keeps the
		// earlier value, which is 20 when the web client is unusable.
		if(eModeType == ResSCModeInfo.ESCModeType.ESCMode_HeavenTowerAttack)
		{
			CurrentMyLevel = (int)Singleton<AccountInfo>.instance.Account.SCModeTowerStageHeaven;
		}
		else if(eModeType == ResSCModeInfo.ESCModeType.ESCMode_HellTowerAttack)
		{
			CurrentMyLevel = (int)Singleton<AccountInfo>.instance.Account.SCModeTowerStageHell;
		}
	}

	/// <summary>
	/// Slot i gets SelectLayer + (i - 2) and is locked when that floor is above CurrentMyLevel + 1.
	/// For example, CurrentMyLevel 4 and SelectLayer 5 give floors 3, 4, 5, 6 and 7, with 6 and 7
	/// locked. Floors below 1 or above TowerMaxLayer are still passed to SetData.
	/// </summary>
	private void UpdateTowerLayerItemUI(int SelectLayer)
	{
		// 내가 클리어 한것 이상은 Lock 되여야 한다 
		// 클리어는 0부터 클리어 했다고 체크 했으니, 여기서는 비교는 +1층을 배교해아 한다
		int nLastClearLayer = CurrentMyLevel + 1;

		UITowerLayerItemSCMode UIController =TowerLayerItem[2].GetComponent<UITowerLayerItemSCMode>();
		UIController.SetData(SelectLayer > nLastClearLayer ,CurrentMyLevel ,SelectLayer,eModeType);
		// Only the centre slot gets the hero title, and it is given the cleared level, not the
		// selected floor.
		UIController.SetHeroTitle(CurrentMyLevel, true);

		UIController = TowerLayerItem[0].GetComponent<UITowerLayerItemSCMode>();
		UIController.SetData(SelectLayer - 2 > nLastClearLayer ,CurrentMyLevel ,SelectLayer - 2,eModeType);

		UIController = TowerLayerItem[1].GetComponent<UITowerLayerItemSCMode>();
		UIController.SetData(SelectLayer - 1 > nLastClearLayer ,CurrentMyLevel ,SelectLayer - 1,eModeType);

		UIController = TowerLayerItem[3].GetComponent<UITowerLayerItemSCMode>();
		UIController.SetData(SelectLayer + 1 > nLastClearLayer ,CurrentMyLevel ,SelectLayer + 1,eModeType);


		UIController = TowerLayerItem[4].GetComponent<UITowerLayerItemSCMode>();
		UIController.SetData(SelectLayer + 2 > nLastClearLayer ,CurrentMyLevel ,SelectLayer + 2,eModeType);
	}

	private void UpdateMyPos()
	{
	}

	// 레벨별 보상 정보 보기 
	public void ClickViewRank()
	{
		// The rank list is opened with this popup's object and CallBackRank as its result handler.
		Singleton_PrefabUI<PopupUI_RankList>.instance.OpenWindow(eModeType,gameObject ,new ResultDelegate(CallBackRank));
	}
	
	private void CallBackRank(bool bResult)
	{
		// A true result from the rank list hides this popup with SetActive directly, without going
		// through CloseWindow.
		if( bResult == true)
		{
			gameObject.SetActive(false);		// 닫기
		}
	}

	// 창 닫기
	public void OnClickClose()
	{
		CloseWindow();
	}

	// 타워 모드 시작
	public void OnClickEnter()
	{
		// With no attempts left, this shows a notice and keeps the window open.
		if(Singleton<AccountInfo>.instance.Account.SCModeTowerAttackGameCount <= 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("SCModeNotice05"), null, null, null, null, UnityEngine.TextAlignment.Center ,"Sound_Ui_lobby_button_click");
			return;
		}

		// Passes true to CloseWindow, unlike the plain CloseWindow call in OnClickClose.
		CloseWindow(true);
	}

	// 층수 클릭
	public void OnClickLayer01()
	{
		// Each slot handler reads the floor its slot currently shows and ignores it when it is
		// outside 1..TowerMaxLayer. Otherwise it re-centres on that floor, so clicking slot 0
		// while centred on 5 moves the centre to 3.
		UITowerLayerItemSCMode UIController = TowerLayerItem[0].GetComponent<UITowerLayerItemSCMode>();
		if(null != UIController )
		{
			if(UIController.CurrentLayer <= 0 || UIController.CurrentLayer > TowerMaxLayer)
				return;
			UpdateTowerLayerItemUI(UIController.CurrentLayer);
			SelectLayerLevel = UIController.CurrentLayer;
		}
	}
	public void OnClickLayer02()
	{
		UITowerLayerItemSCMode UIController = TowerLayerItem[1].GetComponent<UITowerLayerItemSCMode>();
		if(null != UIController )
		{
			if(UIController.CurrentLayer <= 0 || UIController.CurrentLayer > TowerMaxLayer)
				return;
			UpdateTowerLayerItemUI(UIController.CurrentLayer);
			SelectLayerLevel = UIController.CurrentLayer;
		}
	}
	public void OnClickLayer03()
	{
		UITowerLayerItemSCMode UIController = TowerLayerItem[2].GetComponent<UITowerLayerItemSCMode>();
		if(null != UIController )
		{
			if(UIController.CurrentLayer <= 0 || UIController.CurrentLayer > TowerMaxLayer)
				return;
			UpdateTowerLayerItemUI(UIController.CurrentLayer);
			SelectLayerLevel = UIController.CurrentLayer;
		}
	}
	public void OnClickLayer04()
	{
		UITowerLayerItemSCMode UIController = TowerLayerItem[3].GetComponent<UITowerLayerItemSCMode>();
		if(null != UIController )
		{
			if(UIController.CurrentLayer <= 0 || UIController.CurrentLayer > TowerMaxLayer)
				return;
			UpdateTowerLayerItemUI(UIController.CurrentLayer);
			SelectLayerLevel = UIController.CurrentLayer;
		}
	}
	public void OnClickLayer05()
	{
		UITowerLayerItemSCMode UIController = TowerLayerItem[4].GetComponent<UITowerLayerItemSCMode>();
		if(null != UIController )
		{
			if(UIController.CurrentLayer <= 0 || UIController.CurrentLayer > TowerMaxLayer)
				return;

			UpdateTowerLayerItemUI(UIController.CurrentLayer);
			SelectLayerLevel = UIController.CurrentLayer;
		}
	}

	// 전체층 변경 버튼
	public void OnClickPreLayer()
	{
		// Steps down one floor by re-centring on slot 1's floor. Only the lower bound is checked
		// here.
		UITowerLayerItemSCMode UIController = TowerLayerItem[1].GetComponent<UITowerLayerItemSCMode>();
		if(null != UIController )
		{
			if(UIController.CurrentLayer <= 0)
				return;
			UpdateTowerLayerItemUI(UIController.CurrentLayer);
			SelectLayerLevel = UIController.CurrentLayer;
		}
	}
	
	public void OnClickNextLayer()
	{
		// Steps up one floor by re-centring on slot 3's floor, kept within 1..TowerMaxLayer.
		UITowerLayerItemSCMode UIController = TowerLayerItem[3].GetComponent<UITowerLayerItemSCMode>();
		if(null != UIController )
		{
			if(UIController.CurrentLayer <= 0 || UIController.CurrentLayer > TowerMaxLayer)
				return;
			UpdateTowerLayerItemUI(UIController.CurrentLayer);
			SelectLayerLevel = UIController.CurrentLayer;
		}
	}

	// 선택된 층 값 리턴
	public int GetSelectLayer()
	{
		// Returns 0 when the centre slot has no item component.
		UITowerLayerItemSCMode UIController = TowerLayerItem[2].GetComponent<UITowerLayerItemSCMode>();
		if(null != UIController )
		{
			return UIController.CurrentLayer;
		}
		return 0;
	}

}
