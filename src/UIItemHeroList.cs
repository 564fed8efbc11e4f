/*
 * A list row that shows one hero's level, enchant, name, portrait, class and grade, and holds two
 * groups of equip slots: three equipment slots and six badge slots. Init must run first: it binds
 * child widgets by name, gets ItemMngUI from the given parent object, and initializes every slot
 * with the row index and its own slot number. ChangeUIType then shows exactly one of the two
 * groups, and SetHeroInfo stores the hero and fills that group's slots from AccountInfo.
 * UnEquipSlot, ActiveAllSlot and ClearAllSlot pick their array by which group is currently active,
 * so they depend on the last ChangeUIType call.
 */
using UnityEngine;

public class UIItemHeroList : MonoBehaviour
{
	// the member variables
	// 케릭터 레벨 }
	UILabel LB_HeroLevel;
	// 캐릭터 단련 }
	UILabel LB_HeroEnchant;
	// 캐릭터 이름 }
	UILabel LB_HeroName;
	// 캐릭터 직업 이미지 }
	UISprite SP_HeroImage;    
	// 캐릭터 직업 클래스 정보 }
	UISprite SP_HeroClass;
	// 캐릭터 성급 정보 }
	UISprite SP_HeroGrade;
	/// <summary>
	/// Parent of the equipment slots. Its active flag is what IsDisplayEquipmentItem reads, so it
	/// decides which array the slot methods act on.
	/// </summary>
	GameObject Gm_EquipmentGroup; 
	GameObject Gm_BadgeGroup; 
	//
	public HeroInfo heroInfo;
	public ItemMngUI ParentMng;
	public UIItemEquipSlot[] itemSlot;		// 아이템 장비 슬롯 }
	public UIItemEquipSlot[] badgeSlot;		// 문장 장비 슬롯 }

	/// <summary>
	/// Indexes into itemSlot. Max is the array length, 3.
	/// </summary>
	enum EItemSlot
	{
		Weapon = 0,
		Armor = 1,
		Acces = 2,
		Max = 3,
	};

	/// <summary>
	/// Indexes into badgeSlot. The members count up from 0, so Max is 6, the length of badgeSlot.
	/// </summary>
	enum EBadgeSlot
	{
		GuardianBadge = 0,
		ChampionBadge,
		MagicalpowersBadge,
		CureBadge,
		HeavenBadge,
		HellBadge,
		Max
	}

	/// <summary>
	/// With None, SetHeroInfo only stores the hero. ChangeUIType treats None like BadgeBox, because
	/// only EquipmentBox turns the equipment group on.
	/// </summary>
	public enum EUIType
	{
		None = 0,
		EquipmentBox = 1,		// 아이템 장착가능 리스트 }
		BadgeBox = 2,			// 문장 장착가능 리스트 }

	};

