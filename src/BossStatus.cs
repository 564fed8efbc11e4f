//// 월드 보스(타워 디펜스) 상태 중 입장 가능한 상태
public static class BossStatus
{
	public const Account.EWorldBossStatus POSSIBLE_ITEM0 = Account.EWorldBossStatus.ALIVE;
}
