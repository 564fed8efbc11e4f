/*
 * Drives the player HUD for the tower-attack battle mode. It shows a battle-time label, three
 * hero-summon buttons with their own and shared cooldowns, and active-skill cooldown overlays. The
 * battle-time label joins a localized prefix cached by InitGamePlayUI with the strBattleTime text
 * of GameController_SCModeTowerAttack. Summon cooldowns are absolute Time.time deadlines in
 * FriendCallTime: OnClickCallMyHero writes them and Update_FriendUI counts them down, clears them
 * and saves the whole seconds to AccountInfo for InitFriendUI to restore. UpdateUI calls the
 * refreshes in a fixed order and redraws the label last.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController_SCModeTowerAttack : PlayerController
{
    // 유체(불변) 소환 가능 시간 (초 단위 쿨타임)
    public const float FriendCool = 60f;
    /// <summary>
    /// Minimum wait in seconds that one summon puts on each of the other slots; OnClickCallMyHero
    /// applies it.
    /// </summary>
    public const float FriendGlobalCool = 22f;

    /// <summary>
    /// Bottom-right UI anchor found in InitFriendUI; the summon panel is placed under it.
    /// strBattleTime below holds the localized label prefix.
    /// </summary>
    protected Transform AnchorBottomRight;

    // TowerAttack
    private string strBattleTime;
	
   	// Friend
	private UIButton[] BtCallFriends = new UIButton[3];
	/// <summary>
	/// Parallel to BtCallFriends and indexed by slot 0..2; a slot whose icon is inactive has no
	/// hero and is skipped each frame.
	/// </summary>
	private UISprite[] BtCallFriends_Icon = new UISprite[3];
	private UILabel[] BtCallFriends_Duration = new UILabel[3];

    protected override void Init()
    {
        base.Init();
        // Looks up the tower controller in tower mode but keeps no reference; SetTimer fetches it
        // again itself.
        if (SceneController.Mode == SceneController.EBattleMode.ModeSCTowerAttack)
        {
            GameController_SCModeTowerAttack GC_TowerAttack = GC.gameObject.GetComponent<GameController_SCModeTowerAttack>();
            if (GC_TowerAttack != null)
            {
                
            }
        }
    }

    protected override void InitGamePlayUI()
    {
        base.InitGamePlayUI();
        // The prefix is localized before SetTimer runs, because SetTimer prepends it to the
        // controller's time text.
        TowerTitle.SetActive(true);

        LbBattleTime.text = string.Empty;
        strBattleTime = Localization.Get("BattleTime");
        SetTimer();
    }
    
        /// <summary>
        /// Replaces the base single call-friend button with the three slot buttons from the
        /// PnGuildCallFriend prefab, then restores saved cooldowns.
        /// </summary>
        protected override void InitFriendUI()
	{
        // 유체(불변)

        Button_CallFriend = GameObject.Find("Button_CallFriend").GetComponent<UIButtonMessage>();
        Button_CallFriend.enabled = false;
		Button_CallFriend_FriendIcon = Button_CallFriend.gameObject.transform.FindChild("FriendIcon").GetComponent<UISprite>();
		Button_CallFriend_FriendIcon.gameObject.SetActive(false);
		Button_CallFriend_Duration = Button_CallFriend.gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
		Button_CallFriend_Duration.text = string.Empty;
		Button_CallFriend_Duration.gameObject.SetActive(false);
		Button_CallFriend.gameObject.SetActive(false);

        AnchorBottomRight = UICamera.transform.FindChild("Anchor_BottomRight");

        GameObject goGuildCallFriend = Instantiate(Resources.Load("Prefabs/UI/PnGuildCallFriend"), Vector3.zero, Quaternion.identity) as GameObject;
        goGuildCallFriend.transform.parent = AnchorBottomRight;
        goGuildCallFriend.transform.localPosition = Vector3.zero;
        goGuildCallFriend.transform.localScale = Vector3.one;
		
        for (int i = 0; i < BtCallFriends.Length; i++)
        {
            // Builds the child names GuildCallFriend01 to GuildCallFriend03. This appends to
            // Text_Builder, so the builder must be empty on entry; it is cleared after each
            // lookup.
            Text_Builder.AppendFormat("GuildCallFriend{0:D2}", i + 1);            
            BtCallFriends[i] = goGuildCallFriend.transform.FindChild(Text_Builder.ToString()).GetComponent<UIButton>();
            BtCallFriends[i].enabled = false;
            // Every slot button calls OnClickCallMyHero, which reads the slot from the clicked
            // button's UIButtonTabIndex.
            BtCallFriends[i].onClick.Add(new EventDelegate(this, "OnClickCallMyHero"));
            Text_Builder.Length = 0;

            BtCallFriends_Icon[i] = BtCallFriends[i].transform.FindChild("FriendIcon").GetComponent<UISprite>();
            BtCallFriends_Icon[i].color = Color.gray;
            string strHeroGuid = AccountInfo.instance.GetAddBattleMyHeros(i);
            // An empty guid hides the icon, which marks the slot as unused; a hero that is not
            // found keeps the prefab's sprite.
            if (string.IsNullOrEmpty(strHeroGuid))
            {
                BtCallFriends_Icon[i].gameObject.SetActive(false);
            }
            else
            {
                HeroInfo SelectedHero = AccountInfo.instance.GetHero(strHeroGuid);
                if (SelectedHero != null)
                {
                    BtCallFriends_Icon[i].spriteName = ResouceManager.instance.GetRes(SelectedHero.ResID).IconName;
                }
            }
            BtCallFriends_Duration[i] = BtCallFriends[i].transform.FindChild("Label").GetComponent<UILabel>();
            BtCallFriends_Duration[i].text = string.Empty;
            BtCallFriends_Duration[i].gameObject.SetActive(false);
        }

        // Turns saved seconds back into deadlines from now, e.g. 15 at Time.time 100 gives 115;
        // the loop follows the stored array's length.
        for (int i = 0; i < AccountInfo.instance.Account.AddHeroRemainCoolTime.Length; i++)
        {
            int coolTime = AccountInfo.instance.Account.AddHeroRemainCoolTime[i];
            if (coolTime > 0)
            {
                // 쿨타임 복원
                FriendCallTime.Add(i, Time.time + coolTime);
            }
        }
	}

    protected override void InitSkillUI()
    {
        base.InitSkillUI();
    }

    /// <summary>
    /// A slot is usable only in BattleBegin, with at least one battle hero listed and no pending
    /// deadline for the slot.
    /// </summary>
    protected override bool IsUsableFriend(int index)
    {
        if (GC.battleState != GameController.BattleState.BattleBegin)
        { // 게임중이지 않으면 체크 X
            return false;
        }

        if (AccountInfo.instance.BattleAddMyHeros.Count <= 0)
        {
            return false;
        }

        if (FriendCallTime.ContainsKey(index))
        { // 아직 서로 쿨타임이 안됐다면 사용 불가
            return false;
        }

        return true;
    }

    public void OnClickCallMyHero()
    {
        int index = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
        if (!IsUsableFriend(index))
        {
            return;
        }

        // Cooldowns change only when the spawn returns an object; otherwise every slot stays as it
        // was.
        if (null != GC.SpawnAddMyHero(index, Owner, FriendDuration))
        {
            Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_friend_call");

            // 자신 쿨타임 설정
            // 다른 유체들 일정 시간 이후 소환 가능으로 설정
            for (int i = 0; i < BtCallFriends.Length; i++)
            {
                if (index == i)
                {
                    // This Add cannot collide, because IsUsableFriend has already rejected a slot
                    // with a deadline.
                    FriendCallTime.Add(i, Time.time + FriendCool);
                }
                else
                {
                    if (!FriendCallTime.ContainsKey(i))
                    {
                        FriendCallTime.Add(i, Time.time + FriendGlobalCool);
                    }
                    else
                    {
                        // Other slots wait at least 22 s: 10 s left becomes 22, 40 s left stays
                        // 40, and no entry becomes 22.
                        if (FriendCallTime[i] - Time.time <= FriendGlobalCool)
                        {
                            FriendCallTime[i] = Time.time + FriendGlobalCool;
                        }
                    }
                }
            }
        }
    }

    protected override void Update_FriendUI()
    {
        for (int i = 0; i < BtCallFriends.Length; i++)
        {
            // Slots without a hero are skipped.
            if (false == BtCallFriends_Icon[i].gameObject.activeSelf)
            {
                continue;
            }

            bool isUsable = IsUsableFriend(i);

            if (BtCallFriends[i].enabled != isUsable)
            { // 사용가능여부 설정
                BtCallFriends[i].enabled = isUsable;
            }

            // 쿨타임 있을때
            if (FriendCallTime.ContainsKey(i))
            {
                // 쿨타임 남음 설정
                if (FriendCallTime[i] - Time.time > 0)
                {
                    // Rounds up, so 21.2 s shows and is saved as 22; a restored cooldown can
                    // therefore be up to a second longer.
                    int time = Mathf.CeilToInt(FriendCallTime[i] - Time.time);
                    if (!BtCallFriends_Duration[i].gameObject.activeSelf)
                    {
                        BtCallFriends_Duration[i].gameObject.SetActive(true);
                    }
                    BtCallFriends_Duration[i].text = time.ToString();
                    BtCallFriends_Icon[i].color = Color.white;

                    if (AccountInfo.instance.Account.AddHeroRemainCoolTime.Length > i)
                        AccountInfo.instance.Account.AddHeroRemainCoolTime[i] = time;
                }
                else
                {
                    if (BtCallFriends_Duration[i].gameObject.activeSelf)
                    {
                        BtCallFriends_Duration[i].gameObject.SetActive(false);
                    }
                    // Once expired, the entry is removed, the label hidden and the saved value
                    // zeroed, so the slot can become usable.
                    FriendCallTime.Remove(i);

                    if (AccountInfo.instance.Account.AddHeroRemainCoolTime.Length > i)
                        AccountInfo.instance.Account.AddHeroRemainCoolTime[i] = 0;
                }
            }
            else
            {
                // With no cooldown, white means usable and gray means blocked by battle state or
                // an empty hero list.
                if (isUsable)
                {
                    BtCallFriends_Icon[i].color = Color.white;
                }
                else
                {
                    BtCallFriends_Icon[i].color = Color.gray;
                }
            }
        }
    }

    public override void RemoveBoss()
    {
        base.RemoveBoss();
    }

    /// <summary>
    /// Shows or hides one skill slot and draws its cooldown once; an index at or beyond the skill
    /// count hides the slot and returns.
    /// </summary>
    protected override void SetUI_ActiveSkill(int iIndex)
    {
        // 보유한 액티브보다 크다면 제어 불가능
        if (iIndex >= this.Owner.ActiveSkills.Count)
        {
            if (SkillItems[iIndex] != null)
            {
                SkillItems[iIndex].SetActive(false);
            }
            return;
        }

        if (SkillItems[iIndex] != null)
        {
            SkillItems[iIndex].SetActive(true);
        }

        if (Background_Skill[iIndex] != null)
        {
            Background_Skill[iIndex].SetActive(true);
        }

        UI_ActiveSkills[iIndex].gameObject.SetActive(true);

        // 스킬 아이콘 설정
        ResSkill Res_Activeskill = this.Owner.ActiveSkills[iIndex].Res_Skill;
        UI_ActiveSkills[iIndex].spriteName =
            UI_Button_ActiveSkills[iIndex].normalSprite = Res_Activeskill.IconName;

        // While paused, remaining and total time come from RemainCoolTimeManager; a negative owner
        // index leaves the overlay as it was.
        if (RemainCoolTimeManager.bIsPauseTime)
        {
            int ownerIndex = GetOwnerIndex();
            if (ownerIndex < 0)
                return;

            float fRemain = 0.0f;
            float fCoolTime1 = 0.0f;
            RemainCoolTimeManager.GetRemainedTime(Time.time, GC, ownerIndex, iIndex, ref fRemain, ref fCoolTime1);

            float fAmount = 0.0f;
            if (fRemain > 0.0f)
            {
                fAmount = fRemain / fCoolTime1;
            }

            UI_ActiveSkills_CoolTime[iIndex].fillAmount = fAmount;
            string strRemainTime;
            if (fAmount > 0.0f)
                strRemainTime = Mathf.CeilToInt(fRemain).ToString();
            else
                strRemainTime = string.Empty;

            UILabel_ActiveSkills_CoolTime[iIndex].text = strRemainTime;

            return;
        }

        // The later of the skill's own cooldown and the team's global one wins, e.g. 3 of 10
        // against 5 of 8 gives 0.625 and "5".
        float fRemainCoolTime_GC = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
        float SelectSkillCT = GC.GetGlobalCoolTime(Owner.GetTeamIndex());

        float fRemainCoolTime = 0.0f;
        float fCoolTime = 0.0f;
        Owner.GetActiveSkill_CoolTime(iIndex, ref fRemainCoolTime, ref fCoolTime);
        if (fRemainCoolTime < fRemainCoolTime_GC)
        {
            fRemainCoolTime = fRemainCoolTime_GC;
            fCoolTime = SelectSkillCT;
        }

        float fAmount2 = 0.0f;
        if (fRemainCoolTime > 0.0f)
        {
            fAmount2 = fRemainCoolTime / fCoolTime;
        }

        UI_ActiveSkills_CoolTime[iIndex].fillAmount = fAmount2;
        string strRemainTime2;
        if (fAmount2 > 0.0f)
            strRemainTime2 = Mathf.CeilToInt(fRemainCoolTime).ToString();
        else
            strRemainTime2 = string.Empty;

        UILabel_ActiveSkills_CoolTime[iIndex].text = strRemainTime2;
    }

    // Skill UI
    protected override void Update_SkillUI()
    {
        // The tooltip updates before the Owner null check.
        UpdateSkillTooltip();

        if (this.Owner == null)
        {
            return;
        }
        // The three skill buttons follow whether the owner can be controlled, each written only on
        // change.
        if (Owner.AICtrl.IsCanControl())
        {
            if (!UI_Button_ActiveSkills[0].enabled)
                UI_Button_ActiveSkills[0].enabled = true;

            if (!UI_Button_ActiveSkills[1].enabled)
                UI_Button_ActiveSkills[1].enabled = true;

            if (!UI_Button_ActiveSkills[2].enabled)
                UI_Button_ActiveSkills[2].enabled = true;
        }
        else
        {
            if (UI_Button_ActiveSkills[0].enabled)
                UI_Button_ActiveSkills[0].enabled = false;

            if (UI_Button_ActiveSkills[1].enabled)
                UI_Button_ActiveSkills[1].enabled = false;

            if (UI_Button_ActiveSkills[2].enabled)
                UI_Button_ActiveSkills[2].enabled = false;
        }

        // While paused, the overlays keep the values that SetUI_ActiveSkill last drew.
        if (RemainCoolTimeManager.bIsPauseTime)
        {
            return;
        }

        // Skill CoolTime
        float fRemainCoolTime_GC = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
        float SelectSkillCT = GC.GetGlobalCoolTime(Owner.GetTeamIndex());

        // The later of the team's global and the unit's cooldown becomes a floor for every skill's
        // remaining time this frame.
        float fRemainCoolTime_Unit = Owner.GetUnitCoolDownEndTime() - Time.time;

        if (fRemainCoolTime_GC < fRemainCoolTime_Unit)
        {
            fRemainCoolTime_GC = fRemainCoolTime_Unit;

            SelectSkillCT = Owner.GetUnitCoolTime();
        }

        float fRemainCoolTime = 0.0f;
        float fCoolTime = 0.0f;

        for (int i = 0; i < this.Owner.ActiveSkills.Count; i++)
        {
            Owner.GetActiveSkill_CoolTime(i, ref fRemainCoolTime, ref fCoolTime);
            if (fRemainCoolTime < fRemainCoolTime_GC)
            {
                fRemainCoolTime = fRemainCoolTime_GC;
                fCoolTime = SelectSkillCT;
            }

            // The ready effect turns on in the frame when remaining time drops from nonzero to
            // exactly 0, for the first three slots only.
            if (i < 3 && fOldRemainTime[i] != 0.0f && fRemainCoolTime == 0.0f)
            {
                SkillActiveEffect[i].SetActive(true);
            }
            fOldRemainTime[i] = fRemainCoolTime;

            if (fRemainCoolTime > 0.0f)
            {
                UI_ActiveSkills_CoolTime[i].fillAmount = fRemainCoolTime / fCoolTime;
            }
            else
            {
                UI_ActiveSkills_CoolTime[i].fillAmount = 0.0f;
            }

            string strRemainTime2;
            if (UI_ActiveSkills_CoolTime[i].fillAmount > 0.0f)
                strRemainTime2 = Mathf.CeilToInt(fRemainCoolTime).ToString();
            else
                strRemainTime2 = string.Empty;

            UILabel_ActiveSkills_CoolTime[i].text = strRemainTime2;
        }
    }

    // 最悪な場合取り敢えずの対応
    protected override void UpdateUI()
    {
        // The refreshes run in a fixed order, with the battle-time label last.
        Update_SkillUI();
        Update_PartyUI();
        Update_FriendUI();
        Update_ReasonText();
        SetTimer();
    }

    /// <summary>
    /// Rebuilds the label each call from the cached prefix and the controller's current text; if
    /// the component is missing, the label is left as it is.
    /// </summary>
    public void SetTimer()
    {
        GameController_SCModeTowerAttack GC = this.GC.gameObject.GetComponent<GameController_SCModeTowerAttack>();
        if (null != GC)
        {
            // The shared utility builder is cleared before use and emptied again afterwards.
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.Append(strBattleTime);
            Utility.Game.stringBuilder.Append(GC.strBattleTime);

            LbBattleTime.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
        }
    }
}
