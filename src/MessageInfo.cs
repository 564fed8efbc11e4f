/// <summary>
/// Data record for one message: category, attached object type and item index, body, sender text
/// and a cooldown span.
/// </summary>
public class MessageInfo
{
	public enum EObjectType
	{
		None,
		GameMoney,
		Heart,
		Hero,
		Item,
		GlobalBuff,
		UnknownObj
	}

	public string UID = string.Empty;
	public int Category;
	public EObjectType ObjType = EObjectType.None;
	public int ItemIndex;
	public string MsgBody = string.Empty;
	public string SenderInfo = string.Empty;
	public System.TimeSpan CoolTime;
}
