// Stands in for the DrawLine2D plug-in that draws 2D lines over the screen: it keeps the lines drawn since the last Clear.
using System.Collections.Generic;
using UnityEngine;

public static class DrawLine2D64
{
	public struct Line
	{
		public Vector2 from, to;
		public Color color;
		public float width;
	}

	public static readonly List<Line> Lines = new List<Line>();

	public static void DrawLine(Vector2 from, Vector2 to, Color color, float width)
	{
		Lines.Add(new Line { from = from, to = to, color = color, width = width });
	}

	public static void Clear()
	{
		Lines.Clear();
	}
}
