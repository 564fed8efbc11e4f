/*
 * Extends the chat text list: formats chat, whisper, notice, megaphone and system messages from
 * localized templates, adds them to the list, and may show a popup for each one. InitChatList must
 * run before use; it caches the templates, derives line geometry from the label's font and
 * pre-builds 30 hidden clickable boxes. System and guild-boss lines also get boxes placed over a
 * name, taken from a free pool. These boxes shift down one line for each new message until they
 * near HeadPos, then return to the pool. Text the player types goes through Add, which trims and
 * filters it and sends it to the chat popup instead of showing it.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class UITextListChat : UITextList
{
	/// <summary>
	/// Values index MsgSystem, and Max sets its size. Only the entries filled in InitChatList hold
	/// a template.
	/// </summary>
	public enum EMsgSystem
	{
		None = 0,
		PlusItem,
		Store,
		Story,
		Infinite,
		BossDef,
		Raid,
		DailyCheck,
		GuildTowerBossKill,
		Antique = 9,
		Summon = 10,
		WorldBossKill = 11,
		EventDungeon = 12,
		GuildTower,
		Max,
	}
	/// <summary>
	/// Static, so it applies to every instance. While it is true, AddText shows popups only for
	/// lines flagged as same-guild notices.
	/// </summary>
	public static bool bIsRaiding = false;
	
	public bool bInitUI = false;
	GameObject ParentUI;
	int NameLength;
	int NoticeLength;

	string OtherUserMsg;
	string GuildOtherUserMsg;
	string MegaphoneMsg;
	string[] MsgSystem = new string[(int)EMsgSystem.Max];
	string MsgSystemPick;
	string MsgSystemGet;
	string MsgUserName;
	string MsgItemName;
	string MsgHeroName;

	/// <summary>
	/// Geometry set in InitChatList: ColHeightLoc is the base y for new boxes, ColWidthLoc is the x
	/// where a line starts, and HeadPos is the lower limit used when recycling boxes.
	/// </summary>
	float ColHeightLoc;
	float ColWidthLoc;
	float HeadPos;
	/// <summary>
	/// Holds the last measured name size. MakeCollider uses its height to place every box, and
	/// BoxColUpLine uses it as the step per line, so it must be set before either call.
	/// </summary>
	Vector2 NamePixelSize;
	Vector2 ItemPixelSize;

	UILabel SysUserName;
	UILabel SysItemName;
	Bounds ColBound;

	StringBuilder sb = new StringBuilder();

	bool bBattle;
	float LabelScale;
	/// <summary>
	/// BoxList holds placed boxes and DisBoxList holds free ones; a box moves from one list to the
	/// other as it is placed or released.
	/// </summary>
	List<ClickBox> BoxList = new List<ClickBox>();
	List<ClickBox> DisBoxList = new List<ClickBox>();
	/// <summary>
	/// A single delegate shared by every box button, targeting the chat popup's OnClickCollider.
	/// </summary>
	EventDelegate ED = new EventDelegate();

	/// <summary>
	/// Wraps one pooled collider prefab instance and caches its button, 2D box, background sprite
	/// and ID component.
	/// </summary>
	class ClickBox
	{
		public GameObject Parent;
		public UIButton button;
		public BoxCollider2D box;
		public UISprite SpBG;
		public ChatColliderID colID;
		public ClickBox(GameObject go)
		{
			Parent = go;
			button = go.GetComponent<UIButton>();
			box = go.GetComponent<BoxCollider2D>();
			colID = go.GetComponent<ChatColliderID>();
			SpBG = go.transform.FindChild("BG").GetComponent<UISprite>();
		}
	}

	void Start()
	{
	}
	
	public void InitChatList(bool bInBattle)
	{
		bBattle = bInBattle;
		sb.Length = 0;
		OtherUserMsg = Localization.Get("UIChatListOther");
		GuildOtherUserMsg = Localization.Get("UIChatListGuildOther");
		MegaphoneMsg = Localization.Get("UIChatListMegaphone");
		MsgSystem[(int)EMsgSystem.PlusItem] = Localization.Get("MsgSystemPlusItem");
		MsgSystem[(int)EMsgSystem.Store] = Localization.Get("MsgSystemStore");
		MsgSystem[(int)EMsgSystem.Story] = Localization.Get("MsgSystemStory");
		MsgSystem[(int)EMsgSystem.Infinite] = Localization.Get("MsgSystemInfinite");
		MsgSystem[(int)EMsgSystem.BossDef] = Localization.Get("MsgSystemBossDef");
		MsgSystem[(int)EMsgSystem.Raid] = Localization.Get("MsgSystemRaid");
		MsgSystem[(int)EMsgSystem.DailyCheck] = Localization.Get("MsgSystemDaily");
		MsgSystem[(int)EMsgSystem.Antique] = Localization.Get("MsgSystemAntique");
		MsgSystem[(int)EMsgSystem.Summon] = Localization.Get("MsgSystemSummon");
		MsgSystem[(int)EMsgSystem.EventDungeon] = Localization.Get("MsgSystemEventDungeon");
		
		MsgSystemPick = Localization.Get("MsgSystemPick");
		MsgUserName = Localization.Get("MsgSystemUserName");
		MsgItemName = Localization.Get("MsgSystemItemName");
		MsgHeroName = Localization.Get("MsgSystemHeroName");

		// LabelScale converts NGUI printed sizes into local units. Example: charSize 20 at scale 1
		// gives fontHeight 20. With the label at y 0, ColHeightLoc is 13, and with 50 lines of
		// history HeadPos is 13 - 1000 + 5 = -982.
		LabelScale = textLabel.transform.localScale.y;
		float fontHeight = Mathf.CeilToInt(textLabel.font.bmFont.charSize * textLabel.transform.localScale.y);
		ColHeightLoc = textLabel.transform.localPosition.y + (fontHeight / 2.0f) + 3;
		ColWidthLoc = textLabel.transform.localPosition.x;
		HeadPos = ColHeightLoc - (fontHeight * paragraphHistory) + 5;
		ED.Set(Singleton_PrefabUI<PopupUI_Chat>.instance, "OnClickCollider");
		
		// Both lists are emptied, so a repeat call starts from a fresh pool of 30.
		BoxList.Clear();
		DisBoxList.Clear();
		InitCollider(30);

		bInitUI = true;
    }

	void InitCollider(int Count)
	{
		for(int i=0; i<Count; i++)
		{
			GameObject ColliderObj = Instantiate(Resources.Load("Prefabs/UI/ChatCollider"), Vector3.zero, Quaternion.identity) as GameObject;
			ColliderObj.transform.parent = this.transform;
			ColliderObj.transform.localPosition = Vector3.zero;
			ColliderObj.transform.localScale = Vector3.one;

			ClickBox CBo = new ClickBox(ColliderObj);
			CBo.button.onClick.Add(ED);
			ColliderObj.SetActive(false);
			DisBoxList.Add(CBo);
		}
	}

	/// <summary>
	/// Handles text the player types. It is cleaned up and sent to the chat popup rather than added
	/// to this list.
	/// </summary>
	public override void Add(string text)
	{
		sb.Length = 0;
		// Text over 130 characters keeps its first 129; line breaks then become spaces, and the
		// word filter runs on the result.
		if (text.Length > 130)
		{ sb.Append(text.Substring(0, 129)); }
		else
		{ sb.Append(text); }
		sb = sb.Replace("\r", " ");
		sb = sb.Replace("\n", " ");
		sb = sb.Replace('\r', ' ');
		text = Utility.Game.ReplaceFilterWord(sb.ToString());
		sb.Length = 0;
		Singleton_PrefabUI<PopupUI_Chat>.instance.SendChatMsg(text);
	}

	public void AddNotice(string text, bool bNotPopup=false)
	{
		sb.Length = 0;
		sb.Append(Localization.Get("UIChatListNotice"));
		sb.Append(text);
		AddText(sb.ToString(), bNotPopup);
		sb.Length = 0;
	}

	public void AddGuildRaidBossKill(string InGuildName, string InGuildSeq, string Count, bool bNotPopup = false)
	{
		// Uses a local builder, leaving the shared sb field untouched.
		StringBuilder sb = new StringBuilder();

		// Loads this label's settings into NGUIText, so CalculatePrintedSize measures with this
		// label's font.
		textLabel.UpdateNGUIText();

		string Msg = string.Format(Localization.Get("GuildRaidBossKill"), InGuildName, Count);
		sb.Append(Msg);

		// The whole message is measured, so the clickable box covers the full line starting at the
		// line's left edge.
		NamePixelSize = NGUIText.CalculatePrintedSize(Msg);
		NamePixelSize *= LabelScale;
		// Counts as the same guild only when both names are non-empty and CompareTo reports them
		// equal.
		bool bIsSameGuild = false;
		if (!string.IsNullOrEmpty(InGuildName) && 
			!string.IsNullOrEmpty(Singleton<AccountInfo>.instance.Guild.Name) && 
			InGuildName.CompareTo(Singleton<AccountInfo>.instance.Guild.Name) == 0)
		{
			bIsSameGuild = true;
		}

		// Adding the line first lets BoxColUpLine shift older boxes before the new box is placed
		// on the newest line.
		AddText(sb.ToString(), bNotPopup, bIsSameGuild);
		sb.Length = 0;

		MakeCollider(0, NamePixelSize, InGuildSeq, InGuildName, (int)EColliderType.GuildTowerBossKill);
	}

	public void AddWorldBossKill(string InUserName, string InLandNumber, bool bNotPopup = false)
	{
		Utility.Game.stringBuilder.Length = 0;
		// With no land number the plain template is used; otherwise the land number fills {0} and
		// the user name fills {1}. Both paths are flagged as same-guild, so they can pop up while
		// raiding.
		if (string.IsNullOrEmpty(InLandNumber))
		{
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("WorldBossKill"), InUserName);
			AddText(Utility.Game.stringBuilder.ToString(), bNotPopup, true);
		}
		else
		{
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("WorldBossKillByLand"), InLandNumber, InUserName);
			AddText(Utility.Game.stringBuilder.ToString(), bNotPopup, true);
		}
		Utility.Game.stringBuilder.Length = 0;
	}

	public void AddSystem(string InUserName, string InUserSeq, int EventLoc, string InItemRes, bool bNotPopup=false)
	{
		sb.Length = 0;
		// An EventLoc at or above Max is ignored. The item code must also parse as an int and
		// match a creature or item resource, or nothing is added.
		if ((int)EMsgSystem.Max <= EventLoc)
		{
			return;
		}

		textLabel.UpdateNGUIText();

		int ItemCode = 0;
		if (!int.TryParse(InItemRes, out ItemCode))
		{
			return;
		}

		string ItemName = string.Empty;
		int ItemGrade = 0;
		// Creature resources are checked first, so a code found there uses the hero name, hero
		// grade and hero template.
		ResCreature resHero = ResouceManager.instance.GetRes(ItemCode);
		if (resHero != null)
		{
			ItemName = resHero.GetHeroName();
			ItemGrade = resHero.Grade;
		}
		else
		{
			ItemRes resItem = ResouceManager.instance.GetResItem(ItemCode);
			if (resItem == null)
			{
				return;
			}
			ItemName = resItem.ItemName;
			ItemGrade = (int)resItem.ItemGrade;
		}

		string Msg = string.Format(MsgUserName, InUserName);
		sb.Append(Msg);

		// Three measurements drive the boxes: the name part alone, the name plus the event text
		// (which gives the item box's x offset), and the item part alone (which gives its width).
		NamePixelSize = NGUIText.CalculatePrintedSize(Msg);
		NamePixelSize *= LabelScale;
		

		Vector2 MsgPixelSize;
		
		sb.Append(MsgSystem[EventLoc]);
		MsgPixelSize = NGUIText.CalculatePrintedSize(sb.ToString());
		MsgPixelSize *= LabelScale;

		// Example: grade 5 and name "Sword" give "★5 Sword" inside the hero or item template.
		string ItemGradeName = string.Format("★{0} {1}", ItemGrade, ItemName);

		if (resHero != null)
		{
			Msg = string.Format(MsgHeroName, ItemGradeName);
		}
		else
		{
			Msg = string.Format(MsgItemName, ItemGradeName);
		}
		sb.Append(Msg);

		ItemPixelSize = NGUIText.CalculatePrintedSize(Msg);
		ItemPixelSize *= LabelScale;
		
		sb.Append(MsgSystemPick);
		AddText(sb.ToString(), bNotPopup);
		sb.Length = 0;

		//시스템 메세지 콜라이더
		MakeCollider(0, NamePixelSize, InUserSeq, InUserName, (int)EColliderType.SysUserName);
		// The item box starts MsgPixelSize.x to the right of the line start, just after the name
		// and event text. Both boxes share the line's y.
		MakeCollider(MsgPixelSize.x, ItemPixelSize, InItemRes, InUserName, (int)EColliderType.SysItemName);
    }

	public void AddOtherGuildUser(string UserName, int Grade, string text, bool bNotPopup = false)
	{
		// Grades of 4 and up skip three entries of ChampionsGrade, and the index is clamped to the
		// last entry; for example, grade 4 reads index 7. The same mapping appears in each chat
		// method below.
		if (4 <= Grade)
		{
			Grade += 3;
		}
		sb.Length = 0;
		sb.AppendFormat(GuildOtherUserMsg,Utility.Game.ChampionsGrade[Mathf.Min(Utility.Game.ChampionsGrade.Length-1, Grade)], UserName);
		sb.Append(text);
		AddText(sb.ToString(), bNotPopup);
		sb.Length = 0;
	}

	public void AddOtherUser(string UserName, int Grade, string text, bool bNotPopup = false)
	{
		if (4 <= Grade)
		{
			Grade += 3;
		}
		sb.Length = 0;
		sb.AppendFormat(OtherUserMsg, Utility.Game.ChampionsGrade[Mathf.Min(Utility.Game.ChampionsGrade.Length - 1, Grade)], UserName);
		sb.Append(text);
		AddText(sb.ToString(), bNotPopup);
		sb.Length = 0;
	}

	public void AddMyChat(string text, bool bNotPopup = false)
	{
		int Grade = Singleton<AccountInfo>.instance.Account.ArenaRankGrade;
		if (4 <= Grade)
		{
			Grade += 3;
		}
		sb.Length = 0;
		sb.AppendFormat(Localization.Get("UIChatListOwner"), Utility.Game.ChampionsGrade[Mathf.Min(Utility.Game.ChampionsGrade.Length-1 ,Grade)], Singleton<AccountInfo>.instance.Account.NickName);
		sb.Append(text);
		AddText(sb.ToString(), bNotPopup);
		sb.Length = 0;
	}

	public void AddMyGuildChat(string text, bool bNotPopup = false)
	{
		int Grade = Singleton<AccountInfo>.instance.Account.ArenaRankGrade;
		if (4 <= Grade)
		{
			Grade += 3;
		}
		sb.Length = 0;
		sb.AppendFormat(Localization.Get("UIChatGuildOwner"), Utility.Game.ChampionsGrade[Mathf.Min(Utility.Game.ChampionsGrade.Length-1 ,Grade)], Singleton<AccountInfo>.instance.Account.NickName);
		sb.Append(text);
		AddText(sb.ToString(), bNotPopup);
		sb.Length = 0;
	}

	public void AddNoTargetWhisper(string TargetNick)
	{
		sb.Length = 0;
		sb.AppendFormat(Localization.Get("UIChatWhisperNone"), TargetNick);
		AddText(sb.ToString(), true);
		sb.Length = 0;
	}

	public void AddSendWhisperChat(string Target, int TargetGrade, string text, bool bNotPopup = false)
	{
		if (4 <= TargetGrade)
		{
			TargetGrade += 3;
		}
		sb.Length = 0;
		sb.AppendFormat(Localization.Get("UIChatWhisperSender"), Utility.Game.ChampionsGrade[Mathf.Min(Utility.Game.ChampionsGrade.Length-1, TargetGrade)], Target, text);
		AddText(sb.ToString(), bNotPopup);
		sb.Length = 0;
	}

	public void AddReceiveWhisperChat(string Sender, int SenderGrade, string text, bool bNotPopup = false)
	{
		if (4 <= SenderGrade)
		{
			SenderGrade += 3;
		}
		sb.Length = 0;
		sb.AppendFormat(Localization.Get("UIChatWhisperTarget"), Utility.Game.ChampionsGrade[Mathf.Min(Utility.Game.ChampionsGrade.Length-1, SenderGrade)], Sender, text);
		AddText(sb.ToString(), bNotPopup);
		sb.Length = 0;
	}

	public void AddMegaphoneChat(string UserName, int Grade, string text, bool bNotPopup = false)
	{
		if (4 <= Grade)
		{
			Grade += 3;
		}
		sb.Length = 0;
		sb.AppendFormat(MegaphoneMsg, Utility.Game.ChampionsGrade[Mathf.Min(Utility.Game.ChampionsGrade.Length-1, Grade)], UserName);
		sb.Append(text);
		text = sb.ToString();
		sb.Length = 0;

		// Megaphone lines are added and shift boxes like other lines, but their popup goes to the
		// top megaphone popup and is not limited while raiding.
		Add(text, true);
		BoxColUpLine();
		if(!bNotPopup)
			Singleton_PrefabUI<PopupUI_ChatTopMegaphone>.instance.InMessage(text);
	}

	/// <summary>
	/// Common path for shown lines: add the line to the list, shift boxes by one line, then pop up
	/// unless suppressed. While raiding, only same-guild notices pop up.
	/// </summary>
	void AddText(string text, bool bNotPopup, bool bSameGuildNotice = false)
	{
		Add(text, true);
		BoxColUpLine();
		if (!bIsRaiding)
		{
			if (!bNotPopup)
				Singleton_PrefabUI<PopupUI_Chat>.instance.PopupChatMessage(text);
		}
		else
		{
			if (!bNotPopup && bSameGuildNotice)
				Singleton_PrefabUI<PopupUI_Chat>.instance.PopupChatMessage(text);
		}
	}

	public void SetGuildChannel()
	{
		AddNotice(Localization.Get("UIChatMoveGuildChannel"));
	}

	public void FailedMoveChannel(int iResult)
	{
		sb.Length = 0;
		// Any result other than capacity-over gets the invalid-channel notice. Channel notices
		// never pop up.
		switch(iResult)
		{
		case (int)NetLoginErrorCode.FailChannelCapacityOver:	
			sb.AppendFormat(Localization.Get("UINoticeFullChannelMsg")); 
			break;
		case (int)NetLoginErrorCode.FailedWorldChannelIndex:	// not exist
			sb.AppendFormat(Localization.Get("UINoticeNotValidChannelMsg")); 
			break;
		default:
			sb.AppendFormat(Localization.Get("UINoticeNotValidChannelMsg")); 
			break;
		}
		
		AddNotice(sb.ToString(), true);
		sb.Length = 0;
	}

	public void SetChannel(int InCurChannel)
	{
		sb.Length = 0;
		sb.AppendFormat(Localization.Get("UINoticeDefaultMsg"), InCurChannel);
		AddNotice(sb.ToString(), true);
		sb.Length = 0;
	}

	public void SetMasterMessage(string msg)
	{
		AddNotice(msg, true);
	}

	void MakeCollider(float locX, Vector2 pixelSize, string id, string userName, int type)
	{
		// In battle no boxes are made, so lines added there are not clickable.
		if(bBattle) return;
		
		ClickBox CBo = null;
		// Takes the first inactive free box. If there is none, a new one is built, and it joins
		// the free pool once released.
		for (int i = 0; i < DisBoxList.Count; i++)
		{
			if (!DisBoxList[i].Parent.activeSelf)
			{
				CBo = DisBoxList[i];
				CBo.Parent.SetActive(true);
				DisBoxList.RemoveAt(i);
				break;
			}
		}

		if (CBo == null)
		{
			GameObject Parent;
			Parent = Instantiate(Resources.Load("Prefabs/UI/ChatCollider"), Vector3.zero, Quaternion.identity) as GameObject;
			Parent.transform.parent = this.transform;
			Parent.transform.localPosition = Vector3.zero;
			Parent.transform.localScale = Vector3.one;
			CBo = new ClickBox(Parent);
			CBo.button.onClick.Add(ED);
		}

		// Stops when the box's object has been destroyed.
		if(CBo.Parent == null)
		{
			return;
		}

		CBo.colID.ID = id;
		CBo.colID.type = type;
		CBo.colID.UserName = userName;
		// The box size is the measured text size. The background is equally wide and sits half the
		// height down, and the box is centred horizontally by adding half its width to x.
		CBo.box.size = new Vector3(pixelSize.x, pixelSize.y, 0);
		CBo.SpBG.width = (int)pixelSize.x;
		Vector3 BGPos = Vector3.zero;
		BGPos.y = -1 * pixelSize.y / 2.0f;
		CBo.SpBG.transform.localPosition = BGPos;
		// Example: ColWidthLoc -200, locX 0 and width 80 put the centre at x -160. The y is
		// ColHeightLoc minus the last name height.
		CBo.Parent.transform.localPosition = new Vector3(locX + ColWidthLoc + (CBo.box.size.x / 2f), ColHeightLoc - NamePixelSize.y, 0f);
		BoxList.Add(CBo);
	}

	/// <summary>
	/// Runs once per added line, before any new box is made. Each placed box either moves down by
	/// the name height or, once it is within one and a half name heights of HeadPos, is hidden and
	/// freed.
	/// </summary>
	void BoxColUpLine()
	{
		List<ClickBox> DeleteBoxList = new List<ClickBox>();
		foreach (ClickBox CBo in BoxList)
		{
			if (CBo == null)
			{
				DeleteBoxList.Add(CBo);
			}
			else
			{
				Transform BoxTran = CBo.Parent.transform;
				if (BoxTran.localPosition.y - (NamePixelSize.y * 1.5f) < HeadPos)
				{
					CBo.Parent.SetActive(false);
					DisBoxList.Add(CBo);
					DeleteBoxList.Add(CBo);
				}
				else
				{
					BoxTran.localPosition = new Vector3(BoxTran.localPosition.x, BoxTran.localPosition.y - NamePixelSize.y, 0);
				}
			}
		}

		foreach (ClickBox CBo in DeleteBoxList)
		{
			BoxList.Remove(CBo);
		}

		DeleteBoxList.Clear();
	}

	/// <summary>
	/// Hides every placed box and returns it to the free pool before clearing the text list itself.
	/// </summary>
	public void ClearChat()
	{
		List<ClickBox> DeleteBoxList = new List<ClickBox>();
		foreach (ClickBox CBo in BoxList)
		{
			if (CBo == null)
			{
				DeleteBoxList.Add(CBo);
			}
			else
			{
				CBo.Parent.SetActive(false);
				DisBoxList.Add(CBo);
				DeleteBoxList.Add(CBo);
			}
		}

		foreach (ClickBox CBo in DeleteBoxList)
		{
			BoxList.Remove(CBo);
		}

		DeleteBoxList.Clear();
		Clear();
	}
}
