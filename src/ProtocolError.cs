/// <summary>
/// Error codes; Success takes its value from WebProtocol.ErrorCode_Success.
/// </summary>
public enum ProtocolError
{
	Success = WebProtocol.ErrorCode_Success,
}
