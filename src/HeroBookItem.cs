/*
 * One hero entry in a collection list. SetData builds a throwaway HeroInfo for display. UpdateInfo
 * sets the not-obtained and master marks from the account's hero book. Clicks are passed to the
 * parent as OnClick_HeroItem. Init must run before SetData, because it creates the element that
 * SetData writes to.
 */
using UnityEngine;

public class HeroBookItem : MonoBehaviour
{
	public ResCreature ResUnit;
	public int Level;
	public bool bMaster;

	private GameObject Parent;
	private HeroItemElement Element;

	public void Init(GameObject InParent)
	{
		Parent = InParent;
		if (Element == null)
		{
			Element = new HeroItemElement();
			Element.Init(gameObject);
		}
	}

	public void SetData(ResCreature InRes, int InLevel)
	{
		ResUnit = InRes;
		Level = InLevel;
		HeroInfo hInfo = new HeroInfo();
		hInfo.ResID = InRes.Index;
		hInfo.Level = InLevel;
		hInfo.Grade = InRes.Grade;
		Element.SetHeroInfo(hInfo);
	}

	public bool UpdateInfo(bool bCheckBook)
	{
		bool bObtained = true;
		bMaster = false;
		if (bCheckBook)
		{
			// A hero missing from the book counts as not obtained, and TryGetValue leaves bMaster
			// false. With bCheckBook false, every hero counts as obtained and none as master.
			bObtained = Singleton<AccountInfo>.instance.heroBooks.TryGetValue(ResUnit.Index, out bMaster);
		}
		transform.FindChild("SP_NotObtained").gameObject.SetActive(!bObtained);
		transform.FindChild("SP_MasterMark").gameObject.SetActive(bMaster);
		return bObtained;
	}

	void OnClick()
	{
		if (Parent != null)
			Parent.SendMessage("OnClick_HeroItem", gameObject);
	}
}
