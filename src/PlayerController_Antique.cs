/*
 * Runs a battle mode in which the player always controls the first entry of GC.MyUnits, and other
 * team-0 units fill up to three more party slots as friends. The Init* overrides build a five-slot
 * skill bar and four party slots, and turn the call-friend button into an auto-battle toggle saved
 * in PlayerPrefs. Each frame, Update_SkillUI draws cooldowns, and UpdateInput (with DragUpdate)
 * turns taps and drags into SavedAttackTarget or SavedMovePos. Those saved commands are applied
 * only once the owner's AI reports it can be controlled. SetOwner and OnChangeOwner call each
 * other to keep the selection, the party layout and the skill panel in step.
 */
using UnityEngine;

public class PlayerController_Antique : PlayerController
{
    private UISprite SpHiddenSkill;
    private UISprite SpHiddenSkill_CoolTime;
    private UILabel LbHiddenSkill_CoolTime;
    private UIButton BtHiddenSkill;
    private CameraMover cm;
    /// <summary>
    /// Local positions for the speed-up button, set in Init, and for the repurposed call-friend
    /// button, set in InitFriendUI.
    /// </summary>
    private Vector3 vBattleSpeedPos = new Vector3(37.0f, 34.0f, 0.0f);
    private Vector3 vAutoBattlePos = new Vector3(-32.0f, 135.0f, 0.0f);

    private UISprite SpAutoBattle = null;
    /// <summary>
    /// Mirrors the saved "AutoBattle" PlayerPrefs value; it is loaded in InitFriendUI and flipped
    /// in OnClick_CallFriend.
    /// </summary>
    private bool bIsAutoBattle = false;

    protected override void Init()
    {
        base.Init();
        // Runs after base.Init, so this is the last position given to the button.
        BtGameSpeedUP.transform.localPosition = vBattleSpeedPos;
    }

    protected override void InitSkillUI()
    {
        Panel_Skill = UICamera.transform.FindChild("Anchor_BottomRight/Panel_BottomRight/SkillSet").gameObject;

        // Slots sit 90 units apart on one row, but not in index order: Active2 is rightmost at
        // -47, then Active1, Active3, Active4 and Active5 going left.
        MakeSkillObject((int)ESkillIndex.Active1, new Vector3(-137, 46, 0));
        MakeSkillObject((int)ESkillIndex.Active2, new Vector3(-47, 46, 0));
        MakeSkillObject((int)ESkillIndex.Active3, new Vector3(-227, 46, 0));
        MakeSkillObject((int)ESkillIndex.Active4, new Vector3(-317, 46, 0));
        MakeSkillObject((int)ESkillIndex.Active5, new Vector3(-407, 46, 0));

        Panel_SkillTooltip = GameObject.Find("Panel_SkillTooltip").GetComponent<UIPanel>();
        Sprite_SkillTooltip = Panel_SkillTooltip.transform.FindChild("Sprite").GetComponent<UISprite>();
        Label_SkillTooltip_Desc = Panel_SkillTooltip.transform.FindChild("Label_SkillDesc").GetComponent<UILabel>();
        Label_SkillTooltip_Name = Panel_SkillTooltip.transform.FindChild("Label_SkillName").GetComponent<UILabel>();
        Label_SkillTooltip_CoolTime = Panel_SkillTooltip.transform.FindChild("Label_SkillCoolTime").GetComponent<UILabel>();
        Localized_CoolTime = Localization.Get("DisplaySkillCoolTime");

        // The tooltip starts hidden with no press in progress; a PressTime_SkillButton of -1 means
        // no button is held, the same value the OnRelease handlers set.
        EndTime_SkillTooltip = 0;
        PressTime_SkillButton = -1.0f;
        Tooltip_CurrentSkill = null;
        Panel_SkillTooltip.gameObject.SetActive(false);
        Tooltip_DefaultPos = Panel_SkillTooltip.transform.localPosition;

        EndTime_SkillTooltip = 0;
        PressTime_SkillButton = -1;
        Tooltip_CurrentSkill = null;
    }

