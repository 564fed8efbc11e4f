/*
 * Fills one row of a guild war log in one of three layouts: a notice with only the alarm label, a
 * fortress destruction entry with an icon and result text, or a battle entry with result text and
 * a win or lose label. Init must run first, because it caches the child labels and sprites that
 * every setter uses. Each setter first sets the visibility of every child. It then picks a
 * background sprite and a localized format by log type, builds the text in the shared
 * Utility.Game.stringBuilder, and empties that builder before returning. The fortress icon name
 * comes from GetSpNameByFortress, which also writes into that shared builder.
 */
using System;
using UnityEngine;

//길드대전 결과UI에서 보여줄 Log 오브젝트다
public class UIGuildVSLogItem : MonoBehaviour
{
    /// <summary>
    /// Each setter handles only part of this list: SetNotice the four Game values,
    /// SetFortressResult the two fortress values and SetBattleResult the four battle values; any
    /// other value passed to a setter produces an empty message.
    /// </summary>
    public enum LogType
    {
        GameStart,
        GameWin,        //게임 승리
        GameLose,       //게임 패배
        GameDraw,
        OurTeamBattleWin,       //우리팀이 영웅과 대결에서 승리
        OurTeamBattleLose,      //우리팀이 영웅과 대결에서 패배
        TheirTeamBattleWin,     //상대팀이 영웅과 대결에서 승리
        TheirTeamBattleLose,     //상대팀이 영웅과 대결에서 패배
        DestroyOurFortress,
        DestroyTheirForess,     //점령 요새를파괴
    }

    /// <summary>
    /// Cached by Init; the alarm label is shown only for notices, and the result label only for
    /// fortress and battle entries.
    /// </summary>
    UILabel     LbAlarmMessage;
    UILabel     LbResultMessage;
    UISprite    SpResultIcon;
    UISprite    SpResultBG;
    /// <summary>
    /// Only SetBattleResult turns on one of these two labels, chosen by whether the log type is a
    /// win or a loss.
    /// </summary>
    UILabel     LbWin;
    UILabel     LbLose;

    /// <summary>
    /// Looks up each child by exact name; if a child is missing, FindChild returns null and the
    /// GetComponent call throws, so the prefab must contain all six objects.
    /// </summary>
    public void Init()
    {
        Transform TrTemp = transform;

        LbAlarmMessage  = TrTemp.FindChild("LB_AlarmMessage").GetComponent<UILabel>();
        LbResultMessage = TrTemp.FindChild("LB_ResultMessage").GetComponent<UILabel>();
        SpResultIcon    = TrTemp.FindChild("SP_ResultIcon").GetComponent<UISprite>();
        SpResultBG      = TrTemp.FindChild("SP_Bg").GetComponent<UISprite>();

        LbWin           = TrTemp.FindChild("LB_Win").GetComponent<UILabel>();
        LbLose          = TrTemp.FindChild("LB_Lose").GetComponent<UILabel>();
    }

