public static class DeckTableData
{
	public enum EDeckType
	{
		DeckType_Raid = global::EDeckType.Arena,	// 길드전은 아레나 7인 덱으로 싸운다 (ModeGuildVSArenaUI 가 이 덱을 확인하고 들어온다).
	}
}
