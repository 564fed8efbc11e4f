using System;
using System.Globalization;

// 스피드 핵 검사: 전투 시작과 끝의 서버 시각 차이와 기기 시각 차이를 견주어, 기기 쪽이 허용 배율 이상 빠르면 서버에 알린다.
public static class HackChecker
{
	public enum EHackType
	{
		Speed = 1,
		Memory = 2,
	}

	public static string strExtraMulti = "1";		// 허용 배율 (서버 값).

	private static DateTime m_ServerStartTime;
	private static DateTime m_LocalStartTime;
	private static bool m_bStarted;

	public static void HackChecker_Start_Speed(string InServerTime)
	{
		m_bStarted = TryParseTime(InServerTime, out m_ServerStartTime);
		m_LocalStartTime = DateTime.Now;
	}

	public static void HackChecker_End_Speed(string InServerTime, DateTime InLocalEndTime)
	{
		DateTime serverEndTime;
		if (!m_bStarted || !TryParseTime(InServerTime, out serverEndTime))
		{
			return;
		}
		m_bStarted = false;

		float fServer = (float)(serverEndTime - m_ServerStartTime).TotalSeconds;
		float fClient = (float)(InLocalEndTime - m_LocalStartTime).TotalSeconds;
		float fMulti;
		if (!float.TryParse(strExtraMulti, NumberStyles.Float, CultureInfo.InvariantCulture, out fMulti) || fMulti < 1.0f)
		{
			fMulti = 1.0f;
		}

		// 기기의 시간이 서버보다 배율 이상 빨리 흘렀으면 스피드 핵.
		if (fServer > 0.0f && fClient > fServer * fMulti + 1.0f)
		{
			// 걸린 횟수(하루 단위, 차단 후 초기화)만큼 다음 접속 때 막을 기간이 길어진다: 하루, 일주일, 영구.
			int iCount = EncryptedPlayerPrefs.GetInt("SHCount") + 1;
			EncryptedPlayerPrefs.SetInt("SHCount", iCount);
			EncryptedPlayerPrefs.SetInt("HTime", Math.Min(iCount, (int)WebProtocol_AddBlockUser.EBlockTime.Infinite));
			SendHackInfo(EHackType.Speed, fClient, fServer, string.Empty);
		}
	}

	public static void SendHackInfo(EHackType eType, float fClient, float fServer, string InMemoryTag)
	{
		WebProtocol_SendHackInfo protocol = (WebProtocol_SendHackInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_SendHackInfo));
		if (protocol != null)
		{
			protocol.hackType = (int)eType;
			protocol.elapsedTime_Client = fClient;
			protocol.elapsedTime_Server = fServer;
			protocol.memoryTag = InMemoryTag;
			protocol.Request();
		}
	}

	private static bool TryParseTime(string InTime, out DateTime OutTime)
	{
		return DateTime.TryParse(InTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out OutTime);
	}
}
