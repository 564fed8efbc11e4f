// Stands in for the NGUI kit: UIInput, UISlider, UIPopupList, UITextList; they keep the value set and call back on change and submit.
using System.Collections.Generic;
using UnityEngine;

// A text field: typing sets value (firing onChange), Submit fires onSubmit; its label shows the value, or the default text while empty.
public class UIInput : MonoBehaviour
{
	public int characterLimit;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue = "";
	string mDefaultText;
	bool mSelected;
	UILabel mLabel;

	public UILabel label
	{
		get
		{
			if (mLabel == null)
			{
				UILabel[] labels = GetComponentsInChildren<UILabel>(true);
				mLabel = labels.Length > 0 ? labels[0] : gameObject.AddComponent<UILabel>();
			}
			return mLabel;
		}
		set { mLabel = value; }
	}

	public string defaultText
	{
		get { InitDefault(); return mDefaultText; }
		set { mDefaultText = value ?? ""; UpdateLabel(); }
	}

	public bool isSelected
	{
		get { return mSelected; }
		set { mSelected = value; UpdateLabel(); }
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) return;
			InitDefault();
			mValue = v;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	public void Submit() { EventDelegate.Execute(onSubmit); }

	void InitDefault() { if (mDefaultText == null) mDefaultText = label.text; }

	void UpdateLabel()
	{
		InitDefault();
		label.text = mValue.Length > 0 ? mValue : mSelected ? "" : mDefaultText;
	}
}

// NGUI's chat field script (the chat prefab's field carries it): on submit it hands the typed line to its text list and empties the field.
public class ChatInput : MonoBehaviour
{
	public UITextList textList;
	UIInput mInput;

	// The field's submit calls OnSubmit (set in the Inspector).
	void Start()
	{
		mInput = GetComponent<UIInput>();
		mInput.onSubmit.Add(new EventDelegate(this, "OnSubmit"));
	}

	public void OnSubmit()
	{
		string text = mInput.value.Trim();
		if (textList == null || text.Length == 0) return;
		textList.Add(text);
		mInput.value = "";
		mInput.isSelected = false;
	}
}

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
	public float sliderValue { get { return mValue; } set { this.value = value; } }
}

// A pop-up list: setting value (a choice, or the code's own) fires onChange, even when the item is the one shown, as NGUI's does.
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mSelected;

	public string value
	{
		get { return mSelected; }
		set
		{
			mSelected = value;
			if (mSelected != null) EventDelegate.Execute(onChange);
		}
	}

	public void AddItem(string text) { items.Add(text); }
	public void Clear() { items.Clear(); }
}

// A chat-style list: the last paragraphHistory paragraphs, one a line, on its label.
public class UITextList : MonoBehaviour
{
	public int paragraphHistory = 100;
	protected List<string> mParagraphs = new List<string>();
	UILabel mLabel;

	public UILabel textLabel
	{
		get
		{
			if (mLabel == null)
			{
				UILabel[] labels = GetComponentsInChildren<UILabel>(true);
				mLabel = labels.Length > 0 ? labels[0] : gameObject.AddComponent<UILabel>();
			}
			return mLabel;
		}
		set { mLabel = value; }
	}

	public virtual void Add(string text) { Add(text, true); }

	protected void Add(string text, bool updateVisible)
	{
		mParagraphs.Add(text ?? "");
		while (mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
		if (updateVisible) textLabel.text = string.Join("\n", mParagraphs);
	}

	public void Clear()
	{
		mParagraphs.Clear();
		textLabel.text = "";
	}
}
