/*
 * Hosts the friend screen's five tab panels and switches between them. Start caches each panel
 * hidden, initialises the tab bar on the static iTabFriend, and only then marks the UI ready. Tab
 * clicks arrive through DelegatedOnClickTab, which hides the old panel, shows the new one and
 * calls its OpenUI. OnEnable replays the remembered tab, and OnCloseUI resets it to GameFriend.
 */
using UnityEngine;

public class FriendMngUI : MainUIParent
{
    /// <summary>
    /// Each value is both an index into Panels and a tab number; Max sizes the array.
    /// </summary>
    private enum EFrindUI
    {
        GameFriend = 0,     
        GameFriendFind = 1,  
        KakaoFrined = 2,
        InviteFriend = 3,
        RecomendFriend = 4,
        Max
    }

    private bool bInitUI = false;
    /// <summary>
    /// Static, so the chosen tab is shared across instances and carried into the next OnEnable;
    /// OnCloseUI puts it back to GameFriend.
    /// </summary>
    public static int iTabFriend = (int)EFrindUI.GameFriend;

    private Transform AnchorCenter;
    private GameObject[] Panels;
    private UIButton_Tab Tabs;

    void Start()
    {
        Panels = new GameObject[(int)EFrindUI.Max];
        AnchorCenter = transform.FindChild("FriendUI_AnchorCenter");

        Panels[(int)EFrindUI.GameFriend] = AnchorCenter.FindChild("PN_FriendMngBody").gameObject;
        Panels[(int)EFrindUI.GameFriend].SetActive(false);
        Panels[(int)EFrindUI.GameFriendFind] = AnchorCenter.FindChild("PN_FindGameFriend").gameObject;
        Panels[(int)EFrindUI.GameFriendFind].SetActive(false);
        Panels[(int)EFrindUI.KakaoFrined] = AnchorCenter.FindChild("PN_FriendMngBody_Kakao").gameObject;
        Panels[(int)EFrindUI.KakaoFrined].SetActive(false);
        Panels[(int)EFrindUI.InviteFriend] = AnchorCenter.FindChild("PN_InviteFriend").gameObject;
        Panels[(int)EFrindUI.InviteFriend].SetActive(false);
        Panels[(int)EFrindUI.RecomendFriend] = AnchorCenter.FindChild("PN_RecomendFriend").gameObject;
        Panels[(int)EFrindUI.RecomendFriend].SetActive(false);

        Tabs = AnchorCenter.FindChild("PN_FriendMngMain/FriendTabs").GetComponent<UIButton_Tab>();
        Tabs.Init(iTabFriend, false);
        Tabs.ActiveTab((int)EFrindUI.RecomendFriend, Utility.Game.UseMentee);
        if(FacebookHandler.IsUsable == false)
        {
            Tabs.BlockTab((int)EFrindUI.KakaoFrined, false);
            Tabs.BlockTab((int)EFrindUI.InviteFriend, false);
        }
        bInitUI = true;
    }

    /// <summary>
    /// Skipped until Start has run. Unity calls OnEnable before Start, and Tabs is still null on
    /// that first enable.
    /// </summary>
    void OnEnable()
    {
        if (!bInitUI)
            return;   
        
        Tabs.ForceClickTab(iTabFriend);
    }
    
    public override void OnCloseUI()
    {
        iTabFriend = (int)EFrindUI.GameFriend;
        base.gameObject.SetActive(false);            
    }

    /// <summary>
    /// Ignored until Start has finished, because Panels is not filled before then.
    /// </summary>
    public void DelegatedOnClickTab(int TabIdx, int OldTabIdx)
    {
        if (!bInitUI)
        {
            return;
        }

        Panels[OldTabIdx].gameObject.SetActive(false);
        Panels[TabIdx].gameObject.SetActive(true);

        // GameFriendFind gets no OpenUI call; showing its panel is all this method does for it.
        switch((FriendMngUI.EFrindUI)TabIdx)
        {
            case(FriendMngUI.EFrindUI.GameFriend):
                Panels[TabIdx].GetComponent<FriendMng_GameUI>().OpenUI();
                break;
            case(FriendMngUI.EFrindUI.GameFriendFind):
                break;
            case(FriendMngUI.EFrindUI.KakaoFrined):
                Panels[TabIdx].GetComponent<FriendMng_KakaoUI>().OpenUI();
                break;
            case(FriendMngUI.EFrindUI.InviteFriend):
                Panels[TabIdx].GetComponent<FriendMng_InviteUI>().OpenUI();
                break;
            case FriendMngUI.EFrindUI.RecomendFriend:
                Panels[TabIdx].GetComponent<FriendMng_RecomendUI>().OpenUI();
                break;
        }
    }
}
