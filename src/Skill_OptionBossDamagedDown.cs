/*
 * Cuts the damage the owner takes from boss-type attackers by a fraction from the owner's
 * equipment, applied in TakeDamage.
 */
using UnityEngine;

public class Skill_OptionBossDamagedDown : Skill
{
	#region setting by encryption
	CryptoFloat encryptedDecRate = new CryptoFloat( "Skill_OptionBossDamagedDown_ActiveRate" );
	float fDecRate
	{
		get{ return encryptedDecRate.value; }
		set{ encryptedDecRate.value = value; }
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fDecRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.BossDamagedDown );
	}
	
	public override void Action()
	{
		
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate)
	{
		if( Attacker.Res_Creature.CharType == ResCreature.eCharacterType.Boss ||
			Attacker.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss ||
			Attacker.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss_Tower )
		{
			// With fDecRate 0.15, 200 damage becomes 170. The rate is used unscaled, so a value of
			// 1 removes all the damage.
			fDamage -= fDamage * fDecRate;
		}
		return true;
	}
}
