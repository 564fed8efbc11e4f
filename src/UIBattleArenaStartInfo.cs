/*
 * Fills and animates the panel shown before an arena battle. InitUI writes the player's level,
 * nickname, portrait and rank along with seven party slots. When an arena start response is
 * stored, it writes the same details for the opponent. The player's rank comes from the arena
 * enter response and the enemy's from the start response; in Friend7vs7 mode both rank labels are
 * left blank. PlayArenaBattleInfo later starts a coroutine that slides the panel in, holds it,
 * slides it out, hides it and posts the mode's start message through the battle message UI. One
 * StringBuilder is reused throughout and emptied after each string.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections;

public class UIBattleArenaStartInfo : MonoBehaviour
{
    /// <summary>
    /// Widget references for one side's header, looked up under the given parent by fixed child
    /// names. The same names are used for both the ally and the enemy side.
    /// </summary>
    struct SBattleUnitInfo
    {
        public UISprite UserImg;
        public UILabel LbUserName;
        public UILabel LbUserRank;

        public SBattleUnitInfo(Transform TrParent)
        {
            LbUserName = TrParent.FindChild("LbAllyName").GetComponent<UILabel>();
            LbUserRank = TrParent.FindChild("LbRankPer").GetComponent<UILabel>();
            UserImg = TrParent.FindChild("SpAllyPhoto").GetComponent<UISprite>();
        }
    }

    GameController GC;
    UIBattleMsg_Base BattleMsg;

    SBattleUnitInfo AllyInfo;
    SBattleUnitInfo EnemyInfo;
    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Seven slot buttons per side, matching the child objects ArenaParty00 to ArenaParty06.
    /// </summary>
    UIArenaPartyButton[] AllyParty = new UIArenaPartyButton[7];
    UIArenaPartyButton[] EnemyParty = new UIArenaPartyButton[7];

    public void InitUI(GameController InGC, UIBattleMsg_Base InBattleMsg)
    {
        GC = InGC;
        BattleMsg = InBattleMsg;

        AllyInfo = new SBattleUnitInfo(transform.FindChild("Panel_Party/AllyInfo"));
        sb.AppendFormat("LV{0} {1}", Singleton<AccountInfo>.instance.Account.Level, Singleton<AccountInfo>.instance.Account.NickName);
        AllyInfo.LbUserName.text = sb.ToString();
        // Setting Length to 0 empties the builder so the next AppendFormat starts fresh.
        sb.Length = 0;

        ResCreature resAlly = ResouceManager.instance.GetRes(Singleton<AccountInfo>.instance.Account.SharedHeroResIndex);
        if (null != resAlly)
        {
            AllyInfo.UserImg.spriteName = resAlly.IconName;
        }
        else
        {
            AllyInfo.UserImg.spriteName = string.Empty;
        }

        // 7 vs 7
        if(SceneController.Mode == SceneController.EBattleMode.Friend7vs7)
        {
            AllyInfo.LbUserRank.text = string.Empty;
        }
        else
        {
            // Outside Friend7vs7 mode, this code relies on the arena enter response having been
            // stored.
            WebProtocol_ArenaEnter Enter = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));
            sb.AppendFormat(Localization.Get("HeroBattleUserRank"), Enter.Rank, Enter.RankPer);
            AllyInfo.LbUserRank.text = sb.ToString();
            sb.Length = 0;
        }

        

        for(int i = 0; i < AllyParty.Length; ++i)
        {
            // The D2 format pads the index to two digits; for example, i = 3 gives
            // "Panel_Party/ArenaParty03".
            sb.AppendFormat("Panel_Party/ArenaParty{0:D2}", i);
            AllyParty[i] = transform.FindChild(sb.ToString()).GetComponent<UIArenaPartyButton>();
            sb.Length = 0;

            // The slot's click messages are sent to this panel's game object.
            AllyParty[i].InitUI(gameObject, i);
            HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(EPartyDeckType.PVP_Party, i);
            AllyParty[i].SetHeroData(hInfo);
        }

        WebProtocol_ArenaStart Start = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));
        // Without a start response, the enemy header and enemy slots are left untouched.
        if (null != Start)
        {
            EnemyInfo = new SBattleUnitInfo(transform.FindChild("Panel_EnemyParty/EnemyInfo"));
            sb.AppendFormat("LV{0} {1}", Start.EnemyLevel, Start.EnemyNickName);
            EnemyInfo.LbUserName.text = sb.ToString();
            sb.Length = 0;

            resAlly = ResouceManager.instance.GetRes(Start.EnemyURL);
            if (null != resAlly)
            {
                EnemyInfo.UserImg.spriteName = resAlly.IconName;
            }
            else
            {
                EnemyInfo.UserImg.spriteName = string.Empty;
            }

            // 7 vs 7
            if (SceneController.Mode == SceneController.EBattleMode.Friend7vs7)
            {
                EnemyInfo.LbUserRank.text = string.Empty;
            }
            else
            {
                sb.AppendFormat(Localization.Get("HeroBattleUserRank"), Start.EnemyRank, Start.EnemyRankPer);
                EnemyInfo.LbUserRank.text = sb.ToString();
                sb.Length = 0;
            }

            for (int i = 0; i < EnemyParty.Length; ++i)
            {
                sb.AppendFormat("Panel_EnemyParty/ArenaParty{0:D2}", i);
                EnemyParty[i] = transform.FindChild(sb.ToString()).GetComponent<UIArenaPartyButton>();
                sb.Length = 0;

                EnemyParty[i].InitUI(gameObject, i);
                // Enemy heroes are read by slot index 0 to 6; a null entry shows as an empty slot.
                HeroInfo hInfo = Start.EnemyHerosInfo[i];
                EnemyParty[i].SetHeroData(hInfo);
            }
        }
    }

    public void PlayArenaBattleInfo(float MaxTime, bool bIsFriendBattle)
    {
        StartCoroutine(AnimMsgRightToLeft(MaxTime, bIsFriendBattle));
    }

    IEnumerator AnimMsgRightToLeft(float MaxTime, bool bIsFriendBattle)
    {
        bool bWait = false;
        Vector3 Pos = transform.localPosition;
        float StartTime = Time.time;
        // MaxTime is split into 10% for each slide and 90% for the hold. With MaxTime 10, the
        // panel slides in over 1 s, holds for 9 s and slides out over 1 s, updating every 0.02 s.
        float MoveTime = MaxTime * 0.1f;
        float WaitTime = MaxTime * 0.9f;

        gameObject.SetActive(true);

        while (true)
        {
            float delta = (Time.time - StartTime);
            // An x below 5 means the panel has arrived near 0, or started there. On the first such
            // pass, the coroutine holds for WaitTime, restarts the clock and snaps to 0 before
            // sliding out.
            if (Pos.x < 5)
            {
                if (!bWait)
                {
                    yield return new WaitForSeconds(WaitTime);
                    bWait = true;
                    StartTime = Time.time;
                    delta = (Time.time - StartTime);

                    Pos.x = 0.0f;
                    transform.localPosition = Pos;
                }
                Pos.x = -1f * Mathf.Lerp(0.0f, 800.0f, delta / MoveTime);
            }
            else
            {
                // Slides in from 800 to 0. Mathf.Lerp clamps t, so once delta passes MoveTime x
                // stays at 0, and the next pass enters the hold branch.
                Pos.x = Mathf.Lerp(800.0f, 0.0f, delta / MoveTime);
            }
            transform.localPosition = Pos;

            // The slide-out reaches −800 when t hits 1, so the −795 threshold ends the loop. The
            // panel is hidden and the message is chosen by the friend-battle flag.
            if (Pos.x < -795.0f)
            {
                gameObject.SetActive(false);
                if (bIsFriendBattle)
                {
                    BattleMsg.WinMesssage(Localization.Get("FriendMode7Start"));
                }
                else
                {
                    BattleMsg.WinMesssage(Localization.Get("ArenaModeStart"));
                }
                yield break;
            }

            yield return new WaitForSeconds(0.02f);
        }
    }
}
