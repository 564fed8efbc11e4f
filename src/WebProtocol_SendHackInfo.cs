/*
 * Collects device integrity signals on Android and posts them as packet 119, together with timing
 * and type values set by the caller. Request asks the current Unity activity whether the device is
 * rooted and whether any package from a fixed list is installed. It sends those two flags as "1"
 * or "0" alongside the hack type, both elapsed times and the memory tag. The setters must run
 * before Request, because Request reads the fields as they stand. The reply passes through Ack and
 * then Succeed.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_SendHackInfo : WebProtocol
{
	 /// <summary>
	 /// Package names that Request probes in order; probing stops at the first one found, so order
	 /// only decides how many native calls are made.
	 /// </summary>
	 private static string[] HackApps = new string[]{"com.cih.gamecih2","com.cih.game_cih","cn.maocai.gamekiller","idv.aqua.bulldog",
		                                            "com.google.android.xyz","com.google.android.kkk","com.cih.gamecih ","cn.luomao.gamekiller ","com.android.xxx",
		                                            "cn.maocai.gameki11er","org.aqua.gg","cn.mc.sq","azg.new.eight","az.lver.seven"};

	int HackType;
	float ElapsedTime_Client;
	float ElapsedTime_Server;
	
	/// <summary>
	/// Sent as memory_type; it stays empty unless memoryTag is set before Request.
	/// </summary>
	string MemoryTag = string.Empty;
	// Set
	public int hackType{ set{ HackType = value; } }
	public float elapsedTime_Client{ set{ ElapsedTime_Client = value; } }
	public float elapsedTime_Server{ set{ ElapsedTime_Server = value; } }

	public string memoryTag{  set { MemoryTag = value; } }
	public WebProtocol_SendHackInfo()
	{
		// The waiting indicator for this request appears only after five seconds.
		fWaitingIndicatorDelayTime = 5.0f;
	}
	
	#region override WebProtocol
	protected override void Reset()
	{
		base.Reset();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(false == base.Request(InOnSucceed, InOnFailed))	
		{ return false; }
		
		List<WebProtocol.Parameter>	Params = new List<WebProtocol.Parameter>();
		
		Params.Add(new WebProtocol.Parameter("packet_type",			"119"));
		//ios루팅체크는 따로없음 클라에서 막음
		bool _bisRooting = false;
		bool _bAppExist = false;
		
		// Both native calls below go through the current Unity activity, which needs the Android
		// player runtime.
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"); 
	
		try
		{
			// The value from the activity's IsValid call is sent directly as the is_rooting flag.
			_bisRooting = currentActivity.Call<bool>("IsValid");
		}
		catch(System.Exception)
		{
			// A failing native call counts as rooted instead of leaving the flag false.
			_bisRooting = true;
		}
	
		// Ends with _bAppExist true if any listed package exists and false if none do; an empty
		// list would leave it false.
		for(int i=0;i<HackApps.Length;i++)
		{
			_bAppExist = currentActivity.Call<bool>("IsExistPackage", HackApps[i]);
			
			if(_bAppExist)
				break;
		}
		
		Params.Add(new WebProtocol.Parameter("is_rooting",			_bisRooting? "1":"0"));
		Params.Add(new WebProtocol.Parameter("is_on",			_bAppExist? "1":"0"));
		Params.Add(new WebProtocol.Parameter("hack_type",		HackType.ToString()));
		// float.ToString follows the current culture, so the decimal separator sent depends on the
		// device locale.
		Params.Add(new WebProtocol.Parameter("client_elapsed_time",    ElapsedTime_Client.ToString()));
		Params.Add(new WebProtocol.Parameter("server_elapsed_time",    ElapsedTime_Server.ToString()));
		Params.Add(new WebProtocol.Parameter("memory_type",    MemoryTag));
		
		StartCoroutine(httpPost(Params, Ack_Hack));	
		return true;
	}
	
	void Ack_Hack(bool bError, string result)
	{
		// Ack parses the reply and sets ErrorCode before the branch below reads it.
		Ack(bError, result);
			
		if (ErrorCode != 0)
			Succeed(result);
		else
			Succeed(result);
	}
	#endregion
}
