using UnityEngine;
using System;

/// <summary>
/// Popup for choosing one of a hero's two immortal skill slots. ChangeSkillSlot reports 0 for none,
/// or 1 or 2 for the selected slot.
/// </summary>
public class PopupMessageBox_SkillPassed : Singleton_PrefabUI<PopupMessageBox_SkillPassed>
{
	private GameObject		Transcend_Root;							// 초월 오브젝트들이 붙어 있는 루트 오브젝트

	// 초월 영웅 프레임
	private GameObject		TargetButton;
	private HeroInfo		TargetHero;
	private UILabel			LBTarget_HeroCharacteristic1;			// 목표 캐릭터 계열 1
	private UILabel			LBTarget_HeroCharacteristic1_SkillName;	// 목표 캐릭터 계열 1 스킬 이름
	private UILabel			LBTarget_HeroCharacteristic1_SkillDec;	// 목표 캐릭터 계열 1 조건 설명
	private UILabel			LBTarget_HeroCharacteristic2;			// 목표 캐릭터 계열 2
	private UILabel			LBTarget_HeroCharacteristic2_SkillName;	// 목표 캐릭터 계열 2 스킬 이름
	private UILabel			LBTarget_HeroCharacteristic2_SkillDec;	// 목표 캐릭터 계열 2 조건 설명

	// 스킬 변경 버튼 & 강조필터
	private UIButton		BtChangSkill1;							// 첫 번째 스킬 변경 버튼
	private UIButton		BtChangSkill2;							// 두 번째 스킬 변경 버튼
	private UILabel			LBChangSkill1;							// 첫 번째 스킬 변경 버튼 라벨
	private UILabel			LBChangSkill2;							// 두 번째 스킬 변경 버튼 라벨
	private UILabel			LBChangSkill1Select1;					// 첫 번째 스킬 변경 강조 필터
	private UILabel			LBChangSkill1Select2;					// 두 번째 스킬 변경 강조 필터

	private bool			bSelectSkill1;							// 첫 번째 스킬 선택 시 true
	private bool			bSelectSkill2;							// 두 번째 스킬 선택 시 true

	private int				SelectSkillSlot;

	/// <summary>
	/// Set at the end of Awake. SetTargetHero does nothing while it is false, and OnEnable calls
	/// Init while it is false.
	/// </summary>
	private bool			bInit;

	public int ChangeSkillSlot
	{
		get { return SelectSkillSlot; }
	}

	protected override void Awake()
	{
		base.Awake();

		// Paths must match the prefab; a missing child makes the chained call throw.
		Transcend_Root	= gameObject.transform.FindChild( "Anchor_Center/Panel/Panel_Center" ).gameObject;

		// 초월 영웅 프레임
		TargetButton					= Transcend_Root.transform.FindChild("TranscendHero").gameObject;
		LBTarget_HeroCharacteristic1	= TargetButton.transform.FindChild( "LB_Characteristic1" ).GetComponent< UILabel >();
		LBTarget_HeroCharacteristic1_SkillName = TargetButton.transform.FindChild( "LB_Characteristic1/LB_SkillName" ).GetComponent<UILabel>();
		LBTarget_HeroCharacteristic1_SkillDec  = TargetButton.transform.FindChild( "LB_Characteristic1/LB_SkillDec" ).GetComponent<UILabel>();
		LBTarget_HeroCharacteristic2	= TargetButton.transform.FindChild( "LB_Characteristic2" ).GetComponent< UILabel >();
		LBTarget_HeroCharacteristic2_SkillName = TargetButton.transform.FindChild( "LB_Characteristic2/LB_SkillName" ).GetComponent<UILabel>();
		LBTarget_HeroCharacteristic2_SkillDec  = TargetButton.transform.FindChild( "LB_Characteristic2/LB_SkillDec" ).GetComponent<UILabel>();

		BtChangSkill1	= Transcend_Root.transform.FindChild("Button_ChangeSkill1").GetComponent<UIButton>();
		BtChangSkill2 = Transcend_Root.transform.FindChild("Button_ChangeSkill2").GetComponent<UIButton>();
		LBChangSkill1 = BtChangSkill1.transform.FindChild("Label").GetComponent<UILabel>();
		LBChangSkill2 = BtChangSkill2.transform.FindChild("Label").GetComponent<UILabel>();
		
		LBChangSkill1Select1	= LBTarget_HeroCharacteristic1.transform.FindChild("LB_Select").GetComponent<UILabel>();
		LBChangSkill1Select2	= LBTarget_HeroCharacteristic2.transform.FindChild("LB_Select").GetComponent<UILabel>();

		// Starts hidden; MessageBox activates it again.
		gameObject.SetActive(false);

		bInit = true;
	}

	public override void Init()
	{
		base.Init();
	}

