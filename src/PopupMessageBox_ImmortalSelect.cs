/*
 * Popup for choosing one hero from a given array, either for immortal transcend or for immortal
 * change. MessageBox fills the HeroNN slots and preselects the first hero, OnClickHero changes
 * selectedHeroInfo, and confirm either closes with success at once or, for a change, asks the
 * server first and closes from its reply.
 */
using UnityEngine;

public class PopupMessageBox_ImmortalSelect : Singleton_PrefabUI<PopupMessageBox_ImmortalSelect>
{
	public enum eImmortalSelectType
	{
		ImmortalTranscend,
		ImmortalChange,
	}

	public HeroInfo selectedHeroInfo;

	private HeroInfo[] Heroes;
	private eImmortalSelectType SelectType;
	private UILabel LbTitle;
	private Transform HeroGrid;

	public override void Init()
	{
		LbTitle = transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();
		HeroGrid = transform.FindChild("Anchor_Center/Panel/HeroGrid");
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void MessageBox(HeroInfo[] InHeroes, ResultDelegate result, eImmortalSelectType InType)
	{
		OpenWindow(result);
		UIButton.DisableAll = false;	// the choice is this popup's (the screen that opened it locked the rest while it asked the server)
		Heroes = InHeroes;
		SelectType = InType;
		selectedHeroInfo = InHeroes.Length > 0 ? InHeroes[0] : null;
		LbTitle.text = Localization.Get(InType == eImmortalSelectType.ImmortalTranscend ? "UITopInfoHeroTranscendImmortal" : "ImmortalChange");
		// The loop runs to the larger of the hero count and the slot count: 3 heroes with 5 slots
		// fill Hero01 to Hero03 and hide Hero04 and Hero05.
		for (int i = 0; i < Mathf.Max(InHeroes.Length, HeroGrid.childCount); ++i)
		{
			Transform slot = HeroGrid.FindChild(string.Format("Hero{0:D2}", i + 1));
			if (i >= InHeroes.Length)
			{
				if (slot != null)
					slot.gameObject.SetActive(false);
				continue;
			}
			slot.gameObject.SetActive(true);
			slot.GetComponent<FormationButton>().SetHeroInfo(InHeroes[i]);
			// TabIndex is the hero's array index, which OnClickHero reads back from the pressed
			// button.
			slot.GetComponent<UIButtonTabIndex>().TabIndex = i;
		}
	}

	public void OnClickHero()
	{
		selectedHeroInfo = Heroes[UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex];
	}

	public void OnClickConfirm()
	{
		//// 변신 : 영웅 창의 불멸의 용사가 고른 영웅으로 바뀐다
		if (SelectType == eImmortalSelectType.ImmortalChange && selectedHeroInfo != null)
		{
			WebProtocol_ImmortalWarrior_Change JProtocol = (WebProtocol_ImmortalWarrior_Change)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior_Change));
			JProtocol.iHeroUID = Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID;
			JProtocol.iChangeHeroResID = selectedHeroInfo.ResID;
			// Both reply paths go to Ack_ImmortalChange, and the window stays open until it runs.
			JProtocol.Request(Ack_ImmortalChange, Ack_ImmortalChange);
			return;
		}
		CloseWindow(true);
	}

	void Ack_ImmortalChange(int iErrorCode)
	{
		// A nonzero code closes with failure and leaves HeroWindow as it was; zero redraws
		// HeroWindow with its current hero and starts its UpdateImmortalChangeLabel coroutine.
		CloseWindow(iErrorCode == 0);
		if (iErrorCode != 0)
			return;
		HeroWindow window = Singleton_PrefabUI<HeroWindow>.instance;
		window.SetHeroInfo(window.HeroInfo);
		window.StartCoroutine("UpdateImmortalChangeLabel");
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
