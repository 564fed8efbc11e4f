/*
 * Runs a weekly-dungeon battle with a gem-paid team revive. Init fetches the weekly-dungeon
 * protocol into wdPtc, and InitBattleMessage then uses its difficulty to set up the result UI and
 * the revive popup with its cost. InitUnitsByDeck gives each hero a revive skill, stored in
 * ReviveBuff. When the whole team falls, UpdateAilveUnits moves the popup through None, WaitPopup,
 * Revive and Giveup. WaitQuestion, ReviveCallback and ReviveUnit carry out that choice. The end
 * report goes through wdPtc, and known server errors send the player back to the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController_WeeklyDungeon : GameController
{
	/// <summary>
	/// One revive skill per hero for which skill 30579 loaded. Entry i is matched to MyUnits[i] in
	/// ReviveUnit.
	/// </summary>
	List<Skill> ReviveBuff = new List<Skill>();
    // 부활 팝업
    private UIBattleReviveInAntique RevivePopup;
    /// <summary>
    /// Gem price of a revive for the current difficulty, read once in InitBattleMessage.
    /// </summary>
    private int ReviveCost;

    protected override void Init()
	{
		// wdPtc is assigned before base.Init, so any override reached during base initialization
		// already sees it.
		wdPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
		base.Init();
	}

	protected override void InitBattleMessage()
	{
		Transform ui = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;

		Transform chkAnchor = ui.transform.FindChild("BattleMsgNormalAnchor");
		UIBattleMessage = chkAnchor.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
		UIBattleMessage.InitUI();

        UIBattleResult = UIBattleMessage.InitWeeklyDungeon();

        // 맵 이름 지정
        UISprite tempSprite = GameObject.Find("SP_BattleMapNameBG").GetComponent<UISprite>();
        UILabel tempLabel = tempSprite.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();

        ResMap pResMap = SceneController.GetMapInfo();
        tempLabel.text = pResMap.MapName;

        const float fMapBgFixWidth = 230.0f;
        const float fMapBGSrpitePadding = 35.0f;

        // Width of the name text plus 12. Subtracting and then adding the fixed width leaves
        // iWidth equal to that margin plus 35, rounded up. Example: text 100 wide at scale 1 gives
        // 112, and the background is 147 wide.
        float fBgFrontLineMargin = tempLabel.printedSize.x * tempLabel.gameObject.transform.localScale.x + 12.0f;
        float fMaBgOneStepLineMargin = fBgFrontLineMargin - fMapBgFixWidth;

        int iWidth = Mathf.CeilToInt(fMapBgFixWidth + fMaBgOneStepLineMargin + fMapBGSrpitePadding);
        tempSprite.width = iWidth;

        {
            // 부활 팝업 ..
            string toLoad = "Prefabs/UI/PnAntiqueRevive";
            GameObject AlertObject = Instantiate(Resources.Load(toLoad),
                                                Vector3.zero,
                                                Quaternion.identity) as GameObject;

            // The popup is parented under the result anchor and reset to its local origin at unit
            // scale, so it lines up with the other result panels.
            AlertObject.transform.parent      = ui.transform.FindChild("BattleMsgNormalAnchor/ResultParent");
            AlertObject.transform.localPosition   = Vector3.zero;
            AlertObject.transform.localScale      = Vector3.one;

            RevivePopup	= AlertObject.GetComponent<UIBattleReviveInAntique>();
            // Difficulty must be known here, because the cost depends on it.
            ReviveCost = ResouceManager.instance.GetWeeklyDungeonReviveCost(0, wdPtc.iDifficulty);
            RevivePopup.InitUI(ReviveCost);
        }
	}

	protected override void InitUnitsByDeck()
	{
		for (int i = 0; i < 4; ++i)
		{
			HeroInfo HeroInfo = Singleton<AccountInfo>.instance.GetHeroInfoFromCurrentDeckSlot(i);
			if (HeroInfo == null)
				continue;

			GameObject obj = Instantiate(UnitPrefab) as GameObject;
			obj.name = "MyUnit_" + i;

			SpawnPoint sp;

			Unit cs;
			ResCreature res = ResouceManager.instance.GetRes( HeroInfo.ResID );
			if ( res.Class == ResCreature.eClassType.Support_Heal || 
				 res.Class == ResCreature.eClassType.Summon || 
				 res.Class == ResCreature.eClassType.Support_Mix )
			{
				cs= obj.AddComponent<Unit_Healer>();
			}
			else
			{
				cs= obj.AddComponent<Unit>();
			}

			sp = FindPlayerStartPoint(i, 0);
			cs.PlayerStartSlot = i;
			cs.Init(UnitIndex++, HeroInfo.ResID, HeroInfo.Level, HeroInfo.Grade, HeroInfo.Enchant, HeroInfo.MedicineUseAtk, HeroInfo.MedicineUseDef, HeroInfo.MedicineUseHp, 0, sp.AreaIndex, sp.Index, sp.gameObject.transform.position, sp.gameObject.transform.rotation, this, 0, 0f, HeroInfo);
            ListUnits.Add(cs);
            MyUnits.Add(cs);
            cs.Spawn(true);
            cs.SetHeroInfo(HeroInfo);

			// A separate revive skill object is made for every hero placed. It is only triggered
			// by ReviveUnit after a paid revive.
			ResSkill reviveSkill = ResouceManager.instance.GetResSkill(30579);
			if (reviveSkill != null)
			{
				GameObject skillObj = new GameObject("Skill_BattleRevive");
				Skill skill = skillObj.AddComponent<Skill_BattleRevive>();
				skill.Init(reviveSkill, string.Empty, cs, this);
				ReviveBuff.Add(skill);
			}
		}
	}

	protected override void RequestStoryModeEnd()
	{
		if (wdPtc != null)
		{
			wdPtc.reqType = WebProtocol_WeeklyDungeon.ReqType.DungeonEnd;
			wdPtc.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
		}
		else
			NetworkCallback_EndStoryMode(0);
	}

	/// <summary>
	/// Returns true only for code 0. The closed-dungeon errors and the two listed hero errors each
	/// open a confirm box that returns to the lobby, and any other error just returns false.
	/// </summary>
	bool CheckEndError(int iErrorCode)
	{
	    if (iErrorCode == 0)
	        return true;

        if (iErrorCode == (int)ErrorCode.WD_CLOSED ||
            iErrorCode == (int)ErrorCode.WD_NOT_READY_TOMORROW ||
            iErrorCode == (int)ErrorCode.WD_NOT_READY_TODAY)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                    Localization.Get("NotTimeWeeklyDungeon"),
                                                                    MessageBoxCallback_ReturnLobby,
                                                                    InConfirmSound: "Sound_Ui_lobby_button_click");
        }
        else if (iErrorCode == (int)ErrorCode.COUNTER_VALIENASS_HERO_BEFORE_USE ||
                    iErrorCode == (int)ErrorCode.COUNTER_VALIENASS_HERO_AFTER_USE)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                    Localization.Get("ErrorHackHeroBattle"),
                                                                    MessageBoxCallback_ReturnLobby,
                                                                    InConfirmSound: "Sound_Ui_lobby_button_click");
        }

        return false;
	}

	void MessageBoxCallback_ReturnLobby(bool bResult)
    {
        ReturnLobby();
    }

	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
        if (!CheckEndError(iErrorCode))
            return;

		if (iErrorCode == 0)
		{
			if (wdPtc != null)
			{
				UIBattleMessage.SetGoldGain(wdPtc.iGainGold);
			}
			// EndGame runs whether or not wdPtc is set. The gold gain is only filled in when wdPtc
			// is set.
			UIBattleMessage.EndGame();
		}
	}

	protected override float StartBattleMessage()
	{
		// The start message is shown only when CurrentArea is below 2. The returned 0.2 s is the
		// delay BattleReady-style callers wait.
		if(CurrentArea < 2)
		{

			UIBattleMessage.WinMesssage(string.Format(Localization.Get("WeeklyDungeonStart"), GetCurrentDifficulty()));
		}
		return 0.2f;
	}

	protected override bool UpdateAilveUnits()
	{
		// Team 1 wiped means a win. It is a map win only on the last wave of the last area, and an
		// area clear otherwise.
		if(GetAliveUnitNum(1) == 0)
		{
			if(CurrentArea == MaxArea && CurrentWave == MaxWave)
			{
				BattleMsg = EBattleMsgState.WinMap;
			}
			else
			{
				BattleMsg = EBattleMsgState.AreaClear;
			}

			ClearArea = CurrentArea;
			ClearWave = CurrentWave;

			return true;
		}
		else if(GetAliveUnitNum(0) == 0)
        {
            // Team 0 wiped starts the revive flow. Example: with 50 gems and a cost of 30, the
            // popup state becomes WaitPopup and the battle keeps running. With 20 gems, the state
            // becomes Giveup and the battle ends as failed.
            if (RevivePopup.state == UIBattleReviveInAntique.EReviveState.None)
            {
                if (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) >= ReviveCost)
                {
                    RevivePopup.state = UIBattleReviveInAntique.EReviveState.WaitPopup;
                    StartCoroutine(WaitQuestion());
                    return false;
                }
                else
                {
                    RevivePopup.state = UIBattleReviveInAntique.EReviveState.Giveup;
                    BattleMsg = EBattleMsgState.Failed;
                    return true;
                }
            }
            else if (RevivePopup.state == UIBattleReviveInAntique.EReviveState.Revive ||
                     RevivePopup.state == UIBattleReviveInAntique.EReviveState.WaitPopup)
            {
                    return false;
            }
            else if (RevivePopup.state == UIBattleReviveInAntique.EReviveState.Giveup)
            {
                BattleMsg = EBattleMsgState.Failed;
                return true;
            }
        }

		return false;
	}

    /// <summary>
    /// Waits 1.5 s after the wipe before showing the revive question.
    /// </summary>
    IEnumerator WaitQuestion()
    {
        yield return new WaitForSeconds(1.5f);
        RevivePopup.OpenUI(ReviveCallback);
    }

    private void ReviveCallback(bool bResult)
    {
        // Any team 0 unit still alive is killed first, so the revive always starts from a fully
        // dead team.
        for (int i=0; i < GetUnitNum(); i++)
        {
            Unit tempUnit = GetUnit(i);
            if (tempUnit.bIsDied == false && tempUnit.GetTeamIndex() == 0)
            {
                tempUnit.Died();
            }
        }

        if (bResult == true)
        {
            for (int i = 0; i < MyUnits.Count; ++i)
            {
                // Each hero is revived by its own coroutine, all after the same one-second delay.
                StartCoroutine(ReviveUnit(i));
            }
        }
    }

    IEnumerator ReviveUnit(int i)
    {
        yield return new WaitForSeconds(1.0f);
        MyUnits[i].Revive(0);

		if( i==0 )
		{
			// The hero in slot 0 of MyUnits becomes the player-controlled unit again.
			gameObject.GetComponent<PlayerController>().SetOwner( MyUnits[i] );
		}

        // Resetting to None lets a later wipe offer another revive.
        RevivePopup.state = UIBattleReviveInAntique.EReviveState.None;

		// The Count check covers heroes for whom no revive skill was created.
		if(ReviveBuff.Count > i && ReviveBuff[i] != null)
		{
			ReviveBuff[i].Active();
		}
    }

	protected override BattleState BattleEndMsg()
	{
		BattleState result = BattleState.BattleEnd;

		switch(BattleMsg)
		{
		// An area clear keeps BattleEnd without calling any clear handlers.
		case EBattleMsgState.AreaClear:
			break;

		case EBattleMsgState.WinMap:
			ClientClearArea();
			ClientClearMap();
			UIBattleMessage.LastWinMesssage(string.Format(Localization.Get("WeeklyDungeonEnd"), GetCurrentDifficulty()));
			result = BattleState.BattleEnd;
			break;

		case EBattleMsgState.Failed:
			// A failed run goes back to the lobby and exits the battle instead of ending it
			// normally.
			ReturnLobby();
			result = BattleState.BattleExit;
			break;
		}

		BattleMsg = EBattleMsgState.None;

		return result;
	}

	/// <summary>
	/// Left empty, so the ClientClearArea call on a map win does nothing here.
	/// </summary>
	protected override void ClientClearArea()
	{
	}

	private WebProtocol_WeeklyDungeon wdPtc;

	public string GetCurrentDifficulty()
	{
		if(wdPtc == null)
			return string.Empty;
		// Maps difficulty levels 1 to 6 to their localized names. Any other value, or a missing
		// protocol, gives an empty string.
		switch(wdPtc.iDifficulty)
		{
		case 6: return Localization.Get("DifficultyDiabolic");
		case 5: return Localization.Get("DifficultyVeryHard");
		case 4: return Localization.Get("DifficultyHard");
		case 3: return Localization.Get("DifficultyNormal");
		case 2: return Localization.Get("DifficultyEasy");
		case 1: return Localization.Get("DifficultyVeryEasy");
		}

		return string.Empty;
	}
    
	public override UIBattleReviveInAntique GetRevivePopup()
	{
		return RevivePopup;
	}
}
