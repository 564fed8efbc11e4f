/*
 * Fills a fixed grid of guild-versus rows with each member's level, name, score and play count.
 * The data comes from the WebProtocol_GuildVSLobby instance that WebClientController already
 * holds, so nothing is requested here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_Contributiveness : Singleton_PrefabUI<PopupUI_Contributiveness>
{
	private Transform Grid;

	public override void Init()
	{
		Grid = transform.FindChild("Anchor_Center/Panel/Grid");
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		WebProtocol_GuildVSLobby protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildVSLobby)) as WebProtocol_GuildVSLobby;
		// If the protocol is missing, the loop does not run and the rows keep whatever text they
		// had.
		for (int i = 0; protocol != null && i < protocol.UserContriInfoList.Count; ++i)
		{
			WebProtocol_GuildVSLobby.UserContributionInfo info = protocol.UserContriInfoList[i];
			// Rows are named from 1 with two digits, so list entry 0 fills "Item01" and entry 9
			// fills "Item10".
			Transform item = Grid.FindChild(string.Format("Item{0:D2}", i + 1));
			item.FindChild("LB_Name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", info.UserLevel, info.UserName);
			item.FindChild("LB_Score").GetComponent<UILabel>().text = info.Score.ToString();
			item.FindChild("LB_Count").GetComponent<UILabel>().text = info.PlayedCount.ToString();
		}
	}

	public void OnClose()
	{
		CloseWindow(true);
	}
}
