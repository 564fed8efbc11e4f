/*
 * Drives the chat settings panel. InitUI caches the checkbox sprites of eight chat channels,
 * builds one toggle row per language from a prefab, and then loads both sets of settings. Each
 * channel and language is stored as a PlayerPrefs integer, 1 for on and 0 for off, and is created
 * as 1 when missing. Every click handler writes its key and then rebuilds the whole state from
 * PlayerPrefs, refreshing the checkboxes, the optionFlag bit mask and GameClient.LangOptionFlag.
 * InitUI must run before OpenUI or any handler, since they use the grids and sprites it finds.
 */
using UnityEngine;

public class UIChatOption : MonoBehaviour 
{
	/// <summary>
	/// Each value is a distinct bit so the channels can be combined in one mask; UpdateChatOption
	/// ORs in the bit of each channel whose preference is 1.
	/// </summary>
	public enum EChatOption
	{
		None     = 0,
		Normal   = 1,
		Guild    = 2,
		Shop     = 4,
		Combine  = 8,
		Infinite = 16,
		Whisper  = 32,
        Megaphone= 64,
        Summon   = 128,
	};
	
	private UIScrollView Scroll_Center		= null;
	
	/// <summary>
	/// Set by OpenUI: true shows the channel grid and false shows the language grid.
	/// </summary>
	private bool bOpenOption;
	
	// options.
	private UIGrid ChatOptionGrid			= null;
	
	/// <summary>
	/// Starts with every channel bit set, but UpdateChatOption clears it and rebuilds it from
	/// PlayerPrefs, so this value holds only until InitUI runs.
	/// </summary>
	public EChatOption optionFlag			= EChatOption.Normal | EChatOption.Guild | EChatOption.Shop | EChatOption.Combine
											| EChatOption.Infinite | EChatOption.Whisper | EChatOption.Megaphone | EChatOption.Summon;
	
	private UIGrid LangOptionGrid			= null;
	
	private UISprite NormalOn;
	private UISprite NormalOff;
	
	private UISprite GuildOn;
	private UISprite GuildOff;
	
	private UISprite ShopOn;
	private UISprite ShopOff;
	
	private UISprite CombineOn;
	private UISprite CombineOff;
	
	private UISprite InfiniteOn;
	private UISprite InfiniteOff;
	
	private UISprite WhisperOn;
	private UISprite WhisperOff;

    private UISprite MegaPhoneOn;
    private UISprite MegaPhoneOff;

    private UISprite SummonOn;
    private UISprite SummonOff;
    
    /// <summary>
    /// Indexed by language number 0 to 4. Slots 2 and 4 are never filled and UpdateLanguage skips
    /// the same indices, so both loops must keep the same skip list.
    /// </summary>
    private UISprite[] LangSpriteOn;
    private UISprite[] LangSpriteOff;
	
