/*
 * Sends the back key to the topmost open popup, the result popup first and then the enchant box,
 * and otherwise returns to the lobby.
 */
using UnityEngine;

public partial class AntiqueModeUI : MonoBehaviour 
{
	#region Key Input
	public void PressBackKey()
	{
		if (SkillOpenUI.activeSelf)
		{
			OnConfirmSkillOpen();
		}
		else if (PnSkillEnchantBox.activeSelf)
		{
			OnCloseSkillPopup();
		}
		else 
		{
			MainCtrl.SendMessage("ReturnLobby");
		}
	}
	#endregion
}
