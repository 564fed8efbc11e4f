/*
 * Sends a request that pairs a preset target hero with a chosen material hero, and shows both
 * heroes' level and stats before and after. Start caches the scene nodes. OpenUI binds the button
 * callbacks and rebuilds the hero list through Reset and then SortHeroes. OnClick_HeroItem records
 * the chosen material, OnClick_ChangeExp asks for confirmation, and ClickChangeExp writes the
 * before-stats and sends the web request. AckChangeExp then runs WaitAniChangeExp, which ends in
 * OpenResult. SetTargetHeroInfo has to run before OpenUI, because the list filter reads
 * TargetHero.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class HeroChangeExpUI : MainUIParent
{
	//---------------------------------------------------------------------//
	// private - Variables
	//---------------------------------------------------------------------//
	private bool bInit = false;

	// 능력치 강화 재료 리스트 관련 UI
	private UIStickerManager StickerMng;
	/// <summary>
	/// Created anew in each OpenUI and set to null in OnCloseUI, so it is only usable while the
	/// screen is open.
	/// </summary>
	private HeroItemStickerPool	StickerPool;
	private UIScrollView Panel_HeroTable;
	/// <summary>
	/// Each child of this table is one list row. Reset keeps the child count equal to the number of
	/// eligible heroes, and SortHeroes fills the rows by index.
	/// </summary>
	private UITable HeroTable;

	// 강화, 재료 버튼
	private FormationButton TargetButton;
	/// <summary>
	/// Left-panel slot that shows ConsumeHero; SetConsumeHeroInfo keeps the two in step, including
	/// clearing the slot with null.
	/// </summary>
	private FormationButton ConsumeButton;

	// UI에서 사용하는 대상 영웅들의 정보
	private HeroInfo TargetHero;
	/// <summary>
	/// Null means no material is chosen yet, and OnClick_ChangeExp stops with a message in that
	/// case.
	/// </summary>
	private HeroInfo ConsumeHero;
	/// <summary>
	/// The last clicked row, kept so the next click or OnCloseUI can unselect it and pop its
	/// sticker.
	/// </summary>
	private GameObject OldSelectHero;
	
	// 연출용
    GameObject EffectObject;
	
	// 결과창
	GameObject PnResult;

	/// <summary>
	/// Widgets of one hero's block in the result panel. TrOldStat and TrNewStat each hold
	/// Label_Value_0 to Label_Value_3, which get level, attack, defense and HP in that order.
	/// </summary>
	private struct SHeroResultInfo
	{
		public UISprite SpHeroIcon;
		public UILabel LbHeroName;
		public UISprite SpHeroGrade;
		public Transform TrOldStat;
		public Transform TrNewStat;
	}
	private SHeroResultInfo TargetResult;
	private SHeroResultInfo ConsumeResult;
	
	/// <summary>
	/// Set from an accepted confirmation until the animation ends or the request fails. While set,
	/// it blocks further exchange and hero-row clicks.
	/// </summary>
	private bool bIsEffecting;
	

	//---------------------------------------------------------------------//
	// private - functions
	//---------------------------------------------------------------------//
	// Use this for initialization
	void Start()
	{
		// These path strings must match the prefab hierarchy exactly, because every later lookup
		// starts from this node.
		Transform Anchor_Center = this.transform.FindChild("Anchor_Center/PnChangeExpMng");
		Panel_HeroTable = Anchor_Center.FindChild("PnRight/PnHeroList").GetComponent<UIScrollView>();
		HeroTable = Panel_HeroTable.transform.FindChild("HeroTable").GetComponent<UITable>();
		ConsumeButton = Anchor_Center.FindChild("PnLeft/ChangeHero/Panel/ConsumeHero").GetComponent<FormationButton>();
		TargetButton = Anchor_Center.FindChild("PnLeft/ChangeHero/Panel/TargettHero").GetComponent<FormationButton>();
        EffectObject = Anchor_Center.FindChild("PnLeft/ChangeHero/Panel/EffectObject").gameObject;
		PnResult = Anchor_Center.FindChild("PnResult").gameObject;
		// Target and consume result blocks share one layout, so the same relative paths fill both
		// structs.
		Transform tr = PnResult.transform.FindChild("TargetHero");
		TargetResult.SpHeroIcon = tr.FindChild("HeroView/RenderTexture").GetComponent<UISprite>();
		TargetResult.LbHeroName = tr.FindChild("HeroView/LB_HeroName").GetComponent<UILabel>();
		TargetResult.SpHeroGrade = tr.FindChild("HeroView/SP_HeroGrade").GetComponent<UISprite>();
		TargetResult.TrOldStat = tr.FindChild("OldState/HeroStat_Value");
		TargetResult.TrNewStat = tr.FindChild("NewState/HeroStat_Value");
		tr = PnResult.transform.FindChild("ConsumeHero");
		ConsumeResult.SpHeroIcon = tr.FindChild("HeroView/RenderTexture").GetComponent<UISprite>();
		ConsumeResult.LbHeroName = tr.FindChild("HeroView/LB_HeroName").GetComponent<UILabel>();
		ConsumeResult.SpHeroGrade = tr.FindChild("HeroView/SP_HeroGrade").GetComponent<UISprite>();
		ConsumeResult.TrOldStat = tr.FindChild("OldState/HeroStat_Value");
		ConsumeResult.TrNewStat = tr.FindChild("NewState/HeroStat_Value");
	}
	
	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	private	void InitUI(){
		// Looked up by object name only once, on the first OpenUI, because bInit is set right
		// after.
		StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();
		bInit = true;
	}

	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	public void OpenUI()
	{
		if (bInit == false)
			InitUI();
		
		if (PnResult.activeSelf == true)
			PnResult.SetActive(false);

		EffectObject.SetActive(false);

		// 버튼에 함수 설정
		Transform trSel = this.transform.FindChild("Anchor_Center/PnChangeExpMng/PnLeft/BtChangeExp");
		UIButton uiButton = trSel.GetComponent<UIButton>();
		// Points the first click delegate at this instance, so the button calls its handler on
		// this component.
		uiButton.onClick[0].target = this;
		

		trSel = PnResult.transform.FindChild("BtClose");
		uiButton = trSel.GetComponent<UIButton>();
		uiButton.onClick[0].target = this;

		

		// 영웅을 정렬하여 표시
		StickerPool = new HeroItemStickerPool();
		// A fresh pool each time the screen opens, matching the null assignment in OnCloseUI.
		StickerPool.Init(this.gameObject);

		// Reset has to come first. SortHeroes writes rows by position and relies on the row count
		// Reset just set.
		Reset();
		SortHeroes();

		// 버튼에 함수 설정
		HeroItem[] arrayHero = this.gameObject.GetComponentsInChildren<HeroItem>() as HeroItem[];
		// Includes rows that Reset created as well as existing ones, and points each row's target
		// at this object.
		for (int i=0; i<arrayHero.Length; ++i)
		{
			arrayHero[i].target = this.gameObject;
		}
		


		// 버튼 다시 작동하도록 만들기
		UIButton[] arrayBut = this.gameObject.GetComponentsInChildren<UIButton>() as UIButton[];
		for (int i=0; i<arrayBut.Length; ++i)
		{
			// Buttons that carry a UIButtonMessage are left alone. Buttons with no onClick entry
			// are skipped, because index 0 would not exist.
			if (arrayBut[i].GetComponent<UIButtonMessage>() == null &&
				arrayBut[i].onClick.Count > 0)
			{
				arrayBut[i].onClick[0].target = this;
			}
		}
	}

	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	public override void OnCloseUI()
	{
		// 선택하고 있던 영웅 선택 해제 시키기..
		if (OldSelectHero != null)
		{
			// Unselect the row and return its sticker before the references are cleared below.
			OldSelectHero.SendMessage("SelectItem", false);
			StickerPool.Pop(OldSelectHero);
		}
		SetConsumeHeroInfo(null);

		// 초월 스티커 정리하기
		StickerMng.ClearTranscendList();
		
		// Dropped here; the next OpenUI builds a new pool.
		StickerPool = null;
		OldSelectHero = null;

		TargetHero = null;
		ConsumeHero = null;
		
		bIsEffecting = false;
		
		base.gameObject.SetActive(false);
	}




	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	private void Reset()
	{
		// Reset all items in hero table.

		int nHeroCount = 0;
		// Counts heroes with the same IsCanChangeExpHero filter that SortHeroes uses, so the row
		// count and the sorted list length agree.
		List<HeroInfo> heroesList = new List<HeroInfo> (Singleton<AccountInfo>.instance.heroes.Values);
		for (int i=0; i<heroesList.Count; ++i)
		{
			if (IsCanChangeExpHero(heroesList[i]) == false)
				continue;
			
			nHeroCount++;
		}
		heroesList.Clear();
		
		
		
		// if childCount not equal heroCount
		if (HeroTable.transform.childCount != nHeroCount)
		{
			// Destroy exceed objects.
			if (HeroTable.transform.childCount > nHeroCount)
			{
				int exceedCount = HeroTable.transform.childCount - nHeroCount;

				// i only moves past children without a HeroItem. Destroying the child at i shifts
				// the next one into index i. Example: 5 rows and 3 eligible heroes give
				// exceedCount 2, so the rows at index 0 are destroyed twice and 3 remain.
				for (int i=0; exceedCount>0; )
				{
					Transform childNode = HeroTable.transform.GetChild(i);
					
					HeroItem heroItem = childNode.GetComponent<HeroItem>();
					if (heroItem == null)
					{
						++i;
						continue;
					}
					
					// Stickers are moved out to the manager first, so they are not destroyed with
					// the row.
					ReleaseSticker(childNode);
					// Immediate destruction makes childCount and GetChild reflect the removal on
					// the next loop pass.
					GameObject.DestroyImmediate(childNode.gameObject);
					--exceedCount;
				}
			}
			// Add more objects
			else
			{
				// Each instantiated row raises childCount by one once it is parented, so the loop
				// stops exactly at nHeroCount.
				while (HeroTable.transform.childCount != nHeroCount)
				{
					GameObject heroItemPrefab = GameObject.Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
					heroItemPrefab.transform.parent = HeroTable.transform;
					heroItemPrefab.transform.localPosition = Vector3.zero;
					heroItemPrefab.transform.localRotation = Quaternion.identity;
					heroItemPrefab.transform.localScale = Vector3.one;
					// New rows start unselected and report clicks to this object like existing
					// rows.
					heroItemPrefab.SendMessage("SelectItem", false);
					
					heroItemPrefab.GetComponent<HeroItem> ().target = this.gameObject;
				}
			}
		}
		
		
		
		
		// Initial
		for (int i=0; i<HeroTable.transform.childCount; ++i)
		{
			GameObject heroItem = HeroTable.transform.GetChild(i).gameObject;
			
			heroItem.SendMessage("SelectItem", false);
			// Every row is unselected and its sticker popped before SortHeroes fills it again.
			StickerPool.Pop(heroItem);
		}
		
		HeroTable.Reposition();

		// Scrolls the list back to its start position.
		Panel_HeroTable.SetDragAmount(0, 0, false);
	}

	
	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		// 같은 영웅은 패스
		if (h1.UID == h2.UID)
			return 0;
		// 강화 전용 영웅은 맨 뒤로
		if (h1.IsOnlyEnchant == false && h2.IsOnlyEnchant == true)
			return -1;
		// A negative result puts h1 first. Enchant-only heroes go last. After that, higher Grade
		// comes first, then higher Transcend, Level and Enchant. Example: grades 5 and 4 return
		// -1, so the grade 5 hero is listed first.
		if (h1.IsOnlyEnchant == true && h2.IsOnlyEnchant == false)
			return 1;
		// 등급
		if (h1.Grade > h2.Grade)
			return -1;
		if (h1.Grade < h2.Grade)
			return 1;
		// 초월 횟수
		if (h1.Transcend > h2.Transcend)
			return -1;
		if (h1.Transcend < h2.Transcend)
			return 1;
		// 렙
		if (h1.Level > h2.Level)
			return -1;
		if (h1.Level < h2.Level)
			return 1;
		// 강화 횟수
		if (h1.Enchant > h2.Enchant)
			return -1;
		if (h1.Enchant < h2.Enchant)
			return 1;
		
		
		ResCreature res1 = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature res2 = ResouceManager.instance.GetRes(h2.ResID);
		// Final tie-break on the display name for each hero's transcend count, using
		// String.Compare's culture-sensitive ascending order.
		return String.Compare(res1.GetHeroName(h1.Transcend), res2.GetHeroName(h2.Transcend));
	}
	
	

	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	private void SortHeroes()
	{
		// 초월 스티커 정리하기
		StickerMng.ClearTranscendList();
		
		// 보유중인 영웅 정보
		List<HeroInfo> heroesList = new List<HeroInfo> (Singleton<AccountInfo>.instance.heroes.Values);

		// 능력치 이동 관련 리스트는 목록에서 없애기..
		for (int i=0; i<heroesList.Count; )
		{
			// i advances only when the hero is kept, because RemoveAt shifts the next hero into
			// index i.
			if (IsCanChangeExpHero(heroesList[i]) == false)
				heroesList.RemoveAt(i);
			else
				++i;
		}

		// Sort
		heroesList.Sort(HeroSortDelegate);

		// Set sorted heroes in heroTable with HeroItem script
		// 영웅 강화 목록 보여주기..
		for (int i=0; i<heroesList.Count; ++i)
		{
			// 강화되고 있는 타겟은 스킵..
			if (TargetHero.UID == heroesList[i].UID)
				continue;

			// Row i matches hero i only because Reset created exactly heroesList.Count rows with
			// the same filter.
			GameObject heroItem = HeroTable.transform.GetChild(i).gameObject;
			
			// The row receives the HeroInfo through SendMessage, and OnClick_HeroItem reads it
			// back later with GetHeroInfo.
			heroItem.SendMessage("SetHeroInfo", heroesList[i]);
			
			// 초월 표시하기..
			if (heroesList[i].Transcend > 0)
			{
				// Only heroes with a transcend count above zero get a transcend sticker on their
				// row.
				StickerMng.SetTranscend(heroItem.transform, Vector3.zero, Vector3.one, (int)heroesList[i].Transcend);
			}
		}
		heroesList.Clear();
		
		// Asks the table to lay its rows out again on its next update.
		HeroTable.repositionNow = true;
	}

	
	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	private void ReleaseSticker(Transform tr)
	{
		// Release new sticker.
		Transform stickerNew = tr.FindChild("SpNewSticker") as Transform;
		if (stickerNew != null)
		{
			stickerNew.gameObject.SetActive(false);
			// Reparented to the manager so the sticker leaves the row before Reset destroys it.
			stickerNew.transform.parent = StickerMng.transform;
		}


		// Release transcend sticker
		Transform stickerTranscend = tr.FindChild("TranscendSticker") as Transform;
		if (stickerTranscend != null)
		{
			stickerTranscend.gameObject.SetActive(false);
			stickerTranscend.transform.parent = StickerMng.transform;
		}
	}

	
	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	public void OnClick_ChangeExp()
	{
		// Ignore clicks while a request or its animation is running.
		if (bIsEffecting == true)
			return;
		
		// 강화 재료 영웅 지정 검사
		if (ConsumeHero == null)
		{
			// Confirm-only box; nothing else happens until a material hero is chosen.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), 
			null, null,
			null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		
		// 강화 묻기
		string strPopup = string.Format(Localization.Get("ExpChangePopupDesc"), 
		                                ResouceManager.instance.GetRes(TargetHero.ResID).GetHeroName(TargetHero.Transcend),
		                                ResouceManager.instance.GetRes(ConsumeHero.ResID).GetHeroName(ConsumeHero.Transcend)); 
		                                
		// ClickChangeExp receives the user's choice from this two-button box.
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, strPopup,
		                                                        ClickChangeExp, null,
		                                                        null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}
	
	private void ClickChangeExp(bool bResult)
	{
		// A false result (the user declined) leaves everything unchanged.
		if (bResult)
		{
			// UI 받아두기
			ResCreature res = ResouceManager.instance.GetRes(TargetHero.ResID);
			TargetResult.LbHeroName.text = res.GetHeroName(TargetHero.Transcend);
			// The old column is written now, before the request. OpenResult reads the same
			// HeroInfo objects again after the acknowledgment, so any change made in between shows
			// up as the new values.
			TargetResult.TrOldStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", TargetHero.Level);		// Level
			// CeilToInt rounds up, so a computed 123.2 shows as 124. The grade is passed as
			// res.Grade - 1.
			TargetResult.TrOldStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.Atk,
				                                                                                                                       TargetHero.Level,
				                                                                                                                       TargetHero.Enchant,
				                                                                                                                       TargetHero.MedicineUseAtk, TargetHero.Is2ndTranscend));
			TargetResult.TrOldStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.Def,
				                                                                                                                        TargetHero.Level,
				                                                                                                                        TargetHero.Enchant,
				                                                                                                                        TargetHero.MedicineUseDef, TargetHero.Is2ndTranscend));
			TargetResult.TrOldStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.HP,
				                                                                                                                        TargetHero.Level,
				                                                                                                                        TargetHero.Enchant,
				                                                                                                                        TargetHero.MedicineUseHp, TargetHero.Is2ndTranscend));

														
			// Same four old labels for the material hero, with stats from its own resource entry.
			res = ResouceManager.instance.GetRes(ConsumeHero.ResID);
			ConsumeResult.LbHeroName.text = res.GetHeroName(ConsumeHero.Transcend);
			ConsumeResult.TrOldStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", ConsumeHero.Level);		// Level
		    ConsumeResult.TrOldStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.Atk,
				                                                                                                                        ConsumeHero.Level,
				                                                                                                                        ConsumeHero.Enchant,
				                                                                                                                        ConsumeHero.MedicineUseAtk, ConsumeHero.Is2ndTranscend));
			ConsumeResult.TrOldStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.Def,
				                                                                                                                         ConsumeHero.Level,
				                                                                                                                         ConsumeHero.Enchant,
				                                                                                                                         ConsumeHero.MedicineUseDef, ConsumeHero.Is2ndTranscend));
			ConsumeResult.TrOldStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.HP,
				                                                                                                                         ConsumeHero.Level,
				                                                                                                                         ConsumeHero.Enchant,
				                                                                                                                         ConsumeHero.MedicineUseHp, ConsumeHero.Is2ndTranscend));

			
			// Blocks every button before the request, so nothing else can be pressed while it is
			// pending.
			UIButton.DisableAll = true;
			bIsEffecting = true;

			// 웹 통신
			WebProtocol_HeroChangeExp web = (WebProtocol_HeroChangeExp)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroChangeExp));
			// The protocol object is looked up by its type and used only when the lookup returns
			// one.
			if (web) 
			{
				web.HeroUID = TargetHero.UID;
				web.MaterialUID = ConsumeHero.UID;
				
				// The same handler is passed for both callbacks, and AckChangeExp tells them apart
				// by the error code.
				web.Request(AckChangeExp, AckChangeExp);
			}



		}
	}
	
	private void AckChangeExp(int iErrorCode)
	{
		// Zero means success and starts the animation. Any other code only releases the input
		// locks set in ClickChangeExp.
		if (iErrorCode == 0)
		{
			StartCoroutine(WaitAniChangeExp());
		}
		else
		{
			UIButton.DisableAll = false;
			bIsEffecting = false;
		}
	}
	
	private IEnumerator WaitAniChangeExp()
	{
		// Set again so the locks hold for the whole animation, whichever path started the
		// coroutine.
		UIButton.DisableAll = true;
		bIsEffecting = true;

		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_disassemble");
		EffectObject.SetActive(true);
		yield return new WaitForSeconds(4.0f);
		// Turning the effect off and on again restarts it for a second four-second phase, so the
		// sequence lasts eight seconds in total.
		if (EffectObject.activeSelf == true)
			EffectObject.SetActive(false);
		EffectObject.SetActive(true);
		yield return new WaitForSeconds(4.0f);
		
		UIButton.DisableAll = false;
		bIsEffecting = false;
		EffectObject.SetActive(false);

		// Input is released before the result panel opens, so its close button can be pressed.
		OpenResult ();
	}
	
	
	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	public void OnClick_HeroItem(GameObject Clicked)
	{
		// Ignores empty clicks, clicks during the exchange animation, and clicks while the
		// tutorial flag is set.
		if (Clicked == null || bIsEffecting == true || PopupUI_Tutorial2.bStartingNow)
			return;
		
		// Only one row is selected at a time, so the previous row is unselected and its sticker
		// popped.
		if (OldSelectHero != null)
		{
			OldSelectHero.SendMessage("SelectItem", false);
			StickerPool.Pop(OldSelectHero);
		}
		
		Clicked.SendMessage("SelectItem", true);
		// Marks the clicked row as selected in the pool, so a later Pop on this row releases it.
		StickerPool.Push(Clicked, true);
		
		// The row's HeroInfo becomes the material and is shown on ConsumeButton.
		SetConsumeHeroInfo(Clicked.GetComponent<HeroItem>().GetHeroInfo());
		
		OldSelectHero = Clicked;
	}


	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	public void SetTargetHeroInfo(HeroInfo hInfo)
	{
		// Has to be set before OpenUI, because Reset and SortHeroes call IsCanChangeExpHero, which
		// reads TargetHero.
		TargetHero = hInfo;
		if (TargetButton != null)
		{
			TargetButton.SetHeroInfo(hInfo);
		}
	}
	private void SetConsumeHeroInfo(HeroInfo hInfo)
	{
		ConsumeHero = hInfo;
		if (ConsumeButton != null)
		{
			ConsumeButton.SetHeroInfo(hInfo);
		}
	}
	
	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	private void OpenResult()
	{
		// 결과창
		
		ResCreature res = ResouceManager.instance.GetRes(TargetHero.ResID);
		// The result panel's icon and grade sprites are set only here, for both heroes.
		TargetResult.SpHeroIcon.spriteName = res.IconName;
		
		TargetResult.SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)TargetHero.Grade, TargetHero.Is2ndTranscend);
		
		// New column for the target, computed with the same formula as the old column written in
		// ClickChangeExp.
		TargetResult.TrNewStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", TargetHero.Level);		// Level
		  TargetResult.TrNewStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.Atk,
			                                                                                                                       TargetHero.Level,
			                                                                                                                       TargetHero.Enchant,
			                                                                                                                       TargetHero.MedicineUseAtk, TargetHero.Is2ndTranscend));
		TargetResult.TrNewStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.Def,
			                                                                                                                        TargetHero.Level,
			                                                                                                                        TargetHero.Enchant,
			                                                                                                                        TargetHero.MedicineUseDef, TargetHero.Is2ndTranscend));
		TargetResult.TrNewStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.HP,
			                                                                                                                        TargetHero.Level,
			                                                                                                                        TargetHero.Enchant,
			                                                                                                                        TargetHero.MedicineUseHp, TargetHero.Is2ndTranscend));



		// Material hero's new column, filled from its current HeroInfo in the same way.
		res = ResouceManager.instance.GetRes(ConsumeHero.ResID);
		ConsumeResult.SpHeroIcon.spriteName = res.IconName;

		ConsumeResult.SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)ConsumeHero.Grade, ConsumeHero.Is2ndTranscend);
		
		ConsumeResult.TrNewStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", ConsumeHero.Level);		// Level
	    ConsumeResult.TrNewStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.Atk,
		  	                                                                                                                       ConsumeHero.Level,
		  	                                                                                                                       ConsumeHero.Enchant,
		  	                                                                                                                       ConsumeHero.MedicineUseAtk, ConsumeHero.Is2ndTranscend));
		ConsumeResult.TrNewStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.Def,
			                                                                                                                        ConsumeHero.Level,
			                                                                                                                        ConsumeHero.Enchant,
			                                                                                                                        ConsumeHero.MedicineUseDef, ConsumeHero.Is2ndTranscend));
		ConsumeResult.TrNewStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = string.Empty + Mathf.CeilToInt(Utility.Math.GetCalcStat (res.Grade - 1, res.HP,
			                                                                                                                        ConsumeHero.Level,
			                                                                                                                        ConsumeHero.Enchant,
			                                                                                                                        ConsumeHero.MedicineUseHp, ConsumeHero.Is2ndTranscend));




		// Re-sends the target to its button so the slot shows the current values, and clears the
		// material slot.
		SetTargetHeroInfo(TargetHero);
		SetConsumeHeroInfo(null);
		
		// The list is rebuilt because the filter compares each candidate's level with the target's
		// current level.
		this.Reset();
		this.SortHeroes();
		
		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
		
		Singleton<UIEffectManager>.instance.PlayLight();
		
		// Shown last, after the list rebuild, and hidden again by OnCloseResultPopup or the next
		// OpenUI.
		PnResult.SetActive(true);
	}
	
	
	//---------------------------------------------------------------------//
	//---------------------------------------------------------------------//
	public void OnCloseResultPopup()
	{
		if (PnResult.activeSelf == true)
			PnResult.SetActive(false);
	}


    //---------------------------------------------------------------------//
    //---------------------------------------------------------------------//
	private bool IsCanChangeExpHero(HeroInfo hInfo)
	{
//		▶ 능력치 강화
//		• 강화에 사용되는 영웅은 'Lv.30 이하'
//		• 강화에 사용되는 영웅은 '초월 없는 영웅'
//		• 강화에 사용되는 영웅은 '불변의 용사'이면 안됨.
//		• 강화에 사용되는 영웅은 '상호 Lv가 다를시'에 가능.
//		• '강화에 사용되는 영웅'은 '강화에 사용되고 있는 영웅'과 같을 수 없음.
//		• '강화 전용 영웅'은 강화 재료가 될 수 없다.
		if ((TargetHero.UID == hInfo.UID) || (TargetHero.Level == hInfo.Level) || 
		    (hInfo.Level > 30) || (hInfo.Transcend > 0) || (hInfo.IsImmortalWarrior == true)|| (hInfo.IsOnlyEnchant == true))
			return false;
			
		// Reached only when no exclusion applies. Example: with a Lv 40 target, a Lv 25 candidate
		// without transcend passes. A Lv 40 candidate (same level) or a Lv 31 candidate (above 30)
		// is rejected.
		return true;
	}
}
