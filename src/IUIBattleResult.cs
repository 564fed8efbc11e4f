//// 전투 결과 화면 (모드마다 구현)
public interface IUIBattleResult
{
	void InitUI(GameController InGC);
	/// <summary>
	/// Every argument after bWin is optional and the gold values default to zero, so a caller may
	/// report only the outcome.
	/// </summary>
	void BattleEnd(bool bWin, float GetGold = 0.0f, int OrigGold = 0, int BuffGold = 0, int CharGold = 0, int DominionGold = 0);
	void SetTowerTimeTitle(string time);
	void SetTowerPointTitle(double point);
	void SetTakePoint(long InPoint);
	void SetTakeETC(string IconName, int amount);
	void SetTakeItem(Itemable item);
	void SetTakeGold(int InGold);
	void SetTakeBattlePoint(int InOldPoint, int InNewPoint, int AcquiredPoint, int InBonusPoint);
	void SetTakeHero(HeroInfo hInfo);
	void SetArenaKillCount(int iIndex, int KillCount);
	void HideObject();
	bool PressBackKey();
}