    protected override void InitPartyUI()
    {
        // Click handler names by slot index; each slot's button is wired to the handler with its
        // own index, hidden slots included.
        string[] sNames = { "OnClick_SelectUnit1", "OnClick_SelectUnit2", "OnClick_SelectUnit3", "OnClick_SelectUnit4" };
        Panel_Party = GameObject.Find("Panel_Party");

        SpawnPoint GCSpawnPoint = null;
        SpawnPoint TargetSpawnPoint = null;

        // There are always four slots: slot 0 shows the player's unit, slots 1-3 take other team-0
        // units in ListUnits order, and any left over are created hidden.
        PartyElements = new UIPartyElement[4];
        cm = Camera.main.gameObject.GetComponent<CameraMover>();


        // Slot 0 is built only when the player has a unit. It is flagged as not a friend, so it
        // never gets the timed revive. The camera follows that unit and looks toward the spawn
        // point named by its own spawn point's NextMoveIndex.
        if(GC.MyUnits.Count > 0)
        {
            // Text_Builder is shared: each use clears it after ToString, and the later
            // AppendFormat calls rely on it being empty when they start.
            Text_Builder.Length = 0;
            Text_Builder.AppendFormat("Party{0}", 1);

            GameObject goTarget = Panel_Party.transform.FindChild(Text_Builder.ToString()).gameObject;
            Text_Builder.Length = 0;

            UIButton uibuttonTarget = goTarget.transform.FindChild("Button").GetComponent<UIButton>();
            uibuttonTarget.onClick.Add(new EventDelegate(this, sNames[0]));


            PartyElements[0] = new UIPartyElement_Antique(GC, goTarget, uibuttonTarget, false);
            PartyElements[0].Init();
            PartyElements[0].SetHide(false);
            PartyElements[0].SetUnit(GC.MyUnits[0]);
            PartyElements[0].InitUnitInfo();
            GCSpawnPoint = GC.FindSpawnPoint(GC.MyUnits[0].SpawnPointIndex);
            TargetSpawnPoint = GC.FindSpawnPoint(GCSpawnPoint.NextMoveIndex);
            cm.SetCameraTarget(GC.MyUnits[0].transform, TargetSpawnPoint.transform.position);
        }

        // i is the next free slot and advances only when a unit is placed, so skipped units leave
        // no gaps. Example: with MyUnits[0] plus two other team-0 units, slots 0-2 fill, i ends at
        // 3, and only slot 3 is hidden below.
        int i = 1;
        for (int j = 0; j < GC.ListUnits.Count; j++)
        {
            if (i >= PartyElements.Length)
                break;

            Unit u = GC.ListUnits[j];
            // Only team-0 units go into the party, and the player's own unit is skipped because
            // slot 0 already shows it.
            if (u.GetTeamIndex() != 0)
                continue;
            if (u == GC.MyUnits[0])
                continue;

            Text_Builder.AppendFormat("Party{0}", i + 1);

            GameObject go = Panel_Party.transform.FindChild(Text_Builder.ToString()).gameObject;
            Text_Builder.Length = 0;

            UIButton uibutton = go.transform.FindChild("Button").GetComponent<UIButton>();
            uibutton.onClick.Add(new EventDelegate(this, sNames[i]));


            // Friend slots pass true, which turns on the countdown revive in
            // UIPartyElement_Antique.Update.
            PartyElements[i] = new UIPartyElement_Antique(GC, go, uibutton, true);
            PartyElements[i].Init();
            PartyElements[i].SetHide(false);
            PartyElements[i].SetUnit(u);
            PartyElements[i].InitUnitInfo();

            i++;
        }

        //Invisibility
        for (int j = i; j < 4; j++)
        {
            Text_Builder.AppendFormat("Party{0}", j + 1);

            GameObject go = Panel_Party.transform.FindChild(Text_Builder.ToString()).gameObject;
            Text_Builder.Length = 0;

            UIButton uibutton = go.transform.FindChild("Button").GetComponent<UIButton>();
            uibutton.onClick.Add(new EventDelegate(this, sNames[j]));

            // Unused slots are still wired and initialized, so OnChangeOwner can lay out all four,
            // but they get no unit and stay hidden.
            PartyElements[j] = new UIPartyElement_Antique(GC, go, uibutton, false);
            PartyElements[j].Init();
            PartyElements[j].SetHide(true);
        }
        Panel_Party.collider2D.enabled = false;
    }

