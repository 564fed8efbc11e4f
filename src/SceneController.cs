// 전투로 들어갈 맵과 전투 모드를 기억한다: 로딩(LoadingController)과 전투 씬이 읽는다.
public static class SceneController
{
	/// <summary>
	/// Stored with the map by SetMapInfo and read back through Mode.
	/// </summary>
	public enum EBattleMode
	{
		Normal,
		Tutorial_BasicBattle,
		VS,
		FriendVS,
		Friend7vs7,
		HeroVS,
		Arena7,
		TowerDefence,
		GuildTowerDefence,
		Antique,
		InfiniteTower,
		WeeklyDungeon,
		EventDungeon,
		GuildVS,
		DroiyanAttack,
		ModeSCTimeAttack,
		ModeSCTowerAttack,
	}

	/// <summary>
	/// Static, so it stays set until the next SetMapInfo call; before the first call it is null.
	/// </summary>
	private static ResMap m_MapInfo;
	private static EBattleMode m_eMode = EBattleMode.Normal;

	public static EBattleMode Mode
	{
		get { return m_eMode; }
	}

	/// <summary>
	/// Map and mode are always set together.
	/// </summary>
	public static void SetMapInfo(ResMap InMapInfo, EBattleMode InMode)
	{
		m_MapInfo = InMapInfo;
		m_eMode = InMode;
	}

	public static ResMap GetMapInfo()
	{
		return m_MapInfo;
	}
}
