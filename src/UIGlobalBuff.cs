/*
 * Shows one global buff as an icon and keeps it in step with the server clock. InitUI must run
 * first: it caches the child widgets and hides the object. SetData binds a GlobalBuff once,
 * choosing a count, timer or expiry-date mode from consumeType. UpdateCool then reveals the icon
 * or expires it through EndCoolTime, which clears the buff and bActive so the slot can take new
 * data. OnClick either opens the megaphone input, whose server ack spends one use, or asks the
 * GlobalBuffController for a tooltip.
 */
using UnityEngine;
using System;

public class UIGlobalBuff : MonoBehaviour {

	public bool bActive = false;
	/// <summary>
	/// Stays true while the buff has no usable end time, and UpdateCool then returns false without
	/// checking time; count buffs and unparsable expiry strings keep it true.
	/// </summary>
	bool bWrongdate;
	
	GlobalBuffController MainUI;

	GlobalBuff gBuff;
	public ResGlobalBuff BuffRes;
	public TimeSpan BuffCool;
	DateTime CompleteDate;

	UILabel LbCount;
	UILabel LBName;
	UISprite Background;
	
	public void InitUI(GlobalBuffController InMainUI)
    {
		MainUI = InMainUI;

		Background = transform.FindChild("Background").GetComponent<UISprite>();
        
        Transform tr = transform.FindChild("LbCount");
        if( tr != null )
            LbCount = tr.GetComponent<UILabel>();

		tr = transform.FindChild("Label");
		if( tr != null )
			LBName = tr.GetComponent<UILabel>();
        
		gameObject.SetActive(false);
    }
	
	public void SetData( GlobalBuff InBuff )
	{
		if( InBuff == null ) return;
		// A consumeType of 0 marks an empty buff, and an active slot ignores new data until
		// EndCoolTime clears bActive.
		if( InBuff.consumeType == 0 || bActive == true) return;

		gBuff = InBuff;
		bActive = true;
		bWrongdate = true;
		
		if( gBuff.consumeType == 1 ) // 횟수 방식
        {
			if( LbCount != null )
				LbCount.text = gBuff.count.ToString();
		}
		else if( gBuff.consumeType == 3 ) // timer방식
		{
			bWrongdate = false;
		}
		else
		{
			// Any consumeType other than 0, 1 and 3 is read as an expiry date: expire at 12:00
			// with server time 11:30 gives a BuffCool of 30 minutes. If parsing fails, bWrongdate
			// stays true and UpdateCool never shows the icon.
			if( DateTime.TryParse(gBuff.expire ,out CompleteDate) == true )
			{
				bWrongdate = false;
				BuffCool = CompleteDate.Subtract( Singleton<AccountInfo>.instance.serverTime );
			}
		}

		// Int32.Parse throws if BuffIndex is not an integer string.
		BuffRes = ResouceManager.instance.GetResGlobalBuff(System.Int32.Parse(gBuff.BuffIndex));
		if( BuffRes != null )
		{
			Background.spriteName = BuffRes.BuffImage;
		}

		// 서버로부터의 사이오류로 설정이 제대로 이루어지지 않은 경우를 대비
		if(gBuff.consumeType == 3) // timer방식
		{
			// Timer buffs start with a blank sprite and only get an image when BuffIndex is
			// positive and its resource exists.
			Background.spriteName = string.Empty;
			if (System.Int32.Parse(gBuff.BuffIndex) > 0 && BuffRes != null)
			{
				Background.spriteName = BuffRes.BuffImage;
			}
		}

		if(null != LBName)
		{
			LBName.text = string.Empty;
			if(BuffRes != null )
			{
				if(BuffRes.BuffType == ResGlobalBuff.EBuffType.Conquer1)
				{
					int level = 0;
					if(level <= 0)
					{
						// Level is the resource index modulo 10000, so Index 10003 gives LV3; a
						// result of 0 leaves the name blank.
						level = BuffRes.Index % 10000;
					}

					if(level > 0)
					{
						Utility.Game.stringBuilder.Length = 0;
						Utility.Game.stringBuilder.AppendFormat("{0}\n{1}\nLV{2}", Localization.Get("CampHeaven"), Localization.Get("SCMaster"), level.ToString());
						LBName.text = Utility.Game.stringBuilder.ToString();
						Utility.Game.stringBuilder.Length = 0;
					}
				}
				else if(BuffRes.BuffType == ResGlobalBuff.EBuffType.Conquer2)
				{
					int level = 0;
					if(level <= 0)
					{
						// Same rule with modulo 20000, so Index 20005 gives LV5.
						level = BuffRes.Index % 20000;
					}

					if(level > 0)
					{
						Utility.Game.stringBuilder.Length = 0;
						Utility.Game.stringBuilder.AppendFormat("{0}\n{1}\nLV{2}", Localization.Get("CampHell"), Localization.Get("SCMaster"), level.ToString());
						LBName.text = Utility.Game.stringBuilder.ToString();
						Utility.Game.stringBuilder.Length = 0;
					}
				}
			}
		}
	}

