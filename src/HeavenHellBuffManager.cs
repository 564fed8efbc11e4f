using System.Collections.Generic;

// 천당/지옥 뱃지 버프: 전투 시작 응답(target_buff_info)이 알려 준 영웅별 버프를 전투 동안 들고 있는다.
public static class HeavenHellBuffManager
{
	// 영웅 UID -> (슬롯 -> 버프 인덱스)
	public static readonly Dictionary<string, Dictionary<int, int>> Buffs = new Dictionary<string, Dictionary<int, int>>();

	public static void Clear()
	{
		Buffs.Clear();
	}

	public static void AddBuff(string heroUID, int slot, int buffIndex)
	{
		Dictionary<int, int> slots;
		if (!Buffs.TryGetValue(heroUID, out slots))
			Buffs[heroUID] = slots = new Dictionary<int, int>();
		slots[slot] = buffIndex;
	}
}
