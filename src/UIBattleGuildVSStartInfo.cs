/*
 * Shows the guild battle intro panel, which has four member panels, two per team. InitUI must run
 * first: it caches its own transform, game object and start position, and finds the title and the
 * TeamMember1 to TeamMember4 widgets. SetGameInfo shows all four panels with the whole lineup.
 * SetRoundInfo shows only the middle two, each holding one team's current starting member. Both
 * read the stored WebProtocol_GuildVSInGame response and fill panels through UpdateProfile.
 * PlayArenaBattleInfo activates the panel and runs the slide coroutine, which restores the start
 * position at the end and posts the start message only when asked.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 길드 대전 게임 준비창 정보
/// </summary>
public class UIBattleGuildVSStartInfo : MonoBehaviour
{
    /// <summary>
    /// Widget references for one member panel; root shows or hides the whole panel.
    /// </summary>
    struct BattleGuildVSUserInfo
    {
        public GameObject root;
        public UILabel LbStartOrder;
        public UILabel LbUserName;
        public UILabel LbUserLevel;
        public UISprite SpArenaRank;
        public UILabel LbUserRank;
        public UISprite SpPhoto;
    };

    GameController_GuildVS GC;
    UIBattleMsg_Base BattleMsg;
    UILabel LbTitle;
    
    Transform cacheTransform;       // 캐시용 Transform
    GameObject cacheGameObject;     // 캐시용 GameObject

    /// <summary>
    /// As SetGameInfo fills them, indexes 0 and 1 hold team 0's members 1 and 2, and indexes 2 and
    /// 3 hold team 1's members 1 and 2.
    /// </summary>
    BattleGuildVSUserInfo[] guildVSUserInfo = new BattleGuildVSUserInfo[4];

    /// <summary>
    /// Captured once in InitUI and restored after every slide, so a replay starts from the same
    /// place.
    /// </summary>
    Vector3 originalPostion = Vector3.zero;

    public void InitUI(GameController_GuildVS InGC, UIBattleMsg_Base InBattleMsg)
    {
        GC = InGC;
        BattleMsg = InBattleMsg;

        cacheGameObject = gameObject;
        cacheTransform = transform;

        originalPostion = cacheTransform.localPosition;

        LbTitle = transform.FindChild("SP_Title/Label").GetComponent<UILabel>();

        Transform trParty = transform.FindChild("Panel_Party");

        // Panel names are 1-based while the array is 0-based; i = 0 reads TeamMember1.
        for (int i = 0; i < 4; ++i)
        {
            guildVSUserInfo[i] = new BattleGuildVSUserInfo();
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("TeamMember{0}", i + 1);

            Transform trData = trParty.FindChild(Utility.Game.stringBuilder.ToString());
            guildVSUserInfo[i].root = trData.gameObject;
            guildVSUserInfo[i].SpPhoto = trData.FindChild("SP_Photo").GetComponent<UISprite>();
            guildVSUserInfo[i].LbStartOrder = trData.FindChild("LB_StartOrder").GetComponent<UILabel>();
            guildVSUserInfo[i].LbUserName = trData.FindChild("LB_UserName").GetComponent<UILabel>();
            guildVSUserInfo[i].LbUserLevel = trData.FindChild("LB_UserLevel").GetComponent<UILabel>();
            guildVSUserInfo[i].LbUserRank = trData.FindChild("LB_Rank").GetComponent<UILabel>();
            guildVSUserInfo[i].SpArenaRank = trData.FindChild("SP_ArenaRank").GetComponent<UISprite>();
        }

        // Leaves the shared builder empty for its next user.
        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// 길드 대전 게임의 시작 시에 출력되는 게임 정보
    /// 
    /// 대진표에 어그로 되어진 1팀 2명과 2팀 2명의 정보를 출력한다.
    /// </summary>
    public void SetGameInfo()
    {
        // 게임 상단 타이틀
        LbTitle.text = Localization.Get("HeroBattleTitle");

        // Re-shows any panels that SetRoundInfo hid.
        for (int i = 0; i < guildVSUserInfo.Length; ++i)
        {
            // 각각의 패널 출력 여부
            guildVSUserInfo[i].root.SetActive(true);
        }

        // Team and member data come from the stored in-game response.
        WebProtocol_GuildVSInGame inGame = (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));

        // Traced mapping: i = 0 gives team 0 member 1, i = 1 gives team 0 member 2, i = 2 gives
        // team 1 member 1, and i = 3 gives team 1 member 2.
        for (int i = 0; i < 4; ++i)
        {
            // 팀 번호는 index의 몫으로 결정된다.
            int teamIndex = i / 2;

            // 팀 멤버 번호는 2의 나머지 + 1 로 결정된다.
            int memberIndex = (i % 2) + 1;

            // 팀:팀원 순서대로 정보 갱신
            UpdateProfile(i,
                    memberIndex,
                    inGame.GetUserName(teamIndex, memberIndex),
                    inGame.GetProfileURL(teamIndex, memberIndex),
                    inGame.GetUserLevel(teamIndex, memberIndex),
                    inGame.GetRank(teamIndex, memberIndex),
                    inGame.GetRankPer(teamIndex, memberIndex),
                    inGame.GetArenaRankGrade(teamIndex, memberIndex));
                    
        }
    }

    /// <summary>
    /// 해당 라운드 정보를 출력한다.
    /// 
    /// 대진표에 대전 1/2 경기, 대전 3/4 경기 구분하여 각각의 라운드에 
    /// 대전하는 정보를 출력해준다.
    /// </summary>
    public void SetRoundInfo(int InRound)
    {
        // 타이틀 정보
        Utility.Game.stringBuilder.Length = 0;
        // The round number fills the localized title format; for example, InRound 2 is passed as
        // its first argument.
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSRoundTitle"), InRound);
        LbTitle.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        // 우측에 출력되는 팀원 정보는 지운다.
        guildVSUserInfo[0].root.SetActive(false);
        // Only panels 1 and 2, the two players meeting in this round, stay visible.
        guildVSUserInfo[1].root.SetActive(true);
        guildVSUserInfo[2].root.SetActive(true);
        guildVSUserInfo[3].root.SetActive(false);

        WebProtocol_GuildVSInGame inGame = (WebProtocol_GuildVSInGame)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSInGame));

        // Team 0's start order is used both as the member index for every lookup and as the
        // start-order text shown in panel 1.
        int startOrder = inGame.GetStartOrder(0);
        UpdateProfile(
                1,
                startOrder,
                inGame.GetUserName(0, startOrder),
                inGame.GetProfileURL(0, startOrder),
                inGame.GetUserLevel(0,startOrder),
                inGame.GetRank(0,startOrder),
                inGame.GetRankPer(0, startOrder),
                inGame.GetArenaRankGrade(0, startOrder));

        // Repeats the same lookup for team 1 into panel 2, reusing the variable.
        startOrder = inGame.GetStartOrder(1);

        UpdateProfile(
                2,
                startOrder,
                inGame.GetUserName(1, startOrder),
                inGame.GetProfileURL(1, startOrder),
                inGame.GetUserLevel(1, startOrder),
                inGame.GetRank(1, startOrder),
                inGame.GetRankPer(1, startOrder),
                inGame.GetArenaRankGrade(1,startOrder));
    }


    public void PlayArenaBattleInfo(float MaxTime, bool bDisplayStartTitle)
    {
        // The panel is activated before the coroutine starts; the coroutine hides it again when it
        // finishes.
        cacheGameObject.SetActive(true);
        StartCoroutine(AnimMsgRightToLeft(MaxTime, bDisplayStartTitle));
    }

    IEnumerator AnimMsgRightToLeft(float MaxTime, bool bDisplayStartTitle)
    {
        bool bWait = false;
        Vector3 Pos = cacheTransform.localPosition;
        float StartTime = Time.time;
        float MoveTime = MaxTime * 0.1f;
        // Each slide takes 10% of MaxTime and the hold 90%; MaxTime 10 gives 1 s in, 9 s hold, 1 s
        // out.
        float WaitTime = MaxTime * 0.9f;

        while (true)
        {
            float delta = (Time.time - StartTime);
            // Near x = 0, the first pass holds for WaitTime, restarts the clock and snaps to 0 so
            // the slide-out starts from the centre.
            if (Pos.x < 5)
            {
                if (!bWait)
                {
                    yield return new WaitForSeconds(WaitTime);
                    bWait = true;
                    StartTime = Time.time;
                    delta = (Time.time - StartTime);

                    Pos.x = 0.0f;
                    cacheTransform.localPosition = Pos;
                }
                Pos.x = -1f * Mathf.Lerp(0.0f, 800.0f, delta / MoveTime);
            }
            else
            {
                Pos.x = Mathf.Lerp(800.0f, 0.0f, delta / MoveTime);
            }
            cacheTransform.localPosition = Pos;

            if (Pos.x < -795.0f)
            {
                // Resets the position before hiding, and posts the start message only when
                // bDisplayStartTitle is true.
                cacheTransform.localPosition = originalPostion;
                cacheGameObject.SetActive(false);
                if (bDisplayStartTitle)
                {
                    BattleMsg.WinMesssage(Localization.Get("GuildVSModeStart"));
                }
                yield break;
            }

            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Fills the panel at the given index. The ResID, which callers take from GetProfileURL, is
    /// looked up as a creature resource for the portrait. The start order, level and rank are
    /// written through localized formats, and the arena grade is mapped to a sprite name by
    /// Utility.Game.
    /// </summary>
    void UpdateProfile(int index,
            int InStartOrder, 
            string InUserName,
            int  ResID, 
            int InUserLevel,
            int InRank, 
            int InRankPer,
            byte InArenaGrade)
    {
        // 프로필 사진
        ResCreature resAlly = ResouceManager.instance.GetRes(ResID);
        // A missing resource gives an empty sprite name.
        guildVSUserInfo[index].SpPhoto.spriteName = (null != resAlly) ? resAlly.IconName : string.Empty;

        // 시작 순번
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSStartOrder"), InStartOrder);
        guildVSUserInfo[index].LbStartOrder.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        // 레벨
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("Level"), InUserLevel);
        guildVSUserInfo[index].LbUserLevel.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        // 유저 이름
        guildVSUserInfo[index].LbUserName.text = InUserName;

        // 랭킹
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroBattleUserRank"), InRank, InRankPer);
        guildVSUserInfo[index].LbUserRank.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        // 아레나 등급 
        guildVSUserInfo[index].SpArenaRank.spriteName = Utility.Game.GetSpArenaRankGrade(InArenaGrade);
    }
}
