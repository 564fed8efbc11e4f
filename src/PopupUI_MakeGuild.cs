/*
 * Popup for both creating a guild and editing an existing guild. Create mode checks the name and
 * the gold amount, then sends name, mark and notice. Manage mode sends the notice only when it
 * changed, and copies it into AccountInfo after a zero error code. A successful create closes the
 * popup and opens the lobby's guild info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_MakeGuild : Singleton_PrefabUI<PopupUI_MakeGuild>
{
	public enum EUIType
	{
		MakeGuild,
		GuildManage,
	}

	private EUIType UIType;
	private UIInput InName;
	private UIInput InNotice;
	private UILabel LbTitle;
	/// <summary>
	/// This is the mark sent on create when no guild mark replaced it.
	/// </summary>
	private string MarkIcon = "GuildMark01";

	public override void Init()
	{
		LbTitle = transform.FindChild("Anchor_Center/Panel/LB_Title").GetComponent<UILabel>();
		InName = transform.FindChild("Anchor_Center/Panel/IN_GuildName").GetComponent<UIInput>();
		InNotice = transform.FindChild("Anchor_Center/Panel/IN_GuildNotice").GetComponent<UIInput>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void OpenWindow(EUIType InType, GuildInfo InGuild, ResultDelegate result)
	{
		base.OpenWindow(result);
		UIType = InType;
		LbTitle.text = Localization.Get(InType == EUIType.MakeGuild ? "MakeGuild" : "GuildManage");
		// A null guild clears both inputs, which is the create case.
		InName.value = InGuild != null ? InGuild.Name : string.Empty;
		InNotice.value = InGuild != null ? InGuild.Notice : string.Empty;
		// With no guild or an empty mark, MarkIcon keeps its value from an earlier opening.
		if (InGuild != null && !string.IsNullOrEmpty(InGuild.MarkIcon))
			MarkIcon = InGuild.MarkIcon;
	}

	// 길드 관리: 바뀐 공지를 보낸다. 길드 만들기: 이름, 마크, 공지로 길드를 만든다.
	public void SaveGuildInfo()
	{
		if (UIType == EUIType.GuildManage)
		{
			// An unchanged notice sends nothing.
			if (InNotice.value == Singleton<AccountInfo>.instance.Guild.Notice)
				return;
			WebProtocol_GuildMessageSend message = (WebProtocol_GuildMessageSend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildMessageSend));
			if (message == null)
				return;
			message.Message = InNotice.value;
			// No failure callback is given, so on error the local notice stays as it was.
			message.Request(AckGuildNotice, null);
			return;
		}
		WebProtocol_GuildCreate protocol = (WebProtocol_GuildCreate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildCreate));
		if (protocol == null)
			return;
		protocol.guildName = InName.value;
		protocol.guildMark = MarkIcon;
		protocol.guildNotice = InNotice.value;
		protocol.Request(AckGuildCreate, null);
	}

	void AckGuildNotice(int iErrorCode)
	{
		if (iErrorCode == 0)
			Singleton<AccountInfo>.instance.Guild.Notice = ((WebProtocol_GuildMessageSend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildMessageSend))).Message;
	}

	void AckGuildCreate(int iErrorCode)
	{
		if (iErrorCode != 0)
			return;
		// The popup closes before the guild info view opens, and only on success; on error it
		// stays open.
		CloseWindow(true);
		GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>().guild.OnClickMyGuildInfo();
	}

	public void OnClickConfirm()
	{
		// In manage mode Confirm only closes with a true result and does not call SaveGuildInfo
		// itself.
		if (UIType == EUIType.GuildManage)
		{
			CloseWindow(true);
			return;
		}
		if (string.IsNullOrEmpty(InName.value))
			return;
		// Gold is stored as a string and parsed here; for example, 49999 shows the not-enough-gold
		// box and nothing is sent.
		if (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) < 50000)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughGold"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		SaveGuildInfo();
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
