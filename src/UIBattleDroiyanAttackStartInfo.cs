/*
 * Builds and animates the intro panel for a Droiyan attack battle, with five slots per side. Ally
 * heroes are looked up by UID from the DroiyanAttackGameRuleInfo deck, and the player's rank label
 * is always blank. The enemy side comes from the stored DroiyanAttackLobbyInfo response: the
 * insignia and name come from the bot resource for the enemy grade, heroes are filled by slot, and
 * a dead overlay covers enemies already marked dead. PlayArenaBattleInfo runs the same slide-in,
 * hold and slide-out coroutine as the arena panel. Its closing message is stage text formatted
 * with the current battle index and the maximum stage.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections;

public class UIBattleDroiyanAttackStartInfo : MonoBehaviour
{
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

    /// <summary>
    /// When lobby info exists, InitUI reassigns these public fields from child lookups, replacing
    /// any values set beforehand.
    /// </summary>
    public UISprite SPBotGrade;
    public UILabel LBUserName;

    GameController GC;
    UIBattleMsg_Base BattleMsg;

    SBattleUnitInfo AllyInfo;
    StringBuilder sb = new StringBuilder();

    UIArenaPartyButton[] AllyParty = new UIArenaPartyButton[5];
    UIArenaPartyButton[] EnemyParty = new UIArenaPartyButton[5];

    public void InitUI(GameController InGC, UIBattleMsg_Base InBattleMsg)
    {
        GC = InGC;
        BattleMsg = InBattleMsg;

        AllyInfo = new SBattleUnitInfo(transform.FindChild("Panel_Party/AllyInfo"));
        sb.AppendFormat("LV{0} {1}", Singleton<AccountInfo>.instance.Account.Level, Singleton<AccountInfo>.instance.Account.NickName);
        AllyInfo.LbUserName.text = sb.ToString();
        sb.Length = 0;

        ResCreature resAlly = ResouceManager.instance.GetRes(Singleton<AccountInfo>.instance.Account.SharedHeroResIndex);
        // A missing resource gives an empty sprite name.
        AllyInfo.UserImg.spriteName = (null != resAlly) ? resAlly.IconName : string.Empty;

        AllyInfo.LbUserRank.text = string.Empty;

        for (int i = 0; i < AllyParty.Length; ++i)
        {
            sb.AppendFormat("Panel_Party/ArenaParty{0:D2}", i);
            AllyParty[i] = transform.FindChild(sb.ToString()).GetComponent<UIArenaPartyButton>();
            sb.Length = 0;

            AllyParty[i].InitUI(gameObject, i);

            string sUID = DroiyanAttackGameRuleInfo.GetHeroUIDInDeck(i);
            // A null or empty UID marks an empty deck slot. It is passed to SetHeroData as null,
            // which hides the icon.
            if (string.IsNullOrEmpty(sUID))
            {
                AllyParty[i].SetHeroData(null);
            }
            else
            {
                HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(sUID);
                AllyParty[i].SetHeroData(hInfo);
            }
            
        }

        WebProtocol_DroiyanAttackLobbyInfo Info = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));

        if (null != Info)
        {
            // Unlike the ally side, the enemy header uses a bot grade insignia and name rather
            // than SBattleUnitInfo.
            SPBotGrade = transform.FindChild("Panel_EnemyParty/EnemyInfo/SP_BotGrade").GetComponent<UISprite>();
            LBUserName = transform.FindChild("Panel_EnemyParty/EnemyInfo/SP_BotGrade/LB_Name").GetComponent<UILabel>();
            sb.Length = 0;

            ResDroiyanAttackBotInfo resBotInfo = ResouceManager.instance.GetDroiyanAttackBotInfo(Info.EnemyGrade);
            // A missing bot resource leaves both the insignia and the name blank.
            SPBotGrade.spriteName = (null != resBotInfo) ? resBotInfo.InsigniaIcon : string.Empty;
            LBUserName.text = (null != resBotInfo) ? resBotInfo.BotName : string.Empty;

            for (int i = 0; i < EnemyParty.Length; ++i)
            {
                // The builder is emptied before each path so the previous slot's path is not
                // carried over.
                sb.Length = 0;

                sb.AppendFormat("Panel_EnemyParty/ArenaParty{0:D2}", i);
                EnemyParty[i] = transform.FindChild(sb.ToString()).GetComponent<UIArenaPartyButton>();
                EnemyParty[i].InitUI(gameObject, i);

                HeroInfo hInfo = Info.EnemyHerosInfo[i];
                EnemyParty[i].SetHeroData(hInfo);

                // An empty enemy slot counts as not dead, so its overlay stays hidden. Otherwise
                // the hero's UID is checked against the defeated enemies.
                bool bDead = false;
                if (null != hInfo)
                {
                    bDead = DroiyanAttackGameRuleInfo.IsDeadEnemy(hInfo.UID);
                }
                EnemyParty[i].SetForeGroundDead(bDead);
            }

            sb.Length = 0;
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
        // Same 10% / 90% split as the arena panel; for example, MaxTime 5 gives 0.5 s slides and a
        // 4.5 s hold.
        float MoveTime = MaxTime * 0.1f;
        float WaitTime = MaxTime * 0.9f;

        gameObject.SetActive(true);

        while (true)
        {
            float delta = (Time.time - StartTime);
            // The first pass near x = 0 holds the panel, restarts the clock and snaps it to 0
            // before it slides out to −800.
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
                Pos.x = Mathf.Lerp(800.0f, 0.0f, delta / MoveTime);
            }
            transform.localPosition = Pos;

            if (Pos.x < -795.0f)
            {
                gameObject.SetActive(false);
                string msg = Localization.Get("DroiyanAttackStart");
                // This builder is shared through Utility.Game, so it is cleared both before and
                // after use here.
                Utility.Game.stringBuilder.Length = 0;

                WebProtocol_DroiyanAttackLobbyInfo lobbyInfo = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));
                // Step 0 is used when no lobby info is stored. The step is mapped through
                // GetDroiyanAttackBattleIndex and becomes the first format argument, with the
                // maximum stage as the second.
                int iStep = 0;
                if(null != lobbyInfo)
                {
                    iStep = lobbyInfo.iCurrentStep;
                }
                int iRealStep = ResouceManager.instance.GetDroiyanAttackBattleIndex(iStep);
                Utility.Game.stringBuilder.AppendFormat(msg, iRealStep, ResouceManager.instance.GetDroiyanAttackMaxStage());
                BattleMsg.WinMesssage(Utility.Game.stringBuilder.ToString());
                Utility.Game.stringBuilder.Length = 0;
                
                yield break;
            }

            yield return new WaitForSeconds(0.02f);
        }
    }
}
