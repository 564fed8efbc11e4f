/// <summary>
/// Holds one item option for display: its status type, its value and its grade, which is Normal
/// when the constructor is given none.
/// </summary>
public class ItemOptionInfo
{
	public Utility.Game.EItemStatus Option_TypeForDisplay;
	public float Option_Value;
	public ResOptionSkill.eOptionGrade Option_Grade;

	public ItemOptionInfo(Utility.Game.EItemStatus InType, float InValue, ResOptionSkill.eOptionGrade InGrade = ResOptionSkill.eOptionGrade.Normal)
	{
		Option_TypeForDisplay = InType;
		Option_Value = InValue;
		Option_Grade = InGrade;
	}
}
