/*
 * Gives the owner a chance, when hit by a normal attack, to become invincible for fForSeconds. The
 * chance comes from equipment and the duration from the resource.
 */
using UnityEngine;

public class Skill_OptionInvincibleByAttacked : Skill 
{
	#region setting by encryption
	CryptoFloat encrypted_iInvincibleRate = new CryptoFloat("Skill_Invincible_Rate");
	int iInvincibleRate
	{
		get{ return (int)encrypted_iInvincibleRate.value; }
		set{ encrypted_iInvincibleRate.value = value; }
	}
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Invincible_For");
	float fForSeconds
	{
		get{ return encrypted_fForSeconds.value; }
		set{ encrypted_fForSeconds.value = value; }
	}
	#endregion
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		// The Invincible status is multiplied by 1000 and truncated to an int, so 0.05 becomes 50.
		iInvincibleRate = (int)( InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.Invincible) * 1000 );
		fForSeconds = rs.Param_1;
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
		// No roll is made while the owner is already invincible, so an active period is never
		// restarted. Skill hits, where sk is not null, never trigger it.
		if( Owner.bIsInvincible == false && sk == null
			&& Owner.SetCastSkill( iInvincibleRate, null ) )
		{
			Owner.SetInvincible( fForSeconds, true );
		}

		return true;
	}
}