    protected override void InitFriendUI()
    {
        // The call-friend button is reused as the auto-battle toggle. It is moved, resized to
        // 59x59 and given an on/off sprite, and its friend icon and duration label are hidden.
        Button_CallFriend = UICamera.transform.FindChild("Anchor_BottomRight/Panel_BottomRight/Button_CallFriend").GetComponent<UIButtonMessage>();
        Button_CallFriend.transform.localPosition = vAutoBattlePos;

        SpAutoBattle = Button_CallFriend.transform.FindChild("Background").GetComponent<UISprite>();
        SpAutoBattle.width = 59;
        SpAutoBattle.height = 59;

        // On first run this writes a default of 0, so auto battle starts off; any value above 0
        // turns it on.
        if (!PlayerPrefs.HasKey("AutoBattle"))
        {
            PlayerPrefs.SetInt("AutoBattle", 0);
        }

        if (PlayerPrefs.GetInt("AutoBattle") > 0)
        {
            bIsAutoBattle = true;
            SpAutoBattle.spriteName = "AutoCombat_On";
        }
        else
        {
            bIsAutoBattle = false;
            SpAutoBattle.spriteName = "AutoCombat_Off";
        }

        Button_CallFriend_FriendIcon = Button_CallFriend.transform.FindChild("FriendIcon").GetComponent<UISprite>();
        Button_CallFriend_FriendIcon.gameObject.SetActive(false);
        Button_CallFriend_Duration = Button_CallFriend.transform.FindChild("Label").GetComponent<UILabel>();
        Button_CallFriend_Duration.gameObject.SetActive(false);
    }

    protected override void LoadAutoSkillOption()
    {
        // A missing "AutoSkill" key reads as 0 and means off; any nonzero value means on.
        int iAuto = PlayerPrefs.GetInt("AutoSkill");
        bIsAuto = (iAuto == 0) ? false : true;
        // The tutorial overrides the saved choice: auto skill goes off, speed goes to 1x, and the
        // tutorial popup is given this controller.
        if(PopupUI_Tutorial.IsTutorial())
        {
            bIsAuto = false;
            GameSpeedUp = EGameSpeedUp.NormalSpeed1X;
            PopupUI_Tutorial.SetPlayerController(this);
        }
        if(bIsAuto)
            Button_AutoOnOff.spriteName = "AutoSkill_On";
        else
            Button_AutoOnOff.spriteName = "AutoSkill_Off";

        // Sends the final flag to the game controller and to the per-slot auto indicators, so the
        // button sprite, GC and ActiveSkillRot all agree.
        GC.SetAutoPlay(bIsAuto);

        ActiveSkillRot(bIsAuto);
    }

    public override void OnClick_CallFriend()
    {
        // Each click flips the mode and saves it at once, so the next InitFriendUI restores it.
        bIsAutoBattle = !bIsAutoBattle;

        if(bIsAutoBattle)
        {
            PlayerPrefs.SetInt("AutoBattle", 1);
            SpAutoBattle.spriteName = "AutoCombat_On";
        }
        else
        {
            PlayerPrefs.SetInt("AutoBattle", 0);
            SpAutoBattle.spriteName = "AutoCombat_Off";

            // Turning auto battle off stops a controllable owner and puts its AI into FindTarget.
            // An owner that can't be controlled at that moment is left as it is.
            if(Owner != null)
            {
                if(Owner.AICtrl.IsCanControl())
                {
                    Owner.MoveStop();
                    Owner.AICtrl.ChangeState(AIController.State.FindTarget, false);
                }
            }
        }

        GC.SetAutoBattle(bIsAutoBattle);
    }

