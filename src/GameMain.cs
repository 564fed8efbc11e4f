public static class GameMain
{
	// 빌드의 씬 번호: 0 타이틀, 1 로딩, 2 메인 로비.
	public enum ELoadLevel
	{
		Title,
		Loading,
		MainMenu,
	}
}
