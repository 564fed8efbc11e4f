// Stands in for the NGUI kit: widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, atlas and font data, NGUIText, UIRoot, UIAnchor); they keep what is set, nothing renders.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }
	public virtual float alpha { get; set; } = 1f;
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color { get; set; } = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100;
	public int height = 100;
	public int depth;

	public override float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

	protected virtual void OnEnable() { }
	protected virtual void OnDisable() { }

	// The widget's rectangle in its own space: size placed by the pivot.
	internal Vector3[] localCorners
	{
		get
		{
			float x0 = -(int)pivot % 3 * 0.5f * width, y0 = -(1f - (int)pivot / 3 * 0.5f) * height;
			return new[] { new Vector3(x0, y0, 0f), new Vector3(x0 + width, y0 + height, 0f) };
		}
	}
}

public class UILabel : UIWidget
{
	string mText = "";
	UIFont mFont;
	public int fontSize = 16;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public UIFont font { get { return mFont ?? (mFont = new UIFont()); } set { mFont = value; } }
	public Vector2 printedSize { get { UpdateNGUIText(); return NGUIText.CalculatePrintedSize(mText); } }

	public void UpdateNGUIText() { NGUIText.fontSize = fontSize; }
}

public class UIFont
{
	public BMFont bmFont = new BMFont();
}

public class BMFont
{
	public int charSize = 16;
}

// Text measuring for the label last prepared with UILabel.UpdateNGUIText: half the font size a character, the font size a line; colour codes take no room.
public static class NGUIText
{
	public static int fontSize = 16;

	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "").Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
		return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
	}
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public UIAtlas atlas = new UIAtlas();
	public float fillAmount = 1f;
	public bool fillCenter = true;
}

public class UIAtlas
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name) { return spriteList.Find(s => s.name == name); }
}

public class UISpriteData
{
	public string name;
}

// Flip-book on a sprite: shows in turn the atlas sprites whose names start with namePrefix, 30 a second.
public class UISpriteAnimator : MonoBehaviour
{
	public string namePrefix = "";
	float mTime;

	void Update()
	{
		UISprite sprite = NGUITools.Find<UISprite>(gameObject);
		if (sprite == null) return;
		List<UISpriteData> frames = sprite.atlas.spriteList.FindAll(s => s.name.StartsWith(namePrefix));
		if (frames.Count == 0) return;
		mTime += Time.deltaTime;
		sprite.spriteName = frames[(int)(mTime * 30f) % frames.Count].name;
	}
}

public class UITexture : UIWidget
{
	Texture mTexture;

	public virtual Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera { get; set; }
}
