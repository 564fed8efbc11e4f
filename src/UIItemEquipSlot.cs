/*
 * Drives one equipment slot widget on an item screen. init caches child objects by name and hides
 * them. SetEquipSlot or EquipSlot then store an item, and UpdateSlot draws its icon, its grade
 * background and either an enchant label or badge option counts. UnEquipSlot clears the item's
 * equipped flag and hides the slot. Clicks are passed to ItemMng. init must run first, because
 * every other method uses the cached SlotInfo or SpActiveSlot.
 */
using UnityEngine;

public class UIItemEquipSlot : MonoBehaviour {
	public	int				HeroListIndex;
	public	int				SlotListIndex;
	public	GameObject		ParentHero;

	public	bool			bActiveSlot;

	public	Itemable		EquipItem		= null;

	public	UISprite		sp;
	public	UILabel			lb;
	public	UILabel			OptionCountNormal;
	public	UILabel			OptionCountUnique;

	UISprite 	SpBG;
	UISprite	SpEventMark;

	public	bool			FilledSlot		= false;

	public	ItemMngUI		ItemMng;

	GameObject SlotInfo;
	GameObject SpActiveSlot;

	/// <summary>
	/// Leaves the slot empty, hidden and not highlighted. Only the option-count labels and the
	/// event mark are optional; if their child is missing they stay null.
	/// </summary>
	public void	init(int Index, int SlotIndex, ItemMngUI InItemMng ){
		ItemMng = InItemMng;

		SlotInfo  = this.transform.FindChild("SlotInfo").gameObject;
		SpActiveSlot = this.transform.FindChild("SP_ActiveSlot").gameObject;

		SpActiveSlot.SetActive( false );

		sp		= SlotInfo.transform.FindChild( "SP_ItemImage" ).GetComponent<UISprite>();
		lb		= SlotInfo.transform.FindChild( "LB_Grade" ).GetComponent<UILabel>();
		SpBG	= SlotInfo.transform.FindChild( "SP_GradeBG" ).GetComponent<UISprite>();
		if (null != SlotInfo.transform.FindChild("LB_OptionCountNormal")){
			OptionCountNormal = SlotInfo.transform.FindChild( "LB_OptionCountNormal" ).GetComponent<UILabel>();
			OptionCountNormal.gameObject.SetActive(false);
		}
		if (null != SlotInfo.transform.FindChild("LB_OptionCountUnique")){
			OptionCountUnique = SlotInfo.transform.FindChild( "LB_OptionCountUnique" ).GetComponent<UILabel>();
			OptionCountUnique.gameObject.SetActive(false);
		}
		if (null != SlotInfo.transform.FindChild("SP_EventMark")){
			SpEventMark = SlotInfo.transform.FindChild( "SP_EventMark" ).GetComponent<UISprite>();
			SpEventMark.cachedGameObject.SetActive(false);
		}
		SlotInfo.SetActive( false );
		HeroListIndex 	= Index;
		SlotListIndex 	= SlotIndex;

		ActiveSlot( false );

		EquipItem = null;
	}

	public void ActiveSlot( bool b ){ 
		bActiveSlot = b; 
		// Calls SetActive only when the state actually changes, while the flag itself is always
		// updated.
		if( SpActiveSlot.activeSelf != b ) SpActiveSlot.SetActive(b);
	}

	public void SetEquipSlot( Itemable item ){
		if( item != null ){
			SlotInfo.SetActive( true );
			FilledSlot 	= true;
			EquipItem 	= item;
			UpdateSlot();
		} else {
			SlotInfo.SetActive( false );
			FilledSlot 	= false;
			EquipItem 	= null;
		}
	}

	/// <summary>
	/// Unlike SetEquipSlot, this clears the equipped flag on the previously held item when a
	/// different item replaces it. Passing the same item again only redraws the slot. It always
	/// returns true.
	/// </summary>
	public bool  EquipSlot( Itemable item ){
		if( item != null ){
			SlotInfo.SetActive( true );
			FilledSlot 	= true;

			if( EquipItem != null && item != EquipItem ){
				EquipItem.SetEquip( false );	
			}
			EquipItem 	= item;
			UpdateSlot();
		} else {
			SlotInfo.SetActive( false );
			FilledSlot 	= false;
			EquipItem 	= null;
		}
		return true;
	}

	public void UpdateSlot(){
		if( EquipItem != null ){
			ItemRes ir = ResouceManager.instance.GetResItem( EquipItem.GetResID() );
			sp.spriteName = ir.ItemIconName;
			
			{
				SpBG.spriteName = Utility.Game.GetSpNameGradeBG(EquipItem.GetGrade(), EquipItem.IsTranscend());
			}
			if( IsBadgeItem() ){
				lb.cachedGameObject.SetActive(false);
				BadgeInfo b = EquipItem as BadgeInfo;
				if(b != null){
					// Option counts are shown only for smelted badges and are hidden otherwise.
					if( EquipItem.IsSmelt() ){
						if(null != OptionCountNormal){
							// A zero count shows an empty label rather than "0", so counts of 2
							// normal and 0 rare display "2" and a blank.
							OptionCountNormal.text = (b.OptionCountNormal > 0) ? b.OptionCountNormal.ToString() : string.Empty;
							OptionCountNormal.gameObject.SetActive(true);
						}
						if(null != OptionCountUnique){
							OptionCountUnique.text = (b.OptionCountRare > 0) ? b.OptionCountRare.ToString() : string.Empty;
							OptionCountUnique.gameObject.SetActive(true);
						}
					}else{
						if(null != OptionCountNormal){
							OptionCountNormal.gameObject.SetActive(false);
						}
						if(null != OptionCountUnique){
							OptionCountUnique.gameObject.SetActive(false);
						}
					}
					Utility.Game.UpdateSpEventMarkIcon(b.ResID, ref SpEventMark);
				}
			} else {
				lb.cachedGameObject.SetActive(true);
				
				Utility.Game.stringBuilder.Length = 0;			
				// Non-badge items show their enchant level, so an enchant of 3 reads "+3".
				Utility.Game.stringBuilder.AppendFormat( "+{0}", EquipItem.GetEnchant() );
				lb.text = Utility.Game.stringBuilder.ToString();
			}
			
			// Empties the shared builder again so its next user starts from an empty string.
			Utility.Game.stringBuilder.Length = 0;
		}
	}

	/// <summary>
	/// Throws if EquipItem is null; UpdateSlot calls it only after its null check.
	/// </summary>
	public bool	IsBadgeItem(){ return EquipItem.GetType() == Itemable.EType.Badge; }


	public void UnEquipSlot(){
		if( EquipItem != null ){
			EquipItem.SetEquip( false );	
		}

		FilledSlot 	= false;
		EquipItem 	= null;
		SlotInfo.gameObject.SetActive( false );
		// Also removes the highlight, so a cleared slot no longer reacts to clicks.
		ActiveSlot( false );
	}

	void OnClick(){
		// A global disable flag blocks all slot clicks.
		if(UIButton.DisableAll) return;

		// An empty slot still reaches ItemMng when it is highlighted.
		if( EquipItem != null || bActiveSlot ){
			ItemMng.OnSelectSlotItem( this );
		}
	}
}