	public void InitUI() 
	{
		// init options.
		Scroll_Center = transform.FindChild("Center").GetComponent<UIScrollView>();
		ChatOptionGrid = Scroll_Center.transform.FindChild("Options").GetComponent<UIGrid>();
		
		Transform t = null;
		
		t = ChatOptionGrid.transform;
		
		// Normal State
		NormalOn  = t.FindChild("NormalChat/Button_TurnOn/Background").GetComponent<UISprite>();
		NormalOff = t.FindChild("NormalChat/Button_TurnOff/Background").GetComponent<UISprite>();
		
		// Guild State
		GuildOn  = t.FindChild("GuildChat/Button_TurnOn/Background").GetComponent<UISprite>();
		GuildOff = t.FindChild("GuildChat/Button_TurnOff/Background").GetComponent<UISprite>();
		
		// Trade Shop Announce
		ShopOn  = t.FindChild("ShopNotice/Button_TurnOn/Background").GetComponent<UISprite>();
		ShopOff = t.FindChild("ShopNotice/Button_TurnOff/Background").GetComponent<UISprite>();
        
        // Trade Combine Announce
        CombineOn  = t.FindChild("CombineNotice/Button_TurnOn/Background").GetComponent<UISprite>();
        CombineOff = t.FindChild("CombineNotice/Button_TurnOff/Background").GetComponent<UISprite>();
        
		// Infinite Announce
		InfiniteOn  = t.FindChild("InfiniteNotice/Button_TurnOn/Background").GetComponent<UISprite>();
		InfiniteOff = t.FindChild("InfiniteNotice/Button_TurnOff/Background").GetComponent<UISprite>();
		
		// Whisper State
		WhisperOn  = t.FindChild("Whisper/Button_TurnOn/Background").GetComponent<UISprite>();
		WhisperOff = t.FindChild("Whisper/Button_TurnOff/Background").GetComponent<UISprite>();

        // megaphone state
        MegaPhoneOn = t.FindChild("MegaPhone/Button_TurnOn/Background").GetComponent<UISprite>();
        MegaPhoneOff = t.FindChild("MegaPhone/Button_TurnOff/Background").GetComponent<UISprite>();

        // Looked up by full path from this object; Center/Options is the same grid already held in
        // t.
        SummonOn = transform.FindChild("Center/Options/Summon/Button_TurnOn/Background").GetComponent<UISprite>();
        SummonOff = transform.FindChild("Center/Options/Summon/Button_TurnOff/Background").GetComponent<UISprite>();
        
        // init language
        LangOptionGrid = Scroll_Center.transform.FindChild("Langs").GetComponent<UIGrid>();
        
        t = LangOptionGrid.transform;
        LangSpriteOn  = new UISprite[5];
        LangSpriteOff = new UISprite[5];
        
        // Builds a row for languages 0, 1 and 3 only; indices 2 and 4 are skipped, so their sprite
        // slots stay null.
        for(int i = 0; i < 5; i++)
        {
            if(i==4||i==2)
                continue;
            
            // The builder is a shared static, so it is cleared before use and again after the
            // loop. For i = 3 it yields "Language03", used both as the row name and as the
            // localization key of its label.
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("Language{0:D2}", i);
                
            GameObject go       = Instantiate(Resources.Load("Prefabs/UI/UIConfigItem"), Vector3.zero, Quaternion.identity) as GameObject;
            go.name = Utility.Game.stringBuilder.ToString();
			// Setting the parent keeps the world transform, which can change the local scale; the
			// scale is reset to one just after.
			go.transform.parent = LangOptionGrid.transform;
			// The tab index lets the language click handlers recover which language a row belongs
			// to.
			UIButtonTabIndex tabindex = go.AddComponent<UIButtonTabIndex>();
			tabindex.TabIndex = i;
            Transform item_tr   = go.transform;
			item_tr.localScale = Vector3.one;
            
            // on
            UIButtonMessage btnMsg = go.transform.FindChild("Button_TurnOn").GetComponent<UIButtonMessage>();
            btnMsg.functionName = "OnClickLang_On";
            // Both buttons of a row send to this object, so their clicks arrive at OnClickLang_On
            // and OnClickLang_Off below.
            btnMsg.target = base.gameObject;
            LangSpriteOn[i] = btnMsg.transform.FindChild("Background").GetComponent<UISprite>();
            
            // off
            btnMsg = go.transform.FindChild("Button_TurnOff").GetComponent<UIButtonMessage>();
            btnMsg.functionName = "OnClickLang_Off";
            btnMsg.target = base.gameObject;
            LangSpriteOff[i] = btnMsg.transform.FindChild("Background").GetComponent<UISprite>();
            
            // label
            go.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.Get(Utility.Game.stringBuilder.ToString());
        }
        
        Utility.Game.stringBuilder.Length = 0;
        
        // Asks the grid to lay out the rows just added.
        LangOptionGrid.repositionNow = true;
        
		// The loads run last because they write into the sprites cached above.
		UpdateChatOption();
        UpdateLanguage();
	}
	
