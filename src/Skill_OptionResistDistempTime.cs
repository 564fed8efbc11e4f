/*
 * Supplies the owner's ailment-duration reduction, read unscaled from the equipment's
 * ImmuneDecrease value at Init and returned by GetResistDistemperatureTime.
 */
using UnityEngine;

public class Skill_OptionResistDistempTime : Skill//이상상태 지속시간 감소
{

	CryptoFloat	encrypted_fResistDistempTime = new CryptoFloat("Skill_ResistDistempTime");
	float fResistDistempTime
	{
		get { return encrypted_fResistDistempTime.value; }
		set { encrypted_fResistDistempTime.value = value; }
	}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		fResistDistempTime = InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.ImmuneDecrease);
	}
	
	public override void Action(){}

	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	/// <summary>
	/// The unit argument is ignored, so every caller gets the same value.
	/// </summary>
	public override float GetResistDistemperatureTime( Unit ut  )
	{	return fResistDistempTime;	}


}
