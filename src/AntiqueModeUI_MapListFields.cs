/*
 * Map page state: PAGE_MAP_NUM maps per page out of ALL_MAP_NUM, two views swapped during slides,
 * plus the counter and ticket-timer labels.
 */
using UnityEngine;

public partial class AntiqueModeUI : MonoBehaviour 
{
	#region Ancient Map List
	Transform TrViewParent;

	int CurrentPage = 0;
	const int ALL_MAP_NUM = 21;
	const int PAGE_MAP_NUM = 7;

	UIAntiqueMapInfo[] View = new UIAntiqueMapInfo[2];
	int bNextViewFlag = 0;

	bool bSlideAnim = false;

	UILabel LbClearMapButton;
	#endregion

	UILabel LbAntiqueCount;
	UILabel LbMagicPowderCount;

	//-----------------------------------
	UILabel LbTicketCount;
	UILabel LbCountTimer;
}
