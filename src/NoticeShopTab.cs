/// <summary>
/// Shop notice tab kind: Normal is 0, and Half_Price follows as 1.
/// </summary>
public enum NoticeShopTab
{
	Normal = 0,
	Half_Price,
}
