/*
 * Extends the player controller for tower-defence battles with a three-slot friend-call panel and
 * a boss panel. InitFriendUI hides the inherited single call button and builds three slots whose
 * clicks route to OnClickCallSubParty. That handler spawns the chosen friend and writes cooldown
 * end times into FriendCallTime. Update_FriendUI reads those times each frame to enable buttons,
 * tint icons and show countdowns. Boss skill state lives in ActiveBossSkillDisplay, which AddBoss,
 * RemoveBoss, Update_SkillUI and the cry callback keep in step, while UpdateUI draws boss health
 * as a percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController_TowerDefence : PlayerController
{
	/// <summary>
	/// Cooldown in seconds placed on a friend slot right after that friend is called.
	/// </summary>
	public const float SubPartyCool = 90f;
	/// <summary>
	/// Minimum remaining cooldown, in seconds, forced on every other slot when any friend is
	/// called; slots already cooling for longer keep their own time.
	/// </summary>
	public const float SubPartyGlobalCool = 33f;

	/// <summary>
	/// Boss health in percent, recomputed on every UpdateUI while a boss exists.
	/// </summary>
	private double fHPRateValue;

	/// <summary>
	/// Every boss-related override in this class forwards to this display.
	/// </summary>
	private BossActiveSkillDisplayComp ActiveBossSkillDisplay = new BossActiveSkillDisplayComp();

	protected override void InitSkillUI()
	{
		base.InitSkillUI();

		Transform BossPanel = UICamera.transform.FindChild("Anchor_TopRight/Panel_Boss");
		ActiveBossSkillDisplay.InitSkillUI(BossPanel);
	}

	protected Transform AnchorBottomRight;

	/// <summary>
	/// The three slot arrays run in step: index k in each refers to the same on-screen slot and to
	/// the friend returned by GetTakeFriend(k).
	/// </summary>
	private UIButton[] BtCallFriends = new UIButton[3];
	private UISprite[] BtCallFriends_Icon = new UISprite[3];
	private UILabel[] BtCallFriends_Duration = new UILabel[3];

	protected override void InitFriendUI()
	{
		// The inherited single call button, its icon and its label are fetched, disabled and
		// hidden; the three-slot panel built below replaces it.
		Button_CallFriend = GameObject.Find("Button_CallFriend").GetComponent<UIButtonMessage>();
		Button_CallFriend.enabled = false;
		Button_CallFriend_FriendIcon = Button_CallFriend.gameObject.transform.FindChild("FriendIcon").GetComponent<UISprite>();
		Button_CallFriend_FriendIcon.gameObject.SetActive(false);
		Button_CallFriend_Duration = Button_CallFriend.gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
		Button_CallFriend_Duration.text = string.Empty;
		Button_CallFriend_Duration.gameObject.SetActive(false);
		Button_CallFriend.gameObject.SetActive(false);

		AnchorBottomRight = UICamera.transform.FindChild("Anchor_BottomRight");
		// The panel prefab is parented to the bottom-right anchor, then its local position and
		// scale are reset so it sits at the anchor's origin at unit scale.
		GameObject PanelCallFriends = Instantiate(Resources.Load("Prefabs/UI/PnGuildCallFriend"), Vector3.zero, Quaternion.identity) as GameObject;
		PanelCallFriends.transform.parent = AnchorBottomRight;
		PanelCallFriends.transform.localPosition = Vector3.zero;
		PanelCallFriends.transform.localScale = Vector3.one;

		for (int k = 0; k < 3; ++k)
		{
            // Builds the child names GuildCallFriend01 to GuildCallFriend03 (k=0 gives 01); the
            // shared builder is cleared after each lookup.
            Text_Builder.AppendFormat("GuildCallFriend{0:D2}", k + 1);
			BtCallFriends[k] = PanelCallFriends.transform.FindChild(Text_Builder.ToString()).GetComponent<UIButton>();
			// Buttons start disabled; Update_FriendUI enables them once IsUsableFriend reports
			// true.
			BtCallFriends[k].enabled = false;
			BtCallFriends[k].onClick.Add(new EventDelegate(this, "OnClickCallSubParty"));
            Text_Builder.Length = 0;

			BtCallFriends_Icon[k] = BtCallFriends[k].transform.FindChild("FriendIcon").GetComponent<UISprite>();
			BtCallFriends_Icon[k].color = Color.gray;

			FriendBattleInfo friend = Singleton<AccountInfo>.instance.GetTakeFriend(k);
			// A slot with no friend has its icon hidden, and Update_FriendUI skips any slot whose
			// icon is inactive, so that slot stays disabled.
			if (friend == null)
			{
				BtCallFriends_Icon[k].gameObject.SetActive(false);
			}
			else
			{
				BtCallFriends_Icon[k].spriteName = ResouceManager.instance.GetRes(friend.heroInfo.ResID).IconName;
			}

			BtCallFriends_Duration[k] = BtCallFriends[k].transform.FindChild("Label").GetComponent<UILabel>();
			BtCallFriends_Duration[k].text = string.Empty;
			BtCallFriends_Duration[k].gameObject.SetActive(false);
		}
	}

	#region Event
	public void OnClickCallSubParty()
    {
		// The slot comes from the clicked button's UIButtonTabIndex, so each button's TabIndex
		// must match its array position.
		int iIndex = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
		if(IsUsableFriend(iIndex) == false)
		{
			return;
		}

		// Cooldowns are written only when the spawn succeeds.
		if(GC.SpawnMyFriend(iIndex, Owner, FriendDuration))
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_friend_call");
			//쿨타임
			for(int k = 0; k < BtCallFriends.Length; ++k)
			{
				if(iIndex == k)
				{

					FriendCallTime.Add(k, Time.time + PlayerController_TowerDefence.SubPartyCool);
				}
				else
				{
					if (FriendCallTime.ContainsKey(k) == false)
					{
						FriendCallTime.Add(k, Time.time + PlayerController_TowerDefence.SubPartyGlobalCool);
					}
					else
					{
						// Example: calling slot 0 at time 100 sets slot 0 to 190 and slots 1 and 2
						// to 133. If slot 1 already ended at 180 (80 s left, above 33), it keeps
						// 180.
						if (FriendCallTime[k] - Time.time <= PlayerController_TowerDefence.SubPartyGlobalCool)
						{
							FriendCallTime[k] = Time.time + PlayerController_TowerDefence.SubPartyGlobalCool;
						}
					}
				}
			}
		}
	}
	#endregion

	protected override void Update_FriendUI()
	{
		for(int k = 0; k < BtCallFriends.Length; ++k)
		{
			// Slots without a friend are never updated and stay disabled.
			if(BtCallFriends_Icon[k].gameObject.activeSelf == false)
			{
				continue;
			}

			bool bUsable = IsUsableFriend(k);
			if( BtCallFriends[k].enabled != bUsable )
			{
				BtCallFriends[k].enabled = bUsable;
			}

			if (FriendCallTime.ContainsKey(k))
			{
				// While cooling, the label shows whole seconds rounded up, so 32.2 s left shows 33
				// and the last fraction of a second shows 1.
				if (FriendCallTime[k] - Time.time > 0)
				{
					int nCoolTime = Mathf.CeilToInt(FriendCallTime[k] - Time.time);
					if (BtCallFriends_Duration[k].gameObject.activeSelf == false)
					{
						BtCallFriends_Duration[k].gameObject.SetActive(true);
					}
					BtCallFriends_Duration[k].text = nCoolTime.ToString();
					BtCallFriends_Icon[k].color = Color.white;
				}
				else
				{
					if (BtCallFriends_Duration[k].gameObject.activeSelf == true)
					{
						BtCallFriends_Duration[k].gameObject.SetActive(false);
					}
					// Expired entries are removed; from the next frame the slot takes the else
					// branch and is tinted by usability.
					FriendCallTime.Remove(k);
				}
			}
			else
			{
				if(bUsable)
				{
					BtCallFriends_Icon[k].color = Color.white;
				}
				else
				{
					BtCallFriends_Icon[k].color = Color.gray;
				}
			}
		}
	}
	
	#region Protected Method

	protected override void UpdateUI()
	{
		Update_SkillUI();
		Update_PartyUI();
		Update_FriendUI();

		Update_ReasonText();

        //Boss
        if (BossUnit != null)
        {
            Text_Builder.Length = 0;
			//HP
			fHPRateValue = (BossUnit.fHP / BossUnit.GetMaxHP()) * 100000000.0 / 1000000.0;
			SpBossHP.fillAmount = (float)(fHPRateValue / 100.0);
			Text_Builder.AppendFormat("{0:F8}%", fHPRateValue);
			LbBossHP.text = Text_Builder.ToString();
			Text_Builder.Length = 0;
        }
	}

	public override void AddBoss(Unit Boss)
	{
		if (null == Boss)
        {
            return;
        }

        base.AddBoss(Boss);

		// Forwarded only if BossUnit is set after base.AddBoss.
		if (BossUnit != null)
		{
			ActiveBossSkillDisplay.AddBoss(Boss, GC);
		}
	}

	public override void RemoveBoss()
	{
		// The display is cleared before base.RemoveBoss runs.
		ActiveBossSkillDisplay.RemoveBoss();
		base.RemoveBoss();
	}

	protected override void Update_SkillUI()
	{
		base.Update_SkillUI();

		ActiveBossSkillDisplay.Update_SkillUI();
	}

	public override void Callback_BossCryUI(float InCryStep)
	{
		base.Callback_BossCryUI(InCryStep);

		ActiveBossSkillDisplay.Update_DisplayBossCryStep(InCryStep);
	}

	#endregion

	#region Skill
	public override void OnPress_BossActiveSkill1()
	{
		if (null == BossUnit)
		{
			return;
		}

		// Buttons 1 to 5 map to display indices 0 to 4. When no skill exists at that index,
		// Press_Skill is left null and no press time is recorded.
		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(0);
		if (null == Press_Skill)
		{
			return;
		}

		PressTime_SkillButton = Time.time;
		// The tooltip end time is five seconds after the press.
		EndTime_SkillTooltip = Time.time + 5.0f;
	}
	public override void OnPress_BossActiveSkill2()
	{
		if (null == BossUnit)
		{
			return;
		}

		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(1);
		if (null == Press_Skill)
		{
			return;
		}

		PressTime_SkillButton = Time.time;
		EndTime_SkillTooltip = Time.time + 5.0f;
	}
	public override void OnPress_BossActiveSkill3()
	{
		if (null == BossUnit)
		{
			return;
		}
		
		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(2);
		if (null == Press_Skill)
		{
			return;
		}
		
		PressTime_SkillButton = Time.time;
		EndTime_SkillTooltip = Time.time + 5.0f;
	}
	public override void OnPress_BossActiveSkill4()
	{
		if (null == BossUnit)
		{
			return;
		}
		
		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(3);
		if (null == Press_Skill)
		{
			return;
		}
		
		PressTime_SkillButton = Time.time;
		EndTime_SkillTooltip = Time.time + 5.0f;
	}
	public override void OnPress_BossActiveSkill5()
	{
		if (null == BossUnit)
		{
			return;
		}
		
		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(4);
		if (null == Press_Skill)
		{
			return;
		}
		
		PressTime_SkillButton = Time.time;
		EndTime_SkillTooltip = Time.time + 5.0f;
	}
    #endregion
}
