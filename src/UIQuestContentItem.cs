/*
 * One selectable row in a quest content list: it holds an index and description, toggles its
 * SP_Select highlight, and on click messages target.
 */
using UnityEngine;

public class UIQuestContentItem : MonoBehaviour
{
	public int ContentIndex;
	public GameObject target;
	public string FunctionName;

	public void InitUI()
	{
		SelectItem(false);
	}

	public void SetData(int Index, string Desc)
	{
		ContentIndex = Index;
		transform.FindChild("LB_Desc").GetComponent<UILabel>().text = Desc;
	}

	public void SelectItem(bool bSelect)
	{
		transform.FindChild("SP_Select").gameObject.SetActive(bSelect);
	}

	void OnClick()
	{
		// SendMessage calls FunctionName on target, passing this row's GameObject so the receiver
		// can read ContentIndex.
		if (target != null && FunctionName != null)
			target.SendMessage(FunctionName, gameObject);
	}
}
