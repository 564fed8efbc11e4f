// Stands in for the NGUI kit: UIPanel (clip region), UIDrawCall.Clipping, UIScrollView, UIGrid, UITable, UICenterOnChild, UICenterOnClick; positions are kept and laid out, nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UIDrawCall
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}

// The clip region is (centre x, centre y, width, height) in the panel's space, moved by clipOffset when its scroll view scrolls; an unclipped panel sees the screen.
public class UIPanel : UIRect
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 clipRange;
	public Vector2 clipSoftness = new Vector2(4f, 4f);
	public Vector2 clipOffset;

	public Vector4 finalClipRegion
	{
		get
		{
			if (clipping == UIDrawCall.Clipping.None) return new Vector4(clipOffset.x, clipOffset.y, Screen.width, Screen.height);
			return new Vector4(clipRange.x + clipOffset.x, clipRange.y + clipOffset.y, clipRange.z, clipRange.w);
		}
	}

	// Bottom-left, top-left, top-right, bottom-right of the clip region in world space.
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 c = finalClipRegion;
			float x0 = c.x - c.z * 0.5f, y0 = c.y - c.w * 0.5f, x1 = x0 + c.z, y1 = y0 + c.w;
			return new[] { transform.TransformPoint(new Vector3(x0, y0, 0f)), transform.TransformPoint(new Vector3(x0, y1, 0f)), transform.TransformPoint(new Vector3(x1, y1, 0f)), transform.TransformPoint(new Vector3(x1, y0, 0f)) };
		}
	}
}

// Scrolls by moving its own object and shifting its panel's clip region the other way, so the content stays put in the view's space.
public class UIScrollView : MonoBehaviour
{
	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.Find<UIPanel>(gameObject) ?? gameObject.AddComponent<UIPanel>();
			return mPanel;
		}
	}

	public Bounds bounds { get { return NGUITools.RelativeBounds(transform, transform); } }

	public void ResetPosition() { SetDragAmount(0f, 0f, false); }

	// 0..1 along each axis where the content is larger than the view: 0 shows its left / top edge, 1 its right / bottom edge.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		Vector3 move = Vector3.zero;
		if (b.size.x > clip.z) move.x = clip.x - Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		if (b.size.y > clip.w) move.y = clip.y - Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		MoveRelative(move);
	}

	// Moves are instant here, so there is no spring in flight to stop.
	public void DisableSpring() { }

	// Brings the content back so that it fills the view (or, when smaller, lies inside it); true if it moved.
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector4 c = panel.finalClipRegion;
		Vector3 move = new Vector3(Constrain(b.min.x, b.max.x, c.x - c.z * 0.5f, c.x + c.z * 0.5f), Constrain(b.min.y, b.max.y, c.y - c.w * 0.5f, c.y + c.w * 0.5f), 0f);
		if (move.sqrMagnitude < 0.0001f) return false;
		MoveRelative(move);
		return true;
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		float over = (max - min) - (areaMax - areaMin);
		if (over > 0f)
		{
			areaMin -= over;
			areaMax += over;
		}
		return min < areaMin ? areaMin - min : max > areaMax ? areaMax - max : 0f;
	}

	internal void MoveRelative(Vector3 move)
	{
		transform.localPosition += move;
		panel.clipOffset = new Vector2(panel.clipOffset.x - move.x, panel.clipOffset.y - move.y);
	}
}

// Lays its active children out in cells, down a column (maxPerLine cells a column, 0 for one column), sorted by name when sorted.
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;
	public bool sorted = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> list = NGUITools.ChildList(transform, sorted);
		for (int i = 0; i < list.Count; ++i)
		{
			int row = maxPerLine > 0 ? i % maxPerLine : i, column = maxPerLine > 0 ? i / maxPerLine : 0;
			Vector3 p = list[i].localPosition;
			list[i].localPosition = new Vector3(column * cellWidth, -row * cellHeight, p.z);
		}
	}
}

// Lays its active children out by their widgets' sizes: left to right, columns a row (0 for one row), rows downwards; sorted by name when sorted.
public class UITable : MonoBehaviour
{
	public int columns;
	public bool sorted = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public List<Transform> GetChildList() { return NGUITools.ChildList(transform, sorted); }

	public void Reposition()
	{
		float x = 0f, y = 0f, rowHeight = 0f;
		int column = 0;
		foreach (Transform t in GetChildList())
		{
			Bounds b = NGUITools.RelativeBounds(t, t);
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(x - b.min.x, y - b.max.y, p.z);
			x += b.size.x;
			rowHeight = Mathf.Max(rowHeight, b.size.y);
			if (columns > 0 && ++column >= columns)
			{
				column = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}
}

// Scrolls the scroll view above it so that a child sits at the centre of the view, and reports it.
public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject { get; private set; }
	public Action onFinished;

	public void CenterOn(Transform target)
	{
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view == null || target == null) return;
		Center(view, target);
		centeredObject = target.gameObject;
		if (onFinished != null) onFinished();
	}

	internal static void Center(UIScrollView view, Transform target)
	{
		Vector3[] corners = view.panel.worldCorners;
		Transform pt = view.panel.cachedTransform;
		Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint((corners[0] + corners[2]) * 0.5f);
		view.MoveRelative(new Vector3(-offset.x, -offset.y, 0f));
	}
}

// Centres its own object: through the UICenterOnChild above it, or straight in the scroll view.
public class UICenterOnClick : MonoBehaviour
{
	public void OnCenterPos()
	{
		UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		if (center != null)
		{
			center.CenterOn(transform);
			return;
		}
		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view != null) UICenterOnChild.Center(view, transform);
	}

	void OnClick() { OnCenterPos(); }
}
