/// <summary>
/// An owned costume: its server UID plus the costume id it refers to.
/// </summary>
public class CostumeInfo
{
	public string UID = string.Empty;
	public int CostumeID;
}
