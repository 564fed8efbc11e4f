/*
 * Writes keys, values and gauge fills into numbered option groups: array index 0 goes to
 * OptionGroupBG01, index 1 to OptionGroupBG02, and so on.
 */
using UnityEngine;

public class UIStatusLabel : MonoBehaviour
{
	private Transform GetGroup(int i)
	{
		return transform.FindChild(string.Format("OptionGroupBG{0:D2}", i + 1));
	}

	public void ChangeKey(string[] Keys)
	{
		for (int i = 0; i < Keys.Length; ++i)
			GetGroup(i).FindChild("LB_StatusKey").GetComponent<UILabel>().text = Keys[i];
	}

	public void SetValue(string[] Values)
	{
		for (int i = 0; i < Values.Length; ++i)
			GetGroup(i).FindChild("LB_StatusValue").GetComponent<UILabel>().text = Values[i];
	}

	public void SetOptionGauage(float[] Gauges)
	{
		for (int i = 0; i < Gauges.Length; ++i)
			GetGroup(i).FindChild("SP_OptionGauge").GetComponent<UISprite>().fillAmount = Gauges[i];
	}
}
