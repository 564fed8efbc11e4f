using System.Collections.Generic;

//// 시공의 틈 모드 : 한 번 죽은 영웅은 다음 단계에 다시 나오지 못한다
public static class SCModeSpawnRule
{
	static HashSet<string> DiedHeroes = new HashSet<string>();

	public static void ClearData()
	{
		DiedHeroes.Clear();
	}

	public static void PutData(string UID)
	{
		if (!string.IsNullOrEmpty(UID))
		{
			DiedHeroes.Add(UID);
		}
	}

	public static bool IsDiedHero(string UID)
	{
		return !string.IsNullOrEmpty(UID) && DiedHeroes.Contains(UID);
	}
}
