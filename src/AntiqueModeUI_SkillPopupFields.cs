/*
 * Widgets and state for the skill result popup and the enchant box; OldSkillPoint, iShowSkillLevel
 * and bEffecting carry state across confirm, animation and result.
 */
using UnityEngine;

public partial class AntiqueModeUI : MonoBehaviour 
{
	GameObject SkillOpenUI;
	UILabel LbOldSkillDesc;
	UILabel LbNewSkillDesc;
	UILabel LbDescription;
	UILabel LbTitle;

	GameObject PnSkillEnchantBox;

	UILabel LbPowderCost;
	UILabel LbRelicCost;
	UILabel LbEnchantRate;
	UILabel LbBonusRate;

	UILabel LbSkillPopupDesc;

	ResultDelegate EnchantResultDele = null;
	Transform EffectParent = null;
	GameObject[] Consumes = new GameObject[2];
	int OldSkillPoint = 0;
	int iShowSkillLevel = 0;

	bool bEffecting = false;
}
