/*
 * Shows timed battle messages and, when the battle ends, one result panel chosen by the mode's
 * Init method. InitUI must run first because it resolves the labels and ResultParent that the
 * other methods use. Each Init method loads a prefab under ResultParent and sets ResultType.
 * EndGame then activates the matching panel, gives it the win flag, gold, kill counts or hero, and
 * shows the OK button, which returns to the lobby. The class also implements IUIBattleResult:
 * story-like, arena, Droiyan and antique modes get this object back, and the other modes get their
 * loaded panel.
 */
using UnityEngine;

//// 전투 중 알림 메시지(시작, 지역 클리어, 승리, 실패)와 모드별 결과 화면
public class UIBattleMsg_Base : MonoBehaviour, IUIBattleResult
{
	enum EResultType
	{
		Unit,
		Arena,
		DroiyanAttack,
		Mode,
		Antique
	}

	const float MsgDuration = 2f;

	GameController GC;
	UILabel LbMsg;
	UILabel LbGold;
	Transform ResultParent;
	EResultType ResultType = EResultType.Unit;
	IUIBattleResult ModeResult;
	UIBattleMsg_UnitResult UnitResult;
	UIBattleMsg_UnitResult_Arena ArenaResult;
	UIBattleMsg_UnitResult_DroiyanAttack DroiyanResult;
	UIBattleMsg_UnitResult_Antique AntiqueResult;

	float MsgEndTime;
	bool bWin = true;
	float GoldGain;
	int StartMsgArea;
	int EndMsgTime;
	public string CurrentMsg = string.Empty;
	public HeroInfo TakeHero;
	public Itemable TakeItem;
	public WebProtocol_TimeAttack.GainedRewardItem RewardItem;
	/// <summary>
	/// Eight kill-count slots indexed like GC.MyUnits; SetArenaKillCount ignores indices outside 0
	/// to 7.
	/// </summary>
	public int[] KillCounts = new int[8];
	public bool bResultShown;

	public bool bMsgFinish
	{
		// True once MsgDuration has passed since the last ShowMsg, e.g. a message shown at 30 s is
		// finished from 32 s.
		get { return Time.time >= MsgEndTime; }
	}

	public void InitUI()
	{
		GC = FindObjectOfType(typeof(GameController)) as GameController;
		LbMsg = Comp<UILabel>(Child(transform, "LbMsg"));
		LbGold = Comp<UILabel>(Child(transform, "LbGold"));
		// ResultParent is looked up beside this object when it has a parent, and under it
		// otherwise.
		ResultParent = Child(transform.parent != null ? transform.parent : transform, "ResultParent");
		GameObject btnOK = Child(ResultParent, "BtnOK").gameObject;
		Comp<UIButton>(btnOK.transform).onClick.Add(new EventDelegate(this, "OnClickOK"));
		// The OK button starts hidden; EndGame enables it once a non-mode result panel is shown.
		btnOK.SetActive(false);
		LbMsg.gameObject.SetActive(false);
	}

	static Transform Child(Transform parent, string strName)
	{
		// A missing child is created empty instead of being returned as null, so later lookups and
		// Comp calls get an object.
		Transform tr = parent.FindChild(strName);
		if (tr == null)
		{
			tr = new GameObject(strName).transform;
			tr.parent = parent;
		}
		return tr;
	}

	static T Comp<T>(Transform tr) where T : Component
	{
		T comp = tr.GetComponent<T>();
		return (comp != null) ? comp : tr.gameObject.AddComponent<T>();
	}

	void ShowMsg(string strMsg)
	{
		CurrentMsg = strMsg;
		LbMsg.text = strMsg;
		LbMsg.gameObject.SetActive(true);
		MsgEndTime = Time.time + MsgDuration;
	}

	public void SetStartMsg(int iArea)
	{
		StartMsgArea = iArea;
		ShowMsg(string.Format(Localization.Get("BattleAreaStart"), iArea));
	}

	public void SetEndMsg(int iRemainTime)
	{
		// The remaining time goes into the gold label, which SetGoldGain and the point setters
		// also write, so the last call wins.
		EndMsgTime = iRemainTime;
		LbGold.text = iRemainTime.ToString();
	}

	public void WinMesssage(string strMsg)
	{
		bWin = true;
		ShowMsg(strMsg);
	}

	public void LastWinMesssage(string strMsg)
	{
		bWin = true;
		ShowMsg(strMsg);
	}

	public void FailMesssage(string strMsg)
	{
		bWin = false;
		ShowMsg(strMsg);
	}

