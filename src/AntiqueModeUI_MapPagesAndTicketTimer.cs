/*
 * Handles the map page carousel and the ticket refill countdown. The left and right buttons check
 * bounds and map resources, update CurrentPage and start AnimateUpdatePageInfo, which slides the
 * parked view in over the visible one; bSlideAnim blocks new slides until it finishes. TickUpdate
 * is started and stopped by name from the enter reply and counts down to each ticket refill using
 * server time.
 */
using UnityEngine;
using System.Collections;

public partial class AntiqueModeUI : MonoBehaviour 
{
	#region Function	
	public void OnClickRight()
	{
		// Both page buttons are ignored while a slide is running.
		if(bSlideAnim)	return;

		WebProtocol_AntiqueStart start = (WebProtocol_AntiqueStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueStart));
		// This is the next page's first map index: from page 1 it is 14, and from page 2 it is 21,
		// which reaches ALL_MAP_NUM and is refused.
		int FirstMapIndex = (CurrentPage + 1) * PAGE_MAP_NUM;
		if(ALL_MAP_NUM <= FirstMapIndex)
			return;

		// Map resources are looked up at START_MAP_INDEX plus the page-relative index.
		ResMap map = ResouceManager.instance.GetResMap(START_MAP_INDEX + FirstMapIndex);
		if(map == null)
			return;
		
		++CurrentPage;

		bSlideAnim = true;
		StartCoroutine(AnimateUpdatePageInfo(FirstMapIndex, true));
	}
	
	public void OnClickLeft()
	{
		if(bSlideAnim)	return;

		int FirstMapIndex = (CurrentPage - 1) * PAGE_MAP_NUM;
		if(FirstMapIndex < 0)
			return;
		
		ResMap map = ResouceManager.instance.GetResMap(START_MAP_INDEX + FirstMapIndex);
		if(map == null)
			return;

		--CurrentPage;
		
		bSlideAnim = true;
		StartCoroutine(AnimateUpdatePageInfo(FirstMapIndex, false));
	}
	
	public void InitPageInfo(int FirstIndex)
	{
		// Shows the page starting at FirstIndex in view 0 at x 0 and parks view 1 at x 800,
		// leaving bNextViewFlag on the parked view for the next slide.
		bNextViewFlag = 0;
		
		View[bNextViewFlag].SetMapInfo(FirstIndex, FirstIndex + (int)PAGE_MAP_NUM, TrViewParent.transform.localScale.y);
		View[bNextViewFlag].transform.localPosition = Vector3.zero;
		bNextViewFlag = (bNextViewFlag  + 1) % 2;
		
		Vector3 OldPos = Vector3.zero;
		OldPos.x += 800f;
		View[bNextViewFlag].transform.localPosition = OldPos;
	}
	
	IEnumerator AnimateUpdatePageInfo(int FirstMapIndex, bool bRight)
	{
		// The parked view becomes the incoming one and the flag flips, so after the slide the
		// outgoing view is the one parked next.
		int NextViewIdx = bNextViewFlag;
		bNextViewFlag = (bNextViewFlag + 1) % 2;
		
		int OldViewIdx = bNextViewFlag;
		
		float fOldViewPosX = 0f;
		float fNextViewPosX = 0f;
		float fDelta = 0f;
		if(bRight)
		{
			fNextViewPosX = 800f;
			// The step starts at 0.01 and doubles each frame until its size reaches 150; after 14
			// doublings it is 163.84 and stays there. Frames are 0.03 s apart.
			fDelta = -0.01f;
		}
		else
		{
			fNextViewPosX = -800f;
			fDelta = 0.01f;
		}
		Vector3 tmpNextViewPos = Vector3.zero;
		Vector3 tmpOldViewPos = Vector3.zero;
		tmpNextViewPos.x = fNextViewPosX;
		tmpOldViewPos.x = fOldViewPosX;
		
		View[NextViewIdx].SetMapInfo(FirstMapIndex, FirstMapIndex + (int)PAGE_MAP_NUM, TrViewParent.transform.localScale.y);
		View[NextViewIdx].transform.localPosition = tmpNextViewPos;
		
		while(true)
		{
			if(Mathf.Abs(fDelta) < 150)
				fDelta = fDelta + fDelta;
			
			fNextViewPosX = fNextViewPosX + fDelta;
			tmpNextViewPos.x = fNextViewPosX;
			
			fOldViewPosX = fOldViewPosX + fDelta;
			tmpOldViewPos.x = fOldViewPosX;
			
			if(bRight)
			{
				// Once the incoming view reaches or passes 0, it snaps to 0 and the outgoing view
				// is parked at x 800 in either direction, the same layout InitPageInfo sets up.
				if(tmpNextViewPos.x <= 0f)
				{
					View[NextViewIdx].transform.localPosition = Vector3.zero;
					tmpOldViewPos.x = 800f;
					View[OldViewIdx].transform.localPosition = tmpOldViewPos;
					bSlideAnim = false;
					yield break;
				}
			}
			else
			{
				if(tmpNextViewPos.x >= 0f)
				{
					View[NextViewIdx].transform.localPosition = Vector3.zero;
					tmpOldViewPos.x = 800f;
					View[OldViewIdx].transform.localPosition = tmpOldViewPos;
					bSlideAnim = false;
					yield break;
				}
			}
			
			View[NextViewIdx].transform.localPosition = tmpNextViewPos;
			View[OldViewIdx].transform.localPosition = tmpOldViewPos;
			
			yield return new WaitForSeconds(0.03f);
		}
	}
	#endregion
	
	#region Ticket Timer
	IEnumerator TickUpdate()
	{
		// One ticket is added every 1800 seconds, and the first refill is shortened by the time
		// already passed; with 600 seconds passed it comes 1200 seconds later.
		float fFillTimeSeconds = 1800;
		System.DateTime NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds - Singleton<AccountInfo>.instance.Account.Relic_PassedTimeAfterUpdated);

		while (true)
		{
			// Stops when the account is gone or the screen is inactive; the next enter reply
			// starts it again if tickets are not full.
			if (Singleton<AccountInfo>.instance.Account == null || !gameObject.activeSelf)
				yield break;

			System.TimeSpan ts = NextCountingTime.Subtract(Singleton<AccountInfo>.instance.serverTime);

			if (ts <= System.TimeSpan.Zero)
			{
				// The refill is counted locally and the label updated; at the maximum the timer
				// ends with MAX, otherwise the next refill is scheduled a full interval later.
				++Singleton<AccountInfo>.instance.Account.Relic_TicketCount;
				Utility.Game.stringBuilder.Length = 0;
				Utility.Game.stringBuilder.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.Relic_TicketCount, Singleton<AccountInfo>.instance.Account.Relic_TicketMax);
				LbTicketCount.text = Utility.Game.stringBuilder.ToString();
				Utility.Game.stringBuilder.Length = 0;

				if (Singleton<AccountInfo>.instance.Account.Relic_TicketCount >= Singleton<AccountInfo>.instance.Account.Relic_TicketMax)
				{
					LbCountTimer.text = "MAX";
					yield break;
				}
				else
				{
					NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds);
				}
			}

			Utility.Game.stringBuilder.Length = 0;
			// Shows the remaining time as minutes and seconds; for example, 1200 seconds shows as
			// 20:00.
			Utility.Game.stringBuilder.AppendFormat("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
			LbCountTimer.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;

			// The label refreshes every 0.2 seconds.
			yield return new WaitForSeconds(0.2f);
		}
	}	
	#endregion
}
