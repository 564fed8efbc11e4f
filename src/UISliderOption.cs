/*
 * On/off switch whose CheckState setter shows SP_On or SP_Off, looking both up on the first set.
 */
using UnityEngine;

public class UISliderOption : MonoBehaviour
{
	private bool bCheckState;
	private GameObject GoOn;
	private GameObject GoOff;

	public bool CheckState
	{
		get { return bCheckState; }
		set
		{
			bCheckState = value;
			if (GoOn == null)
			{
				GoOn = transform.FindChild("SP_On").gameObject;
				GoOff = transform.FindChild("SP_Off").gameObject;
			}
			GoOn.SetActive(bCheckState);
			GoOff.SetActive(!bCheckState);
		}
	}
}
