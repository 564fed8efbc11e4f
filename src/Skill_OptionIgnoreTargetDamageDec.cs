/*
 * Reduces damage the owner takes from hits that carry a defense-ignore rate, by a fraction from
 * the PenetrationDecrease equipment status.
 */
using UnityEngine;

public class Skill_OptionIgnoreTargetDamageDec : Skill 
{
	#region setting by encryption
	CryptoFloat encryptedDecRate = new CryptoFloat( "Skill_OptionIgnoreTargetDamageDec_DecRate" );
	float fDecRate
	{
		get{ return encryptedDecRate.value; }
		set{ encryptedDecRate.value = value; }
	}
	#endregion	
	/// <summary>
	/// Fixed priority of -1; Skill_OptionMeleeDamageDecrease in this set uses 1.
	/// </summary>
	public override int Priority
	{
		get
		{
		return -1;
		}
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fDecRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.PenetrationDecrease);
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
		// Only hits with a positive fIgnoreDefRate are reduced. With fDecRate 0.3, 100 damage
		// becomes 70.
		if( fIgnoreDefRate > 0 )
		{
			fDamage -= fDamage*fDecRate;
		}
		return true;
	}
}
