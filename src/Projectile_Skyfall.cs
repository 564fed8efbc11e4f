/*
 * Drops a projectile diagonally from the sky onto a randomly shifted ground point and explodes
 * when it sinks below that point's height. SetTargetAndPlay takes the point from the target's feet
 * or, with no target, from a raycast through the screen centre against layer 9. It then jitters
 * the point, places the start above it, randomizes Speed, and starts a coroutine that waits a
 * random fraction of the delay before setting bStart and showing the body effect. SetRainFall
 * starts immediately with a given start, destination and speed and no owner. FixedUpdate moves in
 * a straight line until DisableProj plays the sound and explosion and deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class Projectile_Skyfall : Projectile
{
	public Projectile_Skyfall()
		:base()
	{}

    public override void SetTargetAndPlay(Unit InTarget, Unit InOwner, Vector3 InPos, GameController InGC, Skill InOwnerSkill, int InRandDelayTime = 0, bool InNoneAttack = false, float InFrequency = 1f)
    {
        if (gameObject == null)
            return;

        GC = InGC;
		OwnerSkill = InOwnerSkill;
        Owner = InOwner;
        bNoneAttack = InNoneAttack;
        tr = gameObject.transform;

        if (InTarget != null)
            TargetPoint = InTarget.GetFeetPosition();
        else
        {
            Ray r = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 1));
            int layerMask = 1 << 9;
            RaycastHit hit;
            // If the raycast misses, TargetPoint keeps its previous value.
            if (Physics.Raycast(r, out hit, float.PositiveInfinity, layerMask))
                TargetPoint = hit.point;
        }

        // Range excludes its int maximum and /10 is integer division, so the x shift is a whole
        // number from -20 to 19 and the z shift from -10 to 9; 157 gives 15.
        int randomValueX = UnityEngine.Random.Range(-200, 200);
        int randomValueY = UnityEngine.Random.Range(-100, 100);
        TargetPoint = new Vector3(TargetPoint.x + (randomValueX / 10), TargetPoint.y, TargetPoint.z + (randomValueY / 10));

        // The offset is always (-50,+70,-50), so TargetPoint minus StartPos is always (50,-70,50):
        // every drop uses the same diagonal.
        StartPos = new Vector3(TargetPoint.x - 50.0f, TargetPoint.y + 70.0f, TargetPoint.z - 50.0f);
        tr.position = StartPos;

        TargetNormalVect = TargetPoint - StartPos;
        TargetNormalVect.Normalize();

        // Integer Range -200..299 divided by 10 adds a whole-number -20 to 29 to fProjSpeed.
        Speed = Res_Proj.fProjSpeed + UnityEngine.Random.Range(-200, 300) / 10;

        StartCoroutine(UpdateDelayTime(InRandDelayTime));
    }

    protected override IEnumerator UpdateDelayTime(float RandT)
    {
        // The wait is a tenth of a random value in 0..RandT; RandT 5 gives 0 to 0.5 seconds.
        float delay = UnityEngine.Random.Range(0.0f, RandT)/ 10.0f;
        yield return new WaitForSeconds(delay);

        bStart = true;
        if (Res_Proj.iResourceID > 0)
        {
            EffProjectile = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResourceID, gameObject, true);
            EffProjectile.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
            EffProjectile.PlayEffect(tr.position);
        }
    }

    public override void SetRainFall(Vector3 InStartPos, Vector3 InDestPos, float InSpeed)
    {
        // With no controller, owner or skill, this path only moves and explodes, and DisableProj
        // makes no attack.
        GC = null;
        OwnerSkill = null;
        Owner = null;
        bNoneAttack = false;
        tr = gameObject.transform;
        TargetPoint = InDestPos;
        StartPos = InStartPos;
        tr.position = StartPos;
        Speed = InSpeed;

        TargetNormalVect = TargetPoint - StartPos;
        TargetNormalVect.Normalize();

        // Unlike SetTargetAndPlay, this path activates the object itself and sets bStart with no
        // delay.
        gameObject.SetActive(true);

        bStart = true;
        if (Res_Proj.iResourceID > 0)
        {
            EffProjectile = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResourceID, gameObject, true);
            EffProjectile.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
            EffProjectile.PlayEffect(tr.position);
        }
    }

    void FixedUpdate()
	{
		if(bStart == false)
			return;
		// The end test uses height only, so the projectile finishes on the first step that takes
		// it below TargetPoint.y, wherever it is horizontally.
		if(tr.position.y < TargetPoint.y)
		{
			DisableProj();	
			return;
		}
		if(EffProjectile != null)
			EffProjectile.transform.rotation = Quaternion.LookRotation(TargetNormalVect);
		tr.position = tr.position + TargetNormalVect * Speed * Time.fixedDeltaTime;
	}

	override protected void DisableProj()
	{
		PlaySoundDestroyed();

        if (Res_Proj.iResExpID > 0)
        {
            Effect tmpEffect = Singleton<EffectPool>.instance.GetEffect(Res_Proj.iResExpID);
            // The explosion uses the projectile's x and z but the target height, so it sits at
            // ground level even if the last step overshot below.
            tmpEffect.PlayEffect(new Vector3(tr.position.x, TargetPoint.y, tr.position.z));
        }
            
		if(EffProjectile != null)
			EffProjectile.TurnOffEffect();
		gameObject.SetActive(false);
		bStart = false;
		bExistOwner = false;
	}
}
