/*
 * Reports the Healing equipment status as a heal-amount rate through GetHealAmountRate. The value
 * is returned unchanged for every unit asked about.
 */
using UnityEngine;

public class Skill_OptionCureHealAmountUp : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_CureHealAmountUp_HealAmountRate");
	float fHealAmountRate
	{
		get{ return encrypted_fHealAmountRate.value; }
		set{ encrypted_fHealAmountRate.value = value; }
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		
		fHealAmountRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.Healing );
	}	
	
	public override void Action()
	{
		
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override float GetHealAmountRate( Unit ut )
	{
		return fHealAmountRate;
	}
}
