namespace Launch
{
	// 빌드 설정: 이 클라이언트는 월드(글로벌) 빌드다 (AuthGlobal 로 로그인하고 길드는 guild_seq/user_seq 로 구분).
	public static class LaunchConfig
	{
		const bool WORLD_VERSION = true;

		// 서버가 알려 주는 콘텐츠 버전 (ValueState / StartLoadInfo 의 client_ver).
		public static float ContentVersion;

		public static bool IsWorldVersion()
		{
			return WORLD_VERSION;
		}
	}
}
