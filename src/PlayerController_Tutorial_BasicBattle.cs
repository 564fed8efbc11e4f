/*
 * Drives a basic-battle tutorial by replacing normal input with one handler per TutorialState,
 * chosen each frame by UpdateInput. State and destination are public, and the handlers read them
 * to decide which gesture counts. Each handler watches for the one gesture its step teaches: drag
 * or tap to move, drag or tap to attack, pick a healer, or drag to heal an ally or self. On
 * success it calls PopupUI_Tutorial to hide the indicator or advance the step. The drag handlers
 * call DragUpdate first, then read the inherited drag fields and reset them on release. Attack
 * orders pass through SavedAttackTarget, which is consumed once the owner can be controlled.
 */
using UnityEngine;

public class PlayerController_Tutorial_BasicBattle : PlayerController 
{

	/// <summary>
	/// Step being taught. None and UseSkill2 have no per-frame handler in UpdateInput; UseSkill2 is
	/// acted on only in OnClick_ActiveSkill2.
	/// </summary>
	public enum TutorialState
	{
		None,
		DragMove,
		TouchMove,
		DragTarget,
		TouchTarget,
		TouchSelectHealer,
		DragTargetHeal,
		DragSelfHeal,
		UseSkill2,
	}

    private TutorialState tutorialState;
	public  TutorialState State 
	{
		get { return tutorialState; }
		set { tutorialState = value; } 
	}

	/// <summary>
	/// True from a move order until the owner arrives; while it is set, the move handlers ignore
	/// input.
	/// </summary>
	private bool bIsOwnerMoving;

	/// <summary>
	/// Object that a move step's press or release must land on, as checked by IsHitDestination.
	/// </summary>
	private GameObject Destination;

	public GameObject destination
	{
		get { return Destination;}
		set { Destination = value;}
	}

	protected override void InitGamePlayUI()
	{
		base.InitGamePlayUI();

		// The bottom-left panel and the inherited call-friend button are hidden for the tutorial.
		Transform trans = UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft");
		trans.gameObject.SetActive(false);

		trans = UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft");
		trans.gameObject.SetActive(false);

		Button_CallFriend.gameObject.SetActive(false);
	}

	/// <summary>
	/// Left empty so the first active skill button does nothing during the tutorial.
	/// </summary>
	public override void OnClick_ActiveSkill1()
	{
	}

