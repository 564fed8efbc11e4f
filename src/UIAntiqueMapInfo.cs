/*
 * Shows one page of antique-mode map buttons. InitUI caches the widgets of PageMapNum buttons
 * named BtMap01, BtMap02 and so on, and SetMapInfo fills them for a range of stage numbers offset
 * by START_MAP_INDEX. Stages above the account's Relic_CurrentStep are hidden, the current step
 * gets the movable new mark, and a land buff line appears when a guild holds the matching land.
 * OnClickMap checks relic tickets first, then hands the chosen map index to the party-selection
 * popup.
 */
using UnityEngine;
using System.Text;

public class UIAntiqueMapInfo : MonoBehaviour
{
    enum MapGrade
    {
        Normal = 0,
        Hard,
        VeryHard,
        Max
    };

    string[] StrGrade = new string[] {
        "Normal",
        "Hard"
        ,"VeryHard"
    };

    /// <summary>
    /// Background height recorded in InitUI; SetMapInfo resizes from this base.
    /// </summary>
    float DefaultBgHeight;


    WebProtocol_AntiqueEnter EnterPtc = null;

    StringBuilder sb = new StringBuilder();
    AntiqueModeUI antiqueUI;

    UIAntiqueMapInfo.SStageInfo[] StageInfo = null;
    /// <summary>
    /// Widgets of one map button; MapIndex is set to 0 here.
    /// </summary>
    struct SStageInfo
    {
        public GameObject Parent;
        public UIButton Bt;
        public UIButtonTabIndex TabButton;
        public int MapIndex;
        public UILabel LbGrade;
        public UILabel LbMapName;
        public UILabel LbLandBuffDesc;

        public UISprite SpTitleBG;

        public SStageInfo(GameObject InParent)
        {
            Parent = InParent;
            Bt = InParent.GetComponent<UIButton>();
            TabButton = InParent.GetComponent<UIButtonTabIndex>();
            LbGrade = Parent.transform.FindChild("LbGrade").GetComponent<UILabel>();
            LbMapName = Parent.transform.FindChild("LbMapName").GetComponent<UILabel>();
            SpTitleBG = LbMapName.cachedTransform.FindChild("TitleBG").GetComponent<UISprite>();
            LbLandBuffDesc = SpTitleBG.cachedTransform.FindChild("LbBuffDesc").GetComponent<UILabel>();
            MapIndex = 0;
        }
    }

