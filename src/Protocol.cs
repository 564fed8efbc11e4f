/// <summary>
/// Result codes; Success takes its value from WebProtocol.ErrorCode_Success.
/// </summary>
public static class Protocol
{
	public enum Result
	{
		Success = WebProtocol.ErrorCode_Success,
	}
}
