/*
 * Widget references and selection state for the hero list and skill view; Awake fills the widgets,
 * and hero selection updates SelectedHero, SelectedHeroInfo and CurrentSkill.
 */
using UnityEngine;

public partial class AntiqueModeUI : MonoBehaviour 
{
	GameObject SelectedHero;
	GameObject PnMakeSkill;

	GameObject HeroSkillUI;
	UIScrollView PnDrag;
	UITable HeroTable;

	GameObject SelectHeroGO;
	UILabel LbHeroSkillDesc;
	UILabel LbBonusEnchantRate;
	HeroItemElement SelectHeroItem = new HeroItemElement();
	HeroInfo SelectedHeroInfo;


	GameObject SkillListParent;
	UIScrollView PnSkill;
	UIGrid SkillGrid;

	GameObject MaxSkill;

	UISprite SP_RollbackCostType;
	UILabel LB_RollbackCost;

	ResSkill CurrentSkill;
}
