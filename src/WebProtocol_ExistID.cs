/*
 * Checks with the server whether a device ID is known, as part of login. Request gathers the
 * carrier code and locale through Android activity calls and posts them with the ID and auth type.
 * Ack turns the reply code into MacState. On success, Ack_ReqLogin points the static server
 * settings at the first listed server and passes the push hub details back to the Android
 * activity.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

//---------------------------------------------------------------------//
//	존재하는 서버 UUID 인지 확인
//---------------------------------------------------------------------//
public class WebProtocol_ExistID : WebProtocol
{
	public enum EMacCheckState
	{
		None = 0,
		ExistID,
		NoneID,
		FailedCoupon,
		UsedCoupon,
	}

	public EMacCheckState MacState;
	private string UniqueID;

	public string uniqueID
	{
		// This property is write-only; its value is sent as mac_addr.
		set { UniqueID = value; }
	}

	public bool bIsCreated;

	protected override void Reset()
	{
		base.Reset();
		// Cleared so a state from an earlier check is not read after a new one.
		MacState = EMacCheckState.None;
	}

	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			this.ErrorCode = WebProtocol.ErrorCode_CannotConnect;
			this.Failed(result);
			return WebProtocol.ErrorCode_CannotConnect;
		}

		this.ErrorCode = WebProtocol.GetResultToJsonData(result, out this.JsonData_Ack, true);
		switch (this.ErrorCode)
		{
			case 0x0:	MacState = EMacCheckState.ExistID;							break;
			// Non-zero outcomes still record a MacState but become ErrorCode_HandledException
			// below, so callers read MacState to tell a missing ID from coupon errors; for
			// example, -4 gives UsedCoupon.
			case -0x1:	MacState = EMacCheckState.NoneID;							break;
			case -0x5:
			case -0x3:	MacState = EMacCheckState.FailedCoupon;						break;
			case -0x4:	MacState = EMacCheckState.UsedCoupon;						break;
			default:	Failed(this.ErrorCode.ToString());							return this.ErrorCode;
		}
		
		if (this.ErrorCode != 0x0)
		{
			this.ErrorCode = WebProtocol.ErrorCode_HandledException;
		}

		return this.ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request(WebProtocol.OnAckDelegate InOnSucceed = null, WebProtocol.OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		string szMCC = string.Empty;
		string szLocale = string.Empty;
		string temp = string.Empty;

		AndroidJavaClass jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject Activityjo = jo.GetStatic<AndroidJavaObject>("currentActivity");
		{

			temp = Activityjo.Call<string>("GetUsimInfo");

			// The carrier code is the first three characters of the SIM info; empty info sends an
			// empty mcc.
			if (!string.IsNullOrEmpty(temp))
				szMCC = temp.Substring(0, 3);

			// A Facebook locale wins when Facebook is usable and reports one; otherwise the device
			// locale is requested from the activity.
			if (FacebookHandler.IsUsable && !string.IsNullOrEmpty(Singleton<FacebookHandler>.instance.Locale))
			{
				szLocale = Singleton<FacebookHandler>.instance.Locale;
			}
			else
			{
				szLocale = Activityjo.Call<string>("GetLocaleInfo");
			}

			List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
			list.Add(new WebProtocol.Parameter("mac_addr", UniqueID));
			list.Add(new WebProtocol.Parameter("mcc", szMCC));
			list.Add(new WebProtocol.Parameter("locale", szLocale));
			list.Add(new WebProtocol.Parameter("auth_type", ((int)AccountInfo.AuthType).ToString()));
			list.Add(new WebProtocol.Parameter("packet_type", 84.ToString()));

			base.StartCoroutine(base.httpPost(list, new WebProtocol.OnResultDelegate(this.Ack_ReqLogin)));
		}

		return true;
	}

	private void Ack_ReqLogin( bool bError, string result )
	{
		Ack(bError, result);
		if (this.ErrorCode != 0x0)
		{
			this.Succeed(result);
			return;
		}

		JSONNode server_list = this.JsonData_Ack["server_list"];
		// Only the first server is read; an empty list leaves the static server settings and
		// bIsCreated as they were.
		if (server_list.Count > 0)
		{
			JSONNode server = server_list[0];
			WebProtocol.ServerIndex = server["server_index"].AsInt;
			WebProtocol.DBIndex = server["db_index"].AsInt;
			WebProtocol.ServerName = server["server_name"].Value;
			string url = server["server_url"].Value;
			// Empty URLs keep the current endpoints instead of blanking them.
			if (!string.IsNullOrEmpty(url)) WebProtocol.url2 = url;
			string chatIp = server["chatserver_url"].Value;
			if (!string.IsNullOrEmpty(chatIp)) GameClient.ServerIP = chatIp;
			bIsCreated = server["iscreate"].AsInt > 0;
		}

		// This runs on every successful reply, even when server_list is empty.
		RegisterPush((string)this.JsonData_Ack["push_name"], (string)this.JsonData_Ack["push_hub"], (string)this.JsonData_Ack["push_tag"]);

		this.Succeed(result);
	}

	private void RegisterPush( string HubName, string ConnectionString, string Tag )
	{
		// The values are passed as one string array, in hub name, connection string, tag order, to
		// the activity method.
		string[] obj = new string[]{ HubName, ConnectionString, Tag };
		AndroidJavaClass jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject Activityjo = jo.GetStatic<AndroidJavaObject>("currentActivity");
		Activityjo.Call("SendRegisterPush", obj);
	}
}
