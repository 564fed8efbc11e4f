/*
 * Keeps a volume state per music name and fades it each frame. PlayMusic creates or retargets a
 * state, StopMusic and StopAllMusic set the target to zero, and Update steps each volume toward
 * its target, removing states that reach zero with a zero target.
 */
using UnityEngine;
using System.Collections.Generic;

// 배경음: 재생 중인 곡과 그 볼륨(페이드 포함)을 관리한다 (소리는 내지 않는다).
public class MusicManager : Singleton<MusicManager>
{
	public override void Init()
	{
		DontDestroyOnLoad(gameObject);
	}

	private class MusicState
	{
		public float fVolume;
		public float fTargetVolume;
		public float fFadeSpeed;
	}

	private Dictionary<string, MusicState> m_Musics = new Dictionary<string, MusicState>();
	private List<string> m_Removes = new List<string>();

	public void PlayMusic(string InMusicName, float fVolume = 1.0f, float fFadeTime = 0.0f)
	{
		if (string.IsNullOrEmpty(InMusicName))
		{
			return;
		}

		fVolume *= PlayerPrefs.GetInt("OptionBGM", 1);		// 옵션에서 끈 배경음은 볼륨 0
		MusicState state;
		if (!m_Musics.TryGetValue(InMusicName, out state))
		{
			state = new MusicState();
			// A new track with a fade starts silent and rises; without a fade it starts at its
			// target volume.
			state.fVolume = (fFadeTime > 0.0f) ? 0.0f : fVolume;
			m_Musics.Add(InMusicName, state);
		}

		state.fTargetVolume = fVolume;
		// Speed is the volume gap per second, e.g. from 0 to 0.8 over 2 seconds moves 0.4 per
		// second; with no fade, float.MaxValue makes the next Update jump straight to the target.
		state.fFadeSpeed = (fFadeTime > 0.0f) ? Mathf.Abs(fVolume - state.fVolume) / fFadeTime : float.MaxValue;
	}

	public void StopMusic(string InMusicName, float fFadeTime = 0.0f)
	{
		MusicState state;
		if (InMusicName != null && m_Musics.TryGetValue(InMusicName, out state))
		{
			state.fTargetVolume = 0.0f;
			state.fFadeSpeed = (fFadeTime > 0.0f) ? state.fVolume / fFadeTime : float.MaxValue;
		}
	}

	public void StopAllMusic(float fFadeTime = 0.0f)
	{
		foreach (string name in new List<string>(m_Musics.Keys))
		{
			StopMusic(name, fFadeTime);
		}
	}

	void Update()
	{
		foreach (KeyValuePair<string, MusicState> pair in m_Musics)
		{
			MusicState state = pair.Value;
			state.fVolume = Mathf.MoveTowards(state.fVolume, state.fTargetVolume, state.fFadeSpeed * Time.deltaTime);
			if (state.fTargetVolume <= 0.0f && state.fVolume <= 0.0f)
			{
				m_Removes.Add(pair.Key);
			}
		}

		foreach (string name in m_Removes)
		{
			m_Musics.Remove(name);
		}
		m_Removes.Clear();
	}
}
