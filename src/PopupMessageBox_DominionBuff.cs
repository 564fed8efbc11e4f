/*
 * Builds and refreshes a scrollable list of dominion buff rows, one per act. Init instantiates a
 * row prefab for each of seven maps starting at index 4021 and writes each row's title once.
 * OpenMessageBox then calls UpdateData to fill each row's master guild name and mark and the
 * player's own buff line, and resets the scroll position. All texts are built in the shared
 * Utility.Game.stringBuilder, which is cleared before and after each use.
 */
using UnityEngine;

public class PopupMessageBox_DominionBuff : Singleton_PrefabUI<PopupMessageBox_DominionBuff>
{
    /// <summary>
    /// Map index of act 1; act n uses 4021 + n - 1.
    /// </summary>
    const int DOMINION_START_MAPINDEX = 4021;
    /// <summary>
    /// Number of rows, and also the step between act numbers of the same row in successive
    /// chapters.
    /// </summary>
    const int ACT_MAX_NUM = 7;
    UIScrollView View;
    UIGrid Grid;
    UILabel LbMyBuff;

    public override void Init()
    {
        infos = new SDominionInfo[ACT_MAX_NUM];
 
        LbMyBuff    = transform.FindChild("Anchor_Center/Panel/LbDesc").GetComponent<UILabel>();
        View        = transform.FindChild("Anchor_Center/Panel/PnScroll").GetComponent<UIScrollView>();
        Grid        = View.transform.FindChild("Grid").GetComponent<UIGrid>();

        Utility.Game.stringBuilder.Length = 0;
        int count = ResouceManager.instance.GetChapterCount();
        for (int i = 0; i < infos.Length; i++)
        {
            ResMap map = ResouceManager.instance.GetResMap(DOMINION_START_MAPINDEX + i);
            if (map != null)
            {
                GameObject go = Instantiate(Resources.Load("Prefabs/UI/UIDominionBuffInfo"), Vector3.zero, Quaternion.identity) as GameObject;

                Transform trans = go.transform;
                trans.parent        = Grid.transform;
                trans.localPosition = Vector3.zero;
                trans.localRotation = Quaternion.identity;
                trans.localScale    = Vector3.one;

                SDominionInfo item = new SDominionInfo(go);
                int actNo = i + 1;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("DMInfoTitle"), i + 1, map.MapName);
                Utility.Game.stringBuilder.AppendFormat("(Act {0}", actNo);
                // Lists the act number of the same row in every further chapter. With 3 chapters,
                // row 0 ends in (Act 1,8,15) and row 2 in (Act 3,10,17).
                for (int p = 1; p < count; p++)
                {
                    actNo += ACT_MAX_NUM;
                    Utility.Game.stringBuilder.Append(',');
                    Utility.Game.stringBuilder.Append(actNo.ToString());
                }
                Utility.Game.stringBuilder.Append(')');

                item.LbTitle.text    = Utility.Game.stringBuilder.ToString();
                // Cleared so the next row's title starts empty.
                Utility.Game.stringBuilder.Length = 0;
                infos[i] = item;
            }
        }

        // Asks the grid to lay out the newly added rows.
        Grid.repositionNow = true;
    }

    /// <summary>
    /// Returns the mark of the guild that masters the land, or an empty string if the land is
    /// unknown or has no mark.
    /// </summary>
    public string GetMasterGuildMark(int number)
    {
        if (Singleton<AccountInfo>.instance.dominionLandInfoList.ContainsKey(number)
            && !string.IsNullOrEmpty(Singleton<AccountInfo>.instance.dominionLandInfoList[number].guildMark))
            return Singleton<AccountInfo>.instance.dominionLandInfoList[number].guildMark;
        
        return string.Empty;
    }

    /// <summary>
    /// Refreshes the data before repositioning, then scrolls back to the start with no spring
    /// motion.
    /// </summary>
    public void OpenMessageBox()
    {
        base.OpenWindow(null);
        UpdateData();
        View.ResetPosition();
        Grid.Reposition();
        View.DisableSpring();
        View.SetDragAmount(0.0f, 0.0f, false);
    }

    /// <summary>
    /// Writes to every row, so it relies on all seven map lookups in Init having produced a row.
    /// Row i shows the land returned by GetLandByActNum(i + 1).
    /// </summary>
    void UpdateData()
    {
        Utility.Game.stringBuilder.Length = 0;
        for (int i = 0; i < infos.Length; i++)
        {
            int land      = Utility.Game.GetLandByActNum(i+1);
            string guild  = Singleton<AccountInfo>.instance.GetMasterGuildNameOfLand(land);
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("DMGuildName"), guild);
            infos[i].LbGuild.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;

            infos[i].SpGuild.spriteName = GetMasterGuildMark(land);
        }

        // A selected land above 0 shows the buff text, with the minimum rate if that land is
        // destroyed and the maximum rate otherwise; 0 or less clears the text.
        int selLand = Singleton<AccountInfo>.instance.Guild.SelectedLastLandNumber;
        if (selLand > 0)
        {
            float rate = Singleton<AccountInfo>.instance.IsDestoryLand(selLand)
                            ? Utility.Game.DOMINION_MODE_BUFF_MIN
                            : Utility.Game.DOMINION_MODE_BUFF_MAX;

            Utility.Game.stringBuilder.AppendFormat(Localization.Get("DominionModeBuffDesc"), selLand, selLand, rate);
            LbMyBuff.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
        else
            LbMyBuff.text = string.Empty;
    }

    public override void CloseWindow(bool bConfirm = true)
    {
        base.CloseWindow(bConfirm);
    }

    #region Data
    SDominionInfo[] infos;

    /// <summary>
    /// Holds references to a row's widgets, so writing through a copy in infos still updates the
    /// same labels and sprite.
    /// </summary>
    struct SDominionInfo
    {
        public UISprite SpGuild;
        public UILabel LbGuild;
        public UILabel LbTitle;

        public SDominionInfo(GameObject go)
        {
            LbTitle = go.transform.FindChild("LbTitle").GetComponent<UILabel>();
            LbGuild = go.transform.FindChild("LbGuild").GetComponent<UILabel>();
            SpGuild = go.transform.FindChild("SpIcon").GetComponent<UISprite>();
        }
    }
    #endregion
}
