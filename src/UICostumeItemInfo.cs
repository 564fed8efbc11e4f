/*
 * Displays one entry of a costume list. Awake caches the child widgets; SetData fills the name,
 * icon and price from resource tables and records the costume state; SetCostumeState then shows
 * the single button matching that state. Clicks are forwarded by SendMessage to a caller-supplied
 * target and method name, with this object as the argument. CostumeStateUpdate reapplies the
 * stored state.
 */
using UnityEngine;

public class UICostumeItemInfo : MonoBehaviour
{
	public enum EMtlType
	{
		EMT_Default = 1,
		EMT_Costume = 2,
	}
	/// <summary>
	/// Set only by SetData. Before that it is 0, which matches neither value, so IsDefaultSkin
	/// returns false.
	/// </summary>
	EMtlType eMaterialType;
	public ResCostumeInfo.ECostumeType eCostumeState = ResCostumeInfo.ECostumeType.ECT_None;
	GameObject Target;

	int costumeIndex;
	int resIndex;

	GameObject SelectedSpriteObject = null;
	
	
	////////////////////////////////////////////////////////
	
	public string FunctionName;
	
	UISprite		SPDefaultSkin;
	UISprite		SPCostume;
	GameObject		SPCostumeSelect;
	UILabel			LBName;
	UISprite		SPState;
	string			SellPrice;
	UILabel			LBPrice;
	
	GameObject		BTOff;
	GameObject		BTDone;
	GameObject		BTPutOn;
	GameObject		BTPurchase;

	public GameObject target
	{
		get { return Target; }
		set { Target = value; }
	}
	public int CostumeID { get { return costumeIndex; } }
	public int ResID { get { return resIndex; } }
	// Use this for initialization
	void Awake()
	{	
		SPDefaultSkin		= transform.FindChild("SP_DefaultSkin").gameObject.GetComponent<UISprite>();
		SPCostumeSelect		= transform.FindChild("SP_CostumeSelect").gameObject;
		LBName				= transform.FindChild("LB_Name").gameObject.GetComponent<UILabel>();
		SPState				= transform.FindChild("SP_State").gameObject.GetComponent<UISprite>();
		BTOff				= transform.FindChild("BT_Off").gameObject;
		BTDone				= transform.FindChild("BT_Done").gameObject;
		BTPutOn				= transform.FindChild("BT_PutOn").gameObject;
		BTPurchase			= transform.FindChild("BT_Purchase").gameObject;
		LBPrice				= BTPurchase.transform.FindChild("Label").GetComponent<UILabel>();
		SPCostume			= transform.FindChild("SP_Costume").gameObject.GetComponent<UISprite>();
		// The costume sprite starts hidden; the icon is shown through SPDefaultSkin instead.
		SPCostume.gameObject.SetActive(false);
		
	}
	void Start () 
	{
		
	}
	/*
	 * 코스튬 아이템 파트를 설정해준다.
	 * 
	 * eType : Costume아이템의 상태. ( 장차용, 구매가능, 구매불가능 )
	 * */
	public void SetData ( ResCreature res, ResCostumeInfo.ECostumeType eType, bool bDefaultSkin = false )
	{
		// A null resource leaves the entry unchanged. The default skin gets costume index 0 and a
		// localized name. A costume uses its resource index as the costume index and takes its
		// name and price from the shop entry of its product.
		if ( res == null ) return;
		if ( bDefaultSkin  )
		{
			LBName.text = Localization.Get("DefaultSkin");
			eMaterialType = EMtlType.EMT_Default;
			resIndex = res.Index;
			costumeIndex = 0;
		    
			SPDefaultSkin.spriteName = res.CostumeIconName;
		}
		else
		{
			SPDefaultSkin.spriteName = res.CostumeIconName;
			eMaterialType = EMtlType.EMT_Costume;
			resIndex = res.Index;
			costumeIndex = res.Index;
		    
		    ResCostumeInfo costumeInfo = ResouceManager.instance.GetCostumeInfo(costumeIndex);
			ResShop shopRes = ResouceManager.instance.GetResShopCostume(costumeInfo.ProductID);
			LBName.text	= shopRes.Name;
			LBPrice.text = shopRes.Price.ToString();
			
		}
		eCostumeState = eType;
	    
		SetCostumeState(eType);
	}
	public void OnClick()
	{
		// Clicks are ignored while all buttons are globally disabled, or when no target or method
		// name has been given.
		if ( UIButton.DisableAll ) return;
		if ( Target != null && FunctionName != null)	
		{
			Target.SendMessage(FunctionName, gameObject);
		}	
	}
	public void SelectItem(bool b)
	{
		SPCostumeSelect.gameObject.SetActive(b);
		if ( b )
		{
		}
	}
	
	
	/// <summary>
	/// Hides all four buttons and the state sprite first, then activates the one for eType.
	/// ECT_Done also shows the state sprite, and any type not listed, such as ECT_None, leaves
	/// everything hidden.
	/// </summary>
	public void SetCostumeState ( ResCostumeInfo.ECostumeType eType )
	{
		if ( BTOff.gameObject.activeSelf)			BTOff.SetActive(false);
		if ( BTPurchase.gameObject.activeSelf)		BTPurchase.SetActive(false);
		if ( BTDone.gameObject.activeSelf)			BTDone.SetActive(false);
		if ( BTPutOn.gameObject.activeSelf)			BTPutOn.SetActive(false);
		
		if ( SPState.gameObject.activeSelf ) 		SPState.cachedGameObject.SetActive(false);
		
		switch( eType )
		{
			case ResCostumeInfo.ECostumeType.ECT_Done:
				BTDone.SetActive(true);
				SPState.cachedGameObject.SetActive(true);
				break;
			case ResCostumeInfo.ECostumeType.ECT_PutOn:
				BTPutOn.SetActive(true);
				break;
			case ResCostumeInfo.ECostumeType.ECT_PurchaseON:
				BTPurchase.SetActive(true);
				break;
			case ResCostumeInfo.ECostumeType.ECT_PurchaseOFF:
				BTOff.SetActive(true);
				break;
		}
	}
	
	public bool IsDefaultSkin( )
	{
		return (eMaterialType == EMtlType.EMT_Default) ? true : false;
	}
	
	/// <summary>
	/// Reapplies the state stored by SetData.
	/// </summary>
	public void CostumeStateUpdate()
	{
		SetCostumeState(eCostumeState);
	}
}
