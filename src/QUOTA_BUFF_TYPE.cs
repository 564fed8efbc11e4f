//// 시간제 전역 버프 종류
public static class QUOTA_BUFF_TYPE
{
	public const ResGlobalBuff.EBuffType TIME_OF_BATTLE = ResGlobalBuff.EBuffType.BattleSpeedUp;
}
