// AccountInfo 의 덱 번호: 0~3 파티, 4 아레나(7인).
public enum EDeckType
{
	Arena = 4,
}
