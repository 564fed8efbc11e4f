namespace Utility
{
	// 능력치 계산과 확률.
	public static class Math
	{
		// 핵 검사 기준값 (서버 값): 유닛 능력치가 이보다 크면 변조로 본다.
		public static string HAtk = "10000";
		public static string HDef = "7000";
		public static string HHP = "60000";
		public static string HMaxHP = "60000";
		public static string HAtkS = "10";
		public static string HCriD = "10";
		public static string HCriR = "1000";
		public static string HDodR = "1000";
		public static string HLevel = "100";
		public static string HEnchant = "30";

		private const float GRADE_RATE = 1.2f;			// 등급 하나마다.
		private const float LEVEL_RATE = 0.05f;			// 레벨 하나마다 기본값의 5%.
		private const float ENCHANT_RATE = 0.1f;		// 강화 하나마다 10%.
		private const float TRANSCEND_2ND_RATE = 1.2f;	// 2차 초월.

		private static System.Random m_Random = new System.Random();

		public static void Init()
		{
			m_Random = new System.Random();
		}

		// fRate / fMax 의 확률로 참.
		public static bool IsInRandom(float fRate, float fMax)
		{
			return m_Random.NextDouble() * fMax < fRate;
		}

		// 등급(0부터), 기본 능력치, 레벨, 강화, 사용한 영약 수(하나마다 Game.MEDICINE_BUFF_STAT_PER %), 2차 초월 여부로 능력치를 낸다.
		public static float GetCalcStat(float fGrade, float fBase, float fLevel, float fEnchant, float fMedicine, bool b2ndTranscend)
		{
			float fStat = fBase * UnityEngine.Mathf.Pow(GRADE_RATE, fGrade);
			fStat *= 1.0f + (fLevel - 1.0f) * LEVEL_RATE;
			fStat *= 1.0f + fEnchant * ENCHANT_RATE;
			fStat *= 1.0f + fMedicine * Game.MEDICINE_BUFF_STAT_PER * 0.01f;
			if (b2ndTranscend)
			{
				fStat *= TRANSCEND_2ND_RATE;
			}
			return fStat;
		}
	}
}
