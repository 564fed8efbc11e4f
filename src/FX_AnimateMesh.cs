/*
 * Tracks whether a timed mesh effect is still playing. SetForTime starts it for a number of
 * seconds, and EndAnim sets a fade deadline that replaces the normal end time in Update once set.
 */
using UnityEngine;

//// 시간 동안 재생되는 메쉬 애니매이션 이펙트 (거미줄 등)
public class FX_AnimateMesh : MonoBehaviour
{
	public float EndTime;
	public float FadeEndTime;
	public bool bPlaying;

	public void SetForTime(float fForSec)
	{
		bPlaying = true;
		EndTime = Time.time + fForSec;
		FadeEndTime = 0f;
	}

	public void EndAnim(float fFadeSec)
	{
		// Calling this before SetForTime has no effect, because SetForTime resets FadeEndTime to
		// 0.
		FadeEndTime = Time.time + fFadeSec;
	}

	void Update()
	{
		if (bPlaying && ((FadeEndTime > 0f && Time.time >= FadeEndTime) || (FadeEndTime <= 0f && Time.time >= EndTime)))
		{
			bPlaying = false;
		}
	}
}
