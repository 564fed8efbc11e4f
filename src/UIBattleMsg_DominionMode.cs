/*
 * Shows the result screen for a guild raid tower battle, and a live "next guild member to beat"
 * readout during play. InitUI must run first: it caches the labels, shows the boss HP before the
 * fight, spawns the hero result panel and builds BestScoreList from guild members who score above
 * the player. While the battle runs, SetTowerPointTitle feeds the current score to
 * UpdateBestScore, which drops the members already passed. At the end the SetTake* calls store
 * gold and score, then BattleEnd (or TrainingEnd in training) works out the boss state and opens
 * the result window. The static fields of PopupMessageBox_GuildMemberRank and the shared
 * Utility.Game.stringBuilder are state this class shares with other code.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class UIBattleMsg_DominionMode : MonoBehaviour, IUIBattleResult {

    /// <summary>
    /// Win flag passed to UnitResult.UpdateResult; BattleEnd forces it true when the boss's
    /// remaining HP reaches zero, and TrainingEnd sets it false.
    /// </summary>
    private bool bTowerWin;
    private GameObject GuildRaidMsg;
    private UILabel BossOldHP;
    private UILabel BossNewHP;
    private GameObject BossKill;

    private GameObject ResultParent;

    GameController GC;
    UIBattleMsg_UnitResult UnitResult;

    private GameObject LBNewScore;

    private UILabel LbTowerTotalPoint = null;
    private UILabel LbGoldSum = null;
    private GameObject TowerTitle;
    private UILabel LbTowerPoint = null;

    /// <summary>
    /// Filled by SetTakeGold or SetTakeBattlePoint, and read by BattleEnd in place of its GetGold
    /// argument, so one of those must be called first.
    /// </summary>
    int TowerGetGold = 0;
    /// <summary>
    /// Final score, set by SetTakePoint or SetTakeBattlePoint (whichever runs last wins), then
    /// animated as the total and compared with the stored best.
    /// </summary>
    long TowerScore = 0;

    string TowerBounusLabel = string.Empty;
    string ScoreLabel = string.Empty;

    private GameObject NewScoreTitle;
    private UILabel LbNewScroe = null;

    private UILabel LbCurRank = null;
    private UISprite SpNewRecord = null;
    /// <summary>
    /// Guild members still ahead of the player, sorted so index 0 is the nearest one to overtake.
    /// </summary>
    private List<GuildUserInfo> BestScoreList = new List<GuildUserInfo>();

    /// <summary>
    /// 길드원 정보를 점수를 기준으로 오름 차순 한다.
    /// </summary>
    private int SortGuildMemberList(GuildUserInfo g1, GuildUserInfo g2)
    {
        // 주차별 포인트로 정렬 한다.
        if (g1.GtdPoint > g2.GtdPoint) return 1;
        // Ascending order puts the lowest score above the player first; ties fall back to nickname
        // order.
        if (g1.GtdPoint < g2.GtdPoint) return -1;

        return string.Compare(g1.fInfo.NickName, g2.fInfo.NickName);
    }

    public void InitUI(GameController InGC)
    {
       
        GC = InGC;

        // 제목
        TowerTitle = transform.FindChild("Anchor_TopLeft/ScoreGroup/SP_FrameBG").gameObject;

        TowerBounusLabel = Localization.Get("TowerBonusLabel");
        ScoreLabel = Localization.Get("ScoreLabel");

        // 결과창
        ResultParent = transform.FindChild("Parent").gameObject;

        LbTowerTotalPoint = ResultParent.transform.FindChild("LB_TotalPoint").GetComponent<UILabel>();
        LbGoldSum = ResultParent.transform.FindChild("GoldSumInfo/LB_GoldSum").GetComponent<UILabel>();
        SpNewRecord = ResultParent.transform.FindChild("SP_NewScore").GetComponent<UISprite>();
        SpNewRecord.cachedGameObject.SetActive(false);

        LbNewScroe = transform.FindChild("Anchor_TopLeft/ScoreGroup/LB_NewScore").GetComponent<UILabel>();
        LbTowerPoint = transform.FindChild("Anchor_TopLeft/ScoreGroup/LB_Score").GetComponent<UILabel>();
        LbCurRank = transform.FindChild("Anchor_TopLeft/ScoreGroup/LB_Rank").GetComponent<UILabel>();

        GuildRaidMsg = ResultParent.transform.FindChild("GuildRaidMsg").gameObject;

        BossKill = ResultParent.transform.FindChild("LB_BossKill").gameObject;
        // A positive rate means the boss is still alive; only then are the HP labels looked up and
        // the old HP written, so BossNewHP stays unassigned otherwise.
        double BossHPRate = Singleton<AccountInfo>.instance.Guild.GuildBossHP / Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP;
        if (BossHPRate > 0)
        {
            BossNewHP = GuildRaidMsg.transform.FindChild("LB_NewBossHP").GetComponent<UILabel>();
            BossOldHP = GuildRaidMsg.transform.FindChild("LB_OldBossHP").GetComponent<UILabel>();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildRaidMsgBossHP"), (BossHPRate * 100.0));
            BossOldHP.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;            
        }

        // The per-hero panel is parented to this object's parent, so it sits beside this window
        // and is hidden until results are shown.
        GameObject obj = Instantiate(Resources.Load("Prefabs/UI/PnBattleResulUnit"), Vector3.zero, Quaternion.identity) as GameObject;

        obj.transform.parent = transform.parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        UnitResult = obj.GetComponent<UIBattleMsg_UnitResult>();
        UnitResult.InitUI();

        // 덱 정보 읽기
        DeckInfo deck = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
        for (int i = 0; i < deck.Length; i++)
        {
            string heroGUID = deck.GetSlot(i);
            HeroInfo info = Singleton<AccountInfo>.instance.GetHero(heroGUID);
            if (info != null)
            {
                // Snapshot of exp and level taken before the battle so the panel can show what was
                // gained; null heroes are still passed as empty slots.
                info.PrevExp = info.Exp;
                info.PrevLevel = info.Level;
            }
            UnitResult.SetHero(i, info);
        }

        UnitResult.gameObject.SetActive(false);
        ResultParent.SetActive(false);

        // 베스트 기록 구하기
        int curTowerScore = 0;
        // A parse failure leaves the stored score at 0, so every other member with a positive
        // point counts as ahead.
        int.TryParse(Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore, out curTowerScore);

        BestScoreList.Clear();
        foreach (var item in Singleton<AccountInfo>.instance.Guild.userList)
        {
            // The player's own entry is skipped by UID, so the player is never listed as someone
            // to beat.
            if(item.Value.fInfo.UID == Singleton<AccountInfo>.instance.Account.UID)
                continue;

            // Strictly greater: a member with an equal score is not counted as ahead.
            if(item.Value.GtdPoint > curTowerScore)
                BestScoreList.Add(item.Value);
        }

        BestScoreList.Sort(SortGuildMemberList);

        // Example: members at 500, 300 and 200 with a stored score of 250 give [300, 500], so the
        // popup starts from the 300 member at rank 3; in training no popup is allowed.
        if(BestScoreList.Count != 0 && GameController_DominionMode.bIsTraining == false)
        {
            PopupMessageBox_GuildMemberRank.prevBestScoreInfo = BestScoreList[0];
            PopupMessageBox_GuildMemberRank.myGuildScoreRank = (byte)(BestScoreList.Count+1);
            PopupMessageBox_GuildMemberRank.bCanRunPopup = true;
        }
        else
        {
            PopupMessageBox_GuildMemberRank.prevBestScoreInfo = null;
            PopupMessageBox_GuildMemberRank.myGuildScoreRank = 1;
            PopupMessageBox_GuildMemberRank.bCanRunPopup = false;
        }

    }

    public void SetTowerTimeTitle(string time)
    {

    }

    public void SetTowerPointTitle(double point)
    {
        Utility.Game.stringBuilder.Length = 0;
        // The score is truncated to int before formatting and comparison.
        Utility.Game.stringBuilder.AppendFormat(ScoreLabel,(int)point);
        LbTowerPoint.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        UpdateBestScore((int)point);
    }

    private void UpdateBestScore(int InCurMyScore)
    {
        // 내 점수보다 낮은 정보를 리스트에서 제거 하고, 리스트의 첫번째 정보를 보여준다.
        GuildUserInfo NextPlayerInfo = null;
        // Removes members from the front while their point is below the current score; ties stop
        // the loop. Example: list [300, 500] and score 320 remove the 300 member, record it as the
        // previous best, set rank 2 and leave the 500 member as next.
        while(BestScoreList.Count != 0)
        {
            NextPlayerInfo = BestScoreList[0];
            
            if(NextPlayerInfo.GtdPoint < InCurMyScore)
            {
                PopupMessageBox_GuildMemberRank.prevBestScoreInfo = NextPlayerInfo;
                BestScoreList.RemoveAt(0);

                if(BestScoreList.Count == 0)
                    NextPlayerInfo = null;
                else
                    NextPlayerInfo = BestScoreList[0];

                PopupMessageBox_GuildMemberRank.myGuildScoreRank = (byte)(BestScoreList.Count + 1);
            }
            else
                break;
        }

        // 현재 등수를 갱신
        Utility.Game.stringBuilder.Length = 0;
        // Rank is one more than the number of members still ahead.
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildTowerCurRank"), (BestScoreList.Count+1));
        LbCurRank.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;


        // Null means nobody is left ahead, either because the list was empty from the start or
        // because every entry was passed.
        if (NextPlayerInfo == null)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildTowerNewBestScore"));
            LbNewScroe.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
		else
		{
			Utility.Game.stringBuilder.Length = 0;
            // With the loop above this is already at least 0; Max keeps it from going negative.
            // Example: 500 - 320 gives 180.
            int NextScoreDiff = Mathf.Max(0, NextPlayerInfo.GtdPoint - InCurMyScore);

			// Arguments are the number of members still ahead, the next member's nickname and the
			// points needed.
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildTowerNextBestScore"), BestScoreList.Count, NextPlayerInfo.fInfo.NickName,NextScoreDiff);
			LbNewScroe.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}
    }

    public void SetTakePoint(long InPoint)
    {
        TowerScore = InPoint;
    }

    public void SetTakeETC(string IconName, int amount)
    {

    }

    public void TrainingEnd()
    {
        bTowerWin = false;

        // The gold icon is only hidden when the gold label itself was found.
        Transform LBTarget = ResultParent.transform.FindChild("GoldSumInfo/LB_GoldSum");
        if (LBTarget != null)
        {
            LBTarget.gameObject.SetActive(false);

            LBTarget = ResultParent.transform.FindChild("GoldSumInfo/Sprite (MenuGold)");
            if (LBTarget != null)
            {
                LBTarget.gameObject.SetActive(false);
            }
        }

        LBTarget = ResultParent.transform.FindChild("GoldSumInfo/LB_GoldTitle");
        if (LBTarget != null)
        {
            UILabel LB_Target = LBTarget.GetComponent<UILabel>();
            if (LB_Target != null)
            {
                // Swaps the localization key so the gold title reads as the training caption.
                LB_Target.gameObject.GetComponent<UILocalize>().key = "TrainingMode";
            }
        }

        LBTarget = ResultParent.transform.FindChild("GuildRaidMsg");
        if (LBTarget != null)
        {
            LBTarget.gameObject.SetActive(false);
        }

        // Training results always offer the exit button.
        ResultParent.transform.FindChild("BT_Exit").gameObject.SetActive(true);

        OnClickResultWindow(true);
    }
    
    /// <summary>
    /// 던전 전투 종료
    /// </summary>
    /// <param name="bWin">승리여부</param>
    /// <param name="GetGold">보상 골드</param>
    public void BattleEnd(bool bWin, float GetGold = 0.0f, int OrigGold = 0, int BuffGold = 0, int CharGold = 0, int DominionGold = 0)
    {
        if (GameController_DominionMode.bIsTraining == true)
        {
            TrainingEnd();
            return;
        }
        
        bTowerWin = bWin;

        // The GetGold argument is ignored and replaced by the stored gold.
        GetGold = TowerGetGold;
        LbGoldSum.text = GetGold.ToString();

        WebProtocol_DominionMode Protocol = (WebProtocol_DominionMode)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode));

        double iBossGiveDamage = 0.0f;
        // An unparsable damage value counts as 0 damage.
        if (double.TryParse(Protocol.bossGiveDamage, out iBossGiveDamage) == false)
            iBossGiveDamage = 0.0f;

        double dBossHPRate = 0.0f;

        // 서버가 넘겨준 보스체력/최대체력 보다 클경우 처리.
        if ((long)Singleton<AccountInfo>.instance.Guild.GuildBossHP - (long)iBossGiveDamage > 0)
            dBossHPRate = (Singleton<AccountInfo>.instance.Guild.GuildBossHP - iBossGiveDamage) / Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP;

		bool isNewScore = false;

		long dScore = TowerScore;
		long curBestScore = 0;
		long.TryParse(Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore, out curBestScore);
		// A new record needs a score strictly above the stored best; a stored value that does not
		// parse counts as 0.
		if (curBestScore < dScore)
			isNewScore = true;
		else
			isNewScore = false;

		if (isNewScore)
		{
			SpNewRecord.cachedGameObject.SetActive(true);
		}
		
        if (dBossHPRate <= 0)
        {
            bTowerWin = true;
            BossKill.gameObject.SetActive(true);
            GuildRaidMsg.SetActive(false);
        }
        else
        {
            // The exit button is only turned on here when the boss survived.
            ResultParent.transform.FindChild("BT_Exit").gameObject.SetActive(true);

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildRaidMsgDecBossHP"), (dBossHPRate * 100.0));
            BossNewHP.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }


        OnClickResultWindow(true);
    }

    void OnClickResultWindow(bool bResult)
    {
        // Clearing the list ends the live rank tracking, because the in-battle score labels are
        // hidden next.
        BestScoreList.Clear();

        TowerTitle.SetActive(false);
        
        LbNewScroe.cachedGameObject.SetActive(false);
        LbTowerPoint.cachedGameObject.SetActive(false);
        LbCurRank.cachedGameObject.SetActive(false);

        UnitResult.gameObject.SetActive(true);
        ResultParent.SetActive(true);

        int nScoreLen = TowerScore.ToString().Length;
        nScoreLen = (int)Mathf.Pow(10, nScoreLen * 0.7f);


        // Counts the total from 0 up to TowerScore over 1.5 seconds.
        StartCoroutine(AnimateRaiseScore(LbTowerTotalPoint, Localization.Get("TowerResultTotalPoint"), 0, TowerScore, 1.5f));
        UnitResult.UpdateResult(bTowerWin, false);

        Singleton<SoundManager>.instance.Active(null, "sound_Ui_combat_result_count");
    }


    /// <summary>
    /// 점수 올라가는 애니메이션
    /// </summary>
    /// <param name="lb">변경될 라벨</param>
    /// <param name="format">보여질 형식</param>
    /// <param name="From">시작</param>
    /// <param name="To">끝</param>
    /// <param name="IncMaxTime">데이터가 적용되는데 걸리는 시간</param>
    /// <returns></returns>
    IEnumerator AnimateRaiseScore(UILabel lb, string format, long From, long To, float IncMaxTime)
    {
        float StartTime = Time.time;
        long Score = From;

        // Refreshes every 0.05 seconds until the time runs out, then writes the exact final value
        // and ends.
        while(true)
        {
            float t = Time.time - StartTime;

            if(IncMaxTime < t)
            {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(format, To);
                lb.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
                yield break;
            }

            // Mathf.Lerp works in floats, so the long bounds are converted, and t above 1 is
            // clamped. Example: From 0, To 1000, at 0.75 s of 1.5 s gives 500.
            Score = (int)Mathf.Lerp(From, To, t / IncMaxTime);
            // Appends without clearing first, so this relies on the shared builder having been
            // left empty after its last use.
            Utility.Game.stringBuilder.AppendFormat(format, Score);
            lb.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;

            yield return new WaitForSeconds(0.05f);
        }
    }

    public void OnClickRetry()
    {
        // Retrying cancels the pending guild rank popup; true in the message below marks a retry.
        PopupMessageBox_GuildMemberRank.bCanRunPopup = false;
        MainLobbyController.iRetryMapIndex = 0;
        UnitResult.gameObject.SetActive(false);
        gameObject.SetActive(false);
        GC.SendMessage("OnClickGuildTowerEnd", true);
    }

    public void OnClickOK()
    {
        MainLobbyController.iRetryMapIndex = 0;

        if(GC != null)
        {
            // False marks a normal exit rather than a retry.
            GC.SendMessage("OnClickGuildTowerEnd", false);
        }
    }

    public void SetTakeItem(Itemable item)
    {

    }

    public void SetTakeGold(int InGold)
    {
        // 골드
        TowerGetGold = InGold;
    }

    /// <summary>
    /// The old point goes into the gold slot and the new point into the score, overwriting what
    /// SetTakeGold or SetTakePoint stored.
    /// </summary>
    public void SetTakeBattlePoint(int InOldPoint, int InNewPoint, int AcquiredPoint, int InBonusPoint)
    {
        // 골드
        TowerGetGold = InOldPoint;
        // 점수
        TowerScore = InNewPoint;
        
    }

    public void SetTakeHero(HeroInfo hInfo)
    {

    }

    public void SetArenaKillCount(int iIndex, int KillCount)
    {

    }

    public void HideObject()
    {
        UnitResult.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public bool PressBackKey()
    {
        // Returning false lets the caller handle the back key elsewhere when this window is not
        // showing.
        if (gameObject.activeSelf == false)
            return false;

        // 돌아가자.
        OnClickOK();
        return true;
    }
}
