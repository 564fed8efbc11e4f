/*
 * Sends a request to enter an infinite tower map by the caller-set map index. Only on a zero error
 * code does it clear the account's battle friends, sync the server time, start the speed check and
 * store the returned game key, then call Succeed.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class WebProtocol_InfiniteTowerEnter : WebProtocol {
	string MapIndex;

	public WebProtocol_InfiniteTowerEnter() : base() {

	}


	public string mapIndex {
		get {
			return MapIndex;
		}
		set {
			MapIndex = value;
		}
	}


	protected override void Reset() {
		base.Reset();

	}

	protected override void Completed(bool bError, string result) {
		base.Completed(bError, result);
	}

	override public bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null) {
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		// The map index goes as the raw string the caller set, next to a fixed packet_type.
		List<WebProtocol.Parameter>	protocols = new List<WebProtocol.Parameter>();
		protocols.Add(new WebProtocol.Parameter("map_index", MapIndex));
		protocols.Add(new WebProtocol.Parameter("packet_type", "80"));

		StartCoroutine(httpPost(protocols, AckInfiniteTowerEnter));
		return true;
	}

	/// <summary>
	/// A nonzero ErrorCode returns here without calling Succeed, so no account state below changes.
	/// </summary>
	void AckInfiniteTowerEnter(bool bError, string result) {
		Ack(bError, result);

		if (ErrorCode != 0) {
			return;
		}

		Singleton<AccountInfo>.instance.battleFriends.Clear();

		string n_time = JsonData_Ack["time"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(n_time);
		HackChecker.HackChecker_Start_Speed(n_time);

		Singleton<AccountInfo>.instance.Account.Key = (string)JsonData_Ack["game_key"];//게임 아이템 키

		Succeed(result);
	}
}