    public void InitUI(int PageMapNum, AntiqueModeUI InAntiqueUI)
    {
        if(EnterPtc == null)
            EnterPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueEnter)) as WebProtocol_AntiqueEnter;

        antiqueUI = InAntiqueUI;

        StageInfo = new SStageInfo[PageMapNum];

        for (int i = 0; i < PageMapNum; ++i)
        {
            // For example, i = 0 looks up "BtMap01"; each such child must exist.
            sb.AppendFormat("BtMap{0:D2}", i + 1);
            SStageInfo Info = new SStageInfo(transform.FindChild(sb.ToString()).gameObject);
            sb.Length = 0;
            StageInfo[i] = Info;
        }

        NewMark = transform.FindChild("LbNewMark").gameObject;
        BGtex = transform.FindChild("BGTexture").GetComponent<UISprite>();

        DefaultBgHeight = BGtex.height;
    }

    public void SetMapInfo(int StartIdx, int EndIdx, float ParentScaleY)
    {
        // The background grows as the parent's y scale shrinks: a default height of 400 at scale
        // 0.5 gives a gap of 0.5 and a height of 600, while a scale above 1 makes it shorter.
        float ScaleGap = 1 - ParentScaleY;
        BGtex.height = (int)(DefaultBgHeight + (DefaultBgHeight * ScaleGap));

        // Hidden first; it shows again only if a stage equal to the current step falls in this
        // page.
        NewMark.SetActive(false);

        int idx = 0;
        // idx counts button slots and i counts stages; the loop stops when slots run out, and a
        // stage without a map leaves its slot untouched but still uses it up.
        for (int i = StartIdx; i < EndIdx; ++i)
        {
            if (StageInfo.Length <= idx)
                break;

            ResMap map = ResouceManager.instance.GetResMap(antiqueUI.START_MAP_INDEX + i);

            if (map != null)
            {
                StageInfo[idx].LbMapName.text = map.MapName;
                // TabIndex keeps the stage number without START_MAP_INDEX; OnClickMap adds the
                // offset back.
                StageInfo[idx].TabButton.TabIndex = i;
                StageInfo[idx].LbGrade.text = GetGradeText(i);

                if (Singleton<AccountInfo>.instance.Account.Relic_CurrentStep < i)
                {
                    StageInfo[idx].Parent.SetActive(false);
                }
                else
                {
                    if (Singleton<AccountInfo>.instance.Account.Relic_CurrentStep == i)
                    {
                        SetNewMark(idx);
                    }
                    StageInfo[idx].Parent.SetActive(true);

                    // The buff applies only when the land has a master guild name and is the
                    // guild's SelectedLastLandNumber; a destroyed land gets the minimum value, any
                    // other the maximum.
                    int iLandIndex = Utility.Game.GetLandByActNum(i + 1);
                    float fLandBuffValue = 0f;
                    string strGuildName = Singleton<AccountInfo>.instance.GetMasterGuildNameOfLand(iLandIndex);
                    if (string.IsNullOrEmpty(strGuildName) == false && 
                        iLandIndex == Singleton<AccountInfo>.instance.Guild.SelectedLastLandNumber)
                    {
                        if (Singleton<AccountInfo>.instance.IsDestoryLand(iLandIndex))
                        {
                            fLandBuffValue = Utility.Game.DOMINION_MODE_BUFF_MIN;
                        }
                        else
                        {
                            fLandBuffValue = Utility.Game.DOMINION_MODE_BUFF_MAX;
                        }
                    }
                    if (fLandBuffValue > 0f)
                    {
                        // The title background grows from 25 to 32 to fit the buff line.
                        StageInfo[idx].SpTitleBG.height = 32;
                        StageInfo[idx].LbLandBuffDesc.cachedGameObject.SetActive(true);

                        Utility.Game.stringBuilder.Length = 0;
                        Utility.Game.stringBuilder.AppendFormat(Localization.Get("AntiqueLandBuffDesc"), fLandBuffValue);
                        StageInfo[idx].LbLandBuffDesc.text = Utility.Game.stringBuilder.ToString();
                        Utility.Game.stringBuilder.Length = 0;
                    }
                    else
                    {
                        StageInfo[idx].SpTitleBG.height = 25;
                        StageInfo[idx].LbLandBuffDesc.cachedGameObject.SetActive(false);
                    }
                }
            }

            ++idx;
        }
    }

    public void OnClickMap(GameObject go)
    {
        // With no tickets left, a confirm box is shown and no map is entered.
        if (Singleton<AccountInfo>.instance.Account.Relic_TicketCount <= 0)
        {
            Singleton_PrefabUI<PopupMessageBox>
                .instance.MessageBox(MessageBoxType.MBT_Confirm, 
                                    Localization.Get("ArenaLowCount"), 
                                    null, 
                                    null, 
                                    null, 
                                    null, 
                                    TextAlignment.Center,
                                    "Sound_Ui_lobby_button_click");

            return;
        }
        UIButtonTabIndex tab = go.GetComponent<UIButtonTabIndex>();

        Singleton_PrefabUI<PopupUI_AntiqueSelectParty>
            .instance.SelectedMapIndex = tab.TabIndex + antiqueUI.START_MAP_INDEX;

        /* 팝업으로 파티선택 창 띄우기 */
        Singleton_PrefabUI<PopupUI_AntiqueSelectParty>.instance.OpenPopupWindow(null);
    }

    GameObject NewMark;
    Vector3 MarkPos = new Vector3(-41.0f, -28.0f, 0.0f);
    Vector3 markScale = new Vector3(0.35f, 0.35f, 1.0f);
    UISprite BGtex = null;

    public void SetNewMark(int Number)
    {
        if (NewMark.activeSelf == false)
        {
            NewMark.SetActive(true);
        }
        
        // Reparents the single mark under the chosen button; the local position and scale then
        // apply relative to that button.
        NewMark.transform.parent = StageInfo[Number].Parent.transform;
        NewMark.transform.localPosition = MarkPos;
        NewMark.transform.localScale = markScale;
    }

    /// <summary>
    /// Stages 0 to 6 are Normal, 7 to 13 Hard and 14 and above VeryHard; stage 9 gives Hard.
    /// </summary>
    string GetGradeText(int MapStageNum)
    {
        if (MapStageNum < 7)
        {
            return Localization.Get(StrGrade[(int)MapGrade.Normal]);
        }
        else if (MapStageNum < 14)
        {
            return Localization.Get(StrGrade[(int)MapGrade.Hard]);
        }
        else
        {
            return Localization.Get(StrGrade[(int)MapGrade.VeryHard]);
        }
    }
}