    #region Antique System
    /// <summary>
    /// On release the tooltip stays up for three more seconds, and the held-press marker is
    /// cleared.
    /// </summary>
    public void OnRelease_ActiveSkill4()
    {
        PressTime_SkillButton = -1.0f;
        EndTime_SkillTooltip = Time.time + 3.0f;
    }

    /// <summary>
    /// Holding the button records the press time and pushes the tooltip end 10000 seconds out, so
    /// the tooltip stays until release. It returns early when the owner has fewer than four active
    /// skills, which keeps the list index in range.
    /// </summary>
    public void OnPress_ActiveSkill4()
    {
        if (Owner == null)
            return;
        if (Owner.ActiveSkills.Count < 4)
            return;

        PressTime_SkillButton = Time.time;
        EndTime_SkillTooltip = Time.time + 10000.0f;

        Press_Skill = Owner.ActiveSkills[(int)ESkillIndex.Active4];
    }

    /// <summary>
    /// Tries to fire the fourth skill; if UseActiveSkill refuses, the reason it gives is shown to
    /// the player.
    /// </summary>
    public void OnClick_ActiveSkill4()
    {
        if (Owner == null)
            return;

        Skill.Reason result;
        if (Owner.UseActiveSkill((int)ESkillIndex.Active4, out result) == false)
        {
            ShowReasonText(result);
        }
    }

    /// <summary>
    /// Same as OnRelease_ActiveSkill4, for the fifth slot.
    /// </summary>
    public void OnRelease_ActiveSkill5()
    {
        PressTime_SkillButton = -1.0f;
        EndTime_SkillTooltip = Time.time + 3.0f;
    }

    /// <summary>
    /// Same as OnPress_ActiveSkill4, but it needs at least five active skills.
    /// </summary>
    public void OnPress_ActiveSkill5()
    {
        if (Owner == null)
            return;

        if (Owner.ActiveSkills.Count < 5)
            return;

        PressTime_SkillButton = Time.time;
        EndTime_SkillTooltip = Time.time + 10000.0f;

        Press_Skill = Owner.ActiveSkills[(int)ESkillIndex.Active5];
    }

    /// <summary>
    /// Counterpart of OnClick_ActiveSkill4 for the fifth slot.
    /// </summary>
    public void OnClick_ActiveSkill5()
    {
        if (Owner == null)
            return;

        Skill.Reason result;
        if (Owner.UseActiveSkill((int)ESkillIndex.Active5, out result) == false)
        {
            ShowReasonText(result);
        }
    }
    #endregion 

    /// <summary>
    /// Shows the auto-use indicator on each skill slot. With no owner all five are hidden.
    /// Otherwise slots 0 and 1 follow bActive directly, while slots 2-4 also need the owner's
    /// ActiveSkills count to exceed that slot's ESkillIndex value.
    /// </summary>
    protected override void ActiveSkillRot(bool bActive)
    {
        if (Owner == null)
        {
            PN_SkillAutoActive[0].SetActive(false);
            PN_SkillAutoActive[1].SetActive(false);
            PN_SkillAutoActive[2].SetActive(false);
            PN_SkillAutoActive[3].SetActive(false);
            PN_SkillAutoActive[4].SetActive(false);
        }
        else
        {
            PN_SkillAutoActive[0].SetActive(bActive);
            PN_SkillAutoActive[1].SetActive(bActive);
            PN_SkillAutoActive[2].SetActive(bActive && Owner.ActiveSkills.Count > (int)ESkillIndex.Active3);
            PN_SkillAutoActive[3].SetActive(bActive && Owner.ActiveSkills.Count > (int)ESkillIndex.Active4);
            PN_SkillAutoActive[4].SetActive(bActive && Owner.ActiveSkills.Count > (int)ESkillIndex.Active5);
        }
    }

