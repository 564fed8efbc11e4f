/*
 * A map monster icon that opens a monster info popup when clicked. InitUI must run before SetData,
 * because SetData uses the sprite that InitUI caches.
 */
using UnityEngine;

public class UIMapItemMonster : MonoBehaviour 
{
	private UISprite Monster;
	private	ResCreature ResMonster;
	private int Level;
	
	public void InitUI()
	{
		this.Monster = this.gameObject.GetComponent<UISprite>();
	}
	
	public void SetData( ResCreature res, int InLevel )
	{
		if( false == this.gameObject.activeSelf )
			this.gameObject.SetActive( true );
		Level = InLevel;
		ResMonster = res;
		this.Monster.spriteName = res.IconName;
	}
	
	/// <summary>
	/// Clearing ResMonster makes a later OnClick return without opening anything.
	/// </summary>
	public void OffData()
	{
		if( true == this.gameObject.activeSelf )
			this.gameObject.SetActive( false );
		this.ResMonster = null;
	}
	
	/// <summary>
	/// Opens the popup with the stored monster and level, and does nothing while no monster is set.
	/// </summary>
	void OnClick()
	{
		if (ResMonster == null)
			return;
		
		Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(ResMonster, Level);
	}
}
