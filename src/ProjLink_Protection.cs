/*
 * Shows a protection link. A cast effect plays on the caster, then a line effect and a protection
 * effect go on each added target, plus one protection effect on the caster. The lines stay
 * stretched from the caster to each target until the link ends. The public effect IDs can be set
 * before PlayProjectile, and a value of 0 or less switches that effect off. Tick runs a setup pass
 * and then an update loop, and EndLink turns off the collected protection effects before
 * ReturnLink returns the object to the pool and restores the default IDs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjLink_Protection : ProjLinkMaker
{
	public int				iEffectIndex_Mark = 0;
	
	/// <summary>
	/// Holds every protection effect started by Tick, including the caster's, so that EndLink can
	/// turn them all off together.
	/// </summary>
	private List<Effect>	effList = new List<Effect>();
	public int				iEffectIndex_Cast = 1079;
	public int				iEffectIndex_Line = 1082;
	public int				iEffectIndex_Protection = 1081;


	override public void Init()
	{
		base.Init();
	}

	///////////////////////////////// 풀에 처리되는 부분들.
	protected override void ReturnLink()	//풀링 되돌리기.
	{
		StopCoroutine("Tick");
		DataClear();
		
		if( gameObject.activeSelf == true )
			gameObject.SetActive(false);
		
		Singleton<ProjectilePool>.instance.ReturnLineMaker( this, ProjectilePool.ELinkMakerType.ProtectLink );
		
		// Restores the defaults so that IDs changed for one use don't carry over into the next use
		// from the pool.
		iEffectIndex_Cast = 1079;
		iEffectIndex_Line = 1082;
		iEffectIndex_Protection = 1081;
		iEffectIndex_Mark		= 0;
	}
	
	override public bool AddTarget( Unit ut, float fArg = 0 )
	{
		//같은놈은 더이상 안넣는다.
		for( int i=0; i<Targets.Count; i++ )
		{
			if( Targets[i].Target == ut )
			{
				return false;
			}
		}
		
		STarget sTarget	= new STarget();
		sTarget.Target	= ut;
		sTarget.vPoint	= ut.GetFeetPosition();
		sTarget.vPoint.y += ut.GetHeight()*3.0f/6.0f;
		Targets.Add( sTarget );
		
		return true;
	}
	
	
	override public void PlayProjectile( GameController InGC, Unit InOwner, Skill InSkill )
	{
		if( gameObject == null )
		{
			if( effList != null )
				effList.Clear();
			if( Targets != null )
				Targets.Clear();
			return;
		}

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

	/// <summary>
	/// Protected and virtual, so a subclass can replace the whole effect sequence.
	/// </summary>
	protected virtual IEnumerator Tick()
	{
		if( Owner == null || 
		    Targets.Count < 1 )
		{
			yield break;
		}

		if( iEffectIndex_Cast > 0 )
		{
			Effect Cast = Singleton<EffectPool>.instance.GetEffect(iEffectIndex_Cast, Owner.gameObject, true, 0f, false, true);
			Cast.PlayEffect( Owner.transform.position );
		}

		int idx = 0;

		// 이펙트.
		while( true )
		{
			if( idx >= Targets.Count )
			{
				break;
			}
			
			if( iEffectIndex_Line > 0 )
			{
				Effect EffObject	= Singleton<EffectPool>.instance.GetEffect( iEffectIndex_Line, Targets[idx].Target.gameObject, false, 0f, false, false );
				
				EffObject.gameObject.SetActive( true );
				Targets[idx].eff	= EffObject;
				
				MeshRenderer meshr	= EffObject.GetComponentInChildren<MeshRenderer>();
				
				if( meshr != null )
				{
					vOriginScale = meshr.transform.localScale;
				}
			}

			if( iEffectIndex_Protection > 0 )
			{
				Effect Tick = Singleton<EffectPool>.instance.GetEffect(iEffectIndex_Protection, Targets[idx].Target.gameObject, true, 0f, false, true );
				Tick.PlayEffect(Targets[idx].Target.transform.position);
				effList.Add( Tick );
			}

			if( iEffectIndex_Mark > 0 )
			{
				Effect Mark = Singleton<EffectPool>.instance.GetEffect(iEffectIndex_Mark, Targets[idx].Target.gameObject, true, 0f, false, true);
				// The mark effect is attached to the target but played at the caster's position.
				Mark.PlayEffect( Owner.transform.position );
			}

			idx++;
		}

		if( iEffectIndex_Protection > 0 )
		{
			Effect TickOwner = Singleton<EffectPool>.instance.GetEffect(iEffectIndex_Protection, Owner.gameObject, true, 0f, false, true );
			TickOwner.PlayEffect(Owner.transform.position);
			
			effList.Add( TickOwner );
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
			
			// One line is refreshed per 0.03-second step, taking the targets in turn. A target
			// that has died has its line turned off and is removed from Targets.
			if( idx >= Targets.Count )
			{
				idx = 0;
			}
			
			Effect eff		= Targets[idx].eff;
			Unit to			= Targets[idx].Target;
			
			if( to.bIsDied == false )
			{
				MeshFilter mf		= eff.GetComponentInChildren<MeshFilter>();
				
				if( mf != null && mf.mesh != null )
				{
					Bounds bounds		= mf.mesh.bounds;
					MeshRenderer meshr	= eff.GetComponentInChildren<MeshRenderer>();
					
					if( meshr != null )
					{
						// Uses the scale recorded from the last line effect created in the setup
						// pass, for every line.
						float MeshSizeZ		= bounds.size.z * vOriginScale.z;
						
						float Dist			= Vector3.Distance( Owner.transform.position, to.transform.position );

						vScale				= vOriginScale;
						// A mesh 4 units long at z scale 0.5 spans 2 units, so at a distance of 8
						// the new z scale is 8 / 2 * 0.5 = 2.
						vScale.z			= (Dist / MeshSizeZ) * vScale.z;
						
						meshr.transform.localScale	= vScale;
						
						Vector3 FromPos = Owner.transform.position;
						FromPos.y += Owner.GetHeight()*3.0f/6.0f;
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
			}
			
			
			idx++;
			yield return new WaitForSeconds(0.03f);
		}
	}

	protected void EndLink()
	{
		// Once ReturnLink's DataClear has cleared bStart, a repeat call does nothing.
		if( bStart == false )
		{
			return;
		}

		for( int i=0; i<effList.Count; i++ )
		{
			effList[i].TurnOffEffect();
		}

		effList.Clear();

		ReturnLink();
	}
	
}