	/// <summary>
	/// InListIndex goes to every slot so each slot knows its row. The slot number passed is the
	/// enum index within its own array, so badge numbers also start at 0. A missing child name
	/// makes Find return null, and the GetComponent call that follows then throws.
	/// </summary>
	public void Init( int InListIndex , GameObject InParentMng)
	{
		Transform findObject = this.transform;
		
		// UI 연결 과정.
		LB_HeroLevel = findObject.FindChild("LB_HeroLevel").GetComponent<UILabel>();
		LB_HeroEnchant = findObject.FindChild("LB_HeroEnchant").GetComponent<UILabel>();
		LB_HeroName = findObject.FindChild("LB_HeroName").GetComponent<UILabel>();
		SP_HeroImage = findObject.FindChild("SP_HeroImage").GetComponent<UISprite>();
		SP_HeroClass = findObject.FindChild("SP_HeroClass").GetComponent<UISprite>();
		SP_HeroGrade = findObject.FindChild("SP_HeroGrade").GetComponent<UISprite>();

		// 부모 매니저 스크립트 연결
		ParentMng = InParentMng.GetComponent<ItemMngUI>();

		// 장비 슬롯 게임오브젝트 연결.
		Gm_EquipmentGroup = transform.FindChild("EquipmentGroup").gameObject;
		Transform findSlotObject = Gm_EquipmentGroup.transform;

		Gm_BadgeGroup = transform.FindChild("BadgeGroup").gameObject;
		Transform findBadgeSlotObject = Gm_BadgeGroup.transform;

		
		// 장비 슬롯 연결.
		itemSlot = new UIItemEquipSlot[(int)EItemSlot.Max];
		// SP_ItemSlot01 to 03 map to Weapon, Armor and Acces. SP_BadgeSlot01 to 06 below map in
		// EBadgeSlot order.
		itemSlot[(int)EItemSlot.Weapon] = findSlotObject.FindChild("SP_ItemSlot01").GetComponent<UIItemEquipSlot>();
		itemSlot[(int)EItemSlot.Weapon].init(InListIndex, (int)EItemSlot.Weapon, ParentMng);

		itemSlot[(int)EItemSlot.Armor] = findSlotObject.FindChild("SP_ItemSlot02").GetComponent<UIItemEquipSlot>();
		itemSlot[(int)EItemSlot.Armor].init(InListIndex, (int)EItemSlot.Armor, ParentMng);

		itemSlot[(int)EItemSlot.Acces] = findSlotObject.FindChild("SP_ItemSlot03").GetComponent<UIItemEquipSlot>();
		itemSlot[(int)EItemSlot.Acces].init(InListIndex, (int)EItemSlot.Acces, ParentMng);
		
		badgeSlot = new UIItemEquipSlot[(int)EBadgeSlot.Max];
		badgeSlot[(int)EBadgeSlot.GuardianBadge] = findBadgeSlotObject.FindChild("SP_BadgeSlot01").GetComponent<UIItemEquipSlot>();
		badgeSlot[(int)EBadgeSlot.GuardianBadge].init(InListIndex, (int)EBadgeSlot.GuardianBadge, ParentMng);

		badgeSlot[(int)EBadgeSlot.ChampionBadge] = findBadgeSlotObject.FindChild("SP_BadgeSlot02").GetComponent<UIItemEquipSlot>();
		badgeSlot[(int)EBadgeSlot.ChampionBadge].init(InListIndex, (int)EBadgeSlot.ChampionBadge, ParentMng);

		badgeSlot[(int)EBadgeSlot.MagicalpowersBadge] = findBadgeSlotObject.FindChild("SP_BadgeSlot03").GetComponent<UIItemEquipSlot>();
		badgeSlot[(int)EBadgeSlot.MagicalpowersBadge].init(InListIndex, (int)EBadgeSlot.MagicalpowersBadge, ParentMng);

		badgeSlot[(int)EBadgeSlot.CureBadge] = findBadgeSlotObject.FindChild("SP_BadgeSlot04").GetComponent<UIItemEquipSlot>();
		badgeSlot[(int)EBadgeSlot.CureBadge].init(InListIndex, (int)EBadgeSlot.CureBadge, ParentMng);

		badgeSlot[(int)EBadgeSlot.HeavenBadge] = findBadgeSlotObject.FindChild("SP_BadgeSlot05").GetComponent<UIItemEquipSlot>();
		badgeSlot[(int)EBadgeSlot.HeavenBadge].init(InListIndex, (int)EBadgeSlot.HeavenBadge, ParentMng);

		badgeSlot[(int)EBadgeSlot.HellBadge] = findBadgeSlotObject.FindChild("SP_BadgeSlot06").GetComponent<UIItemEquipSlot>();
		badgeSlot[(int)EBadgeSlot.HellBadge].init(InListIndex, (int)EBadgeSlot.HellBadge, ParentMng);

	}

	/// <summary>
	/// The two groups are always set to opposite states, so exactly one is active afterwards. For
	/// example, BadgeBox hides the equipment group and shows the badge group.
	/// </summary>
	public void ChangeUIType( EUIType InUIType )
	{
		bool bIsEquipInven = (InUIType == EUIType.EquipmentBox);

		Gm_EquipmentGroup.SetActive( bIsEquipInven );
		Gm_BadgeGroup.SetActive( !bIsEquipInven );
	}

