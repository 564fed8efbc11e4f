/*
 * Drives one material slot button that shows either a hero or an item, depending on which child
 * panel the prefab has, plus an enchant-rate overlay. Awake caches the child widgets, hides the
 * overlay and clears whichever panel exists. Callers then fill the slot with SetHeroInfo or
 * SetItemInfo and may show rates with SetEnchantRate. Clicks are forwarded by SendMessage to the
 * target object and method name given to Init, passing this button's game object as the argument.
 */
using UnityEngine;

public class MaterialRegistrationButton : MonoBehaviour {

	public enum EMaterialType
	{
		EMT_None = 0,
		EMT_Hero,
		EMT_Item,
	};

	public EMaterialType eMaterialType;
	public int SlotIndex;
	GameObject go_HeroInfo;
	GameObject go_ItemInfo;
	UILabel LbItemObjName;
	UILabel LbItemObjEnchant;
	UISprite SpItemObjImage;
	UISprite SpItemObjGradeBG;
	UISprite SpItemObjStar;
	/// <summary>
	/// Created at construction so Awake can bind it to the hero panel; GetHeroInfo reads the
	/// current hero back from it.
	/// </summary>
	HeroItemElement hInfoElement = new HeroItemElement();
	Itemable ItemElement;
	UIPlaySound PlaySound;
	UILabel LBEnchantRate;
	GameObject go_Foreground;
	void Awake()
	{
		PlaySound = transform.GetComponent<UIPlaySound> ();
		Transform var_hero = gameObject.transform.FindChild ("HeroInfo");
		if(var_hero!=null)
		{
			go_HeroInfo = gameObject.transform.FindChild("HeroInfo").gameObject;
			hInfoElement.Init (go_HeroInfo);
		}
		Transform var_Item = gameObject.transform.FindChild ("ItemInfo");
		if(var_Item!=null)
		{
			go_ItemInfo = gameObject.transform.FindChild ("ItemInfo").gameObject;
			SpItemObjStar = go_ItemInfo.transform.FindChild ("SP_EqItemGrade").GetComponent<UISprite> ();
			LbItemObjName = go_ItemInfo.transform.FindChild("LB_EqItemName").GetComponent<UILabel>();
			LbItemObjEnchant = go_ItemInfo.transform.FindChild("LB_Enchant").GetComponent<UILabel>();
			SpItemObjImage = go_ItemInfo.transform.FindChild("SP_EqItem").GetComponent<UISprite>();
			SpItemObjGradeBG = go_ItemInfo.transform.FindChild("SP_GradeBG").GetComponent<UISprite>();
			go_ItemInfo.gameObject.SetActive(false);
		}

		// Foreground is looked up without a null check, so every slot prefab needs a Foreground
		// child with a Label.
		go_Foreground = gameObject.transform.FindChild ("Foreground").gameObject;
		LBEnchantRate = go_Foreground.transform.FindChild ("Label").GetComponent<UILabel> ();
		go_Foreground.SetActive (false);
		// If both panels exist, only the hero panel is cleared here; the item panel was already
		// hidden above.
		if (go_HeroInfo != null) {
			SetHeroInfo (null);
		} else if(go_ItemInfo != null) {
			SetItemInfo (null);
		}

		// Localized texts are cached once here; SetEnchantRate places the bonus text between the
		// two percentages.
		strEnchantSucess = Localization.Get ("EnchantSuccessRate");
		strBonus = Localization.Get ("EnchantBonus");
	}
	public GameObject Target;
	public string FunctionName;
	/// <summary>
	/// OnClick does nothing until both a target and a method name have been set through this call
	/// or the inspector.
	/// </summary>
	public void Init(GameObject ParentUI, string sendMessage)
	{
		Target = ParentUI;
		FunctionName =  sendMessage;
	}
	/// <summary>
	/// go_HeroInfo is used without a null check, so this needs a slot with a hero panel; null hides
	/// the panel and the overlay and clears the stored hero.
	/// </summary>
	public void SetHeroInfo(HeroInfo hInfo)
	{
		if(hInfo != null) {
			if(!go_HeroInfo.activeSelf)
			{
				go_HeroInfo.SetActive(true);
			}
			hInfoElement.SetHeroInfo(hInfo);
		} else {
			if(go_HeroInfo.activeSelf)
			{
				go_HeroInfo.SetActive(false);
			}
			if(go_Foreground.activeSelf)
			{
				go_Foreground.SetActive(false);
			}
			hInfoElement.SetHeroInfo(null);
		}
	}

	/// <summary>
	/// The non-null path needs the item panel and its widgets, while the null path tolerates their
	/// absence and also hides the overlay.
	/// </summary>
	public void SetItemInfo(Itemable materialItem)
	{
		if (materialItem != null) {
			go_ItemInfo.SetActive(true);
			ItemRes resInfo = ResouceManager.instance.GetResItem(materialItem.GetResID ());
			LbItemObjName.text = resInfo.ItemName;
			// The shared builder is reset before and after use so no leftover text leaks between
			// callers; enchant 3 renders as +3.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat ("+{0}", materialItem.GetEnchant ());
			LbItemObjEnchant.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			SpItemObjImage.spriteName = resInfo.ItemIconName;
			SpItemObjGradeBG.spriteName = Utility.Game.GetSpNameGradeBG(materialItem.GetGrade(), materialItem.IsTranscend());
			SpItemObjStar.spriteName = Utility.Game.GetSpNameByGradeInLobby(materialItem.GetGrade(), materialItem.IsTranscend());
			ItemElement = materialItem;
		} else {
			if(null != go_ItemInfo)
			{
				if(go_ItemInfo.activeSelf)
				{
					go_ItemInfo.SetActive(false);
				}
			}
			ItemElement = null;
			if(null != go_Foreground)
			{
				if(go_Foreground.activeSelf)
				{
					go_Foreground.SetActive(false);
				}
			}

		}
	}
	string strEnchantSucess;
	string strBonus;
	/// <summary>
	/// Scores are in ten-thousandths: 2500 becomes 0.25, which P2 prints as 25.00 percent in the
	/// current culture's format; the bracketed hex codes are NGUI colour tags. IsEmpty shows the
	/// overlay with blank text.
	/// </summary>
	public void SetEnchantRate(int iEnchantScore, int iBonusPoint, bool IsEmpty = false)
	{
		if (!go_Foreground.activeSelf) {
			go_Foreground.SetActive(true);
		}

		if (IsEmpty) {
			LBEnchantRate.text = string.Empty;
		} else {
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat ("[54FF64]{0:P2}\n[FFFFFF]+\n{1}\n[54FF64]{2:P2}", iEnchantScore / 10000.0f, strBonus, iBonusPoint / 10000.0f);
			LBEnchantRate.text = Utility.Game.stringBuilder.ToString ();
			Utility.Game.stringBuilder.Length = 0;
		}
	}

	public HeroInfo GetHeroInfo()
	{
		return hInfoElement.heroInfo;
	}
	public Itemable GetItemInfo()
	{
		return ItemElement;
	}
	public void OnClick()
	{
		// Clicks are ignored while the global UIButton.DisableAll flag is set.
		if (UIButton.DisableAll)
			return;
		
		if(Target!=null && !string.IsNullOrEmpty(FunctionName))
		{
			Target.SendMessage(FunctionName, gameObject);
		}
	}
}
