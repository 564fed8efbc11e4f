/*
 * Shows one reward slot. Init finds the child widgets by name and must run before any SetTake
 * method, because each of them goes through Set to fill those widgets.
 */
using UnityEngine;

// 보상 목록의 한 칸 : 아이콘, 이름, 개수
public class RewardItems : MonoBehaviour
{
	GameObject ParentUI;
	UISprite SpIcon;
	UILabel LbName;
	UILabel LbCount;
	GameObject SpMessage;

	public void Init(GameObject InParentUI)
	{
		ParentUI = InParentUI;
		SpIcon = transform.FindChild("SpIcon").GetComponent<UISprite>();
		LbName = transform.FindChild("LbName").GetComponent<UILabel>();
		LbCount = transform.FindChild("LbCount").GetComponent<UILabel>();
		SpMessage = transform.FindChild("SpMessage").gameObject;
	}

	void Set(string icon, string name, int count, bool bToMsgBox)
	{
		SpIcon.spriteName = icon;
		LbName.text = name;
		// A count of 1 or less shows nothing; 3 shows "x3".
		LbCount.text = count > 1 ? "x" + count : string.Empty;
		SpMessage.SetActive(bToMsgBox);
		// The object is renamed after the parent and the reward name.
		gameObject.name = ParentUI != null ? ParentUI.name + "_" + name : name;
	}

	public void SetTakeHero(ResCreature res, bool bToMsgBox)
	{
		Set(res.IconName, res.GetHeroName(), 1, bToMsgBox);
	}

	public void SetTakeItem(ItemRes res, bool bToMsgBox)
	{
		Set(res.ItemIconName, res.ItemName, res.Amount, bToMsgBox);
	}

	public void SetTakeETC(string icon, int count, bool bToMsgBox)
	{
		// The icon string also serves as the localization key for the name.
		Set(icon, Localization.Get(icon), count, bToMsgBox);
	}
}
