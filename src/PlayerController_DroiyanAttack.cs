/*
 * Runs the battle HUD for the DroiyanAttack mode. It clamps the saved game speed, fills the ally
 * and enemy name panels, locks the party slots until a countdown ends, and shows queued multi-kill
 * banners one at a time. PushKillMessage queues banners and Update_PartyUI plays them each frame.
 * The banner stays for one second, then fades out over 0.3 seconds. EmptyMessageQueue reports when
 * no banner is queued or still showing. Friend calls, dragging and the skill-rotation hook do
 * nothing here. Skill buttons only act while the skill set is in view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController_DroiyanAttack : PlayerController
{
	/// <summary>
	/// One queued kill banner. Attacker and DiedUnit are sprite names put straight onto the two
	/// icons, and KillMessageIndex picks an entry of KillCountMessage.
	/// </summary>
	struct SKilledMessage
	{
		public int KillMessageIndex;
		public string	Attacker;
		public string 	DiedUnit;
	}
	const float MsgPlayWaitTime = 0.7f;
	/// <summary>
	/// Time after which the next banner may be dequeued or the current one starts fading. It is set
	/// one second after a banner is shown.
	/// </summary>
	float		MsgTime;
	/// <summary>
	/// Seconds spent fading the current banner, reset to zero each time a banner is shown.
	/// </summary>
	float		MsgHideTime;
	/// <summary>
	/// True from when a banner is shown until its fade finishes. EmptyMessageQueue reads it.
	/// </summary>
	bool		bMessagePlayed;

	Queue<SKilledMessage> QueueMessage = new Queue<SKilledMessage>();
	string[] KillCountMessage = new string[] {"FIRST KILL!!!", "DOUBLE KILL!!!", "TRIPLE KILL!!!", "QUADRA KILL!!!", "IMMORTAL WARRIORS!!"};

    TweenScale KilledTween;
	UIPanel PnKilled;
	UISprite SpIconAttackUnit;
	UISprite SpIconDiedUnit;
	UILabel	LbMessage;
	UILabel[] LbPartyCountDown;
	UILabel LbAllyKillCount;
	UILabel LbEnemyKillCount;

	protected override void InitGamePlayUI()
	{
		// Speed - UP Button 
		BtGameSpeedUP = UICamera.transform.FindChild("Anchor_BottomRight/Panel_BottomRight/Button_SpeedUP").GetComponent<UIButtonMessage>();
		Button_GameSpeedUP = BtGameSpeedUP.GetComponentInChildren<UISprite>();

		SpeedCashUser = "0";
		
        // Kill banner panel, its two icons and its text, found by path under the UI camera. A
        // missing child throws here.
        KilledTween = UICamera.transform.FindChild("Anchor_Top/PnKilled").GetComponent<TweenScale>();
		PnKilled = KilledTween.GetComponent<UIPanel>();
		SpIconAttackUnit = PnKilled.transform.FindChild("IconAttackUnit").GetComponent<UISprite>();
		SpIconDiedUnit = PnKilled.transform.FindChild("IconDiedUnit").GetComponent<UISprite>();
		LbMessage = PnKilled.transform.FindChild("LbMessage").GetComponent<UILabel>();
		// Hidden until Update_PartyUI shows the first banner.
		PnKilled.alpha = 0.0f;


		Button_AutoOnOff = UICamera.transform.FindChild("Anchor_BottomRight/Panel_BottomRight/Button_AutoSkill").GetComponentInChildren<UISprite>();
		LbAutoOnOffCnt	 = UICamera.transform.FindChild("Anchor_BottomRight/Panel_BottomRight/Button_AutoSkill").GetComponentInChildren<UILabel>();
		LbAutoOnOffCnt.gameObject.SetActive(false);

		// SpeedCashUser becomes "1" when offline, or when any non-zero consumeType buff resolves
		// to a TIME_OF_BATTLE buff for which CheckGlobalBuffCool returns true. Otherwise it stays
		// "0".
		if(WebClientController.instance.IsUsable)
		{
			// 연결되어 있을 경우 개인 서버 체크
			for(int i=0 ; i<AccountInfo.instance.gBuffArray.Length ; i++)
			{
				if(AccountInfo.instance.gBuffArray[i].consumeType == 0)
					continue;

				ResGlobalBuff buffRes = ResouceManager.instance.GetResGlobalBuff(int.Parse(AccountInfo.instance.gBuffArray[i].BuffIndex));

				// GlobalBuff 가 QUOTA_BUFF_TYPE.TIME_OF_BATTLE 형이면서 쿨타임 내일 경우 1배수 적용
				if(buffRes != null && buffRes.BuffType == QUOTA_BUFF_TYPE.TIME_OF_BATTLE && AccountInfo.instance.CheckGlobalBuffCool(i))
					SpeedCashUser = "1";

			}
		}
		else
		{
			// 연결되어 있지 않을 경우 무조건 디폴트는 3배속
			SpeedCashUser = "1";
		}

		// Clamps the saved step and writes it back. With "1" the range is 3..5, so a saved 0
		// becomes 3. Otherwise the range is 0..1, so a saved 4 becomes 1.
		int speedStep = PlayerPrefs.GetInt("GameSpeedUp");
		// 개인 상점에서 배속을 구입하여 모두 배속이 개방 된 경우 선택 가능 배속은 3 ~ 5로 고정이 된다. 
		if(SpeedCashUser == "1")
		{
			speedStep = Mathf.Min(speedStep, 5);
			speedStep = Mathf.Max(speedStep, 3);
		}
		else
		{
			speedStep = Mathf.Min(speedStep, 1);
			speedStep = Mathf.Max(speedStep, 0);
		}

		PlayerPrefs.SetInt("GameSpeedUp", speedStep);

		Button_Pause = UICamera.transform.FindChild("Anchor_TopRight/Panel_TopRight/Button_Pause").GetComponentInChildren<UISprite>();
		UIButton btChat = UICamera.transform.FindChild("Anchor_TopRight/Panel_TopRight/Button_Chat").GetComponent<UIButton>();
		// EventDelegate finds OnClickChat on this object by name, so renaming that method unhooks
		// the chat button.
		btChat.onClick.Add(new EventDelegate(this, "OnClickChat"));
		Button_Chat = btChat.transform.FindChild("Background").GetComponent<UISprite>();

		Label_Reason = UICamera.transform.FindChild("Anchor_Bottom/Label_Reason").GetComponent<UILabel>();
		Label_Reason.gameObject.SetActive(false);
		
		IsViewSkillSet = false;
		InitUserInfoUI();		
	}
	
	void InitUserInfoUI()
	{
		// Ally panel label reads "LV{level} {nickname}", for example "LV12 " followed by the
		// nickname. The shared Text_Builder is cleared before and after use.
		Transform panAlly = UICamera.transform.FindChild("Anchor_Top").FindChild("Panel").FindChild("AllyInfo");
		UISprite spPhoto = panAlly.FindChild("SpPhoto").GetComponent<UISprite>();
		UILabel lbName = panAlly.FindChild("LbName").GetComponent<UILabel>();
		LbAllyKillCount = panAlly.FindChild("LbKillCount").GetComponent<UILabel>();		
		LbAllyKillCount.text = "0";

		// 유저 정보 셋팅
		Text_Builder.Length = 0;
		Text_Builder.AppendFormat("LV{0} ", AccountInfo.instance.Account.Level);
		Text_Builder.Append(AccountInfo.instance.Account.NickName);
		lbName.text = Text_Builder.ToString();
		Text_Builder.Length = 0;

		
		// 유저 계급 정보 셋팅
		spPhoto.spriteName = Utility.Game.GetSpArenaRankGrade(AccountInfo.instance.Account.ArenaRankGrade);

		// The enemy panel is only filled when connected. Offline, LbEnemyKillCount is never
		// assigned.
		if(WebClientController.instance.IsUsable)
		{
			Transform panEnemy = UICamera.transform.FindChild("Anchor_Top").FindChild("Panel").FindChild("EnemyInfo");
			spPhoto = panEnemy.FindChild("SpPhoto").GetComponent<UISprite>();
			lbName = panEnemy.FindChild("LbName").GetComponent<UILabel>();
			LbEnemyKillCount = panEnemy.FindChild("LbKillCount").GetComponent<UILabel>();

			LbEnemyKillCount.text = "0";

			if(SceneController.Mode == SceneController.EBattleMode.DroiyanAttack)
			{
				WebProtocol_DroiyanAttackLobbyInfo pDroiyan = (WebProtocol_DroiyanAttackLobbyInfo)WebClientController.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));
				// Bot info comes from the lobby protocol's EnemyGrade. If no info is found, the
				// insignia and name are left empty.
				ResDroiyanAttackBotInfo resBotInfo = ResouceManager.instance.GetDroiyanAttackBotInfo(pDroiyan.EnemyGrade);

				spPhoto.spriteName = (resBotInfo != null) ? resBotInfo.InsigniaIcon : string.Empty;
				lbName.text = (resBotInfo != null) ? resBotInfo.BotName : string.Empty;
			}
		}
	}

	protected override void InitPartyUI()
	{
		base.InitPartyUI();

		// Holds one countdown label per party slot, read later by UpdatePartyCountDown.
		LbPartyCountDown = new UILabel[4];

		for(int i=0 ; i<PartyElements.Length ; i++)
		{
			LbPartyCountDown[i] = PartyElements[i].Parent.transform.FindChild("Label_Countdown").GetComponent<UILabel>();
			// Slots start disabled. UpdatePartyCountDown re-enables them once the countdown
			// reaches zero.
			PartyElements[i].SetDisableEx(true);
		}
	}

	protected override void InitSkillUI()
	{
		base.InitSkillUI();

		ShowSkillSet(false);
	}

	protected override void Update_PartyUI()
	{
		// A banner is dequeued only after MsgTime has passed, so queued kills are spaced at least
		// one second apart. Showing a new one pushes MsgTime forward, so the fade below only
		// starts once the queue is empty.
		if(QueueMessage.Count > 0 && MsgTime < Time.time)
		{
			SKilledMessage killMsg = QueueMessage.Dequeue();

			// 소멸 아이콘
			SpIconAttackUnit.spriteName = killMsg.Attacker;
			// 사망 아이콘
			SpIconDiedUnit.spriteName	= killMsg.DiedUnit;
			// 메세지
			LbMessage.text = KillCountMessage[killMsg.KillMessageIndex];
			// Restarts the scale tween from its start so each banner pops in again, even when the
			// previous one was still visible.
			KilledTween.ResetToBeginning();
			KilledTween.PlayForward();
			bMessagePlayed = true;
			MsgHideTime = 0.0f;

			PnKilled.alpha = 1.0f;
			MsgTime = Time.time + 1.0f;
		}

		// Fade-out: alpha goes linearly from 1 to 0 over 0.3 s, so 0.15 s into the fade it is 0.5.
		// Past 0.3 s the panel is forced to 0 and the banner counts as finished.
		if(bMessagePlayed && MsgTime < Time.time)
		{
			// 메세지를 보여준 뒤 알파 
			MsgHideTime += Time.deltaTime;

			// 알파
			PnKilled.alpha = Mathf.Lerp(1.0f, 0.0f, MsgHideTime / 0.3f);

			if(MsgHideTime  > 0.3f)
			{
				PnKilled.alpha = 0.0f;
				bMessagePlayed = false;
			}
		}


		// 파티 슬롯 업데이트
		for(int i=0 ; i<PartyElements.Length ; i++)
			PartyElements[i].Update();
	}
	
	/// <summary>
	/// Only counts above 1 queue a banner. The index is the count capped at the last entry, so a
	/// count of 7 picks index 4. InBonusGold is not used.
	/// </summary>
	public void PushKillMessage(int KillCount, string Attacker, string DiedUnit, int InBonusGold)
	{		
		if(KillCount > 1)
		{
			SKilledMessage killMessage = new SKilledMessage();
			killMessage.KillMessageIndex = Mathf.Min(KillCountMessage.Length - 1, KillCount);
			killMessage.Attacker = Attacker;
			killMessage.DiedUnit = DiedUnit;
			QueueMessage.Enqueue(killMessage);
		}
	}

	/// <summary>
	/// The number is formatted once into the shared builder and copied to every slot. Any value of
	/// 0 or less hides each countdown label and re-enables its slot instead.
	/// </summary>
	public void UpdatePartyCountDown(int InSec)
	{
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat("{0}", InSec);
		for(int i=0 ; i<PartyElements.Length ; i++)
		{
			if(InSec > 0)
			{
                LbPartyCountDown[i].text = Utility.Game.stringBuilder.ToString();
			}
			else
			{
				LbPartyCountDown[i].cachedGameObject.SetActive(false);
				PartyElements[i].SetDisableEx(false);
			}
		}

        Utility.Game.stringBuilder.Length = 0;
	}
	
	/// <summary>
	/// Friend calling has no UI in this mode.
	/// </summary>
	protected override void InitFriendUI(){}
	protected override void Update_FriendUI(){}


	/// <summary>
	/// In the tutorial, auto is not toggled. AutoSkillOption_Single runs and the flag is saved.
	/// Otherwise auto is flipped for every own unit and the button sprite is refreshed.
	/// </summary>
	public override void OnClickAuto()
	{
		if(PopupUI_Tutorial.IsTutorial())
		{
			AutoSkillOption_Single();
			PlayerPrefs.SetInt("AutoSkillOptionFlag", 15);
		}
		else
		{
			bIsAuto = !bIsAuto;

			for(int i=0 ; i<GC.MyUnits.Count ; i++)
			{
				// 생성 유닛의 대한 자동 설정
				if(GC.MyUnits.Count > i)
				{
					GC.MyUnits[i].SetAutoPlay(bIsAuto);
	
					// ActiveSkillRot is overridden to do nothing in this class, so this call has
					// no effect here.
					if(Owner == GC.MyUnits[i])
						ActiveSkillRot(bIsAuto);
				}
			}
	
			// Auto 카운터 액티브
			UpdateActiveAutoSkillCnt();
		}
	}

	void UpdateActiveAutoSkillCnt()
	{
		if(bIsAuto)
		{
			Button_AutoOnOff.spriteName = "AutoSkill_On";
		}
		else
		{
			Button_AutoOnOff.spriteName = "AutoSkill_Off";
		}
	}

	/// <summary>
	/// A non-zero "AutoSkill" pref turns auto on. The tutorial forces it off and sets normal 1x
	/// speed without writing either back to prefs.
	/// </summary>
	protected override void LoadAutoSkillOption()
	{
		int check_auto = PlayerPrefs.GetInt("AutoSkill");

		bIsAuto = (check_auto == 0) ? false : true;

		if(PopupUI_Tutorial.IsTutorial())
		{
			bIsAuto  = false;
			GameSpeedUp = EGameSpeedUp.NormalSpeed1X;
			PopupUI_Tutorial.SetPlayerController(this);
		}

		if(bIsAuto)
			Button_AutoOnOff.spriteName = "AutoSkill_On";
		else
			Button_AutoOnOff.spriteName = "AutoSkill_Off";


		// 자동 스킬
		GC.SetAutoPlay(bIsAuto);

		ActiveSkillRot(bIsAuto);
	}

	/// <summary>
	/// Kept empty so the base class never runs skill rotation in this mode.
	/// </summary>
	protected override void ActiveSkillRot(bool bActive){}

	protected override void DragUpdate()
	{
	}
	
	/// <summary>
	/// Without an effect interface, nothing is checked. Otherwise a dead owner is dropped and all
	/// effects are stopped.
	/// </summary>
	protected override void UpdateInput()
	{
		if(GC.EffInterface == null)
			return;

		if(Owner != null && Owner.bIsDied)
		{
			SetOwner(null);
			GC.EffInterface.StopAllEffect();
		}
	}


	/// <summary>
	/// True only when nothing is queued and no banner is shown or fading.
	/// </summary>
	public bool EmptyMessageQueue()
	{
		return ((QueueMessage.Count == 0) && !bMessagePlayed);
	}

	/// <summary>
	/// Does nothing unless _IsViewSkillSet is true, so InitSkillUI's hide call can be a no-op.
	/// </summary>
	public override void ShowSkillSet(bool bVisible)
	{
		if(_IsViewSkillSet && Panel_Skill != null)
			Panel_Skill.SetActive(bVisible);
	}

	public bool GetIsAutoSkill()
	{
		return bIsAuto;
	}

	/// <summary>
	/// The three skill buttons ignore clicks unless _IsViewSkillSet is true, then defer to the base
	/// class.
	/// </summary>
	public override void OnClick_ActiveSkill1()
	{
		if(!_IsViewSkillSet)
			return;
		
		base.OnClick_ActiveSkill1();
	}
	public override void OnClick_ActiveSkill2()
	{
		if(!_IsViewSkillSet)
			return;
		
		base.OnClick_ActiveSkill2();
	}
	public override void OnClick_ActiveSkill3()
	{
		if(!_IsViewSkillSet)
			return;
		
		base.OnClick_ActiveSkill3();
	}

}
