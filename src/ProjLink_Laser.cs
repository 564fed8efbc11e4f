/*
 * Keeps beams running from the caster to each added target until the caster dies, every target is
 * gone, or the link is forced off. Callers register beam effect IDs, and optionally launch effect
 * IDs, with AddLaserEffIndex, and add targets with AddTarget, before PlayProjectile starts Tick.
 * Tick first spawns one beam per target. It then updates one beam every 0.03 seconds in turn and
 * drops targets that have died. Ending goes through EndLink and ReturnLink, which put the object
 * back in the pool and empty the ID lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjLink_Laser : ProjLinkMaker
{
	private List<int>		ListLaserEffIndex = new List<int>();
	private List<int>		ListLaunchEffIndex = new List<int>();

	private List<Effect>	ListLaunchEffect = new List<Effect>();
	

	override public void Init()
	{
		base.Init();
	}

	public void AddLaserEffIndex( int iEffIndex, int iLaunchIndex = 0 )
	{
		ListLaserEffIndex.Add( iEffIndex );
		
		// A launch ID of 0 or less is not stored, so ListLaunchEffIndex can be shorter than
		// ListLaserEffIndex.
		if( iLaunchIndex > 0 )
			ListLaunchEffIndex.Add( iLaunchIndex );
	}


	///////////////////////////////// 풀에 처리되는 부분들.
	protected override void ReturnLink()
	{
		StopCoroutine("Tick");
		DataClear();
		
		if( gameObject.activeSelf == true )
			gameObject.SetActive(false);
		
		Singleton<ProjectilePool>.instance.ReturnLineMaker( this, ProjectilePool.ELinkMakerType.Laser );
		
		// The ID lists are emptied on return, so each new use must register its effect IDs again
		// before PlayProjectile.
		ListLaserEffIndex.Clear();
		ListLaunchEffIndex.Clear();
		
		for( int i=0; i<ListLaunchEffect.Count; i++ )
			ListLaunchEffect[i].TurnOffEffect();
		ListLaunchEffect.Clear();
	}

	override public bool AddTarget( Unit ut, float fArg = 0 )
	{
		// Unlike the other link types, this one accepts the same unit more than once.
		STarget sTarget	= new STarget();
		sTarget.Target	= ut;
		sTarget.vPoint	= ut.GetFeetPosition();
		sTarget.vPoint.y += ut.GetHeight()*3.0f/6.0f;
		Targets.Add( sTarget );
		
		return true;
	}
	
	override public void PlayProjectile( GameController InGC, Unit InOwner, Skill InSkill )
	{
		bStart = true;
		Owner = InOwner;

		GC		= InGC;
		skill	= InSkill;

		StartCoroutine("Tick");
	}

	public override void ForceDeactiveLink()
	{
		StopCoroutine("Tick");
		EndLink();
	}

	private IEnumerator Tick()
	{
		if( Owner == null || 
		    Targets.Count < 1 ||
		    ListLaserEffIndex.Count < 1 )
		{
			yield break;
		}

		int idx = 0;

		// 이펙트 생성
		while( true )
		{
			if( idx >= Targets.Count )
			{
				break;
			}

			int iEffectLaser = ListLaserEffIndex[0];
			// Targets beyond the registered IDs fall back to the first ID. With IDs for two beams
			// and four targets, targets 2 and 3 reuse the ID at index 0.
			if( idx < ListLaserEffIndex.Count )
				iEffectLaser = ListLaserEffIndex[idx];

			Effect EffObject	= Singleton<EffectPool>.instance.GetEffect( iEffectLaser, Owner.gameObject, false, 0f, false, false );
			
			EffObject.gameObject.SetActive( true );
			Targets[idx].eff	= EffObject;
			
			MeshRenderer meshr	= EffObject.GetComponentInChildren<MeshRenderer>();
			
			if( meshr != null )
			{
				// After this loop, vOriginScale holds the scale of the last beam created, and the
				// update loop uses that value for every beam.
				vOriginScale = meshr.transform.localScale;
			}

			// 시작이펙트
			if( ListLaunchEffIndex.Count > 0 )
			{
				int iEffectLaunch = ListLaunchEffIndex[0];
				if( idx < ListLaunchEffIndex.Count )
					iEffectLaunch = ListLaunchEffIndex[idx];

				Effect EffLaunch		= Singleton<EffectPool>.instance.GetEffect( iEffectLaunch, Owner.gameObject, false, 0f, false, true );
				
				EffLaunch.gameObject.SetActive( true );
				ListLaunchEffect.Add( EffLaunch );
			}
			
			idx++;
		}

		idx = 0;

		// 라인 처리
		while( true )
		{
			if( bStart == false ||
			    Targets.Count < 1 ||
			    Owner.bIsDied == true )
			{
				EndLink();
				yield break;
			}

			if( idx >= Targets.Count )
			{
				// Wraps around so the beams take turns: with three targets, each beam is refreshed
				// about every 0.09 seconds.
				idx = 0;
			}

			Effect eff		= Targets[idx].eff;
			Unit to			= Targets[idx].Target;

			Effect LuanchEff = null;
			if( idx < ListLaunchEffect.Count )
				LuanchEff = ListLaunchEffect[idx];

			if( to.bIsDied == false )
			{
				MeshFilter mf		= eff.GetComponentInChildren<MeshFilter>();

				if( mf != null && mf.mesh != null )
				{
					Bounds bounds		= mf.mesh.bounds;
					MeshRenderer meshr	= eff.GetComponentInChildren<MeshRenderer>();
					
					if( meshr != null )
					{
						float MeshSizeZ		= bounds.size.z * vOriginScale.z;

						float Dist			= Vector3.Distance( Owner.transform.position, to.transform.position );
						if( eff.TrBone != null )
						{
							// When the beam effect has a bone, both the length and the start point
							// are measured from that bone instead of from the caster.
							Dist = Vector3.Distance( eff.TrBone.position, to.transform.position );
						}

						vScale				= vOriginScale;
						vScale.z			= (Dist / MeshSizeZ) * vScale.z;
						
						meshr.transform.localScale	= vScale;
						
						Vector3 FromPos = Owner.transform.position;
						FromPos.y += Owner.GetHeight()*3.0f/6.0f;
						
						if( eff.TrBone != null )
							FromPos = eff.TrBone.transform.position;

						if( LuanchEff != null )
							LuanchEff.transform.position = FromPos;

						Vector3 ToPos = to.transform.position;
						ToPos.y += to.GetHeight()*3.0f/6.0f;

						Vector3 vDir		= ToPos - FromPos;
						Vector3 Center		= FromPos + (vDir / 2.0f);
						Center.y			= (0.5f * FromPos.y) + (0.5f * ToPos.y);
						
						eff.transform.position		= Center;
						eff.transform.rotation		= Quaternion.LookRotation(vDir);
					}
				}
			}
			else
			{
				Targets[idx].eff.TurnOffEffect();
				Targets.RemoveAt(idx);
				if( LuanchEff != null )
				{
					LuanchEff.TurnOffEffect();
					ListLaunchEffect.RemoveAt(idx);
				}
			}
			
			
			idx++;
			yield return new WaitForSeconds(0.03f);
		}
	}

	protected void EndLink()
	{
		// DataClear clears bStart during ReturnLink, so a second EndLink after the return does
		// nothing.
		if( bStart == false )
		{
			return;
		}
		
		ReturnLink();
	}
}
