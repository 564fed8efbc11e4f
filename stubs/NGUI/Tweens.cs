// Stands in for the NGUI kit: UITweener and TweenPosition, TweenScale, TweenRotation, TweenAlpha, TweenColor; they run on the frame loop over (unscaled) game time.
using System.Collections.Generic;
using UnityEngine;

// Runs from "from" to "to" over duration after delay while enabled, then disables itself and calls onFinished.
// A tween starts at its object's current value (from = to), as the values the prefabs held are not known.
public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;	// NGUI's older wiring: the message callWhenFinished is sent to it at the end
	public string callWhenFinished;
	float mFactor, mDirection = 1f, mDelayLeft;
	bool mStarted;

	void Update()
	{
		float dt = Time.unscaledDeltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			return;
		}
		mFactor += (duration > 0f ? dt / duration : 1f) * mDirection;
		if (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else Sample(mFactor);
	}

	public void Play(bool forward = true)
	{
		mDirection = forward ? 1f : -1f;
		if (!enabled)
		{
			mStarted = false;
			enabled = true;
		}
	}

	public void PlayForward() { Play(true); }

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor);
	}

	protected virtual void Sample(float factor) { }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	void Awake() { from = to = transform.localPosition; }
	protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from, to;

	void Awake() { from = to = transform.localScale; }
	protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;

	void Awake() { from = to = transform.localEulerAngles; }
	protected override void Sample(float f) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, f)); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	void Awake() { UIRect rect = NGUITools.Find<UIRect>(gameObject); if (rect != null) from = to = rect.alpha; }
	protected override void Sample(float f)
	{
		UIRect rect = NGUITools.Find<UIRect>(gameObject);
		if (rect != null) rect.alpha = Mathf.Lerp(from, to, f);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	void Awake() { UIWidget w = NGUITools.Find<UIWidget>(gameObject); if (w != null) from = to = w.color; }
	protected override void Sample(float f)
	{
		UIWidget w = NGUITools.Find<UIWidget>(gameObject);
		if (w != null) w.color = Color.Lerp(from, to, f);
	}
}
