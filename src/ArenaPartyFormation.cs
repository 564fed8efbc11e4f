/*
 * Formation picker window. Init binds the six children Formation0 to Formation5 to indexes 0 to 5.
 * Picking one stores that index on the account and highlights only that cell.
 */
using UnityEngine;

// 투기장 진형 선택 창
public class ArenaPartyFormation : Singleton_PrefabUI<ArenaPartyFormation>
{
	UIArenaPartyForm[] Forms;

	public override void Init()
	{
		Transform table = transform.FindChild("Anchor_Center/FormationTables");
		Forms = new UIArenaPartyForm[6];
		for (int i = 0; i < Forms.Length; ++i)
		{
			Forms[i] = table.FindChild("Formation" + i).GetComponent<UIArenaPartyForm>();
			Forms[i].InitUI(gameObject);
			Forms[i].SetData(i);
		}
	}

	// 창을 연 화면 아래에 붙인다
	public void SetParentUI(GameObject InParentUI)
	{
		// Position is zeroed and scale reset after reparenting so the window sits centred and
		// unscaled under the new parent.
		transform.parent = InParentUI.transform;
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	// 진형 칸을 누르면 UIArenaPartyForm 이 SendMessage 로 부른다
	public void SelectFormation(int Index)
	{
		Singleton<AccountInfo>.instance.Account.ArenaPartyFormation = Index;
		for (int i = 0; i < Forms.Length; ++i)
			Forms[i].SetSelect(i == Index);
	}

	public override void PressBackKey()
	{
		CloseWindow(false);
	}
}
