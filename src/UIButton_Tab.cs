/*
 * Runs a row of child buttons as tabs. Awake gathers the children and wires them to
 * OnClickTabButton. A click on an unselected tab marks it with its "Selected" child and calls a
 * receiver method found by reflection among the components of the ancestors. The receiver must
 * take two ints and return void, and it gets the new index and the previous one. FindReceiver runs
 * from Init, or on the first ForceClickTab when no method is known yet.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIButton_Tab : MonoBehaviour
{
	public MonoBehaviour EventReceiver;
	public string FunctionName;
	public GameObject[] Buttons = new GameObject[0];
	/// <summary>
	/// -1 means no tab is selected yet; ForceClickTab then reports the new index as the old one
	/// too.
	/// </summary>
	public int SelectedTabIndex = -1;

	private MethodInfo Method;

	void Awake()
	{
		GatherButtons();
	}

	public void Init(int InIndex, bool bNotify = false)
	{
		GatherButtons();
		FindReceiver();
		if (bNotify)
			ForceClickTab(InIndex);
		else
			ResetTab(InIndex);
	}

	// The tabs are its children, in order, each numbered by its place and wired once to OnClickTabButton, whether or not its screen calls Init.
	private void GatherButtons()
	{
		// A non-empty array, whether from an earlier call or set beforehand, skips the whole step,
		// so calls from both Awake and Init never wire a child twice. Each child must carry a
		// UIButton.
		if (Buttons.Length > 0)
			return;
		Buttons = new GameObject[transform.childCount];
		for (int i = 0; i < Buttons.Length; ++i)
		{
			Buttons[i] = transform.GetChild(i).gameObject;
			UIButtonTabIndex tab = Buttons[i].GetComponent<UIButtonTabIndex>() ?? Buttons[i].AddComponent<UIButtonTabIndex>();
			tab.TabIndex = i;
			Buttons[i].GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnClickTabButton"));
		}
	}

	private void FindReceiver()
	{
		int best = -1;
		// The walk starts at the parent and climbs, stopping after the first ancestor level that
		// yields a method; once Method is set, later calls do nothing.
		for (Transform tr = transform.parent; tr != null && Method == null; tr = tr.parent)
		{
			foreach (MonoBehaviour mb in tr.GetComponents<MonoBehaviour>())
			{
				// A preset EventReceiver limits the search to that one component.
				if (EventReceiver != null && mb != EventReceiver)
					continue;
				foreach (MethodInfo mi in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ParameterInfo[] ps = mi.GetParameters();
					if (ps.Length != 2 || ps[0].ParameterType != typeof(int) || ps[1].ParameterType != typeof(int) || mi.ReturnType != typeof(void))
						continue;
					// An exact FunctionName match scores 100, plus one for each capitalized word
					// of this object's name, other than Tab or Tabs, that appears in the method
					// name: for an object "TabHeroSkill", a method "OnHeroSkillChanged" scores 2.
					// Only a strictly higher score replaces the pick, so ties keep the first
					// found, and because best starts at -1 a score of zero can still win.
					int score = mi.Name == FunctionName ? 100 : 0;
					foreach (Match m in Regex.Matches(gameObject.name, "[A-Z][a-z]+"))
						if (m.Value != "Tab" && m.Value != "Tabs" && mi.Name.Contains(m.Value))
							++score;
					if (score > best)
					{
						best = score;
						Method = mi;
						EventReceiver = mb;
					}
				}
			}
		}
	}

	private void SetSelected(int Index)
	{
		SelectedTabIndex = Index;
		for (int i = 0; i < Buttons.Length; ++i)
		{
			Transform sel = Buttons[i].transform.FindChild("Selected");
			if (sel != null)
				sel.gameObject.SetActive(i == Index);
		}
	}

	public void ResetTab(int Index)
	{
		SetSelected(Index);
	}

	public void ForceClickTab(int Index)
	{
		// With nothing selected yet, old equals the new index: a first call with 2 sends (2, 2),
		// and a later click on 0 sends (0, 2).
		int old = SelectedTabIndex < 0 ? Index : SelectedTabIndex;
		SetSelected(Index);
		if (Method == null)
			FindReceiver();
		// DoNotWrapExceptions lets an exception thrown by the receiver surface as itself rather
		// than wrapped in a TargetInvocationException.
		if (Method != null)
			Method.Invoke(EventReceiver, BindingFlags.DoNotWrapExceptions, null, new object[] { Index, old }, null);
	}

	public void OnClickTabButton()
	{
		// UIButton.current is the button being clicked, and its UIButtonTabIndex comes from
		// GatherButtons.
		int idx = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
		// Clicking the tab that is already selected does nothing.
		if (idx != SelectedTabIndex)
			ForceClickTab(idx);
	}

	public void ActiveTab(int Index, bool bActive)
	{
		// Indexes past the end are ignored.
		if (Index < Buttons.Length)
			Buttons[Index].SetActive(bActive);
	}

	public void BlockTab(int Index, bool bEnable)
	{
		if (Index < Buttons.Length)
			Buttons[Index].GetComponent<UIButton>().isEnabled = bEnable;
	}
}
