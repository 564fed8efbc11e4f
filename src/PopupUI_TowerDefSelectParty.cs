/*
 * Lets the player pick up to three of their own heroes as tower-defense party members. When a
 * current deck exists, opening builds the candidate list from owned heroes, dropping enchant-only
 * heroes and any hero whose creature group already appears in the deck. It then sorts the list and
 * auto-selects the first heroes with distinct groups. The draggable panel shows the list through
 * the create and update callbacks, and clicks toggle selection under the same group rule. Confirm
 * turns the selection into battleFriends entries, and closing clears both lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupUI_TowerDefSelectParty : Singleton_PrefabUI<PopupUI_TowerDefSelectParty>
{
	private UIDraggablePanelEx	PnDrag		= null;
	private UIGrid				Grid		= null;
	
	/// <summary>
	/// Candidates in display order; list item indexes point into this list.
	/// </summary>
	private List<HeroInfo>		TotalHeroList		= new List<HeroInfo>();
	/// <summary>
	/// Current picks, oldest first. OnClick_Hero drops the oldest to make room when three are
	/// already picked.
	/// </summary>
	private List<HeroInfo>		SelectedHeroList	= new List<HeroInfo>();

	public override void Init()
	{
		GameObject panelRoot		= this.gameObject.transform.FindChild("Anchor_Center/Panel_Root").gameObject;
		GameObject panelRight		= panelRoot.transform.FindChild("Panel_Right").gameObject;
		
		// ScrollView
		PnDrag						= panelRight.transform.FindChild("Panel_FriendList").GetComponent<UIDraggablePanelEx>();
		Grid						= panelRight.transform.FindChild("Panel_FriendList/Grid").GetComponent<UIGrid>();
		
		gameObject.SetActive(false);
	}

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		
		// 업데이트 된 친구 데이터를 표시한다.
		UpdateHeroList();		
	}

	private void UpdateHeroList()
	{
		TotalHeroList.Clear();

		// The deck is fetched only to skip the scan when there is none, which leaves the list
		// empty. IsShowHeroList reads the deck itself.
		DeckInfo deck		= Singleton<AccountInfo>.instance.GetCurrentDeckInfo();
		if(deck != null)
		{
			foreach(KeyValuePair<string, HeroInfo> heroItem in Singleton<AccountInfo>.instance.heroes)
			{
				if( IsShowHeroList(heroItem.Value) == false )
					continue;

				TotalHeroList.Add( heroItem.Value );
			}
		}

		TotalHeroList.Sort(HeroSortDelegate);
		
		// The selection is rebuilt after sorting, so the auto-pick favours heroes that rank first
		// in HeroSortDelegate's order.
		SelectedHeroList.Clear();
		AutoClick_SelectHero();

		PnDrag.Init(TotalHeroList.Count, NotifyUpdateHero, NotifyCreateHero, null );
	}
	
	/// <summary>
	/// Walks candidates in sorted order, adding each one whose group differs from every pick, and
	/// stops once three picks with a UID exist. Example: groups A, A, B, C, D give picks A, B, C.
	/// </summary>
	public void AutoClick_SelectHero()
	{
		for( int i = 0; i < TotalHeroList.Count; i ++ )
		{
			int selectedCount					= 0;
			for (int j = 0; j < SelectedHeroList.Count; j++)
			{
				if( string.IsNullOrEmpty( SelectedHeroList[j].UID ) )
					continue;
				
				selectedCount++;
			}
			
			if(2 < selectedCount)
				return;
			
			if( IsAddHeroList( TotalHeroList[i]) == true )
			{
				SelectedHeroList.Add( TotalHeroList[i] );
			}
		}
	}
		
	/// <summary>
	/// Returns false when any other pick with a UID shares the target's creature group. A pick with
	/// the target's own UID is ignored, and picks whose creature data is missing are not compared.
	/// </summary>
	private bool IsAddHeroList(HeroInfo target)
	{
		for(int iSelected = 0; iSelected < SelectedHeroList.Count; iSelected++)
		{
			if( string.IsNullOrEmpty(SelectedHeroList[iSelected].UID) == true)
				continue;

			// 선택한 캐릭 본인이면 같은 웅켱이 체크 하지 말아라
			if(string.Equals(SelectedHeroList[iSelected].UID,target.UID) == true )
				continue;

			// 기존에 선택된 인원 선택한 몬스터와 비교해서 GroupID 가 같으면 false
			HeroInfo mInfo2						= Singleton<AccountInfo>.instance.GetHero(SelectedHeroList[iSelected].UID);
			ResCreature res2					= ResouceManager.instance.GetRes(mInfo2.ResID);
			if(res2 == null)
				continue;
						
			HeroInfo mInfo3						= Singleton<AccountInfo>.instance.GetHero(target.UID);
			ResCreature res3					= ResouceManager.instance.GetRes(mInfo3.ResID);
			if(res3 == null)
				continue;
						
			if(res2.GroudID == res3.GroudID)
			{
				return false;
			}
			
		}
		
		return true;
	}

	private void NotifyCreateHero(UIListItem item)
	{
		HeroElement_Select element = item.Target.GetComponent<HeroElement_Select>();
		if (element != null)
		{
			element.ParentUI = this.gameObject;
		}
	}

	/// <summary>
	/// Items are reused while scrolling, so each update rebinds the hero and resets the selection
	/// mark before checking whether that hero object is picked.
	/// </summary>
	private void NotifyUpdateHero(UIListItem item, int index)
	{
		HeroElement_Select element = item.Target.GetComponent<HeroElement_Select>();
		if (element != null)
		{
			element.SetHeroInfo(TotalHeroList[index]);
			element.SelectFriend(false);

			for (int i = 0; i < SelectedHeroList.Count; i++)
			{
				if (SelectedHeroList[i] == TotalHeroList[index])
				{
					element.SelectFriend(true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Each pick becomes a FriendBattleInfo keyed by its position ("0", "1", ...) and carries the
	/// hero's equipment and badges looked up from the account. The shared string builder is emptied
	/// before each key and after the loop.
	/// </summary>
	public void OnClick_Confirm()
	{
		Singleton<AccountInfo>.instance.battleFriends.Clear();		
		for(int i = 0 ; i < SelectedHeroList.Count; i++)
		{
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("{0}", i );
			FriendBattleInfo info										= new FriendBattleInfo(Utility.Game.stringBuilder.ToString());
			info.heroInfo												= SelectedHeroList[i];
			info.WeaponInfo												= Singleton<AccountInfo>.instance.GetEquipment(SelectedHeroList[i].WeaponID);
			info.ArmorInfo												= Singleton<AccountInfo>.instance.GetEquipment(SelectedHeroList[i].ArmorID);
			info.AccessoryInfo											= Singleton<AccountInfo>.instance.GetEquipment(SelectedHeroList[i].AccessoryID);
			info.GuardianBadge											= Singleton<AccountInfo>.instance.GetBadge(SelectedHeroList[i].GuardianBadgeID);
			info.ChampionBadge											= Singleton<AccountInfo>.instance.GetBadge(SelectedHeroList[i].ChampionBadgeID);
			info.MagicalpowersBadge 									= Singleton<AccountInfo>.instance.GetBadge(SelectedHeroList[i].MagicalpowersBadgeID);
			info.CureBadge												= Singleton<AccountInfo>.instance.GetBadge(SelectedHeroList[i].CureBadgeID);
			info.HeavenBadge											= Singleton<AccountInfo>.instance.GetBadge(SelectedHeroList[i].HeavenBadgeID);
			info.HellBadge												= Singleton<AccountInfo>.instance.GetBadge(SelectedHeroList[i].HellBadgeID);
		
			Singleton<AccountInfo>.instance.battleFriends.Add(info);
		}

		Utility.Game.stringBuilder.Length = 0;
		CloseWindow(true);
	}

	public void OnClick_Cancel()
	{
		CloseWindow(false);
	}

	/// <summary>
	/// Clicking a picked hero removes it. Clicking another hero with three picked drops the oldest
	/// first, then adds the new one only if its group is free, so a rejected click still loses the
	/// oldest pick.
	/// </summary>
	public void OnClick_Hero(GameObject Clicked)
	{
		if(Clicked == null)
			return;

		HeroElement_Select element			= Clicked.GetComponent<HeroElement_Select>();
		if(element != null)
		{
			UIScrollListItem item			= element.GetComponent<UIScrollListItem>();
			HeroInfo selectInfo				= TotalHeroList[item.ListItem.nIndex];
			if(selectInfo == null)
				return;				

			// 선택 했던 리스트이면 제외 시키고, 
			if (element.bSelected == true)
			{
				for (int i = 0; i < SelectedHeroList.Count; i++)
				{
					if (SelectedHeroList[i] == selectInfo)
					{
						SelectedHeroList.RemoveAt(i);
						break;
					}
				}
			}
			// 새로 선택한 리스트 이면 추가 시킨다
			else
			{
				if (3 <= SelectedHeroList.Count)
				{
					SelectedHeroList.RemoveAt(0);
				}
				
				if( IsAddHeroList( selectInfo ) == true )
				{
					SelectedHeroList.Add(selectInfo);
				}
			}

			// 다시 그린다
			PnDrag.RefreshAll();
		}
	}

	/// <summary>
	/// Hides enchant-only heroes, heroes without creature data, and heroes sharing a creature group
	/// with any hero in the current deck.
	/// </summary>
	private bool IsShowHeroList( HeroInfo hInfo )
	{
		if(hInfo.IsOnlyEnchant == true)
			return false;

		// 덱정보 가져오기
		DeckInfo deckInfo			= Singleton<AccountInfo>.instance.GetCurrentDeckInfo();
		
		// 덱에 이미 포함된 친구 중복표시하지 않기
		ResCreature res				= ResouceManager.instance.GetRes(hInfo.ResID);
		ResCreature tempRes			= null;
		if(res == null)
			return false;

		int Index					= res.Index;
		int GroupID					= res.GroudID;
		
		for(int iSlot = 0; iSlot < deckInfo.Length; iSlot++)
		{
			string 슬롯Slot			= deckInfo.GetSlot(iSlot);
			if ( string.IsNullOrEmpty(슬롯Slot) == true )
				continue;

			HeroInfo slotInfo		= Singleton<AccountInfo>.instance.GetHero(슬롯Slot);
			if (slotInfo != null)
			{				
				tempRes				= ResouceManager.instance.GetRes(slotInfo.ResID);
			}
			
			if(tempRes == null)
				continue;
			
			if(tempRes.GroudID == GroupID)
			{
				return false;
			}
		}		
		
		return true;
	}

	/// <summary>
	/// Clears both lists after the base close so the next open starts from a fresh build.
	/// </summary>
	public override void CloseWindow(bool bConfirm = true)
	{
		base.CloseWindow(bConfirm);
		TotalHeroList.Clear();
		SelectedHeroList.Clear();
	}	
	/// <summary>
	/// Orders by Grade, Transcend, Level and Enchant, each higher first, then by hero name
	/// ascending. Heroes with the same UID compare equal.
	/// </summary>
	private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		if(h1.UID == h2.UID)
			return 0;
		
		if (h1.Grade > h2.Grade)
		{
			return -1;
		}
		else if (h1.Grade < h2.Grade)
		{
			return 1;
		}
		
		if (h1.Transcend > h2.Transcend)
		{
			return -1;
		}
		else if (h1.Transcend < h2.Transcend)
		{
			return 1;
		}
		
		if (h1.Level > h2.Level)
		{
			return -1;
		}
		else if (h1.Level < h2.Level)
		{
			return 1;
		}
		
		if (h1.Enchant > h2.Enchant)
		{
			return -1;
		}
		else if (h1.Enchant < h2.Enchant)
		{
			return 1;
		}
		
		ResCreature res1 = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature res2 = ResouceManager.instance.GetRes(h2.ResID);
		return string.Compare(res1.GetHeroName(h1.Transcend), res2.GetHeroName(h2.Transcend));
	}	
}
