// UI 이펙트 번호 (UIEffectManager 가 이펙트 테이블에서 찾는다).
public enum EffectType
{
	/// <summary>
	/// These explicit numbers are the effect table's keys, so keep them matching the table.
	/// </summary>
	EffectType_Enchant_Loop1 = 7041,
	EffectType_Enchant_Loop2 = 7042,
}
