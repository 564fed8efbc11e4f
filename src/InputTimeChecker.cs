/*
 * Drops the frame rate to 15 after five idle minutes and restores 60 on the next press reported by
 * Input.anyKeyDown. Checking starts only after UpdateCheckInputTime is called, and
 * DisableCheckInputTime stops it. The object survives scene loads until ForceDelete destroys it.
 */
using UnityEngine;

// 로비에서 입력이 오래 없으면 프레임을 낮춰 배터리를 아끼고, 입력이 오면 되돌린다.
public class InputTimeChecker : Singleton<InputTimeChecker>
{
	public override void Init()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Measured with realtimeSinceStartup, which keeps counting while timeScale is 0.
	/// </summary>
	private const float MAX_IDLE_TIME = 300.0f;		// 초.
	private const int IDLE_FRAME_RATE = 15;
	private const int NORMAL_FRAME_RATE = 60;

	private bool m_bCheck;
	private float m_fLastInputTime;

	public static void ForceDelete()
	{
		if (s_Instance != null)
		{
			// The normal rate is restored before destruction, so the idle rate does not outlast
			// the checker.
			Application.targetFrameRate = NORMAL_FRAME_RATE;
			Destroy(s_Instance.gameObject);
			s_Instance = null;
		}
	}

	public void UpdateCheckInputTime()
	{
		m_bCheck = true;
		m_fLastInputTime = Time.realtimeSinceStartup;
		Application.targetFrameRate = NORMAL_FRAME_RATE;
	}

	public void DisableCheckInputTime()
	{
		m_bCheck = false;
		Application.targetFrameRate = NORMAL_FRAME_RATE;
	}

	void Update()
	{
		if (!m_bCheck)
		{
			return;
		}

		if (Input.anyKeyDown)
		{
			UpdateCheckInputTime();
		}
		else if (Time.realtimeSinceStartup - m_fLastInputTime > MAX_IDLE_TIME)
		{
			// Set on every idle frame and kept until the next press calls UpdateCheckInputTime.
			Application.targetFrameRate = IDLE_FRAME_RATE;
		}
	}
}
