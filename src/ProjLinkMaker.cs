/*
 * Base for pooled link effects drawn between a caster and a list of targets. Subclasses fill
 * Targets through AddTarget, start their work in PlayProjectile and hand themselves back through
 * ReturnLink. This class supplies the shared target list, the scale fields and the cleanup.
 */
using UnityEngine;
using System.Collections.Generic;


public class ProjLinkMaker : MonoBehaviour
{
	protected Unit					Owner;
	protected GameController		GC;
	protected Skill					skill;

	protected Vector3				vScale;
	protected Vector3				vOriginScale;
	protected bool					bStart = false;

	protected class STarget
	{
		public Effect	eff;
		public Vector3	vPoint;
		public Unit		Target;
	};
	protected List<STarget> Targets = new List<STarget>();

	// 오버라이딩용.
	public virtual void Init()
	{
	}

	// 킬때 리스트 정리하기.
	public virtual void DataClear()
	{
		// There is nothing to undo when the link never started and holds no targets.
		if( bStart == false &&
		    Targets.Count <= 0 )
		{
			return;
		}

		for( int i=0; i<Targets.Count; i++ )
		{
			if( Targets[i].eff == null )
				continue;

			MeshRenderer meshr = Targets[i].eff.GetComponentInChildren<MeshRenderer>();
			
			if( meshr != null )
			{
				// Puts the stretched mesh back to its recorded scale before the effect is turned
				// off, so a reused effect does not start out stretched.
				meshr.transform.localScale = vOriginScale;
			}
			
			Targets[i].eff.TurnOffEffect();
		}

		Targets.Clear();
		bStart = false;
	}

	//virtual 함수.
	virtual protected void	ReturnLink()	//풀링 되돌리기.
	{
		DataClear();

		if( gameObject.activeSelf == true )
			gameObject.SetActive(false);
	}

	virtual public bool AddTarget( Unit ut, float fArg = 0 )
	{
		return false;
	}

	virtual public void PlayProjectile( GameController InGC, Unit InOwner, Skill InSkill )
	{
	}

	virtual public void ForceDeactiveLink()
	{}

}
