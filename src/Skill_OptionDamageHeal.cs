/*
 * Gives the owner a chance, each time TakeDamage runs, to heal by a fraction of its maximum HP.
 * The fraction comes from the DamageHP equipment status, and the chance comes from the resource.
 */
using UnityEngine;

public class Skill_OptionDamageHeal : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_DamageHealRate = new CryptoFloat("Skill_DamageHealRate");
	float fDamageHealRate
	{
		get{ return encrypted_DamageHealRate.value; }
		set{ encrypted_DamageHealRate.value = value; }
	}
	CryptoFloat encrypted_iActiveRate = new CryptoFloat("Skill_DamageHeal_ActiveRate");
	int iActiveRate
	{
		get { return (int)encrypted_iActiveRate.value; }
		set { encrypted_iActiveRate.value = value; }
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		
		fDamageHealRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.DamageHP);
		// Param_1 is multiplied by 10, so 5 gives 50. A 0.05 status reaches the same figure
		// through the ×1000 used elsewhere.
		iActiveRate = (int)( rs.Param_1 * 10.0f );
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override void Action()
	{
		
	}
	
	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate )
	{
		// The roll is made on every TakeDamage call, whether or not the hit was evaded.
		if( Owner.SetCastSkill(iActiveRate, null) == true )
		{
			Owner.HealHP( Owner, Owner.GetMaxHP() * fDamageHealRate, false );
		}
		
		return true;
	}
}
