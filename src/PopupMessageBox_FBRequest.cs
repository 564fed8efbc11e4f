/*
 * Confirmation popup whose text is the localized "FBRequest" plus kind key, filled with a name
 * from the first ID; confirm closes with true, and close or the back key closes with false.
 */
using UnityEngine;

public class PopupMessageBox_FBRequest : Singleton_PrefabUI<PopupMessageBox_FBRequest>
{
	public enum EFBRequestType
	{
		HeroEvolve,
		HeroSummon,
		ItemEvolve,
		StoryMode,
	}

	private UILabel LbDesc;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenWindow(EFBRequestType InType, params int[] ResIDs)
	{
		base.OpenWindow(null);
		string strName = string.Empty;
		// With no IDs the name stays empty; items use the item name, story mode shows the raw
		// number, and other kinds use a hero name.
		if (ResIDs.Length > 0)
		{
			if (InType == EFBRequestType.ItemEvolve)
				strName = ResouceManager.instance.GetResItem(ResIDs[0]).ItemName;
			else if (InType == EFBRequestType.StoryMode)
				strName = ResIDs[0].ToString();
			else
				strName = ResouceManager.instance.GetRes(ResIDs[0]).GetHeroName(0f);
		}
		LbDesc.text = string.Format(Localization.Get("FBRequest" + InType.ToString()), strName);
	}

	public void OnClickConfirm()
	{
		CloseWindow(true);
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
