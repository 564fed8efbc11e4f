/*
 * Fills one row of a ranking list, either from plain values through SetDataValue with a unit icon
 * or from a UserRankInfo through SetData with a hero portrait. InitUI must run first: it caches
 * the required labels, the visit button and the portrait sprite, and the optional grade mark, land
 * label, unit icon, title and clear-time labels. Both fill methods format text through the shared
 * Utility.Game string builder and decide whether the visit button is shown. A visit click goes to
 * the static NotifyInfoView handler if one is set, otherwise to the ModeHeroUI on ParentUI.
 */
using UnityEngine;

public class HeroModeRankItem : MonoBehaviour {

    UILabel LbRank;
    UILabel LbPoint;
    UILabel LbName;
    UISprite SpGradeMark;
    UILabel LbGuildLand;
    GameObject BtVisit;
    GameObject ParentUI;
    UISprite ProfileImg;
    UISprite SpUnit;

    UILabel LBHeroModeTitle;
    UILabel LBHeroModeClearTime;

    string UID;
    public delegate void deleNotifyChangeSelectedState(int index);
    /// <summary>
    /// Static, so one handler is shared by every row of this type.
    /// </summary>
    public static deleNotifyChangeSelectedState NotifyChangeSelectedState;

    public delegate void deleNotifyInfoView(string UID, string NickName);
    /// <summary>
    /// InitUI, SetDataValue and SetData all reset this to null, so a handler only takes effect if
    /// it is assigned after the last of those calls on any row.
    /// </summary>
    public static deleNotifyInfoView NotifyInfoView;
	
	public void InitUI(GameObject InParent = null) {
        ParentUI = InParent;
        LbName = transform.FindChild("LB_HeroLvName").GetComponent<UILabel>();
        LbRank = transform.FindChild("LB_HeroModeRank").GetComponent<UILabel>();
        LbPoint = transform.FindChild("LB_HeroModeScore").GetComponent<UILabel>();

        Transform t_GradeMark = transform.FindChild("SpGradeMark");
        if (t_GradeMark != null)
            SpGradeMark = t_GradeMark.GetComponent<UISprite>();

        Transform t_GuildMark = transform.FindChild("LB_GuildLand");
        if (t_GuildMark != null)
            LbGuildLand = t_GuildMark.GetComponent<UILabel>();

        BtVisit = transform.FindChild("BT_InviteFriend").gameObject;
        ProfileImg = transform.FindChild("SP_RankBG").GetComponent<UISprite>();

        Transform t_SpUnit = transform.FindChild("SpUnit");
        if(t_SpUnit != null)
            SpUnit = t_SpUnit.GetComponent<UISprite>();

        // The title and clear-time labels are optional and start hidden; SetData shows each one
        // that exists.
        Transform t_SCModeTitle = transform.FindChild("LB_HeroModeTitle");
        if(null != t_SCModeTitle) {
            LBHeroModeTitle = t_SCModeTitle.GetComponent<UILabel>();
            LBHeroModeTitle.gameObject.SetActive(false);
        }

        Transform t_SCModeClearTime = transform.FindChild("LB_HeroModeClearTime");
        if(null != t_SCModeClearTime) {
            LBHeroModeClearTime = t_SCModeClearTime.GetComponent<UILabel>();
            LBHeroModeClearTime.gameObject.SetActive(false);
        }

        NotifyInfoView = null;
    }
    
