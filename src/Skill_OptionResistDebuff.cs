/*
 * Supplies the owner's debuff resistance rate, taken unscaled from the equipment's
 * DebuffResistance value in Init.
 */
using UnityEngine;

public class Skill_OptionResistDebuff : Skill//디버프 저항 증가
{

	private CryptoFloat	encrypted_fResistRate = new CryptoFloat("Skill_OptionResistDebuff_ResistRate");
	private float fResistRate
	{
		get { return encrypted_fResistRate.value; }
		set { encrypted_fResistRate.value = value; }
	}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		fResistRate = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.DebuffResistance);
	}

	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}
	
	public override void Action(){}
	
	/// <summary>
	/// Returns the same rate whatever unit is passed.
	/// </summary>
	public override float GetResistDebuffRate( Unit ut )
	{	return fResistRate;	}

}
