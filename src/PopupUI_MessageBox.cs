/*
 * Shows a two-tab message popup: tab 0 lists every non-heart message and tab 1 lists heart
 * messages, both filtered from the shared list held by MsgPtc. Opening either reuses the cached
 * list or requests a fresh one, then fills MsgList for the chosen tab and builds grid rows lazily:
 * first up to 10 rows, then a polling coroutine adds 2 more whenever fewer than 10 rows remain
 * below the scroll position. Taking one message, or all hearts, sends a request; on success the
 * entries leave both the shared list and MsgList and the grid is rebuilt. bTaking blocks a second
 * take while one is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_MessageBox : Singleton_PrefabUI<PopupUI_MessageBox>
{
    #region Members
    /// <summary>
    /// Index 0 is the non-heart tab and 1 the heart tab; the selected tab's background gets
    /// "orange_square" and the other "green_square".
    /// </summary>
    readonly UISprite[] BtTab = new UISprite[2];
    /// <summary>
    /// Per-tab marker objects, shown while the shared list holds at least one message of that tab's
    /// kind.
    /// </summary>
    readonly GameObject[] BtTabNew = new GameObject[2];
    /// <summary>
    /// Chooses which tab marker is cleared after a take and whether OnClickTakeAll and
    /// AckMessageTakeAll act on hearts.
    /// </summary>
    public bool bHeartTab = false;
    /// <summary>
    /// Set before a take request is sent and cleared by the ack callbacks or by a declined
    /// confirmation.
    /// </summary>
    public bool bTaking = false;
    /// <summary>
    /// Position in MsgList of the message being taken; AckMessageTake reads it after the reply, so
    /// MsgList must keep its order while the request is pending.
    /// </summary>
    private int TakeMessageIdx = 0;

    UIScrollView PnDragMessage;
    UIGrid MessageGrid;

    /// <summary>
    /// Example: with 10 rows and 25 messages, scrolling until fewer than 10 rows remain unseen
    /// raises the row count to 12, then 14, and so on up to 25.
    /// </summary>
    const int GenerateChunkCount = 2;
    const int GenerateWhenRemainNum = 10;
    /// <summary>
    /// Set to MsgList.Count only in Reset, so GenerateChunk never creates rows past the current
    /// tab's list.
    /// </summary>
    int MaxCount = 0;
    int GeneratedCount = 0;
    /// <summary>
    /// Shared message list; the tabs only filter it, and the take paths remove entries from it so
    /// later tab switches stay current.
    /// </summary>
    WebProtocol_MessageLoad MsgPtc = null;
    UIStickerManager StickerMng = null;

    GameObject BtMessageTakeAll = null;

    /// <summary>
    /// Current tab's filtered view; grid child i always shows MsgList[i].
    /// </summary>
    List<MessageInfo> MsgList = new List<MessageInfo>();
    #endregion

    #region UI
    /// <summary>
    /// Caches scene references and the load protocol, then hides the popup until OpenWindow is
    /// called.
    /// </summary>
    public override void Init()
    {
        StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();

        PnDragMessage = transform.FindChild("Anchor_Center/PnRoot/PN_DragMessage").GetComponent<UIScrollView>();
        MessageGrid = PnDragMessage.transform.FindChild("MessageGrid").GetComponent<UIGrid>();

        // May be null; OpenWindow then opens the window without loading or filtering messages.
        MsgPtc = (WebProtocol_MessageLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageLoad));

        Transform tTemp;
        tTemp = transform.FindChild("Anchor_Center/PnRoot/ButtonTab01");
        BtTab[0] = tTemp.FindChild("Background").GetComponent<UISprite>();
        BtTabNew[0] = tTemp.FindChild("SpNew").gameObject;
        tTemp = transform.FindChild("Anchor_Center/PnRoot/ButtonTab02");
        BtTab[1] = tTemp.FindChild("Background").GetComponent<UISprite>();
        BtTabNew[1] = tTemp.FindChild("SpNew").gameObject;

        BtMessageTakeAll = transform.FindChild("Anchor_Center/PnRoot/BT_MessageTakeAll").gameObject;

        gameObject.SetActive(false);
    }
    #endregion

    #region UI - InOut
    public override void PressBackKey()
    {
        OnClickCancel();
    }
    /// <summary>
    /// When the refresh time has passed a fresh list is requested; otherwise AckMessageLoad(0) is
    /// called at once to reuse the cached list.
    /// </summary>
    public void OpenWindow()
    {
        if (MsgPtc != null)
        {
            if (Singleton<AccountInfo>.instance.IsRefreshTimeMessageBox())
                MsgPtc.Request(this.AckMessageLoad, this.AckMessageLoad);
            else
                AckMessageLoad(0);
        }
        else
            OpenWindow(null);
    }

    /// <summary>
    /// A nonzero error code leaves the popup closed. On success the window opens on the non-heart
    /// tab and the row-generating coroutine starts.
    /// </summary>
    void AckMessageLoad(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            OpenWindow(null);
            UpdateNewMark();
            OnClickItemBox();
            StartCoroutine(Tick());
        }
    }
    /// <summary>
    /// Stops scanning as soon as both kinds are found; any type other than Heart counts toward tab
    /// 0.
    /// </summary>
    void UpdateNewMark()
    {
        bool bNormalObj = false;
        bool bHeartObj = false;
        for (int i = 0; i < MsgPtc.msgList.Count; ++i)
        {
            if (MsgPtc.msgList[i].ObjType == MessageInfo.EObjectType.Heart)
                bHeartObj = true;
            else
                bNormalObj = true;

            if (bHeartObj && bNormalObj)
                break;
        }
        if (bNormalObj)
            BtTabNew[0].SetActive(true);
        else
            BtTabNew[0].SetActive(false);

        if (bHeartObj)
            BtTabNew[1].SetActive(true);
        else
            BtTabNew[1].SetActive(false);
    }
    /// <summary>
    /// The take-all button is hidden here because OnClickTakeAll does nothing outside the heart
    /// tab.
    /// </summary>
    public void OnClickItemBox()
    {
        BtMessageTakeAll.SetActive(false);

        BtTab[0].spriteName = "orange_square";
        BtTab[1].spriteName = "green_square";
        {
            bHeartTab = false;
            MsgList.Clear();
            for (int i = 0; i < MsgPtc.msgList.Count; i++)
            {
                if (MsgPtc.msgList[i].ObjType == MessageInfo.EObjectType.Heart)
                    continue;
                MsgList.Add(MsgPtc.msgList[i]);
            }

            // True resets the scroll to the top and caps the row count at 10.
            Reset(true);
        }
    }

    public void OnClickHeartBox()
    {
        BtMessageTakeAll.SetActive(true);

        BtTab[0].spriteName = "green_square";
        BtTab[1].spriteName = "orange_square";
        {
            bHeartTab = true;
            MsgList.Clear();
            for (int i = 0; i < MsgPtc.msgList.Count; i++)
            {
                if (MsgPtc.msgList[i].ObjType == MessageInfo.EObjectType.Heart)
                    MsgList.Add(MsgPtc.msgList[i]);
            }

            Reset(true);
        }
    }
    #endregion

    #region UI - Grid
    /// <summary>
    /// Called when the popup closes so the next opening starts with at most 10 rows. Example: when
    /// the web client is usable, 3 messages leave 3 rows and 25 leave 10. It runs before MsgList is
    /// cleared, so the count comes from the tab still shown.
    /// </summary>
    private void InitGrid()
    {
        PnDragMessage.ResetPosition();
        PnDragMessage.DisableSpring();

        GeneratedCount = GenerateWhenRemainNum;
        if (Singleton<WebClientController>.instance.IsUsable)
            GeneratedCount = Mathf.Min(GeneratedCount, MsgList.Count);

        if (MessageGrid.transform.childCount != GeneratedCount)
        {
            if (MessageGrid.transform.childCount > GeneratedCount)
            {
                while (MessageGrid.transform.childCount != GeneratedCount)
                {
                    // DestroyImmediate lowers childCount within this loop; a deferred Destroy
                    // would leave the count unchanged and the loop would not end.
                    DestroyImmediate(MessageGrid.transform.GetChild(MessageGrid.transform.childCount - 1).gameObject);
                }
            }
            else
            {
                while (MessageGrid.transform.childCount != GeneratedCount)
                {
                    GameObject obj = Instantiate(Resources.Load("Prefabs/UI/MessageItem"), Vector3.zero, Quaternion.identity) as GameObject;
                    var trans = obj.transform;
                    trans.parent = MessageGrid.transform;
                    trans.localPosition = Vector3.zero;
                    trans.localRotation = Quaternion.identity;
                    trans.localScale = Vector3.one;

                    // New rows receive InitUI but no data here; Reset or MatchChildCount fills
                    // them.
                    obj.SendMessage("InitUI");
                }
            }
        }
    }
    /// <summary>
    /// Adds or removes rows from the end until iNeedCount remain. With bSetData only newly created
    /// rows get data, so iNeedCount must not exceed MsgList.Count; GenerateChunk keeps this by
    /// capping at MaxCount.
    /// </summary>
    private void MatchChildCount(int iNeedCount, bool bSetData = false)
    {
        // Taken before any change so the new rows are exactly the range from iPreChildCount up to
        // the final childCount.
        int iPreChildCount = MessageGrid.transform.childCount;
        if (MessageGrid.transform.childCount != iNeedCount)
        {
            if (MessageGrid.transform.childCount > iNeedCount)
            {
                while (MessageGrid.transform.childCount != iNeedCount)
                {
                    DestroyImmediate(MessageGrid.transform.GetChild(MessageGrid.transform.childCount - 1).gameObject);
                }
            }
            else
            {
                while (MessageGrid.transform.childCount != iNeedCount)
                {
                    GameObject obj = Instantiate(Resources.Load("Prefabs/UI/MessageItem"), Vector3.zero, Quaternion.identity) as GameObject;
                    var trans = obj.transform;
                    trans.parent = MessageGrid.transform;
                    trans.localPosition = Vector3.zero;
                    trans.localRotation = Quaternion.identity;
                    trans.localScale = Vector3.one;

                    obj.SendMessage("InitUI");
                }
            }
        }

        if (bSetData)
        {
            if (iPreChildCount < MessageGrid.transform.childCount)
            {
                for (int i = iPreChildCount; i < MessageGrid.transform.childCount; ++i)
                {
                    var item = MessageGrid.transform.GetChild(i).gameObject.GetComponent<UIMessageItem>();
                    item.SetData(MsgList[i], i);
                }
                MessageGrid.repositionNow = true;
            }
        }
    }

    /// <summary>
    /// Example: 10 rows, 25 messages and a scroll fraction of 0.375 give 10 - 3 = 7 remaining rows,
    /// below 10, so the count becomes 12 and rows 10 and 11 are filled.
    /// </summary>
    private void GenerateChunk()
    {
        if (GetRemainObjectCount() < GenerateWhenRemainNum)
        {
            if (GeneratedCount < MaxCount)
            {
                GeneratedCount += GenerateChunkCount;

                if (MaxCount < GeneratedCount) GeneratedCount = MaxCount;

                MatchChildCount(GeneratedCount, true);
            }
        }
    }
    /// <summary>
    /// Polls every 0.03 seconds with no exit condition; Unity stops it when the popup's object is
    /// deactivated or destroyed.
    /// </summary>
    IEnumerator Tick()
    {
        while (true)
        {
            GenerateChunk();
            yield return new WaitForSeconds(0.03f);
        }
    }
    /// <summary>
    /// The row count is kept when bResetPos is false, so a row deeper than the first 10 stays under
    /// the finger after a single take. Example: 14 rows and 13 messages left gives 13 rows;
    /// switching to an empty tab gives min(0, 10) = 0 rows.
    /// </summary>
    private void Reset(bool bResetPos = false)
    {
        if (bResetPos)
        {
            PnDragMessage.ResetPosition();
            PnDragMessage.DisableSpring();
        }

        MaxCount = MsgList.Count;
        // Zero is replaced with 10, so the caps below decide the first opening's row count.
        if (GeneratedCount == 0)
            GeneratedCount = GenerateWhenRemainNum;

        if (GeneratedCount > MaxCount)
        {
            if (bResetPos)
                GeneratedCount = Mathf.Min(MaxCount, GenerateWhenRemainNum);
            else
                GeneratedCount = MaxCount;
        }

        MatchChildCount(GeneratedCount, false);
        // Every row is rewritten because removing a message shifts every later index by one.
        for (int i = 0; i < MessageGrid.transform.childCount; i++)
        {
            if (MsgList.Count <= i)
            {
                MessageGrid.transform.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                var item = MessageGrid.transform.GetChild(i).gameObject.GetComponent<UIMessageItem>();
                if (item.gameObject.activeSelf == false)
                    item.gameObject.SetActive(true);

                item.SetData(MsgList[i], i);
            }
        }
        MessageGrid.repositionNow = true;
    }

    /// <summary>
    /// Returns how far the view has scrolled as a fraction: 0 at the top, 1 at the bottom, and 0
    /// when the content fits inside the clip area.
    /// </summary>
    float CalcScrollPercent()
    {
        Bounds b = PnDragMessage.bounds;
        Vector2 minB = b.min;
        Vector2 maxB = b.max;

        if (PnDragMessage.panel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            Vector2 soft = PnDragMessage.panel.clipSoftness;
            // Soft clipping widens the content bounds by the softness so fading edges count as
            // visible area.
            minB -= soft;
            maxB += soft;
        }

        Vector4 clip = PnDragMessage.panel.finalClipRegion;

        float hy = clip.w * 0.5f;
        // min is the content height hidden below the clip area and max the height hidden above it;
        // clip.y is the clip centre and hy half its height.
        float min = clip.y - hy - minB.y;
        float max = maxB.y - hy - clip.y;
        float diff = maxB.y - minB.y;

        min = Mathf.Clamp01(min / diff);
        max = Mathf.Clamp01(max / diff);

        float sum = min + max;
        // Equals max / (min + max). Example: content 1000 high, 300 hidden above and 500 below,
        // gives min 0.5, max 0.3, sum 0.8 and val 1 - 0.625 = 0.375.
        float val = sum > 0.001f ? 1f - min / sum : 0f;

        return val;
    }
    /// <summary>
    /// Counts generated rows not yet scrolled past; example: 10 rows at fraction 0.375 give 10 -
    /// floor(3.75) = 7.
    /// </summary>
    private int GetRemainObjectCount()
    {
        float percent = CalcScrollPercent();
        int remainNum = GeneratedCount - Mathf.FloorToInt(GeneratedCount * percent);
        return remainNum;
    }
    #endregion

    #region UI - Button
    /// <summary>
    /// The lobby's new-message value is zeroed only when the shared list is empty, not just the
    /// current tab.
    /// </summary>
    public void OnClickCancel()
    {
        var mainLobbyProtocol = (WebProtocol_MainLobbyCall)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MainLobbyCall));
        if (mainLobbyProtocol != null)
        {
            if (MsgPtc != null)
            {
                if (MsgPtc.msgList.Count == 0)
                    mainLobbyProtocol.MsgNewValue = 0;
            }
        }

        // InitGrid runs before MsgList.Clear so it trims rows against the tab list still in place.
        InitGrid();

        if (StickerMng != null && StickerMng.bInitUI)
            StickerMng.UpdateNewItemHero();

        if (PopupUI_Tutorial.IsTutorial())
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();

        CloseWindow(true);

        MsgList.Clear();
    }
    /// <summary>
    /// Ignores the call while a take is pending, while all buttons are disabled, or when idx is
    /// past the tab list. Protocol fields are filled first so the confirmation and free-select
    /// paths can send the same request later.
    /// </summary>
    public void OnClickTakeMessageIdx(int idx)
    {
        if (bTaking || UIButton.DisableAll || idx >= MsgList.Count)
            return;

        WebProtocol_MessageTake protocol = (WebProtocol_MessageTake)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageTake));
        if (protocol != null)
        {
            TakeMessageIdx = idx;
            protocol.category = MsgList[idx].Category;
            protocol.messageUID = MsgList[idx].UID;
            // Zeroed so a hero or skill choice from an earlier free selection is not sent with an
            // ordinary take.
            protocol.iHeroIndex = protocol.iSkillIndex1 = protocol.iSkillIndex2 = 0;
        }
        else
            return;

        if (MsgList[idx].ObjType == MessageInfo.EObjectType.Heart)
        {
            // Heart values are kept as strings and parsed here; a non-numeric string makes
            // int.Parse throw.
            int iHeartCur = int.Parse(Singleton<AccountInfo>.instance.Account.Heart);
            int iHeartMax = int.Parse(Singleton<AccountInfo>.instance.Account.Heart_Max);
            ItemRes res = ResouceManager.instance.GetResItem(MsgList[idx].ItemIndex);
            int iAddHeart = (res != null) ? res.Amount : 0;
            // Example: 48 of 50 hearts plus a message worth 5 gives 53, so an error box opens and
            // nothing is sent.
            if (iHeartCur + iAddHeart > iHeartMax)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFullHeartCount"));
                return;
            }
        }
        else if (MsgList[idx].ObjType == MessageInfo.EObjectType.GlobalBuff)
        {
            ItemRes res = ResouceManager.instance.GetResItem(MsgList[idx].ItemIndex);
            if (res != null)
            {
                ResGlobalBuff buffInfo = ResouceManager.instance.GetResGlobalBuff(res.RefID);
                if (buffInfo != null)
                {
                    if (buffInfo.UseType == ResGlobalBuff.EUseType.Simple)
                    {
                        // When CheckGlobalBuffCool returns true the player is asked first, and
                        // MessageBoxExistGlobalBuffAndUse sends the request only on confirmation.
                        if (Singleton<AccountInfo>.instance.CheckGlobalBuffCool())
                        {
                            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NotifyExistGlobalBuffAndUse"), MessageBoxExistGlobalBuffAndUse);
                            return;
                        }
                    }
                }
            }
        }
        else if (MsgList[idx].ObjType == MessageInfo.EObjectType.UnknownObj)
        {
            ItemRes res = ResouceManager.instance.GetResItem(MsgList[idx].ItemIndex);
            if (res != null)
            {
                if (res.ItemType == ItemRes.EItemType.FreeHero)
                {
                    // Sending is deferred; FreeSelectConfirm later sends the take with the chosen
                    // hero and skill indices.
                    Singleton_PrefabUI<PopupUI_FreeSelect>.instance.MessageBox(PopupUI_FreeSelect.eFreeSelectType.FreeSelect, (int)res.ItemGrade);
                    return;
                }
            }
        }

        bTaking = true;
        protocol.Request(this.AckMessageTake, this.AckMessageTake);
    }

    /// <summary>
    /// Reuses the category and UID already stored on the protocol and TakeMessageIdx set by
    /// OnClickTakeMessageIdx.
    /// </summary>
    void MessageBoxExistGlobalBuffAndUse(bool bResult)
    {
        if (bResult)
        {
            bTaking = true;
            WebProtocol_MessageTake protocol = (WebProtocol_MessageTake)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageTake));
            protocol.Request(this.AckMessageTake, this.AckMessageTake);
        }
        else
            bTaking = false;
    }

    /// <summary>
    /// On success the message leaves the shared list by reference and MsgList by position, then
    /// Reset(false) refills the rows in place. bTaking is cleared whatever the error code.
    /// </summary>
    void AckMessageTake(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            // When the stored index is past the list, the popup closes instead of removing
            // anything.
            if (MsgList.Count <= TakeMessageIdx)
            {
                OnClickCancel();
                return;
            }
            MsgPtc.msgList.Remove(MsgList[TakeMessageIdx]);
            MsgList.RemoveAt(TakeMessageIdx);

            if (MsgList.Count == 0)
            {
                if (bHeartTab)
                    BtTabNew[1].SetActive(false);
                else
                    BtTabNew[0].SetActive(false);
            }

            Reset();

            MessageGrid.Reposition();

            // Pulls the scroll back inside the content, which may have become shorter after the
            // removal.
            PnDragMessage.RestrictWithinBounds(false);

            if (PopupUI_Tutorial.IsTutorial())
            {
                // Only the ItemTake tutorial step sends an update to the server; any other step
                // advances locally as if the update succeeded.
                if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.ItemTake)
                    RequestTutorialStep();
                else
                    NetworkCallback_UpdateTutorialStep(0);
            }
        }
        bTaking = false;
    }

    void RequestTutorialStep()
    {
        // A null protocol is treated as success, so the tutorial still advances.
        WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), NetworkCallback_UpdateTutorialStep, NetworkCallback_UpdateTutorialStep);
        if (protocol == null)
            NetworkCallback_UpdateTutorialStep(0);
    }
    void NetworkCallback_UpdateTutorialStep(int iErrorCode)
    {
        // Any nonzero error reloads scene 0.
        if (iErrorCode == 0)
        {
            if (PopupUI_Tutorial.IsTutorial())
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
        else
            Application.LoadLevel(0);
    }

    /// <summary>
    /// Only the heart tab takes everything; NormalTakeAll is not called from here.
    /// </summary>
    public void OnClickTakeAll()
    {
        if (bTaking || UIButton.DisableAll || MsgList.Count == 0)
            return;

        if (bHeartTab)
            HeartTakeAll();
    }

    /// <summary>
    /// Counts only GameMoney messages and sends take type "2"; AckMessageTakeAll then removes
    /// GameMoney entries from the shared list.
    /// </summary>
    void NormalTakeAll()
    {
        int iNormalCount = 0;
        for (int i = 0; i < MsgList.Count; ++i)
        {
            if (MsgList[i].ObjType == MessageInfo.EObjectType.GameMoney)
                iNormalCount++;
        }

        if (iNormalCount <= 0)
            return;

        WebProtocol_MessageTakeAll protocol = (WebProtocol_MessageTakeAll)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageTakeAll));
        if (protocol != null)
        {
            bTaking = true;

            protocol.takeType = "2";
            protocol.Request(this.AckMessageTakeAll, this.AckMessageTakeAll);
        }
    }
    /// <summary>
    /// Adds up the heart amounts of every message on the tab; example: 40 of 50 hearts plus four
    /// messages worth 5 give 60, so nothing is sent. A missing item resource counts as 0.
    /// </summary>
    void HeartTakeAll()
    {
        int iHeartCur = int.Parse(Singleton<AccountInfo>.instance.Account.Heart);
        int iHeartMax = int.Parse(Singleton<AccountInfo>.instance.Account.Heart_Max);
        int iAddHeart = 0;
        for (int i = 0; i < MsgList.Count; ++i)
        {
            ItemRes res = ResouceManager.instance.GetResItem(MsgList[i].ItemIndex);
            iAddHeart += (res != null) ? res.Amount : 0;
        }
        if (iHeartCur + iAddHeart > iHeartMax)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFullHeartCount"));
            return;
        }

        WebProtocol_MessageTakeAll protocol = (WebProtocol_MessageTakeAll)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageTakeAll));
        if (protocol != null)
        {
            bTaking = true;
            protocol.takeType = "1";
            protocol.Request(this.AckMessageTakeAll, this.AckMessageTakeAll);
        }
    }

    /// <summary>
    /// Matching entries are collected first and removed in a second pass, because removing by index
    /// inside the first loop would skip the entry after each removal. The tab handler then rebuilds
    /// MsgList and the grid from the reduced shared list.
    /// </summary>
    void AckMessageTakeAll(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            if (bHeartTab)
            {
                BtTabNew[1].SetActive(false);
                List<MessageInfo> delList = new List<MessageInfo>();
                for (int i = 0; i < MsgPtc.msgList.Count; i++)
                {
                    if (MsgPtc.msgList[i].ObjType == MessageInfo.EObjectType.Heart)
                        delList.Add(MsgPtc.msgList[i]);
                }
                foreach (MessageInfo del in delList)
                {
                    MsgPtc.msgList.Remove(del);
                }
                OnClickHeartBox();
            }
            else
            {
                BtTabNew[0].SetActive(false);
                List<MessageInfo> delList = new List<MessageInfo>();
                for (int i = 0; i < MsgPtc.msgList.Count; i++)
                {
                    if (MsgPtc.msgList[i].ObjType == MessageInfo.EObjectType.GameMoney)
                        delList.Add(MsgPtc.msgList[i]);
                }
                foreach (MessageInfo del in delList)
                {
                    MsgPtc.msgList.Remove(del);
                }
                OnClickItemBox();
            }

            MessageGrid.Reposition();
            PnDragMessage.ResetPosition();
            PnDragMessage.RestrictWithinBounds(false);
        }

        bTaking = false;
    }

    /// <summary>
    /// Completes the take deferred for a free-hero message, keeping the category and UID stored by
    /// OnClickTakeMessageIdx and overwriting only the hero and skill indices.
    /// </summary>
    public void FreeSelectConfirm(int iHeroIndex, int iSkillIndex1 = 0, int iSkillIndex2 = 0)
    {
        WebProtocol_MessageTake protocol = (WebProtocol_MessageTake)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MessageTake));
        if (protocol == null)
            return;
        protocol.iHeroIndex = iHeroIndex;
        protocol.iSkillIndex1 = iSkillIndex1;
        protocol.iSkillIndex2 = iSkillIndex2;
        bTaking = true;
        protocol.Request(this.AckMessageTake, this.AckMessageTake);
    }
    #endregion
}
