/*
 * Grants a timed immunity to status ailments that triggers by chance when damage arrives.
 * TakeDamage rolls the equipment-based chance only while immunity is off, then sets
 * fCurResistDistemp to 1, stamps fTickTime and shows an effect. GetResistDistemperatureRate
 * reports 1 during immunity and 0 otherwise. Tick ends the immunity after fForSeconds and releases
 * the effect.
 */
using UnityEngine;

public class Skill_OptionResistDistemp : Skill//상태이상 무효
{
	float fTickTime;
	Effect CastEff = null;

	CryptoFloat	encrypted_fResistDistempRate = new CryptoFloat("Skill_ResistDistempRate");
	float fResistDistempRate
	{
		get { return encrypted_fResistDistempRate.value; }
		set { encrypted_fResistDistempRate.value = value; }
	}
	
	CryptoFloat	encrypted_fForSeconds = new CryptoFloat("Skill_ResistDistempTime");
	float fForSeconds
	{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}
	
	CryptoFloat	encrypted_fCurResistDistemp = new CryptoFloat("Skill_CurResistDistemp");
	float fCurResistDistemp
	{
		get { return encrypted_fCurResistDistemp.value; }
		set { encrypted_fCurResistDistemp.value = value; }
	}
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		fResistDistempRate = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.Immune)*1000.0f;
		fForSeconds = rs.Param_1;
		fCurResistDistemp = 0;
		
		Singleton<EffectPool>.instance.ForcePrecache( (int)EIndexEffect.CaseOptionResistDistemp, 1 );
	}
	
	public override void Action(){}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override float GetResistDistemperatureRate( Unit ut )
	{	return fCurResistDistemp;	}

	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk, bool bIsEvasion, float fOriDamage, float fIgnoreDefRate )
	{
		// Checking fCurResistDistemp first skips the roll while immunity already holds, so later
		// hits do not restart the timer.
		if( fCurResistDistemp <= 0 && Owner.SetCastSkill(fResistDistempRate, null) ) // 확률 적용으로 스킬이 효과를 발동 시켰을 때만
		{
			fCurResistDistemp =1;
			fTickTime = Time.time;	
			
			CastEff = Singleton<EffectPool>.instance.GetEffect( (int)EIndexEffect.CaseOptionResistDistemp, Owner.gameObject );
			CastEff.PlayEffect( Owner.transform.localPosition );
		}
		return true;
	}

	protected override void Tick()
	{
		// CastEff is set whenever fCurResistDistemp becomes positive, so it is present here when
		// the timer ends.
		if( 0 < fCurResistDistemp && fTickTime+fForSeconds < Time.time )
		{
			fCurResistDistemp = 0;
			
			CastEff.TurnOffEffect();
			CastEff = null;
		}
	}
}
