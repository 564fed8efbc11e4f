/*
 * Lists quests in four pooled row lists, one per quest type, indexed by the type's integer value,
 * so the listed types must map to 0 through 3. Init moves the popup under a UI camera, caches
 * widgets and builds five hidden AchieveItem rows per type. OpenWindow stores the tab and requests
 * quest info from the server. On success, AckGetQuestInfo hides and resets every list, fills rows
 * per type, reselects the saved tab, shows the completion count and activates the window. Tab
 * clicks hide the old tab's rows and show the filled rows of the new one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupUI_Achieve : Singleton_PrefabUI<PopupUI_Achieve>
{
	ResQuest.EQuestType		CurrentQuestType;

	UILabel LbCompleteCount;
	UIScrollView PnAchieve;
	UIGrid AchieveGrid;
	UIButton_Tab Tabs;

	/// <summary>
	/// Rows in use per type; only the first ItemCount[t] rows of QuestList[t] hold data and are
	/// shown.
	/// </summary>
	int []ItemCount = new int[4];
	/// <summary>
	/// Row pool per type; it grows five rows at a time and is never shrunk.
	/// </summary>
	List<UIAchieveInfo>[] QuestList = new List<UIAchieveInfo>[4];

	int iTabIndex;

	/// <summary>
	/// Each mode's value is a quest type value, so OpenWindow(mode) opens the matching tab.
	/// </summary>
	public enum EWindowMode { Daily = (int)ResQuest.EQuestType.Day, Event = (int)ResQuest.EQuestType.QEvent }
	WebProtocol_QuestGetInfo QuestPtc = null;

	//=========================================================
	public override void Init()
	{
		//=================================

		//부모의 카매라 설정
		UIAnchor[] Anchors = this.gameObject.GetComponentsInChildren<UIAnchor>();

		GameObject uiCamera = null;

		// Prefers the message camera and falls back to the general UI camera; if neither exists,
		// the popup keeps its parent and the anchors keep their cameras.
		uiCamera = GameObject.FindGameObjectWithTag("UIMsgCamera");
		if ( uiCamera == null)
		{
			uiCamera = GameObject.FindGameObjectWithTag("UICamera");
		}

		if (uiCamera != null)
		{
			this.gameObject.transform.parent = uiCamera.transform;
			// The layer is set to the camera's layer so that camera renders the popup.
			NGUITools.SetLayer (this.gameObject, uiCamera.layer);
			this.gameObject.transform.localPosition = Vector3.zero;
			this.gameObject.transform.localRotation = Quaternion.identity;
			this.gameObject.transform.localScale = Vector3.one;
			for (int i=0;i<Anchors.Length;++i)
			{
				Anchors[i].uiCamera = uiCamera.GetComponent<Camera>();
			}
		}

		//=========================================================
		Transform trPnNaGaYo = transform.FindChild("Anchor_Center/PnRoot/PN_NaGaYo");
		LbCompleteCount = trPnNaGaYo.FindChild("LB_CompleteCount").GetComponent<UILabel>();
		trPnNaGaYo.FindChild("LbGameCenter").GetComponent<UILabel>().text = Localization.Get("GooglePlayAchive");

		trPnNaGaYo.FindChild("GameCenterIcon").GetComponent<UISprite>().spriteName = "PlayGameIcon";
			
		PnAchieve = transform.FindChild("Anchor_Center/PnRoot/PN_AchieveList").GetComponent<UIScrollView>();
		AchieveGrid = PnAchieve.transform.FindChild("AchieveGrid").GetComponent<UIGrid>();
		Tabs = transform.FindChild("Anchor_Center/PnRoot/AchieveTabs").GetComponent<UIButton_Tab>();



		//============================================
		//			최신 공식 
		//============================================
		for (int i = 0; i < QuestList.Length; ++i)
		{
			// The lists must exist before PrecacheAchieveList adds rows to them.
			QuestList[i] = new List<UIAchieveInfo>();
		}
		PrecacheAchieveList(5, ResQuest.EQuestType.Normal);
		PrecacheAchieveList(5, ResQuest.EQuestType.Day);
		PrecacheAchieveList(5, ResQuest.EQuestType.Week);
		PrecacheAchieveList(5, ResQuest.EQuestType.QEvent);

		// Fetched once; if it is null, OpenWindow sends no request and the window is never shown.
		QuestPtc = (WebProtocol_QuestGetInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_QuestGetInfo));
	}

	//=========================================================
	public override void PressBackKey()
	{
		OnCloseAchieve();
	}
	//=========================================================
	public void AttachItem(Transform tr)
	{
		tr.parent = AchieveGrid.transform;
	}

	//====================================================
	public void RepositionItems()
	{
		AchieveGrid.repositionNow = true;
	}
	//====================================================

	//=========================================================
	//		최신 공식
	//=========================================================
	public void OpenWindow(EWindowMode eMode)
	{
		OpenWindow((int)eMode);
	}

	/// <summary>
	/// Only stores the tab and the result delegate and sends the request; the window becomes
	/// visible in AckGetQuestInfo once a reply with error code 0 arrives.
	/// </summary>
	public void OpenWindow(int InTabIndex = 0, ResultDelegate resultDele = null)
	{
		iTabIndex = InTabIndex;

		if(QuestPtc != null)
		{
			// AckGetQuestInfo is passed as both callbacks and acts only when the error code is 0.
			QuestPtc.Request(AckGetQuestInfo, AckGetQuestInfo);
		}

		UIButton.DisableAll = false;

		delegateFunc = resultDele;

	}

	//=========================================================
	void AckGetQuestInfo(int iErrorCode)
	{
		// On a nonzero error nothing changes, so a closed window stays closed.
		if (iErrorCode == 0)
		{
			ClearAllList();

			int iCompleteCount = 0;
			for (int i = 0; i < QuestPtc.QuestList.Count; ++i)
			{
				ResQuest quest = ResouceManager.instance.GetResQuest(QuestPtc.QuestList[i].QuestIdx, QuestPtc.QuestList[i].Qualification);
				// Quests with no matching resource are skipped and not counted.
				if (quest == null)
					continue;

				//============================================
				//		이벤트퀘스트는 일단 안보이게 처리함
				//============================================
				if (QuestPtc.QuestList[i].type == ResQuest.EQuestType.SQEvent)
					continue;


				// Counts levels past the first, e.g. a quest at Level 3 adds 2; it is counted even
				// when SetAchieveListInfo later drops the row.
				iCompleteCount += (quest.Level - 1);

				SetAchieveListInfo
					(quest, QuestPtc.QuestList[i].Qualification, QuestPtc.QuestList[i].type);
			}
			// The server list is cleared once consumed, so a later reply starts from an empty
			// list.
			QuestPtc.QuestList.Clear();

			// Reselects the tab chosen in OpenWindow after all rows are filled.
			Tabs.ForceClickTab(iTabIndex);
			LbCompleteCount.text = string.Format(Localization.Get("QuestNaGaYo"), iCompleteCount, ResouceManager.instance.GetQuestNum());

			if (gameObject.activeSelf == false)
				gameObject.SetActive(true);
		}
	}

	public void DelegatedOnClickTabAchieve(int TabIdx, int OldTabIdx)
	{
		// Clicking the current tab again keeps its rows and only reactivates them.
		if (OldTabIdx != TabIdx)
		{
			// Tab indices are cast straight to quest types, so tab order must follow the type
			// values.
			DisableQuestList((ResQuest.EQuestType)OldTabIdx);
		}

		CurrentQuestType = (ResQuest.EQuestType)TabIdx;
		ActiveList(CurrentQuestType);
	}

	//=========================================================
	void PrecacheAchieveList(int Count, ResQuest.EQuestType type)
	{
		//=========================================================
		for (int i=0;i<Count;++i)
		{
			// Each call loads the prefab and instantiates Count rows under the grid, each reset to
			// the grid's local origin and scale.
			GameObject Object = Instantiate(Resources.Load("Prefabs/UI/AchieveItem"), Vector3.zero, Quaternion.identity) as GameObject;

			Transform tr = Object.transform;
			tr.parent = AchieveGrid.transform;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;
			
			UIAchieveInfo info = Object.GetComponent<UIAchieveInfo>();
			info.InitUI();

			//============================================
			//			최신 공식
			//============================================
			QuestList[(int)type].Add(info);
			// Rows stay hidden until ActiveList shows the used ones.
			Object.SetActive(false);
		}
	}

	private void ActiveList(ResQuest.EQuestType type)
	{
		//============================================
		//			최신 공식
		//============================================
		for (int i = 0; i < ItemCount[(int)type]; ++i)
		{
			QuestList[(int)type][i].gameObject.SetActive(true);
		}
		//=========================================================

		AchieveGrid.repositionNow = true;
		// After the grid repositions, the scroll view goes back to its start.
		PnAchieve.ResetPosition();
	}

	/// <summary>
	/// Drops a quest whose message reward has no message or item resource, or whose other reward
	/// has a count of 0; otherwise fills the next free row of its type.
	/// </summary>
	void SetAchieveListInfo(ResQuest quest, int Qualification, ResQuest.EQuestType type)
	{
		//============================================
		if (quest.RewardType == ResQuest.ERwardType.Message)
		{
			// Item
			ResMessage resmsg = ResouceManager.instance.GetResMessage(quest.Category, quest.Type);
			if (resmsg == null)
				return;

			int iItemIndex = resmsg.ItemIndex;
			ItemRes itemres = ResouceManager.instance.GetResItem(iItemIndex);
			if (itemres == null)
				return;
		}
		else
		{
			if (quest.RewardCount == 0)
				return;
		}
		//============================================

		if (ItemCount[(int)type] >( QuestList[(int)type].Count - 1) )
		{
			PrecacheAchieveList(5, type);
		}
		// The row's index within its list is passed as the last argument.
		QuestList[(int)type][ItemCount[(int)type]].SetData(quest, Qualification, type, ItemCount[(int)type]);
		++ItemCount[(int)type];
	}

	//===========================================
	//	최신 공식
	//		- 갯수는 forsize가 언제끝날지 모르니 
	//		  모두 초기화 하자.
	//===========================================
	void ClearAllList()
	{
		// All four types are reset, and every pooled row is hidden, not just the used ones.
		for (int i = 0; i < 4; ++i)
		{
			ItemCount[i] = 0;

			for (int j = 0; j < QuestList[i].Count; ++j )
			{
				QuestList[i][j].gameObject.SetActive(false);
			}
		}
	}

	void DisableQuestList(ResQuest.EQuestType type)
	{
		//============================================
		for (int i = 0; i < ItemCount[(int)type]; ++i)
		{
			// Each used row clears its completion list before it is hidden.
			QuestList[(int)type][i].ClearCompleteList();
			QuestList[(int)type][i].gameObject.SetActive(false);
		}
		//=========================================================
	}

	//=========================================================
	public void OnClickGameCenterAchieve()
	{
		PlayGameCenterManager.Instance.ShowAchievementsUI();
	}

	public void OnCloseAchieve()
	{
		CloseWindow(true);
	}
}
