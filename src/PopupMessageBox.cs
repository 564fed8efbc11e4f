/*
 * Runs a singleton popup dialog with a title, a description and Confirm and Cancel buttons. Init
 * caches the widgets with their default positions and sizes, points every child UIButtonMessage at
 * this object and hides the popup. MessageBox opens the window with a result callback and sets the
 * texts and alignment, then FitWindow grows the panels for long text and places the buttons.
 * Confirm, Cancel and the back key close the window and report true or false to the callback. A
 * queue lets several messages be shown one after another, each opened from the previous one's
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

#region PopupMessageBox

public class PopupMessageBox : Singleton_PrefabUI<PopupMessageBox>
{
	/// <summary>
	/// Defaults are captured once in Init, and FitWindow always starts from them, so repeated
	/// messages never stack growth.
	/// </summary>
	Vector3 Default_BackgroundSize = new Vector3();
	Vector3 Default_BackgroundFrameSize = new Vector3();
	Vector3 Default_ForegroundSize = new Vector3();
	string ConfirmSound;

	UISprite Background;
	UISprite BackgroundFrame;
	UISprite Foreground;

	UISprite BG_Title;
	UILabel Label_Title;
	Vector3 Default_TitleLabelPos;
	Vector3 Default_TitleBGPos;

	UILabel Desc;

	GameObject Button_Cancel;
	GameObject Button_Confirm;
	Vector3 Default_ButtonCanelPos;
	Vector3 Default_ButtonConfirmPos;

	UILabel LbButtonCancel;
	UILabel LbButtonConfirm;

	MessageBoxType Type;

	public override void Init ()
	{
		Background 			= base.transform.FindChild( "Anchor_Center/Panel/Background" ).GetComponent<UISprite>();
		BackgroundFrame 	= base.transform.FindChild( "Anchor_Center/Panel/Background_Frame" ).GetComponent<UISprite>();
		Foreground 			= base.transform.FindChild( "Anchor_Center/Panel/Foreground" ).GetComponent<UISprite>();
		Desc				= base.transform.FindChild( "Anchor_Center/Panel/Foreground/Label_Desc" ).GetComponent<UILabel>();
		BG_Title 			= base.transform.FindChild( "Anchor_Center/Panel/Background_Title" ).GetComponent<UISprite>();
		Label_Title 		= base.transform.FindChild( "Anchor_Center/Panel/Label_Title" ).GetComponent<UILabel>();
		Button_Cancel 		= base.transform.FindChild( "Anchor_Center/Panel/Button_Cancel" ).gameObject;

		LbButtonCancel 		= Button_Cancel.transform.FindChild( "LbCancel" ).GetComponent<UILabel>();

		Button_Confirm 		= base.transform.FindChild( "Anchor_Center/Panel/Button_Confirm" ).gameObject;
		LbButtonConfirm 	= Button_Confirm.transform.FindChild( "LbConfirm" ).GetComponent<UILabel>();


		Default_TitleBGPos 	                    = BG_Title.gameObject.transform.localPosition;
		Default_TitleLabelPos 	                = Label_Title.gameObject.transform.localPosition;
		Default_ButtonCanelPos = Button_Cancel.transform.localPosition;
		Default_ButtonConfirmPos = Button_Confirm.transform.localPosition;

		Default_BackgroundSize.x = Background.width;
		Default_BackgroundSize.y = Background.height;
		Default_BackgroundFrameSize.x = BackgroundFrame.width;
		Default_BackgroundFrameSize.y = BackgroundFrame.height;
		Default_ForegroundSize.x = Foreground.width;
		Default_ForegroundSize.y = Foreground.height;

		delegateFunc = null;

		// Every child UIButtonMessage is aimed at this popup, so button messages reach the methods
		// here.
		UIButtonMessage[] btns = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for(int i=0; i<btns.Length; i++)
		{
			btns[i].target = this.gameObject;
		}

		gameObject.SetActive(false);
	}

	#region

	/// <summary>
	/// 하드웨어 백 버튼 누르면 호출 됩니다.
	/// </summary>

	public override void PressBackKey()
	{
		// Cancel wins when it is visible, so a two-button box reports false; a confirm-only box
		// reports true.
		if (Button_Cancel.activeSelf)
		{
			OnClick_Cancel();
		}
		else if (Button_Confirm.activeSelf)
		{
			OnClick_Confirm();
		}
	}

	#endregion

	public void MessageBox( MessageBoxType InType, string strDesc, ResultDelegate result = null, string strTitle = null, string strConfirm = null, string strCancel = null, TextAlignment ta = TextAlignment.Center, string InConfirmSound = "Sound_Ui_lobby_button_click" )
	{
		// FitWindow runs last because it measures the description text set above.
		OpenWindow( result );

		ConfirmSound = InConfirmSound;
		Type 		= InType;
		
		Desc.text   = strDesc;

		// Any alignment other than Left or Center pivots the text to the right.
		if (ta == TextAlignment.Left)
		{
			Desc.pivot = UIWidget.Pivot.Left;
		}
		else if (ta == TextAlignment.Center)
		{
			Desc.pivot = UIWidget.Pivot.Center;
		}
		else
		{
			Desc.pivot = UIWidget.Pivot.Right;
		}
		
		// Only null, not an empty string, selects the localized default text for the title and the
		// buttons.
		if( strTitle != null )
		{
			Label_Title.text       = strTitle;
		}
		else
		{
			Label_Title.text       = Localization.Get("NoticeWinTitle");
		}
			
		if( strConfirm != null )
		{
			LbButtonConfirm.text   = strConfirm;
		}
		else
		{
			LbButtonConfirm.text   = Localization.Get("Confirm");
		}
			
		if( strCancel != null )
		{
			LbButtonCancel.text = strCancel;
		}
		else
		{
			LbButtonCancel.text = Localization.Get("Cancel");
		}

		FitWindow();
	}
	
	private void FitWindow()
	{
		// The needed height is the printed text height times the label's scale, plus a 12-unit
		// margin. For example, with a default height of 100 and text 150 tall, desired is 162 and
		// the difference is 162-100+12 = 74, so each panel grows by 74.
		float desiredHeight 		= (Desc.printedSize.y * Desc.gameObject.transform.localScale.y) + 12;
		float differentHeight 		= 0f;

		//margine add and renew
		if( desiredHeight > Default_ForegroundSize.y )
		{
			differentHeight = desiredHeight - Default_ForegroundSize.y + 12;
		}
				
		Foreground.height 			= Mathf.CeilToInt( Default_ForegroundSize.y + differentHeight );
		Background.height	       	= Mathf.CeilToInt( Default_BackgroundSize.y + differentHeight );
		BackgroundFrame.height		= Mathf.CeilToInt( Default_BackgroundFrameSize.y + differentHeight );

		Vector3 ButtonCanelPos      = Default_ButtonCanelPos;
		Vector3 ButtonConfirmPos    = Default_ButtonConfirmPos;

		// Type values other than these three leave button visibility as it was.
		switch( Type )
		{
		case MessageBoxType.MBT_Both:   ActiveButton( true, true ); break;
		// A lone visible button is centered by zeroing its x position.
		case MessageBoxType.MBT_Cancel: ButtonCanelPos.x = 0;       ActiveButton( true, false ); break;
		case MessageBoxType.MBT_Confirm:ButtonConfirmPos.x = 0;     ActiveButton( false, true ); break;
		}

		// Buttons move down and the title moves up by half the growth, for example 37 units each
		// when the growth is 74.
		ButtonCanelPos.y			-= differentHeight * 0.5f;
		ButtonConfirmPos.y			-= differentHeight * 0.5f;
		Button_Cancel.transform.localPosition 	= ButtonCanelPos;
		Button_Confirm.transform.localPosition	= ButtonConfirmPos;
		
		Vector3 titleBGPos          = Default_TitleBGPos;
		Vector3 titleLabelPos       = Default_TitleLabelPos;

		titleBGPos.y                += differentHeight * 0.5f;
		titleLabelPos.y             += differentHeight * 0.5f;
		BG_Title.gameObject.transform.localPosition 	= titleBGPos;
		Label_Title.gameObject.transform.localPosition 	= titleLabelPos;
	}

	private void ActiveButton( bool bCancel, bool bConfirm )
	{
		// SetActive is called only when the state actually changes.
		if( Button_Cancel.activeSelf != bCancel ) 
		{
			Button_Cancel.SetActive( bCancel );
		}
		if( Button_Confirm.activeSelf != bConfirm )
		{
			Button_Confirm.SetActive( bConfirm );
		}
	}

	public void OnClick_Confirm()
	{
		Singleton<SoundManager>.instance.Active(null, ConfirmSound);
		CloseWindow(true);
	}

	public override void CloseWindow( bool bConfirm = true )
	{
		// The window is hidden before the callback runs, so a callback that opens another box, as
		// the queue does, is not hidden afterwards.
		base.gameObject.SetActive(false);
		
		if(null != delegateFunc)
		{
			delegateFunc( bConfirm );
		}
	}

	public void OnClick_Cancel()
	{
		CloseWindow(false);
	}

	public void SetConfirmName( string Confirm )
	{
		LbButtonConfirm.text = Confirm;
	}

	public void SetCancelName( string Cancel )
	{
		LbButtonCancel.text = Cancel;
	}

	public void SetTitleName( string Title )
	{
		Label_Title.text = Title;
	}

	#region 연속된 MessageBox.

	/// <summary>
	/// Queued messages appear only once OpenMessageBox is called, and they take the default title,
	/// buttons and sound.
	/// </summary>
	public void AddMessageBox(MessageBoxType InType, string InDesc)
	{
		messageItemQueue.Enqueue(new MessageItem(InType, InDesc));
	}

	/// <summary>
	/// Each box chains to the next through CallbackOpenMessageBox whichever button is pressed,
	/// until the queue is empty.
	/// </summary>
	public void OpenMessageBox()
	{
		if (messageItemQueue.Count > 0)
		{
			MessageItem message = messageItemQueue.Dequeue();
			if (message != null)
			{
				MessageBox(message.msgBoxType, message.strDesc, CallbackOpenMessageBox);
			}
		}
	}
	
	void CallbackOpenMessageBox(bool bResult)
	{
		OpenMessageBox();
	}

	Queue<MessageItem> messageItemQueue = new Queue<MessageItem>();
	/// <summary>
	/// Holds one queued box's type and text in its public fields.
	/// </summary>
	private class MessageItem
	{
		MessageBoxType InType;
		string InDesc;

		public string strDesc;
		public MessageBoxType msgBoxType;

		public MessageItem(MessageBoxType msgType, string desc)
		{
			msgBoxType = msgType;
			strDesc = desc;
		}
	}

	#endregion
}
#endregion
