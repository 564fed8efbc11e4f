/*
 * Holds the auto-restart flag for story battles and forces it off outside Normal mode. Once
 * AttachAutoBattle has supplied the battle's pause button sprite and GameController, it reflects
 * the flag onto both.
 */
using UnityEngine;

//// 스토리 모드 자동 재시작(자동 전투) 상태
public class AutoStartBattleController : Singleton<AutoStartBattleController>
{
	public bool bUseAutoStartBattle;
	UISprite ButtonPause;
	GameController GC;

	public override void Init()
	{
		if (!CanUseAutoStartInMode())
		{
			bUseAutoStartBattle = false;
		}
	}

	public bool CanUseAutoStartInMode()
	{
		return SceneController.Mode == SceneController.EBattleMode.Normal;
	}

	public bool CheckHasAutoBattle()
	{
		int iLevel = 0;
		// A level that fails to parse counts as 0, so the check then passes only if
		// AutoRestartLevel is 0 or less.
		int.TryParse(Singleton<AccountInfo>.instance.Account.Level, out iLevel);
		return iLevel >= Utility.Game.AutoRestartLevel;
	}

	//// 전투 화면의 일시정지 버튼과 컨트롤러에 연결
	public void AttachAutoBattle(UISprite InButtonPause, GameController InGC)
	{
		ButtonPause = InButtonPause;
		GC = InGC;
		if (!CanUseAutoStartInMode())
		{
			bUseAutoStartBattle = false;
		}
		UpdateState();
	}

	public void ActiveAutoStartBattle()
	{
		bUseAutoStartBattle = true;
		UpdateState();
	}

	public void DeactiveAutoStartBattle()
	{
		bUseAutoStartBattle = false;
		UpdateState();
	}

	void UpdateState()
	{
		if (ButtonPause != null)
		{
			ButtonPause.spriteName = bUseAutoStartBattle ? "AutoStart_off_Base" : "Icon_Pause";
		}
		// Only turning the flag on is pushed to the controller; turning it off changes the sprite
		// but sends nothing to GC.
		if (GC != null && bUseAutoStartBattle)
		{
			GC.SetAutoBattle(true);
		}
	}
}
