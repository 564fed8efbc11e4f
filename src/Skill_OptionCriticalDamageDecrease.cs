/*
 * Reports a fixed critical-damage reduction rate, taken from the CriticalDecrease equipment
 * status, through GetCriticalDamageRateDecrease. Whoever queries it applies the value.
 */
using UnityEngine;

public class Skill_OptionCriticalDamageDecrease : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_CriticalDamageDecrease = new CryptoFloat("Skill_CriticalDamageDecrease");
	float fCriticalDamageDecrease
	{
		get{ return encrypted_CriticalDamageDecrease.value; }
		set{ encrypted_CriticalDamageDecrease.value = value; }
	}
	#endregion
	public override void Action()
	{
		
	}
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		
		fCriticalDamageDecrease = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.CriticalDecrease );
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override float GetCriticalDamageRateDecrease(Unit ut)
	{
		// The same value is returned whatever unit is asked about.
		return fCriticalDamageDecrease;
	}
}
