/*
 * Shows one level reward: the level with a localized suffix, an icon, and either an amount or an
 * item name. Awake caches the widgets that SetData lays out.
 */
using UnityEngine;

public class UILevelRewardItem : MonoBehaviour
{
	private UILabel LbItemName = null;
	private	UILabel LbLevel = null;
	private UISprite SpItemIcon = null;
	
	void Awake()
	{
		LbLevel = transform.FindChild("LB_Level").GetComponent<UILabel>();
		LbItemName = transform.FindChild("SP_ItemBG/LB_ItemName").GetComponent<UILabel>();
		SpItemIcon = transform.FindChild("SP_ItemBG/SP_ItemIcon").GetComponent<UISprite>();
	}
	
	public void SetData( int InLevel, ItemRes InInfo )
	{
		Utility.Game.stringBuilder.Length = 0;
		// Puts the level on its own line with the localized "LevelText" below it. For example,
		// level 5 starts the text with "5\n".
		Utility.Game.stringBuilder.AppendFormat("{0}\n", InLevel );
		Utility.Game.stringBuilder.AppendFormat( Localization.Get("LevelText") );
		LbLevel.text = Utility.Game.stringBuilder.ToString();
		
		SpItemIcon.spriteName = InInfo.ItemIconName;
		
		Utility.Game.stringBuilder.Length = 0;
		// Gold, Key and Crystal show the amount, so Amount 100 becomes "x100". That text is
		// left-pivoted at scale 0.4 with the icon at x 24. Other types show the item name,
		// centered at scale 0.3.
		switch( InInfo.ItemType )
		{
		case ItemRes.EItemType.Gold:
		case ItemRes.EItemType.Key:
		case ItemRes.EItemType.Crystal:
			Utility.Game.stringBuilder.AppendFormat("x{0}", InInfo.Amount );
			LbItemName.pivot = UIWidget.Pivot.Left;
			LbItemName.transform.localPosition = new Vector3(70f, -27f, 0f );
			SpItemIcon.transform.localPosition = new Vector3(24f, -5f, 0f );
			LbItemName.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
			LbItemName.text = Utility.Game.stringBuilder.ToString();
			break;
		default:
			LbItemName.pivot = UIWidget.Pivot.Center;
			LbItemName.transform.localPosition = new Vector3(84f, -26f, 0f );
			SpItemIcon.transform.localPosition = new Vector3(4f, -5f, 0f );
			LbItemName.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
			LbItemName.text = InInfo.ItemName;
			break;
		}
		
		// Emptied again so this reward's text does not stay in the shared builder.
		Utility.Game.stringBuilder.Length = 0;
	}
}
