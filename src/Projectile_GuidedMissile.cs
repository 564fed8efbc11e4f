/*
 * Launches a homing missile that starts along its owner's facing and curves toward a moving
 * target. SetTargetAndPlay sets the scale, the start point and an initial heading vector, then
 * starts the UpdateDelayTime coroutine. The coroutine shows the body effect at once but sets
 * bStart only after the random delay, and then plays the launch and light effects. Each
 * UpdateNormalProj call is one steering step: within reach of the target it attacks, or only plays
 * the take sound, and disables itself; otherwise it pulls the accumulated heading toward the
 * target and moves along it.
 */
using UnityEngine;
using System.Collections;

public class Projectile_GuidedMissile : Projectile
{
    /// <summary>
    /// Accumulated heading; only its direction is used for movement, and its length decides how
    /// slowly target pulls can turn it.
    /// </summary>
    Vector3 Direction = new Vector3();

    public Projectile_GuidedMissile()
        : base()
    {}

    public override void SetTargetAndPlay(Unit InTarget, Unit InOwner, Vector3 InPos, GameController InGC, Skill InOwnerSkill, int InRandDelayTime = 0, bool InNoneAttack = false, float InFrequency = 1f)
    {
        if(InTarget == null || gameObject == null)
            return;

		fFrequency = InFrequency;
        bStart = false;
		OwnerSkill = InOwnerSkill;
        Target = InTarget;
        Owner = InOwner;
        GC = InGC;
        tr = gameObject.transform;
		tr.localScale = Vector3.one * Owner.Res_Creature.Scale;
        bNoneAttack = InNoneAttack;
        TargetPoint = InTarget.GetFeetPosition();

        // With a fire bone name, the start is that bone's world position; if the bone is not
        // found, StartPos keeps whatever value it already had.
        if(InOwner != null && Res_Proj.FireBoneName.Length > 0)
        {
			Transform FindBone = InOwner.Model.transform.FindChild(Res_Proj.FireBoneName);
            if(FindBone != null)
                StartPos = FindBone.transform.position;
            Direction = InOwner.Model.transform.forward;
            Direction.Normalize();
            TargetNormalVect = Direction;
            TargetNormalVect.Normalize();
        }
        else
        {
            StartPos = InPos;
            Direction = Owner.transform.forward;
            Direction.Normalize();
            TargetNormalVect = Direction;
            TargetNormalVect.Normalize();
            // Without a bone, the start is 10 units ahead of InPos along the owner's forward and 8
            // units up; InPos (0,0,0) facing +Z gives (0,8,10).
            StartPos += TargetNormalVect * 10f;
            StartPos.y += 8f;
        }

        // Scaling by fForce sets how strongly the initial heading resists the pull: with fForce 10
        // and Speed 5, the first step adds a length-5 pull to a length-10 forward vector, so the
        // missile turns gradually.
        Direction *= Res_Proj.fForce;
        tr.position =StartPos;

		StartCoroutine(UpdateDelayTime(InRandDelayTime));
    }

    protected override IEnumerator UpdateDelayTime(float RandT)
    {
        if(Res_Proj.iResourceID > 0)
        {
            EffProjectile = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResourceID, gameObject, true);
            EffProjectile.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
            EffProjectile.PlayEffect(tr.position);
        }

		// The body effect is already placed and facing forward, but bStart stays false until this
		// wait ends.
		yield return new WaitForSeconds(RandT);

        bStart = true;

        if (Res_Proj.iResLaunchID > 0)
        {
            Effect EffLaunch = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResLaunchID);
            EffLaunch.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
            EffLaunch.PlayEffect(tr.position);
        }
        if(Res_Proj.iResLightID > 0)
        {
            EffLight = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResLightID);
            EffLight.transform.parent = tr;
            EffLight.transform.localPosition = Vector3.zero;
            EffLight.PlayEffect(Vector3.zero);
        }
    }

	public override void UpdateNormalProj()
	{
		if(Target == null)
			return;

		Vector3 Pos = Target.GetFeetPosition();
		// The aim point is the target's vertical middle, not its feet, and the same point is used
		// for the hit test.
		Pos.y += Target.GetHeight()*0.5f;
		if(Vector3.Distance(tr.position, Pos) <= (Target.GetRadius() + Res_Proj.fImpactRadius))
		{
			if(!bNoneAttack)
                GC.Attack(Owner, Target, OwnerSkill, fFrequency);
			else
				Utility.Game.CallSoundTake(OwnerSkill, Owner, Target);
			DisableProj();
			return;
		}
		
		Vector3 Dir = Pos - tr.position;
		// Adds a fixed-length pull toward the aim point each step, so the heading swings toward
		// the target over several steps instead of snapping.
		Direction += Dir.normalized * Speed;
		Dir = Direction.normalized;
		if(EffProjectile != null)
		{
			EffProjectile.transform.rotation = Quaternion.LookRotation(Dir);
		}
		
		// The step length is Speed times the fixed timestep, so this is paced for the physics
		// update rate.
		tr.position = tr.position + Dir.normalized * Speed * Time.fixedDeltaTime;

		if(EffLight != null)
		{
			// Sets the light's local y offset to -10 on every step while keeping LightPos's x and
			// z.
			LightPos.y = -10f;	
			EffLight.transform.localPosition = LightPos;
		}
		
	}
}
