/*
 * Shows one guild in a list with name, icon and member count. When the prefab has them, it also
 * shows a rank number, tower score and auto-join marker. Init caches the widgets, and the two
 * SetData overloads fill them, each hiding the visit button for the player's own guild. A visit
 * click goes to a subscribed listener with the row index. Without one, it requests the guild's
 * details from the server and opens the guild info popup from the two replies.
 */
using UnityEngine;

public class UIGuildInfoItem : MonoBehaviour
{
    string GuildUID;
	UILabel LbNumber;
	UILabel LbGuildName;
	UISprite SpGuildIcon;
	UILabel LbGuildCount;
	UILabel LbTowerScore;
	/// <summary>
	/// Stays null when the prefab has no Sp_AutoJoin child, and SetData then skips it.
	/// </summary>
	GameObject GmAutoJoinDisplay = null;
	/// <summary>
	/// Reused across requests as the object the GuildGetInfo protocol fills.
	/// </summary>
	GuildInfo gInfo = null;
	GameObject VisitButton;

	public delegate void deleNotifyVisit(int index);
	/// <summary>
	/// Static, so one subscriber serves every row; when it is set, it replaces the built-in server
	/// lookup.
	/// </summary>
	public static deleNotifyVisit NotifyVisit;

	public void Init()
	{
		Transform FindTr = null;
		
		FindTr = transform.FindChild("LB_Number");
		if(FindTr != null)
			LbNumber = FindTr.GetComponent<UILabel>();
		
		LbGuildName = transform.FindChild("LB_GuildName").GetComponent<UILabel>();
		SpGuildIcon = transform.FindChild("SP_GuildIcon").GetComponent<UISprite>();
		LbGuildCount = transform.FindChild("LB_GuildUserCount").GetComponent<UILabel>();
		VisitButton = transform.FindChild("BT_VisitGuild").gameObject;

        GuildUID = string.Empty;
		
		FindTr = transform.FindChild("LB_TowerPoint");
		if(FindTr != null)
		{
			LbTowerScore = FindTr.GetComponent<UILabel>();
		}
		
		FindTr = transform.FindChild("Sp_AutoJoin");
		if(FindTr != null)
		{
			GmAutoJoinDisplay = FindTr.gameObject;
		}
	}
	
	public void SetData(string UID, string GuildName, string IconName, int Count, int MaxCount)
	{
		GuildUID = UID;
		LbGuildName.text = GuildName;
		SpGuildIcon.spriteName = IconName;

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildInfoCount"), Count, MaxCount);
		LbGuildCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;

		// Compares against the player's guild ID so the player's own guild gets no visit button.
		if(Singleton<AccountInfo>.instance.Account.Guild_ID == GuildUID)
		{
			VisitButton.SetActive(false);
		}
		else
		{
			VisitButton.SetActive(true);
		}
	}
	
	/// <summary>
	/// Ranked variant that expects the prefab to have LB_Number; a Number of 3 shows as "3.".
	/// </summary>
	public void SetData(GameObject InParentUI, string UID, string GuildName, string IconName, long GtdPoint, int Count, int MaxCount, bool bIsAutoJoinFlag, int Number)
	{
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat("{0}.", Number);
		LbNumber.text = Utility.Game.stringBuilder.ToString();
		
		GuildUID = UID;
		LbGuildName.text = GuildName;
		SpGuildIcon.spriteName = IconName;

		if(LbTowerScore != null)
		{
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("Score"), GtdPoint);
			LbTowerScore.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GuildInfoCount"), Count, MaxCount);
		LbGuildCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		if(Singleton<AccountInfo>.instance.Account.Guild_ID == GuildUID)
		{
			VisitButton.SetActive(false);
		}
		else
		{
			VisitButton.SetActive(true);
		}
		
		if(GmAutoJoinDisplay != null)
			GmAutoJoinDisplay.SetActive(bIsAutoJoinFlag);
	}

	public void OnClickVisitButton()
	{
		if(NotifyVisit != null)
		{
			UIScrollListItem SLI = GetComponent<UIScrollListItem>();
			if(SLI != null)
			{
				NotifyVisit(SLI.ListItem.nIndex);
				return;
			}
		}

		// 주어진 UID를 가지고 해당 길드에 대한 정보를 조회
		if( string.IsNullOrEmpty(GuildUID) || GuildUID == "0" )
			return;

		WebProtocol_GuildGetInfo Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGetInfo)) as WebProtocol_GuildGetInfo;
		if( Protocol != null )
		{
			if( gInfo == null )
				gInfo = new GuildInfo();

			Protocol.gInfo = gInfo;
			gInfo.UID = GuildUID;
			// The first callback opens the popup with the guild data, and the second fills in its
			// members.
			Protocol.Request(AckGuildGetInfo, AckGuildGetUserInfo);
		}
	}

	void AckGuildGetInfo(int iErrorCode)
	{
		if( iErrorCode == (int)NetWorkErrorCode.OK )
		{
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow(gInfo, null);
		}
	}

	void AckGuildGetUserInfo(int iErrorCode)
	{
		if( iErrorCode == (int)NetWorkErrorCode.OK )
		{
			// Opens the popup if the first callback did not, then loads member data and closes the
			// lobby's guild tabs.
			if( ! Singleton_PrefabUI<PopupUI_GuildInfo>.instance.gameObject.activeSelf )
				Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow(gInfo, null);
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildUserData();

			// 현재 보고 있던 탭을 종료시킨다.
			MainLobbyController MLC = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>() as MainLobbyController;
			if( MLC != null )
				MLC.guild.OnCloseAllTab();
		}
	}
}
