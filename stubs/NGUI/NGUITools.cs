// Stands in for the NGUI kit: NGUITools (layers, destroy, widget colliders) and the lookups and bounds the other stand-ins share.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static void DestroyImmediate(UnityEngine.Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		UnityEngine.Object.DestroyImmediate(obj);
	}

	// Fits the object's box collider to the widgets under it.
	public static void UpdateWidgetCollider(GameObject go)
	{
		if (go == null) return;
		Bounds b = RelativeBounds(go.transform, go.transform);
		foreach (BoxCollider box in go.GetComponents<BoxCollider>())
		{
			box.center = b.center;
			box.size = new Vector3(b.size.x, b.size.y, 0f);
		}
		foreach (BoxCollider2D box in go.GetComponents<BoxCollider2D>())
		{
			box.center = b.center;
			box.size = b.size;
		}
	}

	// A component already on the object (no stand-in component is made for the lookup).
	internal static T Find<T>(GameObject go) where T : Component
	{
		T[] found = go.GetComponents<T>();
		return found.Length > 0 ? found[0] : null;
	}

	internal static T FindInParents<T>(GameObject go) where T : Component { return go.GetComponentInParent<T>(); }

	internal static List<Transform> ChildList(Transform parent, bool sorted)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
			if (parent.GetChild(i).gameObject.activeSelf) list.Add(parent.GetChild(i));
		return sorted ? list.OrderBy(t => t.name, StringComparer.Ordinal).ToList() : list;
	}

	// Bounds of the active widgets under content, in relativeTo's space (empty at the origin when there are none).
	internal static Bounds RelativeBounds(Transform relativeTo, Transform content)
	{
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Vector3[] c = w.localCorners;
			foreach (Vector3 corner in new[] { c[0], new Vector3(c[0].x, c[1].y, 0f), c[1], new Vector3(c[1].x, c[0].y, 0f) })
			{
				Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(corner));
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
		}
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (min.x <= max.x) b.SetMinMax(min, max);
		return b;
	}
}