    //요새 결과 화면에 요새 점령과 요새 이동관련 Log를 셋팅한다
    public void SetFortressResult(LogType InLogType, DateTime InDateTime, string InGuildName, string InUserName1, string InUserName2, int InFortressNum, int InScore)
    {
        // Visibility is set for every child on each call because the same row can be filled again
        // in a different layout; here the icon is shown and both win and lose labels are hidden.
        LbAlarmMessage.cachedGameObject.SetActive(false);
        LbResultMessage.cachedGameObject.SetActive(true);
        SpResultIcon.cachedGameObject.SetActive(true);
        LbWin.cachedGameObject.SetActive(false);
        LbLose.cachedGameObject.SetActive(false);

        // The builder is shared with other UI classes, so it is emptied before use rather than
        // trusting the previous user to have cleared it.
        Utility.Game.stringBuilder.Length = 0;

        switch( InLogType )
        {
            case LogType.DestroyOurFortress:
                SpResultBG.spriteName = "Hero_base05"; //UI 적색
                // Team index 0 picks the sprite names ending in B from GetSpNameByFortress.
                SpResultIcon.spriteName = GetSpNameByFortress(0, InFortressNum);
                // This reset is needed because GetSpNameByFortress, called just above, leaves the
                // icon name in the shared builder; without it the message would start with that
                // sprite name.
                Utility.Game.stringBuilder.Length = 0;
                // The localized format receives ten arguments in this order: year, month, day,
                // hour, minute, guild, first user, second user, fortress number and score, so it
                // may use placeholders {0} to {9}; a higher index makes AppendFormat throw a
                // FormatException.
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSFortressDestroyed"), InDateTime.Year, InDateTime.Month, InDateTime.Day, InDateTime.Hour, InDateTime.Minute, InGuildName, InUserName1, InUserName2, InFortressNum, InScore);
                break;

            case LogType.DestroyTheirForess:
                SpResultBG.spriteName    = "Hero_base02"; //UI 녹색
                // Any nonzero team index picks the sprite names ending in R.
                SpResultIcon.spriteName  = GetSpNameByFortress(1, InFortressNum);
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSFortressDestroy"), InDateTime.Year, InDateTime.Month, InDateTime.Day, InDateTime.Hour, InDateTime.Minute, InGuildName, InUserName1, InUserName2, InFortressNum, InScore);
                break;
        }

        // A log type outside the two fortress cases arrives here with an empty builder, so the
        // message is empty and the background keeps its previous sprite.
        LbResultMessage.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
    }

    //배틀(격돌, 영웅전) 결과 log를 보여줄 UI로 셋팅
    public void SetBattleResult(LogType InLogType,
                                DateTime InDateTime,
                                string InGuildName,
                                string InUserName1,
                                string InUserName2,
                                int InFortressNum,
                                int InBattleScore1,
                                int InBattleScore2,
                                int InScore)
    {
        LbAlarmMessage.cachedGameObject.SetActive(false);
        LbResultMessage.cachedGameObject.SetActive(true);
        // Unlike the fortress layout, the icon is hidden here; both win and lose labels start
        // hidden and the switch turns on at most one of them.
        SpResultIcon.cachedGameObject.SetActive(false);
        LbWin.cachedGameObject.SetActive(false);
        LbLose.cachedGameObject.SetActive(false);

        Utility.Game.stringBuilder.Length = 0;

        switch (InLogType)
        {
            // Both outcomes for our team share one background, and both outcomes for their team
            // share another, so the outcome shows only through LbWin or LbLose.
            case LogType.OurTeamBattleWin:
                SpResultBG.spriteName = "Hero_base02"; //녹색 UI
                // Twelve arguments are passed: the same date, names and fortress number as the
                // fortress entry, then the two battle scores and the total score, so formats can
                // use {0} to {11}.
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSOurTeamArenaWin"), InDateTime.Year, InDateTime.Month, InDateTime.Day, InDateTime.Hour, InDateTime.Minute, InGuildName, InUserName1, InUserName2, InFortressNum, InBattleScore1, InBattleScore2, InScore);
                LbWin.cachedGameObject.SetActive(true);
                break;

            case LogType.OurTeamBattleLose:
                SpResultBG.spriteName = "Hero_base02"; //녹색 UI
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSOurTeamArenaLose"), InDateTime.Year, InDateTime.Month, InDateTime.Day, InDateTime.Hour, InDateTime.Minute, InGuildName, InUserName1, InUserName2, InFortressNum, InBattleScore1, InBattleScore2, InScore);
                LbLose.cachedGameObject.SetActive(true);
                break;

            // Win and lose here describe the opposing team's result, so a win for them also turns
            // on LbWin.
            case LogType.TheirTeamBattleWin:
                SpResultBG.spriteName = "Hero_base05"; //적색 UI
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSTheirTeamArenaWin"), InDateTime.Year, InDateTime.Month, InDateTime.Day, InDateTime.Hour, InDateTime.Minute, InGuildName, InUserName1, InUserName2, InFortressNum, InBattleScore1, InBattleScore2, InScore);
                LbWin.cachedGameObject.SetActive(true);
                break;

            case LogType.TheirTeamBattleLose:
                SpResultBG.spriteName = "Hero_base05"; //적색 UI
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSTheirTeamArenaLose"), InDateTime.Year, InDateTime.Month, InDateTime.Day, InDateTime.Hour, InDateTime.Minute, InGuildName, InUserName1, InUserName2, InFortressNum, InBattleScore1, InBattleScore2, InScore);
                LbLose.cachedGameObject.SetActive(true);
                break;
        }

        LbResultMessage.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
    }

