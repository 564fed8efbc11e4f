/*
 * Pools projectiles in lists keyed by projectile ID and link makers in stacks keyed by
 * ELinkMakerType. Create adds the Projectile subclass chosen by the row's ProjType, runs Init and
 * registers the object while it is inactive and unclaimed. GetProjectile claims the first free
 * entry, or creates a new one. Projectile.DisableProj releases an entry by clearing bExistOwner
 * and deactivating the object.
 */
using UnityEngine;
using System.Collections.Generic;

//// 발사체와 연결선(ProjLinkMaker) 재사용 풀
public class ProjectilePool : Singleton<ProjectilePool>
{
	public enum ELinkMakerType
	{
		Lightning,
		ChainHealing,
		Laser,
		ProtectLink
	}

	/// <summary>
	/// Each list holds every projectile created for that ID, including those in flight.
	/// </summary>
	Dictionary<int, List<Projectile>> DicProj = new Dictionary<int, List<Projectile>>();
	Dictionary<ELinkMakerType, Stack<ProjLinkMaker>> DicLinkMaker = new Dictionary<ELinkMakerType, Stack<ProjLinkMaker>>();

	Projectile Create(int iProjID)
	{
		ResProj res = ResouceManager.instance.GetResProj(iProjID);
		// An unknown ID creates nothing and returns null.
		if (res == null)
		{
			return null;
		}
		GameObject obj = new GameObject("Proj_" + iProjID);
		obj.transform.parent = transform;
		Projectile proj;
		switch (res.ProjType)
		{
		case ResProj.eProjType.MissileThrow:
		case ResProj.eProjType.Grenade:
			proj = obj.AddComponent<Projectile_Throw>();
			break;
		case ResProj.eProjType.Skyfall:
			proj = obj.AddComponent<Projectile_Skyfall>();
			break;
		case ResProj.eProjType.GuidedMissile:
			proj = obj.AddComponent<Projectile_GuidedMissile>();
			break;
		default:
			proj = obj.AddComponent<Projectile>();
			break;
		}
		proj.Init(iProjID);
		obj.SetActive(false);
		if (!DicProj.ContainsKey(iProjID))
		{
			DicProj[iProjID] = new List<Projectile>();
		}
		DicProj[iProjID].Add(proj);
		return proj;
	}

	public void ForcePrecacheProj(int iProjID, int iCount = 1)
	{
		if (iProjID <= 0)
		{
			return;
		}
		// Tops the pool up to iCount: with 2 already there and iCount 5, three are created; with 5
		// or more, none are.
		int iHave = DicProj.ContainsKey(iProjID) ? DicProj[iProjID].Count : 0;
		for (int i = iHave; i < iCount; ++i)
		{
			Create(iProjID);
		}
	}

	public Projectile GetProjectile(int iProjID)
	{
		List<Projectile> list;
		if (DicProj.TryGetValue(iProjID, out list))
		{
			for (int i = 0; i < list.Count; ++i)
			{
				// bExistOwner is set here before the caller activates the object, so an object
				// handed out but not yet activated is not given out twice.
				if (list[i] != null && !list[i].bExistOwner && !list[i].gameObject.activeSelf)
				{
					list[i].bExistOwner = true;
					return list[i];
				}
			}
		}
		// Every entry is busy, so a new one is made, which may be null for an unknown ID.
		Projectile proj = Create(iProjID);
		if (proj != null)
		{
			proj.bExistOwner = true;
		}
		return proj;
	}

	public void ReturnLineMaker(ProjLinkMaker maker, ELinkMakerType eType)
	{
		if (!DicLinkMaker.ContainsKey(eType))
		{
			DicLinkMaker[eType] = new Stack<ProjLinkMaker>();
		}
		maker.gameObject.SetActive(false);
		DicLinkMaker[eType].Push(maker);
	}

	public void Clear()
	{
		// Only the references are dropped; the GameObjects remain children of the pool.
		DicProj.Clear();
		DicLinkMaker.Clear();
	}
}
