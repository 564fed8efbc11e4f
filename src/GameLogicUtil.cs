//// 전투 씬의 레이어 번호
public static class GameLogicUtil
{
	public enum EGameLayer
	{
		Default = 0,
		Ground = 8,
		Wall = 9,
		Unit = 10
	}
}