	/// <summary>
	/// The visit button is hidden only when the row's UID is the player's own account UID.
	/// </summary>
	public void SetDataValue(string InUID,string IconName, string NickName, int Level, int Rank, int Point, int GuildLandIndex) {
        UID = InUID;
        // ProfileImg and SpUnit take turns: SetDataValue hides the portrait and shows the unit
        // icon, SetData does the reverse.
        if (ProfileImg.gameObject.activeSelf)
            ProfileImg.gameObject.SetActive(false);

        if (SpUnit != null) {
            if (SpUnit.gameObject.activeSelf == false)
                SpUnit.gameObject.SetActive(true);
           
            SpUnit.spriteName = IconName;
        }

        // Each format clears the shared builder first, since other code also uses it and may have
        // left text in it.
        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("SharedHeroDisplay"), Level, NickName);
        LbName.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemRank"), Rank);
        LbRank.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemPoint"), Point);
        LbPoint.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
        if (LbGuildLand != null) {
            // Rows whose land index equals DOMINION_MODE_LAND_NONE show an empty land label.
            if(GuildLandIndex != Utility.Game.DOMINION_MODE_LAND_NONE) {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("DominionModeTeamOrder"),GuildLandIndex);
                LbGuildLand.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }
            else {
                LbGuildLand.text = string.Empty;
            }
        }

        NotifyInfoView = null;
        BtVisit.SetActive(UID != Singleton<AccountInfo>.instance.Account.UID);
    }

    public void SetData(UserRankInfo InInfo, int Rank, bool bMyInfo = false) {
        UID = InInfo.UID;
        // Writes the given rank back into the caller's UserRankInfo, which the rank text below
        // then reads.
        InInfo.Rank = Rank;

        if (ProfileImg.gameObject.activeSelf == false)
            ProfileImg.gameObject.SetActive(true);

        if (SpUnit != null && SpUnit.gameObject.activeSelf == true)
            SpUnit.gameObject.SetActive(false);

        // For the player's own row the portrait comes from the account's shared hero and the rank
        // line also carries RankPer through HeroModeRankPointAndPer; other rows use
        // InInfo.ResIndex and a plain rank.
        if (bMyInfo == true) {
            ResCreature icon = ResouceManager.instance.GetRes(Singleton<AccountInfo>.instance.Account.SharedHeroResIndex);
            if(icon != null) {
                ProfileImg.spriteName = icon.IconName;
            }
            else {
                ProfileImg.spriteName = string.Empty;
            }

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SharedHeroDisplay"), InInfo.Level, InInfo.NickName);
            LbName.text = Utility.Game.stringBuilder.ToString();
            
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemPoint"), InInfo.Point);
            LbPoint.text = Utility.Game.stringBuilder.ToString();

            // A rank of 0 or less is shown as "-".
            if (InInfo.Rank <= 0) {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.Append("-");
                LbRank.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }
            else {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeRankPointAndPer"), InInfo.Rank, InInfo.RankPer);
                LbRank.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }
            
        }
        else {
            ResCreature icon = ResouceManager.instance.GetRes(InInfo.ResIndex);
            if (icon != null) {
                ProfileImg.spriteName = icon.IconName;
            }
            else {
                ProfileImg.spriteName = string.Empty;
            }

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SharedHeroDisplay"), InInfo.Level, InInfo.NickName);
            LbName.text = Utility.Game.stringBuilder.ToString();

            if (InInfo.Rank <= 0) {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.Append("-");
                LbRank.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }
            else {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemRank"), InInfo.Rank);
                LbRank.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("HeroModeItemPoint"), InInfo.Point);
            LbPoint.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
        }

        if (SpGradeMark != null) {
            SpGradeMark.spriteName = Utility.Game.GetSpArenaRankGrade(InInfo.ArenaGrade);
        }

        if (LbGuildLand != null) {
            if (InInfo.GuildLandIndex != Utility.Game.DOMINION_MODE_LAND_NONE) {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("DominionModeTeamOrder"), InInfo.GuildLandIndex);
                LbGuildLand.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }
            else {
                LbGuildLand.text = string.Empty;
            }            
        }

        // 기간제 모드 타이틀 표시
        if(null != LBHeroModeTitle) {
            LBHeroModeTitle.gameObject.SetActive(true);
            // Runs after the point text was set, so a positive SCModeBufferIndex blanks the point
            // and shows the buff name instead; if that buff is not found the title keeps its
            // earlier text.
            if(InInfo.SCModeBufferIndex > 0) {
                LbPoint.text = string.Empty;

                ResGlobalBuff globalBuff = ResouceManager.instance.GetResGlobalBuff(InInfo.SCModeBufferIndex);
                if(null != globalBuff) {
                    LBHeroModeTitle.text = globalBuff.BuffName;
                }
            }
            else {
                LBHeroModeTitle.text = string.Empty;
            }

        }

        // 기간제 모드 클리어 시간
        if(null != LBHeroModeClearTime) {
            LBHeroModeClearTime.gameObject.SetActive(true);

            if(string.IsNullOrEmpty(InInfo.SCModePlayTime) == false) {
                // SCModePlayTime holds seconds and is printed as minutes:seconds with two-digit
                // seconds, e.g. 125 gives 2:05 and 600 gives 10:00; int.Parse throws on
                // non-numeric text.
                int playTimeSec = int.Parse(InInfo.SCModePlayTime);
                int m = playTimeSec / 60;
                int sec = playTimeSec % 60;
                string strTime = string.Empty;
                if(sec < 10) {
                    strTime = m.ToString() + ":0" + sec.ToString();
                }
                else {
                    strTime = m.ToString() + ":" +  sec.ToString();
                }
                // A clear time also replaces the point text.
                LbPoint.text = string.Empty;

                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("ClearTime"), strTime);
                LBHeroModeClearTime.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
            }
            else {
                LBHeroModeClearTime.text = string.Empty;
            }
        }

        // The visit button is hidden for guild rows, for the player's own row and for the player's
        // UID.
        if (InInfo.bIsGuild || bMyInfo || UID == Singleton<AccountInfo>.instance.Account.UID)
            BtVisit.SetActive(false);
        else
            BtVisit.SetActive(true);

        NotifyInfoView = null;
    }

    public void OnClickVisitUser() {
        if(NotifyInfoView != null) {
            // LbName.text is passed, which is the formatted display string built from level and
            // nickname, not the raw nickname.
            NotifyInfoView(UID, LbName.text);
        }
        else {
            // Without a handler the click falls back to ParentUI, so InitUI needs a parent in that
            // case.
            ModeHeroUI heroMode = ParentUI.GetComponent<ModeHeroUI>();
            if (heroMode != null)
                heroMode.OnClickVisitFriend(UID, LbName.text);
            else {

            }
        }
        
    }

    /// <summary>
    /// Maps a rank and a rank percentage to a bracket from 1 to 16: rank 1 gives 1, ranks 2 to 10
    /// give 2, ranks 11 to 50 give 3; for any other rank, RankPer 0 or 1 gives 4, 2 to 5 gives 5,
    /// and 6 to 10 gives 6.
    /// </summary>
    int GetRankRange(int RankPer, int Rank) {
        if (Rank == 1)
            return 1;
        else if (Rank > 1 && Rank <= 10) {
            return 2;
        }
        else if (Rank > 10 && Rank <= 50) {
            return 3;
        }
        else if (RankPer == 0 || RankPer == 1) {
            return 4;
        }
        else if (RankPer > 1 && RankPer <= 5) {
			return 5;
        }
        else if (RankPer > 5 && RankPer <= 10) {
            return 6;
        }
        else {
            // Each further bracket covers ten percentage points: (10,20] gives 7, (20,30] gives 8,
            // up to (90,100] giving 15; e.g. RankPer 37 gives 9, and anything above 100 or below 0
            // falls through to 16.
            int sRank = 10;
            for (int i = 7; i < 16; i++) {
                if (RankPer > sRank && RankPer <= (sRank + 10))
                    return i;
                sRank += 10;
            }
        }

        return 16;
    }

    
}
