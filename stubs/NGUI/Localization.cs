// Stands in for the NGUI kit: Localization (each key's text in the current language, from Resources/Localization.json) and UILocalize.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

// The file is {"Language": {"KEY": "text", ...}, ...}; a language it lacks reads the file's first one, and a missing key reads as the key itself.
public static class Localization
{
	static Dictionary<string, Dictionary<string, string>> mLanguages;
	static string mLanguage = "English";

	public static string language { get { return mLanguage; } set { mLanguage = value; } }

	static Dictionary<string, string> Texts()
	{
		if (mLanguages == null) Load();
		Dictionary<string, string> texts;
		if (mLanguage != null && mLanguages.TryGetValue(mLanguage, out texts)) return texts;
		foreach (Dictionary<string, string> first in mLanguages.Values) return first;
		return new Dictionary<string, string>();
	}

	static void Load()
	{
		mLanguages = new Dictionary<string, Dictionary<string, string>>();
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if (asset == null) return;
		using (JsonDocument doc = JsonDocument.Parse(asset.text))
		{
			foreach (JsonProperty lang in doc.RootElement.EnumerateObject())
			{
				Dictionary<string, string> texts = new Dictionary<string, string>();
				foreach (JsonProperty p in lang.Value.EnumerateObject()) texts[p.Name] = p.Value.GetString();
				mLanguages[lang.Name] = texts;
			}
		}
	}

	public static string Get(string key)
	{
		string text;
		return key != null && Texts().TryGetValue(key, out text) ? text : key;
	}

	public static bool Exists(string key) { return key != null && Texts().ContainsKey(key); }

	// Forgets the loaded texts: the next lookup reads the file again (after a patch).
	public static void Clear() { mLanguages = null; }
}

// Puts the text of its key on the label of its object.
public class UILocalize : MonoBehaviour
{
	string mKey;

	public string key { get { return mKey; } set { mKey = value; Apply(); } }

	void OnEnable() { Apply(); }

	void Apply()
	{
		UILabel label = NGUITools.Find<UILabel>(gameObject);
		if (label != null && !string.IsNullOrEmpty(mKey)) label.text = Localization.Get(mKey);
	}
}
