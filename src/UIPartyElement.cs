/*
 * The owner drives this plain class directly. The constructor takes the controller and the
 * objects, and Init looks up the child widgets. SetUnit followed by InitUnitInfo fills those
 * widgets from a unit. Update, called each frame, keeps the HP bar, level and dead state in step
 * with that unit. Init must run before any other call.
 */
using UnityEngine;

//// 전투 화면 아래의 파티 영웅 버튼 하나 : 아이콘, 레벨, 체력바, 죽음 표시
public class UIPartyElement
{
	public GameController GC;
	public GameObject Parent;
	public UIButton MainButton;
	public Unit LinkUnit;
	public bool bHidden;
	public int iCurrentLevel;

	protected UISprite Icon_Unit;
	protected Transform Icon_Key;
	protected Vector3 UnitIconLoc;
	protected Vector3 KeyIconLoc;
	protected UISprite Icon_Class;
	protected UISprite Icon_Grade;
	protected UILabel Label_Level;
	protected UILabel Label_Enchant;
	protected UISprite HPBar;
	/// <summary>
	/// Index 0 is the normal background and index 1 the selected one; SetSelect shows exactly one
	/// of them.
	/// </summary>
	protected Transform[] ButtonBG = new Transform[2];
	protected GameObject SpDeathIcon;
	protected UISprite SpGradation;
	/// <summary>
	/// Mirrors what the death icon and the button state show, so SetDisble can skip repeated calls.
	/// </summary>
	protected bool bDisabled;

	public UIPartyElement(GameController InGC, GameObject InParent, UIButton InButton)
	{
		GC = InGC;
		Parent = InParent;
		MainButton = InButton;
	}

	public virtual void Init()
	{
		Icon_Unit = Parent.transform.Find("Icon_Unit").GetComponent<UISprite>();
		Icon_Key = Parent.transform.Find("SpKey");
		UnitIconLoc = Icon_Unit.transform.localPosition;
		KeyIconLoc = Icon_Key.localPosition;
		Icon_Class = Parent.transform.Find("Icon_Class").GetComponent<UISprite>();
		Label_Level = Parent.transform.Find("Label_Level").GetComponent<UILabel>();
		Label_Enchant = Parent.transform.Find("Label_Enchant").GetComponent<UILabel>();
		HPBar = Parent.transform.Find("HPBar").GetComponent<UISprite>();
		Icon_Grade = Parent.transform.Find("Icon_Grade").GetComponent<UISprite>();
		ButtonBG[0] = MainButton.transform.FindChild("NormalBG");
		ButtonBG[1] = MainButton.transform.FindChild("SelectBG");
		SpDeathIcon = Parent.transform.Find("SpDeathIcon").gameObject;
		SpGradation = SpDeathIcon.transform.FindChild("SpGradation").GetComponent<UISprite>();
		// The death icon starts hidden, to match bDisabled's false start.
		SpDeathIcon.SetActive(false);
	}

	public void SetUnit(Unit ut)
	{
		LinkUnit = ut;
	}

	public void InitUnitInfo()
	{
		if (LinkUnit == null)
		{
			return;
		}
		ResCreature res = LinkUnit.Res_Creature;
		Icon_Unit.spriteName = res.IconName;
		Icon_Class.spriteName = Utility.Game.GetClassIconName(res.Class);
		iCurrentLevel = (int)LinkUnit.Level;
		// The level is shown truncated, as "LV12"; enchant shows as "+3", or nothing at 0.
		Label_Level.text = "LV" + iCurrentLevel;
		Label_Enchant.text = (LinkUnit.Enchant > 0) ? "+" + LinkUnit.Enchant : string.Empty;
		Icon_Grade.spriteName = Utility.Game.GetSpNameByGradeInLobby(LinkUnit.Grade, LinkUnit.Is2ndTranscend());
		HPBar.fillAmount = LinkUnit.GetHPRate();
	}

	public void SetHide(bool bHide)
	{
		bHidden = bHide;
		Parent.SetActive(!bHide);
	}

	public void SetSelect(bool bSelect)
	{
		ButtonBG[0].gameObject.SetActive(!bSelect);
		ButtonBG[1].gameObject.SetActive(bSelect);
	}

	public void SetDisble(bool bDisable)
	{
		// A call with the current state returns at once.
		if (bDisabled == bDisable)
		{
			return;
		}
		bDisabled = bDisable;
		SpDeathIcon.SetActive(bDisable);
		MainButton.isEnabled = !bDisable;
	}

	public void SetDisableEx(bool bDisable)
	{
		// Setting bDisabled to the opposite value forces SetDisble to apply, even when the state
		// looks unchanged.
		bDisabled = !bDisable;
		SetDisble(bDisable);
	}

	public virtual void ClearFriendReviveInfo()
	{
	}

	public virtual void Update()
	{
		if (bHidden || LinkUnit == null)
		{
			return;
		}
		// A unit at zero HP or below shows an empty bar, whatever its rate.
		HPBar.fillAmount = LinkUnit.fHP > 0f ? LinkUnit.GetHPRate() : 0f;
		// The label is rebuilt only when the integer part of the level changes.
		if (iCurrentLevel != (int)LinkUnit.Level)
		{
			iCurrentLevel = (int)LinkUnit.Level;
			Label_Level.text = "LV" + iCurrentLevel;
		}
		// Death disables the button on each frame it holds; a revived unit gets the button enabled
		// again.
		SetDisble(LinkUnit.bIsDied);
	}
}