	public bool UpdateCool()
	{
		if(bActive == false) 
			return false;
		
		// 처음부터 개수 체크면 바로 보여준다
		if(gBuff.consumeType == 1 && gameObject.activeSelf == false )
		{
			gameObject.SetActive(true);
			return false;
		}		
		
		if(bWrongdate == true) 
		{
			return false;
		}
		
		// Timer buffs skip the expiry check and count as running once their data is valid.
		if(gBuff.consumeType == 3 ) // timer방식 체크 따로 안한다.
		{
		}
		else
		{		
			// Recomputed on each call from serverTime, so the buff ends as soon as the server
			// clock reaches CompleteDate.
			BuffCool = CompleteDate.Subtract( Singleton<AccountInfo>.instance.serverTime );
			if(BuffCool <= TimeSpan.Zero)
			{
				EndCoolTime();
				return false;
			}			
		}
		
		if( gameObject.activeSelf == false )
		{
			gameObject.SetActive(true);
			
			if(BuffRes != null )
			{
				// Conquer icons make the top grid lay itself out again when they first appear.
				if(BuffRes.BuffType == ResGlobalBuff.EBuffType.Conquer1 || BuffRes.BuffType == ResGlobalBuff.EBuffType.Conquer2)
				{
					MainUI.Grid_TopBuff.repositionNow = true;
				}
			}
		}

		return true;
	}
		
	public void EndCoolTime()
	{
		// 효과가 사라진 경우 사용 플래그를 내리자.
		if(null != gBuff )
		{
			// Slots 1, 2 and 4 map to the three IsUsed_Gold ad parameters; any other slot clears
			// none of them.
			switch(gBuff.slot)
			{
			case 1: 
				Singleton<AdFrescaHandler>.instance.SetCustomParameter(FrescaConstsLibrary.AdCustomParamKey.IsUsed_Gold1, false);
				break;
			case 2:
				Singleton<AdFrescaHandler>.instance.SetCustomParameter(FrescaConstsLibrary.AdCustomParamKey.IsUsed_Gold2, false);
				break;
			case 4:
				Singleton<AdFrescaHandler>.instance.SetCustomParameter(FrescaConstsLibrary.AdCustomParamKey.IsUsed_Gold3, false);
				break;
			}
			// Resets the GlobalBuff to the empty state, so its consumeType of 0 makes SetData
			// reject it until new data arrives.
			gBuff.BuffIndex = "0";
			gBuff.consumeType = 0;
			gBuff.count = 0;
			gBuff.expire = "0001-01-01 12:00:00";
		}
		
		bActive = false;
		gameObject.SetActive(false);
	}
	
	public void OnClick()
	{
		if(null != BuffRes && BuffRes.BuffType == ResGlobalBuff.EBuffType.Megaphone)
		{
			// A megaphone with no uses left does nothing on click; sending also needs a connection
			// and an entered channel above 0.
			if(gBuff.count > 0)
			{
				if ( Singleton<GameClient>.instance.IsConnect() == false || Singleton<GameClient>.instance.NowEnterChannel <= 0)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ChatError"));
				}
				else
				{
					Singleton_PrefabUI<PopupUI_InputBox>.instance.OpenWindow(
					OnConfirmMegaphone, 50, PopupUI_InputBox.EInputType.None, Localization.Get("GlobalBuffMegaphone"), Localization.Get("GlobalBuffMegaphoneDesc"));
				}
			}
		}
		else // 팝업 정보 보여주기
		{
			if(BuffRes != null )
			{
				if(BuffRes.BuffType == ResGlobalBuff.EBuffType.Conquer1 || BuffRes.BuffType == ResGlobalBuff.EBuffType.Conquer2)
				{
					MainUI.ShowTooltipConquer(this);
				}
				else
				{
					MainUI.ShowTooltip(this);
				}
			}
			else
			{
				MainUI.ShowTooltip(this);
			}
		}
	}
		
	// 외침 보내기 버튼 누른 상태
	void OnConfirmMegaphone( bool _b )
	{
		if( _b == false ) return;
		
		// The same callback handles both outcomes and acts only on an OK code.
		WebProtocol_UseMegaphone protocol = Singleton<WebClientController>.instance.RequestProtocol(
			typeof(WebProtocol_UseMegaphone),
			AckUseMegaphone,
			AckUseMegaphone) as WebProtocol_UseMegaphone;
	}
	
	// 서버에 등록이 끝나고 실제 사용을 시행함
	void AckUseMegaphone( int iErrorCode )
	{
		if(iErrorCode == (int)NetWorkErrorCode.OK )
		{
			// Spends one use only after the server confirms, then sends the text still held by the
			// input box singleton.
			gBuff.count--;
			if( LbCount != null )
				LbCount.text = gBuff.count.ToString();

			Singleton_PrefabUI<PopupUI_Chat>.instance.SendMegaPhone(Singleton_PrefabUI<PopupUI_InputBox>.instance.InputString);
		}
	}
}