	/// <summary>
	/// heroInfo is assigned before the refresh because the Update methods read it. InEquipState
	/// true fills slots through EquipSlot, and false fills them through SetEquipSlot.
	/// </summary>
	public void SetHeroInfo( EUIType InUIType , HeroInfo hi, bool InEquipState = true )
	{
		heroInfo = hi;
		
		switch( InUIType )
		{
		case EUIType.EquipmentBox:
			UpdateEquipmentData( InEquipState );
			break;

		case EUIType.BadgeBox:
			UpdateBadgeData( InEquipState );
			break;
		}

	}	
	
	/// <summary>
	/// Slot indexes whichever array is visible: 0 to 2 for equipment, 0 to 5 for badges.
	/// </summary>
	public void UnEquipSlot( int Slot )
	{
		if( IsDisplayEquipmentItem() )
		{
			itemSlot[ Slot ].UnEquipSlot();
		}
		else
		{
			badgeSlot[ Slot ].UnEquipSlot();
		}
		
	}

	/// <summary>
	/// Unlike UnEquipSlot, this casts Slot to Itemable.EEquipSlot and maps each name to a fixed
	/// array index, so it ignores which group is visible. For example, ChampionBadge goes to
	/// badgeSlot[1]. A value with no matching case does nothing.
	/// </summary>
	public void ActiveSlot(int Slot, bool bActive)
	{
		Itemable.EEquipSlot itemSlot = (Itemable.EEquipSlot)Slot;
		switch(itemSlot)
		{
		case Itemable.EEquipSlot.Weapon:
			this.itemSlot[0].ActiveSlot(bActive);
			break;
		case Itemable.EEquipSlot.Armor:
			this.itemSlot[1].ActiveSlot(bActive);
			break;
		case Itemable.EEquipSlot.Acces:
			this.itemSlot[2].ActiveSlot(bActive);
			break;
		case Itemable.EEquipSlot.GuardianBadge:
			this.badgeSlot[0].ActiveSlot(bActive);
			break;
		case Itemable.EEquipSlot.ChampionBadge:
			this.badgeSlot[1].ActiveSlot(bActive);
			break;
		case Itemable.EEquipSlot.MagicalpowersBadge:
			this.badgeSlot[2].ActiveSlot(bActive);
			break;
		case Itemable.EEquipSlot.CureBadge:
			this.badgeSlot[3].ActiveSlot(bActive);
			break;
		case Itemable.EEquipSlot.HeavenBadge:
			this.badgeSlot[4].ActiveSlot(bActive);
			break;
		case Itemable.EEquipSlot.HellBadge:
			this.badgeSlot[5].ActiveSlot(bActive);
			break;
		}
	}

	/// <summary>
	/// Only the visible group's slots are changed. Null arrays and null entries are skipped.
	/// </summary>
	public void ActiveAllSlot(bool bActive)
	{
		if( IsDisplayEquipmentItem() )
		{
			if( itemSlot != null )
			{
				for( int i = 0 ; i < itemSlot.Length ; ++i )
				{
					if ( itemSlot[i] != null)
						itemSlot[i].ActiveSlot(bActive);
				}
			}
		}
		else
		{
			if( badgeSlot != null )
			{
				for( int i = 0 ; i < badgeSlot.Length ; ++i )
				{
					if ( badgeSlot[i] != null)
						badgeSlot[i].ActiveSlot(bActive);
				}
			}
		}
	}

