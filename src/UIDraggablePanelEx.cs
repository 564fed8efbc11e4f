/*
 * Scroll list that keeps a pool of cells cloned from ItemPrefab: Refresh only grows the pool,
 * cells past the shown count are hidden rather than destroyed, and NotifyChangeIndex refills a
 * cell whenever it is shown at a position. ItemPrefab must be set, in the inspector or through
 * Init, before a Refresh has to grow the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDraggablePanelEx : UIScrollView
{
	public delegate void deleNotifyChangeIndex(UIListItem item, int index);
	public delegate void deleNotifyCreateItem(UIListItem item);
	public delegate void deleNotifyDragFinished();

	public GameObject ItemPrefab;
	public deleNotifyDragFinished onDragFinished;

	private List<UIListItem> Items = new List<UIListItem>();
	private deleNotifyChangeIndex NotifyChangeIndex;
	private deleNotifyCreateItem NotifyCreateItem;
	private int ItemCount;

	public GameObject cachedGameObject { get { return gameObject; } }

	/// <summary>
	/// Cells go under the first child whose name contains Grid, or under the panel itself when none
	/// does.
	/// </summary>
	private Transform GetGrid()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			if (transform.GetChild(i).name.Contains("Grid"))
				return transform.GetChild(i);
		}
		return transform;
	}

	public void Init(int Count, deleNotifyChangeIndex InChangeIndex, deleNotifyCreateItem InCreateItem, GameObject InPrefab = null)
	{
		NotifyChangeIndex = InChangeIndex;
		NotifyCreateItem = InCreateItem;
		if (InPrefab != null)
			ItemPrefab = InPrefab;
		Refresh(Count);
		ResetPosition();
	}

	public void Refresh(int Count)
	{
		ItemCount = Count;
		Transform grid = GetGrid();
		// Refresh(5) on a pool of 3 clones two cells; a later Refresh(2) clones none, and
		// RefreshAll hides cells 2 to 4.
		while (Items.Count < Count)
		{
			// A clone copies the prefab's active flag, so it starts inactive; the prefab itself
			// stays inactive afterwards.
			ItemPrefab.SetActive(false);
			GameObject obj = Object.Instantiate(ItemPrefab) as GameObject;
			// The new cell is shown at the root (as a new object is in Unity), so it and what its creator puts on it wake
			// before it joins a grid that may be hidden, and it can be filled there.
			obj.SetActive(true);
			UIListItem item = new UIListItem();
			item.Target = obj;
			item.nIndex = Items.Count;
			(obj.GetComponent<UIScrollListItem>() ?? obj.AddComponent<UIScrollListItem>()).ListItem = item;
			Items.Add(item);
			if (NotifyCreateItem != null)
				NotifyCreateItem(item);
			obj.transform.parent = grid;
			obj.transform.localScale = Vector3.one;
		}
		RefreshAll();
		UIGrid uiGrid = grid.GetComponent<UIGrid>();
		if (uiGrid != null)
			uiGrid.Reposition();
	}

	public void RefreshAll()
	{
		for (int i = 0; i < Items.Count; ++i)
			RefreshItem(i);
	}

	public void RefreshItem(int index)
	{
		if (index < 0 || index >= Items.Count)
			return;
		UIListItem item = Items[index];
		item.nIndex = index;
		item.Target.SetActive(index < ItemCount);
		if (index < ItemCount && NotifyChangeIndex != null)
			NotifyChangeIndex(item, index);
	}

	public void RemoveItem(int index)
	{
		if (index < 0 || index >= ItemCount)
			return;
		// 지운 줄의 오브젝트는 맨 뒤로 가서 꺼진다 (남은 줄은 제 오브젝트에 그대로 있다).
		UIListItem removed = Items[index];
		Items.RemoveAt(index);
		// With five shown cells a to e, RemoveItem(1) gives a c d e b: c, d and e are renumbered 1
		// to 3 and refilled, while b becomes index 4 and is hidden.
		Items.Add(removed);
		--ItemCount;
		for (int i = index; i < Items.Count; ++i)
			RefreshItem(i);
		removed.Target.transform.SetAsLastSibling();
		UIGrid uiGrid = GetGrid().GetComponent<UIGrid>();
		if (uiGrid != null)
			uiGrid.Reposition();
	}

	public void RemoveAllItem()
	{
		// Unlike Refresh and RemoveItem, this destroys every cell, so the next Refresh clones them
		// anew.
		for (int i = 0; i < Items.Count; ++i)
			Object.Destroy(Items[i].Target);
		Items.Clear();
		ItemCount = 0;
	}
}
