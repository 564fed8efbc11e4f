/*
 * Runs the friend search panel. It shows a recommended list, which a name search replaces, and a
 * pending-acceptance list with a count out of 50. Each enable clears both data lists and chains
 * two requests, recommendations then the waiting list. Each protocol is handed the list it fills,
 * and its ack builds the matching draggable panel from it. Rows call back into RemovedFriend and
 * RepositionRecList to drop one entry by index, and OnClickVisitFriend opens the visit UI for a
 * row's friend.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class FriendMng_FindUI : MonoBehaviour
{
    /// <summary>
    /// Makes InitUI run only once, whether Awake or OnEnable calls it.
    /// </summary>
    private bool bInitUI = false;
    private UILabel LbWaitFriendCount;

    /// <summary>
    /// Handed by reference to the recommend and find protocols. Panel rows read it by index.
    /// </summary>
    private List<FriendInfo> RecFrDateList = new List<FriendInfo>();
    private List<FriendInfo> WaitFrDataList = new List<FriendInfo>();

    private StringBuilder sb = new StringBuilder();

    //RecFriend
    private UIGrid GridRecFriendList;
    private UIDraggablePanelEx RecDragPanel;

    private List<UIFriendInfo> RecFriendList = new List<UIFriendInfo>();

    //WaitFriend
    private UIDraggablePanelEx WaitDragPanel;
    private UIGrid GridWaitFriendList;

    private List<UIFriendInfo> WaitFriendList = new List<UIFriendInfo>();

    //Find and NotFound
    private UILabel LbFindInput;
    private UILabel LBFriendNotFound;

    private FriendVisitUI VisitUI;

    void Awake()
    {
        InitUI();
    }

    void Start()
    {

    }

    private void InitUI()
    {
        if (bInitUI)
            return;

        Transform TFCamera = GameObject.Find("UICamera").transform;
        VisitUI = TFCamera.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();

        LbWaitFriendCount = transform.FindChild("LB_WaitAcceptFriendCount").GetComponent<UILabel>();
        RecDragPanel = transform.FindChild("PN_RecomendFrList").GetComponent<UIDraggablePanelEx>();
        GridRecFriendList = RecDragPanel.transform.FindChild("RecomendFrGrid").GetComponent<UIGrid>();

        WaitDragPanel = transform.FindChild("PN_WaitAcceptFrList").GetComponent<UIDraggablePanelEx>();
        GridWaitFriendList = WaitDragPanel.transform.FindChild("WaitAcceptFrGrid").GetComponent<UIGrid>();

        LbFindInput = transform.FindChild("FindFriend/InputFindFriend/Label").GetComponent<UILabel>();

        LBFriendNotFound = transform.FindChild("PN_RecomendFriend/LBFriendNotFound").GetComponent<UILabel>();
        LBFriendNotFound.gameObject.SetActive(false);

        bInitUI = true;
    }

    /// <summary>
    /// Clears both lists and hides the not-found label before fetching recommendations.
    /// AckFriendRec then fetches the waiting list.
    /// </summary>
    void OnEnable()
    {
        if (bInitUI == false)
        {
            InitUI();
            return;
        }

        RecFrDateList.Clear();
        WaitFrDataList.Clear();

        LBFriendNotFound.gameObject.SetActive(false);

        WebProtocol_FriendRecomend protocol_sc = (WebProtocol_FriendRecomend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendRecomend));
        if (null != protocol_sc)
        {
            protocol_sc.FindList = RecFrDateList;
            protocol_sc.Request(AckFriendRec, AckFriendRec);
        }
    }

    /// <summary>
    /// Passed as the per-index callback to WaitDragPanel.Init, so it binds row data by index. For
    /// the recommended list, NotifyUpdateRecFriend fills this same role, so the names are paired
    /// the other way round.
    /// </summary>
    private void NotifyCreateWaitFriend(UIListItem item, int index)
    {
        UIFriendInfo sc = item.Target.GetComponent<UIFriendInfo>();
        if (null != sc)
        {
            sc.SetData(WaitFrDataList[index]);
        }
    }

    /// <summary>
    /// Passed as the index-free callback. It sets the row up as a WaitList entry tied to this
    /// object.
    /// </summary>
    private void NotifyUpdateWaitFriend(UIListItem item)
    {
        UIFriendInfo sc = item.Target.GetComponent<UIFriendInfo>();
        if (null != sc)
        {
            sc.InitUI(UIFriendInfo.UIType.WaitList, gameObject);
        }
    }

    /// <summary>
    /// Ignores empty input. Otherwise it clears the recommended list so the find protocol can fill
    /// it with matches for the typed name.
    /// </summary>
    public void OnClickFindFriend()
    {
        if (string.IsNullOrEmpty(LbFindInput.text))
            return;

        RecFrDateList.Clear();

        Webprotocol_FriendFind protocol = (Webprotocol_FriendFind)Singleton<WebClientController>.instance.GetProtocol(typeof(Webprotocol_FriendFind));
        if (null != protocol)
        {
            protocol.FindList = RecFrDateList;
            protocol.SearchName = LbFindInput.text;
            protocol.Request(AckFriendFind, AckFriendFind);
        }
    }

    /// <summary>
    /// Builds the recommended panel, or empties it when nothing came back. It then requests the
    /// waiting list even if this reply failed.
    /// </summary>
    private void AckFriendRec(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            if (RecFrDateList.Count > 0)
            {
                RecDragPanel.Init(RecFrDateList.Count, NotifyUpdateRecFriend, NotifyCreateRecFriend, null);
            }
            else
            {
                RecDragPanel.RemoveAllItem();
            }
        }

        WebProtocol_FriendWaitList protocol_sc = (WebProtocol_FriendWaitList)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendWaitList));
        if (null != protocol_sc)
        {
            protocol_sc.WaitList = WaitFrDataList;
            protocol_sc.Request(AckWaitFriendList, AckWaitFriendList);
        }
    }

    private void AckWaitFriendList(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            // For example, 12 waiting requests shows "12 / 50". sb is emptied after each use so
            // the next AppendFormat starts clean.
            sb.AppendFormat("{0} / 50", WaitFrDataList.Count);
            LbWaitFriendCount.text = sb.ToString();
            sb.Length = 0;

            // The panel is initialised even when the list is empty.
            WaitDragPanel.Init(WaitFrDataList.Count, NotifyCreateWaitFriend, NotifyUpdateWaitFriend, null);
        }
    }

    private void NotifyUpdateRecFriend(UIListItem item, int index)
    {
        UIFriendInfo sc = item.Target.GetComponent<UIFriendInfo>();
        if (null != sc)
        {
            sc.SetData(RecFrDateList[index]);
        }
    }

    private void NotifyCreateRecFriend(UIListItem item)
    {
        UIFriendInfo sc = item.Target.GetComponent<UIFriendInfo>();
        if (null != sc)
        {
            sc.InitUI(UIFriendInfo.UIType.RecomendList, gameObject);
        }
    }

    /// <summary>
    /// Only the first match is checked against the account's friends. If that player is already a
    /// friend, the label shows FriendErrorMyFriend and the panel stays empty.
    /// </summary>
    private void AckFriendFind(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            if (RecFrDateList.Count > 0)
            {
                RecDragPanel.RemoveAllItem();

                if (Singleton<AccountInfo>.instance.friends.ContainsKey(RecFrDateList[0].UID))
                {
                    LBFriendNotFound.text = Localization.Get("FriendErrorMyFriend");
                    LBFriendNotFound.cachedGameObject.SetActive(true);
                }
                else
                {
                    LBFriendNotFound.cachedGameObject.SetActive(false);
                    RecDragPanel.Init(RecFrDateList.Count, NotifyUpdateRecFriend, NotifyCreateRecFriend, null);
                }
            }
            else
            {
                RecDragPanel.RemoveAllItem();
                LBFriendNotFound.cachedGameObject.SetActive(true);
                LBFriendNotFound.text = Localization.Get("FriendNotFound");
            }
        }
    }

    /// <summary>
    /// Removes the row's index from the data list and the panel together, so panel indexes keep
    /// matching list positions. It then refreshes the count label.
    /// </summary>
    public void RemovedFriend(GameObject gm)
    {
        UIScrollListItem sc = gm.GetComponent<UIScrollListItem>();
        if (null != sc)
        {
            WaitFrDataList.RemoveAt(sc.ListItem.nIndex);
            WaitDragPanel.RemoveItem(sc.ListItem.nIndex);

            sb.AppendFormat("{0} / 50", WaitFrDataList.Count);
            LbWaitFriendCount.text = sb.ToString();
            sb.Length = 0;
        }
    }

    /// <summary>
    /// The same paired removal for the recommended list, without a counter update.
    /// </summary>
    public void RepositionRecList(GameObject gm)
    {
        UIScrollListItem sc = gm.GetComponent<UIScrollListItem>();
        if (null != sc)
        {
            RecFrDateList.RemoveAt(sc.ListItem.nIndex);
            RecDragPanel.RemoveItem(sc.ListItem.nIndex);
        }
    }

    /// <summary>
    /// Opens the visit UI found under UICamera, using the friend's UID and nickname.
    /// </summary>
    public void OnClickVisitFriend(FriendInfo fInfo)
    {
        VisitUI.ActiveFriendVisitUI(fInfo.UID, fInfo.NickName, null);
    }
}
