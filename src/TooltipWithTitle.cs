/*
 * Fills up to two title and description labels, hiding any whose text is empty. It shows the
 * tooltip until ShowTime plus FadeTime has passed, and then Update hides it.
 */
using UnityEngine;

public class TooltipWithTitle : MonoBehaviour
{
	private float HideTime;

	private void SetLabel(string Path, string Text)
	{
		// Each path must exist under this object; FindChild returning null would make GetComponent
		// throw.
		UILabel label = transform.FindChild(Path).GetComponent<UILabel>();
		label.text = Text;
		label.gameObject.SetActive(!string.IsNullOrEmpty(Text));
	}

	public void ShowTooltip(string Title, string Desc, float ShowTime, float FadeTime)
	{
		ShowTooltip2(Title, Desc, null, null, ShowTime, FadeTime);
	}

	public void ShowTooltip2(string Title, string Desc, string Title2, string Desc2, float ShowTime, float FadeTime)
	{
		SetLabel("LB_Title", Title);
		SetLabel("LB_Desc", Desc);
		SetLabel("LB_Title2", Title2);
		SetLabel("LB_Desc2", Desc2);
		// e.g. shown at 10 s with ShowTime 3 and FadeTime 1, it hides at 14 s; no fading happens
		// here.
		HideTime = Time.time + ShowTime + FadeTime;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if (Time.time >= HideTime)
			gameObject.SetActive(false);
	}
}
