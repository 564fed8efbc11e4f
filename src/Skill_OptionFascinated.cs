/*
 * Gives the owner's normal attacks a chance to put non-boss victims into the Fascinated state for
 * a time. PreAttack applies the state, attaches an effect, curses the victim and registers it.
 * Tick drops victims whose time ran out or who died; the owner entry added in StartSkill is kept.
 */
using UnityEngine;

public class Skill_OptionFascinated : Skill 
{
	#region setting by encryption
	CryptoFloat encryptedForSeconds = new CryptoFloat( "Skill_OptionFascinated_ForSeconds" );
	float fForSeconds
	{
		get{ return encryptedForSeconds.value; }
		set{ encryptedForSeconds.value = value; }
	}
	CryptoFloat encryptedActiveRate = new CryptoFloat( "Skill_OptionFascinated_ActiveRate" );
	float fActiveRate
	{
		get{ return encryptedActiveRate.value; }
		set{ encryptedActiveRate.value = value; }
	}
	#endregion
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		// The Fascinated status is multiplied by 1000, so 0.04 becomes 40 for SetCastSkill.
		fActiveRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.Fascinated) * 1000.0f;
		fForSeconds = rs.Param_1;
		
		Singleton<EffectPool>.instance.ForcePrecache( 1184, 1 );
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
		// Bosses, TD bosses and TD boss towers are excluded before the roll is made.
		if( sk == null && Owner == Attacker
			&& Victim.Res_Creature.CharType != ResCreature.eCharacterType.Boss
			&& Victim.Res_Creature.CharType != ResCreature.eCharacterType.TDBoss 
			&& Victim.Res_Creature.CharType != ResCreature.eCharacterType.TDBoss_Tower
			&& Owner.SetCastSkill(fActiveRate, Victim) )
		{
			float fContinuousTime = 0;
			if( Victim.SetDistemperature( AIController.State.Fascinated , Time.time, fForSeconds, out fContinuousTime ) == true )
			{
				Effect ef = Singleton<EffectPool>.instance.GetEffect( 1184, Victim.gameObject, true );
				ef.PlayEffect( Victim.transform.position );
				AddTarget( Victim, ef );
				// The curse lasts for the time SetDistemperature actually granted, not for the
				// full fForSeconds.
				Victim.SetCursedState( fContinuousTime );
				
				Skill.TargetElement te = FindTarget( Victim );
				if( te != null )
				{
					// StartTime is shifted back by the unused part of the duration, so Tick ends
					// the entry fContinuousTime after it began. For example, 6 seconds asked and 4
					// granted shifts it back by 2.
					te.StartTime -= ( fForSeconds - fContinuousTime );
				}
			}
		}
	}

	protected override void Tick()
	{
		int i = 0;
		// i stays put after a successful removal so the refilled slot is rechecked, and it
		// advances otherwise.
		while( i < Targets.Count )
		{
			if( Targets[i].Target == Owner )
			{
				++i;
				continue;
			}
			else
			{			
				if( Targets[i].StartTime + fForSeconds < Time.time || Targets[i].Target.bIsDied )
				{
					if( RemoveTarget( Targets[i].Target ) )
						continue;
				}
			}
			++i;
		}
	}
}