	public void MessageBox( HeroInfo Target, Window.ResultDelegate result )
	{
		OpenWindow( result );

		// Selection is reset before the toggle below. From this state OnClick_ChangeSkill1 flips
		// bSelectSkill1 to true, so every opening starts with slot 1 selected and SelectSkillSlot
		// at 1. If bSelectSkill1 were left true, the toggle would deselect slot 1 instead.
		SelectSkillSlot		= 0;
		bSelectSkill1		= false;
		bSelectSkill2		= false;
		LBChangSkill1Select1.gameObject.SetActive(false);
		LBChangSkill1Select2.gameObject.SetActive(false);

		// Activated before the hero is set. SetTargetHero still does nothing unless Awake has
		// finished.
		gameObject.SetActive(true);

		SetTargetHero( Target );

		// 라이트콘 슬롯을 1로 초기화
		OnClick_ChangeSkill1();
	}

	/// <summary>
	/// Returns false with both strings empty for an index of 0 or less, or when no skill resource
	/// exists. The title fills the localized TooltipTitleSkill pattern with the name as {0} and the
	/// cooltime as {1}.
	/// </summary>
	private bool GetSkillDesc( out string strTitle, out string strDesc, int skillIndex )
	{
		strTitle = string.Empty;
		strDesc = string.Empty;

		if( skillIndex <= 0 )
			return false;

		ResSkill resSkill = ResouceManager.instance.GetResSkill( skillIndex );
		if( resSkill == null ) return false;

		// The shared builder is emptied before and after use so text from other users is not mixed
		// in.
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat( Localization.Get( "TooltipTitleSkill" ), resSkill.Name, resSkill.CoolTime );

		strTitle = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
		strDesc = resSkill.Desc;

		return true;
	}

	private void SetTargetHero( HeroInfo hInfo )
	{
		if( !bInit )
			return;

		// A null hero is also passed to the FormationButton.
		if( TargetButton != null )
		{
			TargetButton.GetComponent< FormationButton >().SetHeroInfo( hInfo );
		}

		if( hInfo != null )
		{
			string name, desc;
			// Return values are ignored, so a slot with no skill ends with empty name and
			// description labels.
			GetSkillDesc( out name, out desc, (int)hInfo.ImmortalSkillIndex1 );
			LBTarget_HeroCharacteristic1_SkillName.text = name;
			LBTarget_HeroCharacteristic1_SkillDec.text = desc;

			GetSkillDesc( out name, out desc, (int)hInfo.ImmortalSkillIndex2 );
			LBTarget_HeroCharacteristic2_SkillName.text = name;
			LBTarget_HeroCharacteristic2_SkillDec.text = desc;
		}
		else
		{
			LBTarget_HeroCharacteristic1_SkillName.text = string.Empty;
			LBTarget_HeroCharacteristic1_SkillDec.text = string.Empty;
			LBTarget_HeroCharacteristic2_SkillName.text = string.Empty;
			LBTarget_HeroCharacteristic2_SkillDec.text = string.Empty;
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();

		// 혹시나 OnEnable 시점에 오브젝트에 이벤트가 연결되야 될경우.
		if( !bInit )
			Init();
	}

	public void OnClick_Confirm()
	{
		CloseWindow( true );
	}

	public void OnClick_Close()
	{
		CloseWindow( false );
	}

	/// <summary>
	/// Updates the button label, highlight and flag for slot 1 or 2; any other index is ignored.
	/// </summary>
	private void SetChangeSkill( int Index, bool bSelect )
	{
		if( Index == 1 )
		{
			if (bSelect)
			{
				LBChangSkill1.text = Localization.Get("ChangedSelect");
				LBChangSkill1Select1.gameObject.SetActive(true);
			}
			else
			{
				LBChangSkill1.text = Localization.Get("ChangedObject");
				LBChangSkill1Select1.gameObject.SetActive(false);
			}
			bSelectSkill1 = bSelect;
		}
		else if (Index == 2)
		{
			if( bSelect )
			{
				LBChangSkill2.text = Localization.Get("ChangedSelect");
				LBChangSkill1Select2.gameObject.SetActive(true);
			}
			else
			{
				LBChangSkill2.text = Localization.Get("ChangedObject");
				LBChangSkill1Select2.gameObject.SetActive(false);
			}
			bSelectSkill2 = bSelect;
		}
	}

	// 라이트콘 버튼 클릭시 1번 슬롯 처리 ( 1번 슬롯 선택, 2번 스킬 선택해제, 강조사진 띄우기 )
	public void OnClick_ChangeSkill1()
	{
		// Pressing slot 1 twice returns SelectSkillSlot to 0. Selecting one slot always clears the
		// other, so at most one is selected.
		bSelectSkill1 = !bSelectSkill1;
		SelectSkillSlot = bSelectSkill1 ? 1 : 0;
		SetChangeSkill(1, bSelectSkill1);
		SetChangeSkill(2, false);
	}

	// 브려크 버튼 클릭 시 2번 슬롯 처리 (2번 슬롯 선택, 1번 스킬 선택해제, 강조사진 띄우기)
	public void OnClick_ChangeSkill2()
	{
		// Same toggle for slot 2.
		bSelectSkill2 = !bSelectSkill2;
		SelectSkillSlot = bSelectSkill2 ? 2 : 0;
		SetChangeSkill(2, bSelectSkill2);
		SetChangeSkill(1, false);
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
