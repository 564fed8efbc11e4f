/*
 * Relays two parameterless methods, which nothing here calls, to public delegates that start as
 * empty no-ops, so calls with nothing assigned do nothing.
 */
using UnityEngine;

public class SmeltAnimNotify : MonoBehaviour 
{
	public delegate void deleNotifyAnimSmeltProgress() ;
	
	public deleNotifyAnimSmeltProgress deleAnimSmeltProgress = delegate()
	{	
	} ;
	
	public delegate void deleNotifyAnimSmeltEnd() ;
	
	public deleNotifyAnimSmeltEnd deleAnimSmeltEnd = delegate()
	{	
	} ;
	
	void NotifySmeltProgress()
	{
		deleAnimSmeltProgress() ;
	}
	
	void NotifySmeltEnd()
	{
		deleAnimSmeltEnd() ;
	}
}
