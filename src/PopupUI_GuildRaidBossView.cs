/*
 * Shows a boss info popup for either the guild dominion boss or the world/tower boss. It fills the
 * hero book window with the boss creature found for a map, draws the boss's remaining HP as a bar
 * and a percentage, and sets the title. Dominion mode hides the countdown and the tip. The other
 * mode shows them and starts TickUpdate, a coroutine that refreshes the time left to the tower end
 * date once per second and closes the popup when that time runs out. OnCloseButton stops the
 * coroutine under the same visibility test that started it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_GuildRaidBossView : Singleton_PrefabUI<PopupUI_GuildRaidBossView>
{	
	public enum EUIType
	{
		WorldBoss = 0,
		Dominion,
	}
	
	private const int TOWER_MAP_IDX = 3000;
	
	private HeroBookWindow bWindow;
	private UILabel LbTitle;
	private UILabel LbLeftTime;
	private UILabel LbBossDefTip;
	private UIButton BtClose;
	private UISprite SpBossHP;
	private UILabel LbBossHP;
	
	private GameObject LbDiedMark;
	private GameObject LbDied;
	private GameObject BossHPBar;
	
	/// <summary>
	/// Caches child widgets by fixed hierarchy paths. The other methods use these fields directly,
	/// so each lookup has to find its object.
	/// </summary>
	public override void Init ()
	{
		LbTitle = base.transform.FindChild("Anchor_Center/Pn_Root/LB_Title").GetComponent<UILabel>();
		LbLeftTime = base.transform.FindChild("Anchor_Center/Pn_Root/LB_LeftTime").GetComponent<UILabel>();
		LbBossDefTip = base.transform.FindChild("Anchor_Center/Pn_Root/LB_BossDefTip").GetComponent<UILabel>();
		bWindow = base.transform.FindChild("Anchor_Center/Pn_Root/HeroBookWindow").GetComponent<HeroBookWindow>();
		bWindow.SetToolTipOffsetX(-150.0f);
		
		BtClose = base.transform.FindChild("Anchor_Center/Pn_Root/BT_Close").GetComponent<UIButton>();
		
		BossHPBar = base.transform.FindChild("Anchor_Center/Pn_Root/PnBossHP/BossHPBar").gameObject;
		SpBossHP = BossHPBar.transform.FindChild("SpHp").GetComponent<UISprite>();
		LbBossHP = BossHPBar.transform.FindChild("LbHPAmount").GetComponent<UILabel>();
		
		LbDiedMark = base.transform.FindChild("Anchor_Center/Pn_Root/HeroBookWindow/Panel/Panel_Center/LbDiedMark").gameObject;
		LbDied = base.transform.FindChild("Anchor_Center/Pn_Root/PnBossHP/LbDied").gameObject;
	}
	
	/// <summary>
	/// Dominion-style opening by map index: opens the popup, fills the boss data, then picks the
	/// title by whether today is a dominion mode day. Unlike the two-argument overload, it leaves
	/// the timer, the tip and the close-button position as they are and starts no countdown.
	/// </summary>
	public void OpenWindow(int MapIdx, ResultDelegate InResultDelegate = null)
	{
		OpenWindow(InResultDelegate);
		
		UpdateMosterInfo(EUIType.Dominion, MapIdx);
		
		string TitleString = string.Empty;
		if(Singleton<AccountInfo>.instance.IsDominionModeDay())
		{
			TitleString = Localization.Get("GuildRaidBossTitle1");
		}
		else
		{
			TitleString = Localization.Get("GuildRaidBossTitle2");
		}
		
		LbTitle.text = TitleString;
	}
	
	public void OpenWindow(EUIType InUIType, int MapIdx, ResultDelegate InResultDelegate = null)
	{
		OpenWindow(InResultDelegate);
		
		UpdateMosterInfo(InUIType, MapIdx);
		
		// Dominion has no countdown, so the close button moves to the centre. The other branch
		// offsets it to x 200 to sit beside the timer.
		if(InUIType == EUIType.Dominion)
		{
			LbLeftTime.gameObject.SetActive(false);
			LbBossDefTip.gameObject.SetActive(false);
			BtClose.transform.localPosition = new Vector3(0, -194.0f, 0);
			
			if(Singleton<AccountInfo>.instance.IsDominionModeDay())
			{
				LbTitle.text = Localization.Get("GuildRaidBossTitle1");
			}
			else
			{
				LbTitle.text = Localization.Get("GuildRaidBossTitle2");
			}
		}
		else
		{
			LbLeftTime.gameObject.SetActive(true);
			LbBossDefTip.gameObject.SetActive(true);
			BtClose.transform.localPosition = new Vector3(200f, -194f, 0);
			
			// The shared string builder is emptied before and after each use so that leftover text
			// does not mix into these labels.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("TowerModeTitle"), bWindow.ResCreature.Name);
			LbTitle.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			
			// Placeholder 0:0:0 until the coroutine's first tick overwrites it.
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("TowerModeLeftTime"), 0, 0, 0);
			LbLeftTime.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}

		// The countdown starts only when the timer is visible. It is started by name so that
		// OnCloseButton can stop it with the same string.
		if(LbLeftTime.gameObject.activeSelf == true)
		{
			StartCoroutine("TickUpdate");
		}
	}
	
	/// <summary>
	/// Loads the boss placed on MapIdx into the hero book window. If no boss is found, the popup
	/// closes and the HP display is left untouched.
	/// </summary>
	private void UpdateMosterInfo(EUIType InUIType, int MapIdx)
	{
		int MonsterPoint = 0;
		ResCreature InCreature = Utility.Game.GetBossInMap(MapIdx, out MonsterPoint);
		
		if(InCreature != null)
		{
			bWindow.SetUnitResInfo(InCreature, MonsterPoint);
		}
		else
		{
			OnCloseButton();
			return;
		}
		
		float BossRemainHPRate = 0.0f;
		// The two sources use different scales. Guild HP gives a 0–1 ratio, so 2500 of 10000 gives
		// fill 0.25 and label "25.00%". The world boss rate is already a percent, so 37.5 gives
		// fill 0.375 and label "37.50%".
		if(InUIType == EUIType.Dominion)
		{
			BossRemainHPRate = (float)(Singleton<AccountInfo>.instance.Guild.GuildBossHP / (float)Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP);
			
			SpBossHP.fillAmount = BossRemainHPRate;
			LbBossHP.text = string.Format("{0:F2}%",BossRemainHPRate * 100.0f);
		}
		else
		{
			BossRemainHPRate = Singleton<AccountInfo>.instance.GetWorldBossHPRate();
			
			SpBossHP.fillAmount = BossRemainHPRate / 100.0f;
			LbBossHP.text = string.Format("{0:F2}%", BossRemainHPRate);
		}
		
		// A rate of zero or less counts as defeated: the died mark replaces the HP bar, and the
		// extra died label appears only for dominion.
		if(BossRemainHPRate <= 0.0f)
		{
			LbDiedMark.SetActive(true);
			if(InUIType == EUIType.Dominion)
			{
				LbDied.SetActive(true);
			}
			BossHPBar.SetActive(false);
		}
		else
		{
			LbDiedMark.SetActive(false);
			LbDied.SetActive(false);
			BossHPBar.SetActive(true);
		}
	}
	
	public void OnCloseButton()
	{
		if(LbLeftTime.gameObject.activeSelf == true)
		{
			StopCoroutine("TickUpdate");
		}
		
		CloseWindow(true);
	}
	
	/// <summary>
	/// Recomputes the time left until TowerDefense_EndDate against server time every second. When
	/// that reaches zero or below, the popup closes itself and the loop ends.
	/// </summary>
	private IEnumerator TickUpdate()
	{
		TimeSpan leftTime = TimeSpan.Zero;
		while( true )
		{
			leftTime = Singleton<AccountInfo>.instance.Account.TowerDefense_EndDate.Subtract(Singleton<AccountInfo>.instance.serverTime);
			if( 0 >= leftTime.TotalSeconds)
			{
				OnCloseButton();
				yield break;
			}
			
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("TowerModeLeftTime"), leftTime.Hours, leftTime.Minutes, leftTime.Seconds);
			LbLeftTime.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			
			yield return new WaitForSeconds(1.0f);
		}
	}
}
