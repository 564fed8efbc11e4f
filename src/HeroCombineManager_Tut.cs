/*
 * Runs a scripted tutorial version of the hero combine screen. OpenUI rebuilds the hero list
 * around one locally built hero, shows the current HeroWindow hero as the combine target and
 * clears the material slot. Clicking the list item fills the material slot, and a confirmed
 * combine sends a tutorial update request instead of a real combine. Each user step calls
 * PopupUI_Tutorial2.ProcessStep, so the guide advances in step with the clicks. Closing hands
 * control back to the regular HeroCombineManager, and finishing returns to the lobby.
 */
using UnityEngine;

public class HeroCombineManager_Tut : MainUIParent 
{
    //UI Position - Combine Hero Panel UI
    private HeroInfo TargetHero ;
    //UI Position - Material Hero Panel UI
    private HeroInfo ConsumeHero ;	

	public void OpenUI()
	{
		Transform combinePanel = transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_Combine");
		Init();

        TargetHero = Singleton_PrefabUI<HeroWindow>.instance.HeroInfo;
		GameObject combineHero = combinePanel.FindChild("Combine/Panel/CombineHero").gameObject;
		if(combineHero != null)
		{
			//합성 타겟 영웅 셋팅
            combineHero.GetComponent<FormationButton>().SetHeroInfo(TargetHero);
		}

		//재료 영웅 셋팅
        SetConsumeHeroInfo(null);

		//자식포함 버튼 클릭 메시지 타겟 재지정 -- 비활성화되있는 오브젝트는 인식안됨으로 클릭을 위해 타겟을 상위 오브젝트로 설정
		UIButtonMessage[] child = gameObject.GetComponentsInChildren<UIButtonMessage>();
		// Retargeting both button and HeroItem messages to this GameObject lets the public
		// handlers on this component receive the clicks.
		for(int i = 0 ; i < child.Length ; ++i)
		{			
			child[i].target = gameObject;
		}
		
		HeroItem[] heroItem = gameObject.GetComponentsInChildren<HeroItem>();
		for(int i = 0 ; i < heroItem.Length ; ++i)
		{
			heroItem[i].target = gameObject;
		}

        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}
	
	private void Init()
	{
		Transform heroListHeroTable = transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable");		
		UITable uiTable = heroListHeroTable.GetComponent<UITable>();
		
		// The loop destroys childCount-1 children from the front and keeps the last one; with 3
		// children it runs twice and the child originally at index 2 remains.
		if(uiTable.transform.childCount > 0)
		{
			// 자식으로 HeroItem이 있다면 자식들을 제거함.
			// 첫번째 자식은 리스트에서 숨기고 Extend 기능으로 사용됨
			for(int i = uiTable.transform.childCount-1 ; i > 0 ; --i)
			{
				// Index 0 is correct on every pass because DestroyImmediate removes the child at
				// once and the rest shift down.
				Transform heroItemButton = uiTable.transform.GetChild(0);
				DestroyImmediate(heroItemButton.gameObject);
			}
		}
		else
		{	
			//자식으로 HeroItem이 없다면 첫번째 자식을 생성
			GameObject obj	= Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.parent		= uiTable.transform;
			obj.transform.localPosition	= Vector3.zero;
			obj.transform.localRotation	= Quaternion.identity;
			obj.transform.localScale	= Vector3.one;
			//Extend 기능을 사용하기 위해 선택안된 상태로 만듬
			obj.SendMessage("SelectItem", false);
		}

        // The listed hero is built here from resource 11104 with a fixed UID, level and enchant
        // rather than read from the account.
        ResCreature resRes = ResouceManager.instance.GetRes(11104);
        HeroInfo hero = new HeroInfo();
        hero.UID = "11111";
        hero.ResID = resRes.Index;
        hero.Level = 30.0f;
        hero.Enchant = 5.0f;
        hero.Grade = resRes.Grade;
        uiTable.transform.GetChild(0).SendMessage("SetHeroInfo", hero);
		
		// Setting repositionNow makes the UITable lay out its children again after they were added
		// or removed.
		uiTable.GetComponent<UITable>().repositionNow = true;
	}

    /// <summary>
    /// Order matters here: the tutorial advances, the normal HeroCombineManager on the same object
    /// is re-enabled, the panel is hidden, and then this tutorial component removes itself so it
    /// cannot run again.
    /// </summary>
    public override void OnCloseUI()
    {
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        HeroCombineManager script = gameObject.GetComponent<HeroCombineManager>();
        script.enabled = true;
        gameObject.SetActive(false);

        enabled = false;
        Destroy(this);
    }

    public void OnClick_HeroItem(GameObject Clicked)
    {
        if (Clicked == null)
            return;

        Clicked.SendMessage("SelectItem", true);

        SetConsumeHeroInfo(Clicked.GetComponent<HeroItem>().GetHeroInfo());        
    }

    public void SetConsumeHeroInfo(HeroInfo hInfo)
    {
        if( hInfo != null )
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

		GameObject combineHero = transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_Combine/Combine/Panel/CombineMaterial").gameObject;
        ConsumeHero = hInfo;		
		if(combineHero != null)
		{
			//재료 영웅 셋팅
            combineHero.GetComponent<FormationButton>().SetHeroInfo(hInfo);
        }
    }

    public void OnClick_Combine()
    {
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        // The message box receives the target first and the material second.
        HeroInfo[] heroes = new HeroInfo[2] { TargetHero, ConsumeHero };
        Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(
            MessageBoxType.MBT_Both,
            Localization.Get("NotifyReallyCombineHero"),              
            Clicked_MessageBox_RequestCombine,
            heroes,
            1,
            false,
            Localization.Get("UITopInfoHeroCombine"),
            Localization.Get( "CombineConfirm" ) ,
            null,
            TextAlignment.Center,
			7017,
            "Sound_Ui_lobby_button_click",
            "Sound_Ui_lobby_hero_evolution");    
    }

    private void Clicked_MessageBox_RequestCombine(bool bResult)
    {
        if (bResult)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

            WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
            // The same handler is passed for both callbacks, so the tutorial continues whatever
            // the server returns.
            protocol.Request(AckCombine, AckCombine);
        }
    }

    private void AckCombine(int iErrorCode)
    {
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));

        // With rewards present, the select box pairs the first rewarded account hero with a built
        // HeroInfo of the same grade. Clearing the list afterwards means a later read finds it
        // empty.
        if (protocol.GetRewardUID.Count > 0)
        {
            //선택박스 표시를 위해 작업.
            HeroInfo[] selectHeroes = new HeroInfo[2];
            selectHeroes[0] = Singleton<AccountInfo>.instance.GetHero(protocol.GetRewardUID[0]);

            selectHeroes[1] = new HeroInfo();
            selectHeroes[1].UID = "3333";
            selectHeroes[1].Level = 1.0f;
            selectHeroes[1].Enchant = 0.0f;
            selectHeroes[1].Grade = selectHeroes[0].Grade;
            selectHeroes[1].ResID = 12303;

            protocol.GetRewardUID.Clear();
            Singleton_PrefabUI<PopupMessageBox_CombineSelect>.instance.MessageBox(selectHeroes, CallbackSelectHero);
        }
        else
        {
            CallbackSelectHero(true);
        }
    }

    private void CallbackSelectHero( bool bResult )
    {
        // The selection result is ignored, so every path advances the tutorial once more and then
        // returns to the lobby.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        AckSelectHero(0);
    }

    private void AckSelectHero(int iErrorCode)
    {
        GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");            
    }
}
