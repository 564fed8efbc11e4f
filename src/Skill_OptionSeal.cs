/*
 * Seals enemies hit by the owner's basic attacks by chance, and while a unit is sealed its skills
 * that have a cooldown are switched off. PreAttack applies the Seal state through
 * SetDistemperature and adds the victim as a target. EnterUnit and LeaveUnit toggle bIsDeactive on
 * the unit's auto and active skills. Tick and Revive remove targets once time runs out, they die,
 * or they are revived.
 */
using UnityEngine;

public class Skill_OptionSeal : Skill//적 봉인
{

	private CryptoFloat	encryptedForSeconds = new CryptoFloat("Skill_OptionSeal_ForSeconds");
	private float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

	private CryptoFloat encryptedActiveRate = new CryptoFloat("Skill_OptionSeal_ActiveRate");
	private float fActiveRate
	{
		get { return encryptedActiveRate.value; }
		set { encryptedActiveRate.value = value; }
	}


	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fActiveRate = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.Seal)*1000.0f;
		fForSeconds = rs.Param_1;

		Singleton<EffectPool>.instance.ForcePrecache( (int)EIndexEffect.CaseOptionSeal, 1 );
	}
	
	public override void Action(){}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	//현재 스킬 사용하는 유닛 대해
	public override void PreAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if( Attacker == Owner )
		{
			// A sealed owner cannot seal, and skill damage never triggers it.
			if( sk == null && !Owner.bIsSeal )
			{
				if( Owner.SetCastSkill(fActiveRate, Victim) ) // 확률 적용으로 스킬이 효과를 발동 시켰을 때만
				{
					float fRemainPreSeconds = 0;
					if( Victim.SetDistemperature( AIController.State.Seal, Time.time, fForSeconds , out fRemainPreSeconds) )
					{
						Effect eft = Singleton<EffectPool>.instance.GetEffect( (int)EIndexEffect.CaseOptionSeal, Victim.gameObject );
						eft.PlayEffect( Victim.transform.position );
						
						AddTarget( Victim, eft );
						// StartTime moves back by fForSeconds-fRemainPreSeconds, so Tick's expiry
						// at StartTime+fForSeconds comes that much earlier; with 5 and 3 it comes
						// 2 seconds sooner.
						Skill.TargetElement _SEL = FindTarget( Victim );
						if( _SEL != null )
							_SEL.StartTime -= (fForSeconds-fRemainPreSeconds);
					}
				}
			}
		}
	}
	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );

		// The owner's own skills are left alone; only skills with a positive cooldown are switched
		// off, and LeaveUnit turns the same set back on.
		if( ut != Owner )
		{
			for( int i=0; i<ut.AutoSkills.Count; i++ )
			{
				if( 0 < ut.AutoSkills[i].Res_Skill.CoolTime )
					ut.AutoSkills[i].bIsDeactive = true;
			}

			for( int i=0; i<ut.ActiveSkills.Count; i++ )
			{
				if( 0 < ut.ActiveSkills[i].Res_Skill.CoolTime )
					ut.ActiveSkills[i].bIsDeactive = true;
			}
		}
	}

	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );

		if( ut != Owner )
		{
			for( int i=0; i<ut.AutoSkills.Count; i++ )
			{
				if( 0 < ut.AutoSkills[i].Res_Skill.CoolTime )
					ut.AutoSkills[i].bIsDeactive = false;
			}

			for( int i=0; i<ut.ActiveSkills.Count; i++ )
			{
				if( 0 < ut.ActiveSkills[i].Res_Skill.CoolTime )
					ut.ActiveSkills[i].bIsDeactive = false;
			}
		}
	}

	protected override void Tick()
	{
		
		for( int i=0; i<Targets.Count; i++ )
		{
			if( Targets[i].Target == Owner ) // 스킬 거는 자는 제외
				continue;

			if( Targets[i].StartTime+fForSeconds < Time.time ||// 상태 시간 끗
			    Targets[i].Target.bIsDied )
			{
				if( RemoveTarget( Targets[i].Target ) )
				{
					// Stepping i back after a removal revisits the entry that moved into slot i.
					--i;
					continue;
				}
			}
		}
	}

	public override void Revive( Unit ut )
	{
		if( ut != Owner )
		{
			RemoveTarget(ut);
		}
	}

}