    public override void OnChangeOwner()
    {
        // The skill UI isn't built yet, so there is nothing to lay out.
        if(Panel_Skill == null)
            return;

        // Stacks the four slots downward from zero: the owner's slot takes 89 units and each other
        // slot 72.17. Example: with the owner in slot 0, y = 0, -89, -161.17, -233.34.
        PartyElementPos = Vector3.zero;

        Transform tr;
        for (int i = 0; i < 4; i++)
        {
            tr = PartyElements[i].Parent.transform;
            if(Owner == PartyElements[i].LinkUnit)
            {
                PartyElements[i].SetSelect(true);
                tr.localPosition = PartyElementPos;

                PartyElementPos.y -= 89;
            }
            else
            {
                PartyElements[i].SetSelect(false);
                tr.localPosition = PartyElementPos;

                PartyElementPos.y -= 72.17f;
            }
        }

        // With no owner the skill bar hides, and the first living unit in MyUnits goes to
        // SetOwner. SetOwner turns any non-null unit into MyUnits[0] and calls back here, so the
        // second pass takes the else branch and stops. If every unit is dead, Owner stays null.
        if (Owner == null)
        {
            Panel_Skill.SetActive(false);
            for (int i = 0; i < GC.MyUnits.Count; i++)
            {
                if(GC.MyUnits[i].bIsDied == false)
                {
                    SetOwner(GC.MyUnits[i]);
                    break;
                }
            }
        }
        else
        {
            // Refreshes all five slots for the new owner and moves the tooltip to fit.
            Panel_Skill.SetActive(true);
            SetUI_ActiveSkill((int)ESkillIndex.Active1);
            SetUI_ActiveSkill((int)ESkillIndex.Active2);
            SetUI_ActiveSkill((int)ESkillIndex.Active3);
            SetUI_ActiveSkill((int)ESkillIndex.Active4);
            SetUI_ActiveSkill((int)ESkillIndex.Active5);

            RepositionTooltip();
        }
    }

    /// <summary>
    /// Left empty, so nothing updates the friend-call UI each frame while its button serves as the
    /// auto-battle toggle.
    /// </summary>
    protected override void Update_FriendUI()
    {
    }

    protected override void Update_SkillUI()
    {
        // The tooltip is updated even when there is no owner.
        UpdateSkillTooltip();

        if (Owner == null)
            return;

        // The lockout is the larger of the team's global cooldown and the owner's unit cooldown
        // still left. It is paired with that cooldown's full length, so the fill ratio uses
        // matching numbers. Both remainders go negative once they expire.
        float globalCoolDownRemainTime = GC.GetGlobalCoolDownEndTime(Owner.GetTeamIndex()) - Time.time;
        float globalCoolDown = GC.GetGlobalCoolTime(Owner.GetTeamIndex());
        float unitCoolDownRemainTime = Owner.GetUnitCoolDownEndTime() - Time.time;

        if (globalCoolDownRemainTime < unitCoolDownRemainTime)
        {
            globalCoolDownRemainTime = unitCoolDownRemainTime;
            globalCoolDown = Owner.GetUnitCoolTime();
        }

        float remainCoolTime = 0.0f;
        float coolTime = 0.0f;
        for (int index = 0; index < Owner.ActiveSkills.Count; index++ )
        {
            Owner.GetActiveSkill_CoolTime(index, ref remainCoolTime, ref coolTime);

            // A slot shows the lockout when it is longer than the skill's own time left. Example:
            // skill 0.5 of 8 s left, lockout 1.2 of 2 s left gives fill 0.6 and label "2" from
            // CeilToInt(1.2).
            if (remainCoolTime < globalCoolDownRemainTime)
            {
                remainCoolTime = globalCoolDownRemainTime;
                coolTime = globalCoolDown;
            }

            // The ready effect fires on the frame the shown time left goes from nonzero to exactly
            // 0; fOldRemainTime holds each slot's value from the last frame.
            if (fOldRemainTime[index] != 0 && remainCoolTime == 0)
            {
                SkillActiveEffect[index].SetActive(true);
            }
            fOldRemainTime[index] = remainCoolTime;

            if (remainCoolTime > 0)
            {
                UI_ActiveSkills_CoolTime[index].fillAmount = remainCoolTime / coolTime;
            }
            else
            {
                UI_ActiveSkills_CoolTime[index].fillAmount = 0.0f;
            }

            string sCoolTime;
            if (UI_ActiveSkills_CoolTime[index].fillAmount > 0.0f)
            {
                sCoolTime = Mathf.CeilToInt(remainCoolTime).ToString();
            }
            else
            {
                sCoolTime = string.Empty;
            }
            UILabel_ActiveSkills_CoolTime[index].text = sCoolTime;
        }
    }

