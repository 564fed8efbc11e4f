using UnityEngine;

/// <summary>
/// Reuses Skill_IgnoreTargetDef, but takes the trigger probability from equipment and the
/// ignored-defense rate from the resource.
/// </summary>
public class Skill_OptionIgnoreTargetDefEx : Skill_IgnoreTargetDef 
{
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		// The Penetration status is multiplied by 1000, so 0.03 becomes 30.
		fProbability = InOwner.equipmentList.GetItemStatusValue( Utility.Game.EItemStatus.Penetration) * 1000.0f;
		fIgnoreDefRate = rs.Param_1/100;
	}

	/// <summary>
	/// Empty, so base parameter reading through this hook is skipped.
	/// </summary>
	protected override void InitParam( ResSkill rs )
	{
		
	}
}
