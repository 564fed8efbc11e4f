/*
 * Raises damage against victims in the Freezing state by Param_1 percent; StartSkill adds only the
 * owner as a target.
 */
using UnityEngine;

public class Skill_Stundamageup : Skill
{
    CryptoFloat encrypted_fDamageRate = new CryptoFloat("Skill_Stundamageup_Damage");
    private float fDamageRate
    {
        get { return encrypted_fDamageRate.value; }
        set { encrypted_fDamageRate.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        
		fDamageRate = rs.Param_1 / 100f;
	}

	public override void Action()
	{
	}

	protected override void StartSkill()
    {
        AddTarget(Owner);
    }
	
    public override void PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // There is no attacker or team check, so every attack passed to this hook is raised: 100
        // damage at 0.3 becomes 130.
        if (Victim.AICtrl.state == AIController.State.Freezing)
        {
            fDamage = fDamage + fDamage * fDamageRate;
        }
    }
}
