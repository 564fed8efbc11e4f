//// 덱 번호 (AccountInfo.GetDeckInfo)
public enum EPartyDeckType
{
	Party_1,
	Party_2,
	Party_3,
	Party_4,
	PVP_Party
}
