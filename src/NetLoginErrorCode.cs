// 채팅 릴레이가 채널 이동에 돌려주는 결과
public enum NetLoginErrorCode
{
	OK = 0,
	FailChannelCapacityOver = 1,
	FailedWorldChannelIndex = 2,
}