    /// <summary>
    /// Each frame, in order: replace a dead owner, update the drag, start a drag, read taps, then
    /// apply any saved command.
    /// </summary>
    protected override void UpdateInput()
    {
        bool bSelectUnit = false;
        // A dead owner ends any drag and is dropped; SetOwner(null) goes through OnChangeOwner,
        // which picks a new owner if any unit in MyUnits is alive.
        if ((Owner != null) && (Owner.bIsDied))
        {
            bTouchDrag = false;
            bTouchDragDown = false;
            DragMeshPos = Vector3.zero;
            GC.EffInterface.StopAllEffect();
            SetOwner(null);
        }

        // DragUpdate runs before the threshold test below, so a drag detected this frame is drawn
        // from the next frame on.
        DragUpdate();

        if (!bTouchDrag && bTouchDragDown)
        {
            // A drag starts once the pointer moves more than 25 screen pixels from where it was
            // pressed.
            if (Vector3.Distance(Input.mousePosition, DownScreenPos) > 25)
            {
                bTouchDrag = true;
            }
        }

        // Taps on UI are ignored. Rays are cast one layer at a time. A Ground hit is needed before
        // anything else. A Wall hit makes the spot walkable, and a Unit hit is checked last.
        // Ground without Wall shows the can't-move effect.
        if (Input.GetButtonDown("Fire1") && IsHitUI() == false)
        {
            DownScreenPos = Input.mousePosition;
            Ray MouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit groundHit, wallHit, unitHit;
            int layerMask;

            layerMask = 1 << (int)GameLogicUtil.EGameLayer.Ground;

            if (Physics.Raycast(MouseRay, out groundHit, Mathf.Infinity, layerMask) == true)
            {
                layerMask = 1 << (int)GameLogicUtil.EGameLayer.Wall;

                if (Physics.Raycast(MouseRay, out wallHit, Mathf.Infinity, layerMask) == true)
                {
                    layerMask = 1 << (int)GameLogicUtil.EGameLayer.Unit;

                    if (Physics.Raycast(MouseRay, out unitHit, Mathf.Infinity, layerMask) == true)
                    {
                        // The unit's collider sits on a child object, so the Unit component is
                        // read from its parent.
                        Unit clickUnit = unitHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();

                        if (clickUnit.AICtrl.IsSelectUnit())
                        {
                            // An enemy of the owner becomes the attack target only when the heal
                            // cursor is off, and only if it is alive and either detected or not
                            // hidden.
                            if (Owner != null && Owner.GetTeamIndex() != clickUnit.GetTeamIndex())
                            {
                                if (CursorState != ECursorState.Heal)
                                {
                                    if(!clickUnit.bIsDied)
                                    {
                                        if(clickUnit.bIsDetected || !clickUnit.bIsHidden)
                                        {
                                            SetMouseCursor(ECursorState.Default);
                                            SavedAttackTarget = clickUnit;    
                                        }
                                    }
                                }
                            }
                            else if (CursorState != ECursorState.Attack)
                            {
                                // An ally with team index below 1, of exact type Unit or
                                // Unit_Healer, becomes the saved target in heal mode; otherwise it
                                // goes to SetOwner. Either way, drag tracking begins.
                                if (clickUnit.GetTeamIndex() < 1 && (clickUnit.GetType() == typeof(Unit) || clickUnit.GetType() == typeof(Unit_Healer)))
                                {
                                    if(CursorState == ECursorState.Heal)
                                    {
                                        SavedAttackTarget = clickUnit;    
                                    }
                                    else
                                    {
                                        SetOwner(clickUnit);
                                    }
                                    SetMouseCursor(ECursorState.Default);
                                    bTouchDragDown = true;
                                }
                            }

                            // Any selectable unit that was hit, even one turned down above, blocks
                            // the ground move below.
                            bSelectUnit = true;
                        }
                    }

                    if (Owner != null && bSelectUnit == false)
                    {
                        SetMouseCursor(ECursorState.Default);
                        // Moves use the Wall-layer hit point, not the Ground one.
                        SavedMovePos = wallHit.point;
                        bSavedMove = true;
                        GC.EffInterface.NormalTouch(wallHit.point, Owner.gameObject);
                    }
                }
                else if (Owner != null)
                {
                    GC.EffInterface.CantMoveTouch(groundHit.point);
                }
            }
        }
        else if (Input.GetButtonUp("Fire1"))
        {
            // On release, a drag target wins over a drag position. A DragMeshPos with x or z equal
            // to zero counts as no position, so a point exactly on either axis is not used.
            if (Owner != null && DragTarget != null)
            {
                SavedAttackTarget = DragTarget;
                DragTarget = null;
            }
            else if(DragMeshPos.x != 0 && DragMeshPos.z != 0)
            {
                SavedMovePos = DragMeshPos;
                bSavedMove = true;
                GC.EffInterface.NormalTouch(DragMeshPos, Owner.gameObject);
            }
            bTouchDrag = false;
            bTouchDragDown = false;
            DragMeshPos = Vector3.zero;
            DownScreenPos = Vector3.zero;
        }

        // Saved commands are applied only while the owner's AI allows control; until then they
        // stay saved for a later frame.
        if (Owner != null)
        {
            if (Owner.AICtrl.IsCanControl())
            {
                if (SavedAttackTarget != null)
                {
                    // During a movement skill the owner only walks to the target's feet instead of
                    // locking on and chasing.
                    if (Owner.AICtrl.state != AIController.State.UsingMoveSkill)
                    {
                        Owner.LockTarget(SavedAttackTarget.gameObject);
                        Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, true);
                    }
                    else
                    {
                        Owner.UnLockTarget();
                        Owner.SetTarget(null);
                        Owner.MoveTo(SavedAttackTarget.GetFeetPosition());
                    }

                    if(SavedAttackTarget.GetTeamIndex() != Owner.GetTeamIndex())
                    {
                        GC.EffInterface.EnemyNormalSelect(SavedAttackTarget);
                    }
                    else
                    {
                        GC.EffInterface.AllyNormalSelect(SavedAttackTarget);
                    }

                    SavedAttackTarget = null;
                }

                // A saved move clears any lock first. Outside a movement skill it goes through the
                // AI's MoveTo state; during one it calls MoveTo directly.
                if (bSavedMove)
                {
                    bSavedMove = false;
                    Owner.UnLockTarget();
                    Owner.SetTarget(null);
                    if (Owner.AICtrl.state != AIController.State.UsingMoveSkill)
                    {
                        Owner.SetDestination(SavedMovePos);
                        Owner.AICtrl.ChangeState(AIController.State.MoveTo, true);
                    }
                    else
                    {
                        Owner.MoveTo(SavedMovePos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// While dragging with the default cursor this picks DragTarget or DragMeshPos and draws the
    /// drag indicator; otherwise it stops the drag effect.
    /// </summary>
    protected override void DragUpdate()
    {
        if (bTouchDrag == false || CursorState != ECursorState.Default)
        {
            GC.EffInterface.StopDrag();
            return;
        }

        bool bSelectUnit = false;
        Ray MouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit groundHit, unitHit;
        int layerMask;

        // Needs a Wall hit, then a Ground hit, which overwrites the same RaycastHit, before
        // testing for a unit.
        layerMask = 1 << (int)GameLogicUtil.EGameLayer.Wall;

        if (Physics.Raycast(MouseRay, out groundHit, Mathf.Infinity, layerMask) == true)
        {
            layerMask = 1 << (int)GameLogicUtil.EGameLayer.Ground;

            if (Physics.Raycast(MouseRay, out groundHit, Mathf.Infinity, layerMask) == true)
            {
                layerMask = 1 << (int)GameLogicUtil.EGameLayer.Unit;

                if (Physics.Raycast(MouseRay, out unitHit, Mathf.Infinity, layerMask) == true)
                {
                    // Zeroing x and z marks that there is no drag position, so a release attacks
                    // DragTarget instead of moving.
                    DragMeshPos.x = 0;
                    DragMeshPos.z = 0;
                    DragTarget = unitHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();

                    if (DragTarget.AICtrl.IsSelectUnit() && !DragTarget.bIsDied)
                    {
                       // A same-team target is accepted only when the owner is exactly Unit_Healer
                       // and the target is a creature. An enemy must be detected or not hidden.
                       // Anything else clears DragTarget.
                       if(Owner.GetTeamIndex() == DragTarget.GetTeamIndex() && Owner.GetType() == typeof(Unit_Healer) && DragTarget.bCreature)
                       {
                            GC.EffInterface.DragingTarget(DragTarget.transform.position, Owner, DragTarget);
                            bSelectUnit = true;
                       }
                       else if (Owner.GetTeamIndex() != DragTarget.GetTeamIndex())
                        {
                            if(DragTarget.bIsDetected || !DragTarget.bIsHidden)
                            {
                                GC.EffInterface.DragingTarget(DragTarget.transform.position, Owner, DragTarget);
                                bSelectUnit = true;
                            }
                            else
                            {
                                DragTarget = null;
                            }
                        }
                        else
                        {
                            DragTarget = null;
                        }
                    }
                    else
                    {
                        DragTarget = null;
                    }
                }


                // With no unit accepted, the ground point is tracked. A DragTarget from earlier
                // frames is kept while it is alive and within 15 units of that point: 12 keeps it,
                // 16 drops it. A unit turned down this frame was already cleared, so it is not
                // kept.
                if (bSelectUnit == false)
                {
                    DragMeshPos = groundHit.point;

                    if (DragTarget != null && !DragTarget.bIsDied
                        && Vector3.Distance(DragTarget.transform.position, DragMeshPos) <= 15.0f)
                    {
                        GC.EffInterface.DragingTarget(DragTarget.transform.position, Owner, DragTarget);
                    }
                    else
                    {
                        DragTarget = null;
                        GC.EffInterface.DragingTarget(DragMeshPos, Owner, DragTarget);
                    }
                }
            }
            else
            {
                // Without a Ground or Wall hit, the indicator is redrawn at the last known
                // position.
                GC.EffInterface.DragingTarget(DragMeshPos, Owner, DragTarget);
            }
        }
        else
        {
            GC.EffInterface.DragingTarget(DragMeshPos, Owner, DragTarget);
        }
    }

    /// <summary>
    /// Any non-null argument selects GC.MyUnits[0], whichever unit was passed; null clears the
    /// owner. The selection effect and OnChangeOwner run only when MyUnits is not empty.
    /// </summary>
    public override void SetOwner(Unit ct)
    {
        if(ct == null)
        {
            Owner = ct;
        }
        else
        {
            Owner = GC.MyUnits[0];
        }

        if (GC.MyUnits.Count > 0)
        {
            GC.EffInterface.ChangeUnitNormalSelect(Owner, GC.MyUnits[0]);

            OnChangeOwner();
        }
    }

    public override void OnClickAuto()
    {
        AutoSkillOption_Single();
    }

    /// <summary>
    /// Kills every living team-0 unit except MyUnits[0], setting bCanRebirth to false first.
    /// </summary>
    public void KillFriends()
    {
        for (int i = 0; i < GC.ListUnits.Count; i++)
        {
            Unit ct = GC.ListUnits[i];
            if (ct.GetTeamIndex() != 0)
                continue;

            if (ct == GC.MyUnits[0])
                continue;

            if (ct.bIsDied)
                continue;

			ct.bCanRebirth = false;
		    ct.Died();
        }
    }

	public void ClearFriendLife()
	{
		// Resets the revive countdown on all four slots, hidden ones included.
		for (int i = 0; i < PartyElements.Length; i++)
		{		        
            PartyElements[i].ClearFriendReviveInfo();   
		}
	}

    /// <summary>
    /// Switching party units by tab does nothing in this controller.
    /// </summary>
    protected override void TabPartyUnit()
    {
        return;
    }
}
