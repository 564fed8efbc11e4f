/*
 * Fills a lobby unit summary from plain values. The resource ID is used only to find the class
 * icon.
 */
using UnityEngine;

public class UILobby_UnitInfo : MonoBehaviour 
{
	UILabel Label_Enchant;
	UILabel Label_Level;
	UILabel Label_Name;
	UISprite SpClassMark;
	UISprite GradeStar;

	void Awake()
	{
		Label_Enchant = transform.FindChild("Label_Enchant").GetComponent<UILabel>();
		Label_Level = transform.FindChild("Label_Level").GetComponent<UILabel>();
		Label_Name = transform.FindChild("Label_Name").GetComponent<UILabel>();
		GradeStar = transform.FindChild("Star").GetComponent<UISprite>();
		SpClassMark = transform.FindChild("SpClassMark").GetComponent<UISprite>();
	}

	/// <summary>
	/// For example, Level 12 and Enchant 3 become "LV12" and "+3". Grade together with bTranscend
	/// picks the star sprite.
	/// </summary>
	public void SetUnitInfo( int Level, int Enchant, string Name, int Grade, int ResID, bool bTranscend)
	{
		ResCreature hero = ResouceManager.instance.GetRes(ResID);

		// 정령 레벨.
		Label_Level.text = string.Format( "LV{0}",Level );

		// 정령의 단련도.
		Label_Enchant.text = "+" + Enchant;

		// 정령의 이름.
		Label_Name.text = Name;
		
		// 정령의 클래스 마크.
		SpClassMark.spriteName = Utility.Game.GetClassIconName( hero.Class );

		// 정령의 등급 마크.
		GradeStar.spriteName = Utility.Game.GetSpNameByGradeInLobby( Grade, bTranscend );
	}
}