	public void SetGoldGain(float fGold)
	{
		GoldGain = fGold;
		// Rounded for display only, and GoldGain keeps the fraction, e.g. 12.6 shows 13.
		LbGold.text = Mathf.RoundToInt(fGold).ToString();
	}

	public void SetRewardItem(WebProtocol_TimeAttack.GainedRewardItem item)
	{
		RewardItem = item;
	}

	IUIBattleResult LoadModeResult<T>(string strPrefab) where T : Component
	{
		GameObject obj = Instantiate(Resources.Load(strPrefab), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.parent = ResultParent;
		obj.transform.localScale = Vector3.one;
		// The found or added component is used through the interface, initialised with GC, then
		// hidden until EndGame.
		ModeResult = Comp<T>(obj.transform) as IUIBattleResult;
		ModeResult.InitUI(GC);
		ModeResult.HideObject();
		ResultType = EResultType.Mode;
		return ModeResult;
	}

	T LoadUnitResult<T>(string strPrefab) where T : Component
	{
		GameObject obj = Instantiate(Resources.Load(strPrefab), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.parent = ResultParent;
		obj.transform.localScale = Vector3.one;
		return Comp<T>(obj.transform);
	}

	//// 스토리 모드 (그리고 결과가 영웅 목록인 모드들)
	public IUIBattleResult InitStoryMode(GameController InGC)
	{
		GC = InGC;
		ResultType = EResultType.Unit;
		UnitResult = LoadUnitResult<UIBattleMsg_UnitResult>("Prefabs/UI/PnBattleResulUnit");
		UnitResult.InitUI();
		DeckInfo deck = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		// Shows at most four deck slots, none when there is no deck; empty slots pass a null hero
		// to SetHero.
		for (int i = 0; deck != null && i < deck.Length && i < 4; ++i)
		{
			//// 결과의 경험치 변화는 전투 시작 때의 값부터 (스토리 모드는 시작 요청이 이미 적어 두었다)
			HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(deck.GetSlot(i));
			if (hInfo != null)
			{
				hInfo.PrevExp = hInfo.Exp;
				hInfo.PrevLevel = hInfo.Level;
			}
			UnitResult.SetHero(i, hInfo);
		}
		UnitResult.gameObject.SetActive(false);
		return this;
	}

	/// <summary>
	/// These modes reuse the story layout with the GC already stored.
	/// </summary>
	public IUIBattleResult InitEventDungeon()
	{
		return InitStoryMode(GC);
	}

	public IUIBattleResult InitWeeklyDungeon()
	{
		return InitStoryMode(GC);
	}

	public IUIBattleResult InitInfiniteTowerMode()
	{
		return InitStoryMode(GC);
	}

	public IUIBattleResult InitArenaBattleMode()
	{
		ResultType = EResultType.Arena;
		ArenaResult = LoadUnitResult<UIBattleMsg_UnitResult_Arena>("Prefabs/UI/PnBattleResulUnit_Arena");
		ArenaResult.InitUI();
		ArenaResult.gameObject.SetActive(false);
		return this;
	}

	public IUIBattleResult InitDroiyanAttackBattleMode()
	{
		ResultType = EResultType.DroiyanAttack;
		DroiyanResult = LoadUnitResult<UIBattleMsg_UnitResult_DroiyanAttack>("Prefabs/UI/PnBattleResulUnit_DroiyanAttack");
		DroiyanResult.InitUI();
		DroiyanResult.gameObject.SetActive(false);
		return this;
	}

	//// 유물 탐사 : 고른 영웅 하나의 결과
	public IUIBattleResult InitAntiqueMode(HeroInfo hero)
	{
		ResultType = EResultType.Antique;
		AntiqueResult = LoadUnitResult<UIBattleMsg_UnitResult_Antique>("Prefabs/UI/PnBattleResulUnit_Antique");
		AntiqueResult.InitUI();
		AntiqueResult.gameObject.SetActive(false);
		// The hero is set here; EndGame sets it again from the panel's MyUnitElement.
		AntiqueResult.SetHero(hero);
		return this;
	}

	public IUIBattleResult InitDominionMode()
	{
		return LoadModeResult<UIBattleMsg_DominionMode>("Prefabs/UI/PnBattleResultDominion");
	}

	//// 타워 디펜스 (월드 보스) : 파티의 결과 (길드 레이드의 결과는 길드 보스 체력을 읽는다)
	public IUIBattleResult InitTowerDefMode()
	{
		return InitStoryMode(GC);
	}

	public IUIBattleResult InitGuildVSBattleMode()
	{
		return LoadModeResult<UIBattleMsg_GuildVS>("Prefabs/UI/PnBattleResultGuildVS");
	}

	public IUIBattleResult InitSCModeTimeAttack()
	{
		return LoadModeResult<UIBattleMsg_SCModeTimeAttack>("Prefabs/UI/PnBattleResultSCMode");
	}

	public IUIBattleResult InitSCModeTowerAttack()
	{
		return LoadModeResult<UIBattleMsg_SCModeTowerAttack>("Prefabs/UI/PnBattleResultSCMode");
	}

	//// 결과 화면 표시 (종료 요청의 응답 후)
	public void EndGame()
	{
		bResultShown = true;
		LbMsg.gameObject.SetActive(false);
		switch (ResultType)
		{
		// Mode panels get the win flag and gold, then return early, so BtnOK below stays hidden
		// for them.
		case EResultType.Mode:
			((Component)ModeResult).gameObject.SetActive(true);
			ModeResult.BattleEnd(bWin, GoldGain);
			return;
		case EResultType.Arena:
			ArenaResult.gameObject.SetActive(true);
			ArenaResult.SetResultWin(bWin);
			// Kill counts pair with units by index, so SetArenaKillCount must follow the order of
			// GC.MyUnits.
			for (int i = 0; GC != null && i < GC.MyUnits.Count; ++i)
			{
				ArenaResult.SetHero(i, GC.MyUnits[i].heroInfo);
				ArenaResult.UpdateResult(i, KillCounts[i]);
			}
			break;
		case EResultType.DroiyanAttack:
			DroiyanResult.gameObject.SetActive(true);
			DroiyanResult.SetResultWin(bWin);
			for (int i = 0; GC != null && i < GC.MyUnits.Count; ++i)
			{
				DroiyanResult.SetHero(i, GC.MyUnits[i].heroInfo);
				DroiyanResult.UpdateResult(i, KillCounts[i]);
			}
			break;
		case EResultType.Antique:
			AntiqueResult.gameObject.SetActive(true);
			AntiqueResult.SetHero(AntiqueResult.MyUnitElement.heroInfo);
			AntiqueResult.UpdateResult(bWin, true);
			break;
		// Unit is the initial ResultType, so if no Init method changed it, the story panel is
		// shown.
		default:
			UnitResult.gameObject.SetActive(true);
			UnitResult.UpdateResult(bWin, true);
			break;
		}
		ResultParent.FindChild("BtnOK").gameObject.SetActive(true);
	}

	public void OnClickOK()
	{
		if (GC != null)
		{
			GC.ReturnLobby();
		}
	}

	public void InitUI(GameController InGC)
	{
		GC = InGC;
	}

	/// <summary>
	/// Stores the win flag and gold and then shows the result; the gold breakdown arguments are not
	/// used.
	/// </summary>
	public void BattleEnd(bool bInWin, float GetGold = 0.0f, int OrigGold = 0, int BuffGold = 0, int CharGold = 0, int DominionGold = 0)
	{
		bWin = bInWin;
		SetGoldGain(GetGold);
		EndGame();
	}

	public void SetTowerTimeTitle(string time)
	{
		LbMsg.text = time;
	}

	public void SetTowerPointTitle(double point)
	{
		LbGold.text = point.ToString();
	}

	public void SetTakePoint(long InPoint)
	{
		LbGold.text = InPoint.ToString();
	}

	public void SetTakeETC(string IconName, int amount)
	{
		// Only records text in CurrentMsg; no label is updated.
		CurrentMsg = IconName + " x" + amount;
	}

	public void SetTakeItem(Itemable item)
	{
		TakeItem = item;
	}

	public void SetTakeGold(int InGold)
	{
		SetGoldGain(InGold);
	}

	public void SetTakeBattlePoint(int InOldPoint, int InNewPoint, int AcquiredPoint, int InBonusPoint)
	{
		LbGold.text = string.Format("{0} -> {1} (+{2}, +{3})", InOldPoint, InNewPoint, AcquiredPoint, InBonusPoint);
	}

	public void SetTakeHero(HeroInfo hInfo)
	{
		TakeHero = hInfo;
	}

	public void SetArenaKillCount(int iIndex, int KillCount)
	{
		if (iIndex >= 0 && iIndex < KillCounts.Length)
		{
			KillCounts[iIndex] = KillCount;
		}
	}

	public void HideObject()
	{
		// Hides the whole result area, including any loaded panel and the OK button.
		ResultParent.gameObject.SetActive(false);
	}

	public bool PressBackKey()
	{
		// The back key is used only after results appear, and then it acts like OK.
		if (!bResultShown)
		{
			return false;
		}
		OnClickOK();
		return true;
	}
}
