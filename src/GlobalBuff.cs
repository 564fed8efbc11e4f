/// <summary>
/// Holds one global buff slot, filled from a reward's buff_info fields.
/// </summary>
public class GlobalBuff
{
	public string BuffIndex = "0";
	public int slot;
	public int consumeType;
	public int count;
	public string expire = "0001-01-01 12:00:00";
}
