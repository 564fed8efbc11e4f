// 다시 하기의 파티 선택 창: 고른 동료(친구) UID 를 다음 시작까지 들고 있는다.
public class PopupUI_RetrySelectParty : Singleton_PrefabUI<PopupUI_RetrySelectParty>
{
	public static string SelectedFriendUID = string.Empty;
}
