/*
 * Megaphone banner in the top-right corner with the same timing as the ordinary chat banner: the
 * message shows fully for five seconds, fades over 0.3 seconds, and then the window closes. Each
 * InMessage resets the start time, and bDisplay keeps a single polling coroutine alive, which
 * reads the newer time on its next check.
 */
using UnityEngine;
using System.Collections;

// -------------------------------------------------------------------------------
public class PopupUI_ChatTopMegaphone : Singleton_PrefabUI<PopupUI_ChatTopMegaphone>
{
	UIPanel				panel = null;
	UILabel				lb = null;

	float				DisplayStartTime = 0.0f;
	const float			MaxDisplayTime = 5.0f;
	bool				bDisplay = false;

	//-------------------------------------------------------------------------------
	public override void Init () 
	{
		panel = this.transform.FindChild("AnchorTopRight/PN_ChatTopMegaphone").GetComponent<UIPanel>();
		panel.alpha = 0.0f;

		lb = panel.transform.FindChild("LB_ChatTop").GetComponent<UILabel>();
	}

	public override void PressBackKey ()
	{

	}	

	//-------------------------------------------------------------------------------
	IEnumerator DisplayTime()
	{
		const float FadeMaxTime = 0.3f;
		bDisplay = true;
		
		while (true)
		{
			float time = Time.time - DisplayStartTime;
			if( time > MaxDisplayTime )
			{
				// t counts seconds past the five-second hold; alpha falls from 1 to 0 as t goes
				// from 0 to 0.3, so t = 0.1 gives about 0.67.
				float t = time - MaxDisplayTime;
				panel.alpha = 1.0f - Mathf.Clamp( t / FadeMaxTime, 0, 1 );

				if( t > FadeMaxTime ) 
				{
					// In this banner the window closes before alpha and bDisplay are reset.
					CloseWindow( true );
					panel.alpha = 0.0f;
					bDisplay = false;
					yield break;
				}
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	//-------------------------------------------------------------------------------
	// 상단 채팅창에 메세지를 입력한다
	public	void	InMessage(string msg)
	{
		// The window opens before the label check, so it opens even when lb is null.
		OpenWindow();
		
		if( lb == null ) return;
		
		lb.text = msg;
		
		DisplayStartTime = Time.time;
		panel.alpha = 1.0f;
		
		if( bDisplay == false )
			StartCoroutine( DisplayTime() );		
	}

	//-------------------------------------------------------------------------------
	public override void OnEnable ()
	{

	}

	public override void OnDisable ()
	{

	}
}
