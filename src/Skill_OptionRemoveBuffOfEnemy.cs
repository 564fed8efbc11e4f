using UnityEngine;


public class Skill_OptionRemoveBuffOfEnemy : Skill //상대 버프 제거+ 상대에 대한 공격
{
	private CryptoFloat encryptedActiveRate = new CryptoFloat("Skill_OptionRemoveBuffOfEnemy_ActiveRate");
	private float fActiveRate
	{
		get { return encryptedActiveRate.value; }
		set { encryptedActiveRate.value = value; }
	}
	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		fActiveRate = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.RemoveBuffOfEnemy)*1000.0f;
		
	}
	
	public override void Action(){}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	//현재 스킬 사용하는 유닛 대해
	public override void PreAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if( sk == null ) // 다른 스킬 사용시에는 공격 안하게 하자
		{
			// The roll happens on every normal attack before the team check, with no victim
			// passed.
			if( Owner.SetCastSkill(fActiveRate, null) ) // 확률 적용으로 스킬이 효과를 발동 시켰을 때만
			{
				if( Victim.GetTeamIndex() != Owner.GetTeamIndex() && !Victim.bIsDied )
				{
					for( int i=0; i<Victim.Buffer.Count; i++ )
					{
						// Only entries whose BuffType is Buff are removed, and only from a living
						// enemy; other buff types stay.
						if( Victim.Buffer[i].Res_Skill.BuffType == ResSkill.eBuffType.Buff )
							Victim.Buffer[i].RemoveTarget(Victim);
					}
				}
			}
		}
	}
	
}