	/// <summary>
	/// Shows the panel with exactly one grid active: the channel options when bInOpenOption is
	/// true, the languages otherwise. The scroll view's drag amount is reset to 0,0 so the list
	/// starts at its beginning.
	/// </summary>
	public void OpenUI(bool bInOpenOption)
	{
		bOpenOption = bInOpenOption;
		
		ChatOptionGrid.gameObject.SetActive(bOpenOption);
		LangOptionGrid.gameObject.SetActive(!bOpenOption);
		
		Scroll_Center.SetDragAmount(0, 0, false);
		
		this.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Rebuilds optionFlag from scratch on every call. Missing keys are first created as 1 (on);
	/// then each channel's checkbox is drawn and its bit is added.
	/// </summary>
	private void UpdateChatOption()
	{
		optionFlag = EChatOption.None;
		
		if(PlayerPrefs.HasKey("ChatNormal") == false)
			PlayerPrefs.SetInt("ChatNormal", 1);
		if(PlayerPrefs.HasKey("ChatGuild") == false)
			PlayerPrefs.SetInt("ChatGuild", 1);
		if(PlayerPrefs.HasKey("ChatShop") == false)
			PlayerPrefs.SetInt("ChatShop", 1);
        if(PlayerPrefs.HasKey("ChatCombine") == false)
            PlayerPrefs.SetInt("ChatCombine", 1);
		if(PlayerPrefs.HasKey("ChatInfinite") == false)
			PlayerPrefs.SetInt("ChatInfinite", 1);
		if(PlayerPrefs.HasKey("ChatWhisper") == false)
			PlayerPrefs.SetInt("ChatWhisper", 1);
        if (PlayerPrefs.HasKey("ChatMegaPhone") == false)
            PlayerPrefs.SetInt("ChatMegaPhone", 1);
        if (PlayerPrefs.HasKey("ChatSummon") == false)
            PlayerPrefs.SetInt("ChatSummon", 1);
		
		int value = PlayerPrefs.GetInt("ChatNormal");
		SetCheckBox(NormalOn, NormalOff, value == 1);
		// Multiplying the bit by the stored value adds it only for 1. For example, ChatGuild = 1
		// gives 2 * 1 = 2, so Guild is set, while 0 gives 0 and changes nothing.
		optionFlag |= (EChatOption)((int)EChatOption.Normal * value);
		
		value = PlayerPrefs.GetInt("ChatGuild");
		SetCheckBox(GuildOn, GuildOff, value == 1);
		optionFlag |= (EChatOption)((int)EChatOption.Guild * value);
		
		value = PlayerPrefs.GetInt("ChatShop");
		SetCheckBox(ShopOn, ShopOff, value == 1);
		optionFlag |= (EChatOption)((int)EChatOption.Shop * value);

        value = PlayerPrefs.GetInt("ChatCombine");
        SetCheckBox(CombineOn, CombineOff, value == 1);
        optionFlag |= (EChatOption)((int)EChatOption.Combine * value);
		
		value = PlayerPrefs.GetInt("ChatInfinite");
		SetCheckBox(InfiniteOn, InfiniteOff, value == 1);
		optionFlag |= (EChatOption)((int)EChatOption.Infinite * value);
		
		value = PlayerPrefs.GetInt("ChatWhisper");
		SetCheckBox(WhisperOn, WhisperOff, value == 1);
		optionFlag |= (EChatOption)((int)EChatOption.Whisper * value);

        value = PlayerPrefs.GetInt("ChatMegaPhone");
        SetCheckBox(MegaPhoneOn, MegaPhoneOff, value == 1);
        optionFlag |= (EChatOption)((int)EChatOption.Megaphone * value);

        value = PlayerPrefs.GetInt("ChatSummon");
        SetCheckBox(SummonOn, SummonOff, value == 1);
        optionFlag |= (EChatOption)((int)EChatOption.Summon * value);
	}
	
	/// <summary>
	/// Puts the check sprite on one button and the empty panel on the other, so exactly one of the
	/// pair appears selected.
	/// </summary>
	private void SetCheckBox(UISprite TurnOn, UISprite TurnOff, bool b)
	{
		if(b)
		{
			TurnOn.spriteName  = "check";
			TurnOff.spriteName = "checkpanel";
		}
		else
		{
			TurnOn.spriteName  = "checkpanel";
			TurnOff.spriteName = "check";
		}
	}
	
	/// <summary>
	/// Only hides the panel; every setting is already saved when it is clicked.
	/// </summary>
	public void OnCloseOption()
	{
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Each channel handler stores 1 or 0 under its key and then reloads all channels, so the
	/// checkboxes and optionFlag match PlayerPrefs.
	/// </summary>
	public void OnClickNormal_On()
	{
		PlayerPrefs.SetInt("ChatNormal", 1);
		UpdateChatOption();
	}	
	public void OnClickNormal_Off()
	{
		PlayerPrefs.SetInt("ChatNormal", 0);
		UpdateChatOption();
	}
	
	public void OnClickGuild_On()
	{
		PlayerPrefs.SetInt("ChatGuild", 1);
		UpdateChatOption();
	}	
	public void OnClickGuild_Off()
	{
		PlayerPrefs.SetInt("ChatGuild", 0);
		UpdateChatOption();
	}
	
	public void OnClickShop_On()
	{
		PlayerPrefs.SetInt("ChatShop", 1);
		UpdateChatOption();
	}	
	public void OnClickShop_Off()
	{
		PlayerPrefs.SetInt("ChatShop", 0);
		UpdateChatOption();
	}

	public void OnClickCombine_On()
	{
        PlayerPrefs.SetInt("ChatCombine", 1);
		UpdateChatOption();
	}	
	public void OnClickCombine_Off()
	{
        PlayerPrefs.SetInt("ChatCombine", 0);
		UpdateChatOption();
	}
	
	public void OnClickInfinite_On()
	{
		PlayerPrefs.SetInt("ChatInfinite", 1);
		UpdateChatOption();
	}	
	public void OnClickInfinite_Off()
	{
		PlayerPrefs.SetInt("ChatInfinite", 0);
		UpdateChatOption();
	}

	public void OnClickWhisper_On()
	{
		PlayerPrefs.SetInt("ChatWhisper", 1);
		UpdateChatOption();
	}	
	public void OnClickWhisper_Off()
	{
		PlayerPrefs.SetInt("ChatWhisper", 0);
		UpdateChatOption();
	}
    public void OnClickMegaPhone_On()
    {
        PlayerPrefs.SetInt("ChatMegaPhone", 1);
        UpdateChatOption();
    }
    public void OnClickMegaPhone_Off()
    {
        PlayerPrefs.SetInt("ChatMegaPhone", 0);
        UpdateChatOption();
    }
	public void OnClickSummon_On()
    {
        PlayerPrefs.SetInt("ChatSummon", 1);
        UpdateChatOption();
    }
    public void OnClickSummon_Off()
    {
        PlayerPrefs.SetInt("ChatSummon", 0);
        UpdateChatOption();
    }
    
    public void OnClickLang_On(GameObject go)
    {
        // go is the clicked button, and its parent is the row that received a UIButtonTabIndex in
        // InitUI. For example, tab index 3 writes the key ChatLangConfig03.
        int tabIndex = go.transform.parent.GetComponent<UIButtonTabIndex>().TabIndex;
        PlayerPrefs.SetInt(string.Format("ChatLangConfig{0:D2}", tabIndex), 1);
        UpdateLanguage();
    }	
    public void OnClickLang_Off(GameObject go)
    {
        int tabIndex = go.transform.parent.GetComponent<UIButtonTabIndex>().TabIndex;
        PlayerPrefs.SetInt(string.Format("ChatLangConfig{0:D2}", tabIndex), 0);
        UpdateLanguage();
    }
	
    /// <summary>
    /// Rebuilds GameClient.LangOptionFlag from zero. Missing ChatLangConfig keys are created as 1,
    /// and langFlags[i] is ORed in for each enabled language. Indices 2 and 4 are skipped as in
    /// InitUI, because their sprite slots are null.
    /// </summary>
    private void UpdateLanguage()
    {
        GameClient.LangOptionFlag = 0;
        
        for(int i = 0; i < 5; i++)
        {
            if(i==4||i==2)
                continue;
            
            string key = string.Format("ChatLangConfig{0:D2}", i);
            
            if(PlayerPrefs.HasKey(key) == false)
                PlayerPrefs.SetInt(key, 1);
            
            // Only the exact stored value 1 counts as enabled.
            bool enabled = PlayerPrefs.GetInt(key) == 1;
            
            SetCheckBox(LangSpriteOn[i], LangSpriteOff[i], enabled);
            
            if(enabled)
            {
                GameClient.LangOptionFlag |= GameClient.langFlags[i];
            }
        }
    }
}
