/*
 * Lowers the defence level of units whose defence level was above the attacker's attack level.
 * PostAttack adds such a victim as a target. GetDefLevel reports a negative rate for every unit
 * but the owner. Tick drops targets after fForSeconds.
 */
using UnityEngine;
using System;

public class Skill_Overspec : Skill//과성능
{

	CryptoFloat	encrypted_fForSeconds = new CryptoFloat("Skill_Overspec_For");
	float fForSeconds
	{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}

	CryptoFloat	encrypted_fDefRate = new CryptoFloat("Skill_Overspec_Def");
	float fDefRate
	{
		get { return encrypted_fDefRate.value; }
		set { encrypted_fDefRate.value = value; }
	}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		fForSeconds = rs.Param_1;
		// Param_2 of 20 gives -0.2.
		fDefRate = -1*rs.Param_2/100f;
	}

	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override void Action(){}
	
	//현재 스킬 사용하는 유닛 대해
	public override void PostAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if( Attacker.GetAttackLevel() < Victim.GetDefLevel() )
		{
			AddTarget( Victim, null );
		}
	}
	
	public override float GetDefLevel( Unit ut  )
	{
		// The owner is never penalised; any other unit asked gets fDefRate.
		if( ut == Owner )
			return 0;

		return fDefRate;
	}

	protected override void Tick()
	{
		for( int i=0; i<Targets.Count; i++ )
		{
			if( Targets[i].Target == Owner ) // 스킬 거는 자는 제외
				continue;
			if( Targets[i].StartTime+fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) )
				{
					--i;
					continue;
				}
			}
		}
	}
}
