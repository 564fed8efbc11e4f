public static class GameDefine
{
	public const int HERO_COUNT_AT_TEAM = 4;	// 한 파티의 영웅 수 (동료 포함)
}
