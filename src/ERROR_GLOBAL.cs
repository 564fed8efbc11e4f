/// <summary>
/// Maps the global no-error code to WebProtocol's success code.
/// </summary>
public enum ERROR_GLOBAL
{
	NONE = WebProtocol.ErrorCode_Success,
}
