/*
 * Raises attack damage by a fraction read from the owner's equipment when the victim's creature
 * type is one of the boss kinds.
 */
using UnityEngine;

public class Skill_OptionBossDamageUP : Skill
{
	#region setting by encryption
	CryptoFloat encryptedIncRate = new CryptoFloat( "Skill_OptionBossDamageUP_IncRate" );
	float fIncRate
	{
		get{ return encryptedIncRate.value; }
		set{ encryptedIncRate.value = value; }
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fIncRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.BossDamageUP );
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
		if( Victim != Owner && Victim.Res_Creature.CharType == ResCreature.eCharacterType.Boss ||
			Victim.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss ||
			Victim.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss_Tower )
		{
			// fIncRate is a plain fraction with no scaling: 0.2 turns 100 damage into 120.
			fDamage += fDamage * fIncRate;
		}
	}
}
