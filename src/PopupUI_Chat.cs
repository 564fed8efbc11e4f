/*
 * Builds the chat popup. Init finds every widget by its child path. Server callbacks (the Ack*
 * methods) filter incoming messages by the chat option flags and the language flags. Each message
 * that passes is shown in ChatList and recorded in the static SavedChats history, which holds at
 * most 30 entries. Switching the input mode clears ChatList and replays that history through
 * MakeSavedChat, skipping some entry types. Outgoing chat, channel moves and notices go through
 * the GameClient singleton, and clicks on chat colliders lead into the user-visit, item-info or
 * guild-visit flows.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// SavedChats and WhisperNick are static, so the history and the last whisper partner outlive any
/// one instance, while the widget references are per instance and are only valid after Init.
/// </summary>
public class PopupUI_Chat : Singleton_PrefabUI<PopupUI_Chat>
{

    public void Dummy()
    { }


    /// <summary>
    /// Expects the prefab to contain every child path named below; a missing child makes FindChild
    /// return null and the chained GetComponent call throw, leaving later references unset.
    /// </summary>
    public override void Init()
    {

        // Stays true outside the lobby and is passed to ChatList.InitChatList.
        bool bVisit = true;

        // LbTopInfoTitle, VisitUI and MainCtrl are only resolved in the main menu level once
        // loading has finished; elsewhere they stay null, which is why OnClickCollider returns
        // outside the main menu and OpenVisitUser checks VisitUI.
        if (Application.loadedLevel == (int)GameMain.ELoadLevel.MainMenu &&
            !Application.isLoadingLevel)
        {
            bVisit = false;

            GameObject go = GameObject.Find("UICamera");
            if (null != go)
            {
                Transform temptransfrom = go.transform.FindChild("TopUserInfoUI");
               LbTopInfoTitle = temptransfrom.FindChild("Anchor_Top/ModePanel_Top/Lb_ModeTitle").GetComponent<UILabel> ();
                VisitUI = go.transform.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();

            }
            // Used later by AckGuildGetUserInfo to push the guild-visit screen.
            MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
        }

        ChatPanel = this.transform.FindChild("ChatPanel");
        LbChannelButton = ChatPanel.FindChild("BT_MoveChannel/Label").GetComponent<UILabel>();
        LbNormalButton = ChatPanel.FindChild("Input_Normal/Label").GetComponent<UILabel>();
        NormalInput = ChatPanel.FindChild("NormalInput").gameObject;
        NormalInputBox = NormalInput.transform.FindChild("Input").GetComponent<UIInput>();
        NormalInputBox.label.text = Localization.Get("UIInputBox");

        GuildInputBox = ChatPanel.FindChild("GuildInput").GetComponent<UIInput>();
        GuildInputBox.label.text = Localization.Get("UIChatGuildInput");
        LbChangeGuild = ChatPanel.FindChild("BtChangeGuild/Label").GetComponent<UILabel>();

        WhisperInput = ChatPanel.FindChild("WhisperInput").gameObject;
        WhisperInputBox = WhisperInput.transform.FindChild("Input").GetComponent<UIInput>();
        WhisperInputBox.label.text = Localization.Get("UIInputBox");
        WhisperInputNickBox = WhisperInput.transform.FindChild("NickInput").GetComponent<UIInput>();
        // The nick box placeholder shows the last whisper partner if one is known, so a re-Init
        // keeps the static WhisperNick visible.
        if (string.IsNullOrEmpty(WhisperNick))
            WhisperInputNickBox.defaultText = Localization.Get("UIInputNickBox");
        else
            WhisperInputNickBox.defaultText = WhisperNick;

        PnChatBody = ChatPanel.transform.FindChild("ChatBodyPanel").GetComponent<UIPanel>();
        ChatList = PnChatBody.transform.FindChild("DragObj/ChatList").GetComponent<UITextListChat>();
        ChatList.InitChatList(bVisit);

        // Text_Builder is a shared scratch buffer; each user empties it after reading so the next
        // AppendFormat starts clean.
        Text_Builder.Length = 0;

        OptionUI = transform.FindChild("PnChatOption").GetComponent<UIChatOption>();
        OptionUI.InitUI();
        // The option panel is set up and then closed at once, so the popup shows the chat view
        // first.
        OptionUI.OnCloseOption();


        // The popup starts hidden; OpenWindow is the entry point that shows it, and the Transform
        // lookups that follow still reach children of an inactive object.
        gameObject.SetActive(false);


        TestButton = ChatPanel.FindChild("TestButton").gameObject;
        testInput = ChatPanel.FindChild("TestChannelInput").GetComponent<UIInput>();
        testInput.gameObject.SetActive(false);

        TestButton.SetActive(false);
        

        BtWebInput = ChatPanel.FindChild("BtWebInput").gameObject;
        BtWebInput.SetActive(false);

        // At any level index other than 0, Normal mode is applied, which clears ChatList and
        // replays SavedChats. At level 0 the static history is emptied instead, and inputType
        // keeps its default, Normal.
        if (Application.loadedLevel != 0)
        {
            ChangeChatType(EInputType.Normal);
        }
        else
            SavedChats.Clear();
    }


    /// <summary>
    /// When the option panel is open, the back key closes only that panel, so a second press is
    /// needed to close the chat popup.
    /// </summary>
    public override void PressBackKey()
    {
        if (OptionUI.gameObject.activeSelf)
        {
            OptionUI.OnCloseOption();
        }
        else
            OnClick_Close();
    }

    private UIInput testInput;
    private GameObject TestButton;
    private UIChatOption OptionUI;
    private MainLobbyController MainCtrl;
    private FriendVisitUI VisitUI;
    /// <summary>
    /// Guild ID taken from the clicked collider, kept until the confirmation box answers in
    /// CallbackVisitGuild.
    /// </summary>
    private string VisitGuildSeq;
    /// <summary>
    /// Request object for guild info, created on first use and reused; SetActiveGuildVisit drops it
    /// when the visit screen closes.
    /// </summary>
    private GuildInfo gInfo;
    /// <summary>
    /// Last whisper partner. It is set by sending a whisper or by receiving one, and it decides
    /// which whisper field FocusedCurrentInputBox selects.
    /// </summary>
    private static string WhisperNick = string.Empty;

    GameObject NormalInput;
    GameObject WhisperInput;
    UIInput NormalInputBox;
    UIInput WhisperInputNickBox;
    UIInput WhisperInputBox;
    UIInput GuildInputBox;

    UILabel LbChannelButton;
    UILabel LbNormalButton;
    UILabel LbChangeGuild;

    [HideInInspector]
    public UITextListChat ChatList;
    [HideInInspector]
    public UIPanel PnChatBody;

    Transform PnNotice;
    UILabel LbNoticeBody;

    UILabel LbTopInfoTitle;
    [HideInInspector]
    public Transform ChatPanel;

    UISprite SpToggle;

    /// <summary>
    /// Passed as the starting text of the number-pad keyboard in OnMoveChannel.
    /// </summary>
    string inputText;
    GameObject BtWebInput;

    #region Save Chat Data
    /// <summary>
    /// Scratch buffer for formatting the channel label.
    /// </summary>
    StringBuilder Text_Builder = new StringBuilder();

    /// <summary>
    /// One history record. Which fields matter depends on type: chats use UserName, Text and Grade;
    /// system and kill notices use UserName, UserUID, EventLoc and ItemResID; NoticeChannel uses
    /// only EventLoc; NoticeMaster uses only Text.
    /// </summary>
    public struct SSavedChat
    {
        public enum EChatType
        {
            /// <summary>
            /// No handler here stores None; ChangeChatType passes it as an exclusion that matches
            /// nothing, which means nothing is skipped.
            /// </summary>
            None = 0,
            MyChat,
            UserChat,
            MyGuildChat,
            UserGuildChat,
            Megaphone,
            System,
            GuildTower,
            NoticeChannel,
            NoticeMaster,
            WhisperSender,
            WhisperReceive,
            WorldBossKill,
        }
        public EChatType type;
        public string Text;
        public string UserName;
        public string UserUID;
        public int EventLoc;
        public string ItemResID;
        public int Grade;
    }

    /// <summary>
    /// Rolling history replayed whenever the input mode changes.
    /// </summary>
    public static List<SSavedChat> SavedChats = new List<SSavedChat>();
    public void SavedChat(SSavedChat chat)
    {
        // Keeps at most 30 entries. With 30 already stored, Count is greater than 29, so the
        // oldest entry at index 0 is dropped before adding and the count stays 30; with 29 stored,
        // nothing is dropped and the count becomes 30.
        if (SavedChats.Count > 29)
        {
            SavedChats.RemoveAt(0);
        }
        SavedChats.Add(chat);
    }
    #endregion

    /// <summary>
    /// Replays SavedChats oldest first, skipping any entry whose type appears in ExceptTypes.
    /// Replayed lines pass true as the last argument to the ChatList add calls, while the live
    /// handlers pass false.
    /// </summary>
    private void MakeSavedChat(bool bClear=true, params SSavedChat.EChatType[] ExceptTypes)
    {
        for (int i = 0; i < SavedChats.Count; i++)
        {
            bool bContinue = false;
            // Linear scan of the exclusion list for each entry; the lists passed in have one or
            // two types.
            for (int e = 0; e < ExceptTypes.Length; e++)
            {
                if (SavedChats[i].type == ExceptTypes[e])
                {
                    bContinue = true;
                    break;
                }
            }

            if (bContinue)
                continue;

            // Each type maps to the same ChatList call its live handler uses; None matches no case
            // and adds nothing.
            switch (SavedChats[i].type)
            {
                case SSavedChat.EChatType.MyChat:
                    ChatList.AddMyChat(SavedChats[i].Text, true);
                        break;
                case SSavedChat.EChatType.UserChat:
                    ChatList.AddOtherUser(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);
                    break;
                case SSavedChat.EChatType.MyGuildChat:
                    ChatList.AddMyGuildChat(SavedChats[i].Text, true);
                    break;
                case SSavedChat.EChatType.UserGuildChat:
                    ChatList.AddOtherGuildUser(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);
                    break;
                case SSavedChat.EChatType.Megaphone:
                    ChatList.AddMegaphoneChat(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);
                    break;
                case SSavedChat.EChatType.System:
                    ChatList.AddSystem(SavedChats[i].UserName, SavedChats[i].UserUID, SavedChats[i].EventLoc, SavedChats[i].ItemResID, true);
                    break;
                case SSavedChat.EChatType.GuildTower:
                    ChatList.AddGuildRaidBossKill(SavedChats[i].UserName, SavedChats[i].UserUID, SavedChats[i].ItemResID, true);
                    break;
                // A channel record sets the channel instead of adding a line; because replay runs
                // oldest first, the newest channel record is applied last.
                case SSavedChat.EChatType.NoticeChannel:
                    ChatList.SetChannel(SavedChats[i].EventLoc);
                        break;
                case SSavedChat.EChatType.NoticeMaster:
                    ChatList.SetMasterMessage(SavedChats[i].Text);
                    break;
                case SSavedChat.EChatType.WhisperSender:
                    ChatList.AddSendWhisperChat(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);
                    break;
                case SSavedChat.EChatType.WhisperReceive:
                    ChatList.AddReceiveWhisperChat(SavedChats[i].UserName, SavedChats[i].Grade, SavedChats[i].Text, true);
                    break;
                case SSavedChat.EChatType.WorldBossKill:
                    ChatList.AddWorldBossKill(SavedChats[i].UserName, SavedChats[i].ItemResID, true);
                    break;
            }
        }
    }

    #region Wall & Collider State Function.
    /// <summary>
    /// Adds a toggle icon parameter to the base OpenWindow. The icon is kept so OnClick_Close can
    /// switch it back to Chat_Off, and the channel label is refreshed on every open.
    /// </summary>
    public void OpenWindow(ResultDelegate resultDele = null, UISprite ToggleIcon = null)
    {
        base.OpenWindow(resultDele);

        SpToggle = ToggleIcon;
        if (SpToggle != null)
        {
            SpToggle.spriteName = "Chat_On";
        }
        RefreshChatServerState();
    }

    /// <summary>
    /// While disconnected, the channel button shows a waiting text. Once connected, the current
    /// channel number is formatted into the localized string, for example channel 3 fills the
    /// format's placeholder with 3, and the buffer is emptied afterwards.
    /// </summary>
    public void RefreshChatServerState()
    {
        if (!(Singleton<GameClient>.instance.IsConnect()))
        {
            LbChannelButton.text = Localization.Get("ChatWaitConnect");
        }
        else
        {
            Text_Builder.AppendFormat(Localization.Get("UIChatMoveChannel"), Singleton<GameClient>.instance.NowEnterChannel);
            LbChannelButton.text = Text_Builder.ToString();
            Text_Builder.Length = 0;
        }
    }

    /// <summary>
    /// Guild mode has no case here, so no box gets focus. In whisper mode, the nick field gets
    /// focus while no partner is known, and the message field gets it once WhisperNick is set.
    /// </summary>
    void FocusedCurrentInputBox()
    {
        switch (inputType)
        {
            case EInputType.Normal:
                NormalInputBox.isSelected = true;
                break;
            case EInputType.Whisper:
                if (string.IsNullOrEmpty(WhisperNick))
                {
                    WhisperInputNickBox.isSelected = true;
                }
                else
                {
                    WhisperInputBox.isSelected = true;
                }
                break;
        }
    }

    public void OnClick_Close()
    {
        if (SpToggle != null)
        {
            SpToggle.spriteName = "Chat_Off";
        }
        base.CloseWindow(true);
    }
    #endregion

    #region Change Channel Type.
    /// <summary>
    /// Switches between Whisper and Normal; from Guild mode it goes to Whisper.
    /// </summary>
    public void OnClickToggleChatButton()
    {
        if (inputType != EInputType.Whisper)
        {
            ChangeChatType(EInputType.Whisper);
        }
        else
            ChangeChatType(EInputType.Normal);

    }

    /// <summary>
    /// Switches between Guild and Normal; from Whisper mode it goes to Guild.
    /// </summary>
    public void OnClickChangeChatButton()
    {
        if (inputType != EInputType.Guild)
        {
            ChangeChatType(EInputType.Guild);
        }
        else
            ChangeChatType(EInputType.Normal);
    }

    enum EInputType
    { 
        Normal,
        Whisper,
        Guild
    }

    /// <summary>
    /// Current input mode; its default is Normal, the first enum member.
    /// </summary>
    EInputType inputType;

    /// <summary>
    /// Every mode clears the list, rebuilds it from history and shows only its own input. Whisper
    /// mode leaves out public MyChat and UserChat entries, while Normal and Guild replay
    /// everything. Each button label names the mode that button will switch to, for example the
    /// guild button reads UIChatInput while Guild mode is active.
    /// </summary>
    private void ChangeChatType(EInputType type)
    {
        inputType = type;
        
        switch (type)
        {
            case EInputType.Normal:
                ChatList.ClearChat();
                MakeSavedChat(false, SSavedChat.EChatType.None);
                LbNormalButton.text = Localization.Get("UIChatWhisperInput");
                LbChangeGuild.text = Localization.Get("UIChatGuildInput");
                NormalInput.SetActive(true);
                WhisperInput.SetActive(false);
                GuildInputBox.gameObject.SetActive(false);
                break;
            case EInputType.Whisper:
                ChatList.ClearChat();
                MakeSavedChat(false, SSavedChat.EChatType.MyChat, SSavedChat.EChatType.UserChat);
                LbNormalButton.text = Localization.Get("UIChatInput");
                LbChangeGuild.text = Localization.Get("UIChatGuildInput");
                NormalInput.SetActive(false);
                WhisperInput.SetActive(true);
                GuildInputBox.gameObject.SetActive(false);
                break;
            case EInputType.Guild:
                ChatList.ClearChat();
                MakeSavedChat(false, SSavedChat.EChatType.None);
                LbNormalButton.text = Localization.Get("UIChatWhisperInput");
                LbChangeGuild.text = Localization.Get("UIChatInput");
                NormalInput.SetActive(false);
                WhisperInput.SetActive(false);
                GuildInputBox.gameObject.SetActive(true);
                break;


        }
    }

    #endregion


    #region Chat Messsage from Server.
    /// <summary>
    /// Drops the message when the Normal option is off or when the language flag indexed by
    /// chatType is off. A message that passes is shown only in Normal mode but is saved in every
    /// mode, so switching to Normal later replays it.
    /// </summary>
    public void AckChatDelegate(string userName, int Grade, string text, int chatType)
    {
        if (((OptionUI.optionFlag & UIChatOption.EChatOption.Normal) == 0) ||
            ((GameClient.LangOptionFlag & GameClient.langFlags[chatType])==0))
            return;

        SSavedChat tempSaveChat;

        tempSaveChat = new SSavedChat();

        if (string.Compare(userName, Singleton<AccountInfo>.instance.Account.NickName) == 0)
        {
            if (inputType == EInputType.Normal)
            {
                ChatList.AddMyChat(text, false);
            }

            tempSaveChat.type = SSavedChat.EChatType.MyChat;


            // For a message the player sent, each story quest whose action is the normal-chat
            // action triggers a completion request, unless bIsRequesting reports one already in
            // progress.
            WebProtocol_LoadStoryQuestInfo Wp = (WebProtocol_LoadStoryQuestInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadStoryQuestInfo));
            if (null != Wp)
            {
                for (int i = 0; i < Wp.StoryQuestList.Count; ++i)
                {

                    int storyQuestAction = Wp.StoryQuestList[i].QuestAction;
                    if (storyQuestAction == Wp.Action_ChatNormal)
                    {
                        WebProtocol_StoryQuestChatComplete WebProtocol = (WebProtocol_StoryQuestChatComplete)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryQuestChatComplete));
                        if (null != WebProtocol)
                        {
                            if (!WebProtocol.bIsRequesting)
                            {
                                WebProtocol.ChatType = WebProtocol_StoryQuestChatComplete.EChatType.Normal;
                                WebProtocol.Request(null, null);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if(inputType == EInputType.Normal)
            {
                ChatList.AddOtherUser(userName, Grade, text, false);
            }
            // Grade is stored only for other users; the player's own entry keeps the default 0.
            tempSaveChat.Grade = Grade;
            tempSaveChat.type = SSavedChat.EChatType.UserChat;
        }

        tempSaveChat.UserName = userName;
        tempSaveChat.Text = text;
        SavedChat(tempSaveChat);

    }

    /// <summary>
    /// Filters by the Guild option and the language flag. Unlike normal chat, guild lines are added
    /// to ChatList whatever the current input mode is.
    /// </summary>
    public void AckGuildChatDelegate(string userName, int Grade, string text, int chatType)
    {
        if (((OptionUI.optionFlag & UIChatOption.EChatOption.Guild) == 0) ||
            ((GameClient.LangOptionFlag & GameClient.langFlags[chatType]) == 0))
            return;

        SSavedChat tempSaveChat;
        tempSaveChat = new SSavedChat();

        // The player's own guild line also checks story quests for the guild-chat action, in the
        // same way as normal chat.
        if (string.Compare(userName, Singleton<AccountInfo>.instance.Account.NickName) == 0)
        {
            ChatList.AddMyGuildChat(text, false);
            tempSaveChat.type = SSavedChat.EChatType.MyGuildChat;

            WebProtocol_LoadStoryQuestInfo Wp = (WebProtocol_LoadStoryQuestInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadStoryQuestInfo));
            if (null != Wp)
            {
                for (int i = 0; i < Wp.StoryQuestList.Count; ++i)
                {

                    int storyQuestAction = Wp.StoryQuestList[i].QuestAction;
                    if (storyQuestAction == Wp.Action_ChatGuild)
                    {
                        WebProtocol_StoryQuestChatComplete WebProtocol = (WebProtocol_StoryQuestChatComplete)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryQuestChatComplete));
                        if (null != WebProtocol)
                        {
                            if (!WebProtocol.bIsRequesting)
                            {
                                WebProtocol.ChatType = WebProtocol_StoryQuestChatComplete.EChatType.Guild;
                                WebProtocol.Request(null, null);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            ChatList.AddOtherGuildUser(userName, Grade, text, false);
            tempSaveChat.Grade = Grade;
            tempSaveChat.type = SSavedChat.EChatType.UserGuildChat;
        }

        tempSaveChat.UserName = userName;
        tempSaveChat.Text = text;
        SavedChat(tempSaveChat);
    }

    /// <summary>
    /// The player's own megaphone bypasses both the option and the language filter; megaphones from
    /// others must pass both. Every megaphone that reaches the add is shown and saved.
    /// </summary>
    public void AckMegaPhoneDelegate(string userName, int Grade, string text, int chatType)
    {
        if (!string.Equals(userName, Singleton<AccountInfo>.instance.Account.NickName))
        {
            if ((OptionUI.optionFlag & UIChatOption.EChatOption.Megaphone) == 0 ||
                ((GameClient.LangOptionFlag & GameClient.langFlags[chatType]) == 0))
                return;
        }

        ChatList.AddMegaphoneChat(userName, Grade, text, false);

        SSavedChat tempSaveChat;

        tempSaveChat = new SSavedChat();
        tempSaveChat.UserName = userName;
        tempSaveChat.Text = text;
        tempSaveChat.Grade = Grade;
        tempSaveChat.type = SSavedChat.EChatType.Megaphone;
        SavedChat(tempSaveChat);
    }

    /// <summary>
    /// EventLoc is cast to EMsgSystem. Only Store, PlusItem, Infinite and Summon are gated by an
    /// option flag; any other value passes straight through.
    /// </summary>
    public void AckSystemNotifyMessageDelegate(string UserName, string UserUID, int EventLoc, string ItemResID)
    {
        switch ((UITextListChat.EMsgSystem)EventLoc)
        {
            case UITextListChat.EMsgSystem.Store:
                if ((OptionUI.optionFlag & UIChatOption.EChatOption.Shop) == 0)
                    return;
                break;
            case UITextListChat.EMsgSystem.PlusItem:
                if ((OptionUI.optionFlag & UIChatOption.EChatOption.Combine) == 0)
                    return;
                break;
            case UITextListChat.EMsgSystem.Infinite:
                if ((OptionUI.optionFlag & UIChatOption.EChatOption.Infinite) == 0)
                    return;
                break;
            case UITextListChat.EMsgSystem.Summon:
                if ((OptionUI.optionFlag & UIChatOption.EChatOption.Summon) == 0)
                    return;
                break;
        }

        SSavedChat tempSaveChat;
        tempSaveChat = new SSavedChat();

        // GuildTower and WorldBossKill get their own display; any other event goes to the generic
        // system line. All four fields are saved whatever the route.
        if (EventLoc == (int)UITextListChat.EMsgSystem.GuildTower)
        {
            ChatList.AddGuildRaidBossKill(UserName, UserUID, ItemResID, false);
            tempSaveChat.type = SSavedChat.EChatType.GuildTower;
        }
        else if (EventLoc == (int)UITextListChat.EMsgSystem.WorldBossKill)
        {
            ChatList.AddWorldBossKill(UserName, ItemResID, false);
            tempSaveChat.type = SSavedChat.EChatType.WorldBossKill;
        }
        else
        {
            ChatList.AddSystem(UserName, UserUID, EventLoc, ItemResID, false);
            tempSaveChat.type = SSavedChat.EChatType.System;
        }

        tempSaveChat.UserName = UserName;
        tempSaveChat.UserUID = UserUID;
        tempSaveChat.EventLoc = EventLoc;
        tempSaveChat.ItemResID = ItemResID;
        SavedChat(tempSaveChat);
    }


    /// <summary>
    /// A result of 0 means success: the label, the list channel and the history are updated. Any
    /// other result is handed to FailedMoveChannel and nothing is saved.
    /// </summary>
    public void AckChannelMoveDelegate(int result, int EnterChannel)
    {
        if (result == 0)
        {
            Text_Builder.AppendFormat(Localization.Get("UIChatMoveChannel"), EnterChannel);
            LbChannelButton.text = Text_Builder.ToString();
            Text_Builder.Length = 0;

            ChatList.SetChannel(EnterChannel);

            SSavedChat tempSaveChat;
            tempSaveChat = new SSavedChat();
            tempSaveChat.EventLoc = EnterChannel;
            tempSaveChat.type = SSavedChat.EChatType.NoticeChannel;
            SavedChat(tempSaveChat);
        }
        else
		{
			ChatList.FailedMoveChannel(result);
		}
    }


    /// <summary>
    /// The GM notice is not filtered. It appears in the separate master-message popup as well as in
    /// the list, and it is saved.
    /// </summary>
    public void AckGMNotifyDelegate(string notify)
    {
        Singleton_PrefabUI<PopupUI_MasterMsg>.instance.InMessage(notify);

        ChatList.SetMasterMessage(notify);

        SSavedChat tempSaveChat;
        tempSaveChat = new SSavedChat();
        tempSaveChat.Text = notify;
        tempSaveChat.type = SSavedChat.EChatType.NoticeMaster;
        SavedChat(tempSaveChat);
    }


    /// <summary>
    /// Filtered by the Whisper option and the language flag. An empty sender means the target could
    /// not be reached: only the no-target line is shown, and nothing is saved.
    /// </summary>
    public void AckWhisperChat(string SenderNick, int SenderGrade, string TargetNick, int TargetGrade, string Chat, int chatType)
    {
        if (((OptionUI.optionFlag & UIChatOption.EChatOption.Whisper) == 0) ||
            ((GameClient.LangOptionFlag & GameClient.langFlags[chatType]) == 0 ))
            return;

        if (string.IsNullOrEmpty(SenderNick))
        {
            ChatList.AddNoTargetWhisper(TargetNick);
        }
        else
        {
            SSavedChat tempSaveChat;
            tempSaveChat = new SSavedChat();

            // A whisper the player sent is saved under the target's name and grade, so replay
            // shows who it went to.
            if (string.Compare(SenderNick, Singleton<AccountInfo>.instance.Account.NickName) == 0)
            {
                ChatList.AddSendWhisperChat(TargetNick, TargetGrade, Chat, false);

                tempSaveChat.UserName = TargetNick;
                tempSaveChat.Grade = TargetGrade;
                tempSaveChat.type = SSavedChat.EChatType.WhisperSender;



                WebProtocol_LoadStoryQuestInfo Wp = (WebProtocol_LoadStoryQuestInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadStoryQuestInfo));
                if (null != Wp)
                {
                    for (int i = 0; i < Wp.StoryQuestList.Count; ++i)
                    {

                        int storyQuestAction = Wp.StoryQuestList[i].QuestAction;
                        if (storyQuestAction == Wp.Action_ChatWhisper)
                        {
                            WebProtocol_StoryQuestChatComplete WebProtocol = (WebProtocol_StoryQuestChatComplete)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryQuestChatComplete));
                            if (null != WebProtocol)
                            {
                                if (!WebProtocol.bIsRequesting)
                                {
                                    WebProtocol.ChatType = WebProtocol_StoryQuestChatComplete.EChatType.whisper;
                                    WebProtocol.Request(null, null);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Remembering the sender lets the next reply go to them, with
                // FocusedCurrentInputBox focusing the message field.
                WhisperNick = SenderNick;
                ChatList.AddReceiveWhisperChat(SenderNick, SenderGrade, Chat, false);

                tempSaveChat.UserName = SenderNick;
                tempSaveChat.Grade = SenderGrade;
                tempSaveChat.type = SSavedChat.EChatType.WhisperReceive;
            }
            tempSaveChat.Text = Chat;
            SavedChat(tempSaveChat);
        }
    }
    #endregion

    #region Chat Sending to Server
    /// <summary>
    /// Does nothing while disconnected. Otherwise it opens a number-pad keyboard, whose result
    /// Update polls each frame.
    /// </summary>
    public void OnMoveChannel()
    {
        if (!Singleton<GameClient>.instance.IsConnect())
            return;

       keyboard = TouchScreenKeyboard.Open(this.inputText, TouchScreenKeyboardType.NumberPad);
    }

    /// <summary>
    /// Only handles a confirmed box. Non-numeric text is ignored, and so are 0 and negative
    /// numbers; for example "12" becomes ChangeChannel(12).
    /// </summary>
    private void OnConfirmChangeChannel (bool bResult)
    {
        if (bResult)
        {
            int Channel = 0;
            string inputText = Singleton_PrefabUI<PopupUI_InputBox>.instance.InputString;
            if (!int.TryParse(inputText, out Channel))
                return;

            if (Channel > 0)
            {
                ChangeChannel(Channel);
            }
        }
    }

    /// <summary>
    /// Asking for the current channel sends nothing, so AckChannelMoveDelegate does not fire for
    /// it.
    /// </summary>
    void ChangeChannel(int Channel)
    {
        if (Channel == Singleton<GameClient>.instance.NowEnterChannel)
            return;
        Singleton<GameClient>.instance.SendChannelMove(Channel);
    }

    private TouchScreenKeyboard keyboard;
    string InputChannelNum;

    /// <summary>
    /// Polls the open keyboard every frame. When it is done, non-empty numeric text is sent as a
    /// channel move, while text like "abc" fails TryParse and sends nothing; the keyboard is
    /// released either way, which stops the polling.
    /// </summary>
    void Update ()
    {

        if (keyboard == null)
            return;
        
        InputChannelNum = keyboard.text;

        if(keyboard.done)
        {
            if(!string.IsNullOrEmpty(InputChannelNum))
            {
                int Channel = 1;

                if (int.TryParse(InputChannelNum, out Channel))
                {
                    ChangeChannel(Channel);
                }
            }
            keyboard = null;
            InputChannelNum = string.Empty;
        }
    }
    

    /// <summary>
    /// Without a guild, the typed text is discarded and a confirm box explains why. Otherwise the
    /// text is sent and the box is cleared; the line only appears when the server echoes it back
    /// through AckGuildChatDelegate.
    /// </summary>
    public void OnInputGuild()
    {
        if (!Singleton<AccountInfo>.instance.Account.HasGuild())
        {
            GuildInputBox.value = string.Empty;

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                Localization.Get("Guild_MyGuildNone"),
                null,
                null, null,
                null,
                TextAlignment.Center,
                "Sound_Ui_lobby_button_click");

            return;
        }

        Singleton<GameClient>.instance.SendGuildChat(GuildInputBox.value);
        GuildInputBox.value = string.Empty;
    }

    
    public void OnInputWhisperNickName()
    {
    }

    /// <summary>
    /// The target comes from the nick box label text, not its value. An empty target or the
    /// player's own nick returns early and leaves both inputs untouched.
    /// </summary>
    public void OnInputWhisperChat()
    {
        if (string.IsNullOrEmpty(WhisperInputNickBox.label.text))
            return;

        if (string.Compare(WhisperInputNickBox.label.text, Singleton<AccountInfo>.instance.Account.NickName) == 0)
            return;

        // The target is stored before sending, so it becomes the placeholder and the focus rule
        // treats it as the known partner.
        WhisperNick = WhisperInputNickBox.label.text;
        WhisperInputNickBox.defaultText = WhisperNick;

        Singleton<GameClient>.instance.SendWhisperChat(WhisperInputNickBox.label.text, WhisperInputBox.value);

        WhisperInputNickBox.value = string.Empty;
        WhisperInputBox.value = string.Empty;
    }

    #endregion

    #region Test Function

    public void OnClickTest()
    {
    }
    #endregion

    #region Colider Event.

    /// <summary>
    /// Matched against the int type stored on each clicked ChatColliderID.
    /// </summary>
    public enum ChatCollidType
    {
        VisitUser = 0,
        ItemInfo,
        VisitGuild
    }


    /// <summary>
    /// Only works in the main menu, and not while the smelting or summon screen is on top of the UI
    /// stack. The clicked collider is read from UIButton.current.
    /// </summary>
    public void OnClickCollider()
    {
        if (Application.loadedLevel != (int)GameMain.ELoadLevel.MainMenu)
            return;

        ScreenChanger.ECurrentUIState type = ScreenChanger.StackFunc.Peek().state;

        if (type == ScreenChanger.ECurrentUIState.ItemSmeltMng || type == ScreenChanger.ECurrentUIState.SummonPage)
            return;

		if (type == ScreenChanger.ECurrentUIState.CostumeItem) // 의상뽑기에서는 동작하지 않음.
			return;

		ChatColliderID ColObj;
        ColObj = UIButton.current.GetComponent<ChatColliderID>();

        switch (ColObj.type)
        {
            case (int)ChatCollidType.VisitUser:
                // Ignored while a friend visit is already the top screen.
                if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.FriendVisit)
                    return;

                OpenVisitUser(ColObj.ID, ColObj.UserName);
                break;
            case (int)ChatCollidType.ItemInfo:
                OpenItemInfo(ColObj.ID);
                break;
            case (int)ChatCollidType.VisitGuild:
                // The guild ID is held in a field because the confirm box's callback receives only
                // a bool.
                VisitGuildSeq = ColObj.ID;
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
                    string.Format(Localization.Get("VisitGuildMessage"), ColObj.UserName),
                    CallbackVisitGuild,
                    null, null,
                    null,
                    TextAlignment.Center,
                    "Sound_Ui_lobby_button_click");
                break;

        }

    }

    /// <summary>
    /// Non-numeric IDs are ignored. A creature resource is tried first; failing that, an item
    /// resource is added to the take-item popup's list and that popup is opened. An unknown ID
    /// opens nothing.
    /// </summary>
    void OpenItemInfo(string strResID)
    {
        int ResID = 0;
        if (!int.TryParse(strResID, out ResID))
			return;

        ResCreature Res = ResouceManager.instance.GetRes(ResID);

        if(Res != null)
        {
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(Res);
        }
        else
        {
            ItemRes takeItem = ResouceManager.instance.GetResItem(ResID);
            if (null != takeItem)
            {
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add(takeItem);
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null);
            }
        }
    }

    /// <summary>
    /// Clicking the player's own name does nothing.
    /// </summary>
    void OpenVisitUser(string UID, string userName)
    {
        if (string.Compare(userName, Singleton<AccountInfo>.instance.Account.NickName) == 0)
            return;

        if (VisitUI != null)
            VisitUI.ActiveFriendVisitUI(UID, userName, null);
    }

    /// <summary>
    /// On confirm, the chat is closed and the guild info request starts with the stored guild ID. A
    /// successful user-info callback then pushes the visit screen.
    /// </summary>
    void CallbackVisitGuild(bool bResult)
    {
        if(bResult)
        {
            OnClick_Close();
            

            WebProtocol_GuildGetInfo WebPro = (WebProtocol_GuildGetInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGetInfo));

            if (WebPro != null)
            {

                if (gInfo == null)
                    gInfo = new GuildInfo();
                gInfo.UID = VisitGuildSeq;
                WebPro.gInfo = gInfo;
                // Two callbacks are passed: AckGuildGetInfo has an empty body, and
                // AckGuildGetUserInfo continues the flow.
                WebPro.Request(AckGuildGetInfo, AckGuildGetUserInfo);
            }
        }
    }
    
    void AckGuildGetInfo(int iErrorCode)
    {

    }
    /// <summary>
    /// A non-zero error code ends the flow and no screen is pushed.
    /// </summary>
    void AckGuildGetUserInfo(int iErrorCode)
    {
        if(iErrorCode == 0)
        {
            MainCtrl.screenChanger.PushUItack(SetActiveGuildVisit, ScreenChanger.ECurrentUIState.FriendVisitGuild, 0.2f, 0.05f);
        }
    }

    /// <summary>
    /// Screen stack callback. True opens the guild info in visitor mode with the fetched gInfo and
    /// retitles the top bar; false clears gInfo, so the next visit creates a new one, and closes
    /// the guild window.
    /// </summary>
    void SetActiveGuildVisit(bool b)
    {
        if(b)
        {
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow(gInfo);
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildVisiterState(true);
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildUserData();

            LbTopInfoTitle.text = Localization.Get("UIFriendVisitGuild");
        }
        else
        {
            gInfo = null;
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.CloseWindow();
        }
    }

    #endregion

    #region Send From Client Exsits

    public void SendChatMsg(string text)
    {
        Singleton<GameClient>.instance.SendChat(text);
    }

    /// <summary>
    /// Megaphone text goes through the word filter before it is sent; SendChatMsg sends its text as
    /// given.
    /// </summary>
    public void SendMegaPhone(string text)
    {
        text = Utility.Game.ReplaceFilterWord(text);
        Singleton<GameClient>.instance.SendMegaPhone(text);
    }

    /// <summary>
    /// Sends the player's own UID and nick with the event code; the server echo arrives through
    /// AckSystemNotifyMessageDelegate.
    /// </summary>
    public void SendSystemMsg(UITextListChat.EMsgSystem EventLoc, string ItemResID)
    {
        Singleton<GameClient>.instance.SendSystemNotify(
            Singleton<AccountInfo>.instance.Account.UID,
            Singleton<AccountInfo>.instance.Account.NickName,
            ItemResID, (int)EventLoc);
    }

    /// <summary>
    /// Puts the guild ID and guild name in the UID and name slots and the kill count, as text, in
    /// the item slot. Nothing is sent without a guild.
    /// </summary>
    public void SendGuildRaidBossKill(int Count)
    {
        if (Singleton<AccountInfo>.instance.Account.HasGuild())
            Singleton<GameClient>.instance.SendSystemNotify(
            Singleton<AccountInfo>.instance.Account.Guild_ID,
            Singleton<AccountInfo>.instance.Guild.Name,
            Count.ToString (), (int)UITextListChat.EMsgSystem.GuildTower);
    }

    /// <summary>
    /// When the player has a guild with a selected land, the land number as text goes in the item
    /// slot; otherwise the slot is empty. The shared Utility buffer is emptied both before and
    /// after use.
    /// </summary>
    public void SendWorldBossKill()
    {
        if (Singleton<AccountInfo>.instance.Guild != null && Singleton<AccountInfo>.instance.Account.HasGuild() && Singleton<AccountInfo>.instance.Guild.SelectedLastLandNumber != Utility.Game.DOMINION_MODE_LAND_NONE)
        {
            Utility.Game.stringBuilder.Length = 0;

            Utility.Game.stringBuilder.AppendFormat("{0}", Singleton<AccountInfo>.instance.Guild.SelectedLastLandNumber);

            Singleton<GameClient>.instance.SendSystemNotify(Singleton<AccountInfo>.instance.Account.Guild_ID,
            Singleton<AccountInfo>.instance.Account.NickName, Utility.Game.stringBuilder.ToString(), (int)UITextListChat.EMsgSystem.WorldBossKill);

            Utility.Game.stringBuilder.Length = 0;
        }
        else
        {
            Singleton<GameClient>.instance.SendSystemNotify(Singleton<AccountInfo>.instance.Account.Guild_ID,
            Singleton<AccountInfo>.instance.Account.NickName, string.Empty, (int)UITextListChat.EMsgSystem.WorldBossKill);
        }        
    }

    public void SendWhisperChat(string TargetNick, string Chat)
    {
        Singleton<GameClient>.instance.SendWhisperChat(TargetNick, Chat);
    }

    #endregion

    public void OnClickNoticeCancel()
    {
    }

    /// <summary>
    /// Hands the text to the separate top chat popup; nothing is added to this list or to
    /// SavedChats.
    /// </summary>
    public void PopupChatMessage(string msg)
    {
        Singleton_PrefabUI<PopupUI_ChatTop>.instance.InMessage(msg);
    }

    /// <summary>
    /// OpenUI is called with true here and with false for the language options.
    /// </summary>
    public void OnClickOption()
    {
        OptionUI.OpenUI(true);
    }

    public void OnClickLangOption()
    {
        OptionUI.OpenUI(false);
    }
}
