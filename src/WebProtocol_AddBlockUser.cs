/*
 * Sends packet type 101 with the chosen block duration. On success it zeroes two stored counters
 * and can reload scene 0 before reporting success.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class WebProtocol_AddBlockUser : WebProtocol
{
	public enum EBlockTime
	{
		Days = 1,
		Weeks = 2,
		Infinite = 3
	};
	/// <summary>
	/// Stores the enum's number as text for the flag parameter, so Weeks becomes "2". BlockTime
	/// stays null until this setter is used.
	/// </summary>
	public EBlockTime blockTime { set { BlockTime = ((int)value).ToString(); } }
	public bool bResetLevel = false;
	
	string BlockTime;
	
	public WebProtocol_AddBlockUser()
	{
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{	
		if( base.Request (InOnSucceed, InOnFailed) == false )
			return false;
			
		var sendValues = new List <Parameter> ();
		sendValues.Add (new Parameter ("flag", BlockTime));
		sendValues.Add (new Parameter ("packet_type", "101"));
		
		StartCoroutine (httpPost (sendValues, AckAddBlock));
		
		return true;
	}
	
	void AckAddBlock(bool bError, string result)
	{
		Ack (bError, result);
		
		if( ErrorCode != 0 )
			return;

		EncryptedPlayerPrefs.SetString("HTime", "0");
		EncryptedPlayerPrefs.SetString("SHCount", "0");
		
		// Succeed still runs in this same call after LoadLevel is requested.
		if( bResetLevel == true )
			Application.LoadLevel(0);
		
		Succeed(result);		
	}
}
