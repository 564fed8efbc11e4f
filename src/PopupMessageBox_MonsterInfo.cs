/*
 * Shows a battle description with start, close and monster-info buttons. Start closes with true,
 * while close and the back key close with false. The monster-info button opens
 * PopupUI_MonsterInfoView with the WinPoint held by WebProtocol_HeroBattleEnter.
 */
using UnityEngine;

public class PopupMessageBox_MonsterInfo : Singleton_PrefabUI<PopupMessageBox_MonsterInfo>
{
	public enum EMapType
	{
		None = 0,
		
        TowerDefence = 3000,
	}
	
	private EMapType MapType;

	private UILabel LbDesc;
	
	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
	}
	
	public override void PressBackKey()
	{
		OnClose();
	}
	
	public void OpenMessageBox(string strDesc, EMapType InMapType = EMapType.None, ResultDelegate result = null)
	{
		OpenWindow(result);
		
		MapType = InMapType;
		
		LbDesc.text = strDesc;
	}
	
	public void OnClickStart()
	{
		CloseWindow(true);
	}
	
	public void OnClose()
	{
		CloseWindow(false);
	}
	
	public void OnClickMonsterInfo()
	{	
		WebProtocol_HeroBattleEnter prot = (WebProtocol_HeroBattleEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnter));
		// Nothing opens if the protocol lookup returns null.
		if (prot != null)
    	    Singleton_PrefabUI<PopupUI_MonsterInfoView>.instance.OpenWindow(Localization.Get("UITopInfoTowerDefence"), prot.WinPoint, null);        
	}
}
