using UnityEngine;

/// <summary>
/// Fills SP_Fill to a value over a maximum, either at once or by easing from an old value to a new
/// one after StartAnimGuage. When an easing ends at or past the maximum, it calls the given
/// callback.
/// </summary>
public class UISliderFilled : MonoBehaviour
{
	public delegate void deleNotifyMax();

	private UISprite SpFill;
	private float MaxValue = 1f;
	private float CurValue;
	private float TargetValue;
	private float AnimTime;
	private bool bAnim;
	private deleNotifyMax NotifyMax;

	private void Fill(float Value)
	{
		if (SpFill == null)
			SpFill = transform.FindChild("SP_Fill").GetComponent<UISprite>();
		SpFill.fillAmount = Mathf.Clamp01(Value / MaxValue);
	}

	public void SetValue(int InMax, int OldValue, int NewValue, float InTime = 0f, deleNotifyMax InNotifyMax = null)
	{
		// The maximum is at least 1, so the fill never divides by zero.
		MaxValue = Mathf.Max(1, InMax);
		CurValue = OldValue;
		TargetValue = NewValue;
		AnimTime = InTime;
		NotifyMax = InNotifyMax;
		bAnim = false;
		// With a duration the old value shows until StartAnimGuage; without one the new value
		// shows at once.
		Fill(InTime > 0f ? CurValue : TargetValue);
	}

	public void StartAnimGuage()
	{
		bAnim = true;
	}

	void Update()
	{
		if (!bAnim)
			return;
		// Each frame closes deltaTime/AnimTime of the remaining gap: going from 0 to 100 over 1
		// second with 0.1 s frames, the first step is 10, then 9, and so on.
		float step = AnimTime > 0f ? (TargetValue - CurValue) * Mathf.Min(1f, Time.deltaTime / AnimTime) : TargetValue - CurValue;
		// Within 1 of the target the value snaps to it, which ends the easing.
		CurValue = Mathf.Abs(TargetValue - CurValue) < 1f ? TargetValue : CurValue + step;
		Fill(CurValue);
		if (CurValue != TargetValue)
			return;
		bAnim = false;
		if (TargetValue >= MaxValue && NotifyMax != null)
			NotifyMax();
	}
}
