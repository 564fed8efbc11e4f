/*
 * Runs a hero screen where a chosen target hero shows its skills and potion stats, and a list of
 * eligible material heroes can be picked either to transcend the target or to pass a skill into
 * one of its two skill slots. Start caches UI nodes once, and each later enable calls Init: Reset
 * sizes the hero table to the number of eligible heroes, SortHeroes fills it in sorted order, and
 * the material side is cleared. SetTargetHeroInfo sets the page mode, which then decides both the
 * eligibility filter and which skills fill the labels. IsCanConsume reads TargetHero, so the
 * target must be set before the list is built for any hero that passes the early checks. The
 * action buttons validate, confirm in a popup, lock all buttons for a web request, and return to
 * the lobby once the reply chain ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroTranscendImmortalManager : MainUIParent
{
	public enum EPageType
	{
		EType_Transcend = 1,
		EType_SkillPassed,
	}

	public enum ECharacteristicType
	{
		ESType_Characteristic1 = 1,
		ESType_Characteristic2,
	}

	/// <summary>
	/// Layout for the two-skill case: first title, then its description behind a colour tag, then
	/// the second title and its tinted description, each on its own line.
	/// </summary>
	private const string strFormatAntique2SkillDesc = "{0}\n[FFF8CA]{1}\n{2}\n[FFF8CA]{3}";

	/// <summary>
	/// Set in SetTargetHeroInfo. Until then it holds the default 0, which matches neither enum
	/// member, so IsCanConsume skips both skill-group checks and Reset still refreshes the target's
	/// extra skill labels.
	/// </summary>
	EPageType ePageType;
	ECharacteristicType eCharacteristicType;
	/// <summary>
	/// Unity calls OnEnable before Start on first activation, so this flag keeps Init from running
	/// before Start has cached the UI references.
	/// </summary>
	bool bIsStarted = false;
	GameObject HeroList_Root;
	GameObject Transcend_Root;
	GameObject HeroTable;
	GameObject TargetButton;
	GameObject ConsumeButton;
	
	List<HeroInfo> arrHeroes = new List<HeroInfo>();
	/// <summary>
	/// Child objects of the hero table, in child order. SortHeroes fills them by sorted position,
	/// so the list must hold at least as many entries as there are eligible heroes.
	/// </summary>
	List<GameObject> ListHeroes = new List<GameObject>();
	
	HeroInfo TargetHero;
	HeroInfo ConsumeHero;

	UILabel LBTarget_Potion;
	UILabel LBTarget_HeroCharacteristic;
	UILabel LBTarget_HeroCharacteristic_SkillName;
	UILabel LBTarget_HeroCharacteristic_SkillDec;
	UILabel LBTarget_HeroAntique;
	UILabel LBTarget_HeroAntique_SkillName;
	UILabel LBTarget_HeroAntique_SkillDec;
	UILabel LBTarget_Hero2AntiqueSkill;
	UILabel LBConsume_HeroCharacteristic;
	UILabel LBConsume_HeroCharacteristic_SkillName;
	UILabel LBConsume_HeroCharacteristic_SkillDec;
	UIStickerManager	StickerMng;
	/// <summary>
	/// Each list item gets a sticker pushed when selected and popped when deselected.
	/// </summary>
	HeroItemStickerPool	StickerPool = new HeroItemStickerPool();

	UILabel	LbTooltip;
	UILabel LbTargetHero;

	UIButton ButtonTranscend;
	UIButton ButtonSkillPassed;

	/// <summary>
	/// Selection markers under the target's two skill labels; in skill-pass mode the one matching
	/// the chosen slot is shown.
	/// </summary>
	UILabel	LBChangSkill1Select1, LBChangSkill1Select2;

	void Start()
	{
		// Found by global object name, not under this object; every other lookup here is a path
		// relative to this object.
		StickerMng = GameObject.Find( "UIStickerManager").GetComponent<UIStickerManager>();
		StickerPool.Init(this.gameObject);
		
		HeroList_Root = this.gameObject.transform.FindChild("Anchor_Center/Panel_TranscendMgrUI/Panel_HeroList").gameObject;
		Transcend_Root = this.gameObject.transform.FindChild("Anchor_Center/Panel_TranscendMgrUI/Panel_Transcend").gameObject;
		
		HeroTable = HeroList_Root.transform.FindChild("Panel_HeroTable/HeroTable").gameObject;
		TargetButton = Transcend_Root.transform.FindChild("Transcend/Panel/TranscendHero").gameObject;
		ConsumeButton = Transcend_Root.transform.FindChild("Transcend/Panel/TranscendMaterial").gameObject;

		LBTarget_Potion = TargetButton.transform.FindChild("LB_Potion").GetComponent<UILabel>();
		LBTarget_HeroCharacteristic = TargetButton.transform.FindChild("LB_Characteristic1").GetComponent<UILabel>();
		LBTarget_HeroCharacteristic_SkillName = TargetButton.transform.FindChild("LB_Characteristic1/LB_SkillName").GetComponent<UILabel>();
		LBTarget_HeroCharacteristic_SkillDec = TargetButton.transform.FindChild("LB_Characteristic1/LB_SkillDec").GetComponent<UILabel>();
		LBTarget_HeroAntique = TargetButton.transform.FindChild("LB_Characteristic2").GetComponent<UILabel>();
		LBTarget_HeroAntique_SkillName = TargetButton.transform.FindChild("LB_Characteristic2/LB_SkillName").GetComponent<UILabel>();
		LBTarget_HeroAntique_SkillDec = TargetButton.transform.FindChild("LB_Characteristic2/LB_SkillDec").GetComponent<UILabel>();
		LBTarget_Hero2AntiqueSkill = TargetButton.transform.FindChild("LB_AntiqueSkill2").GetComponent<UILabel>();
		// Hidden until ShowAntiqueSkill switches to the two-skill layout.
		LBTarget_Hero2AntiqueSkill.gameObject.SetActive(false);

		LBConsume_HeroCharacteristic = ConsumeButton.transform.FindChild("LB_Characteristic1").GetComponent<UILabel>();
		LBConsume_HeroCharacteristic_SkillName = ConsumeButton.transform.FindChild("LB_Characteristic1/LB_SkillName").GetComponent<UILabel>();
		LBConsume_HeroCharacteristic_SkillDec = ConsumeButton.transform.FindChild("LB_Characteristic1/LB_SkillDec").GetComponent<UILabel>();
		
		ButtonTranscend = Transcend_Root.transform.FindChild("Button_Transcend").GetComponent<UIButton>();

		ButtonSkillPassed = Transcend_Root.transform.FindChild("Button_SkillPassed").GetComponent<UIButton>();

		LBChangSkill1Select1 = LBTarget_HeroCharacteristic.transform.FindChild("LB_Select").GetComponent<UILabel>();
		LBChangSkill1Select2 = LBTarget_HeroAntique.transform.FindChild("LB_Select").GetComponent<UILabel>();

		
		HeroTable = HeroList_Root.transform.FindChild("Panel_HeroTable/HeroTable").gameObject;
		// Set last, so OnEnable only starts calling Init once every reference above has been
		// cached.
		this.bIsStarted = true;
	}

	public void Init()
	{
		// Reset must come first: it resizes the table and rebuilds ListHeroes, which SortHeroes
		// then indexes.
		Reset();
		SortHeroes();
		// Asks the table to lay out its children again after items were added or removed.
		HeroTable.GetComponent<UITable>().repositionNow = true;
		
		// Points every button message in this hierarchy at this object so the OnClick_ handlers
		// here receive clicks; this includes list items Reset has just created.
		UIButtonMessage[] buttonMessages = this.gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < buttonMessages.Length; ++i)
		{
			buttonMessages[i].target = this.gameObject;
		}
		
		HeroCharacteristic[] heroCharacteristics = this.gameObject.GetComponentsInChildren<HeroCharacteristic>();
		for (int i = 0; i < heroCharacteristics.Length; ++i)
		{
			heroCharacteristics[i].Target = this.gameObject;
		}
		
		// Starts each opening with no material chosen and empty material skill labels.
		SetConsumeHeroInfo(null);
	}

	public void SetTargetHeroInfo(HeroInfo hInfo, EPageType eType = EPageType.EType_Transcend)
	{
		TargetHero = hInfo;
		LBChangSkill1Select1.gameObject.SetActive(false);
		LBChangSkill1Select2.gameObject.SetActive(false);
		// Stored before the labels are built; IsCanConsume and Reset read this mode later.
		ePageType = eType;
		if (eType == EPageType.EType_Transcend)
		{
			ButtonTranscend.gameObject.SetActive(true);
			ButtonSkillPassed.gameObject.SetActive(false);

			LBTarget_HeroAntique.text = Localization.Get("Hero_AntiqueCharacteristic");
			// For example, with use counts 3/10, 0/10 and 5/10 the label reads the localized buff
			// word followed by "Attack 3/10, Defence 0/10, HP 5/10". The int casts drop fractions,
			// so 3.7 shows as 3.
			string strFormat = Localization.Get("MedicineBuff") + " : {0}, {1}, {2}";
			string strAtk = string.Format(Localization.Get("Attack") + " {0}/{1}", (int)TargetHero.MedicineUseAtk, (int)TargetHero.MaxMedicineUseAtk);
			string strDef = string.Format(Localization.Get("Defence") + " {0}/{1}", (int)TargetHero.MedicineUseDef, (int)TargetHero.MaxMedicineUseDef);
			string strHp = string.Format(Localization.Get("HP") + " {0}/{1}", (int)TargetHero.MedicineUseHp, (int)TargetHero.MaxMedicineUseHp);

			// The builder is shared, so it is emptied before use and again after, leaving it blank
			// for other callers.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(strFormat, strAtk, strDef, strHp);
			LBTarget_Potion.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}
		else if (eType == EPageType.EType_SkillPassed)
		{
			ButtonTranscend.gameObject.SetActive(false);
			ButtonSkillPassed.gameObject.SetActive(true);

			LBTarget_HeroAntique.text = Localization.Get("HeroSkill");

			LBTarget_Potion.text = string.Empty;

			// Slot 1 and slot 2 show the matching marker; any other value leaves both hidden.
			if (Singleton_PrefabUI<PopupMessageBox_SkillPassed>.instance.ChangeSkillSlot == 1)
			{
				LBChangSkill1Select1.gameObject.SetActive(true);
			}
			else if (Singleton_PrefabUI<PopupMessageBox_SkillPassed>.instance.ChangeSkillSlot == 2)
			{
				LBChangSkill1Select2.gameObject.SetActive(true);
			}
		}
		else
		{
			// something wrong
		}

		if (TargetButton != null)
			TargetButton.GetComponent<FormationButton>().SetHeroInfo(hInfo);

		int skillIndex = GetSkillIndex(hInfo, eType, ECharacteristicType.ESType_Characteristic1);
		// With no first skill, both skill label pairs are emptied and SetAntiqueDesc is skipped,
		// so the two-skill label keeps whatever visibility it already had.
		if (skillIndex <= 0)
		{
			LBTarget_HeroCharacteristic_SkillName.text = string.Empty;
			LBTarget_HeroCharacteristic_SkillDec.text = string.Empty;

			LBTarget_HeroAntique_SkillName.text = string.Empty;
			LBTarget_HeroAntique_SkillDec.text = string.Empty;

			return;
		}

		string strTitle, strDesc;
		// In transcend mode the last argument is true, so the label shows the skill named by the
		// first skill's TransformSkillID. In skill-pass mode it shows the slot-1 skill itself.
		GetSkillDesc(out strTitle, out strDesc, skillIndex, eType == EPageType.EType_Transcend);

		LBTarget_HeroCharacteristic_SkillName.text = strTitle;
		LBTarget_HeroCharacteristic_SkillDec.text = strDesc;

		SetAntiqueDesc(hInfo, eType);
	}

	/// <summary>
	/// Chooses between one extra skill shown in the name and description pair, or two skills merged
	/// into the single multi-line label.
	/// </summary>
	void SetAntiqueDesc(HeroInfo hInfo, EPageType eType)
	{
		int skillIndex = 0;
		string strTitle, strDesc;

		bool bIsTranscendHer = false;
		// The two-skill layout needs transcend mode and both tree indices above zero. For example,
		// with a tree index of 0 and a raid index of 12, the single layout is used and
		// GetSkillIndex falls back to the raid index 12.
		if (eType == EPageType.EType_Transcend)
		{
			if (hInfo.TreeSkillIndex > 0f && hInfo.TreeSkillIndex_Raid > 0f)
			{
				bIsTranscendHer = true;
			}
		}

		if( bIsTranscendHer == false )
		{
			ShowAntiqueSkill(1);
			skillIndex = GetSkillIndex(hInfo, eType, ECharacteristicType.ESType_Characteristic2);
			// A failed lookup clears the pair, so no text from an earlier hero stays on screen.
			if (GetSkillDesc(out strTitle, out strDesc, skillIndex, false) == true)
			{
				LBTarget_HeroAntique_SkillName.text = strTitle;
				LBTarget_HeroAntique_SkillDec.text = strDesc;
			}
			else
			{
				LBTarget_HeroAntique_SkillName.text = string.Empty;
				LBTarget_HeroAntique_SkillDec.text = string.Empty;
			}
		}
		else
		{
			ShowAntiqueSkill(2);
			skillIndex = (int)hInfo.TreeSkillIndex;
			// Return values are ignored here. A failed lookup leaves empty strings, which shows up
			// as blank lines in the formatted text.
			GetSkillDesc(out strTitle, out strDesc, skillIndex, false);

			skillIndex = (int)hInfo.TreeSkillIndex_Raid;
			string strTitle2, strDesc2;
			GetSkillDesc(out strTitle2, out strDesc2, skillIndex, false);

			object[] args = { strTitle, strDesc, strTitle2, strDesc2 };
			LBTarget_Hero2AntiqueSkill.text = string.Format(strFormatAntique2SkillDesc, args);
		}
	}

	/// <summary>
	/// A count above 1 shows only the merged label; any other count shows only the name and
	/// description pair. The activeSelf checks avoid calling SetActive when the state is already
	/// correct.
	/// </summary>
	void ShowAntiqueSkill(int iShowSkillCount)
	{
		if (iShowSkillCount > 1)
		{
			if (LBTarget_HeroAntique_SkillName.gameObject.activeSelf) LBTarget_HeroAntique_SkillName.gameObject.SetActive(false);
			if (LBTarget_HeroAntique_SkillDec.gameObject.activeSelf) LBTarget_HeroAntique_SkillDec.gameObject.SetActive(false);
			if (!LBTarget_Hero2AntiqueSkill.gameObject.activeSelf) LBTarget_Hero2AntiqueSkill.gameObject.SetActive(true);
		}
		else
		{
			if (!LBTarget_HeroAntique_SkillName.gameObject.activeSelf) LBTarget_HeroAntique_SkillName.gameObject.SetActive(true);
			if (!LBTarget_HeroAntique_SkillDec.gameObject.activeSelf) LBTarget_HeroAntique_SkillDec.gameObject.SetActive(true);
			if (LBTarget_Hero2AntiqueSkill.gameObject.activeSelf) LBTarget_Hero2AntiqueSkill.gameObject.SetActive(false);
		}
	}

	bool GetSkillDesc(out string strTitle, out string strDesc, int skillIndex, bool bIsGiveSkill = false)
	{
		// Cleared first, so every false return hands back empty strings the callers can assign
		// directly.
		strTitle = string.Empty;
		strDesc = string.Empty;

		// Zero or negative indices mean "no skill" throughout this class.
		if( skillIndex <= 0 )
		{
			return false;
		}

		ResSkill skill = ResouceManager.instance.GetResSkill(skillIndex);

		if (null == skill)
		{
			return false;
		}

		if (bIsGiveSkill)
		{
			// When the skill is being given, its transform skill is shown instead; without a
			// TransformSkillID nothing is shown. int.Parse throws if the ID is not numeric.
			if (string.IsNullOrEmpty(skill.TransformSkillID))
			{
				return false;
			}

			skill = ResouceManager.instance.GetResSkill(int.Parse(skill.TransformSkillID));

			if (null == skill)
			{
				return false;
			}
		}

		Utility.Game.stringBuilder.Length = 0;
		// The localized title template receives the skill name and cool time as its two format
		// arguments.
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("TooltipTitleSkill"), skill.Name, skill.CoolTime);
		strTitle = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
		strDesc = skill.Desc;
		return true;
	}

	int GetSkillIndex(HeroInfo hInfo, EPageType eType, ECharacteristicType eCType )
	{
		// Returns 0, which callers treat as no skill, for a missing hero or a non-positive
		// resource ID.
		if (hInfo == null || hInfo.ResID <= 0)
		{
			return 0;
		}

		int skillIndex = 0;
		switch (eType)
		{
		// 초월
		case EPageType.EType_Transcend :
			if (eCType == ECharacteristicType.ESType_Characteristic1)
			{
				// In transcend mode the first characteristic is the creature resource's first
				// skill.
				ResCreature cc = ResouceManager.instance.GetRes(hInfo.ResID);
				skillIndex = cc != null ? cc.GetSkill(0) : 0;
			}
			else if (eCType == ECharacteristicType.ESType_Characteristic2)
			{
				// The second characteristic prefers the tree skill and falls back to the raid tree
				// skill when the former is 0 or less. The float value is truncated by the cast.
				skillIndex = (int)hInfo.TreeSkillIndex;
				if (skillIndex <= 0)
				{
					skillIndex = (int)hInfo.TreeSkillIndex_Raid;
				}
			}
			break;

		// 스킬 이관
		case EPageType.EType_SkillPassed:
			if (eCType == ECharacteristicType.ESType_Characteristic1)
			{
				// In skill-pass mode the two characteristics are the hero's two immortal skill
				// slots.
				skillIndex = (int)hInfo.ImmortalSkillIndex1;
			}
			else if (eCType == ECharacteristicType.ESType_Characteristic2)
			{
				skillIndex = (int)hInfo.ImmortalSkillIndex2;
			}
			break;
		default :
			break;
		}

		return skillIndex;
	}

	protected void SetConsumeHeroInfo(HeroInfo hInfo)
	{
		ConsumeHero = hInfo;
		
		// The formation button shows the material hero's card; passing null clears it.
		if (ConsumeButton != null)
			ConsumeButton.GetComponent<FormationButton>().SetHeroInfo(hInfo);

		if (hInfo != null)
		{
			ResCreature cc = ResouceManager.instance.GetRes(hInfo.ResID);
			int skillIndex = cc != null ? cc.GetSkill(0) : 0;
			// Returns with the skill labels left as they were when the material has no first
			// skill.
			if (skillIndex <= 0) return;

			string strTitle, strDesc;
			// True here: the material's label shows the skill it would give (its TransformSkillID
			// skill), or empty text if there is none.
			GetSkillDesc(out strTitle, out strDesc, skillIndex, true);

			LBConsume_HeroCharacteristic_SkillName.text = strTitle;
			LBConsume_HeroCharacteristic_SkillDec.text = strDesc;
		}
		else
		{
			LBConsume_HeroCharacteristic_SkillName.text = string.Empty;
			LBConsume_HeroCharacteristic_SkillDec.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Groups creature classes into four dungeon roles. For example, Melee_Raid and Melee_Deal both
	/// map to Melee, so they count as the same class. Classes not listed give -1, and two such
	/// classes also compare equal.
	/// </summary>
	protected int GetClassType(ResCreature.eClassType eType)
	{
		int nRet = -1;
		switch (eType)
		{
		case ResCreature.eClassType.Defense:		nRet = ResWeeklyDungeonInfo.Defence; break;
		case ResCreature.eClassType.Melee_Raid:
		case ResCreature.eClassType.Melee_Deal:		nRet = ResWeeklyDungeonInfo.Melee; break;
		case ResCreature.eClassType.Ranged_Magic:
		case ResCreature.eClassType.Ranged_Piercing:
		case ResCreature.eClassType.Ranged_Explosion:nRet = ResWeeklyDungeonInfo.Ranged; break;
		case ResCreature.eClassType.Support_Mix:
		case ResCreature.eClassType.Support_Heal:	nRet = ResWeeklyDungeonInfo.Heal; break;
		}
		return nRet;
	}
	
	/// <summary>
	/// Filter used both to count and to fill the material list; each failed rule excludes the hero
	/// without any message.
	/// </summary>
	protected bool IsCanConsume(HeroInfo hInfo)
	{
		if (hInfo.Grade < 6f) return false;
		if (hInfo.Is2ndTranscend) return false;
		if (hInfo.IsImmortalWarrior) return false;
		
		// These type codes are excluded as materials.
		if (string.Compare(hInfo.Type, "1") == 0 || 
		    string.Compare(hInfo.Type, "3") == 0 ||
		    string.Compare(hInfo.Type, "4") == 0)
		{
			return false;
		}
		
		// Reads TargetHero, so a target has to be assigned by the time a hero reaches this line.
		ResCreature rcTarget = ResouceManager.instance.GetRes(TargetHero.ResID);
		ResCreature rcConsume = ResouceManager.instance.GetRes(hInfo.ResID);
		
		if (rcTarget == null || rcConsume == null)
			return false;
		
		if( GetClassType(rcTarget.Class) != GetClassType(rcConsume.Class) )
		{
			return false;
		}

		// A result of 0 or more means the hero is in a deck, and deck heroes cannot be consumed.
		if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(hInfo.UID) >= 0)
		{
			return false;
		}

		int skillIndex = rcConsume.GetSkill(0);
		ResSkill selectedSkill = ResouceManager.instance.GetResSkill(skillIndex);
		if (selectedSkill == null)
		{
			return false;
		}

		// 초월
		if (ePageType == EPageType.EType_Transcend)
		{
			// 서로 다른 스킬만
			skillIndex = rcTarget.GetSkill(0);
			ResSkill transSkill = ResouceManager.instance.GetResSkill(skillIndex);
			if (transSkill == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(selectedSkill.GroupSkillID) || string.IsNullOrEmpty(transSkill.GroupSkillID))
			{
				return false;
			}

			if (int.Parse(selectedSkill.GroupSkillID) == int.Parse(transSkill.GroupSkillID))
			{
				return false;
			}
		}
		// 스킬이관
		else if (ePageType == EPageType.EType_SkillPassed)
		{
			if (string.IsNullOrEmpty(selectedSkill.GroupSkillID))
			{
				return false;
			}

			ResSkill rs1 = ResouceManager.instance.GetResSkill((int)TargetHero.ImmortalSkillIndex1);
			ResSkill rs2 = ResouceManager.instance.GetResSkill((int)TargetHero.ImmortalSkillIndex2);

			if (rs1 != null && !string.IsNullOrEmpty(rs1.GroupSkillID) && int.Parse(selectedSkill.GroupSkillID) == int.Parse(rs1.GroupSkillID))
			{
				return false;
			}

			if (rs2 != null && !string.IsNullOrEmpty(rs2.GroupSkillID) && int.Parse(selectedSkill.GroupSkillID) == int.Parse(rs2.GroupSkillID))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Checks run in order: no target, or a target in a deck, fails silently; a missing material
	/// shows a popup; then the skill check runs.
	/// </summary>
	public bool IsEnableTranscend()
	{
		if (TargetHero == null)
		{
			return false;
		}

		if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(TargetHero.UID) >= 0)
		{
			return false;
		}
		

		if( ConsumeHero == null )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return false;
		}

		if( IsCanConsumeSkill() == false )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Compares raw first-skill indices rather than groups, so two heroes with the same skill index
	/// are refused with a popup.
	/// </summary>
	public bool IsCanConsumeSkill()
	{
		ResCreature rcTarget = ResouceManager.instance.GetRes(TargetHero.ResID);
		ResCreature rcConsume = ResouceManager.instance.GetRes(ConsumeHero.ResID);
		int skillIndex = rcTarget.GetSkill(0);
		if (skillIndex <= 0) return false;

		int skillIndex2 = rcConsume.GetSkill(0);
		if (skillIndex2 <= 0) return false;

		if (skillIndex == skillIndex2)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ImmortalTranscendTip6"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Moves both sticker children back under the sticker manager, hidden, before the list item is
	/// destroyed, so the stickers are not destroyed with it.
	/// </summary>
	void ReleaseSticker( Transform tr)
	{
		Transform TranscendSticker = tr.FindChild("SpNewSticker");
		if (TranscendSticker != null)
		{
			TranscendSticker.gameObject.SetActive(false);
			TranscendSticker.transform.parent = StickerMng.transform;
		}

		TranscendSticker = tr.FindChild("TranscendSticker");
		if (TranscendSticker != null)
		{
			TranscendSticker.gameObject.SetActive(false);
			TranscendSticker.transform.parent = StickerMng.transform;
		}
	}
	
	protected void Reset()
	{
		arrHeroes.Clear();

		// In any mode other than skill pass, the target's extra skill labels are refreshed from
		// its tree skills.
		if (ePageType != EPageType.EType_SkillPassed)
		{
			if (TargetHero != null)
			{
				// Any positive tree index is enough here; SetAntiqueDesc then decides between the
				// one-skill and two-skill layout.
				if (TargetHero.TreeSkillIndex > 0f || TargetHero.TreeSkillIndex_Raid > 0f)
				{
					SetAntiqueDesc(TargetHero, ePageType);
				}
				else
				{
					LBTarget_HeroAntique_SkillName.text = string.Empty;
					LBTarget_HeroAntique_SkillDec.text = string.Empty;
				}
			}
			else
			{
				LBTarget_HeroAntique_SkillName.text = string.Empty;
				LBTarget_HeroAntique_SkillDec.text = string.Empty;
			}
		}
		
		LBConsume_HeroCharacteristic_SkillName.text = string.Empty;
		LBConsume_HeroCharacteristic_SkillDec.text = string.Empty;
		
		
		// Counts eligible heroes only to size the table; SortHeroes rebuilds the filtered list
		// itself.
		int iListHeroCount = 0;
		List<HeroInfo> heroes = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);

		for( int i=0; i<heroes.Count; ++i )
		{
			if (IsCanConsume(heroes[i]))
			{
				iListHeroCount++;
			}
		}

		heroes.Clear();

		if (HeroTable.transform.childCount != iListHeroCount)
		{
			if (HeroTable.transform.childCount > iListHeroCount)
			{
				// Trims from the last child. DestroyImmediate lowers childCount at once; a
				// deferred Destroy would keep the count unchanged and the loop would not end.
				while (HeroTable.transform.childCount != iListHeroCount)
				{
					Transform tr = HeroTable.transform.GetChild(HeroTable.transform.childCount - 1);
					ReleaseSticker(tr);
					DestroyImmediate(tr.gameObject);
				}
			}
			else
			{
				while (HeroTable.transform.childCount != iListHeroCount)
				{
					// New items get the current child count appended to their name, and a reset
					// local transform after being parented to the table.
					GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/HeroCharacteristic"), Vector3.zero, Quaternion.identity);
					go.name += HeroTable.transform.childCount.ToString();
					go.transform.parent = HeroTable.transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localRotation = Quaternion.identity;
					go.transform.localScale = Vector3.one;
					go.GetComponent<HeroCharacteristic>().Init();
					go.SendMessage("SelectItem", false);
				}
			}
		}

		HeroTable.GetComponent<UITable>().repositionNow = true;
		ListHeroes.Clear();
		
		// ListHeroes is rebuilt in child order, and every item is deselected with its sticker
		// popped, so no selection carries over.
		for (int i = 0; i < HeroTable.transform.childCount; ++i)
		{
			ListHeroes.Add(HeroTable.transform.GetChild(i).gameObject);
			ListHeroes[ListHeroes.Count - 1].SendMessage("SelectItem", false);
			StickerPool.Pop(ListHeroes[ListHeroes.Count - 1]);
		}
	}
	
	/// <summary>
	/// Orders by grade, transcend, level and enchant, each highest first, then by hero name
	/// ascending. For example, two grade-6 heroes at transcend 2 and 1 put the transcend-2 hero
	/// first. Equal UIDs return 0 straight away.
	/// </summary>
	private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		if (h1.UID == h2.UID) return 0;
		if (h1.Grade > h2.Grade) return -1;
		if (h1.Grade < h2.Grade) return 1;
		if (h1.Transcend > h2.Transcend) return -1;
		if (h1.Transcend < h2.Transcend) return 1;
		if (h1.Level > h2.Level) return -1;
		if (h1.Level < h2.Level) return 1;
		if (h1.Enchant > h2.Enchant) return -1;
		if (h1.Enchant < h2.Enchant) return 1;
		ResCreature R1 = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature R2 = ResouceManager.instance.GetRes(h2.ResID);
		return string.Compare(R1.GetHeroName(h1.Transcend), R2.GetHeroName(h2.Transcend));
	}
	
	protected void SortHeroes()
	{
		StickerMng.ClearTranscendList();
		
		List<HeroInfo> heroes = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);

		int i = 0;
		while (i < heroes.Count)
		{
			// Removes in place without advancing i, so the next hero moves into the same index and
			// is checked too.
			if (!IsCanConsume(heroes[i]))
			{
				heroes.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}


		heroes.Sort(HeroSortDelegate);
		for (i = 0; i < heroes.Count; ++i)
		{
			// Uses the same filter as Reset, so the sorted count matches the number of table
			// children Reset created.
			HeroCharacteristic hc = ListHeroes[i].GetComponent<HeroCharacteristic>();
			hc.SetData(heroes[i]);
		}

		heroes.Clear();
	}
	
	public void OnEnable()
	{
		if (bIsStarted == false)
			return;

		// Each re-enable after Start rebuilds the list, so it reflects any change to the account's
		// heroes.
		Init();
	}
	
	public override void OnCloseUI()
	{
		arrHeroes.Clear();

		// 초상화 띄워진 히어로를 반납해줌
		StickerMng.ClearTranscendList();
		
		// Deactivating means the next activation runs Init again through OnEnable.
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A null hero counts as equipped, so it is refused as a material.
	/// </summary>
	public bool IsItemEquimment(HeroInfo info)
	{
		if (info == null)
		{
			return true;
		}
		
		if ( info.IsEquipItem() ) return true;

		return false;
	}

	public void OnClick_HeroItem(GameObject Clicked)
	{
		if (Clicked == null) return;
		HeroCharacteristic hc = Clicked.GetComponent<HeroCharacteristic>();
		if (null == hc) return;
		
		// The shared hero cannot be a material; the click is undone and a popup explains why.
		if (Singleton<AccountInfo>.instance.Account.SharedHeroUID == hc.GetHeroInfo().UID) 
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ImmortalTranscendTip9"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			Clicked.SendMessage("SelectItem", false);
			return;
		}

		if (IsItemEquimment(hc.GetHeroInfo()) == true)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			Clicked.SendMessage("SelectItem", false);
			return;
		}
		
		// Single selection: only the clicked item is selected and gets a sticker; all others are
		// deselected and their stickers popped.
		for (int i = 0; i < ListHeroes.Count; ++i)
		{
			if (ListHeroes[i] == Clicked) 
			{
				ListHeroes[i].SendMessage("SelectItem", true);
				StickerPool.Push(ListHeroes[i],true);
			}
			else
			{
				ListHeroes[i].SendMessage("SelectItem", false);
				StickerPool.Pop(ListHeroes[i]);
			}
		}
		
		SetConsumeHeroInfo(Clicked.GetComponent<HeroCharacteristic>().GetHeroInfo());
	}
	
	public void OnClick_Transcend()
	{
		// IsEnableTranscend already shows its own popups for the cases it refuses.
		if (IsEnableTranscend() == false) return;

		if (ConsumeHero == null)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		// Both the target and the material are refused while they have equipment.
		if( TargetHero.IsEquipItem() )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		if( ConsumeHero.IsEquipItem() )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		HeroInfo[] confirmArg = { TargetHero, ConsumeHero };
		string strMsg = string.Empty;

		// Two specific resource IDs pick alternative confirmation texts. The first check wins if
		// both heroes match different IDs.
		if (TargetHero.ResID == 16199 || ConsumeHero.ResID == 16199)
		{
			strMsg = Localization.Get("ImmortalTranscendTip16");
		}
		else if (TargetHero.ResID == 16799 || ConsumeHero.ResID == 16799)
		{
			strMsg = Localization.Get("ImmortalTranscendTip17");
		}
		else
		{
			strMsg = Localization.Get("ImmortalTranscendTip7");
		}

		// Confirmation shows both heroes; the answer goes to CallTranscendImmortal.
		Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, strMsg, new ResultDelegate(CallTranscendImmortal), confirmArg, 1, false, Localization.Get("UITopInfoHeroTranscendImmortal"), Localization.Get("TranscendImmortal"), null, TextAlignment.Center, 7017, "Sound_Ui_lobby_button_click", "Sound_Ui_lobby_hero_evolution");
	}
	
	private void CallTranscendImmortal(bool bResult)
	{
		if (bResult == true)
		{
			// Proceeds only when confirmed and the target's transcend value is at least 2;
			// otherwise nothing happens.
			if (TargetHero.Transcend >= 2)
			{
				//웹프로토콜통신
				
				UIButton.DisableAll = true;
				WebProtocol_ImmortalWarrior heroProtocol = (WebProtocol_ImmortalWarrior)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior));
				if (null != heroProtocol)
				{
					heroProtocol.req_Base_hero_seq = TargetHero.UID;
					heroProtocol.req_Material_hero_seq = ConsumeHero.UID;
					heroProtocol.Request(Ack_HeroTranscendImmortal, Ack_HeroTranscendImmortal);
				}
				else
				{
					// Without a protocol object the ack is called with -1, which re-enables the
					// buttons.
					Ack_HeroTranscendImmortal(-1);
				}
				
			}
			
		}
	}

	public void Ack_HeroTranscendImmortal(int iError)
	{
		// Re-enabled before checking the error, so buttons unlock on every outcome.
		UIButton.DisableAll = false;
		if (iError == 0)
		{
			WebProtocol_ImmortalWarrior heroProtocol = (WebProtocol_ImmortalWarrior)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior));
			if (null != heroProtocol)
			{
				// An empty reward list ends here without a popup.
				if (heroProtocol.ListrewardHero.Count < 1)
					return;
				
				// Builds display-only hero records for the choice popup. The UID is the list
				// position ("0", "1", ...), level is 1, grade comes from the resource, and every
				// entry gets the same tree skill values from the reply.
				HeroInfo[] temp = new HeroInfo[heroProtocol.ListrewardHero.Count];
				for (int i = 0; i < heroProtocol.ListrewardHero.Count; ++i)
				{
					temp[i] = new HeroInfo();
					temp[i].ResID = heroProtocol.ListrewardHero[i];
					temp[i].UID = i.ToString();
					temp[i].Level = 1.0f;
					temp[i].Enchant = 0;
					temp[i].Grade = ResouceManager.instance.GetRes(temp[i].ResID).Grade;
					temp[i].TreeSkillIndex = heroProtocol.TreeSkillIndex;
					temp[i].TreeSkillLevel = heroProtocol.TreeSkillLevel;
				}

				Singleton_PrefabUI<PopupMessageBox_ImmortalSelect>.instance.MessageBox(temp, new ResultDelegate(Clicked_MessageBox_SelectedReward), PopupMessageBox_ImmortalSelect.eImmortalSelectType.ImmortalTranscend);


			}
		}
	}

	void Clicked_MessageBox_SelectedReward(bool bResult)
	{
		WebProtocol_ImmortalWarrior_Reward protocol = (WebProtocol_ImmortalWarrior_Reward)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior_Reward));

		if (null != protocol)
		{
			// Sends the ResID of the hero selected in the popup, as a string.
			protocol.choice_index = Singleton_PrefabUI<PopupMessageBox_ImmortalSelect>.instance.selectedHeroInfo.ResID.ToString();
			protocol.Request(Ack_RequestHeroCombineReward, Ack_RequestHeroCombineReward);
		}
	}
	
	void Ack_RequestHeroCombineReward(int iErrorCode)
	{
		// Returns to the lobby whatever the error code.
		Utility.Game.ReturnToLobby();
	}

	//스킬이관
	public bool IsCanConsumeSkillPassed()
	{
		// Compares the material's first skill index directly against both of the target's slot
		// indices and refuses a match with a popup.
		ResCreature rcConsume = ResouceManager.instance.GetRes(ConsumeHero.ResID);

		if (null == rcConsume)
			return false;

		int skillIndex = rcConsume.GetSkill(0);
		if (skillIndex <= 0) return false;
		
		if (TargetHero.ImmortalSkillIndex1 == skillIndex || TargetHero.ImmortalSkillIndex2 == skillIndex)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ImmortalTranscendTip11"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Same flow as IsEnableTranscend, without the deck check on the target.
	/// </summary>
	public bool IsEnableSkillPassed()
	{
		if (TargetHero == null)
		{
			return false;
		}
		
		
		if( ConsumeHero == null )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return false;
		}
		
		if( IsCanConsumeSkillPassed() == false )
		{
			return false;
		}
		
		return true;
	}

	public void OnClick_SkillPassed()
	{
		if (IsEnableSkillPassed() == false) return;
		
		// Slot 0 means no slot has been chosen, so nothing happens.
		if (Singleton_PrefabUI<PopupMessageBox_SkillPassed>.instance.ChangeSkillSlot == 0)
			return;

		// Only the material's equipment is checked in this flow.
		if (ConsumeHero.IsEquipItem())
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ImmortalTranscendTip13"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		HeroInfo[] confirmArg = { TargetHero, ConsumeHero };
		string strMsg = string.Empty;

		if (TargetHero.ResID == 16199 || ConsumeHero.ResID == 16199)
		{
			strMsg = Localization.Get("ImmortalTranscendTip18");
		}
		else if (TargetHero.ResID == 16799 || ConsumeHero.ResID == 16799)
		{
			strMsg = Localization.Get("ImmortalTranscendTip19");
		}
		else
		{
			strMsg = Localization.Get("ImmortalTranscendTip12");
		}

		Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, strMsg, new ResultDelegate(CallSkillPassed), confirmArg, 1, false, Localization.Get("ImmortaSkillPassed"), Localization.Get("ImmortaSkillPassed"), null, TextAlignment.Center, 7017, "Sound_Ui_lobby_button_click", "Sound_Ui_lobby_hero_evolution");

	}
	
	private void CallSkillPassed(bool bResult)
	{
		if (bResult == true)
		{
			// webprotocol 통신
			UIButton.DisableAll = true;

			WebProtocol_ImmortalWarrior_SkillTransfer skillTransferProtocol = (WebProtocol_ImmortalWarrior_SkillTransfer)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior_SkillTransfer));
			if (null != skillTransferProtocol)
			{
				skillTransferProtocol.base_hero_seq = TargetHero.UID;
				skillTransferProtocol.material_hero_seq = ConsumeHero.UID;
				// UI slot 1 is sent as "0" and any other slot as "1". For example, slot 2 is sent
				// as "1".
				skillTransferProtocol.base_hero_skill_slot = Singleton_PrefabUI<PopupMessageBox_SkillPassed>.instance.ChangeSkillSlot == 1 ? "0" : "1";
				skillTransferProtocol.Request(Ack_SkillPassed, Ack_SkillPassed);
			}
			else
			{
				// A missing protocol goes straight to the ack with -1, which unlocks the buttons
				// and leaves the screen.
				Ack_SkillPassed(-1);
			}
		}
	}

	private void Ack_SkillPassed(int iError)
	{
		if (iError == 0)
		{
			WebProtocol_ImmortalWarrior_SkillTransfer skillTransferProtocol = (WebProtocol_ImmortalWarrior_SkillTransfer)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ImmortalWarrior_SkillTransfer));
			if (null != skillTransferProtocol)
			{
			}
		}

		// Buttons are unlocked and the lobby reloaded whatever the error code.
		UIButton.DisableAll = false;
		Utility.Game.ReturnToLobby();
	}
	

	void Update()
	{
	}
}
