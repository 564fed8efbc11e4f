/*
 * Offers a language choice. Init applies the configured language to Localization and builds one
 * button per language index from a prefab, highlighting the current one. A click moves the
 * highlight and changes Localization.language at once. CloseWindow stores the choice in
 * Utility.Game.LanguageConfig and in PlayerPrefs under "LanguageValue".
 */
using UnityEngine;

public class PopupUI_LanguageSet : Singleton_PrefabUI<PopupUI_LanguageSet>
{
	private UIGrid LanguageGrid;

	private UIButton OldButton;

	private int SelectedLanguage;

	public override void Init()
	{
		LanguageGrid = base.transform.FindChild("Anchor_Center/Panel_Root/Center/Language/grid").GetComponent<UIGrid>();
		SelectedLanguage = (int)Utility.Game.LanguageConfig;
		switch (Utility.Game.LanguageConfig)
		{
		case Utility.Game.ELanguage.Kr:
			Localization.language = "Korean";
			break;
		case Utility.Game.ELanguage.En:
			Localization.language = "English";
			break;
		case Utility.Game.ELanguage.Th:
			Localization.language = "Thailand";
			break;
		case Utility.Game.ELanguage.Cn:
			Localization.language = "China";
			break;
		case Utility.Game.ELanguage.Jp:
			Localization.language = "Japan";
			break;
		}
		for (int i = 0; i < 5; i++)
		{
			// With i running from 0 to 4, only indices 0, 1 and 3 get a button.
			if (4 == i || 2 == i)
			{
				continue;
			}
			Utility.Game.stringBuilder.Length = 0;
			// D2 zero-pads the index, so i = 3 gives "Language03". That string is both the object
			// name and the localization key for the button label.
			Utility.Game.stringBuilder.AppendFormat("Language{0:D2}", i);
			GameObject gameObject = Object.Instantiate(Resources.Load("Prefabs/UI/LanguageItem"), Vector3.zero, Quaternion.identity) as GameObject;
			gameObject.name = Utility.Game.stringBuilder.ToString();
			Transform transform = gameObject.transform;
			transform.parent = LanguageGrid.transform;
			gameObject.GetComponent<UIButtonTabIndex>().TabIndex = i;
			UIButton component = gameObject.GetComponent<UIButton>();
			component.onClick.Add(new EventDelegate(this, "OnClickChangeLanguage"));
			transform.localScale = Vector3.one;
			if (SelectedLanguage == i)
			{
				// OldButton tracks the highlighted button, so the next click can switch it back to
				// "HeroTabOff".
				OldButton = component;
				component.normalSprite = "HeroTabOn";
			}
			gameObject.GetComponent<UIButtonTabIndex>().TabIndex = i;
			transform.FindChild("Label").GetComponent<UILabel>().text = Localization.Get(Utility.Game.stringBuilder.ToString());
		}
		Utility.Game.stringBuilder.Length = 0;
	}

	/// <summary>
	/// Left empty, so the back key does nothing while this popup is open.
	/// </summary>
	public override void PressBackKey()
	{
	}

	public void OpenWindow(ResultDelegate resultDele = null)
	{
		// Opens only when at least two language buttons exist, since fewer leaves nothing to
		// choose.
		if (LanguageGrid.transform.childCount >= 2)
		{
			base.OpenWindow(resultDele);
		}
	}

	public void OnClickChangeLanguage()
	{
		SelectedLanguage = UIButton.current.gameObject.GetComponent<UIButtonTabIndex>().TabIndex;
		OldButton.normalSprite = "HeroTabOff";
		UIButton.current.normalSprite = "HeroTabOn";
		OldButton = UIButton.current;
		switch ((Utility.Game.ELanguage)SelectedLanguage)
		{
		case Utility.Game.ELanguage.Kr:
			Localization.language = "Korean";
			break;
		case Utility.Game.ELanguage.En:
			Localization.language = "English";
			break;
		case Utility.Game.ELanguage.Th:
			Localization.language = "Thailand";
			break;
		case Utility.Game.ELanguage.Cn:
			Localization.language = "China";
			break;
		case Utility.Game.ELanguage.Jp:
			Localization.language = "Japan";
			break;
		}
	}

	public override void CloseWindow(bool bConfirm = true)
	{
		// The stored setting changes only here, on close, while each click has already changed
		// Localization.language.
		Utility.Game.LanguageConfig = (Utility.Game.ELanguage)SelectedLanguage;
		PlayerPrefs.SetInt("LanguageValue", SelectedLanguage);
		base.CloseWindow(bConfirm);
	}
}
