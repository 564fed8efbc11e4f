/*
 * Runs the battle HUD for guild tower defence. It hides the inherited single friend button and
 * loads a prefab with three friend-call buttons, one per friend from GetTakeFriend. Calling a
 * friend starts a 90 s cooldown on that button and at least 33 s on the others. FriendCallTime
 * stores the cooldown end times, and Update_FriendUI reads it each frame to enable buttons and
 * show the seconds left. Boss add and remove, skill UI updates and cry steps are passed on to a
 * BossActiveSkillDisplayComp. The five boss-skill press handlers pick slot 0 to 4 from it and
 * start a 5 s tooltip.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController_GuildTowerDefence : PlayerController
{
	/// <summary>
	/// Cooldown in seconds on the friend just called.
	/// </summary>
	public const float FriendCool = 90.0f;
	/// <summary>
	/// Minimum cooldown in seconds put on every other friend button after a call.
	/// </summary>
	public const float FriendGlobalCool = 33.0f;

	protected Transform AnchorBottomRight;
	UIButton[] BtCallFriends = new UIButton[3];
	UISprite[] BtCallFriends_Icon = new UISprite[3];
	UILabel[] BtCallFriends_Duration = new UILabel[3];
	BossActiveSkillDisplayComp	ActiveBossSkillDisplay	= new BossActiveSkillDisplayComp();

	protected override void InitFriendUI()
	{
		Button_CallFriend = GameObject.Find("Button_CallFriend").GetComponent<UIButtonMessage>();
		// 이 버튼은 비 활성화 하고 새로운 친구 버튼을 띄운다.
		Button_CallFriend.enabled = false;
		Button_CallFriend_FriendIcon = Button_CallFriend.gameObject.transform.FindChild("FriendIcon").GetComponent<UISprite>();
		Button_CallFriend_FriendIcon.gameObject.SetActive(false);
		Button_CallFriend_Duration = Button_CallFriend.gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
		Button_CallFriend_Duration.text = string.Empty;
		Button_CallFriend_Duration.gameObject.SetActive(false);
		Button_CallFriend.gameObject.SetActive(false);


		// 새로운 친구 버튼을 띄움
		AnchorBottomRight = UICamera.transform.FindChild("Anchor_BottomRight");
		GameObject CallerGuildFriend = GameObject.Instantiate(Resources.Load("Prefabs/UI/PnGuildCallFriend"), Vector3.zero, Quaternion.identity) as GameObject;
		CallerGuildFriend.transform.parent = AnchorBottomRight;
		CallerGuildFriend.transform.localPosition = Vector3.zero;
		CallerGuildFriend.transform.localScale = Vector3.one;

		for(int i=0 ; i<3 ; i++)
		{
			// Child names are zero-padded with D2, so slots 0..2 look up GuildCallFriend01..03.
			// The builder is cleared after each lookup.
			Text_Builder.AppendFormat("GuildCallFriend{0:D2}", i + 1);
			BtCallFriends[i] = CallerGuildFriend.transform.FindChild(Text_Builder.ToString()).GetComponent<UIButton>();
			// Buttons start disabled. Update_FriendUI enables them when IsUsableFriend allows it.
			BtCallFriends[i].enabled = false;
			BtCallFriends[i].onClick.Add(new EventDelegate(this, "OnClickGuildCallFriend"));
			Text_Builder.Length = 0;
			BtCallFriends_Icon[i] = BtCallFriends[i].transform.FindChild("FriendIcon").GetComponent<UISprite>();
			BtCallFriends_Icon[i].color = Color.gray;
			FriendBattleInfo fInfo = AccountInfo.instance.GetTakeFriend(i);
			// With no friend in this slot, the icon is hidden. Update_FriendUI skips slots with a
			// hidden icon, so that button stays disabled.
			if(fInfo == null)
			{
				BtCallFriends_Icon[i].gameObject.SetActive(false);
			}
			else
			{
				BtCallFriends_Icon[i].spriteName = ResouceManager.instance.GetRes(fInfo.heroInfo.ResID).IconName;
			}
			BtCallFriends_Duration[i] = BtCallFriends[i].transform.FindChild("Label").GetComponent<UILabel>();
			BtCallFriends_Duration[i].text = string.Empty;
			BtCallFriends_Duration[i].gameObject.SetActive(false);

		}
	}

	protected override void InitSkillUI()
	{
		base.InitSkillUI();

		//=============================	BossSkill
		Transform fieldBossSKillPanel = UICamera.transform.FindChild("Anchor_TopRight/Panel_Boss");
		ActiveBossSkillDisplay.InitSkillUI(fieldBossSKillPanel);
	}




	public void OnClickGuildCallFriend()
	{
		// The slot comes from the clicked button's UIButtonTabIndex, not its array position. The
		// prefab's tab indices must therefore be 0..2 to match FriendCallTime keys.
		int GuildFriendIdx = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;

		CallFriend(GuildFriendIdx);
	}

	void CallFriend(int idx)
	{
		if(!IsUsableFriend(idx))
			return;

		// Cooldowns are only set if the spawn returns a unit. Example call of friend 0 at t=100:
		// slot 0 gets 190. A slot with no entry gets 133. A slot ending at 120 is raised to 133,
		// while one ending at 180 is left alone.
		if(GC.SpawnMyFriend(idx, Owner, FriendDuration) != null)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_friend_call");
			for(int i=0 ; i < BtCallFriends.Length ; i++)
			{
				if(idx == i)
				{
					FriendCallTime.Add(i, Time.time + FriendCool);
				}
				else if(!FriendCallTime.ContainsKey(i))
				{
					FriendCallTime.Add(i, Time.time + FriendGlobalCool);
				}
				else if(FriendCallTime[i] - Time.time <= FriendGlobalCool)
				{
					FriendCallTime[i] = Time.time + FriendGlobalCool;
				}
			}
		}
	}

	protected override void Update_FriendUI()
	{
		for(int i=0 ; i<BtCallFriends.Length ; i++)
		{
			if(!BtCallFriends_Icon[i].gameObject.activeSelf)
				continue;
			bool BtEnable = IsUsableFriend(i);

			if(BtCallFriends[i].enabled != BtEnable)
				BtCallFriends[i].enabled = BtEnable;

			// Seconds left are rounded up, so 32.2 s shows as 33. An expired entry is removed and
			// its label hidden. From the next frame on, the icon colour follows BtEnable.
			if(FriendCallTime.ContainsKey(i))
			{
				if(FriendCallTime[i] - Time.time > 0.0f)
				{
					int LeftCoolSec = Mathf.CeilToInt(FriendCallTime[i] - Time.time);

					if (!BtCallFriends_Duration[i].gameObject.activeSelf)
                        BtCallFriends_Duration[i].gameObject.SetActive(true);

					BtCallFriends_Duration[i].text = LeftCoolSec.ToString();

					BtCallFriends_Icon[i].color = Color.white;
				}
				else
				{
					if (BtCallFriends_Duration[i].gameObject.activeSelf)
						BtCallFriends_Duration[i].gameObject.SetActive(false);

					FriendCallTime.Remove(i);
				}
			}
			else
			{
				if(BtEnable)
					BtCallFriends_Icon[i].color = Color.white;
				else
					BtCallFriends_Icon[i].color = Color.gray;
			}
		}
	}

	public override void AddBoss(Unit Boss)
	{
		// A null boss is ignored. The display only gets the boss if the base call actually set
		// BossUnit.
		if(null == Boss)
			return;

		base.AddBoss(Boss);
		if(null != BossUnit)
		{
			ActiveBossSkillDisplay.AddBoss(Boss, GC);
		}
	}

	public override void RemoveBoss()
	{
		// The display is cleared before the base clears BossUnit.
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

	//===================== Boss Skill Button
	public override void OnPress_BossActiveSkill1()
	{
		// With no boss, the press is ignored. If the display has no skill in slot 0, the press and
		// tooltip times stay unchanged. The other four handlers do the same for slots 1 to 4.
		if(null == BossUnit)
			return;

		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(0);

		if(Press_Skill != null)
		{
			PressTime_SkillButton = Time.time;
			EndTime_SkillTooltip = Time.time + 5.0f;
		}
	}
	public override void OnPress_BossActiveSkill2()
	{
		if(null == BossUnit)
			return;

		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(1);

		if(Press_Skill != null)
		{
			PressTime_SkillButton = Time.time;
			EndTime_SkillTooltip = Time.time + 5.0f;
		}
	}
	public override void OnPress_BossActiveSkill3()
	{
		if(null == BossUnit)
			return;

		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(2);

		if(Press_Skill != null)
		{
			PressTime_SkillButton = Time.time;
			EndTime_SkillTooltip = Time.time + 5.0f;
		}
	}
	public override void OnPress_BossActiveSkill4()
	{
		if(null == BossUnit)
			return;

		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(3);

		if(Press_Skill != null)
		{
			PressTime_SkillButton = Time.time;
			EndTime_SkillTooltip = Time.time + 5.0f;
		}
	}
	public override void OnPress_BossActiveSkill5()
	{
		if(null == BossUnit)
			return;

		Press_Skill = ActiveBossSkillDisplay.GetActiveBossSkill(4);

		if(Press_Skill != null)
		{
			PressTime_SkillButton = Time.time;
			EndTime_SkillTooltip = Time.time + 5.0f;
		}
	}
}
