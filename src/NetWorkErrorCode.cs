// 요청 콜백이 받는 오류 코드 중 성공
public enum NetWorkErrorCode
{
	OK = 0,
}
