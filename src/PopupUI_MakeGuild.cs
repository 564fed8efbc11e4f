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
		InName.value = InGuild != null ? InGuild.Name : string.Empty;
		InNotice.value = InGuild != null ? InGuild.Notice : string.Empty;
		if (InGuild != null && !string.IsNullOrEmpty(InGuild.MarkIcon))
			MarkIcon = InGuild.MarkIcon;
	}

	public void SaveGuildInfo()
	{
		if (UIType == EUIType.GuildManage)
		{
			Singleton<AccountInfo>.instance.Guild.Notice = InNotice.value;
			return;
		}
		WebProtocol_GuildCreate protocol = (WebProtocol_GuildCreate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildCreate));
		if (protocol == null)
			return;
		protocol.guildName = InName.value;
		protocol.guildMark = MarkIcon;
		protocol.guildNotice = InNotice.value;
		protocol.Request(null, null);
	}

	public void OnClickConfirm()
	{
		if (UIType == EUIType.MakeGuild && string.IsNullOrEmpty(InName.value))
			return;
		CloseWindow(true);
	}

	public void OnClose()
	{
		CloseWindow(false);
	}
}
