/*
 * Sets a party button's hero, shows it as dead when DroiyanAttackGameRuleInfo lists its UID, and
 * disables it outside the inventory.
 */
using UnityEngine;

public class UIDroiyanPartyButton : UIArenaPartyButton
{
	public void SetHeroData(HeroInfo hInInfo, bool bInventory)
	{
		SetHeroData(hInInfo);
		SetForeGroundDead(hInInfo != null && DroiyanAttackGameRuleInfo.IsDiedHero(hInInfo.UID));
		if (!bInventory)
			ActiveButton(false);
	}
}
