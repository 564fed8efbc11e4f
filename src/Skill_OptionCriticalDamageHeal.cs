/*
 * Heals the owner by a fraction of its maximum HP whenever PostAttack reports a critical hit. The
 * fraction comes from the CriticalHp equipment status.
 */
using UnityEngine;

public class Skill_OptionCriticalDamageHeal : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_CriticalDamageHealRate = new CryptoFloat("Skill_CriticalDamageHealRate");
	float fCriticalDamageHealRate
	{
		get{ return encrypted_CriticalDamageHealRate.value; }
		set{ encrypted_CriticalDamageHealRate.value = value; }
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		
		fCriticalDamageHealRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.CriticalHp );
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override void Action()
	{
		
	}
	
	public override void PostAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if(IsCritical == true)
		{
			// The attacker is not checked, so any critical reported here heals the owner. With max
			// HP 1000 and a rate of 0.03, each critical heals 30.
			Owner.HealHP( Owner, Owner.GetMaxHP()*fCriticalDamageHealRate, false );
		}
	}
}
