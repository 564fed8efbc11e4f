/*
 * A press-and-hold repeats WorkRoutinue each interval while CheckRoutinune allows it, and a
 * release before the first repeat runs it once instead. The press flag and the interval are
 * static, so every instance shares them.
 */
using UnityEngine;
using System.Collections;

public class PressControl : MonoBehaviour {
	public delegate bool deleCheckRoutinue();
	public delegate void deleWorkRoutinue();
	
	public deleCheckRoutinue CheckRoutinune;
	public deleWorkRoutinue WorkRoutinue;
	public EventDelegate onPressed = new EventDelegate();
	public EventDelegate onRelease = new EventDelegate();

	private static bool IsPressed = false;

	static float fDuration = 0.2f;

	public void OnPressed()
    {
		fDuration = 0.2f;
		IsPressed = true;
        onPressed.Execute();
		StartCoroutine("OnPress");
	}
	
	public void OnRelease()
	{
		if( IsPressed == false )
		{
			if( CheckRoutinune() == true )
			{
				WorkRoutinue();
			}
        }
		
        onRelease.Execute();
		StopCoroutine("OnPress");
	}

	private IEnumerator OnPress()
	{
		float fTimer = 0f;
		// StartCoroutine runs this before the first yield, so a release within the first interval
		// still sees false and counts as a tap.
		IsPressed = false;
		while( true )
		{
			yield return new WaitForSeconds( fDuration );
			IsPressed = true;

			if( CheckRoutinune() == true )
			{
				fTimer += fDuration;
				WorkRoutinue();
				if( fTimer >= 0.5f )
				{
					// After 0.5 s of repeats, each tick cuts the interval by 0.05, floored at
					// 0.02, so the waits run 0.2, 0.2, 0.2, 0.15, 0.1, 0.05, 0.02.
					fDuration = Mathf.Clamp( fDuration - 0.05f, 0.02f, 0.2f );
				}
			}
			else
			{
				yield break;
			}
		}
	}
}
