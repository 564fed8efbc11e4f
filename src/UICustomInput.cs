/*
 * Text field driven by CustomKeyboard. A click opens the keyboard, and while the field is
 * selected, each frame copies the keyboard's committed text into CommitValue and shows the
 * committed plus composing text on the label. When the keyboard reports done, the label returns to
 * its starting text and the onSubmit delegates run. A cancel only restores the label.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class UICustomInput : MonoBehaviour
{
	string DefualtText;
	bool bSelected = false;
	public int characterLimit;
	public string CommitValue;
	string VisibleValue;
	//// event.
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	
	public UILabel label;
	
	StringBuilder sb = new StringBuilder();
	
	public string visibleValue
	{
		get { return VisibleValue; }
		// Only a changed value redraws the label.
		set { if (VisibleValue != value) { VisibleValue = value; UpdateLabel(); } }
	}
	public void Awake()
	{
		// Captures the label's initial text, which is restored after submit or cancel; label must
		// be assigned before Awake.
		DefualtText = label.text;
		
		CustomKeyboard.Init();
	}
	
	public void UpdateLabel()
	{
		if( label != null) label.text = VisibleValue;
	}
	
	void OnClick()
	{
		// A click while the keyboard is already showing does nothing.
		if(CustomKeyboard.IsVisible == true)
			return;
		
		CustomKeyboard.Open();
		bSelected = true;
	}
	
	void Update()
	{
		if(bSelected == true)
		{
			sb.Append(CustomKeyboard.Text);
			CommitValue = sb.ToString();
			sb.Append(CustomKeyboard.ComposingText);
			visibleValue = sb.ToString();
			sb.Length = 0;
			
			bool done = CustomKeyboard.IsDone;
			if(done == true) Submit();
			else if(CustomKeyboard.IsCanceled == true)
			{
				visibleValue = DefualtText;
				bSelected = false;
			}
		}
	}
	
	public void Submit()
	{
		// CommitValue is not cleared, so onSubmit handlers can still read the entered text.
		visibleValue = DefualtText;
		bSelected = false;
        
		EventDelegate.Execute(onSubmit);
	}
}
