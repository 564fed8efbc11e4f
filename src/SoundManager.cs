using UnityEngine;
using System.Collections.Generic;

// 효과음: 재생 요청을 받아 (소리는 내지 않고) 재생 중인 효과음과 그 끝나는 시각을 기록한다.
public class SoundManager : Singleton<SoundManager>
{
	public override void Init()
	{
		DontDestroyOnLoad(gameObject);
	}

	private const float SOUND_LENGTH = 1.0f;		// 효과음 하나가 재생 중으로 남는 시간(초).

	private Dictionary<string, float> m_PlayingSounds = new Dictionary<string, float>();

	// InOwner 가 있으면 그 위치에서, 없으면 화면(2D)에서 재생한다.
	public void Active(GameObject InOwner, string InSoundName)
	{
		if (string.IsNullOrEmpty(InSoundName) || PlayerPrefs.GetInt("OptionEffect", 1) == 0)
		{
			return;
		}

		m_PlayingSounds[InSoundName] = Time.time + SOUND_LENGTH;
	}

	public bool IsPlayedSound(string InSoundName)
	{
		float fEndTime;
		return !string.IsNullOrEmpty(InSoundName) && m_PlayingSounds.TryGetValue(InSoundName, out fEndTime) && fEndTime > Time.time;
	}

	public void Clear()
	{
		m_PlayingSounds.Clear();
	}
}
