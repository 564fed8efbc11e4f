/*
 * Runs the tutorial version of the item management screen. OpenUI hides the inventory grid, points
 * every UIButtonMessage at this object, and opens the item menu with a dummy item chosen by the
 * next tutorial step. The menu's reply comes back to PopupUIItemMenu_CallBack, which passes the
 * chosen command to MainLobbyController to open the divide, smelt or evolution screen. Closing
 * advances the tutorial and hands the object back to the regular ItemMngUI component.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMngUI_Tut : MainUIParent
{
	private UIButton BtEvolution;
	private UIButton BtDivide;
	private UIButton BtSmelt;

	private GameObject BlEvolution;
	private GameObject BlDivide;
	private GameObject BlSmelt;

	private List<UIItemHeroList> HeroList = new List<UIItemHeroList>();
	private List<HeroInfo> SortHeroInfoList = new List<HeroInfo>();

	private TooltipWithTitle ToolTip;
	
	private GameObject PnGradation;

	private MainLobbyController MainCtrl;

    public void OpenUI()
    {
		Transform ItemList = base.transform.FindChild("Item_AnchorCenter/RootItemList");
		UIGrid InvenGrid = ItemList.transform.FindChild("PN_DragItemList/ItemListGrid").GetComponent<UIGrid>();
		InvenGrid.gameObject.SetActive(false);

		UIButtonMessage[] Buttons = base.gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int iLoop = 0; iLoop < Buttons.Length; iLoop++)
		{
			Buttons[iLoop].target = this.gameObject;
		}

        WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
        // Uses the step after the account's saved tutorialStep. For ItemSmelt, the divide dummy is
        // used until bStartDivide is set, then the smelt dummy; steps without a case open no menu.
        switch( (PopupUI_Tutorial.eTutorialStep)(Singleton<AccountInfo>.instance.Account.tutorialStep+1) )
        {
            case PopupUI_Tutorial.eTutorialStep.ItemEvolution:
                {
					MakeItemEvolutionData();
                }
                break;

            case PopupUI_Tutorial.eTutorialStep.ItemSmelt:
                {
					if (!protocol.bStartDivide)
					{
						MakeItemDivideData();
					}
					else
					{
						MakeItemSmeltData();
					}
                }
                break;
        }
	
		Transform RootItemList = base.transform.FindChild("Item_AnchorCenter/RootItemList");                            //  씬에 있는 UI 설정 부분
		RootItemList.FindChild("EquipmentGroup").gameObject.SetActive(false);                                           //  툴팁 UI
		RootItemList.FindChild("BadgeGroup").gameObject.SetActive(false);                                               //  툴팁 UI
		RootItemList.FindChild("LB_ItemEqTitle").GetComponent<UILabel>().text = Localization.Get("EquipmentBox");       //  UI 에서 바꿔줍니다.

		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();		// 툴팁 Show 튜토리얼은 누르면 닫히는데 해당 UI를 튜토리얼과 분리해서 안닫히게 수정

		// MainCtrl and PnGradation, which PopupUIItemMenu_CallBack uses, are assigned only here,
		// after the item menu has already been opened above.
		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
		PnGradation = base.transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;
		PnGradation.SetActive(false);
	}

	/// <summary>
	/// Each Make*Data method wraps a PopupUI_Tutorial2 dummy in a new UIItemData and opens the item
	/// menu with the same callback.
	/// </summary>
	void MakeItemEvolutionData()
	{
		// UIItemData 랑 EquipmentInfo 섞지 말자
		UIItemData UIitemdata = new UIItemData();
		UIitemdata.SetData(Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeItemEvolutionDummy());			// EquipmentInfo 를 사용하는 더미를 만들고 UIItemData로 뱉어줘서 담아주기
		Singleton_PrefabUI<PopupUI_ItemMenu>.instance.OpenWindow(UIitemdata, PopupUIItemMenu_CallBack);			// 아이템 메뉴를 조종할 타이밍이 왔으니 조종		작동은 msg만 해주고 나머지는 직접
	}

	void MakeItemDivideData()
	{
		UIItemData UIitemdata = new UIItemData();
		UIitemdata.SetData(Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeItemDivideDummy());
		Singleton_PrefabUI<PopupUI_ItemMenu>.instance.OpenWindow(UIitemdata, PopupUIItemMenu_CallBack);
	}

	void MakeItemSmeltData()
	{
		UIItemData UIitemdata = new UIItemData();
		UIitemdata.SetData(Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeItemSmeltDummy());
		Singleton_PrefabUI<PopupUI_ItemMenu>.instance.OpenWindow(UIitemdata, PopupUIItemMenu_CallBack);
	}

	/// <summary>
	/// Hides the gradation on any reply. Only a confirmed reply with a divide, smelt or evolution
	/// command opens another screen; any other command type is ignored.
	/// </summary>
	void PopupUIItemMenu_CallBack(bool bResult)
	{
		PnGradation.SetActive(false);
		if (bResult)
		{
			switch (Singleton_PrefabUI<PopupUI_ItemMenu>.instance.ResultCmdType)
			{
				case PopupUI_ItemMenu.CommandType.Equipment_Divide:
					{
						MainCtrl.OnClickItemDivideMng();
					}
					break;
				case PopupUI_ItemMenu.CommandType.Equipment_Smelt:
					{
						MainCtrl.OnClickItemSmeltMng();
					}
					break;
				case PopupUI_ItemMenu.CommandType.Equipment_Evolution:
					{
						MainCtrl.OnClickItemEvolutionMng();
					}
					break;
			}
		}
	}

    /// <summary>
    /// The regular ItemMngUI component is enabled before this object is deactivated and this
    /// tutorial component is destroyed.
    /// </summary>
    public override void	OnCloseUI()
    {
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();		// 마무리 안해주면 퀘스트 튜토리얼 멈춰버림
		HeroList.Clear();
		SortHeroInfoList.Clear();
		ItemMngUI ItemUI = this.gameObject.GetComponent<ItemMngUI>();
        ItemUI.enabled = true;
        this.gameObject.SetActive(false);
        this.enabled = false;
        Object.Destroy(this);
    }

    /////////////////////////////////////////////////////////////////////////
    // Util Functions
    /////////////////////////////////////////////////////////////////////////
    
    int HeroSortDelegate(HeroInfo h1, HeroInfo h2)			// 정렬 기준
    {
        // Comparison for sorting heroes, where a negative result puts h1 first. The shared hero
        // leads, then heroes that are not enchant-only, then deck members in deck order, then
        // higher grade, transcend, level and enchant, and finally hero name in string order.
        if (h1.UID == h2.UID)
            return 0;
        // 주인공이면 무조건 맨위
        if (h1.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
            return -1;
        // 주인공이면 무조건 맨위
        if (h2.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
            return 1;

        // 강화재료일 경우 2순위
        if (h1.IsOnlyEnchant == false && h2.IsOnlyEnchant == true)
            return -1;        
        if (h1.IsOnlyEnchant == true && h2.IsOnlyEnchant == false)
            return 1;
            
        // SLG Deck 여부 판단 및 순서에 따라 정렬
        int SLGOrder1 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1.UID);
        int SLGOrder2 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2.UID);
        // A hero in a deck (order 0 or more) sorts before one that isn't; for example, orders 0
        // and -1 give -1. Equal orders are settled by the second IsExistHeroInDeck lookup, and a
        // tie there returns -1, not 0.
        if (SLGOrder1 >=0  || SLGOrder2 >= 0 )
        {
            if (SLGOrder2 < 0 )
                return -1;
            if (SLGOrder1 < 0 )
                return 1;

            if (SLGOrder1 > SLGOrder2)
                return 1;
			if (SLGOrder1 < SLGOrder2)
				return -1;

			SLGOrder1 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(SLGOrder1, h1.UID);
			SLGOrder2 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(SLGOrder2, h2.UID);
            if (SLGOrder1 > SLGOrder2)
                return 1;

            return -1;
        }
		
		// For each of these fields the higher value comes first.
		if (h1.Grade > h2.Grade)
			return -1;
		if (h1.Grade < h2.Grade)
			return 1;
		if (h1.Transcend > h2.Transcend)
			return -1;
		if (h1.Transcend < h2.Transcend)
			return 1;
		if (h1.Level > h2.Level)
			return -1;
		if (h1.Level < h2.Level)
			return 1;
		if (h1.Enchant > h2.Enchant)
			return -1;
		if (h1.Enchant < h2.Enchant)
			return 1;

        ResCreature res1 = ResouceManager.instance.GetRes(h1.ResID);
        ResCreature res2 = ResouceManager.instance.GetRes(h2.ResID);
		return string.Compare(res1.GetHeroName(h1.Transcend), res2.GetHeroName(h2.Transcend));
    }
}
