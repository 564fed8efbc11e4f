/*
 * Exposes a critical-rate reduction, read from equipment, through GetCriticalRateDecrease.
 */
using UnityEngine;

public class Skill_OptionCriticalRateDecrease : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_CriticalRateDecrease = new CryptoFloat("Skill_CriticalRateDecrease");
	float fCriticalRateDecrease
	{
		get{ return encrypted_CriticalRateDecrease.value; }
		set{ encrypted_CriticalRateDecrease.value = value; }
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		
		// The status is multiplied by 1000, so 0.02 is reported as 20. This is the same scaling
		// the trigger rates in the other option skills use.
		fCriticalRateDecrease = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.CriticalRateDecrease) * 1000.0f;
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override float GetCriticalRateDecrease(Unit ut)
	{
		return fCriticalRateDecrease;
	}
	
	public override void Action()
	{
		
	}
}
