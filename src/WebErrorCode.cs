/// <summary>
/// Gives WebProtocol's success code, 0, a second name.
/// </summary>
public static class WebErrorCode
{
	public const int ERROR_NONE = WebProtocol.ErrorCode_Success;
}
