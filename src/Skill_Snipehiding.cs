/*
 * Hides the owner for fHiddenTime seconds after activation. Active plays two effects and adds the
 * owner as a target. EnterUnit swaps the skin to a hidden shader, sets hide and taunt resistance,
 * and sends the unit after the unit that FindLowestMaxHP returns for the other team. LeaveUnit
 * clears both flags and restores the saved shader and a white tint. Tick removes targets once
 * their time has passed.
 */
using UnityEngine;

public class Skill_Snipehiding : Skill
{
    private Shader OwnerShader;
    private Shader HiddenShader;
    private Color TintColor;
    
    private CryptoFloat encrypted_fHiddenTime = new CryptoFloat("Skill_Snipehiding_Hidden");
    private float fHiddenTime
    {
        get { return encrypted_fHiddenTime.value; }
        set { encrypted_fHiddenTime.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
		base.Init(rs, strAnim, InOwner, InGC);
        fHiddenTime = rs.Param_1;

        // The tint ends up mid grey at 0.2 alpha; white is only the starting value before each
        // channel is overwritten.
        TintColor = Color.white;
        TintColor.r = TintColor.g = TintColor.b = 0.5f;
        TintColor.a = 0.2f;
        // The two effects that Active plays are precached, one copy each.
        Singleton<EffectPool>.instance.ForcePrecache(1016, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1017, 1);
	}

    public override void Active()
    {
        base.Active();

        Effect EntryEffect = Singleton<EffectPool>.instance.GetEffect(1016, Owner.gameObject, true);
        EntryEffect.PlayEffect(Owner.transform.localPosition);

        Effect BuffEffect = Singleton<EffectPool>.instance.GetEffect(1017, Owner.gameObject, true);
        BuffEffect.PlayEffect(Owner.transform.localPosition);

        AddTarget(Owner);
    }

	public override void EnterUnit(Unit ut)
	{
        base.EnterUnit(ut);

        // The owner's shader is saved before it is replaced, so LeaveUnit can put it back. The
        // hidden shader is found by a name derived from the owner's shader name.
        OwnerShader = Owner.GetSkin().shader;
        string strHiddenShader = ResouceManager.instance.GetHiddenShaderName(OwnerShader.name);
        HiddenShader = Shader.Find(strHiddenShader);

        ut.SetResistTaunt(true);
        ut.SetHide(true);
        ut.GetSkin().shader = HiddenShader;
        ut.GetSkin().SetColor("_TintColor", TintColor);

        // Team indexes are treated as two sides: 0 maps to 1, and any other value maps to 0.
        int TeamIndex = 0;
        if (ut.GetTeamIndex() == 0)
            TeamIndex = 1;

        Unit FoundUnit = Owner.FindLowestMaxHP(TeamIndex);
        if (FoundUnit != null)
        {
            // The lock is cleared before retargeting. When no unit is found, the current target
            // and AI state are left as they are.
            ut.UnLockTarget();
            ut.SetTarget(FoundUnit.gameObject);
            ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
        }
	}
	
	public override void LeaveUnit(Unit ut)
	{
        base.LeaveUnit(ut);

        ut.SetResistTaunt(false);  
        ut.SetHide(false);
        ut.GetSkin().shader = OwnerShader;
        ut.GetSkin().SetColor("_TintColor", Color.white);
	}
	
    protected override void Tick()
    {
        // The index advances only when the current target stays, because a removal shifts the next
        // target into slot i.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fHiddenTime < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            ++i;
        }
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // Once the base checks pass, the result rests on IsInRandom with 900 out of 1000.
        return Utility.Math.IsInRandom(900, 1000);
    }
}
