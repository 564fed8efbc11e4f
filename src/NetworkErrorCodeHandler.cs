// 스토리 모드 시작/종료가 따로 처리하는 서버 오류 코드
public static class NetworkErrorCodeHandler
{
	public enum ErrorCode
	{
		OK = 0,
		FB_InvalidGameKey = 1501,			// 잘못된 게임 키 (클라이언트 변조)
		FB_HackUser = 1502,					// 서버가 판정한 변조
		FB_NotExitFriend_Character = 1503,	// 친구 영웅이 없음
		FB_NotExitFriend_Party = 1504,		// 친구 파티가 없음
		FB_InvalidFriendInfo = 1505,
		FB_NoEnoughFriendTime = 1506,		// 친구 호출 쿨타임
		FB_FriendCall_NotMutual = 1507,
		FB_FriendCall_NotifyOnly = 1508,
		FB_CryptoVerifyFailed = 1509,
		FB_NotDiscoverEventMap = 1510,
		FB_OverCountEventMap = 1511,
		FB_NotEventPeriod = 1512,
		FB_InvalidEventMapStatus = 1513,
	}
}
