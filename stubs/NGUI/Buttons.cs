// Stands in for the NGUI kit: UIButtonColor, UIButton, UIButtonMessage, UIToggle, UIPlaySound; each does its work on the OnClick message a tap sends.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	protected State mState = State.Normal;

	public virtual void SetState(State state, bool instant) { mState = state; }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	// While set (during the game's effects), no button, button message or toggle answers a tap.
	public static bool DisableAll;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mColliderEnabled = true;
	string mNormalSprite;

	public bool isEnabled
	{
		get { return enabled && mColliderEnabled; }
		set
		{
			mColliderEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	// The sprite shown in the normal state; it starts as the button's sprite.
	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null)
			{
				UISprite sprite = Sprite();
				mNormalSprite = sprite != null ? sprite.spriteName : "";
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			if (mState == State.Normal) SetSprite(value);
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		if (state == State.Normal && mNormalSprite != null) SetSprite(mNormalSprite);
	}

	public void UpdateColor(bool instant) { SetState(isEnabled ? State.Normal : State.Disabled, instant); }

	UISprite Sprite() { UISprite[] sprites = GetComponentsInChildren<UISprite>(true); return sprites.Length > 0 ? sprites[0] : null; }

	void SetSprite(string name)
	{
		UISprite sprite = Sprite();
		if (sprite != null) sprite.spriteName = name;
	}

	void OnClick()
	{
		if (current != null || DisableAll || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

// Sends functionName (with this object) to target, or to its own object when target is not set, on the chosen trigger.
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target { get; set; }
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick() { if (trigger == Trigger.OnClick) Send(); }
	void OnPress(bool isPressed) { if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

	void Send()
	{
		if (!enabled || UIButton.DisableAll || string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// A check box; toggles of the same non-zero group are radio buttons: turning one on turns the others off, and one cannot be turned off by itself.
public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> s_List = new List<UIToggle>();

	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value || (!value && group != 0)) return;
			if (value && group != 0)
				foreach (UIToggle other in s_List.ToArray())
					if (other != this && other.group == group) other.Set(false);
			Set(value);
		}
	}

	void Set(bool state)
	{
		if (mValue == state) return;
		mValue = state;
		EventDelegate.Execute(onChange);
	}

	void OnEnable() { s_List.Add(this); }
	void OnDisable() { s_List.Remove(this); }
	void OnClick() { if (enabled && !UIButton.DisableAll) value = !value; }
}

// The game names one click sound for every button; nothing plays sound here, the name is kept.
public class UIPlaySound : MonoBehaviour
{
	static string s_CommonClickSound;

	public static void SetCommonClickSound(string name) { s_CommonClickSound = name; }
}
