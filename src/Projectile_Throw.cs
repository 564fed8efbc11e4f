/*
 * Flies a projectile on a ballistic arc set by the configured throw angle. Init precomputes the
 * angle's cosine and sine and GValue. SetTargetAndPlay divides GValue by the start-to-target
 * distance to get the gravity that lands the arc on the target, and from that the flight time
 * totalT. Once bStart is set, FixedUpdate picks by ProjType. MissileThrow follows the arc until
 * half of totalT, then homes straight at the moving target and hits on contact; other types follow
 * the whole arc and make an area attack at TargetPoint when time runs out.
 */
using UnityEngine;

public class Projectile_Throw : Projectile
{
    float CosTheta = 0f;
	float SinTheta = 0f;
	float Gravity = 0f;
	float GValue = 0f;
	float totalT = 0f;
	protected float ProjStartTime = 0f;
    Vector3 vProjPos = new Vector3();
    Vector3 vOldProjPos = new Vector3();

	public Projectile_Throw()
		:base()
	{}

	public override void Init(int ProjInfoID)
	{
		base.Init(ProjInfoID);

		// Converts the configured angle from degrees to radians.
		float theta = Res_Proj.fProjThrowAngle/180.0f*3.1415926f;
		CosTheta = Mathf.Cos(theta);
		SinTheta = Mathf.Sin(theta);
		// From the range formula R = v²·sin2θ/g, gravity for range R is GValue/R. With Speed 10
		// and 45°, GValue is 100; at distance 50, Gravity is 2 and totalT is 2·7.07/2 ≈ 7.07 s,
		// covering 7.07·7.07 ≈ 50 horizontally.
		GValue = 2.0f*Speed*CosTheta*Speed*SinTheta;
	}

    public override void SetTargetAndPlay(Unit InTarget, Unit InOwner, Vector3 InPos, GameController InGC, Skill InOwnerSkill, int InRandDelayTime = 0, bool InNoneAttack = false, float InFrequency = 1f)
    {
        // The base call sets StartPos, TargetPoint and TargetNormalVect before the gravity and
        // time are computed below.
        base.SetTargetAndPlay(InTarget, InOwner, InPos, InGC, InOwnerSkill, InRandDelayTime, InNoneAttack);

        ProjStartTime  = Time.time;
        Gravity = GValue / Vector3.Distance(StartPos, TargetPoint);
        totalT = 2.0f * (Speed*SinTheta/Gravity);

        // Gives the first rotation in UpdateThrowProj a previous point to face away from.
        vOldProjPos = TargetPoint;
    }

	void UpdateThrowTargetProj()
	{
        float t = Time.time - ProjStartTime;
        Vector3 Pos = Target.GetFeetPosition();
        Pos.y += Target.GetHeight() * 0.5f;

        if (Vector3.Distance(tr.position, Pos) <= (Target.GetRadius() + Res_Proj.fImpactRadius))
        {
            if (!bNoneAttack)
                GC.Attack(Owner, Target, OwnerSkill);

            DisableProj();
            return;
        }

		// Gravity is recomputed from the target's current position, so the rising part of the arc
		// adjusts as the target moves.
		Gravity = GValue / Vector3.Distance(StartPos, Pos);
        Vector3 Dir = Pos - tr.position;
		if(EffProjectile != null)
		{
			EffProjectile.transform.rotation = Quaternion.LookRotation(Dir);
		}

		// After half of totalT, the apex of the planned arc, movement switches to a straight line
		// toward the target.
		if(totalT*0.5f < t)
		{
			tr.position = tr.position + Dir.normalized * Speed * Time.fixedDeltaTime;
		}
		else
		{
            // The horizontal part moves along TargetNormalVect's x and z at Speed·cosθ; the
            // vertical part is the standard v·sinθ·t − ½·g·t².
            vProjPos.x = Speed * CosTheta * t * TargetNormalVect.x;
            vProjPos.y = Speed * SinTheta * t - 0.5f * Gravity * t * t;
            vProjPos.z = Speed * CosTheta * t * TargetNormalVect.z;
			tr.position = StartPos + vProjPos;
		}

		vOldProjPos = tr.position;
	}

    void UpdateThrowProj()
    {
        float t = Time.time - ProjStartTime;
        // Finishes when the next fixed step would reach or pass totalT, so the projectile never
        // draws below the landing height.
        if (totalT <= t + Time.fixedDeltaTime)
        {
            if (!bNoneAttack)
                GC.AttackRadius(Owner, OwnerSkill, TargetPoint, Res_Proj.fExplosionRadius);

            DisableProj();
            return;
        }

        vProjPos.x = Speed * CosTheta * t * TargetNormalVect.x;
        vProjPos.y = Speed * SinTheta * t - 0.5f * Gravity * t * t;
        vProjPos.z = Speed * CosTheta * t * TargetNormalVect.z;
        if(EffProjectile != null)
        {
            // Faces from the previous arc offset to the current one, so the effect follows the
            // curve.
            EffProjectile.transform.rotation = Quaternion.LookRotation(vProjPos - vOldProjPos);
        }
        tr.position = StartPos + vProjPos;

        vOldProjPos = vProjPos;
    }

	void FixedUpdate()
	{
		if(bStart == false)
			return;

		if (Res_Proj.ProjType == ResProj.eProjType.MissileThrow)
			UpdateThrowTargetProj();
		else
			UpdateThrowProj();
	}
	override protected void DisableProj()
	{
		PlaySoundDestroyed();

        if (Res_Proj.iResExpID > 0)
        {
            Effect tmpEffect = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResExpID);
            tmpEffect.PlayEffect(new Vector3(tr.position.x, TargetPoint.y, tr.position.z));
        }
            
		if(EffProjectile != null)
			EffProjectile.TurnOffEffect();

		if(EffLight != null)
			EffLight.TurnOffEffect();
		gameObject.SetActive(false);
		bStart = false;
		bExistOwner = false;
	}
}