	public override void OnClick_ActiveSkill2()
	{

		if (tutorialState == TutorialState.UseSkill2)
		{			
			if (Owner == null)
			{
				return;
			}
			
			Skill.Reason outReason;
			
			// Skill index 1 is the second skill. Success advances the tutorial step; failure shows
			// the reason and leaves the step in place.
			if (!Owner.UseActiveSkill(1, out outReason))
			{
				ShowReasonText(outReason);
			}
			else
			{
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
		}		
	}

	public override void OnClickAuto()
	{
		// Auto toggling uses the single-option variant in the tutorial.
		AutoSkillOption_Single();
	}

	protected override void Init()
	{
		base.Init();
		// Registers this controller with the tutorial popup after base initialisation.
		PopupUI_Tutorial.SetPlayerController(this);
	}
	
	protected  override void LoadOption()
	{
		int value = PlayerPrefs.GetInt("AutoSkill");
		// Auto skill is forced off, so the branch below always picks the off sprite and auto play
		// is disabled.
		bIsAuto = false;

		if (bIsAuto)
		{
			Button_AutoOnOff.spriteName = "AutoSkill_On";
		}
		else
		{
			Button_AutoOnOff.spriteName = "AutoSkill_Off";
		}

		GC.SetAutoPlay(bIsAuto);
		ActiveSkillRot(bIsAuto);

		// Game speed is reset to normal with its button shown off.
		Button_GameSpeedUP.spriteName = "Speedup_Off";
		Time.timeScale = 1.0f;

		//////////////////////////////////////////////////////////////////////////
		int intValue;
		
		// Each display option defaults to on (1) when its key is absent; any stored nonzero value
		// also means on.
		if (PlayerPrefs.HasKey("AlwaysShowHPBar"))
		{
			intValue = PlayerPrefs.GetInt("AlwaysShowHPBar");
		}
		else
		{
			intValue = 1;
		}
		
		bIsAlwaysShowHPBar = (intValue == 0 ? false : true);
		
		if (PlayerPrefs.HasKey("ShowBuffIcon"))
		{
			intValue = PlayerPrefs.GetInt("ShowBuffIcon");
		}
		else
		{
			intValue = 1;
		}
		
		bIsShowBuffIcon = (intValue == 0 ? false : true);
		
		if (PlayerPrefs.HasKey("ShowDamage"))
		{
			intValue = PlayerPrefs.GetInt("ShowDamage");
		}
		else
		{
			intValue = 1;
		}
		
		bIsShowDamage = (intValue == 0 ? false : true);
		//////////////////////////////////////////////////////////////////////////
		UpdateShowOption();
	}

	private bool IsHitDestination() 
	{
		// The mask covers layers 12 and 15 only, and the ray is cast from UICamera rather than
		// Camera.main. The result is true only when the first hit in those layers is Destination.
		int layerMask = 1 << 12;

		layerMask |= 1 << 15;
		
		RaycastHit raycastHit;

		Ray ray = UICamera.ScreenPointToRay(Input.mousePosition);

		if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
		{
			if (raycastHit.collider.gameObject == Destination)
			{
				return true;
			}
		}

		return false;
	}

	private void Update_DragMove() 
	{
		DragUpdate();

		// While the owner walks, only arrival is checked. Ending within 2 units of the destination
		// clears the flag and advances the step; input is ignored until then.
		if(true == bIsOwnerMoving)
		{
			if( Owner.bIsTargetReached == true && Vector3.Distance(Owner.GetDestination(), Owner.GetFeetPosition()) < 2f)
			{
				bIsOwnerMoving = false;

				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
			return;
		}

		// A press becomes a drag once the pointer moves more than 25 pixels from where it went
		// down.
		if(false == bTouchDrag && true == bTouchDragDown)
		{
			if(Vector3.Distance(Input.mousePosition, DownScreenPos) > 25f)
			{
				bTouchDrag = true;
			}
		}
		
		if (Input.GetButtonDown("Fire1") && false == IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			
			int layerMask = 1 << 10;
			
			RaycastHit raycastHit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			// The layer 10 ray finds the unit through its collider's parent. Pressing anything
			// other than the owner returns without starting a drag.
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
			{
				Unit target = raycastHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
                if(target != Owner)
                    return;

				bTouchDragDown = true;


			}
		}
		else if (Input.GetButtonUp("Fire1"))
		{
			if(true == IsHitDestination())
			{
				// A drag position with zero x and z counts as unset, so a move needs both a
				// release over Destination and a set drag point.
				if(DragMeshPos.x != 0f && DragMeshPos.z != 0f)
				{
					SavedMovePos = DragMeshPos;
					GC.EffInterface.NormalTouch(DragMeshPos, Owner.gameObject);
					Owner.SetDestination(SavedMovePos);
					Owner.AICtrl.ChangeState(AIController.State.MoveTo, true);
					bIsOwnerMoving = true;
					Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
				}
			}
			
			// Drag state is reset on every release, whether or not a move was issued.
			bTouchDrag = false;
			bTouchDragDown = false;
			DragMeshPos = Vector3.zero;
			DownScreenPos = Vector3.zero;
		}

		
	}

	private void Update_TouchMove()
	{
		if(true == bIsOwnerMoving)
		{
			if( Owner.bIsTargetReached == true && Vector3.Distance(Owner.GetDestination(), Owner.GetFeetPosition()) < 2f)
			{
				bIsOwnerMoving = false;
				
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
			return;
		}
		
		bool bShouldTouch = false;

		// A tap counts only while the pointer is over Destination.
		if ( true == Input.GetButtonDown("Fire1") && true == IsHitDestination())
		{
			DownScreenPos = Input.mousePosition;
			
			int layerMask = 1 << 10;
			
			RaycastHit raycastHit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
			{
				Unit target = raycastHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				// A tap on a selectable unit is not treated as a move, so the ground ray below is
				// skipped.
				if(true == target.AICtrl.IsSelectUnit())
				{
					bShouldTouch = true;
				}
			}
			
			if(null != Owner && false == bShouldTouch)
			{
				// The layer 9 ray supplies the ground point the owner walks to.
				layerMask = 1 << 9;
				
				if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
				{
					SavedMovePos = raycastHit.point;
					GC.EffInterface.NormalTouch(raycastHit.point, Owner.gameObject);
					Owner.SetDestination(SavedMovePos);
					Owner.AICtrl.ChangeState(AIController.State.MoveTo, true);
					bIsOwnerMoving = true;
					Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
				}
			}
		}
	}

	private void Update_DragTarget()
	{
		DragUpdate();
		
		if(false == bTouchDrag && true == bTouchDragDown)
		{
			if(Vector3.Distance(Input.mousePosition, DownScreenPos) > 25f)
			{
				bTouchDrag = true;
			}
		}
		
		if (Input.GetButtonDown("Fire1") && false == IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			
			int layerMask = 1 << 10;
			
			RaycastHit raycastHit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
			{
				Unit target = raycastHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
                if(target != Owner)
                    return;
                bTouchDragDown  = true;

			}
		}
		else if (Input.GetButtonUp("Fire1"))
		{
			// A released drag becomes an attack only when DragTarget is on another team.
			if(null != Owner && null != DragTarget)
			{
				if(DragTarget.GetTeamIndex() != Owner.GetTeamIndex())
				{
					SavedAttackTarget = DragTarget;
					DragTarget = null;
				}
			}
			
			bTouchDrag = false;
			bTouchDragDown = false;
			DragMeshPos = Vector3.zero;
			DownScreenPos = Vector3.zero;
		}
		
		// SavedAttackTarget waits here until the owner can be controlled. During a move skill, the
		// owner instead clears its lock and walks to the target's feet.
		if(null != Owner && true == Owner.AICtrl.IsCanControl())
		{
			if (null != SavedAttackTarget)
			{
                if (Owner.AICtrl.state != AIController.State.UsingMoveSkill)
                {
                    Owner.LockTarget(SavedAttackTarget.gameObject);
                    Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, true);
                    Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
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
				
				// Cleared so the order and the select effect fire only once.
				SavedAttackTarget = null;
			}
			
			if (true == bSavedMove)
			{
				bSavedMove = false;
			}
		}
	}

	private void Update_TouchTarget()
	{
		if (Input.GetButtonDown("Fire1") && false == IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			
			int layerMask = 1 << 10;
			
			RaycastHit raycastHit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
			{
				Unit target = raycastHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				// Only a living, selectable enemy that is detected or not hidden is accepted.
				if (true == target.AICtrl.IsSelectUnit() && (null != Owner) && Owner.GetTeamIndex() != target.GetTeamIndex() && false == target.bIsDied)
				{
					if (target.bIsDetected || (false == target.bIsHidden))
					{
						SavedAttackTarget = target;
					}
				}



			}
		}
		
		if(null != Owner && true == Owner.AICtrl.IsCanControl() && null != SavedAttackTarget)
		{
            // Unlike the drag steps, there is no move-skill fallback here: during a move skill,
            // only the select effect plays and the target is dropped.
            if (Owner.AICtrl.state != AIController.State.UsingMoveSkill)
            {
                Owner.LockTarget(SavedAttackTarget.gameObject);
                Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, true);
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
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
	}

	private void Update_TouchSelectHealer()
	{
		if (Input.GetButtonDown("Fire1") && false == IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			
			int layerMask = 1 << 10;
			
			RaycastHit raycastHit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
			{
				Unit_Healer target = raycastHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit_Healer>();
				// GetComponent yields null for non-healers, so only a healer on the owner's team
				// passes; it becomes the new owner and the step advances.
				if(null != target && target.GetTeamIndex() == Owner.GetTeamIndex())
				{
					SetOwner(target);

					Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
				}
			}
		}
	}

	private void Update_DragTargetHeal()
	{
		DragUpdate();

		// The step counts as done once the owner has any target: the indicator is hidden and input
		// stops, but the step is not advanced here.
		if (Owner.GetTarget() != null)
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
			return;
		}
		
		if(false == bTouchDrag && true == bTouchDragDown)
		{
			if(Vector3.Distance(Input.mousePosition, DownScreenPos) > 25f)
			{
				bTouchDrag = true;
			}
		}
		
		if (Input.GetButtonDown("Fire1") && false == IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			
			int layerMask = 1 << 10;
			
			RaycastHit raycastHit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
			{
				Unit target = raycastHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				if(target != Owner)
                    return;
                bTouchDragDown  = true;
			}
		}
		else if (Input.GetButtonUp("Fire1"))
		{
			// Accepts only a same-team unit other than the owner.
			if(null != Owner && null != DragTarget && Owner != DragTarget)
			{
				if(DragTarget.GetTeamIndex() == Owner.GetTeamIndex())
				{
					SavedAttackTarget = DragTarget;
					DragTarget = null;
				}
			}
			
			bTouchDrag = false;
			bTouchDragDown = false;
			DragMeshPos = Vector3.zero;
			DownScreenPos = Vector3.zero;
		}
		
		if(null != Owner && true == Owner.AICtrl.IsCanControl())
		{
			if (null != SavedAttackTarget)
			{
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
			
			if (true == bSavedMove)
			{
				bSavedMove = false;
			}
		}
	}

	private void Update_DragSelfHeal()
	{
		DragUpdate();
		
		// Done once the owner targets itself; as in the ally heal step, the step is not advanced
		// here.
		if(Owner.GetTargetUnit() == Owner)
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
			return;
		}
		
		if(false == bTouchDrag && true == bTouchDragDown)
		{
			if(Vector3.Distance(Input.mousePosition, DownScreenPos) > 25f)
			{
				bTouchDrag = true;
			}
		}
		
		if (Input.GetButtonDown("Fire1") && false == IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			
			int layerMask = 1 << 10;
			
			RaycastHit raycastHit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
			{
				Unit target = raycastHit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				if(target != Owner)
                    return;
                bTouchDragDown  = true;

			}
		}
		else if (Input.GetButtonUp("Fire1"))
		{
			// Accepts only a drag that ends on the owner itself.
			if(null != Owner && null != DragTarget && Owner == DragTarget)
			{
				if(DragTarget.GetTeamIndex() == Owner.GetTeamIndex())
				{
					SavedAttackTarget = DragTarget;
					DragTarget = null;
				}
			}
			
			bTouchDrag = false;
			bTouchDragDown = false;
			DragMeshPos = Vector3.zero;
			DownScreenPos = Vector3.zero;
		}
		
		if(null != Owner && true == Owner.AICtrl.IsCanControl())
		{
			if (null != SavedAttackTarget)
			{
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
			
			if (true == bSavedMove)
			{
				bSavedMove = false;
			}
		}
	}

	protected override void UpdateInput()
	{
		if(null != Owner)
		{
			// On the owner's death, the drag is cleared, all effects are stopped and the owner is
			// unset before the state handler runs.
			if(true == Owner.bIsDied)
			{
				bTouchDrag = false;
				bTouchDragDown = false;
				DragMeshPos = Vector3.zero;
								
				GC.EffInterface.StopAllEffect();
				SetOwner(null);
			}
		}


		// States without a case, None and UseSkill2, do nothing here.
		switch(tutorialState)
		{
		case TutorialState.DragMove:
			Update_DragMove();
			break;
		case TutorialState.TouchMove:
			Update_TouchMove();
			break;
		case TutorialState.DragTarget:
			Update_DragTarget();
			break;
		case TutorialState.TouchTarget:
			Update_TouchTarget();
			break;
		case TutorialState.TouchSelectHealer:
			Update_TouchSelectHealer();
			break;
		case TutorialState.DragTargetHeal:
			Update_DragTargetHeal();
			break;
		case TutorialState.DragSelfHeal:
			Update_DragSelfHeal();
			break;
		}
	}

	/// <summary>
	/// base.Update is not called, so UpdateInput is the only per-frame work this override does.
	/// </summary>
	protected override void Update()
	{
		UpdateInput();
	}

}
