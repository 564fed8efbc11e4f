/*
 * Fires a lightning bolt once from the caster through each added target, damaging each real target
 * in turn. PlayProjectile puts the caster at the front of Targets and calls CalcDestPoint.
 * CalcDestPoint inserts a randomly jittered point after each living entry to give the bolt a bend.
 * Tick then draws a stretched segment between each consecutive pair of points and calls GC.Attack
 * when a segment ends on a unit. Finally it returns the object to the pool through ReturnLink.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjLink_Lightning : ProjLinkMaker
{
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

		Singleton<ProjectilePool>.instance.ReturnLineMaker( this, ProjectilePool.ELinkMakerType.Lightning );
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

	private void CalcDestPoint()
	{
		int i=0;
		// Works from a copy because Targets is rebuilt in place.
		List<STarget> lstTemp = new List<STarget>(Targets);
		
		
		Targets.Clear();
		
		// Stops one short of the end, because the last entry is appended after the loop with no
		// bend point after it. Dead entries are skipped together with the bend point that would
		// follow them. For caster, A, B the result is caster, bend, A, bend, B.
		for( i=0; i<lstTemp.Count-1; i++ )
		{
			if( lstTemp[i].Target.bIsDied == true )
				continue;
			
			Targets.Add( lstTemp[i] );
			Vector3 sdir = lstTemp[i+1].vPoint - lstTemp[i].vPoint;
			
			for( int a=0; a<1; a++ )
			{
				Vector3 vDest	= lstTemp[i].vPoint + (sdir/3.0f*(float)a);
				// Moves each axis to a random value within 10 units either way. With a = 0 the
				// offset term is zero, so the bend is centred on the entry's own point.
				vDest.x	= Random.Range( vDest.x+10.0f, vDest.x-10.0f );
				vDest.y	= Random.Range( vDest.y+10.0f, vDest.y-10.0f );
				vDest.z	= Random.Range( vDest.z+10.0f, vDest.z-10.0f );
				
				STarget sTarget = new STarget();
				// A null Target marks a bend point, which Tick draws to but attacks nothing at.
				sTarget.Target	= null;
				sTarget.vPoint	= vDest;
				
				Targets.Add( sTarget );
			}
			
			
		}
		Targets.Add( lstTemp[lstTemp.Count-1] );

		
		lstTemp.Clear();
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

		GC  = InGC;
		skill   = InSkill;

		CalcDestPoint();

		StartCoroutine("Tick");
		
	}

	IEnumerator Tick()
	{
		int i = 1;
		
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
		
		// Starting at 1, each pass draws from Targets[i-1] to Targets[i] and waits 0.02 seconds,
		// plus 0.03 seconds after a hit.
		while (i<Targets.Count) 
		{
			STarget ToTarget	= Targets[i];
			STarget FromTarget	= Targets[i-1];
			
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

						GC.Attack( Owner, ToTarget.Target, skill, 1.0f );
						yield return new WaitForSeconds(0.03f);
					}
				}
			}
			
			i++;
			yield return new WaitForSeconds(0.02f);
		}

		ReturnLink();
	}
}
