/*
 * Reports the DistempResistance equipment status as the owner's resistance rate against status
 * ailments through GetResistDistemperatureRate. The value is the same for every unit asked about.
 */
using UnityEngine;

public class Skill_OptionDistempMomentary : Skill 
{
	#region setting by encryption
	CryptoFloat encryptedDecRate = new CryptoFloat( "Skill_OptionDistempMomentary_ResistRate" );
	float fResistRate
	{
		get{ return encryptedDecRate.value; }
		set{ encryptedDecRate.value = value; }
	}
	#endregion	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fResistRate = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.DistempResistance );
	}
	
	public override void Action()
	{
		
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	public override float GetResistDistemperatureRate( Unit ut )
	{
		return fResistRate;
	}
}
