/*
 * Heals the owner by a fraction of its maximum HP whenever TakeDamage reports the hit as evaded.
 * The fraction comes from the DodgeHP equipment status.
 */
using UnityEngine;

public class Skill_OptionEvasionHeal : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_EvasionHealRate = new CryptoFloat("Skill_EvasionHealRate");
	float fEvasionHealRate
	{
		get{ return encrypted_EvasionHealRate.value; }
		set{ encrypted_EvasionHealRate.value = value; }
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		
		fEvasionHealRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.DodgeHP );
	}
	
	public override void Action()
	{
		
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate )
	{
		if( bIsEvasion == true )
		{
			// With max HP 2000 and a rate of 0.01, each evasion heals 20.
			Owner.HealHP( Owner, Owner.GetMaxHP()*fEvasionHealRate, false );
		}
		
		return true;
	}
}
