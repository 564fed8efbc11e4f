/*
 * One floor row of the tower list. It shows the floor through the localized "LayerCount" format,
 * plus a lock, a cleared mark and an optional title holding the player's floor. The floor itself
 * is kept in CurrentLayer.
 */
using UnityEngine;

public class UITowerLayerItemSCMode : MonoBehaviour
{
	public int CurrentLayer;

	private PopupUI_SCModeTower ParentUI;
	private MainLobbyController MainCtrl;

	public void InitUI(PopupUI_SCModeTower InParent, MainLobbyController InMainCtrl)
	{
		ParentUI = InParent;
		MainCtrl = InMainCtrl;
	}

	public void SetEmptyData()
	{
		// 0 marks an empty row; SP_Clear is left as it was.
		CurrentLayer = 0;
		transform.FindChild("LB_Layer").GetComponent<UILabel>().text = string.Empty;
		transform.FindChild("SP_Lock").gameObject.SetActive(false);
		transform.FindChild("LB_HeroTitle").gameObject.SetActive(false);
	}

	public void SetData(bool bLock, int MyLevel, int Layer, ResSCModeInfo.ESCModeType eModeType)
	{
		CurrentLayer = Layer;
		transform.FindChild("LB_Layer").GetComponent<UILabel>().text = Layer > 0 ? string.Format(Localization.Get("LayerCount"), Layer) : string.Empty;
		transform.FindChild("SP_Lock").gameObject.SetActive(bLock);
		// With MyLevel at 5, floors 1 to 5 show as cleared; floor 0 never does.
		transform.FindChild("SP_Clear").gameObject.SetActive(Layer > 0 && Layer <= MyLevel);
		transform.FindChild("LB_HeroTitle").gameObject.SetActive(false);
	}

	public void SetHeroTitle(int MyLevel, bool bShow)
	{
		UILabel label = transform.FindChild("LB_HeroTitle").GetComponent<UILabel>();
		label.gameObject.SetActive(bShow);
		// The title text always uses MyLevel, whether the title is shown or hidden.
		label.text = string.Format(Localization.Get("LayerCount"), MyLevel);
	}
}