    //게임 시작, 승패 결과 공지 Log
    public void SetNotice(LogType InLogType, string InGuildName1, string InGuildName2)
    {
        // Notices show only the alarm label on a fixed background, with no icon and no result, win
        // or lose labels.
        LbAlarmMessage.cachedGameObject.SetActive(true);
        LbResultMessage.cachedGameObject.SetActive(false);
        SpResultIcon.cachedGameObject.SetActive(false);
        LbWin.cachedGameObject.SetActive(false);
        LbLose.cachedGameObject.SetActive(false);

        Utility.Game.stringBuilder.Length = 0;
        // This is set before the switch, so an unhandled log type still gets this background, with
        // empty alarm text.
        SpResultBG.spriteName = "Hero_base01"; //회색 UI

        switch( InLogType )
        {
            case LogType.GameWin:
                // Every notice format receives only the two guild names, as {0} and {1}.
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSGameWin"), InGuildName1, InGuildName2);
                break;
            case LogType.GameLose:
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSGameLose"), InGuildName1, InGuildName2);
                break;
            case LogType.GameStart:
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSNotice"), InGuildName1, InGuildName2);
                break;

            case LogType.GameDraw: //무승부
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildVSGameDraw"), InGuildName1, InGuildName2);
                break;
        }

        LbAlarmMessage.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;
    }

    //요새 단계에 맞는 아이콘 이름
    private string GetSpNameByFortress(int teamIdx, int InFortressNum)
    {
        Utility.Game.stringBuilder.Length = 0;
        // Reads the current fortress level from the lobby protocol object held by
        // WebClientController; the cast result is used without a null check, so that protocol must
        // already be registered.
        WebProtocol_GuildVSLobby WebProtocol = (WebProtocol_GuildVSLobby)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby));

        // Fortress number n maps to level minus n plus one, with a minimum of 1: with
        // GuildFortressLevel 4, fortress 1 gives 4, fortress 2 gives 3, and fortress 5 gives 0,
        // which is raised to 1.
        int nFortressLevel = Mathf.Max(1, WebProtocol.GuildFortressLevel - InFortressNum + 1);

        if( 0 == teamIdx )
        {
            switch( nFortressLevel )
            {
                case 1:
                    Utility.Game.stringBuilder.Append("GuildBattle_Castle01B"); //일단계 요새
                    break;
                case 2:
                    Utility.Game.stringBuilder.Append("GuildBattle_Castle02B"); //이단계 요새
                    break;
                case 3:
                    Utility.Game.stringBuilder.Append("GuildBattle_Castle03B"); //삼단계 요새
                    break;
                // Every level of 4 or more shares the last icon.
                default:
                    Utility.Game.stringBuilder.Append("GuildBattle_Castle04B"); //사단계 요새
                    break;
            }
        }
        else
        {
            switch( nFortressLevel )
            {
                case 1:
                    Utility.Game.stringBuilder.Append("GuildBattle_Castle01R"); //일단계 요새
                    break;
                case 2:
                    Utility.Game.stringBuilder.Append("GuildBattle_Castle02R"); //이단계 요새
                    break;
                case 3:
                    Utility.Game.stringBuilder.Append("GuildBattle_Castle03R"); //삼단계 요새
                    break;
                default:
                    Utility.Game.stringBuilder.Append("GuildBattle_Castle04R"); //사단계 요새
                    break;
            }
        }

        // Returns the name but leaves it in the shared builder, so callers must empty the builder
        // before building other text.
        return Utility.Game.stringBuilder.ToString();
    }
}
