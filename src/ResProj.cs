/*
 * Serializable projectile settings read by the Projectile subclasses; in the shown code, each
 * effect resource ID is used only when it is greater than 0.
 */
using UnityEngine;

[System.Serializable]
public class ResProj
{
    public int iIndex;
    public int iResourceID;
    public int iResLaunchID;
    public int iResExpID;
    public int iResLightID;
    public int iResTickID;
	/// <summary>
	/// Projectile_Throw uses MissileThrow to choose the homing arc over the plain arc with an area
	/// attack.
	/// </summary>
	public enum eProjType { Missile = 0, Gun, Grenade, MissileThrow, Skyfall, GuidedMissile, Flame, Max };
	public eProjType ProjType;
    public float fImpactRadius;
    public float fForce;
    public float fProjSpeed;
    public float fExplosionRadius;
	public float fProjThrowAngle;

	public string FireBoneName;
    public string Sound_Destroyed;
}
