/*
 * Reports a dodge-rate reduction taken from the equipment's Target value scaled by 1000.
 */
using UnityEngine;

public class Skill_OptionTargetDodgeRateDown : Skill//타겟 회피율 감소
{

	CryptoFloat encrypted_DodgeRateDown = new CryptoFloat("Skill_TargetDodgeRateDown");
	/// <summary>
	/// Stored in a CryptoFloat but exposed as an int; Init truncates the scaled value, so 0.0127
	/// gives 12.
	/// </summary>
	int iDodgeRateDown
	{
		get { return (int)encrypted_DodgeRateDown.value; }
		set { encrypted_DodgeRateDown.value = value; }
	}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		iDodgeRateDown = (int)(InOwner.equipmentList.GetItemStatusValue(Utility.Game.EItemStatus.Target)*1000.0f);
	}

	public override void Action(){}
	protected override void StartSkill()
	{
		AddTarget( Owner, null );
	}

	/// <summary>
	/// Returns the same value for any unit.
	/// </summary>
	public override int GetDodgeRateDecrease( Unit ut  )
	{	return iDodgeRateDown;	}
	
}