	/// <summary>
	/// Resets FilledSlot and EquipItem directly rather than calling UnEquipSlot. Slots in the
	/// hidden group keep their contents.
	/// </summary>
	public void ClearAllSlot()
	{
		if( IsDisplayEquipmentItem() )
		{
			if( itemSlot != null )
			{
				for( int i = 0 ; i < itemSlot.Length ; ++i )
				{
					if ( itemSlot[i] != null)
					{
						itemSlot[i].FilledSlot = false;
						itemSlot[i].EquipItem = null;
					}
				}
			}
		}
		else
		{
			if( badgeSlot != null )
			{
				for( int i = 0 ; i < badgeSlot.Length ; ++i )
				{
					if ( badgeSlot[i] != null)
					{
						badgeSlot[i].FilledSlot = false;
						badgeSlot[i].EquipItem = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes the hero's labels and sprites. The localized "Level" and "Enchant" texts are used as
	/// format strings with the value as the argument. The name depends on Transcend, and the star
	/// sprite on the integer grade plus Is2ndTranscend.
	/// </summary>
	void UpdateHeroData()
	{
		ResCreature hero = ResouceManager.instance.GetRes(heroInfo.ResID);

		// The string builder is shared through Utility.Game, so it is emptied before each use to
		// drop text left by any earlier caller.
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("Level"), (int)heroInfo.Level );
		LB_HeroLevel.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat( Localization.Get("Enchant") , (int)heroInfo.Enchant );		
		LB_HeroEnchant.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;			
		LB_HeroName.text = hero.GetHeroName( heroInfo.Transcend );
						
		SP_HeroImage.spriteName = hero.IconName;
		SP_HeroClass.spriteName = Utility.Game.GetClassIconName( hero.Class );

		int iSortGrade = (int)heroInfo.Grade;

		SP_HeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( iSortGrade, heroInfo.Is2ndTranscend );
	}

	/// <summary>
	/// Each badge ID is looked up in AccountInfo and placed at its EBadgeSlot index: Guardian 0,
	/// Champion 1, Magicalpowers 2, Cure 3, Heaven 4, Hell 5. The calls run out of index order, but
	/// each index is filled exactly once.
	/// </summary>
	public void UpdateBadgeData( bool InEquipState = true )
	{
		UpdateHeroData();

		// 슬롯의 아이템 데이터를 셋팅해 준다.
		if( InEquipState )
		{
			Itemable badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.GuardianBadgeID);
			
			badgeSlot[0].EquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.MagicalpowersBadgeID);
			badgeSlot[2].EquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.CureBadgeID);
			badgeSlot[3].EquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.ChampionBadgeID);
			badgeSlot[1].EquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.HeavenBadgeID);
			badgeSlot[4].EquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.HellBadgeID);
			badgeSlot[5].EquipSlot(badgeData);
		}

		//문장 장착 가능 리스트
		else
		{
			// This branch is for the list of badges that can be equipped, so it uses SetEquipSlot
			// instead of EquipSlot.
			Itemable badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.GuardianBadgeID);
			
			badgeSlot[0].SetEquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.MagicalpowersBadgeID);
			badgeSlot[2].SetEquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.CureBadgeID);
			badgeSlot[3].SetEquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.ChampionBadgeID);
			badgeSlot[1].SetEquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.HeavenBadgeID);
			badgeSlot[4].SetEquipSlot(badgeData);
			
			badgeData = Singleton<AccountInfo>.instance.GetBadge(heroInfo.HellBadgeID);
			badgeSlot[5].SetEquipSlot(badgeData);
		}
	
	}
	
	/// <summary>
	/// Loads the weapon, armor and accessory into indices 0, 1 and 2 from AccountInfo, using
	/// EquipSlot or SetEquipSlot depending on InEquipState.
	/// </summary>
	public void UpdateEquipmentData( bool InEquipState = true )
	{
		UpdateHeroData();

		// 슬롯의 아이템 데이터를 셋팅해 준다.
		if( InEquipState )
		{
			EquipmentInfo equipmentData = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.WeaponID);
			
			itemSlot[0].EquipSlot(equipmentData);
			
			equipmentData = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.ArmorID);
			itemSlot[1].EquipSlot(equipmentData);
			
			equipmentData = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.AccessoryID);
			itemSlot[2].EquipSlot(equipmentData);
		}

		// 장비 장착 가능 리스트
		else
		{
			EquipmentInfo equipmentData = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.WeaponID);
			
			itemSlot[0].SetEquipSlot(equipmentData);
			
			equipmentData = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.ArmorID);
			itemSlot[1].SetEquipSlot(equipmentData);
			
			equipmentData = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.AccessoryID);
			itemSlot[2].SetEquipSlot(equipmentData);
		}
		
	}

	// 캐릭터의 아이템 슬롯들이 보임 상태 인지 체크
	public bool IsDisplayEquipmentItem()
	{
		// activeSelf reads only this object's own flag. It can be true while a parent is inactive.
		bool bState = true;

		return Gm_EquipmentGroup.activeSelf == bState;
	}

	// 캐릭터의 문장 슬롯이 보임 상태인지 체크
	public bool IsDisplayBadgeItem()
	{
		bool bState = true;
		
		return Gm_BadgeGroup.activeSelf == bState;
	}
}
