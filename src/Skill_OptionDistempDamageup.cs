/*
 * Raises attack damage against victims that are frozen, bound or blind, using a rate read from the
 * ImmuneAttack equipment status.
 */
using UnityEngine;

public class Skill_OptionDistempDamageup : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_fDistempDamageRate = new CryptoFloat("Skill_DistempDamageRate");
	float fDamageRate
	{
		get{ return encrypted_fDistempDamageRate.value; }
		set{ encrypted_fDistempDamageRate.value = value; }
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		
		fDamageRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.ImmuneAttack );
	}
	
	public override void Action()
	{
		
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override void PreAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		// Binding counts as active while EndTime_Binding is still ahead of Time.time. With a rate
		// of 0.25, 80 damage becomes 100.
		if( Victim.bIsFreeze || Victim.EndTime_Binding > Time.time || Victim.bIsBlind == true )
		{
			fDamage += fDamage * fDamageRate;	
		}
	}
}
