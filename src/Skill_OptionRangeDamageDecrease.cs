/*
 * Reduces damage the owner takes from non-melee attackers by the equipment's RangeDecrease rate,
 * measured against the original damage.
 */
using UnityEngine;


public class Skill_OptionRangeDamageDecrease : Skill // 원거리 공격 받을 시 피해 감소
{
	private CryptoFloat encrypted_fDamageDecRate = new CryptoFloat("Skill_RangeDamageDecRate");
	private float fDamageDecRate
	{
		get { return encrypted_fDamageDecRate.value; }
		set { encrypted_fDamageDecRate.value = value; }
	}

	public override int Priority
	{
		get { return 1;	}
	}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		fDamageDecRate = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.RangeDecrease);
	}

	
	public override void Action(){}

	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate ) // 데미지 계산 전에 호출
	{
		if (!Attacker.bIsMeleeType)
		{
			//실제 데미지
			if (fOriDamage > 0)
			{
				// With original damage 100 and a rate of 0.2 the cap is 80; a current damage of
				// 120 drops to 80, while 70 stays 70, so the cut never raises damage.
				float fDecDmg = fOriDamage - (fOriDamage * fDamageDecRate);

				//크리티컬등 추가할 데미지가 없으면
				if (fDecDmg < fDamage)
					fDamage = fDecDmg;
			}
		}

		return true;
	}

}
