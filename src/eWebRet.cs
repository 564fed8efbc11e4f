/// <summary>
/// Names WebProtocol.ErrorCode_Success as SUCCEEDED, so an error code can be compared with it after
/// a cast.
/// </summary>
public enum eWebRet
{
	SUCCEEDED = WebProtocol.ErrorCode_Success,
}
