/*
 * Asks whether to revive after the party is wiped out. InitUI sets the cost label, wires both
 * buttons and hides the window. OpenUI shows it with a callback, and either button records the
 * choice in state, hides the window and calls the callback once.
 */
using UnityEngine;

//// 전멸했을 때 보석으로 부활할지 묻는 창
public class UIBattleReviveInAntique : MonoBehaviour
{
	public enum EReviveState
	{
		None,
		WaitPopup,
		Revive,
		Giveup
	}

	public delegate void ReviveDelegate(bool bRevive);

	public EReviveState state = EReviveState.None;
	public int ReviveCost;
	UILabel LbCost;
	ReviveDelegate Callback;

	public void InitUI(int iCost)
	{
		ReviveCost = iCost;
		LbCost = transform.FindChild("LbCost").GetComponent<UILabel>();
		LbCost.text = iCost.ToString();
		AddClick("BtnRevive", "OnClickRevive");
		AddClick("BtnGiveup", "OnClickGiveup");
		gameObject.SetActive(false);
	}

	void AddClick(string strPath, string strMethod)
	{
		GameObject obj = transform.FindChild(strPath).gameObject;
		UIButton button = obj.GetComponent<UIButton>();
		if (button == null)
		{
			button = obj.AddComponent<UIButton>();
		}
		// Adds to the button's click list, so calling InitUI twice would run each handler twice
		// per click.
		button.onClick.Add(new EventDelegate(this, strMethod));
	}

	public void OpenUI(ReviveDelegate InCallback)
	{
		Callback = InCallback;
		state = EReviveState.WaitPopup;
		gameObject.SetActive(true);
	}

	void Close(bool bRevive)
	{
		gameObject.SetActive(false);
		if (Callback != null)
		{
			ReviveDelegate cb = Callback;
			// The callback is cleared before it is invoked, so a callback that calls OpenUI again
			// keeps its new callback, and a second click calls nothing.
			Callback = null;
			cb(bRevive);
		}
	}

	public void OnClickRevive()
	{
		state = EReviveState.Revive;
		Close(true);
	}

	public void OnClickGiveup()
	{
		state = EReviveState.Giveup;
		Close(false);
	}
}
