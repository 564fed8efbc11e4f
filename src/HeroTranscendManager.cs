/*
 * Runs the hero transcend screen. A target is set from outside. OpenUI fills the list with heroes
 * that may be consumed for that target, and a click picks one as material. Confirm either sends
 * the transcend request or, when the target already has a first transcend, passes both heroes to
 * the second-transcend popup. SetTargetHeroInfo must come before OpenUI, because the material
 * filter reads TargetHero. After a successful reply the material is cleared and the list rebuilt,
 * so the consumed hero drops out.
 */
using System.Collections.Generic;
using UnityEngine;

// 영웅 초월: 대상 영웅과 재료 영웅을 골라 초월한다 (2차 초월은 PopupUI_Hero2ndTranscend 에서 확인 후 요청).
public class HeroTranscendManager : MainUIParent
{
	private HeroInfo TargetHero;
	private HeroInfo MaterialHero;
	private FormationButton TargetButton;
	private FormationButton MaterialButton;
	private GameObject HeroTable;
	private List<GameObject> ListHeroes = new List<GameObject>();

	public void SetTargetHeroInfo(HeroInfo hInfo)
	{
		TargetHero = hInfo;
		MaterialHero = null;
	}

	public bool IsTranscend2ndState()
	{
		// A target at Transcend 1.0 or more goes through the second-transcend popup instead of a
		// direct request.
		return TargetHero != null && TargetHero.Transcend >= 1.0f;
	}

	// 재료: 대상이 아니고, 덱/공유/장비가 없고, 같은 등급의 같은 계열 영웅이거나 초월 재료 영웅.
	bool IsCanConsume(HeroInfo hInfo)
	{
		// Excludes the target itself, heroes already at a second transcend, and heroes with any
		// equipment or badge.
		if (hInfo.UID == TargetHero.UID || hInfo.Transcend >= 2.0f || hInfo.IsEquipItem())
			return false;
		// The shared hero, and any hero whose deck index is zero or more, are kept out.
		if (Singleton<AccountInfo>.instance.Account.SharedHeroUID == hInfo.UID || Singleton<AccountInfo>.instance.IsExistHeroInDeck(hInfo.UID) >= 0)
			return false;
		ResCreature Res = ResouceManager.instance.GetRes(hInfo.ResID);
		ResCreature TargetRes = ResouceManager.instance.GetRes(TargetHero.ResID);
		if (Res == null || TargetRes == null)
			return false;
		// A TranscendMaterial hero qualifies whatever its group or grade. Any other hero needs the
		// same GroudID and the same whole grade, e.g. 5.0 and 5.4 both compare as 5.
		return Res.CharType == ResCreature.eCharacterType.TranscendMaterial || (Res.GroudID == TargetRes.GroudID && (int)hInfo.Grade == (int)TargetHero.Grade);
	}

	public void OpenUI()
	{
		TargetButton = transform.FindChild("Anchor_Center/Panel_Transcend/TargetHero").GetComponent<FormationButton>();
		MaterialButton = transform.FindChild("Anchor_Center/Panel_Transcend/MaterialHero").GetComponent<FormationButton>();
		HeroTable = transform.FindChild("Anchor_Center/Panel_HeroList/Panel_HeroTable/HeroTable").gameObject;

		List<HeroInfo> heroes = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values).FindAll(IsCanConsume);
		// Existing rows are reused. DestroyImmediate lowers childCount at once, which this loop
		// needs to end; a deferred Destroy would leave the count unchanged.
		while (HeroTable.transform.childCount > heroes.Count)
			DestroyImmediate(HeroTable.transform.GetChild(HeroTable.transform.childCount - 1).gameObject);
		while (HeroTable.transform.childCount < heroes.Count)
		{
			GameObject go = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
			// The row's index is added to the clone's name, so rows can be told apart by name.
			go.name += HeroTable.transform.childCount;
			go.transform.parent = HeroTable.transform;
			go.transform.localScale = Vector3.one;
		}
		ListHeroes.Clear();
		for (int i = 0; i < heroes.Count; i++)
		{
			GameObject go = HeroTable.transform.GetChild(i).gameObject;
			HeroItem item = go.GetComponent<HeroItem>();
			item.target = gameObject;
			item.FunctionName = "OnClick_HeroItem";
			item.SetHeroInfo(heroes[i]);
			item.SelectItem(false);
			ListHeroes.Add(go);
		}
		// Asks the UITable to lay the rows out again after children were added, removed or
		// refilled.
		HeroTable.GetComponent<UITable>().repositionNow = true;

		TargetButton.SetHeroInfo(TargetHero);
		MaterialButton.SetHeroInfo(MaterialHero);
	}

	public void OnClick_HeroItem(GameObject Clicked)
	{
		HeroItem Item = Clicked.GetComponent<HeroItem>();
		// Clicks are ignored until a target is set.
		if (Item == null || Item.GetHeroInfo() == null || TargetHero == null)
			return;
		MaterialHero = Item.GetHeroInfo();
		for (int i = 0; i < ListHeroes.Count; i++)
			ListHeroes[i].GetComponent<HeroItem>().SelectItem(ListHeroes[i] == Clicked);
		MaterialButton.SetHeroInfo(MaterialHero);
	}

	public void OnClick_Transcend()
	{
		if (TargetHero == null)
			return;
		if (MaterialHero == null)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		if (IsTranscend2ndState())
		{
			Singleton_PrefabUI<PopupUI_Hero2ndTranscend>.instance.OpenWindow(TargetHero, MaterialHero);
			return;
		}
		// DisableAll blocks every button until AckTranscend runs. AckTranscend is given as both
		// callbacks and clears the block first.
		UIButton.DisableAll = true;
		WebProtocol_HeroTranscend protocol = (WebProtocol_HeroTranscend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroTranscend));
		protocol.heroUID = TargetHero.UID;
		protocol.materialHeroUID = MaterialHero.UID;
		protocol.Request(AckTranscend, AckTranscend);
	}

	void AckTranscend(int iErrorCode)
	{
		UIButton.DisableAll = false;
		// On error only input is restored, and the chosen material stays selected.
		if (iErrorCode != 0)
			return;
		Singleton<UIEffectManager>.instance.PlayLight();
		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchant");
		MaterialHero = null;
		OpenUI();
	}
}
