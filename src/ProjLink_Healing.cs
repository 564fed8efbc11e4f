/*
 * Chains a heal from the caster through each added target in order, healing each target by a
 * fraction of its missing HP. AddTarget stores each target with its own fraction in HealPer.
 * PlayProjectile then inserts the caster at the front of Targets and starts the Tick coroutine.
 * Tick draws a stretched beam between each consecutive pair of points, heals each target it
 * reaches, and finally returns the object to the projectile pool through ReturnLink.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjLink_Healing : ProjLinkMaker
{
	private List<float> HealPer = new List<float>();

	public override void Init()
	{
		base.Init();
	}

	protected override void ReturnLink()	//풀링 되돌리기.
	{
		StopCoroutine("Tick");
		DataClear();

		if( gameObject.activeSelf == true )
			gameObject.SetActive(false);

		Singleton<ProjectilePool>.instance.ReturnLineMaker( this, ProjectilePool.ELinkMakerType.ChainHealing );
	}

	// 킬때 리스트 정리하기.
	public new virtual void DataClear()
	{
		// This hides rather than overrides the base method. A call through a ProjLinkMaker
		// reference runs the base version, which leaves HealPer untouched, while ReturnLink in
		// this class calls this one.
		if( bStart == false &&
		    Targets.Count <= 0 &&
		    HealPer.Count <= 0 )
		{
			return;
		}

		HealPer.Clear();

		for( int i=0; i<Targets.Count; i++ )
		{
			if( Targets[i].eff == null )
				continue;
			
			MeshRenderer meshr = Targets[i].eff.GetComponentInChildren<MeshRenderer>();
			
			if( meshr != null )
			{
				meshr.transform.localScale = vOriginScale;
			}
			
			Targets[i].eff.TurnOffEffect();
		}
		
		Targets.Clear();
		bStart = false;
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

		STarget sTarget = new STarget();
		sTarget.Target = ut;
		sTarget.vPoint = ut.GetFeetPosition();
		// Aims at mid-height, 3/6 of the unit's height above its feet.
		sTarget.vPoint.y += ut.GetHeight()*3.0f/6.0f;

		// HealPer gets no entry for the caster. Once PlayProjectile inserts the caster at index 0,
		// HealPer[i] belongs to Targets[i+1].
		HealPer.Add( fArg );
		Targets.Add( sTarget );

		return true;
	}

	override public void PlayProjectile( GameController InGC, Unit InOwner, Skill InSkill )
	{
		if( gameObject == null )
		{
			if( Targets != null )
				Targets.Clear();
			return;
		}

		bStart = true;

		Owner = InOwner;
		STarget sSelfTarget = new STarget();
		sSelfTarget.Target = InOwner;
		sSelfTarget.vPoint = InOwner.GetFeetPosition();
		sSelfTarget.vPoint.y += InOwner.GetHeight()*3.0f/6.0f;

		Targets.Insert(0,sSelfTarget);

		GC		= InGC;
		skill	= InSkill;

		StartCoroutine("Tick");
	}

	IEnumerator Tick()
	{
		int idx = 0;

		ResProj res = null;
		if ( null != skill )
		{
			res = ResouceManager.instance.GetResProj( skill.Res_Skill.BulletResID );
		}

		if( Targets.Count < 1 ||
		    res == null )
		{
			yield break;
		}

		// 시작 이펙트.
		Effect LaunchEff = Singleton<EffectPool>.instance.GetEffect( res.iResLaunchID, Owner.gameObject );
		LaunchEff.PlayEffect( Targets[0].vPoint );

		while( true )
		{
			// Each pass links Targets[idx] to Targets[idx+1]. With the caster plus 3 targets, the
			// loop runs for idx 0, 1 and 2 and then stops.
			if( idx >= Targets.Count - 1 )
			{
				break;
			}

			if( HealPer.Count <= idx )
			{
				ReturnLink();
				yield break;
			}

			STarget ToTarget	= Targets[idx+1];
			STarget FromTarget	= Targets[idx];
			
			Effect EffObject	= Singleton<EffectPool>.instance.GetEffect( res.iResourceID );
			
			EffObject.gameObject.SetActive( true );
			FromTarget.eff = EffObject;

			// 기본 이펙트.
			MeshFilter mf = EffObject.GetComponentInChildren<MeshFilter>();
			
			if( mf != null && mf.mesh != null )
			{
				Bounds bounds		= mf.mesh.bounds;
				MeshRenderer meshr	= EffObject.GetComponentInChildren<MeshRenderer>();
				
				if( meshr != null )
				{
					float MeshSizeZ		= bounds.size.z * meshr.transform.localScale.z;
					float Dist			= Vector3.Distance( FromTarget.vPoint, ToTarget.vPoint );
					
					vOriginScale		= meshr.transform.localScale;
					vScale				= meshr.transform.localScale;
					// Stretches the mesh along z to span the gap: a mesh 2 units long at scale 1,
					// with points 10 apart, gets a z scale of 10 / 2 * 1 = 5.
					vScale.z			= (Dist / MeshSizeZ) * vScale.z;
					
					meshr.transform.localScale	= vScale;
					
					Vector3 vDir		= ToTarget.vPoint - FromTarget.vPoint;
					Vector3 Center		= FromTarget.vPoint + (vDir / 2.0f);
					Center.y			= (0.5f * FromTarget.vPoint.y) + (0.5f * ToTarget.vPoint.y);

					EffObject.transform.position = Center;
					EffObject.transform.rotation = Quaternion.LookRotation(vDir);

					if( ToTarget.Target != null )
					{
						Effect expEff = Singleton<EffectPool>.instance.GetEffect( res.iResExpID );
						expEff.PlayEffect( ToTarget.vPoint );

						// Heals the missing HP times the stored fraction: max HP 1000, current HP
						// 400 and fraction 0.2 give (1000 - 400) * 0.2 = 120.
						float fHealAmount = (float)(ToTarget.Target.GetMaxHP() - ToTarget.Target.fHP) * HealPer[idx];
						ToTarget.Target.HealHP( Owner, fHealAmount, false, skill );
						yield return new WaitForSeconds(0.05f);
					}				
				}
			}

			idx++;
			yield return new WaitForSeconds(0.03f);
		}

		yield return new WaitForSeconds(0.3f);

		ReturnLink();
	}
}
