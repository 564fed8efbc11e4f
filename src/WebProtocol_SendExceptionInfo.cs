/// <summary>
/// Sends the text set through the write-only dumpText property with httpPostDump and no callback,
/// then closes the waiting indicator at once without waiting for a reply.
/// </summary>
public class WebProtocol_SendExceptionInfo : WebProtocol
{
	private string DumpText;

	public string dumpText
	{
		set
		{
			DumpText = value;
		}
	}

	public WebProtocol_SendExceptionInfo()
	{
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		StartCoroutine(httpPostDump(DumpText, null));
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();
		return true;
	}
}
